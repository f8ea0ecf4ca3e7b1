/*
 * Exercises the download functions of cydelor_database_module against a ReplacementServer seeded
 * with server-side tables, then queries the local SQLite store to check what was kept. Most facts
 * open a signed-in server with TestApp.Signed_In, passing SQL for extra server tables, and add
 * more tables with TestApp.Server_Table: the table name, a column list, then one value tuple per
 * row. Each GET_ call is checked by its return value: 1 for a completed download, 0 when no server
 * answers, and larger counts for some site and contact downloads. Results are compared as strings
 * built with || and group_concat, so one assertion can cover several columns or rows.
 */
using System;
using CydelorServer;
using WelroTo;
using Xunit;

namespace WelroTo.Tests
{
    /// <summary>Downloads: seeded server rows in, local rows out.</summary>
    public class DownloadTests
    {
        /// <summary>
        /// Today's day number as an int. The schedule windows are built from it, so rows land
        /// inside or outside the range whatever day the tests run.
        /// </summary>
        private static int Today
        {
            get { return (int)cydelor_module.todays_date(); }
        }

        /// <summary>
        /// Seeds job 9 on site 5. Issue 30 belongs to job 9, and issue 31 belongs to job 8, which
        /// must not come down with it. Site 5 bills site 6, and site 6 has invoice site 0, which
        /// ends the chain. 20100 and 20050 are day numbers.
        /// </summary>
        private static void Jobs_and_sites(ReplacementServer server)
        {
            TestApp.Server_Table(server, "bb_job_description", "job_id, site_id, quote_id, job_description, job_completed_date, job_approved_date", "9, 5, 0, 'Door sticks', 20100, 20050");
            TestApp.Server_Table(server, "bb_job_description_issue", "job_issue_id, job_id, job_issue", "30, 9, 'Hinge'", "31, 8, 'Other job'");
            TestApp.Server_Table(server, "bb_site_description", "site_id, site_name, invoice_site_id", "5, 'Depot', 6", "6, 'Head office', 0");
        }

        [Fact]
        public void A_job_its_issues_and_its_site_with_the_invoice_site_download()
        {
            using (ReplacementServer server = TestApp.Signed_In(""))
            {
                Jobs_and_sites(server);
                // Returns 1 and stores the completed and approved day numbers unchanged.
                Assert.Equal(1, cydelor_database_module.GET_job_record(9));
                Assert.Equal("Door sticks|20100|20050", TestApp.Local("SELECT job_description || '|' || job_completed_date || '|' || job_approved_date FROM bb_job_description WHERE job_id = 9"));
                // Only issue 30 is stored; issue 31 belongs to job 8.
                cydelor_database_module.GET_job_description_issue_record(9, 0);
                Assert.Equal("30|Hinge", TestApp.Local("SELECT job_issue_id || '|' || job_issue FROM bb_job_description_issue"));
                // Downloading site 5 also brings its invoice site 6. Ordered by id, the names join
                // as site 5's name, a comma, then site 6's name.
                Assert.Equal(1, cydelor_database_module.GET_site_record(5));
                Assert.Equal("Depot,Head office", TestApp.Local("SELECT group_concat(site_name) FROM (SELECT site_name FROM bb_site_description ORDER BY site_id)"));

                // Two sites that bill each other end the chain of invoice sites.
                server.Query("UPDATE bb_site_description SET invoice_site_id = 5, site_name = 'Head office 2' WHERE site_id = 6");
                // With 6 pointing back at 5 the call still returns 1, and the repeat download
                // refreshes site 6 to its new name.
                Assert.Equal(1, cydelor_database_module.GET_site_record(5));
                Assert.Equal("Head office 2", TestApp.Local("SELECT site_name FROM bb_site_description WHERE site_id = 6"));
            }
        }

        [Fact]
        public void A_failed_download_stores_nothing_and_returns_0()
        {
            // Without Signed_In the reset and the database creation are done here. SERVER_URL then
            // points at a port from Free_Port, which this fact treats as having no listener.
            TestApp.Reset();
            cydelor_database_module.check_database_exists(false);
            cydelor_module.SERVER_URL = "http://127.0.0.1:" + TestApp.Free_Port() + "/cydelor/";
            // Both downloads return 0, and the later count shows no job row was written.
            Assert.Equal(0, cydelor_database_module.GET_job_record(9));
            Assert.Equal(0, cydelor_database_module.GET_site_contact_records(5, 0));
            Assert.Equal("0", TestApp.Local("SELECT COUNT(*) FROM bb_job_description"));
        }

        [Fact]
        public void Schedules_for_a_range_and_person_bring_their_jobs_and_sites()
        {
            // The window runs from today to seven days on.
            int from = Today, to = Today + 7;
            // Schedule 3 (job 9) falls on day from+1, inside the window. Schedule 4 (job 8) falls
            // on from+2 but is tied to another person. The sales schedule table is created empty.
            using (ReplacementServer server = TestApp.Signed_In(
                "CREATE TABLE bb_job_schedule (roster_id INTEGER PRIMARY KEY, job_id, roster_start_date, roster_start_time, roster_end_date, roster_end_time, roster_confirmed, roster_description, roster_created_by, roster_created_date, roster_revised_by, roster_revised_date);\n" +
                "INSERT INTO bb_job_schedule VALUES (3, 9, " + (from + 1) + ", '08:00:00', " + (from + 1) + ", '10:00:00', 1, 'Door', 7, 1, 7, 1), (4, 8, " + (from + 2) + ", '08:00:00', " + (from + 2) + ", '10:00:00', 1, 'Not mine', 7, 1, 7, 1);\n" +
                "CREATE TABLE bb_sales_schedule (roster_id INTEGER PRIMARY KEY, quote_id, roster_start_date, roster_end_date);\n"))
            {
                Jobs_and_sites(server);
                // Row 70 is person 42 on schedule 3, row 71 is person 43 on schedule 4, and row 72
                // is person 40000 on schedule 3. The check below expects 70 and 72: every employee
                // row of the person's schedules comes down, and nothing from schedule 4.
                TestApp.Server_Table(server, "bb_job_schedule_employee", "job_schedule_employee_id, person_id, job_id, job_schedule_id, job_schedule_date, job_schedule_employee_start_time", "70, 42, 9, 3, " + (from + 1) + ", '08:00:00'", "71, 43, 8, 4, " + (from + 2) + ", '08:00:00'", "72, 40000, 9, 3, " + (from + 1) + ", '08:00:00'");
                // Generic schedule 4 is on site 5 at from+3, in the window, with person 42 on it
                // through employee row 80.
                TestApp.Server_Table(server, "bb_generic_schedule", "generic_schedule_id, site_id, generic_schedule_start_date, generic_schedule_end_date, generic_schedule_start_time", "4, 5, " + (from + 3) + ", " + (from + 3) + ", '13:00:00'");
                TestApp.Server_Table(server, "bb_generic_schedule_employee", "generic_schedule_employee_id, person_id, site_id, generic_schedule_id", "80, 42, 5, 4");
                TestApp.Server_Table(server, "bb_person_description", "person_id, person_display_name", "42, 'Sam Tech'", "44, 'Kim Owner'");
                TestApp.Server_Table(server, "bb_person_email", "person_email_id, person_id, person_email_address", "90, 44, 'kim@example.org'");
                TestApp.Server_Table(server, "bb_person_phone", "person_phone_id, person_id");
                TestApp.Server_Table(server, "bb_person_address", "person_address_id, person_id");
                TestApp.Server_Table(server, "bb_site_person", "site_person_id, site_id, person_id", "100, 5, 44");
                TestApp.Server_Table(server, "bb_area_description", "area_id, site_id, area_description", "110, 5, 'Foyer'");
                TestApp.Server_Table(server, "bb_automated_alarm_message_person", "alarm_message_person_id, person_id, site_id", "120, 44, 5");
                // Alarm 20 is on site 5 and alarm 21 on site 6; only 20 should be stored for the
                // scheduled site.
                TestApp.Server_Table(server, "bb_alarm_description", "alarm_id, site_id", "20, 5", "21, 6");
                // The alarm child tables are created with just an alarm_id column, so they exist
                // for the download to read; two user-list rows are then added for alarm 20.
                foreach (string table in new[] { "bb_alarm_area", "bb_alarm_area_list", "bb_alarm_opncls_list", "bb_alarm_user_list", "bb_alarm_user_opncls_list", "bb_alarm_zone_opncls_list" })
                    TestApp.Server_Table(server, table, "alarm_id");
                server.Query("INSERT INTO bb_alarm_user_list (alarm_id, alarm_user_number, alarm_user_name) VALUES (20, 1, 'Manager'), (20, 2, 'Cleaner')");
                TestApp.Server_Table(server, "bb_file_description", "file_id");
                TestApp.Server_Table(server, "bb_file_site", "file_site_id");
                TestApp.Server_Table(server, "bb_file_quote", "file_quote_id");
                TestApp.Server_Table(server, "bb_file_job", "file_job_id");
                // This barcode is for job 9 but person 43, yet it is expected after the schedule
                // download, which takes barcodes by the scheduled job.
                TestApp.Server_Table(server, "bb_product_sub_barcode", "product_sub_barcode_id, product_sub_id, product_sub_barcode, job_id, person_id", "600, 500, 'BC-600', 9, 43");

                // Stores only schedule 3; schedule 4 is not this person's.
                Assert.Equal(1, cydelor_database_module.GET_job_schedule_records(from, to, 42));
                Assert.Equal("3|9", TestApp.Local("SELECT job_schedule_id || '|' || job_id FROM bb_job_schedule"));
                Assert.Equal("70,72", TestApp.Local("SELECT group_concat(job_schedule_employee_id) FROM bb_job_schedule_employee"));
                Assert.Equal(1, cydelor_database_module.GET_generic_schedule_records(from, to, 42));
                Assert.Equal("4|5|80", TestApp.Local("SELECT g.generic_schedule_id || '|' || g.site_id || '|' || e.generic_schedule_employee_id FROM bb_generic_schedule g, bb_generic_schedule_employee e"));

                // Brings the description and issues of each scheduled job, here job 9 with issue
                // 30.
                Assert.Equal(1, cydelor_database_module.GET_job_description_schedule_records(from, to, 42));
                Assert.Equal("Door sticks|Hinge", TestApp.Local("SELECT j.job_description || '|' || i.job_issue FROM bb_job_description j, bb_job_description_issue i WHERE i.job_id = j.job_id"));
                Assert.Equal("BC-600", TestApp.Local("SELECT product_sub_barcode FROM bb_product_sub_barcode WHERE job_id = 9"));
                // Person 42 counts as allocated through site 5 or through job 9. Person 43's only
                // schedule was never stored locally, so the check for 43 is false.
                Assert.True(cydelor_database_module.IS_person_allocated_job_site(42, 5, 0));
                Assert.True(cydelor_database_module.IS_person_allocated_job_site(42, 0, 9));
                Assert.False(cydelor_database_module.IS_person_allocated_job_site(43, 5, 0));

                // Brings the site of each scheduled job, with its areas, the alarm 20 records, the
                // site contacts and the alarm-message person.
                Assert.Equal(1, cydelor_database_module.GET_site_description_job_schedule_records(from, to, 42));
                Assert.Equal("Depot", TestApp.Local("SELECT site_name FROM bb_site_description WHERE site_id = 5"));
                Assert.Equal("Foyer", TestApp.Local("SELECT area_description FROM bb_area_description WHERE site_id = 5"));
                Assert.Equal("20|Manager,Cleaner", TestApp.Local("SELECT d.alarm_id || '|' || (SELECT group_concat(alarm_user_name) FROM bb_alarm_user_list) FROM bb_alarm_description d"));
                Assert.Equal("kim@example.org", TestApp.Local("SELECT e.person_email_address FROM bb_site_person s, bb_person_email e WHERE s.site_id = 5 AND e.person_id = s.person_id"));
                Assert.Equal("44", TestApp.Local("SELECT person_id FROM bb_automated_alarm_message_person WHERE site_id = 5"));

                // A local sales schedule row for site 6 on from+1 is what leads the next call to
                // download site 6.
                cydelor_database_module.execute_database_command("INSERT INTO bb_sales_schedule (sales_schedule_id, site_id, sales_schedule_start_date) VALUES (1, 6, " + (from + 1) + ")");
                Assert.Equal(1, cydelor_database_module.GET_site_description_sales_schedule_records(from, to, 42));
                Assert.Equal("Head office", TestApp.Local("SELECT site_name FROM bb_site_description WHERE site_id = 6"));
            }
        }

        [Fact]
        public void Quotes_with_their_lines_and_payment_methods_download()
        {
            int from = Today, to = Today + 7;
            // Sales schedule 1 points at quote 40 on from+1, inside the window. Schedule 2 points
            // at quote 49 five days after the window ends, so 49 must not come down.
            using (ReplacementServer server = TestApp.Signed_In(
                "CREATE TABLE bb_sales_schedule (roster_id INTEGER PRIMARY KEY, quote_id, roster_start_date, roster_end_date);\n" +
                "INSERT INTO bb_sales_schedule VALUES (1, 40, " + (from + 1) + ", " + (from + 1) + "), (2, 49, " + (to + 5) + ", " + (to + 5) + ");\n" +
                "CREATE TABLE bb_site_quote_description (quote_id INTEGER PRIMARY KEY, quote_name, quote_description, quote_works, quote_type, quote_status, site_id, quote_amount, quote_allocated_to, quote_expiry_date, quote_sub_type, quote_conditions, quote_internal_notes, job_id, quote_source, quote_catagory, email_quote, quote_email_count, job_estimated_hours, quote_created_by, quote_created_date, quote_created_time, quote_revised_time, quote_revised_by, quote_revised_date);\n" +
                "INSERT INTO bb_site_quote_description VALUES (40, 'Cameras', 'Four cameras', 'Install', 'Sale', 'Open', 5, '1200.00', 7, 20500, 'CCTV', 'None', 'Ladder', 9, 'Phone', 'Security', 0, 0, 6, 7, 20000, '09:00:00', '09:00:00', 7, 20000), " +
                "(49, 'Later', '', '', '', '', 5, '0', 7, 0, '', '', '', 0, '', '', 0, 0, 0, 7, 0, '', '', 7, 0);\n"))
            {
                // These local rows use negative ids and record_syncronise 1. Uploading them and
                // then deleting them locally leaves the lines only on the server for the downloads
                // below.
                cydelor_database_module.execute_database_command("INSERT INTO bb_quote_product_link (quote_product_id, quote_id, product_id, quote_product_qty, quote_product_price, quote_product_label, quote_product_revised_date, record_syncronise) VALUES (-1, 40, 400, 3.5, 129.95, 'Dome camera', 20000, 1)");
                cydelor_database_module.execute_database_command("INSERT INTO bb_job_service_sub_product_link (job_service_sub_product_id, job_id, sub_product_id, job_service_sub_product_qty, job_service_sub_product_revised_date, record_syncronise) VALUES (-1, 9, 500, 2, 20000, 1)");
                cydelor_database_module.UPLOAD_bb_quote_product_link_RECORDS("");
                cydelor_database_module.UPLOAD_bb_job_service_sub_product_link_RECORDS("");
                cydelor_database_module.execute_database_command("DELETE FROM bb_quote_product_link");
                cydelor_database_module.execute_database_command("DELETE FROM bb_job_service_sub_product_link");
                // Method 61 belongs to quote 40. Method 62 belongs only to site 6, so a request
                // for quote 40, job 9 and site 5 must not return it.
                TestApp.Server_Table(server, "bb_quote_invoice_methods", "invoice_type_id, quote_id, job_id, site_id, pay_by_name", "61, 40, 0, 0, 'Card'", "62, 0, 0, 6, 'Other site'");

                // Only quote 40 is stored, with record_syncronise 0 as a server copy. Its product
                // line comes back under server id 1, with 3.5 and 129.95 unchanged.
                Assert.Equal(1, cydelor_database_module.GET_bb_schedule_site_quote_description_RECORDS(from, to, 42));
                Assert.Equal("Cameras|5|0", TestApp.Local("SELECT customer_quote_name || '|' || customer_quote_site_id || '|' || record_syncronise FROM bb_site_quote_description"));
                Assert.Equal("1|400|3.5|129.95|Dome camera", TestApp.Local("SELECT quote_product_id || '|' || product_id || '|' || quote_product_qty || '|' || quote_product_price || '|' || quote_product_label FROM bb_quote_product_link WHERE quote_id = 40"));
                cydelor_database_module.execute_database_command("DELETE FROM bb_quote_product_link");
                // After the local lines are deleted, the line for quote 40 and the service product
                // for job 9 each download again on their own.
                Assert.Equal(1, cydelor_database_module.GET_bb_quote_product_link_RECORDS(0, 40));
                Assert.Equal(1, cydelor_database_module.GET_bb_job_service_sub_product_link_RECORDS(0, 9));
                Assert.Equal("500|2", TestApp.Local("SELECT sub_product_id || '|' || job_service_sub_product_qty FROM bb_job_service_sub_product_link WHERE job_id = 9"));
                Assert.Equal(1, cydelor_database_module.GET_bb_quote_invoice_methods_RECORDS(40, 9, 5));
                Assert.Equal("Card", TestApp.Local("SELECT group_concat(pay_by_name) FROM bb_quote_invoice_methods"));

                // Each sync of a job replaces its quote lines, service products and payment methods.
                cydelor_database_module.execute_database_command("INSERT INTO bb_job_schedule (job_schedule_id, job_id, job_schedule_start_date, job_schedule_end_date) VALUES (3, 9, " + (from + 1) + ", " + (from + 1) + ")");
                TestApp.Server_Table(server, "bb_job_description", "job_id, site_id, quote_id", "9, 5, 40");
                Assert.Equal(1, cydelor_database_module.GET_job_description_schedule_records(from, to, 42));
                // The server column names differ from the local ones: product_quantity here is
                // read locally as quote_product_qty.
                server.Query("UPDATE bb_quote_product_link SET product_quantity = 4");
                server.Query("UPDATE bb_job_service_sub_product_link SET job_service_sub_product_quantity = 5");
                server.Query("UPDATE bb_quote_invoice_methods SET pay_by_name = 'Cash' WHERE invoice_type_id = 61");
                // After a second sync, each group_concat holds a single new value (4, 5, Cash), so
                // the rows were replaced rather than added again.
                Assert.Equal(1, cydelor_database_module.GET_job_description_schedule_records(from, to, 42));
                Assert.Equal("4|5|Cash", TestApp.Local("SELECT (SELECT group_concat(quote_product_qty) FROM bb_quote_product_link) || '|' || " +
                    "(SELECT group_concat(job_service_sub_product_qty) FROM bb_job_service_sub_product_link) || '|' || (SELECT group_concat(pay_by_name) FROM bb_quote_invoice_methods)"));

                // A quote changed here keeps its row and its own new lines when the server's copy comes.
                cydelor_database_module.execute_database_command("UPDATE bb_site_quote_description SET customer_quote_name = 'Edited', record_syncronise = 1");
                cydelor_database_module.execute_database_command("INSERT INTO bb_quote_product_link (quote_product_id, quote_id, product_id, record_syncronise) VALUES (-2, 40, 401, 1)");
                Assert.Equal(1, cydelor_database_module.GET_bb_schedule_site_quote_description_RECORDS(from, to, 42));
                Assert.Equal("Edited|401,400", TestApp.Local("SELECT customer_quote_name || '|' || (SELECT group_concat(product_id) FROM bb_quote_product_link) FROM bb_site_quote_description"));
            }
        }

        [Fact]
        public void Products_their_files_sub_items_and_barcodes_download()
        {
            using (ReplacementServer server = TestApp.Signed_In(""))
            {
                // Product 400 has revised date 20000 and product 401 has 10. With 100 as the
                // argument only 400 is stored.
                TestApp.Server_Table(server, "bb_product_description", "product_id, product_name, product_revised_date", "400, 'Camera', 20000", "401, 'Old', 10");
                // The file data is a blob literal; comparing its hex checks that the bytes are
                // stored unchanged.
                TestApp.Server_Table(server, "bb_product_file_description", "product_file_id, product_id, product_file_name, product_file_data, product_file_revised_date", "450, 400, 'camera.png', X'89504E47', 20000");
                TestApp.Server_Table(server, "bb_quote_product_link", "quote_product_id");
                // Item 500 has sundry 0 and item 501 has sundry 1; only 500 is expected locally.
                TestApp.Server_Table(server, "bb_product_sub_item", "product_sub_id, product_id, sub_product_name, sub_product_sundry, sub_product_revised_date", "500, 400, 'Bracket', 0, 20000", "501, 400, 'Screws', 1, 20000");
                // Both barcodes are for job 9, but only 600 belongs to person 42, the person asked
                // for below.
                TestApp.Server_Table(server, "bb_product_sub_barcode", "product_sub_barcode_id, product_sub_id, product_sub_barcode, job_id, person_id", "600, 500, 'BC-600', 9, 42", "601, 500, 'BC-601', 9, 43");

                Assert.Equal(1, cydelor_database_module.GET_product_description_records(100));
                Assert.Equal("Camera", TestApp.Local("SELECT group_concat(product_name) FROM bb_product_description"));
                Assert.Equal(1, cydelor_database_module.GET_product_file_records(0, "", ""));
                Assert.Equal("camera.png|89504E47", TestApp.Local("SELECT product_file_name || '|' || hex(product_file_data) FROM bb_product_file_description WHERE product_id = 400"));
                Assert.Equal(1, cydelor_database_module.GET_product_sub_item_records(0));
                Assert.Equal("Bracket", TestApp.Local("SELECT group_concat(sub_product_name) FROM bb_product_sub_item"));
                Assert.Equal(1, cydelor_database_module.GET_product_sub_barcode_records(9, 42));
                Assert.Equal("BC-600", TestApp.Local("SELECT group_concat(product_sub_barcode) FROM bb_product_sub_barcode"));
            }
        }

        [Fact]
        public void Each_site_download_fills_its_own_tables()
        {
            using (ReplacementServer server = TestApp.Signed_In(""))
            {
                TestApp.Server_Table(server, "bb_person_description", "person_id, person_display_name, person_revised_date", "44, 'Kim Owner', 20000", "45, 'Lee Other', 20000");
                TestApp.Server_Table(server, "bb_person_email", "person_email_id, person_id, person_email_address", "90, 44, 'kim@example.org'");
                TestApp.Server_Table(server, "bb_person_phone", "person_phone_id, person_id, person_phone_number", "91, 44, '0400 000 000'");
                TestApp.Server_Table(server, "bb_person_address", "person_address_id, person_id, person_address_city", "92, 45, 'Perth'");
                TestApp.Server_Table(server, "bb_site_person", "site_person_id, site_id, person_id", "100, 5, 44");
                // Area 111 is on site 6. Both server rows carry record_syncronise 1, but the local
                // copy is expected to hold 0.
                TestApp.Server_Table(server, "bb_area_description", "area_id, site_id, area_description, record_syncronise", "110, 5, 'Foyer', 1", "111, 6, 'Elsewhere', 1");
                TestApp.Server_Table(server, "bb_automated_alarm_message_person", "alarm_message_person_id, person_id, site_id", "120, 44, 5");
                TestApp.Server_Table(server, "bb_alarm_description", "alarm_id, site_id, alarm_revised_date", "20, 5, 20000");
                TestApp.Server_Table(server, "bb_alarm_area", "alarm_id, record_number, reference_description", "20, 1, 'Zone 1'");
                foreach (string table in new[] { "bb_alarm_area_list", "bb_alarm_opncls_list", "bb_alarm_user_list", "bb_alarm_user_opncls_list", "bb_alarm_zone_opncls_list" })
                    TestApp.Server_Table(server, table, "alarm_id");

                // Returns 4 here and stores site 5's contact with the phone number.
                Assert.Equal(4, cydelor_database_module.GET_site_contact_records(5, 0));
                Assert.Equal("Kim Owner|0400 000 000", TestApp.Local("SELECT d.person_display_name || '|' || p.person_phone_number FROM bb_person_description d, bb_person_phone p, bb_site_person s WHERE s.site_id = 5 AND d.person_id = s.person_id AND p.person_id = d.person_id"));
                // Returns 2 here and brings the person's address row.
                Assert.Equal(2, cydelor_database_module.GET_contact_records(45, 0));
                Assert.Equal("Perth", TestApp.Local("SELECT person_address_city FROM bb_person_address WHERE person_id = 45"));
                // Only site 5's area is stored, and as a downloaded row its record_syncronise is
                // 0.
                Assert.Equal(1, cydelor_database_module.GET_site_area_description_RECORDS("5"));
                Assert.Equal("Foyer|0", TestApp.Local("SELECT group_concat(area_description || '|' || record_syncronise) FROM bb_area_description"));
                // Downloading the same alarms twice still leaves one bb_alarm_area row, so a
                // repeat download replaces rows rather than duplicating them.
                Assert.Equal(2, cydelor_database_module.GET_site_alarm_RECORDS(5, 0));
                Assert.Equal(2, cydelor_database_module.GET_site_alarm_RECORDS(5, 0));
                Assert.Equal("20|Zone 1|1", TestApp.Local("SELECT alarm_id || '|' || reference_description || '|' || COUNT(*) FROM bb_alarm_area"));
                // Stores the alarm-message person linked to site 5.
                Assert.Equal(1, cydelor_database_module.GET_automated_alarm_message_person_RECORDS("5"));
                Assert.Equal("44", TestApp.Local("SELECT person_id FROM bb_automated_alarm_message_person"));
            }
        }
    }
}
