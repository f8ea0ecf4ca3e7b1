/*
 * Tests the sync layer of cydelor_database_module against a ReplacementServer, and finishes with a
 * set of lookups that run only on the local database. Most upload tests seed local rows with
 * negative ids and record_syncronise = 1, then call the UPLOAD methods. They then compare what the
 * server stored, read through Stored, with the local rows, read through TestApp.Local. The checks
 * are that server ids replaced the negative ones, that pending flags dropped to 0, and that rows
 * pointing at an uploaded parent now carry its new id. Parents are uploaded before children,
 * because a child's foreign key is only rewritten once its parent has a server id. Download tests
 * seed the server through TestApp.Signed_In or TestApp.Server_Table, call the GET methods, and
 * read back the local copies.
 */
using System;
using System.Linq;
using Android.App;
using CydelorServer;
using WelroTo;
using Xunit;

namespace WelroTo.Tests
{
    /// <summary>Pending local rows uploaded with their server ids written back; roster and note downloads.</summary>
    public class SyncTests
    {
        /// <summary>
        /// Writes go through execute_database_command and return nothing, while reads in these
        /// tests use TestApp.Local, so every pending row is staged with this helper before the
        /// method under test runs.
        /// </summary>
        private static void Local(string sql)
        {
            cydelor_database_module.execute_database_command(sql);
        }

        /// <summary>
        /// Flattens a server query into one string: each row's values are joined with '|' in the
        /// order row.Values yields them, and rows are joined with ','. For example, one row holding
        /// 1 and 'Roof' gives "1|Roof", while a second uploaded copy would add ",2|Roof", so
        /// single-row expectations also prove there is no duplicate.
        /// </summary>
        private static string Stored(ReplacementServer server, string sql)
        {
            return string.Join(",", server.Query(sql).Select(row => string.Join("|", row.Values)));
        }

        /// <summary>
        /// Downloads notes filtered by site and job, plus job and generic roster employees, and
        /// checks their link rows, person details, contact rows and the onsite notification.
        /// </summary>
        [Fact]
        public void Notes_and_roster_employees_download_with_their_links_contacts_and_alerts()
        {
            // A date value three above today's, written into the roster row so the schedule is
            // dated after today and its notification date can be checked below.
            int future = (int)cydelor_module.todays_date() + 3;
            // Note 50 links to site 5 and job 9, while note 51 links only to site 6, so a site 5
            // and job 9 request should keep one note. Job 9 belongs to site 5, whose name is the
            // text the notification must show. Only person 43 has an email row, which makes the
            // contact download visible.
            string seed =
                "CREATE TABLE bb_super_note_description (super_note_id INTEGER PRIMARY KEY, super_note_title, super_note_date, super_note_distribute, super_note_description, super_note_status, super_note_created_date, super_note_created_by, super_note_created_time, super_note_revised_date, super_note_revised_by, super_note_revised_time);\n" +
                "INSERT INTO bb_super_note_description VALUES (50, 'Dog', 18000, 0, 'Beware of the dog', 1, 18000, 7, '09:00:00', 18000, 7, '09:00:00');\n" +
                "INSERT INTO bb_super_note_description VALUES (51, 'Other', 18000, 0, 'Other site', 1, 18000, 7, '09:00:00', 18000, 7, '09:00:00');\n" +
                "CREATE TABLE bb_super_note_site (super_note_site_id INTEGER PRIMARY KEY, super_note_id, site_id); INSERT INTO bb_super_note_site VALUES (60, 50, 5), (61, 51, 6);\n" +
                "CREATE TABLE bb_super_note_person (super_note_person_id INTEGER PRIMARY KEY, super_note_id, person_id);\n" +
                "CREATE TABLE bb_super_note_job (super_note_job_id INTEGER PRIMARY KEY, super_note_id, job_id); INSERT INTO bb_super_note_job VALUES (62, 50, 9);\n" +
                "CREATE TABLE bb_super_note_sales_schedule (super_note_sales_schedule_id INTEGER PRIMARY KEY, super_note_id, sales_schedule_id);\n" +
                "CREATE TABLE bb_site_description (site_id INTEGER PRIMARY KEY, site_name); INSERT INTO bb_site_description VALUES (5, 'Depot');\n" +
                "CREATE TABLE bb_job_description (job_id INTEGER PRIMARY KEY, site_id); INSERT INTO bb_job_description VALUES (9, 5);\n" +
                "CREATE TABLE bb_job_schedule (roster_id INTEGER PRIMARY KEY, roster_start_time, roster_end_time); INSERT INTO bb_job_schedule VALUES (3, '08:30:00', '12:00:00');\n" +
                "CREATE TABLE bb_job_schedule_employee (job_schedule_employee_id INTEGER PRIMARY KEY, person_id, job_id, job_schedule_id, job_schedule_employee_gps_latitude, job_schedule_employee_gps_longitude, job_schedule_employee_start_time, job_schedule_employee_end_time, job_schedule_date, job_schedule_employee_created_date, job_schedule_employee_created_by, job_schedule_employee_revised_date, job_schedule_employee_revised_by);\n" +
                "INSERT INTO bb_job_schedule_employee VALUES (70, 42, 9, 3, '-33.8', '151.2', '08:30:00', '12:00:00', " + future + ", 1, 7, 1, 7);\n" +
                "CREATE TABLE bb_generic_schedule (generic_schedule_id INTEGER PRIMARY KEY, generic_schedule_start_time, generic_schedule_end_time); INSERT INTO bb_generic_schedule VALUES (4, '13:00:00', '14:00:00');\n" +
                "CREATE TABLE bb_generic_schedule_employee (generic_schedule_employee_id INTEGER PRIMARY KEY, person_id, site_id, generic_schedule_id, generic_schedule_employee_start_time, generic_schedule_employee_end_time, generic_schedule_employee_created_date, generic_schedule_employee_created_by, generic_schedule_employee_revised_date, generic_schedule_employee_revised_by);\n" +
                "INSERT INTO bb_generic_schedule_employee VALUES (80, 43, 5, 4, '13:00:00', '14:00:00', 1, 7, 1, 7);\n" +
                "CREATE TABLE bb_person_description (person_id INTEGER PRIMARY KEY, person_display_name, person_revised_date); INSERT INTO bb_person_description VALUES (42, 'Sam Tech', 1), (43, 'Jo Guard', 1);\n" +
                "CREATE TABLE bb_person_email (person_email_id INTEGER PRIMARY KEY, person_id, person_email_address); INSERT INTO bb_person_email VALUES (90, 43, 'jo@example.org');\n" +
                "CREATE TABLE bb_person_phone (person_phone_id INTEGER PRIMARY KEY, person_id, person_phone_number);\n" +
                "CREATE TABLE bb_person_address (person_address_id INTEGER PRIMARY KEY, person_id, person_address_city);\n";
            // The server is disposed at the end of the block, so every GET call and the later
            // server insert must happen inside it.
            using (ReplacementServer server = TestApp.Signed_In(seed))
            {
                // With every filter at zero, no note is downloaded and the count is 0.
                Assert.Equal(0, cydelor_database_module.GET_super_note_records(0, 0, 0, 0));
                // The first and third arguments carry the site and job ids used in the seed, so
                // note 50 matches, note 51 on site 6 does not, and the count is 1.
                Assert.Equal(1, cydelor_database_module.GET_super_note_records(5, 0, 9, 0));
                // The whole table concatenates to a single value, so only the matching note
                // arrived, and its flag of 0 marks a downloaded row as not pending upload.
                Assert.Equal("Beware of the dog|0", TestApp.Local("SELECT super_note_description || '|' || record_syncronise FROM bb_super_note_description"));
                // Link rows keep the server's own ids (60 and 62) instead of being renumbered
                // locally.
                Assert.Equal("60|5", TestApp.Local("SELECT super_note_site_id || '|' || site_id FROM bb_super_note_site WHERE super_note_id = 50"));
                Assert.Equal("62|9", TestApp.Local("SELECT super_note_job_id || '|' || job_id FROM bb_super_note_job WHERE super_note_id = 50"));

                // Roster 3 has one employee row on the server, so one record comes back.
                Assert.Equal(1, cydelor_database_module.GET_job_schedule_employee_records(3));
                // The date value written into the seed comes back unchanged, which the
                // notification check below depends on.
                Assert.Equal("42|9|" + future, TestApp.Local("SELECT person_id || '|' || job_id || '|' || job_schedule_date FROM bb_job_schedule_employee WHERE job_schedule_employee_id = 70"));
                // The person the roster names is downloaded with it, so the roster row has a
                // display name locally.
                Assert.Equal("Sam Tech", TestApp.Local("SELECT person_display_name FROM bb_person_description WHERE person_id = 42"));
                // The expected text joins the roster date formatted as yyyy-MM-dd, the 08:30:00
                // start time and the site name, which is reached from job 9 to site 5. Only the
                // start of each shown string is compared.
                Assert.Contains(Application.Context.Shown, shown => shown.StartsWith("Notification: " + cydelor_module.epoch_date(future).ToString("yyyy-MM-dd") + " 08:30:00: CydeLor: Scheduled to be onsite Depot"));
                // A second employee is added to roster 3 on the server after the first download,
                // so a repeat call must pick up rows that arrived since.
                server.Query("INSERT INTO bb_job_schedule_employee VALUES (71, 43, 9, 3, '-33.8', '151.2', '13:00:00', '15:00:00', " + future + ", 1, 7, 1, 7)");
                // The return value is ignored here; the point is that the new row 71 lands
                // locally.
                cydelor_database_module.GET_job_schedule_employee_records(3);
                Assert.Equal("43", TestApp.Local("SELECT person_id FROM bb_job_schedule_employee WHERE job_schedule_employee_id = 71"));

                // Generic roster 4 has one employee row, which links to site 5 directly rather
                // than through a job.
                Assert.Equal(1, cydelor_database_module.GET_generic_schedule_employee_records(4));
                Assert.Equal("43|5|4", TestApp.Local("SELECT person_id || '|' || site_id || '|' || generic_schedule_id FROM bb_generic_schedule_employee WHERE generic_schedule_employee_id = 80"));
                // The contact rows of the generic roster's person are pulled along with it.
                Assert.Equal("jo@example.org", TestApp.Local("SELECT person_email_address FROM bb_person_email WHERE person_id = 43"));
            }
        }

        /// <summary>
        /// Uploads a site, a job on it, an issue on the job and an area on the site, all with local
        /// id -1, and checks that each child's reference becomes 1.
        /// </summary>
        [Fact]
        public void Pending_sites_jobs_job_issues_and_areas_upload()
        {
            using (ReplacementServer server = TestApp.Signed_In(""))
            {
                // The non-ASCII site name checks that text keeps its characters through the upload
                // encoding.
                Local("INSERT INTO bb_site_description (site_id, site_name, record_syncronise) VALUES (-1, 'Café Süd', 1)");
                Local("INSERT INTO bb_job_description (job_id, site_id, record_syncronise) VALUES (-1, -1, 1)");
                Local("INSERT INTO bb_job_description_issue (job_issue_id, job_id, job_issue, record_syncronise) VALUES (-1, -1, 'Leak', 1)");
                Local("INSERT INTO bb_area_description (area_id, site_id, area_description, record_syncronise) VALUES (-1, -1, 'Roof', 1)");
                // This alarm area row is not pending (flag 0), yet the assertion below expects its
                // area_id to change from -1 to 1 once the area uploads.
                Local("INSERT INTO bb_alarm_area (alarm_id, area_id, record_number, record_syncronise) VALUES (20, -1, 1, 0)");

                // The site upload runs twice; the single-row server expectation shows the second
                // call finds nothing pending and adds no copy.
                cydelor_database_module.UPLOAD_bb_site_description_RECORDS();
                cydelor_database_module.UPLOAD_bb_site_description_RECORDS();
                // The job uploads after the site, so its site_id of -1 has already become 1, as
                // the server's "1|1" confirms.
                cydelor_database_module.UPLOAD_bb_job_description_RECORDS();
                cydelor_database_module.UPLOAD_bb_job_description_issue_RECORDS("", "");
                cydelor_database_module.UPLOAD_bb_area_description_RECORDS("");

                Assert.Equal("1|Café Süd", Stored(server, "SELECT site_id, site_name FROM bb_site_description"));
                Assert.Equal("1|0", TestApp.Local("SELECT site_id || '|' || record_syncronise FROM bb_site_description"));
                Assert.Equal("1|1", Stored(server, "SELECT job_id, site_id FROM bb_job_description"));
                Assert.Equal("1|0", TestApp.Local("SELECT job_id || '|' || record_syncronise FROM bb_job_description"));
                Assert.Equal("1|1|Leak", Stored(server, "SELECT job_issue_id, job_id, job_issue FROM bb_job_description_issue"));
                Assert.Equal("1|0", TestApp.Local("SELECT job_issue_id || '|' || record_syncronise FROM bb_job_description_issue"));
                Assert.Equal("1|1|Roof", Stored(server, "SELECT area_id, site_id, area_description FROM bb_area_description"));
                // One area row and one alarm area row join to a single result: the area now has id
                // 1 and flag 0, and the alarm area points at 1.
                Assert.Equal("1|0|1", TestApp.Local("SELECT d.area_id || '|' || d.record_syncronise || '|' || a.area_id FROM bb_area_description d, bb_alarm_area a"));
            }
        }

        /// <summary>
        /// Checks that text with a leading percent sign goes up unchanged, and that text with
        /// double quotes comes down unchanged.
        /// </summary>
        [Fact]
        public void A_leading_percent_and_a_double_quote_survive_upload_and_download()
        {
            using (ReplacementServer server = TestApp.Signed_In(""))
            {
                // A percent sign followed by two hex digits must reach the server as typed, not be
                // read as an escape sequence.
                Local("INSERT INTO bb_area_description (area_id, site_id, area_description, record_syncronise) VALUES (-1, 5, '%41 rear door', 1)");
                cydelor_database_module.UPLOAD_bb_area_description_RECORDS("");
                Assert.Equal("%41 rear door", Stored(server, "SELECT area_description FROM bb_area_description"));

                // The server note's description holds literal double quotes, which the download
                // must keep intact.
                TestApp.Server_Table(server, "bb_super_note_description", "super_note_id, super_note_description", "52, 'Use the \"side\" gate'");
                TestApp.Server_Table(server, "bb_super_note_site", "super_note_site_id, super_note_id, site_id", "63, 52, 5");
                // The three link tables are created empty with only super_note_id, so the note
                // download can query them and find no rows.
                foreach (string table in new[] { "bb_super_note_person", "bb_super_note_job", "bb_super_note_sales_schedule" })
                    TestApp.Server_Table(server, table, "super_note_id");
                // Site 5 matches the site link row 63, so the quoted note is the one record
                // downloaded.
                Assert.Equal(1, cydelor_database_module.GET_super_note_records(5, 0, 0, 0));
                Assert.Equal("Use the \"side\" gate", TestApp.Local("SELECT super_note_description FROM bb_super_note_description"));
            }
        }

        /// <summary>
        /// Uploads an alarm and the lists that hang off it, checking alarm id rewriting and a
        /// repeated pass over the list uploads.
        /// </summary>
        [Fact]
        public void Pending_alarms_and_their_lists_upload()
        {
            using (ReplacementServer server = TestApp.Signed_In(""))
            {
                // The alarm takes local id -1, and every list row below refers to it by that id.
                Local("INSERT INTO bb_alarm_description (alarm_id, site_id, record_syncronise) VALUES (-1, 5, 1)");
                Local("INSERT INTO bb_alarm_user_list (alarm_id, alarm_user_number, alarm_user_name, record_syncronise) VALUES (-1, 1, 'Manager', 1)");
                Local("INSERT INTO bb_alarm_area (alarm_id, area_id, record_number, reference_description, record_syncronise) VALUES (-1, 5, 2, 'Zone 2', 1)");
                Local("INSERT INTO bb_alarm_opncls_list (alarm_opncls_id, alarm_id, alarm_opncls_description, record_syncronise) VALUES (-1, -1, 'Weekdays', 1)");
                // This row refers to both the alarm and the open/close list entry by -1, so it
                // needs two ids rewritten before its own upload.
                Local("INSERT INTO bb_alarm_user_opncls_list (alarm_user_opncls_id, alarm_id, alarm_user_number, alarm_opncls_id, record_syncronise) VALUES (-1, -1, 1, -1, 1)");
                Local("INSERT INTO bb_alarm_zone_opncls_list (alarm_zone_opncls_id, alarm_id, record_syncronise) VALUES (-1, -1, 1)");

                // After the alarm upload, the user list and zone rows already point at alarm 1
                // even though neither has been uploaded yet.
                cydelor_database_module.UPLOAD_bb_alarm_description_RECORDS();
                Assert.Equal("1|5", Stored(server, "SELECT alarm_id, site_id FROM bb_alarm_description"));
                Assert.Equal("1|0", TestApp.Local("SELECT alarm_id || '|' || record_syncronise FROM bb_alarm_description"));
                Assert.Equal("1|1", TestApp.Local("SELECT u.alarm_id || '|' || z.alarm_id FROM bb_alarm_user_list u, bb_alarm_zone_opncls_list z"));

                // The sequence runs twice. The single-row server expectations below show that the
                // second pass adds no duplicates.
                for (int sync = 0; sync < 2; sync++)
                {
                    cydelor_database_module.UPLOAD_bb_alarm_user_list_RECORDS("");
                    // The open/close list uploads before the user open/close list, so the latter's
                    // alarm_opncls_id of -1 becomes 1 first.
                    cydelor_database_module.UPLOAD_bb_alarm_opncls_list_RECORDS("");
                    cydelor_database_module.UPLOAD_bb_alarm_user_opncls_list_RECORDS("");
                    cydelor_database_module.UPLOAD_bb_alarm_area_RECORDS("1");
                }

                Assert.Equal("1|1|Manager", Stored(server, "SELECT alarm_id, alarm_user_number, alarm_user_name FROM bb_alarm_user_list"));
                Assert.Equal("1|Weekdays", Stored(server, "SELECT alarm_id, alarm_opncls_description FROM bb_alarm_opncls_list"));
                Assert.Equal("1|1|1", Stored(server, "SELECT alarm_id, alarm_user_number, alarm_opncls_id FROM bb_alarm_user_opncls_list"));
                // The last field sums the pending flags of four tables. A total of 0 means every
                // row was cleared, while the first three fields show the open/close id rewritten
                // from -1 to 1.
                Assert.Equal("1|1|1|0", TestApp.Local("SELECT o.alarm_opncls_id || '|' || u.alarm_user_opncls_id || '|' || u.alarm_opncls_id || '|' || (o.record_syncronise + u.record_syncronise + " +
                    "(SELECT SUM(record_syncronise) FROM bb_alarm_user_list) + (SELECT SUM(record_syncronise) FROM bb_alarm_area)) FROM bb_alarm_opncls_list o, bb_alarm_user_opncls_list u"));
                // The alarm area keeps its record number 2 and reference text on the server.
                Assert.Equal("1|2|Zone 2", Stored(server, "SELECT alarm_id, record_number, reference_description FROM bb_alarm_area"));
            }
        }

        /// <summary>
        /// Uploads a quote, its product line, a job sub-product link and a payment method.
        /// </summary>
        [Fact]
        public void Pending_quotes_lines_and_payment_methods_upload()
        {
            using (ReplacementServer server = TestApp.Signed_In(""))
            {
                // Locally the quote id and name sit in customer_quote_id and customer_quote_name,
                // but the server expectation below reads quote_id and quote_name.
                Local("INSERT INTO bb_site_quote_description (customer_quote_id, customer_quote_name, customer_quote_site_id, record_syncronise) VALUES (-1, 'Cameras', 5, 1)");
                Local("INSERT INTO bb_quote_product_link (quote_product_id, quote_id, product_id, record_syncronise) VALUES (-1, -1, 400, 1)");
                Local("INSERT INTO bb_job_service_sub_product_link (job_service_sub_product_id, job_id, sub_product_id, record_syncronise) VALUES (-1, 9, 500, 1)");
                Local("INSERT INTO bb_job_payment_method (payment_type_id, payment_job_id, payment_amount, record_syncronise) VALUES (-1, 9, 99.5, 1)");

                cydelor_database_module.UPLOAD_bb_site_quote_description_RECORDS();
                // The quote upload alone changes the product line's quote_id from -1 to 1, before
                // that line is uploaded itself.
                Assert.Equal("1", TestApp.Local("SELECT quote_id FROM bb_quote_product_link"));
                cydelor_database_module.UPLOAD_bb_quote_product_link_RECORDS("");
                cydelor_database_module.UPLOAD_bb_job_service_sub_product_link_RECORDS("");
                cydelor_database_module.UPLOAD_bb_job_payment_method_RECORDS("");

                Assert.Equal("1|Cameras", Stored(server, "SELECT quote_id, quote_name FROM bb_site_quote_description"));
                Assert.Equal("1|0", TestApp.Local("SELECT customer_quote_id || '|' || record_syncronise FROM bb_site_quote_description"));
                Assert.Equal("1|1|400", Stored(server, "SELECT quote_product_id, quote_id, product_id FROM bb_quote_product_link"));
                Assert.Equal("1|0", TestApp.Local("SELECT quote_product_id || '|' || record_syncronise FROM bb_quote_product_link"));
                Assert.Equal("1|0", TestApp.Local("SELECT job_service_sub_product_id || '|' || record_syncronise FROM bb_job_service_sub_product_link"));
                // The fractional amount 99.5 reaches the server as 99.5.
                Assert.Equal("1|99.5", Stored(server, "SELECT payment_type_id, payment_amount FROM bb_job_payment_method"));
                Assert.Equal("1|0", TestApp.Local("SELECT payment_type_id || '|' || record_syncronise FROM bb_job_payment_method"));
            }
        }

        /// <summary>
        /// Uploads pending part rows for sub jobs, required parts, barcodes and allocations.
        /// </summary>
        [Fact]
        public void Pending_parts_upload()
        {
            using (ReplacementServer server = TestApp.Signed_In(""))
            {
                Local("INSERT INTO bb_product_sub_jobs (product_sub_job_id, product_sub_id, job_id, record_syncronise) VALUES (-1, 301, 9, 1)");
                Local("INSERT INTO bb_product_sub_required (product_sub_required_id, product_sub_id, job_id, record_syncronise) VALUES (-1, 300, 9, 1)");
                Local("INSERT INTO bb_product_sub_barcode (product_sub_barcode_id, product_sub_barcode, record_syncronise) VALUES (-1, 'BC-1', 1)");
                Local("INSERT INTO bb_product_sub_allocation (product_sub_allocation_id, product_sub_id, record_syncronise) VALUES (-1, 303, 1)");

                // Sub jobs upload twice, and the one-row server result shows the repeat call sends
                // nothing new.
                cydelor_database_module.UPLOAD_bb_product_sub_jobs_RECORDS("");
                cydelor_database_module.UPLOAD_bb_product_sub_jobs_RECORDS("");
                cydelor_database_module.UPLOAD_bb_product_sub_required_RECORDS("");
                cydelor_database_module.UPLOAD_bb_product_sub_barcode_RECORDS("", "");
                cydelor_database_module.UPLOAD_bb_product_sub_allocation_RECORDS("", "");

                Assert.Equal("1|301", Stored(server, "SELECT product_sub_job_id, product_sub_id FROM bb_product_sub_jobs"));
                Assert.Equal("1|0", TestApp.Local("SELECT product_sub_job_id || '|' || record_syncronise FROM bb_product_sub_jobs"));
                Assert.Equal("1|0", TestApp.Local("SELECT product_sub_required_id || '|' || record_syncronise FROM bb_product_sub_required"));
                Assert.Equal("1|BC-1", Stored(server, "SELECT product_sub_barcode_id, product_sub_barcode FROM bb_product_sub_barcode"));
                Assert.Equal("1|0", TestApp.Local("SELECT product_sub_barcode_id || '|' || record_syncronise FROM bb_product_sub_barcode"));
                Assert.Equal("1|0", TestApp.Local("SELECT product_sub_allocation_id || '|' || record_syncronise FROM bb_product_sub_allocation"));
            }
        }

        /// <summary>
        /// Uploads a sales roster, a job roster with one employee, and a timesheet entry.
        /// </summary>
        [Fact]
        public void Pending_rosters_and_timesheets_upload()
        {
            using (ReplacementServer server = TestApp.Signed_In(""))
            {
                Local("INSERT INTO bb_sales_schedule (sales_schedule_id, site_id, person_id, record_syncronise) VALUES (-1, 5, 42, 1)");
                Local("INSERT INTO bb_job_schedule (job_schedule_id, job_id, record_syncronise) VALUES (-1, 9, 1)");
                // The employee row points at the job roster by its local id -1.
                Local("INSERT INTO bb_job_schedule_employee (job_schedule_employee_id, person_id, job_schedule_id, record_syncronise) VALUES (-1, 42, -1, 1)");
                // The timesheet row is created by the module rather than by raw SQL, and its
                // category text is what the server should hold.
                cydelor_database_module.ADD_timesheet_entry("Onsite");

                cydelor_database_module.UPLOAD_bb_sales_schedule_RECORDS();
                cydelor_database_module.UPLOAD_bb_job_schedule_RECORDS();
                // The job roster upload has already changed the employee row's job_schedule_id
                // from -1 to 1.
                Assert.Equal("1", TestApp.Local("SELECT job_schedule_id FROM bb_job_schedule_employee"));
                // Here the employee upload reports true.
                Assert.True(cydelor_database_module.UPLOAD_bb_job_schedule_employee_RECORDS());
                cydelor_database_module.UPLOAD_bb_employee_timesheet_RECORDS();

                // The local sales_schedule_id lands in the server column roster_id.
                Assert.Equal("1|42", Stored(server, "SELECT roster_id, person_id FROM bb_sales_schedule"));
                Assert.Equal("1|0", TestApp.Local("SELECT sales_schedule_id || '|' || record_syncronise FROM bb_sales_schedule"));
                Assert.Equal("1|9", Stored(server, "SELECT roster_id, job_id FROM bb_job_schedule"));
                Assert.Equal("1|1|42", Stored(server, "SELECT job_schedule_employee_id, job_schedule_id, person_id FROM bb_job_schedule_employee"));
                Assert.Equal("1|0", TestApp.Local("SELECT job_schedule_employee_id || '|' || record_syncronise FROM bb_job_schedule_employee"));
                Assert.Equal("1|Onsite", Stored(server, "SELECT timesheet_id, timesheet_catagory FROM bb_employee_timesheet"));
                Assert.Equal("1|0", TestApp.Local("SELECT timesheet_id || '|' || record_syncronise FROM bb_employee_timesheet"));
            }
        }

        /// <summary>
        /// Uploads a binary image with its site link, a super note with its links, and a private
        /// message with its text. It then uploads an appended note again.
        /// </summary>
        [Fact]
        public void Pending_files_super_notes_and_private_messages_upload()
        {
            using (ReplacementServer server = TestApp.Signed_In(""))
            {
                // The bytes include 0 and 255, so the server copy must match byte for byte rather
                // than as text.
                cydelor_database_module.INSERT_camera_image(new byte[] { 0, 1, 254, 255 }, "gate.jpg", "Gate", "Front gate", "site");
                // The site link row uses file id -1 and is expected below to carry the file's
                // server id 1 after the file upload.
                Local("INSERT INTO bb_file_site (file_id, site_id) VALUES (-1, 5)");
                // The assertions below expect this call to create a site link to 5, a person link
                // to 42, a job link and a sales schedule link, each of which ends up with id 1.
                cydelor_database_module.CREATE_super_note(5, 42, 9, 3, "Dog", "Beware", 18000, true);
                Local("INSERT INTO bb_privmsgs (privmsgs_id, privmsgs_subject, privmsgs_to_userid, record_syncronise) VALUES (-1, 'Parts', 8, 1)");
                // The message text row shares the message's local id -1 and is expected to become
                // 1 along with it.
                Local("INSERT INTO bb_privmsgs_text (privmsgs_text_id, privmsgs_text) VALUES (-1, 'Ordered')");

                // Binary data is compared straight from the server's file_data value, not through
                // Stored.
                cydelor_database_module.UPLOAD_bb_file_description_RECORDS("5", "site");
                cydelor_database_module.UPLOAD_bb_super_note_description_RECORDS();
                cydelor_database_module.UPLOAD_bb_privmsgs_RECORDS();

                Assert.Equal(new byte[] { 0, 1, 254, 255 }, server.Query("SELECT file_data FROM bb_file_description WHERE file_id = 1").Single()["file_data"]);
                Assert.Equal("1|0|1", TestApp.Local("SELECT d.file_id || '|' || d.record_syncronise || '|' || s.file_id FROM bb_file_description d, bb_file_site s"));
                Assert.Equal("1|Beware", Stored(server, "SELECT super_note_id, super_note_description FROM bb_super_note_description"));
                Assert.Equal("1|1|5", Stored(server, "SELECT super_note_site_id, super_note_id, site_id FROM bb_super_note_site"));
                // After upload, the note and its site link both use id 1, and the note is no
                // longer pending.
                Assert.Equal("1|0|1|1", TestApp.Local("SELECT d.super_note_id || '|' || d.record_syncronise || '|' || s.super_note_id || '|' || s.super_note_site_id FROM bb_super_note_description d, bb_super_note_site s"));
                Assert.Equal("1|1|1", TestApp.Local("SELECT p.super_note_person_id || '|' || j.super_note_job_id || '|' || s.super_note_sales_schedule_id FROM bb_super_note_person p, bb_super_note_job j, bb_super_note_sales_schedule s"));
                // The appended text goes onto note 1, and the second upload must send the changed
                // description, whose value then ends with the appended words.
                cydelor_database_module.APPEND_super_note_details(1, 0, 0, 0, 0, "Dog", "Chained");
                cydelor_database_module.UPLOAD_bb_super_note_description_RECORDS();
                Assert.EndsWith("Chained", Stored(server, "SELECT super_note_description FROM bb_super_note_description"));
                Assert.Equal("1|1|42", Stored(server, "SELECT super_note_person_id, super_note_id, person_id FROM bb_super_note_person"));
                // The server keeps the subject and the text in one row, while locally they sit in
                // two tables.
                Assert.Equal("1|Parts|Ordered", Stored(server, "SELECT privmsgs_id, privmsgs_subject, privmsgs_text FROM bb_privmsgs"));
                Assert.Equal("1|0|1", TestApp.Local("SELECT m.privmsgs_id || '|' || m.record_syncronise || '|' || t.privmsgs_text_id FROM bb_privmsgs m, bb_privmsgs_text t"));
            }
        }

        /// <summary>
        /// Checks the local lookup helpers on a fresh database with no server.
        /// </summary>
        [Fact]
        public void Local_lookups_answer_from_the_database()
        {
            TestApp.Reset();
            // The local database is created after the reset, so the tables the lookups read exist.
            cydelor_database_module.check_database_exists(false);
            // With no rows and mode -1, the next id is 1.
            Assert.Equal("1", cydelor_database_module.obtain_max_record("bb_area_description", "area_id", -1));
            Local("INSERT INTO bb_area_description (area_id, site_id, area_location, record_syncronise) VALUES (-4, 5, 'Roof', 1), (3, 5, 'Foyer', 0)");
            // With ids -4 and 3, mode -1 gives the size of the lowest negative plus one, so -4
            // gives "5". The next local id -5 is used below.
            Assert.Equal("5", cydelor_database_module.obtain_max_record("bb_area_description", "area_id", -1));
            // Mode 0 works from the highest id: 3 plus one gives "4".
            Assert.Equal("4", cydelor_database_module.obtain_max_record("bb_area_description", "area_id", 0));
            // The helper reads the column aliased as record, so the query must name its value that
            // way.
            Assert.Equal(3, cydelor_database_module.obtain_record_id("SELECT area_id AS record FROM bb_area_description WHERE area_location = 'Foyer'"));
            // This query yields 0 rather than throwing.
            Assert.Equal(0, cydelor_database_module.obtain_record_id("SELECT nothing AS record FROM bb_area_description"));
            Assert.Equal("Roof", cydelor_database_module.obtain_record_string("SELECT area_location AS record FROM bb_area_description WHERE area_id = -4"));
            // No matching row gives an empty string, not null.
            Assert.Equal("", cydelor_database_module.obtain_record_string("SELECT area_location AS record FROM bb_area_description WHERE area_id = 99"));

            // An existing area matched by site 5 and location Foyer returns its id 3, and nothing
            // is inserted.
            Assert.Equal(3, cydelor_database_module.CHECK_area_description_record_exists("5", "Foyer", "", "", "", ""));
            // No area matches, so a new pending row is written with the next local id -5, from the
            // mode -1 rule above, and that id is returned.
            Assert.Equal(-5, cydelor_database_module.CHECK_area_description_record_exists("5", "Gate", "Front gate", "G1", "", "Door"));
            Assert.Equal("5|Front gate|1", TestApp.Local("SELECT site_id || '|' || area_description || '|' || record_syncronise FROM bb_area_description WHERE area_id = -5"));
            Local("INSERT INTO bb_area_description (area_id, site_id, area_location, record_syncronise) VALUES (40000, 5, 'Hall', 0)");
            // An id past 32767 comes back unchanged.
            Assert.Equal(40000, cydelor_database_module.CHECK_area_description_record_exists("5", "Hall", "", "", "", ""));

            Local("INSERT INTO bb_operations (event_number, alarm_id) VALUES (11, 20), (14, 20), (99, 21)");
            // For alarm 20 the highest event number, 14, is returned, and alarm 21's 99 is
            // ignored.
            Assert.Equal(14, cydelor_database_module.obtain_last_operation_record("20"));
            Local("INSERT INTO bb_alarm_description (alarm_id, site_id) VALUES (20, 5), (21, 5), (22, 6)");
            // Two of the three alarms sit on site 5. An empty site id below gives 0.
            Assert.Equal(2, cydelor_database_module.obtain_site_panel_count("5"));
            Assert.Equal(0, cydelor_database_module.obtain_site_panel_count(""));
            Local("INSERT INTO bb_site_person (site_person_id, site_id, person_id) VALUES (1, 5, 42), (2, 6, 42), (3, 5, 43)");
            // With no site given, all of person 42's sites count (2). With site 6 only one counts,
            // and with no person given, site 5 counts its two people.
            Assert.Equal(2, cydelor_database_module.obtain_contact_site_count("42", ""));
            Assert.Equal(1, cydelor_database_module.obtain_contact_site_count("42", "6"));
            Assert.Equal(2, cydelor_database_module.obtain_contact_site_count("", "5"));

            Local("INSERT INTO bb_alarm_area (alarm_id, record_number) VALUES (20, 4)");
            Local("INSERT INTO bb_alarm_area_list (alarm_id, alarm_area_id) VALUES (20, 2)");
            Local("INSERT INTO bb_alarm_user_list (alarm_id, alarm_user_number) VALUES (20, 9)");
            Local("INSERT INTO bb_alarm_user_opncls_list (alarm_user_opncls_id, alarm_id, alarm_opncls_id, alarm_user_number) VALUES (31, 20, 7, 9)");
            // Each max helper returns the highest number plus one: zone 4 gives 5, area list 2
            // gives 3, and user 9 gives 10.
            Assert.Equal(5, cydelor_database_module.obtain_max_alarm_zone_record_number("20"));
            Assert.Equal(3, cydelor_database_module.obtain_max_alarm_area_record_number("20"));
            Assert.Equal(10, cydelor_database_module.obtain_max_alarm_user_record_number("20"));
            // Alarm 21 has no users, so numbering starts at 1.
            Assert.Equal(1, cydelor_database_module.obtain_max_alarm_user_record_number("21"));
            // The row matching alarm, open/close id and user number gives its id 31. A different
            // open/close id gives 0.
            Assert.Equal(31, cydelor_database_module.obtain_alarm_user_opncls_record_number("20", "7", "9"));
            Assert.Equal(0, cydelor_database_module.obtain_alarm_user_opncls_record_number("20", "8", "9"));
        }
    }
}
