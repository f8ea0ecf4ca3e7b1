/*
 * Drives login_activity through its create, start and login-button steps, and calls the module
 * login functions directly. Each fact checks what the screen shows, whether the screen finishes,
 * what is stored in local config and in cydelor_module fields, and what reaches a
 * ReplacementServer. Open creates and starts a screen. Press_login fills the four fields, clicks
 * login and waits for the progress to end. The constructor resets the app before each fact, and
 * facts that need a server start one seeded with the test user.
 */
using System;
using System.Linq;
using Android.Widget;
using CydelorServer;
using WelroTo;
using Xunit;

namespace WelroTo.Tests
{
    public class LoginTests
    {
        public LoginTests()
        {
            TestApp.Reset();
        }

        /// <summary>
        /// Create comes before start, as on Android. The start step is where remembered config
        /// fills the fields.
        /// </summary>
        private static login_activity Open()
        {
            var screen = new login_activity();
            screen.PerformCreate(null);
            screen.PerformStart();
            return screen;
        }

        private static void Press_login(login_activity screen, string username, string password, string server, bool remember)
        {
            screen.FindViewById<EditText>(Resource.Id.login_username_txt).Text = username;
            screen.FindViewById<EditText>(Resource.Id.login_password_txt).Text = password;
            screen.FindViewById<EditText>(Resource.Id.cydelor_host_txt).Text = server;
            screen.FindViewById<CheckBox>(Resource.Id.remember_me_button).Checked = remember;
            screen.FindViewById<Button>(Resource.Id.login_button).PerformClick();
            // The wait must end within 30 seconds, or the fact fails before its own assertions
            // run.
            Assert.True(screen.WaitForProgress(TimeSpan.FromSeconds(30)));
        }

        [Fact]
        public void Opening_fills_the_fields_from_the_remembered_login()
        {
            // All three values are set before the screen opens, so the start step finds them and
            // ticks the remember box.
            cydelor_module.SET_local_config("username", "tech");
            cydelor_module.SET_local_config("password", "secret");
            cydelor_module.SET_local_config("server", "host.example");
            var screen = Open();
            Assert.Equal("tech", screen.FindViewById<EditText>(Resource.Id.login_username_txt).Text);
            Assert.Equal("secret", screen.FindViewById<EditText>(Resource.Id.login_password_txt).Text);
            Assert.Equal("host.example", screen.FindViewById<EditText>(Resource.Id.cydelor_host_txt).Text);
            Assert.True(screen.FindViewById<CheckBox>(Resource.Id.remember_me_button).Checked);

            // With the username and password still set, an empty server alone leaves the box
            // unticked.
            cydelor_module.SET_local_config("server", "");
            Assert.False(Open().FindViewById<CheckBox>(Resource.Id.remember_me_button).Checked);
        }

        [Theory]
        [InlineData("", "secret", "host", "Alert: Password not specified: ")]
        [InlineData("tech", "", "host", "Alert: Xecure Hostname not specified: ")]
        [InlineData("tech", "secret", "", "Alert: CydeLor Server not specified: ")]
        public void An_empty_field_shows_its_alert_and_goes_no_further(string username, string password, string server, string alert)
        {
            // Each data row leaves one field empty. Exactly one alert is expected, matched by its
            // start because text follows the colon, and the screen stays open.
            var screen = Open();
            Press_login(screen, username, password, server, false);
            Assert.Single(screen.Shown);
            Assert.StartsWith(alert, screen.Shown[0]);
            Assert.False(screen.IsFinishing);
        }

        [Fact]
        public void Good_credentials_store_the_user_and_the_remembered_login()
        {
            int port;
            using (TestApp.Start_Server(TestApp.Seed_User, out port))
            {
                var screen = Open();
                // With remember ticked, a good login finishes the screen, stores the user row and
                // the database version, loads the user's settings into the module fields and saves
                // the three login values.
                Press_login(screen, "tech", "password", "127.0.0.1:" + port, true);
                Assert.True(screen.IsFinishing);
                Assert.Equal(1, cydelor_database_module.check_database_record_exists("bb_users", "username", "tech", 0));
                Assert.Equal(cydelor_database_module.local_database_version, cydelor_database_module.GET_config_value("local_database_version"));
                Assert.Equal(7, cydelor_module.USER_ID);
                Assert.Equal(42, cydelor_module.USER_PERSON_ID);
                Assert.Equal("d MMM", cydelor_module.DATE_FORMAT_SHORT);
                Assert.Equal("dddd d MMMM yyyy", cydelor_module.DATE_FORMAT_LONG);
                Assert.Equal(600, cydelor_module.RECEIVER_HEARTBEAT_TIMEOUT);
                Assert.True(cydelor_module.CAN_VIEW_FULL_SCHEDULE);
                Assert.False(cydelor_module.SHOW_JOB_INVOICE_AMOUNT);
                Assert.True(cydelor_module.CAN_COMPLETE_JOB);
                Assert.Equal("tech", cydelor_module.GET_local_config("username"));
                Assert.Equal("password", cydelor_module.GET_local_config("password"));
                Assert.Equal("127.0.0.1:" + port, cydelor_module.GET_local_config("server"));

                // A second login without remember clears the saved username and server.
                screen = Open();
                Press_login(screen, "tech", "password", "127.0.0.1:" + port, false);
                Assert.True(screen.IsFinishing);
                Assert.Equal("", cydelor_module.GET_local_config("username"));
                Assert.Equal("", cydelor_module.GET_local_config("server"));
            }
        }

        [Fact]
        public void A_wrong_password_or_no_server_shows_its_alert_and_stores_no_user()
        {
            int port;
            using (TestApp.Start_Server(TestApp.Seed_User, out port))
            {
                var screen = Open();
                // A wrong password shows its alert and keeps the screen open.
                Press_login(screen, "tech", "wrong", "127.0.0.1:" + port, true);
                Assert.Contains(screen.Shown, shown => shown.StartsWith("Alert: Incorrect User Login: "));
                Assert.False(screen.IsFinishing);
            }
            // The server is disposed at this point, and a port from Free_Port gives the connection
            // alert.
            var offline = Open();
            Press_login(offline, "tech", "password", "127.0.0.1:" + TestApp.Free_Port(), true);
            Assert.Contains(offline.Shown, shown => shown.StartsWith("Alert: Could not connect to CydeLor Server: "));
            Assert.False(offline.IsFinishing);
            // Neither failed attempt stored a user, and remember did not save the username.
            Assert.Equal(0, cydelor_database_module.check_database_record_exists("bb_users", "username", "tech", 0));
            Assert.Equal("", cydelor_module.GET_local_config("username"));
        }

        [Fact]
        public void Coming_back_after_a_logout_says_so_and_clears_unremembered_fields()
        {
            int port;
            using (TestApp.Start_Server(TestApp.Seed_User, out port))
                Press_login(Open(), "tech", "password", "127.0.0.1:" + port, false);
            // The finished screen is gone; the one opened after the logout is a new one.
            var screen = new login_activity();
            screen.PerformCreate(null);
            screen.FindViewById<EditText>(Resource.Id.login_username_txt).Text = "tech";
            screen.PerformStart();
            Assert.Equal(new[] { "Toast: You have successfully logged out" }, screen.Shown);
            Assert.Equal("", screen.FindViewById<EditText>(Resource.Id.login_username_txt).Text);
            Assert.False(login_activity.logged_in);
        }

        [Fact]
        public void A_remembered_login_is_restored()
        {
            // With no saved login, both functions return false.
            Assert.False(cydelor_database_module.cydelor_login());
            Assert.False(cydelor_database_module.cydelor_portal_login());

            cydelor_module.SET_local_config("username", "tech");
            cydelor_module.SET_local_config("password", "password");
            cydelor_module.SET_local_config("server", "host.example");
            // The saved plain password is turned into the hash in TestApp.Password_Hash.
            // SERVER_URL is built from https, the saved server and a /cydelor/ path.
            Assert.True(cydelor_database_module.cydelor_login());
            Assert.Equal(TestApp.Password_Hash, cydelor_module.USER_PASSWORD);
            Assert.Equal("https://host.example/cydelor/", cydelor_module.SERVER_URL);
            Assert.True(cydelor_database_module.cydelor_portal_login());
            Assert.Equal("tech", cydelor_module.USER_NAME);
            Assert.Equal(TestApp.Password_Hash, cydelor_module.USER_PASSWORD);
        }

        [Fact]
        public void Stored_user_settings_load_for_a_known_user_only()
        {
            using (TestApp.Signed_In(""))
            {
                // The settings are cleared first, so the values checked afterwards can only have
                // come from the database.
                cydelor_module.USER_ID = 0;
                cydelor_module.USER_SPEECH_ON = 0;
                cydelor_module.user_kick = 0;
                Assert.True(cydelor_database_module.obtain_user_settings_from_db());
                Assert.Equal(7, cydelor_module.USER_ID);
                Assert.Equal(42, cydelor_module.USER_PERSON_ID);
                Assert.Equal(1, cydelor_module.USER_SPEECH_ON);
                Assert.Equal(0, cydelor_module.USER_BEEP_ON);
                Assert.Equal(1, cydelor_module.user_kick);

                // Each load gives the database file back.
                int open_files = System.IO.Directory.GetFiles("/proc/self/fd").Length;
                for (int load = 0; load < 20; load++)
                    cydelor_database_module.obtain_user_settings_from_db();
                Assert.InRange(System.IO.Directory.GetFiles("/proc/self/fd").Length, 0, open_files + 5);

                // A change to the local user row shows up on the next load.
                TestApp.Local("UPDATE bb_users SET user_person_id = 40000");
                Assert.True(cydelor_database_module.obtain_user_settings_from_db());
                Assert.Equal(40000, cydelor_module.USER_PERSON_ID);

                // An unknown user name makes the load return false.
                cydelor_module.USER_NAME = "nobody";
                Assert.False(cydelor_database_module.obtain_user_settings_from_db());
            }
        }

        [Fact]
        public void Portal_login_stores_the_user()
        {
            int port;
            using (TestApp.Start_Server(TestApp.Seed_User, out port))
            {
                // The credentials are set directly instead of through the screen. The record is
                // then fetched and stored under user id 7.
                cydelor_module.USER_NAME = "tech";
                cydelor_module.USER_PASSWORD = TestApp.Password_Hash;
                Assert.Equal(1, cydelor_database_module.GET_portal_user_record("tech"));
                Assert.Equal(7, cydelor_module.USER_ID);
                Assert.Equal(1, cydelor_database_module.check_database_record_exists("bb_users", "user_id", "", 7));
            }
        }

        [Fact]
        public void Terms_push_acknowledgements_and_bookmarks_reach_the_server()
        {
            using (ReplacementServer server = TestApp.Signed_In(""))
            {
                // Returns 1, and the server holds a row with agree_tos 1.
                Assert.Equal(1, cydelor_database_module.agree_to_terms_of_service());
                Assert.Equal("1", Convert.ToString(server.Query("SELECT agree_tos FROM tos_agreements").Single()["agree_tos"]));

                // Push id 0 sends nothing. Single() then proves that only push 55 reached the
                // server.
                cydelor_database_module.acknowledge_cydelor_remote_push(0);
                cydelor_database_module.acknowledge_cydelor_remote_push(55);
                Assert.Equal("55", Convert.ToString(server.Query("SELECT push_id FROM push_acknowledgements").Single()["push_id"]));

                // The three adds each return 1 and raise BOOKMARK_ITEMS by three in total. The
                // first server row keeps its description and has created_by 7.
                int bookmarks = cydelor_module.BOOKMARK_ITEMS;
                Assert.Equal(1, cydelor_module.add_bookmark_object("0", "Front gate", "site", "12"));
                Assert.Equal(1, cydelor_module.add_bookmark_object("0", "Back gate", "site", "13"));
                Assert.Equal(1, cydelor_module.add_bookmark_object("0", "Roof", "site", "14"));
                Assert.Equal(bookmarks + 3, cydelor_module.BOOKMARK_ITEMS);
                var bookmark = server.Query("SELECT * FROM bb_bookmarks").First();
                Assert.Equal("Front gate", Convert.ToString(bookmark["bookmark_description"]));
                Assert.Equal("7", Convert.ToString(bookmark["bookmark_created_by"]));
            }
        }
    }
}
