/*
 * Checks the helpers of cydelor_module, DateAndTime.DateDiff, the local database setup and command
 * runners of cydelor_database_module, and the row filling of SchedulesListAdapter, each against
 * fixed inputs and expected outputs. Every database case works on the file at
 * TestApp.Database_Path and starts from whatever TestApp.Reset leaves, so no case relies on rows
 * written by another.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Mono.Data.Sqlite;
using WelroTo;
using Xunit;

namespace WelroTo.Tests
{
    public class ModuleTests
    {
        /// <summary>
        /// xUnit builds a new instance for every fact, so TestApp.Reset runs before each case
        /// rather than once for the class.
        /// </summary>
        public ModuleTests()
        {
            TestApp.Reset();
        }

        [Fact]
        public void Gps_distances_measure_one_degree_of_the_equator()
        {
            // The integer argument of Assert.Equal rounds both doubles to two decimals, so only
            // those must agree; gps_distance and GET_gps_distance with 'K' give results 0.10 apart
            // for the same degree, so each is pinned on its own.
            Assert.Equal(111.29, cydelor_module.gps_distance(0, 0, 0, 1), 2);
            Assert.Equal(111.19, cydelor_module.GET_gps_distance(0, 0, 0, 1, 'K'), 2);
            // The unit letter picks the scale: 'N' gives 60 for one degree along the equator and
            // 'M' gives 69.09, while two equal points give exactly 0 with no rounding.
            Assert.Equal(60.00, cydelor_module.GET_gps_distance(0, 0, 0, 1, 'N'), 2);
            Assert.Equal(69.09, cydelor_module.GET_gps_distance(0, 0, 0, 1, 'M'), 2);
            Assert.Equal(0, cydelor_module.GET_gps_distance(5.5, 0, 5.5, 0, 'K'));
        }

        [Fact]
        public void String_helpers_escape_and_trim()
        {
            // check_xml_string turns [br] into a newline and [eq] into '=', check_sql_string
            // doubles a single quote for an SQL literal, and check_post_string percent-encodes
            // '%', '&', '=', '/' and '?' but leaves the space as it is.
            Assert.Equal("a\nb=c", cydelor_module.check_xml_string("a[br]b[eq]c"));
            Assert.Equal("it''s", cydelor_module.check_sql_string("it's"));
            Assert.Equal("x%25 a%26b%3Dc%2F%3F", cydelor_module.check_post_string("x% a&b=c/?", 0));
            // An escape already present is not encoded again: "50%25" comes back unchanged rather
            // than as "50%2525".
            Assert.Equal("50%25", cydelor_module.check_post_string("50%25", 0));
            Assert.Equal(3, cydelor_module.check_valid_word_count("a the  quick fox"));
            Assert.Equal("he", cydelor_module.Left("hello", 2));
            // Left returns the whole string when the length runs past its end, but a negative
            // length throws.
            Assert.Equal("hi", cydelor_module.Left("hi", 5));
            Assert.Throws<ArgumentOutOfRangeException>(() => cydelor_module.Left("hi", -1));
            Assert.Equal("1230", cydelor_module.strip_version_string("1.2.30"));
        }

        [Fact]
        public void Luhn_check_accepts_only_valid_card_numbers()
        {
            Assert.True(cydelor_module.is_valid_luhn_number("4111111111111111"));
            // Worked Luhn check of "79927398713": from the right every second digit is doubled and
            // a two-digit product has its digits added (1→2, 8→16→7, 3→6, 2→4, 9→18→9); the sum
            // 3+2+7+7+9+6+7+4+9+9+7 = 70 is a multiple of 10. For the first card number the sum is
            // 30, and raising its last digit to 2 makes it 31.
            Assert.True(cydelor_module.is_valid_luhn_number("79927398713"));
            Assert.False(cydelor_module.is_valid_luhn_number("4111111111111112"));
        }

        [Fact]
        public void Epoch_dates_count_from_1970()
        {
            // epoch_date counts whole days from 1970-01-01 and epoch_date_seconds counts seconds:
            // 90061 = 86400 + 3600 + 60 + 1, one day, one hour, one minute and one second.
            Assert.Equal(new DateTime(1970, 1, 2), cydelor_module.epoch_date(1));
            Assert.Equal(new DateTime(1970, 1, 2, 1, 1, 1), cydelor_module.epoch_date_seconds(90061));
            // todays_date is cast to int and must map back to midnight today; the seconds round
            // trip may trail DateTime.Now by up to five seconds but never lead it.
            Assert.Equal(DateTime.Today, cydelor_module.epoch_date((int)cydelor_module.todays_date()));
            Assert.InRange(DateTime.Now - cydelor_module.epoch_date_seconds(cydelor_module.todays_date_seconds()), TimeSpan.Zero, TimeSpan.FromSeconds(5));
        }

        [Fact]
        public void DateDiff_counts_each_interval()
        {
            var start = new DateTime(2019, 11, 30, 10, 0, 0);
            // 31 December to 1 January is one day yet counts as one year, and 30 November to 1
            // February counts three months, so Year and Month count calendar boundaries crossed.
            Assert.Equal(1, DateAndTime.DateDiff(DateInterval.Year, new DateTime(2019, 12, 31), new DateTime(2020, 1, 1)));
            Assert.Equal(3, DateAndTime.DateDiff(DateInterval.Month, start, new DateTime(2020, 2, 1)));
            // Day, DayOfYear and Hour cut the fraction toward zero: +2.9 days gives 2, -2.9 days
            // gives -2, and 5.5 hours gives 5.
            Assert.Equal(2, DateAndTime.DateDiff(DateInterval.Day, start, start.AddDays(2.9)));
            Assert.Equal(-2, DateAndTime.DateDiff(DateInterval.DayOfYear, start, start.AddDays(-2.9)));
            Assert.Equal(5, DateAndTime.DateDiff(DateInterval.Hour, start, start.AddHours(5.5)));
            Assert.Equal(90, DateAndTime.DateDiff(DateInterval.Minute, start, start.AddMinutes(90)));
            Assert.Equal(61, DateAndTime.DateDiff(DateInterval.Second, start, start.AddSeconds(61)));
            // Weekday counts whole weeks elapsed: 13 days is one week and six days, so 1.
            Assert.Equal(1, DateAndTime.DateDiff(DateInterval.Weekday, start, start.AddDays(13)));
            // Saturday to the next Monday crosses one Sunday-started week boundary.
            Assert.Equal(1, DateAndTime.DateDiff(DateInterval.WeekOfYear, start, start.AddDays(2), DayOfWeek.Sunday));
            // Monday 09:00 is only 47 hours after Saturday 10:00, yet the Sunday boundary is still
            // crossed, so WeekOfYear counts boundaries rather than seven-day spans.
            Assert.Equal(1, DateAndTime.DateDiff(DateInterval.WeekOfYear, start, start.AddDays(2).AddHours(-1), DayOfWeek.Sunday));
            // November 2019 lies in the fourth quarter and April 2020 in the second, two quarter
            // boundaries apart.
            Assert.Equal(2, DateAndTime.DateDiff(DateInterval.Quarter, start, new DateTime(2020, 4, 1)));
        }

        [Fact]
        public void Local_config_is_kept_between_reads()
        {
            // A key never set reads as an empty string, and a second SET for the same key replaces
            // the first value.
            Assert.Equal("", cydelor_module.GET_local_config("server"));
            cydelor_module.SET_local_config("server", "first");
            cydelor_module.SET_local_config("server", "second");
            Assert.Equal("second", cydelor_module.GET_local_config("server"));
        }

        [Fact]
        public void Check_database_exists_builds_a_missing_file_and_keeps_a_current_one()
        {
            // With no file present, the call with false returns 0, creates the file and records
            // local_database_version in the config.
            Assert.Equal(0, cydelor_database_module.check_database_exists(false));
            Assert.True(File.Exists(TestApp.Database_Path));
            Assert.Equal(cydelor_database_module.local_database_version, cydelor_database_module.GET_config_value("local_database_version"));
            cydelor_database_module.execute_database_command("INSERT INTO bb_users (user_id, username) VALUES (1, 'kept')");

            // The call with true returns 1 and leaves the row just inserted;
            // check_database_record_exists matches on the text "kept" with 0 as the number, while
            // the rebuild case passes empty text and the number 1.
            Assert.Equal(1, cydelor_database_module.check_database_exists(true));
            Assert.Equal(1, cydelor_database_module.check_database_record_exists("bb_users", "username", "kept", 0));
        }

        [Fact]
        public void Check_database_exists_rebuilds_a_file_without_bb_config()
        {
            // A bare file holding only a one-column bb_users table makes GET_config_value throw,
            // as there is no config to read.
            SqliteConnection.CreateFile(TestApp.Database_Path);
            cydelor_database_module.execute_database_command("CREATE TABLE bb_users (user_id INTEGER)");
            Assert.Throws<SqliteException>(() => cydelor_database_module.GET_config_value("local_database_version"));

            // This file answers 0, gets version "2.42", and afterwards bb_users accepts a username
            // column, so the old table has been replaced.
            Assert.Equal(0, cydelor_database_module.check_database_exists(false));
            Assert.Equal("2.42", cydelor_database_module.GET_config_value("local_database_version"));
            cydelor_database_module.execute_database_command("INSERT INTO bb_users (user_id, username) VALUES (1, 'new')");
            Assert.Equal(1, cydelor_database_module.check_database_record_exists("bb_users", "user_id", "", 1));
        }

        [Fact]
        public void Execute_database_commands_skips_a_failing_statement_and_runs_the_rest()
        {
            cydelor_database_module.check_database_exists(false);
            // The null entry and the insert into a missing table are passed over without stopping
            // the batch, so both bb_users inserts around them are stored.
            cydelor_database_module.execute_database_commands(new[] {
                "INSERT INTO bb_users (user_id, username) VALUES (1, 'one')", null,
                "INSERT INTO no_such_table VALUES (1)", "INSERT INTO bb_users (user_id, username) VALUES (2, 'two')" });
            Assert.Equal(1, cydelor_database_module.check_database_record_exists("bb_users", "user_id", "", 1));
            Assert.Equal(1, cydelor_database_module.check_database_record_exists("bb_users", "user_id", "", 2));
        }

        [Fact]
        public void Schedule_rows_show_the_visit_and_a_reused_row_is_refilled()
        {
            // roster_start_date holds days since 1970-01-01: 18262 = 50 × 365 + 12 leap days is 1
            // January 2020, and 18263 is the 2nd.
            var rows = new List<schedules_list_class> {
                new schedules_list_class { site_name = "Depot", job_id = "1024", roster_start_date = "18262", roster_start_time = "08:00", roster_end_time = "10:30",
                    roster_data_fore_color = new Color(255, 255, 255), roster_item_color = new Color(0, 96, 160) },
                new schedules_list_class { site_name = "School", job_id = "77", roster_start_date = "18263", roster_start_time = "13:00", roster_end_time = "15:00",
                    roster_data_fore_color = new Color(0, 0, 0), roster_item_color = new Color(255, 200, 0) },
            };
            var adapter = new SchedulesListAdapter(new Activity(), rows);
            Assert.Equal(2, adapter.Count);
            Assert.Same(rows[1], adapter[1]);

            View row = adapter.GetView(0, null, null);
            Assert.Equal("Depot", row.FindViewById<TextView>(Resource.Id.schedule_cell_site_name_txt).Text);
            // The job line is start time, " - ", end time, then the job id inside "(JCR# …)".
            Assert.Equal("08:00 - 10:30 (JCR# 1024)", row.FindViewById<TextView>(Resource.Id.schedule_cell_job_details_txt).Text);
            Assert.Equal("01", row.FindViewById<TextView>(Resource.Id.schedule_cell_date_day_txt).Text);
            Assert.Equal(new DateTime(2020, 1, 1).ToString("ddd"), row.FindViewById<TextView>(Resource.Id.schedule_cell_date_weekday_txt).Text);
            // roster_data_fore_color sets the text colour of the date cells and roster_item_color
            // the background of the details layout.
            Assert.Equal(new Color(255, 255, 255), row.FindViewById<TextView>(Resource.Id.schedule_cell_date_weekday_txt).TextColor);
            Assert.Equal(new Color(0, 96, 160), row.FindViewById<LinearLayout>(Resource.Id.schedule_cell_details_background).BackgroundColor);

            // Passing the first row back as the view to reuse returns that same object with every
            // field, colours included, overwritten from the second record.
            Assert.Same(row, adapter.GetView(1, row, null));
            Assert.Equal("School", row.FindViewById<TextView>(Resource.Id.schedule_cell_site_name_txt).Text);
            Assert.Equal("02", row.FindViewById<TextView>(Resource.Id.schedule_cell_date_day_txt).Text);
            Assert.Equal(new Color(0, 0, 0), row.FindViewById<TextView>(Resource.Id.schedule_cell_date_day_txt).TextColor);
            Assert.Equal(new Color(255, 200, 0), row.FindViewById<LinearLayout>(Resource.Id.schedule_cell_details_background).BackgroundColor);
        }
    }
}
