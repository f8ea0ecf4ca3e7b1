/*
 * Each case writes local rows with record_syncronise 1, most with a negative id and no matching
 * server row, calls the matching SEND_ method, then reads the server copy back. A send returns the
 * id the server holds: the first new row in a fresh server table gets 1, the next gets 2, and an
 * existing positive id comes back as it is. Values must arrive unchanged, and some land under
 * other column names on the server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CydelorServer;
using WelroTo;
using Xunit;

namespace WelroTo.Tests
{
    /// <summary>Senders of single records: a local row in, posted, the server's id back.</summary>
    public class SenderTests
    {
        /// <summary>
        /// Runs SQL on the local database, here only to seed rows for the senders.
        /// </summary>
        private static void Local(string sql)
        {
            cydelor_database_module.execute_database_command(sql);
        }

        private static Dictionary<string, string> Stored(ReplacementServer server, string table)
        {
            // Single throws unless the server table holds exactly one row, so each check also
            // proves one send made one row; Convert.ToString turns stored numbers into text such
            // as "42".
            return server.Query("SELECT * FROM " + table).Single().ToDictionary(column => column.Key, column => Convert.ToString(column.Value));
        }

        [Fact]
        public void Job_issue_area_sales_schedule_and_payment_method_are_posted()
        {
            using (ReplacementServer server = TestApp.Signed_In(""))
            {
                Local("INSERT INTO bb_job_description_issue (job_issue_id, job_id, site_id, job_issue, job_issue_hours, record_syncronise) VALUES (-1, 9, 5, 'Door sticks', 2, 1)");
                // The ampersand in 'Foyer & lobby' is checked on arrival below.
                Local("INSERT INTO bb_area_description (area_id, site_id, area_description, record_syncronise) VALUES (-1, 5, 'Foyer & lobby', 1)");
                Local("INSERT INTO bb_sales_schedule (sales_schedule_id, site_id, person_id, record_syncronise) VALUES (-1, 5, 42, 1)");
                Local("INSERT INTO bb_job_payment_method (payment_type_id, payment_job_id, payment_type, record_syncronise) VALUES (-1, 9, 2, 1)");

                Assert.Equal(1, cydelor_database_module.SEND_job_description_issue_record(-1));
                Assert.Equal(1, cydelor_database_module.SEND_area_description_record(-1));
                Assert.Equal(1, cydelor_database_module.SEND_sales_schedule_record(-1));
                Assert.Equal(1, cydelor_database_module.SEND_job_payment_method_record(-1));

                Assert.Equal("Door sticks", Stored(server, "bb_job_description_issue")["job_issue"]);
                Assert.Equal("Foyer & lobby", Stored(server, "bb_area_description")["area_description"]);
                Assert.Equal("42", Stored(server, "bb_sales_schedule")["person_id"]);
                Assert.Equal("9", Stored(server, "bb_job_payment_method")["payment_job_id"]);

                // A database made before payment_made was added still sends its payments.
                Local("ALTER TABLE bb_job_payment_method DROP COLUMN payment_made");
                // With the column gone, a payment without payment_type still sends, as the second
                // server row, and gets id 2.
                Local("INSERT INTO bb_job_payment_method (payment_type_id, payment_job_id, record_syncronise) VALUES (-2, 8, 1)");
                Assert.Equal(2, cydelor_database_module.SEND_job_payment_method_record(-2));
            }
        }

        [Fact]
        public void Parts_are_posted()
        {
            using (ReplacementServer server = TestApp.Signed_In(""))
            {
                Local("INSERT INTO bb_product_sub_required (product_sub_required_id, product_sub_id, job_id, record_syncronise) VALUES (-1, 300, 9, 1)");
                Local("INSERT INTO bb_product_sub_jobs (product_sub_job_id, product_sub_id, job_id, record_syncronise) VALUES (-1, 301, 9, 1)");
                // The barcode travels as text and must be stored exactly as 'BC-77'.
                Local("INSERT INTO bb_product_sub_barcode (product_sub_barcode_id, product_sub_barcode, product_sub_id, record_syncronise) VALUES (-1, 'BC-77', 302, 1)");
                Local("INSERT INTO bb_product_sub_allocation (product_sub_allocation_id, product_sub_id, record_syncronise) VALUES (-1, 303, 1)");

                Assert.Equal(1, cydelor_database_module.SEND_product_sub_required_record(-1));
                Assert.Equal(1, cydelor_database_module.SEND_product_sub_job_record(-1));
                Assert.Equal(1, cydelor_database_module.SEND_product_sub_barcode_record(-1));
                Assert.Equal(1, cydelor_database_module.SEND_product_sub_allocation_record(-1));

                Assert.Equal("300", Stored(server, "bb_product_sub_required")["product_sub_id"]);
                Assert.Equal("301", Stored(server, "bb_product_sub_jobs")["product_sub_id"]);
                Assert.Equal("BC-77", Stored(server, "bb_product_sub_barcode")["product_sub_barcode"]);
                Assert.Equal("303", Stored(server, "bb_product_sub_allocation")["product_sub_id"]);
            }
        }

        [Fact]
        public void A_timesheet_entry_is_kept_once_a_day_and_posted()
        {
            using (ReplacementServer server = TestApp.Signed_In(""))
            {
                // Two entries on one day leave a single local row: id -1, the later category
                // Onsite, user 7, so the second ADD replaces the first rather than adding a row.
                cydelor_database_module.ADD_timesheet_entry("Travel");
                cydelor_database_module.ADD_timesheet_entry("Onsite");
                Assert.Equal("-1|Onsite|7|1", TestApp.Local("SELECT timesheet_id || '|' || timesheet_catagory || '|' || timesheet_user_id || '|' || COUNT(*) FROM bb_employee_timesheet"));

                Assert.Equal(1, cydelor_database_module.SEND_employee_timesheet_record(-1));
                // Stored would throw if the one local timesheet row had reached the server twice.
                var stored = Stored(server, "bb_employee_timesheet");
                Assert.Equal("Onsite", stored["timesheet_catagory"]);
                // The server date must equal todays_date() as text, the day number for today
                // rather than a formatted date.
                Assert.Equal(Convert.ToString(cydelor_module.todays_date()), stored["timesheet_date"]);
            }
        }

        [Fact]
        public void Alarm_schedules_are_posted()
        {
            using (ReplacementServer server = TestApp.Signed_In(""))
            {
                Local("INSERT INTO bb_alarm_opncls_list (alarm_opncls_id, alarm_id, alarm_opncls_description, alarm_client_code, record_syncronise) VALUES (-1, 20, 'Weekdays', 4411, 1)");
                Local("INSERT INTO bb_alarm_user_opncls_list (alarm_user_opncls_id, alarm_id, alarm_user_number, alarm_opncls_id, record_syncronise) VALUES (-1, 40000, 3, 1, 1)");
                Local("INSERT INTO bb_alarm_zone_opncls_list (alarm_zone_opncls_id, alarm_id, alarm_zone_opncls_name, record_syncronise) VALUES (-1, 40000, 'Loading dock', 1)");

                // The first argument matches each row's alarm_id; these senders' return values are
                // not checked, only the rows they leave on the server.
                cydelor_database_module.SEND_alarm_opncls_record(20, -1);
                cydelor_database_module.SEND_alarm_user_opncls_record(40000, -1);
                cydelor_database_module.SEND_alarm_zone_opncls_record(40000, -1);

                Assert.Equal("4411", Stored(server, "bb_alarm_opncls_list")["alarm_client_code"]);
                Assert.Equal("3", Stored(server, "bb_alarm_user_opncls_list")["alarm_user_number"]);
                Assert.Equal("Loading dock", Stored(server, "bb_alarm_zone_opncls_list")["alarm_zone_opncls_name"]);
            }
        }

        [Fact]
        public void Quotes_and_their_lines_are_posted()
        {
            using (ReplacementServer server = TestApp.Signed_In(""))
            {
                // customer_quote_site_id locally becomes site_id on the server.
                Local("INSERT INTO bb_site_quote_description (customer_quote_id, customer_quote_name, customer_quote_site_id, record_syncronise) VALUES (-1, 'Cameras', 5, 1)");
                Local("INSERT INTO bb_quote_product_link (quote_product_id, quote_id, product_id, record_syncronise) VALUES (-1, 1, 400, 1)");
                Local("INSERT INTO bb_job_service_sub_product_link (job_service_sub_product_id, job_id, sub_product_id, record_syncronise) VALUES (-1, 9, 500, 1)");

                Assert.Equal(1, cydelor_database_module.SEND_site_quote_description_record(-1));
                Assert.Equal(1, cydelor_database_module.SEND_quote_product_link_record(-1));
                Assert.Equal(1, cydelor_database_module.SEND_job_service_sub_product_link_RECORD(-1));

                Assert.Equal("5", Stored(server, "bb_site_quote_description")["site_id"]);
                Assert.Equal("400", Stored(server, "bb_quote_product_link")["product_id"]);
                Assert.Equal("500", Stored(server, "bb_job_service_sub_product_link")["sub_product_id"]);
            }
        }

        [Fact]
        public void Rosters_are_posted()
        {
            using (ReplacementServer server = TestApp.Signed_In(""))
            {
                // Times go as 'HH:MM:SS' text and come back the same, as the end time shows.
                Local("INSERT INTO bb_job_schedule (job_schedule_id, job_id, job_schedule_start_time, record_syncronise) VALUES (-1, 9, '08:00:00', 1)");
                Local("INSERT INTO bb_job_schedule_employee (job_schedule_employee_id, person_id, job_schedule_id, record_syncronise) VALUES (-1, 42, 3, 1)");
                Local("INSERT INTO bb_generic_schedule_employee (generic_schedule_employee_id, person_id, generic_schedule_id, generic_schedule_employee_end_time, record_syncronise) VALUES (-1, 42, 4, '17:00:00', 1)");

                Assert.Equal(1, cydelor_database_module.SEND_job_schedule_record(-1));
                Assert.Equal(1, cydelor_database_module.SEND_job_schedule_employee_record(-1));
                Assert.Equal(1, cydelor_database_module.SEND_generic_schedule_employee_record(-1));

                Assert.Equal("9", Stored(server, "bb_job_schedule")["job_id"]);
                Assert.Equal("3", Stored(server, "bb_job_schedule_employee")["job_schedule_id"]);
                Assert.Equal("17:00:00", Stored(server, "bb_generic_schedule_employee")["generic_schedule_employee_end_time"]);
            }
        }

        [Fact]
        public void An_email_is_posted()
        {
            using (ReplacementServer server = TestApp.Signed_In(""))
            {
                // email_created_by must be 7, the same user as in the timesheet row, and not one
                // of the numbers 42, 6 or 5 passed here.
                cydelor_database_module.SEND_email_record("client@example.org", 42, 6, "Visit done", "All fixed; 2 hours.", 5);
                var email = Stored(server, "bb_email");
                Assert.Equal("client@example.org", email["person_email_address"]);
                Assert.Equal("All fixed; 2 hours.", email["email_details"]);
                Assert.Equal("7", email["email_created_by"]);
            }
        }

        [Fact]
        public void An_update_returns_the_records_own_id_and_no_reply_returns_0()
        {
            // The server starts with area 12 'Old' and the local row reuses id 12, so the send
            // updates it: 12 comes back and Single still finds one row, now 'Renamed'.
            using (ReplacementServer server = TestApp.Signed_In("CREATE TABLE bb_area_description (area_id INTEGER PRIMARY KEY, area_description); INSERT INTO bb_area_description VALUES (12, 'Old');"))
            {
                Local("INSERT INTO bb_area_description (area_id, site_id, area_description, record_syncronise) VALUES (12, 5, 'Renamed', 1)");
                Assert.Equal(12, cydelor_database_module.SEND_area_description_record(12));
                Assert.Equal("Renamed", Stored(server, "bb_area_description")["area_description"]);
            }
            // Once the using block has disposed the server there is no reply, and the send of a
            // new row returns 0.
            Local("INSERT INTO bb_area_description (area_id, site_id, area_description, record_syncronise) VALUES (-1, 5, 'New', 1)");
            Assert.Equal(0, cydelor_database_module.SEND_area_description_record(-1));
            // Id 12, which returned 12 above, now gives 0 too, so 0 means no reply rather than a
            // new record.
            Assert.Equal(0, cydelor_database_module.SEND_area_description_record(12));
        }
    }
}
