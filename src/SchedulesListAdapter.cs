/*
 * Binds a list of schedules_list_class rows to an Android list view, one schedule_cell_layout row
 * per item. GetView fills the site name, a time-range and job line, and the day of month and
 * weekday derived from roster_start_date. It then colours the date text and the details background
 * from the item's colour properties. The adapter keeps the list it was given, not a copy, so Count
 * and GetView read whatever that list holds when the view asks.
 */
using System;
using System.Collections.Generic;


using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Graphics;

using Mono.Data.Sqlite;
using Android.Content.PM;




namespace WelroTo
{
    public class SchedulesListAdapter : BaseAdapter<schedules_list_class>
    {
        private Activity context;
        /// <summary>
        /// Indexed directly by position in Count, the indexer and GetView, so valid positions run
        /// from 0 to Count - 1.
        /// </summary>
        public List<schedules_list_class> Schedules;
        public SchedulesListAdapter(Activity context, List<schedules_list_class> schedules)
            : base()
        {
            this.context = context;
            this.Schedules = schedules;
        }
        public override int Count
        {
            get
            {
                return Schedules.Count;
            }
        }
        public override schedules_list_class this[int position]
        {
            get
            {
                return Schedules[position];
            }
        }
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            schedules_list_class item = Schedules[position];
            // A new row is inflated only when Android has no recycled one to hand back; every
            // field below is overwritten, so nothing from a previous item stays visible.
            View view = convertView; // re-use an existing view, if one is available
            if (view == null)
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.schedule_cell_layout, null);
            }
            var site_name = view.FindViewById(Resource.Id.schedule_cell_site_name_txt) as TextView;
            var job_details = view.FindViewById(Resource.Id.schedule_cell_job_details_txt) as TextView;
            var date_day = view.FindViewById(Resource.Id.schedule_cell_date_day_txt) as TextView;
            var date_weekday = view.FindViewById(Resource.Id.schedule_cell_date_weekday_txt) as TextView;
            var background = view.FindViewById(Resource.Id.schedule_cell_details_background) as LinearLayout;

            DateTime start_date;
            string day = "";
            string week_day = "";


            // Convert.ToInt32 gives 0 for a null string and throws FormatException for text that
            // is not an integer, so roster_start_date must hold a whole number.
            start_date = cydelor_module.epoch_date( Convert.ToInt32(item.roster_start_date));

            // "dd" is the two-digit day of month and "ddd" the abbreviated weekday name in the
            // current culture.
            day = start_date.ToString("dd");
            week_day = start_date.ToString("ddd");


            site_name.SetText(item.site_name, TextView.BufferType.Normal);
            // Shows the start and end times followed by the job id in the form "start - end (JCR#
            // id)".
            job_details.SetText(item.roster_start_time + " - " + item.roster_end_time + " (JCR# " + item.job_id + ")", TextView.BufferType.Normal);

            date_day.SetText(day, TextView.BufferType.Normal);
            date_weekday.SetText(week_day, TextView.BufferType.Normal);

            // Both date texts share roster_data_fore_color, while the details panel behind them
            // takes roster_item_color.
            date_day.SetTextColor(item.roster_data_fore_color);
            date_weekday.SetTextColor(item.roster_data_fore_color);

            background.SetBackgroundColor(item.roster_item_color);

            return view;
        }

        public override long GetItemId(int position)
        {
            // The position doubles as the id, so an item's id changes if the list is reordered.
            return position;
        }

    }
    /// <summary>
    /// Holds one roster row, with dates and times kept as strings; GetView converts
    /// roster_start_date only when it displays it.
    /// </summary>
    public class schedules_list_class
    {
        public schedules_list_class()
        {
        }
        public string roster_id { get; set; }
        public string site_id { get; set; }
        public string job_id { get; set; }
        public string job_status { get; set; }
        public string site_name { get; set; }
        public string site_address { get; set; }
        public string roster_description { get; set; }
        public string roster_start_date { get; set; }
        public string roster_start_time { get; set; }
        public string roster_end_date { get; set; }
        public string roster_end_time { get; set; }
        public string roster_finalised { get; set; }
        public bool roster_includes_me { get; set; }
        public bool roster_incomplete { get; set; }

        public Color roster_data_fore_color { get; set; }
        public Color roster_data_color { get; set; }
        public Color roster_item_fore_color { get; set; }
        public Color roster_item_color { get; set; }
    }
}
