/*
 * Seeds a ReplacementServer with tables and rows, runs the cydelor_database_module download calls,
 * and reads the local database back through TestApp.Local as one text value. TestApp.Server_Table
 * takes a table name, a column list and zero or more value lists; with no value lists it still
 * creates the table, empty. Each server lives inside a using block and is disposed when the case
 * ends. Several cases then damage server data and repeat a download to show which local rows
 * survive.
 */
using System;
using CydelorServer;
using WelroTo;
using Xunit;

namespace WelroTo.Tests
{
    /// <summary>Downloads of files, parts and reference data: seeded server rows and files in, local rows and bytes out.</summary>
    public class ReferenceTests
    {
        [Fact]
        public void Product_site_and_drawing_files_download_with_their_bytes()
        {
            // Signed_In also takes SQL to run on the server; none is needed here.
            using (ReplacementServer server = TestApp.Signed_In(""))
            {
                // Both product files belong to product 400, yet after the call returning 1 only
                // camera.png is stored locally, its four bytes unchanged.
                TestApp.Server_Table(server, "bb_product_file_description", "product_file_id, product_id, product_file_name, product_file_size, product_file_data", "450, 400, 'camera.png', 4, X'89504E47'", "451, 400, 'spec.pdf', 3, X'255044'");
                TestApp.Server_Table(server, "bb_file_description", "file_id, file_title, file_size, file_data, file_revised_date", "700, 'Gate', 3, X'FFD8FF', 20000", "701, 'Elsewhere', 1, X'00', 20000");
                // Site 5 links only to file 700, which also has a quote link to quote 40; file 701
                // belongs to site 6.
                TestApp.Server_Table(server, "bb_file_site", "file_site_id, site_id, file_id", "710, 5, 700", "711, 6, 701");
                TestApp.Server_Table(server, "bb_file_quote", "file_quote_id, quote_id, file_id", "720, 40, 700");
                // An empty bb_file_job table is still created, so there is a job-link table with
                // no rows.
                TestApp.Server_Table(server, "bb_file_job", "file_job_id, job_id, file_id");
                TestApp.Server_Table(server, "bb_draw_images", "draw_image_id, draw_image_name, draw_image_data, draw_image_revised_date", "800, 'Door symbol', X'0102', 20000");

                Assert.Equal(1, cydelor_database_module.GET_product_file_description_record(400, 0));
                Assert.Equal("camera.png|89504E47", TestApp.Local("SELECT group_concat(product_file_name || '|' || hex(product_file_data)) FROM bb_product_file_description"));
                // The site download must bring the file with its bytes, its site link and its
                // quote link, and leave file 701 out, so the local file count is 1.
                cydelor_database_module.GET_site_file_description_records(5);
                Assert.Equal("Gate|FFD8FF|710|40", TestApp.Local("SELECT f.file_title || '|' || hex(f.file_data) || '|' || s.file_site_id || '|' || q.quote_id FROM bb_file_description f, bb_file_site s, bb_file_quote q WHERE s.file_id = f.file_id AND q.file_id = f.file_id"));
                Assert.Equal("1", TestApp.Local("SELECT COUNT(*) FROM bb_file_description"));
                // With 0 the one drawing, revised at 20000, is downloaded with its bytes.
                cydelor_database_module.GET_draw_images_RECORDS(0);
                Assert.Equal("Door symbol|0102", TestApp.Local("SELECT draw_image_name || '|' || hex(draw_image_data) FROM bb_draw_images"));

                // A changed file whose download fails, and a drawing list of later changes only,
                // keep the stored copies.
                server.Query("UPDATE bb_file_description SET file_revised_date = 20001");
                // With file_data gone from the server, the newer revision 20001 cannot be fetched
                // in full, and the local file must keep its old bytes.
                server.Query("ALTER TABLE bb_file_description DROP COLUMN file_data");
                cydelor_database_module.GET_site_file_description_records(5);
                Assert.Equal("Gate|FFD8FF", TestApp.Local("SELECT group_concat(file_title || '|' || hex(file_data)) FROM bb_file_description"));
                cydelor_database_module.GET_draw_images_RECORDS(20001);
                Assert.Equal("Door symbol|0102", TestApp.Local("SELECT draw_image_name || '|' || hex(draw_image_data) FROM bb_draw_images"));
            }
        }

        [Fact]
        public void Parts_for_a_job_and_technician_download()
        {
            using (ReplacementServer server = TestApp.Signed_In(""))
            {
                // Of the three required rows only 300 has both job 9 and technician 42; 301 is
                // another technician and 302 another job.
                TestApp.Server_Table(server, "bb_product_sub_required", "product_sub_required_id, product_sub_id, job_id, technician_id, required_qty", "300, 500, 9, 42, 3", "301, 500, 9, 43, 1", "302, 500, 8, 42, 1");
                TestApp.Server_Table(server, "bb_product_sub_allocation", "product_sub_allocation_id, product_sub_id, job_id, technician_id, stock_adjustment_reason", "310, 500, 9, 42, 'Used'", "311, 500, 9, 43, 'Other'");

                // The job and technician go in as strings here and as integers for the allocation
                // download; each download filters on both, so only rows 300 and 310 are stored.
                cydelor_database_module.GET_product_sub_required_records("9", "42");
                Assert.Equal("300|3", TestApp.Local("SELECT group_concat(product_sub_required_id || '|' || required_qty) FROM bb_product_sub_required"));
                cydelor_database_module.GET_product_sub_allocation_records(9, 42);
                Assert.Equal("310|Used", TestApp.Local("SELECT group_concat(product_sub_allocation_id || '|' || stock_adjustment_reason) FROM bb_product_sub_allocation"));
            }
        }

        [Fact]
        public void Quote_texts_catagories_and_their_links_download()
        {
            using (ReplacementServer server = TestApp.Signed_In(""))
            {
                // Header 1 and description 2 share header id 1, and link 4 and sub-item link 5
                // share product 400, so the joins in the checks return a row only if every table
                // downloaded.
                TestApp.Server_Table(server, "bb_quote_text_header", "quote_text_header_id, quote_text_header_name, quote_text_header_revised_date", "1, 'Terms', 20000");
                TestApp.Server_Table(server, "bb_quote_text_description", "quote_text_description_id, quote_text_header_id, quote_text_description, quote_text_description_revised_date", "2, 1, 'Payment in 14 days', 20000");
                TestApp.Server_Table(server, "bb_product_catagories", "product_catagory_id, product_catagory_name, product_catagory_revised_date", "3, 'Cameras', 20000");
                TestApp.Server_Table(server, "bb_product_catagory_link", "product_catagory_link_id, product_catagory_id, product_id", "4, 3, 400");
                TestApp.Server_Table(server, "bb_product_sub_item_link", "product_sub_item_link_id, product_id, product_sub_id", "5, 400, 500");

                cydelor_database_module.GET_quote_text_header_records();
                cydelor_database_module.GET_quote_text_description_records();
                Assert.Equal("Terms: Payment in 14 days", TestApp.Local("SELECT h.quote_text_header_name || ': ' || d.quote_text_description FROM bb_quote_text_header h, bb_quote_text_description d WHERE d.quote_text_header_id = h.quote_text_header_id"));
                cydelor_database_module.GET_product_catagories_records();
                cydelor_database_module.GET_product_catagory_link_records();
                cydelor_database_module.GET_product_sub_item_link_records();
                Assert.Equal("Cameras|400|500", TestApp.Local("SELECT c.product_catagory_name || '|' || l.product_id || '|' || s.product_sub_id FROM bb_product_catagories c, bb_product_catagory_link l, bb_product_sub_item_link s WHERE l.product_catagory_id = c.product_catagory_id AND s.product_id = l.product_id"));

                // A bad number in a later record drops that download and keeps the stored rows.
                server.Query("INSERT INTO bb_quote_text_header (quote_text_header_id, quote_text_header_created_by) VALUES (6, 'x')");
                server.Query("UPDATE bb_quote_text_header SET quote_text_header_revised_date = 20001");
                server.Query("INSERT INTO bb_product_catagory_link (product_catagory_link_id, product_catagory_id) VALUES (7, 'x')");
                cydelor_database_module.GET_quote_text_header_records();
                cydelor_database_module.GET_product_catagory_link_records();
                Assert.Equal("Terms|400", TestApp.Local("SELECT h.quote_text_header_name || '|' || l.product_id FROM bb_quote_text_header h, bb_product_catagory_link l"));
            }
        }

        [Fact]
        public void Alarm_types_with_their_form_labels_and_zones_download()
        {
            using (ReplacementServer server = TestApp.Signed_In(""))
            {
                TestApp.Server_Table(server, "bb_alarm_type", "alarm_type_id, alarm_make, alarm_pricelist_url, alarm_pricelist_username, alarm_type_revised_date", "10, 'Acme', 'https://prices.example', 'dealer', 20000");
                TestApp.Server_Table(server, "bb_alarm_type_form_labels", "alarm_type_form_label_id, alarm_type_id, edit_form_label_key", "1, 10, 'First'", "2, 10, 'Second'", "3, 10, 'Third'");
                TestApp.Server_Table(server, "bb_alarm_type_form_zones", "alarm_type_form_zones_id, alarm_zone_type", "4, 'Entry'");

                cydelor_database_module.GET_alarm_type_RECORDS();
                Assert.Equal("Acme|https://prices.example|dealer", TestApp.Local("SELECT alarm_make || '|' || alarm_pricelist_url || '|' || alarm_pricelist_username FROM bb_alarm_type"));
                // The arguments 1 and 2 leave out label 1 and keep labels 2 and 3; the inner ORDER
                // BY fixes the group_concat order as Second,Third.
                cydelor_database_module.GET_alarm_type_form_labels_RECORDS(1, 2);
                Assert.Equal("Second,Third", TestApp.Local("SELECT group_concat(edit_form_label_key) FROM (SELECT edit_form_label_key FROM bb_alarm_type_form_labels ORDER BY alarm_type_form_label_id)"));
                cydelor_database_module.GET_alarm_type_form_zones_RECORDS();
                Assert.Equal("Entry", TestApp.Local("SELECT alarm_zone_type FROM bb_alarm_type_form_zones"));
            }
        }

        [Fact]
        public void Receivers_and_contact_id_codes_download_and_a_bad_number_keeps_the_stored_ones()
        {
            using (ReplacementServer server = TestApp.Signed_In(""))
            {
                TestApp.Server_Table(server, "bb_receiver_details", "receiver_id, receiver_name, ip_receiver_port", "1, 'Primary', 5000", "2, 'Backup', 5001");
                TestApp.Server_Table(server, "bb_contact_id_codes", "contact_id_code_id, contact_id_code, contact_id_code_description, code_priority", "3, 130, 'Burglary', 1", "4, 131, 'Perimeter', 2");

                // The first pass stores both rows of each table; the updates then put a
                // non-numeric port and priority on the server, and the second pass must find the
                // first pass's rows unchanged.
                for (int sync = 0; sync < 2; sync++)
                {
                    cydelor_database_module.GET_receiver_details_RECORDS();
                    Assert.Equal("Primary,Backup", TestApp.Local("SELECT group_concat(receiver_name) FROM (SELECT receiver_name FROM bb_receiver_details ORDER BY receiver_id)"));
                    cydelor_database_module.GET_contact_id_codes_RECORDS("5");
                    Assert.Equal("Burglary,Perimeter", TestApp.Local("SELECT group_concat(contact_id_code_description) FROM (SELECT contact_id_code_description FROM bb_contact_id_codes ORDER BY contact_id_code_id)"));
                    server.Query("UPDATE bb_receiver_details SET ip_receiver_port = 'x' WHERE receiver_id = 2");
                    server.Query("UPDATE bb_contact_id_codes SET code_priority = 'high' WHERE contact_id_code_id = 4");
                }
            }
        }

        [Fact]
        public void Sales_roster_employees_download_with_their_contacts()
        {
            using (ReplacementServer server = TestApp.Signed_In(""))
            {
                // Employee row 1 is in schedule 11 and row 2 in schedule 12; only the first must
                // be stored, joined to its person description.
                TestApp.Server_Table(server, "bb_sales_schedule_employee", "sales_schedule_employee_id, person_id, site_id, sales_schedule_id", "1, 44, 5, 11", "2, 45, 5, 12");
                TestApp.Server_Table(server, "bb_person_description", "person_id, person_display_name", "44, 'Kim Owner'");
                // Email, phone and address tables are seeded with only person_id and no rows, so
                // the person's contacts come back empty.
                foreach (string table in new[] { "bb_person_email", "bb_person_phone", "bb_person_address" })
                    TestApp.Server_Table(server, table, "person_id");

                cydelor_database_module.GET_sales_schedule_employee_records(11);
                Assert.Equal("1|44|Kim Owner", TestApp.Local("SELECT e.sales_schedule_employee_id || '|' || e.person_id || '|' || p.person_display_name FROM bb_sales_schedule_employee e, bb_person_description p WHERE p.person_id = e.person_id"));
                Assert.Equal("1", TestApp.Local("SELECT COUNT(*) FROM bb_sales_schedule_employee"));
            }
        }
    }
}
