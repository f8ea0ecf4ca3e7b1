/*
 * Tests the device-side behaviour of the database module on a fresh local store: schedule alerts
 * posted as notifications, super notes made and appended to locally, camera images queued for
 * upload under negative ids, and error dialogs shown on a chosen activity. xUnit builds a new
 * instance for each fact, so the constructor gives every test the same starting state, with user
 * id 7 and person id 42.
 */
using System;
using System.Linq;
using Android.App;
using WelroTo;
using Xunit;

namespace WelroTo.Tests
{
    public class DeviceTests
    {
        public DeviceTests()
        {
            // The reset runs before the database check, so each fact starts with an empty local
            // database; the COUNT assertions below depend on that.
            TestApp.Reset();
            cydelor_database_module.check_database_exists(false);
            // The user id and the person id differ on purpose: alerts are filtered by the person
            // id 42, and the alert test uses 7 as some other person.
            cydelor_module.USER_ID = 7;
            cydelor_module.USER_PERSON_ID = 42;
        }

        [Fact]
        public void Alerts_are_posted_for_the_signed_in_persons_future_visits_only()
        {
            // Adding 2 to today's day number puts the rows two days ahead. The string is the same
            // moment written the way the notification text shows it: the yyyy-MM-dd date, a space,
            // then the time.
            int in_two_days = (int)cydelor_module.todays_date() + 2;
            string when = DateTime.Today.AddDays(2).ToString("yyyy-MM-dd") + " 09:30:15";
            cydelor_database_module.create_sales_schedule_alert(in_two_days, "09:30:15", "42", "Depot", "5", "11");
            cydelor_database_module.create_job_schedule_alert("9", "31", "09:30:15", in_two_days, 42, "School");
            // These rows fall one day in the past (two days ahead minus three), so they must not
            // produce a notification.
            cydelor_database_module.create_sales_schedule_alert(in_two_days - 3, "09:30:15", "42", "Past", "5", "12");
            cydelor_database_module.create_job_schedule_alert("9", "32", "09:30:15", in_two_days - 3, 42, "Past");
            // These rows are for person 7, so they must not produce a notification even though 7
            // is the signed-in user id.
            cydelor_database_module.create_sales_schedule_alert(in_two_days, "09:30:15", "7", "Other", "5", "13");
            cydelor_database_module.create_job_schedule_alert("9", "33", "09:30:15", in_two_days, 7, "Other");

            // Exactly two notifications are expected, sales first and then job. The job text ends
            // with the second argument in brackets, here 31.
            Assert.Equal(new[] {
                "Notification: " + when + ": CydeLor: Sales Appointment for Depot reminder [I Know !]",
                "Notification: " + when + ": CydeLor: Scheduled to be onsite School [31]" }, Application.Context.Shown);
        }

        [Fact]
        public void A_super_note_is_made_locally_and_appended_to()
        {
            // The first locally made note gets id -1 and record_syncronise 1. A link row is made
            // for site 5 and job 9, and none for the zero arguments, so bb_super_note_person stays
            // empty.
            string note_id = cydelor_database_module.CREATE_super_note(5, 0, 9, 0, "Gate", "Code 1234", 18000, true);
            Assert.Equal("-1", note_id);
            Assert.Equal("1", TestApp.Local("SELECT record_syncronise FROM bb_super_note_description WHERE super_note_id = -1"));
            Assert.Equal("-1", TestApp.Local("SELECT super_note_id FROM bb_super_note_site WHERE site_id = 5"));
            Assert.Equal("-1", TestApp.Local("SELECT super_note_id FROM bb_super_note_job WHERE job_id = 9"));
            Assert.Equal("0", TestApp.Local("SELECT COUNT(*) FROM bb_super_note_person"));

            // With note id 0, the note is found through its site 5 and job 9 links. The title is
            // replaced, and the new text is added after a newline, a line of dashes and a blank
            // line.
            cydelor_database_module.APPEND_super_note_details(0, 5, 0, 9, 0, "Gate code", "Now 4321");
            Assert.Equal("Gate code", TestApp.Local("SELECT super_note_title FROM bb_super_note_description"));
            Assert.Equal("Code 1234\n--------------------------\n\nNow 4321", TestApp.Local("SELECT super_note_description FROM bb_super_note_description"));

            // Passing the note id -1 finds the note directly, without any site or job.
            cydelor_database_module.APPEND_super_note_details(-1, 0, 0, 0, 0, "By id", "Again");
            Assert.Equal("By id", TestApp.Local("SELECT super_note_title FROM bb_super_note_description"));

            // Site 6 matches no note, so nothing changes and no second note is made.
            cydelor_database_module.APPEND_super_note_details(0, 6, 0, 9, 0, "Other site", "Lost");
            Assert.Equal("By id", TestApp.Local("SELECT super_note_title FROM bb_super_note_description"));
            Assert.Equal("1", TestApp.Local("SELECT COUNT(*) FROM bb_super_note_description"));
        }

        [Fact]
        public void A_camera_image_is_stored_waiting_to_sync()
        {
            // A null image returns 0 and stores nothing; the final count of 2 covers only the two
            // real images.
            Assert.Equal(0, cydelor_database_module.INSERT_camera_image(null, "a.jpg", "A", "None", "site"));
            // Stored images count down from -1. file_size is the byte count, 3 here, and the row
            // waits with record_syncronise 1.
            Assert.Equal(-1, cydelor_database_module.INSERT_camera_image(new byte[] { 1, 2, 3 }, "a.jpg", "Front", "Gate", "site"));
            Assert.Equal("3|1|Front", TestApp.Local("SELECT file_size || '|' || record_syncronise || '|' || file_title FROM bb_file_description WHERE file_id = -1"));
            Assert.Equal(-2, cydelor_database_module.INSERT_camera_image(new byte[] { 4 }, "b.jpg", "Back", "Gate", "site"));
            Assert.Equal("2", TestApp.Local("SELECT COUNT(*) FROM bb_file_description"));
        }

        [Fact]
        public void The_error_dialog_shows_on_the_given_screen()
        {
            // The alert lands on the activity that was passed in, as "Alert: title: message"; the
            // button text does not appear in it.
            var screen = new Activity();
            cydelor_database_module.error_dialog_box("Sync failed", "No reply from the server", "OK", screen);
            Assert.Equal(new[] { "Alert: Sync failed: No reply from the server" }, screen.Shown);
        }
    }
}
