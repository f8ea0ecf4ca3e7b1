// Plays Android's part to start the app: opens the login screen with the values it is given,
// presses Login, waits for the login to end and prints what the screen showed; then lists two
// schedule rows through SchedulesListAdapter as a ListView would.
using System;
using System.Collections.Generic;
using System.IO;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using WelroTo;

public static class Program
{
    public static int Main(string[] args)
    {
        // Any argument count other than four prints the usage line and exits with 2 before
        // Application.Context is set.
        if (args.Length != 4)
        {
            Console.Error.WriteLine("usage: mono Example.exe USERNAME PASSWORD SERVER[:PORT] REMEMBER(0|1)");
            return 2;
        }
        // This must come before the activity is created, because the stub Context constructor
        // copies the package name, version and label from Application.Context only when it is
        // already set.
        Application.Context = Context.FromManifest(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AndroidManifest.xml"));

        var login = new login_activity();
        login.PerformCreate(null);
        login.PerformStart();
        login.FindViewById<EditText>(Resource.Id.login_username_txt).Text = args[0];
        login.FindViewById<EditText>(Resource.Id.login_password_txt).Text = args[1];
        login.FindViewById<EditText>(Resource.Id.cydelor_host_txt).Text = args[2];
        // Only the exact text "1" ticks the box, so "true" or "01" leave it unticked.
        login.FindViewById<CheckBox>(Resource.Id.remember_me_button).Checked = args[3] == "1";
        login.FindViewById<Button>(Resource.Id.login_button).PerformClick();
        // This blocks until every progress dialog the activity opened has hidden, or until 60
        // seconds pass; the line below prints either way, because the returned bool is not read.
        login.WaitForProgress(TimeSpan.FromSeconds(60));
        Console.WriteLine("Login screen finished: " + (login.IsFinishing ? "yes" : "no") + ", user id " + cydelor_module.USER_ID);

        var rows = new List<schedules_list_class>
        {
            new schedules_list_class { site_name = "Harbour Street Depot", job_id = "1024", roster_start_date = Convert.ToString(cydelor_module.todays_date()), roster_start_time = "08:00", roster_end_time = "10:30", roster_data_fore_color = new Color(255, 255, 255), roster_item_color = new Color(0, 96, 160) },
            new schedules_list_class { site_name = "North Ridge School", job_id = "1031", roster_start_date = Convert.ToString(cydelor_module.todays_date() + 1), roster_start_time = "13:00", roster_end_time = "15:00", roster_data_fore_color = new Color(0, 0, 0), roster_item_color = new Color(255, 200, 0) },
        };
        var adapter = new SchedulesListAdapter(login, rows);
        // The row starts as null, and each view GetView returns is handed back as convertView, the
        // way a ListView recycles rows. Position 0 therefore gets null and position 1 gets the
        // reused view.
        View row = null;
        for (int position = 0; position < adapter.Count; position++)
        {
            row = adapter.GetView(position, row, null);
            // The background colour prints through Color.ToString as #AARRGGBB, so a colour built
            // from (0, 96, 160) would show as #FF0060A0.
            Console.WriteLine("Row " + position + ": " + row.FindViewById<TextView>(Resource.Id.schedule_cell_date_day_txt).Text + " " + row.FindViewById<TextView>(Resource.Id.schedule_cell_date_weekday_txt).Text + " | " + row.FindViewById<TextView>(Resource.Id.schedule_cell_site_name_txt).Text + " | " + row.FindViewById<TextView>(Resource.Id.schedule_cell_job_details_txt).Text + " | " + row.FindViewById<LinearLayout>(Resource.Id.schedule_cell_details_background).BackgroundColor);
        }
        // The exit code is 0 whatever the login screen did.
        return 0;
    }
}
