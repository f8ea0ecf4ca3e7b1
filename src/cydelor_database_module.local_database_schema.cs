/*
 * Makes sure the local SQLite database file exists and carries the expected schema version, and
 * rebuilds its tables when it has to. check_database_exists gets the path from local_database_path
 * and creates an empty file if none is there. Otherwise it reads the stored version through
 * GET_config_value and compares it with local_database_version. When a rebuild is chosen, one
 * connection runs a fixed list of DROP, CREATE and INSERT statements in order, rewriting two type
 * names and the DROP form first. It ends by storing the current version in bb_config, and
 * meanwhile the shared Syncronisation_Function_Status text shows a progress message.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Mono.Data.Sqlite;

namespace WelroTo
{
    public partial class cydelor_database_module
    {
        /// <summary>
        /// Returns 1 only when the stored schema version already equals local_database_version, and
        /// 0 otherwise. Four outcomes come out of the branches below. A missing file gives 0 and a
        /// full rebuild. A version lookup that throws gives 0 and a full rebuild. A readable
        /// version that differs gives 0 and leaves the tables alone. A matching version gives 1 and
        /// leaves them alone. Further down, drop_existing_database is the only thing that decides
        /// whether the long statement list runs at all.
        /// </summary>
        public static int check_database_exists(bool drop_existing_database)
        {
            // Starts at 1, so only a branch that finds no file or a version mismatch lowers it to
            // 0. The matching-version branch sets 1 again explicitly, so every path assigns the
            // final value before the return.
            int database_status = 1;
                        
            //	Check to see if the Database Exists in the Personal Directory
            string dbFile = local_database_path();
            // A missing file is the first-run case: there is nothing to read a version from, so
            // the whole version check in the else branch is skipped and a rebuild is forced. Only
            // the file's existence is tested here, not whether it holds a usable database.
            if (File.Exists(dbFile) == false)
            {
                // Forcing the flag to true makes the block further down create every table in the
                // new file. Without it the file created next would stay empty and have no
                // bb_config to hold a version.
                drop_existing_database = true;
                // 0 tells the caller the database was not already current. The value stays 0 even
                // though the tables are built before this method returns.
                database_status = 0;
                // CreateFile from Mono.Data.Sqlite creates the file on disk with no tables in it.
                // Every table, and the version row, comes only from the statement list run later
                // in this method.
                SqliteConnection.CreateFile(dbFile);
            } else
            { string Local_DB_version = "";
                // The catch takes any exception without looking at it. A file that exists but
                // cannot answer the lookup is therefore handled exactly like one with no version
                // recorded, and is sent down the rebuild path.
                try
                {
                    // Reads the value stored under the key local_database_version. That is the
                    // same key the rebuild's last statement inserts into bb_config, so after a
                    // finished rebuild this lookup is expected to return the current version.
                    Local_DB_version = GET_config_value("local_database_version");
                }
                catch
                {
                    // NONE marks a version that could not be read. Of all the ways the stored
                    // value can differ from local_database_version, it is the only one that makes
                    // an existing file have its tables dropped and recreated.
                    Local_DB_version = "NONE";
                }
                // An empty stored value is handed on before the comparison, and then goes through
                // the same test as any other value. Since it is not NONE, a mismatch with
                // local_database_version ends in status 0 with no rebuild.
                if (Local_DB_version == "")
                {
                    // Passes the empty string just read, not local_database_version, to
                    // cydelor_module.update_config under the same key. The comparison below still
                    // uses the local variable, so the result of this call does not affect the
                    // branch taken.
                    cydelor_module.update_config("local_database_version", Local_DB_version);
                }
                // C# string equality is ordinal and case-sensitive, so any difference in
                // characters, case or spacing counts as a mismatch. For instance, a stored 2
                // against an expected 3 takes this branch, and so does NONE from the catch above.
                if (Local_DB_version != local_database_version)
                {
                    //	The Database is Old
                    if (Local_DB_version == "NONE")
                    {
                        // Only the NONE case rebuilds an existing file. The status becomes 0, and
                        // the flag set next makes every listed table be dropped and recreated,
                        // which discards all local rows held in them.
                        database_status = 0;
                        // Without this assignment, a file whose version could not be read would be
                        // kept as it is, and the version row would never be written by this
                        // method.
                        drop_existing_database = true;
                    }
                    else
                    {
                        // A readable but different version reports 0 to the caller. This method
                        // then changes nothing in the file: no tables are dropped and no version
                        // is written.
                        database_status = 0;
                        // Keeping the flag false here is what protects the existing tables and
                        // their rows when only the version number differs. Setting it to true
                        // would wipe every listed table on such a mismatch.
                        drop_existing_database = false;
                    }
                }
                else
                {
                    // Matching version: nothing is dropped, so all local data is kept and the
                    // statement list below is skipped entirely.
                    drop_existing_database = false;
                    // This is the only path that reports the database as current to the caller.
                    database_status = 1;
                }
            }
            //	If Required then Drop Existing Tables
            if (drop_existing_database == true)
            {
                // One connection, built from the same path that was checked or created above,
                // serves every statement in the list. It is opened further down, only after the
                // status text has been set.
                SqliteConnection conn = new SqliteConnection("Data Source=" + dbFile);

                    // Syncronisation_Function_Status is a static field shared across the class. It
                    // holds this message for the whole rebuild and is set back to empty at the
                    // end, but only when no exception escapes in between.
                    Syncronisation_Function_Status = "Regenerating Required Database Tables\n\n";

                    // Statements run strictly in array order. First come all the DROPs, so each
                    // table is recreated empty. Then bb_config is created with a sync_quote_date
                    // row of 0, followed by the other tables. Last comes the INSERT of
                    // local_database_version, so only a run that reaches the end stores the
                    // expected version. In SQLite a column declared exactly INTEGER PRIMARY KEY
                    // aliases the rowid, so inserts that omit it get a fresh value. Tables without
                    // a key, such as bb_config and bb_alarm_area, accept duplicate rows.
                    string[] sqls = {
"DROP TABLE IF EXISTS bb_site_description",
"DROP TABLE IF EXISTS bb_area_description",
"DROP TABLE IF EXISTS bb_file_description",
"DROP TABLE IF EXISTS bb_file_site",
"DROP TABLE IF EXISTS bb_file_person",
"DROP TABLE IF EXISTS bb_file_quote",
"DROP TABLE IF EXISTS bb_file_job",
"DROP TABLE IF EXISTS bb_person_description",
"DROP TABLE IF EXISTS bb_person_email",
"DROP TABLE IF EXISTS bb_person_phone",
"DROP TABLE IF EXISTS bb_person_address",
"DROP TABLE IF EXISTS bb_person_catagory",
"DROP TABLE IF EXISTS bb_catagories",
"DROP TABLE IF EXISTS bb_site_person",
"DROP TABLE IF EXISTS bb_alarm_description",
"DROP TABLE IF EXISTS bb_alarm_area",
"DROP TABLE IF EXISTS bb_alarm_zone_opncls_list",
"DROP TABLE IF EXISTS bb_alarm_area_list",
"DROP TABLE IF EXISTS bb_alarm_opncls_list",
"DROP TABLE IF EXISTS bb_alarm_user_list",
"DROP TABLE IF EXISTS bb_alarm_user_opncls_list",
"DROP TABLE IF EXISTS bb_alarm_type",
"DROP TABLE IF EXISTS bb_alarm_type_form_labels",
"DROP TABLE IF EXISTS bb_alarm_type_form_zones",
"DROP TABLE IF EXISTS bb_automated_alarm_message_person",
"DROP TABLE IF EXISTS bb_site_quote_description",
"DROP TABLE IF EXISTS bb_quote_product_link",
"DROP TABLE IF EXISTS bb_job_service_sub_product_link",
"DROP TABLE IF EXISTS bb_quote_text_description",
"DROP TABLE IF EXISTS bb_quote_text_header",
"DROP TABLE IF EXISTS bb_quote_invoice_methods",
"DROP TABLE IF EXISTS bb_job_payment_method",
"DROP TABLE IF EXISTS bb_sales_schedule",
"DROP TABLE IF EXISTS bb_sales_schedule_employee",
"DROP TABLE IF EXISTS bb_product_description",
"DROP TABLE IF EXISTS bb_product_catagories",
"DROP TABLE IF EXISTS bb_product_catagory_link",
"DROP TABLE IF EXISTS bb_product_sub_item",
"DROP TABLE IF EXISTS bb_product_sub_item_link",
"DROP TABLE IF EXISTS bb_product_sub_jobs",
"DROP TABLE IF EXISTS bb_product_sub_required",
"DROP TABLE IF EXISTS bb_product_sub_allocation",
"DROP TABLE IF EXISTS bb_product_sub_barcode",
"DROP TABLE IF EXISTS bb_product_file_description",
"DROP TABLE IF EXISTS bb_privmsgs",
"DROP TABLE IF EXISTS bb_privmsgs_text",
"DROP TABLE IF EXISTS bb_job_description",
"DROP TABLE IF EXISTS bb_job_description_issue",
"DROP TABLE IF EXISTS bb_job_schedule",
"DROP TABLE IF EXISTS bb_job_schedule_employee",
"DROP TABLE IF EXISTS bb_generic_schedule",
"DROP TABLE IF EXISTS bb_generic_schedule_employee",
"DROP TABLE IF EXISTS bb_receiver_details",
"DROP TABLE IF EXISTS bb_contact_id_codes",
"DROP TABLE IF EXISTS bb_draw_images",
"DROP TABLE IF EXISTS bb_operations",
"DROP TABLE IF EXISTS bb_incident_description",
"DROP TABLE IF EXISTS bb_incident_report_list",
"DROP TABLE IF EXISTS bb_employee_timesheet",
"DROP TABLE IF EXISTS bb_users",
"DROP TABLE IF EXISTS bb_config",


"CREATE TABLE bb_config (config_name VARCHAR(255), config_value VARCHAR(255)) ",
"INSERT INTO bb_config (config_name, config_value) VALUES ('sync_quote_date', '0') ",

"CREATE TABLE bb_users (user_id INTEGER PRIMARY KEY, " +
"username VARCHAR(25), " +
"user_password VARCHAR(25), " +
"user_active TINYINT, " +
"user_status_timestamp INTEGER, " +
"user_session_time INTEGER, " +
"user_session_page INTEGER, " +
"user_lastvisit INTEGER, " +
"user_regdate INTEGER, " +
"user_level TINYINT, " +
"user_notify TINYINT, " +
"user_new_privmsg INTEGER, " +
"user_unread_privmsg INTEGER, " +
"user_notify_pm TINYINT, " +
"user_popup_pm TINYINT, " +
"user_person_id INTEGER, " +
"user_speech_on TINYINT, " +
"user_beep_on TINYINT, " +
"user_active_time INTEGER, " +
"user_date_format_short VARCHAR(20), " +
"user_date_format_medium VARCHAR(20), " +
"user_date_format_long VARCHAR(20), " +
"jobnet_job_status VARCHAR(32), " +
"jobnet_enquiry_type VARCHAR(32), " +
"jobnet_enquiry_status VARCHAR(32), " +
"user_list_lines TINYINT, " +
"user_advanced_options TINYINT, " +
"user_kick TINYINT, " +
"user_created_date INTEGER, " +
"user_view_job_invoice TINYINT, " +
"user_view_full_schedule TINYINT, " +
"user_can_complete_jobs TINYINT, " +
"user_created_by INTEGER, " +
"user_revised_date INTEGER, " +
"user_revised_by INTEGER, " +
"user_last_ip VARCHAR(16), " +
"monitoring_multi_select TINYINT, " +
"user_activity_monitored TINYINT, " +
"client_version VARCHAR(16), " +
"beuro_id INTEGER, " +
"record_syncronise TINYINT) ",


"CREATE TABLE bb_site_quote_description (" +
"customer_quote_id INTEGER PRIMARY KEY, " +
"customer_quote_name VARCHAR(64), " +
"customer_quote_description TEXT, " +
"customer_quote_works TEXT, " +
"customer_quote_internal_notes TEXT, " +
"customer_quote_type VARCHAR(32), " +
"customer_quote_status VARCHAR(16), " +
"customer_quote_site_id INTEGER, " +
"customer_quote_amount DECIMAL(10,2), " +
"customer_quote_expiry_date INTEGER, " +
"customer_quote_sub_type VARCHAR(64), " +
"customer_quote_accepted_name VARCHAR(64), " +
"customer_quote_conditions TEXT, " +
"quote_source VARCHAR(64), " +
"quote_catagory VARCHAR(64), " +
"job_id INTEGER, " +
"job_estimated_hours INTEGER, " +
"to_email_quote TINYINT, " +
"quote_email_count INTEGER, " +
"quote_schedule_id INTEGER, " +
"customer_quote_created_time VARCHAR(8), " +
"customer_quote_revised_time VARCHAR(8), " +
"customer_quote_allocated_to INTEGER, " +
"customer_quote_created_date INTEGER, " +
"customer_quote_created_by INTEGER, " +
"customer_quote_revised_date INTEGER, " +
"customer_quote_revised_by INTEGER, " +
"record_syncronise TINYINT) ",

"CREATE TABLE bb_quote_product_link (" +
"quote_product_id INTEGER PRIMARY KEY, " +
"quote_id INTEGER, " +
"product_id INTEGER, " +
"quote_product_qty DECIMAL(5,1), " +
"quote_product_price DECIMAL(8,2), " +
"quote_product_label VARCHAR(64), " +
"quote_product_created_by INTEGER, " +
"quote_product_created_date INTEGER, " +
"quote_product_revised_by INTEGER, " +
"quote_product_revised_date INTEGER, " +
"record_syncronise TINYINT) " ,

"CREATE TABLE bb_job_service_sub_product_link (" +
"job_service_sub_product_id INTEGER PRIMARY KEY, " +
"job_id INTEGER, " +
"sub_product_id INTEGER, " +
"job_service_sub_product_qty DECIMAL(5,1), " +
"job_service_sub_product_price DECIMAL(8,2), " +
"job_service_sub_product_label VARCHAR(64), " +
"job_service_sub_product_created_by INTEGER, " +
"job_service_sub_product_created_date INTEGER, " +
"job_service_sub_product_revised_by INTEGER, " +
"job_service_sub_product_revised_date INTEGER, " +
"record_syncronise TINYINT) " ,


"CREATE TABLE bb_quote_text_description (" +
"quote_text_description_id INTEGER PRIMARY KEY, " +
"quote_text_header_id INTEGER, " +
"quote_text_description_name VARCHAR(200), " +
"quote_text_description TEXT, " +
"quote_text_description_created_by INTEGER, " +
"quote_text_description_created_date INTEGER, " +
"quote_text_description_revised_by INTEGER, " +
"quote_text_description_revised_date INTEGER, " +
"record_syncronise TINYINT) ",


"CREATE TABLE bb_quote_text_header (" +
"quote_text_header_id INTEGER PRIMARY KEY, " +
"quote_text_header_name VARCHAR(200), " +
"quote_text_header_created_by INTEGER, " +
"quote_text_header_created_date INTEGER, " +
"quote_text_header_revised_by INTEGER, " +
"quote_text_header_revised_date INTEGER, " +
"record_syncronise TINYINT) ",

"CREATE TABLE bb_quote_invoice_methods (" +
"invoice_type_id INTEGER PRIMARY KEY, " +
"invoice_type INTEGER, " +
"pay_by_name VARCHAR(64), " +
"immediate_payment TINYINT, " +
"payment_site_id INTEGER, " +
"invoice_method_enabled TINYINT, " +
"quote_id INTEGER, " +
"site_id INTEGER, " +
"job_id INTEGER, " +
"invoice_method_created_by INTEGER, " +
"invoice_method_created_date INTEGER, " +
"invoice_method_revised_by INTEGER, " +
"invoice_method_revised_date INTEGER, " +
"record_syncronise TINYINT) " ,



"CREATE TABLE bb_job_payment_method (" +
"payment_type_id INTEGER PRIMARY KEY, " +
"payment_type INTEGER, " +
"payment_amount DECIMAL(7,2), " +
"payment_reference_number VARCHAR(64), " +
"credit_card_number VARCHAR(16), " +
"credit_card_ccv INTEGER, " +
"credit_card_expires VARCHAR(4), " +
"credit_card_type TINYINT, " +
"credit_card_holder VARCHAR(64), " +
"payment_made TINYINT, " +
"payment_site_id INTEGER, " +
"payment_job_id INTEGER, " +
"payment_type_created_by INTEGER, " +
"payment_type_created_date INTEGER, " +
"payment_type_revised_by INTEGER, " +
"payment_type_revised_date INTEGER, " +
"record_syncronise TINYINT) ",

"CREATE TABLE bb_privmsgs (privmsgs_id INTEGER PRIMARY KEY, " +
"privmsgs_type INTEGER, " +
"privmsgs_subject VARCHAR(255), " +
"privmsgs_from_userid INTEGER, " +
"privmsgs_to_userid INTEGER, " +
"privmsgs_date INTEGER, " +
"privmsgs_ip VARCHAR(8), " +
"privmsgs_enable_bbcode TINYINT, " +
"privmsgs_enable_html TINYINT, " +
"privmsgs_enable_smiles TINYINT, " +
"privmsgs_attach_sig TINYINT, " +
"record_syncronise TINYINT) ",

"CREATE TABLE bb_privmsgs_text (privmsgs_text_id INTEGER PRIMARY KEY, privmsgs_bbcode_uid VARCHAR(10), " +
"privmsgs_text TEXT, " +
"record_syncronise TINYINT) ",


"CREATE TABLE bb_file_description (file_id INTEGER PRIMARY KEY, " +
"file_description VARCHAR(128), " +
"file_name VARCHAR(64), " +
"file_data BLOB, " +
"file_type VARCHAR(50), " +
"file_title VARCHAR(100), " +
"file_size VARCHAR(50), " +
"file_hidden TINYINT, " +
"file_usage VARCHAR(32), " +
"file_created_date INTEGER, " +
"file_created_by INTEGER, " +
"file_revised_date INTEGER, " +
"file_revised_by INTEGER, " +
"file_created_time VARCHAR(8), " +
"file_revised_time VARCHAR(8), " +
"record_syncronise TINYINT) " ,


"CREATE TABLE bb_file_person (file_person_id INTEGER PRIMARY KEY, " +
"file_id INTEGER, " +
"person_id INTEGER) ",

"CREATE TABLE bb_file_site (file_site_id INTEGER PRIMARY KEY, " +
"file_id INTEGER, " +
"site_id INTEGER) ",

"CREATE TABLE bb_file_quote (file_quote_id INTEGER PRIMARY KEY, " +
"file_id INTEGER, " +
"quote_id INTEGER, " +
"email_file_quote TINYINT) ",

"CREATE TABLE bb_file_job (file_job_id INTEGER PRIMARY KEY, " +
"file_id INTEGER, " +
"job_id INTEGER, " +
"email_file_job TINYINT) ",


"CREATE TABLE bb_site_description (site_id INTEGER PRIMARY KEY, " +
"site_name VARCHAR(100), " +
"site_type VARCHAR(45), " +
"site_ausway_location VARCHAR(100), " +
"site_description VARCHAR(100), " +
"site_owner VARCHAR(100), " +
"site_street_number VARCHAR(100), " +
"site_street_name VARCHAR(100), " +
"site_street_type VARCHAR(100), " +
"site_suburb VARCHAR(100), " +
"site_postcode VARCHAR(100), " +
"site_city VARCHAR(100), " +
"site_state VARCHAR(100), " +
"site_location_description VARCHAR(100), " +
"site_primary_phone VARCHAR(100), " +
"site_primary_fax VARCHAR(100), " +
"site_primary_email VARCHAR(100), " +
"site_primary_website VARCHAR(100), " +
"site_primary_voip VARCHAR(100), " +
"site_other_description VARCHAR(100), " +
"site_active TINYINT, " +
"site_created_by INTEGER, " +
"site_created_date INTEGER, " +
"site_revised_by INTEGER, " +
"site_revised_date INTEGER, " +
"site_country VARCHAR(32), " +
"site_gps_longitude VARCHAR(11), " +
"site_gps_latitude VARCHAR(11), " +
"site_messages_credit_plan DECIMAL(5,2), " +
"high_priority_message_limit INTEGER, " +
"site_message_reminder INTEGER, " +
"site_credit_hold TINYINT, " +
"site_standing_instructions TEXT, " +
"record_syncronise TINYINT, " +
"site_gps_proximity INTEGER, " +
"site_messages_credit DECIMAL(5,2), " +
"invoice_site_id INTEGER, " +
"beuro_id INTEGER, " +
"site_billing_contact VARCHAR(256), " +
"site_billing_phone VARCHAR(64), " +
"site_billing_terms_days INTEGER, " +
"site_billing_bpay_crn INTEGER, " +
"site_billing_email VARCHAR(128)) ",


"CREATE TABLE bb_person_description (person_id INTEGER PRIMARY KEY, " +
"person_prefix_name VARCHAR(100), " +
"person_first_name VARCHAR(100), " +
"person_middle_name VARCHAR(100), " +
"person_last_name VARCHAR(100), " +
"person_suffix_name VARCHAR(100), " +
"person_nick_name VARCHAR(100), " +
"person_display_name VARCHAR(100), " +
"person_company VARCHAR(100), " +
"person_department VARCHAR(100), " +
"person_title VARCHAR(100), " +
"person_description TEXT, " +
"person_website VARCHAR(100), " +
"person_birthday INTEGER, " +
"person_role VARCHAR(100), " +
"person_created_by INTEGER, " +
"person_created_date INTEGER, " +
"person_revised_by INTEGER, " +
"person_revised_date INTEGER, " +
"person_spouse VARCHAR(100), " +
"person_children VARCHAR(100), " +
"website_password VARCHAR(100), " +
"website_username VARCHAR(100), " +
"website_usertype TINYINT, " +
"person_password VARCHAR(100), " +
"person_tfn VARCHAR(100), " +
"person_lic_no VARCHAR(100), " +
"person_anniversary INTEGER, " +
"employee_id INTEGER, " +
"record_syncronise TINYINT, " +
"website_active TINYINT, " +
"website_session_time INTEGER, " +
"website_lastvisit INTEGER, " +
"website_session_page INTEGER, " +
"website_regdate INTEGER, " +
"website_user_level TINYINT, " +
"user_timezone " +
"DECIMAL(4,2), " +
"user_dateformat VARCHAR(14))",

"CREATE TABLE bb_person_email (person_email_id INTEGER PRIMARY KEY, " +
"person_id INTEGER, " +
"person_email_type VARCHAR(100), " +
"person_email_address VARCHAR(100), " +
"person_email_priority TINYINT, " +
"person_email_description VARCHAR(100), " +
"person_email_created_by INTEGER, " +
"person_email_created_date INTEGER, " +
"person_email_revised_by INTEGER, " +
"person_email_revised_date INTEGER, " +
"record_syncronise TINYINT) ",

"CREATE TABLE bb_person_phone (person_phone_id INTEGER PRIMARY KEY, " +
"person_id INTEGER, " +
"person_phone_type VARCHAR(100), " +
"person_phone_number VARCHAR(100), " +
"person_phone_description VARCHAR(100), " +
"person_phone_data_type VARCHAR(100), " +
"person_phone_contact_time VARCHAR(100), " +
"person_phone_priority INTEGER, " +
"person_phone_created_date INTEGER, " +
"person_phone_created_by INTEGER, " +
"person_phone_revised_date INTEGER, " +
"person_phone_revised_by INTEGER, " +
"record_syncronise TINYINT)" ,

"CREATE TABLE bb_person_address (person_address_id INTEGER PRIMARY KEY, " +
"person_id INTEGER, " +
"person_address_type VARCHAR(100), " +
"person_address_description VARCHAR(100), " +
"person_address_street_number VARCHAR(100), " +
"person_address_street_name VARCHAR(100), " +
"person_address_street_type VARCHAR(100), " +
"person_address_suburb VARCHAR(100), " +
"person_address_postcode VARCHAR(100), " +
"person_address_city VARCHAR(100), " +
"person_address_state VARCHAR(100), " +
"person_address_country VARCHAR(100), " +
"person_address_priority TINYINT, " +
"person_address_created_by INTEGER, " +
"person_address_created_date INTEGER, " +
"person_address_revised_by INTEGER, " +
"person_address_revised_date INTEGER, " +
"record_syncronise TINYINT) ",


"CREATE TABLE bb_person_catagory (person_catagory_id INTEGER PRIMARY KEY, " +
"person_id INTEGER, " +
"catagory_id INTEGER) ",

"CREATE TABLE bb_catagories (catagory_id INTEGER PRIMARY KEY, " +
"catagory_name VARCHAR(64), " +
"catagory_description VARCHAR(128), " +
"catagory_type INTEGER, " +
"catagory_owner INTEGER, " +
"catagory_created_by INTEGER, " +
"catagory_created_date INTEGER, " +
"catagory_crevised_by INTEGER, " +
"catagory_revised_date INTEGER, " +
"record_syncronise TINYINT) ",



"CREATE TABLE bb_site_person (site_person_id INTEGER PRIMARY KEY, " +
"site_id INTEGER, " +
"person_id INTEGER, " +
"reference_type VARCHAR(32), " +
"reference_description VARCHAR(128), " +
"is_site_keyholder TINYINT, " +
"is_site_guard TINYINT, " +
"is_site_management TINYINT, " +
"is_site_medical TINYINT, " +
"is_site_residence TINYINT, " +
"record_number TINYINT, " +
"site_person_created_by INTEGER, " +
"site_person_created_date INTEGER, " +
"site_person_revised_by INTEGER, " +
"site_person_revised_date INTEGER, " +
"record_syncronise TINYINT) ",

"CREATE TABLE bb_alarm_description (alarm_id INTEGER PRIMARY KEY, site_id INTEGER, " +
"job_id INTEGER, " +
"alarm_clientcode INTEGER, " +
"alarm_entry_delay VARCHAR(64), " +
"alarm_exit_delay VARCHAR(64), " +
"alarm_panel_type VARCHAR(100), " +
"alarm_panel_location VARCHAR(100), " +
"alarm_power_location VARCHAR(100), " +
"alarm_keypad_location VARCHAR(100), " +
"alarm_install_code VARCHAR(100), " +
"alarm_master_username VARCHAR(100), " +
"alarm_master_code VARCHAR(100), " +
"alarm_panel_make VARCHAR(100), " +
"alarm_panel_model VARCHAR(100), " +
"alarm_panel_areas VARCHAR(100), " +
"alarm_panel_keypads VARCHAR(100), " +
"alarm_panel_description TEXT, " +
"alarm_person_installed VARCHAR(100), " +
"alarm_person_monitored VARCHAR(100), " +
"alarm_person_serviced VARCHAR(100), " +
"alarm_installed_date INTEGER, " +
"alarm_monitored_date INTEGER, " +
"alarm_serviced_date INTEGER, " +
"alarm_person_owner INTEGER, " +
"alarm_nextservice_date INTEGER, " +
"alarm_phone_number VARCHAR(100), " +
"alarm_fire_test_date INTEGER, " +
"alarm_battery_date INTEGER, " +
"is_alarm_monitored TINYINT, " +
"alarm_wirelessbattery_date INTEGER, " +
"alarm_keypad_type VARCHAR(100), " +
"alarm_next_service_date INTEGER, " +
"record_number INTEGER, " +
"alarm_status TINYINT, " +
"alarm_dialer_number VARCHAR(32), " +
"alarm_monitoring_type TINYINT, " +
"alarm_in_test TINYINT, " +
"alarm_in_test_timestamp DATETIME, " +
"alarm_in_test_user_id INTEGER, " +
"alarm_report_format INTEGER, " +
"alarm_in_test_user_phone_id INTEGER, " +
"alarm_in_test_start_operation BIGINT, " +
"alarm_receiver_id INTEGER, " +
"alarm_sequence_number INTEGER, " +
"alarm_receiver_number INTEGER, " +
"alarm_receiver_prefix_number INTEGER, " +
"alarm_report_timestamp DATETIME, " +
"alarm_mac_address VARCHAR(17), " +
"alarm_ddns_service VARCHAR(64), " +
"alarm_ddns_id VARCHAR(64), " +
"alarm_remote_username VARCHAR(64), " +
"alarm_remote_password VARCHAR(64), " +
"alarm_internal_ip VARCHAR(15), " +
"alarm_external_ip VARCHAR(15), " +
"alarm_internal_ip_subnet_mask VARCHAR(15), " +
"alarm_gateway_ip VARCHAR(15), " +
"alarm_gateway_make_model VARCHAR(64), " +
"alarm_gateway_user_pass VARCHAR(64), " +
"alarm_web_port INTEGER, " +
"alarm_settings_port INTEGER, " +
"alarm_video_port INTEGER, " +
"alarm_audio_port INTEGER, " +
"alarm_upload_download_support INTEGER, " +
"alarm_handover_email_count INTEGER, " +
"to_email_handover TINYINT, " +
"alarm_created_by INTEGER, " +
"alarm_created_date INTEGER, " +
"alarm_revised_by INTEGER, " +
"alarm_revised_date INTEGER, " +
"record_syncronise TINYINT) ",

"CREATE TABLE bb_alarm_area (alarm_id INTEGER, area_id INTEGER, " +
"reference_type VARCHAR(100), " +
"reference_description VARCHAR(100), " +
"record_number INTEGER, " +
"alarm_zone_type VARCHAR(100), " +
"alarm_zone_activation VARCHAR(100), " +
"alarm_zone_connection VARCHAR(100), " +
"alarm_zone_address VARCHAR(100), " +
"alarm_zone_notes VARCHAR(100), " +
"alarm_area_created_by INTEGER, " +
"alarm_area_created_date INTEGER, " +
"alarm_area_revised_by INTEGER, " +
"alarm_area_revised_date INTEGER, " +
"record_syncronise TINYINT) ",


"CREATE TABLE bb_alarm_area_list (alarm_id INTEGER, " +
"alarm_area_id INTEGER, " +
"alarm_area_name VARCHAR(100), " +
"alarm_area_description VARCHAR(100), " +
"site_area_id INTEGER, " +
"alarm_area_status TINYINT, " +
"alarm_area_high_priority_message_count INTEGER, " +
"alarm_area_created_by INTEGER, " +
"alarm_area_created_date INTEGER, " +
"alarm_area_revised_by INTEGER, " +
"alarm_area_revised_date INTEGER, " +
"record_syncronise TINYINT) ",


"CREATE TABLE bb_alarm_opncls_list (alarm_opncls_id INTEGER PRIMARY KEY, alarm_id INTEGER, " +
"alarm_opncls_type TINYINT, " +
"alarm_opncls_day TINYINT, " +
"alarm_opncls_hour TINYINT, " +
"alarm_opncls_min TINYINT, " +
"alarm_opncls_description VARCHAR(100), " +
"alarm_opncls_date INTEGER, " +
"alarm_client_code INTEGER, " +
"alarm_opncls_window_set TINYINT, " +
"alarm_opncls_window_hour TINYINT, " +
"alarm_opncls_window_min TINYINT, " +
"alarm_area_id INTEGER, " +
"alarm_opncls_zone_id INTEGER, " +
"alarm_opncls_created_by INTEGER, " +
"alarm_opncls_created_date INTEGER, " +
"alarm_opncls_revised_by INTEGER, " +
"alarm_opncls_revised_date INTEGER, " +
"record_syncronise TINYINT) ",

"CREATE TABLE bb_alarm_user_list (alarm_person_id INTEGER, " +
"alarm_id INTEGER, " +
"alarm_user_number INTEGER, " +
"alarm_user_type VARCHAR(100), " +
"alarm_user_name VARCHAR(100), " +
"alarm_user_description VARCHAR(100), " +
"alarm_user_code VARCHAR(16), " +
"alarm_user_password VARCHAR(32), " +
"alarm_user_banned TINYINT, " +
"alarm_user_expiry_date INTEGER, " +
"alarm_user_expiry_time VARCHAR(8), " +
"alarm_user_created_by INTEGER, " +
"alarm_user_created_date INTEGER, " +
"alarm_user_revised_by INTEGER, " +
"alarm_user_revised_date INTEGER, " +
"record_syncronise TINYINT) ",

"CREATE TABLE bb_alarm_user_opncls_list (alarm_user_opncls_id INTEGER PRIMARY KEY, " +
"alarm_id INTEGER, " +
"alarm_user_number INTEGER, " +
"alarm_opncls_id INTEGER, " +
"alarm_user_opncls_enabled TINYINT, " +
"alarm_user_opncls_created_by INTEGER, " +
"alarm_user_opncls_created_date INTEGER, " +
"alarm_user_opncls_revised_by INTEGER, " +
"alarm_user_opncls_revised_date INTEGER, " +
"record_syncronise INTEGER) ",

"CREATE TABLE bb_alarm_zone_opncls_list (alarm_zone_opncls_id INTEGER PRIMARY KEY, " +
"alarm_id INTEGER, " +
"alarm_zone_id INTEGER, " +
"alarm_zone_opncls_number INTEGER, " +
"alarm_zone_opncls_name VARCHAR(100), " +
"alarm_zone_opncls_description VARCHAR(255), " +
"alarm_zone_opn_hour INT, " +
"alarm_zone_opn_min INT, " +
"alarm_zone_cls_hour INT, " +
"alarm_zone_cls_min INT, " +
"alarm_zone_opncls_sunday TINYINT, " +
"alarm_zone_opncls_monday TINYINT, " +
"alarm_zone_opncls_tuesday TINYINT, " +
"alarm_zone_opncls_wednesday TINYINT, " +
"alarm_zone_opncls_thursday TINYINT, " +
"alarm_zone_opncls_friday TINYINT, " +
"alarm_zone_opncls_saturday TINYINT, " +
"alarm_zone_opncls_holiday TINYINT, " +
"alarm_zone_opncls_antipass TINYINT, " +
"alarm_zone_opncls_type TINYINT, " +
"alarm_zone_opncls_created_by INTEGER, " +
"alarm_zone_opncls_created_date INTEGER, " +
"alarm_zone_opncls_revised_by INTEGER, " +
"alarm_zone_opncls_revised_date INTEGER, " +
"record_syncronise INTEGER) ",

"CREATE TABLE bb_area_description (area_id INTEGER PRIMARY KEY, " +
"site_id INTEGER, " +
"area_code VARCHAR(16), " +
"area_description VARCHAR(100), " +
"area_location VARCHAR(100), " +
"area_client_description VARCHAR(100), " +
"area_type VARCHAR(100), " +
"area_created_by INTEGER, " +
"area_created_date INTEGER, " +
"area_revised_by INTEGER, " +
"area_revised_date INTEGER, " +
"record_syncronise TINYINT) ",

"CREATE TABLE bb_alarm_type_form_labels (alarm_type_form_label_id INTEGER PRIMARY KEY, " +
"alarm_type_id INTEGER, " +
"edit_form_label_key VARCHAR(32), " +
"edit_form_label_key_value VARCHAR(128), " +
"edit_form_label_hidden TINYINT, " +
"edit_form_label_read_only TINYINT," +
"edit_form_label_default_value VARCHAR(255), " +
"edit_form_label_priority TINYINT, " +
"edit_form_label_required TINYINT, " +
"edit_form_label_disable_simple TINYINT, " +
"edit_label_form_image BLOB) ",

"CREATE TABLE bb_alarm_type_form_zones (alarm_type_form_zones_id INTEGER PRIMARY KEY, " +
"alarm_type VARCHAR(64), " +
"alarm_zone_type VARCHAR(64), " +
"alarm_zone_sort_order INTEGER) ",

"CREATE TABLE bb_alarm_type (alarm_type_id INTEGER PRIMARY KEY, " +
"alarm_type VARCHAR(100), " +
"alarm_make VARCHAR(100), " +
"alarm_model VARCHAR(100), " +
"alarm_can_monitor TINYINT, " +
"alarm_handover_pdf INTEGER, " +
"alarm_model_type_array_start VARCHAR(64), " +
"alarm_model_type_array_seperator VARCHAR(64), " +
"alarm_model_type_array_end VARCHAR(64), " +
"alarm_description VARCHAR(100), " +
"alarm_user_manual_url VARCHAR(100), " +
"alarm_installer_manual_url VARCHAR(100), " +
"alarm_person_supplier VARCHAR(100), " +
"alarm_person_support VARCHAR(100), " +
"alarm_supplier_url VARCHAR(100), " +
"alarm_support_url VARCHAR(100), " +
"alarm_support_username VARCHAR(100), " +
"alarm_support_password VARCHAR(100), " +
"alarm_pricelist_url VARCHAR(100), " +
"alarm_pricelist_username VARCHAR(100), " +
"alarm_pricelist_password VARCHAR(100), " +
"alarm_installer_doc_id INTEGER, " +
"alarm_user_doc_id INTEGER, " +
"alarm_installer_file_id INTEGER, " +
"alarm_user_file_id INTEGER, " +
"alarm_type_created_by INTEGER, " +
"alarm_type_created_date INTEGER, " +
"alarm_type_revised_by INTEGER, " +
"alarm_type_revised_date INTEGER, " +
"record_syncronise TINYINT) ",

"CREATE TABLE bb_automated_alarm_message_person (alarm_message_person_id INTEGER PRIMARY KEY, " +
"person_id INTEGER, " +
"site_id INTEGER, " +
"contact_id_automated_priority INTEGER, " +
"contact_method_type INTEGER, " +
"contact_method_id INTEGER, " +
"record_syncronise TINYINT) ",

"CREATE TABLE bb_receiver_details (receiver_id INTEGER PRIMARY KEY, " +
"receiver_name VARCHAR(64), " +
"receiver_type VARCHAR(32), " +
"receiver_comm_port VARCHAR(45), " +
"receiver_baud VARCHAR(45), " +
"receiver_phone_number VARCHAR(45), " +
"receiver_phone_number_sec VARCHAR(45), " +
"ip_receiver VARCHAR(1), " +
"ip_receiver_port INTEGER, " +
"ip_receiver_password VARCHAR(8), " +
"ip_receiver_port_2 INTEGER, " +

"receiver_created_by INTEGER, " +
"receiver_created_date INTEGER, " +
"receiver_revised_by INTEGER, " +
"receiver_revised_date INTEGER, " +
"record_syncronise TINYINT) ",

"CREATE TABLE bb_sales_schedule (sales_schedule_id INTEGER PRIMARY KEY, " +
"site_id INTEGER, " +
"person_id INTEGER, " +
"quote_id INTEGER, " +
"prequote_id INTEGER, " +
"sales_schedule_confirmed TINYINT, " +
"action_date INTEGER, " +
"action_active TINYINT, " +
"sales_schedule_description TEXT, " +
"sales_schedule_source VARCHAR(64), " +
"sales_schedule_start_date INTEGER, " +
"sales_schedule_end_date INTEGER, " +
"sales_schedule_start_time VARCHAR(8), " +
"sales_schedule_end_time VARCHAR(8), " +
"sales_schedule_created_date INTEGER, " +
"sales_schedule_created_by INTEGER, " +
"sales_schedule_revised_date INTEGER, " +
"sales_schedule_revised_by INTEGER, " +
"record_syncronise TINYINT) " +
" ",

"CREATE TABLE bb_sales_schedule_employee (sales_schedule_employee_id INTEGER PRIMARY KEY, " +
"person_id INTEGER, " +
"sales_schedule_id INTEGER, " +
"site_id INTEGER, " +
"record_syncronise TINYINT) ",


"CREATE TABLE bb_product_sub_item (product_sub_id INTEGER PRIMARY KEY, " +
"product_id INTEGER, " +
"sub_product_name VARCHAR(128), " +
"sub_product_code VARCHAR(64), " +
"sub_product_supplier_id INTEGER, " +
"sub_product_supplier_url VARCHAR(128), " +
"sub_product_location VARCHAR(64), " +
"sub_product_min_qty INTEGER, " +
"sub_product_qty INTEGER, " +
"sub_product_required_qty INTEGER, " +
"sub_product_ordered_qty INTEGER, " +
"sub_product_barcode VARCHAR(16), " +
"sub_product_lead_time INTEGER, " +
"sub_product_catagory VARCHAR(64), " +
"sub_product_sub_catagory VARCHAR(64), " +
"sub_product_description VARCHAR(255), " +
"sub_product_cost DECIMAL(8,2), " +
"sub_product_cost_direct DECIMAL(8,2), " +
"sub_product_cost_direct_currency VARCHAR(3), " +
"sub_product_min_order_qty DECIMAL(8,2), " +
"sub_product_obsolete TINYINT, " +
"sub_product_sundry TINYINT, " +
"sub_product_alarm_type_id INTEGER, " +
"sub_product_created_by INTEGER, " +
"sub_product_created_date INTEGER, " +
"sub_product_revised_by INTEGER, " +
"sub_product_revised_date INTEGER, " +
"record_syncronise TINYINT) ",

"CREATE TABLE bb_product_sub_required (product_sub_required_id INTEGER PRIMARY KEY, " +
"product_sub_id INTEGER, " +
"job_id INTEGER, " +
"quote_id INTEGER, " +
"technician_id INTEGER, " +
"required_qty DECIMAL(8,2), " +
"picked_qty DECIMAL(8,2), " +
"returned_qty DECIMAL(8,2), " +
"product_sub_installed TINYINT, " +
"product_sub_installed_description VARCHAR(255), " +
"product_sub_required_created_by INTEGER, " +
"product_sub_required_created_time VARCHAR(8), " +
"product_sub_required_created_date INTEGER, " +
"product_sub_required_revised_by INTEGER, " +
"product_sub_required_revised_time VARCHAR(8), " +
"product_sub_required_revised_date INTEGER, " +
"record_syncronise TINYINT) ",


"CREATE TABLE bb_super_note_sales_schedule (super_note_sales_schedule_id INTEGER PRIMARY KEY, " +
"super_note_id INTEGER, " +
"sales_schedule_id INTEGER) ",

"CREATE TABLE bb_super_note_site (super_note_site_id INTEGER PRIMARY KEY, " +
"super_note_id INTEGER, " +
"site_id INTEGER) ",


"CREATE TABLE bb_super_note_job (super_note_job_id INTEGER PRIMARY KEY, " +
"super_note_id INTEGER, " +
"job_id INTEGER) ",


"CREATE TABLE bb_super_note_person (super_note_person_id INTEGER PRIMARY KEY, " +
"super_note_id INTEGER, " +
"person_id INTEGER) ",


"CREATE TABLE bb_super_note_description (super_note_id INTEGER PRIMARY KEY, " +
"super_note_title VARCHAR(100), " +
"super_note_date INTEGER, " +
"super_note_distribute INTEGER, " +
"super_note_description TEXT, " +
"super_note_status TINYINT, " +
"super_note_created_by INTEGER, " +
"super_note_created_date INTEGER, " +
"super_note_created_time VARCHAR(8), " +
"super_note_revised_by INTEGER, " +
"super_note_revised_date INTEGER, " +
"super_note_revised_time VARCHAR(8), " +
"record_syncronise TINYINT) ",
			
"CREATE TABLE bb_product_sub_allocation (product_sub_allocation_id INTEGER PRIMARY KEY, " +
"product_sub_id INTEGER, " +
"stock_adjustment_reason VARCHAR(250), " +
"stock_adjustment DECIMAL(8,2), " +
"required_adjustment DECIMAL(8,2), " +
"job_id INTEGER, " +
"purchase_id INTEGER, " +
"technician_id INTEGER, " +
"stock_level_previous DECIMAL(8,2), " +
"stock_level_new DECIMAL(8,2), " +
"required_level_previous DECIMAL(8,2), " +
"required_level_new DECIMAL(8,2), " +
"product_sub_barcode VARCHAR(64), " +
"product_sub_allocation_created_by INTEGER, " +
"product_sub_allocation_created_time VARCHAR(8), " +
"product_sub_allocation_created_date INTEGER, " +
"product_sub_allocation_revised_by INTEGER, " +
"product_sub_allocation_revised_time VARCHAR(8), " +
"product_sub_allocation_revised_date INTEGER, " +
"record_syncronise TINYINT) ",

"CREATE TABLE bb_product_sub_barcode (product_sub_barcode_id INTEGER PRIMARY KEY, " +
"product_sub_id INTEGER, " +
"product_sub_barcode VARCHAR(64), " +
"job_id INTEGER, " +
"person_id INTEGER, " +
"alarm_id INTEGER, " +
"order_id INTEGER, " +
"product_sub_barcode_price DECIMAL(8,2), " +
"product_sub_barcode_sell_price DECIMAL(8,2), " +
"product_sub_barcode_description VARCHAR(255), " +
"product_sub_barcode_writeoff_date INTEGER, " +
"product_sub_barcode_created_by INTEGER, " +
"product_sub_barcode_created_date INTEGER, " +
"product_sub_barcode_revised_by INTEGER, " +
"product_sub_barcode_revised_date INTEGER, " +
"record_syncronise TINYINT) ",

"CREATE TABLE bb_product_sub_jobs (product_sub_job_id INTEGER PRIMARY KEY, " +
"product_sub_id INTEGER, " +
"job_id INTEGER, " +
"required_qty DECIMAL(8,2), " +
"product_sub_job_created_by INTEGER, " +
"product_sub_job_created_date INTEGER, " +
"product_sub_job_revised_by INTEGER, " +
"product_sub_job_revised_date INTEGER, " +
"record_syncronise TINYINT) ",

"CREATE TABLE bb_product_sub_item_link (product_sub_item_link_id INTEGER PRIMARY KEY, " +
"product_sub_id INTEGER, " +
"product_id INTEGER) ",


"CREATE TABLE bb_product_description (product_id INTEGER PRIMARY KEY, " +
"product_description VARCHAR(100), " +
"product_cost DECIMAL(8,2), " +
"product_min DECIMAL(8,2), " +
"product_max DECIMAL(8,2), " +
"product_supplier VARCHAR(100), " +
"product_type VARCHAR(100), " +
"product_quote_price DECIMAL(8,2), " +
"product_quote_quantity INTEGER, " +
"product_name VARCHAR(100), " +
"product_qty_type VARCHAR(8), " +
"product_cat_number VARCHAR(64), " +
"product_stock INTEGER, " +
"public_holiday_item TINYINT, " +
"obsolete_item TINYINT, " +
"product_extra_details VARCHAR(255), " +
"product_created_by INTEGER, " +
"product_created_date INTEGER, " +
"product_revised_by INTEGER, " +
"product_revised_date INTEGER, " +
"record_syncronise TINYINT) ",

"CREATE TABLE bb_product_catagories (product_catagory_id INTEGER PRIMARY KEY, " +
"product_catagory_name VARCHAR(64), " +
"product_catagory_type VARCHAR(32), " +
"product_catagory_description VARCHAR(64), " +
"product_catagory_created_date INTEGER, " +
"product_catagory_created_by INTEGER, " +
"product_catagory_revised_date INTEGER, " +
"product_catagory_revised_by INTEGER, " +
"record_syncronise TINYINT) ",

"CREATE TABLE bb_job_description (job_id INTEGER PRIMARY KEY, " +
"person_id INTEGER, " +
"quote_id INTEGER, " +
"job_description TEXT, " +
"job_allocated INTEGER, " +
"job_status VARCHAR(32), " +
"job_status_flags INTEGER, " +
"job_invoice_amount VARCHAR(12), " +
"job_payment_amount VARCHAR(12), " +
"job_required_date INTEGER, " +
"job_priority INTEGER, " +
"job_invoiced_date INTEGER, " +
"job_payment_date INTEGER, " +
"job_approved_date INTEGER, " +
"job_completed_date INTEGER, " +
"job_scheduled_time VARCHAR(8), " +
"commission_sheet TINYINT, " +
"person_address_id INTEGER, " +
"site_id INTEGER, " +
"contact_name VARCHAR(100), " +
"contact_business VARCHAR(100), " +
"contact_order VARCHAR(100), " +
"contact_phone VARCHAR(100), " +
"parts_description TEXT, " +
"job_site_address_message VARCHAR(100), " +
"job_site_contact_message VARCHAR(100), " +
"job_completion_report VARCHAR(9), " +
"job_name VARCHAR(255), " +
"job_percent_complete TINYINT, " +
"job_printed_date INTEGER, " +
"job_print_count INTEGER, " +
"pick_print_count INTEGER, " +
"to_email_job TINYINT, " +
"job_email_count INTEGER, " +
"job_created_date INTEGER, " +
"job_created_by INTEGER, " +
"job_created_time VARCHAR(8), " +
"job_revised_date INTEGER, " +
"job_revised_by INTEGER, " +
"job_revised_time VARCHAR(8), " +
"record_syncronise TINYINT) ",

"CREATE TABLE bb_job_description_issue (job_issue_id INTEGER PRIMARY KEY, " +
"job_id INTEGER, " +
"customer_quote_id INTEGER, " +
"site_id INTEGER, " +
"job_issue TEXT, " +
"job_issue_findings TEXT, " +
"job_issue_solution TEXT, " +
"job_issue_notes TEXT, " +
"job_issue_hours INTEGER, " +
"job_issue_findings_created_by INTEGER, " +
"job_issue_solution_created_by INTEGER, " +
"job_issue_created_date INTEGER, " +
"job_issue_created_by INTEGER, " +
"job_issue_created_time VARCHAR(8), " +
"job_issue_revised_date INTEGER, " +
"job_issue_revised_by INTEGER, " +
"job_issue_revised_time VARCHAR(8), " +
"record_syncronise TINYINT) ",


"CREATE TABLE bb_job_schedule (job_schedule_id INTEGER PRIMARY KEY, " +
"job_id INTEGER, " +
"job_schedule_start_date INTEGER, " +
"job_schedule_end_date INTEGER, " +
"job_schedule_start_time VARCHAR(8), " +
"job_schedule_end_time VARCHAR(8), " +
"job_schedule_description TEXT, " +
"job_schedule_confirmed TINYINT, " +
"job_schedule_created_date INTEGER, " +
"job_schedule_created_by INTEGER, " +
"job_schedule_revised_date INTEGER, " +
"job_schedule_revised_by INTEGER, " +
"record_syncronise TINYINT) ",

"CREATE TABLE bb_generic_schedule (generic_schedule_id INTEGER PRIMARY KEY, " +
"site_id INTEGER, " +
"generic_schedule_start_date INTEGER, " +
"generic_schedule_start_time VARCHAR(8), " +
"generic_schedule_end_date INTEGER, " +
"generic_schedule_end_time VARCHAR(8), " +
"generic_schedule_confirmed TINYINT, " +
"generic_schedule_description TEXT, " +
"generic_schedule_created_by INTEGER, " +
"generic_schedule_created_date INTEGER, " +
"generic_schedule_revised_by INTEGER, " +
"generic_schedule_revised_date INTEGER, " +
"record_syncronise TINYINT) ",

"CREATE TABLE bb_generic_schedule_employee (generic_schedule_employee_id INTEGER PRIMARY KEY, " +
"person_id INTEGER, " +
"site_id INTEGER, " +
"generic_schedule_id INTEGER, " +
"generic_schedule_employee_start_time VARCHAR(8), " +
"generic_schedule_employee_end_time VARCHAR(8), " +
"generic_schedule_employee_created_date INTEGER, " +
"generic_schedule_employee_created_by INTEGER, " +
"generic_schedule_employee_revised_date INTEGER, " +
"generic_schedule_employee_revised_by INTEGER, " +
"record_syncronise TINYINT) ",

"CREATE TABLE bb_job_schedule_employee (job_schedule_employee_id INTEGER PRIMARY KEY, " +
"person_id INTEGER, " +
"job_schedule_id INTEGER, " +
"job_schedule_employee_start_time VARCHAR(8), " +
"job_schedule_employee_end_time VARCHAR(8), " +
"job_schedule_employee_gps_longitude VARCHAR(11), " +
"job_schedule_employee_gps_latitude VARCHAR(11), " +
"job_schedule_date INTEGER, " +
"job_schedule_employee_created_date INTEGER, " +
"job_schedule_employee_created_by INTEGER, " +
"job_schedule_employee_revised_date INTEGER, " +
"job_schedule_employee_revised_by INTEGER, " +
"job_id INTEGER, " +
"record_syncronise TINYINT) ",

"CREATE TABLE bb_operations (event_number BIGINT PRIMARY KEY, " +
"report_number BIGINT, " +
"receiver_number TINYINT, " +
"client_id VARCHAR(4), " +
"contact_id_event VARCHAR(1), " +
"contact_id_code VARCHAR(3), " +
"area_code INTEGER, " +
"zone_user_type VARCHAR(1), " +
"zone_user INTEGER, " +
"operation_timestamp DATETIME, " +
"previous_event_number BIGINT, " +
"alarm_id INTEGER) ",

"CREATE TABLE bb_incident_description (incident_id BIGINT PRIMARY KEY, " +
"site_id INTEGER, " +
"operation_id BIGINT, " +
"last_action_time VARCHAR(8), " +
"last_action_date INTEGER, " +
"last_action_timestamp TIMESTAMP, " +
"incident_name VARCHAR(100), " +
"incident_description TEXT, " +
"incident_corrective_description TEXT, " +
"incident_preventative_description TEXT, " +
"incident_reported_by INTEGER, " +
"incident_reported_date INTEGER, " +
"incident_reported_time VARCHAR(8), " +
"incident_area INTEGER, " +
"site_secure TINYINT, " +
"action_required TINYINT, " +
"site_tresspass TINYINT, " +
"site_theft TINYINT, " +
"site_vandalised TINYINT, " +
"invoice_required TINYINT, " +
"medical_emergency TINYINT, " +
"fire_emergency TINYINT, " +
"police_emergency TINYINT, " +
"incident_type VARCHAR(100), " +
"incident_corrective_date INTEGER, " +
"incident_corrective_time VARCHAR(8), " +
"incident_corrective_by INTEGER, " +
"incident_preventive_date INTEGER, " +
"incident_preventive_time VARCHAR(8), " +
"incident_preventive_by INTEGER, " +
"incident_status TINYINT, " +
"manpower_operation_id BIGINT, " +
"call_operation_id BIGINT, " +
"dispatch_id BIGINT, " +
"incident_created_date INTEGER, " +
"incident_created_by INTEGER, " +
"incident_revised_date INTEGER, " +
"incident_revised_by INTEGER, " +
"record_syncronise TINYINT) ",

"CREATE TABLE bb_incident_report_list (report_id BIGINT PRIMARY KEY, " +
"incident_id INTEGER, " +
"action_type VARCHAR(100), " +
"action_description TEXT, " +
"action_date INTEGER, " +
"action_time VARCHAR(8), " +
"action_by INTEGER, " +
"incident_created_date INTEGER, " +
"incident_created_by INTEGER, " +
"incident_created_time VARCHAR(8), " +
"incident_revised_date INTEGER, " +
"incident_revised_by INTEGER, " +
"incident_revised_time VARCHAR(8), " +
"record_syncronise TINYINT) ",

"CREATE TABLE bb_product_catagory_link (product_catagory_link_id INTEGER PRIMARY KEY, " +
"product_catagory_id INTEGER, " +
"product_catagory_order INTEGER, " +
"product_id INTEGER) ",

"CREATE TABLE bb_employee_timesheet (timesheet_id INTEGER PRIMARY KEY, " +
"timesheet_employee_id INTEGER, " +
"timesheet_person_id INTEGER, " +
"timesheet_user_id INTEGER, " +
"timesheet_date INTEGER, " +
"timesheet_start_time VARCHAR(8), " +
"timesheet_end_time VARCHAR(8), " +
"timesheet_description VARCHAR(8), " +
"timesheet_paid TINYINT, " +
"timesheet_hours TINYINT, " +
"timesheet_end_date INTEGER, " +
"timesheet_catagory VARCHAR(32), " +
"timesheet_created_by INTEGER, " +
"timesheet_created_date INTEGER, " +
"timesheet_revised_by INTEGER, " +
"timesheet_revised_date INTEGER, " +
"record_syncronise TINYINT) ",

"CREATE TABLE bb_draw_images (draw_image_id INTEGER PRIMARY KEY, " +
"draw_image_name VARCHAR(128), " +
"draw_image_data BLOB, " +
"draw_image_created_date INTEGER, " +
"draw_image_created_by INTEGER, " +
"draw_image_revised_date INTEGER, " +
"draw_image_revised_by INTEGER, " +
"record_syncronise TINYINT) ",

"CREATE TABLE bb_contact_id_codes (contact_id_code_id INTEGER PRIMARY KEY, " +
"contact_id_code INTEGER, " +
"contact_id_code_description VARCHAR(100), " +
"contact_id_event VARCHAR(1), " +
"code_priority TINYINT, " +
"requires_response TINYINT, " +
"sound_file VARCHAR(32), " +
"opn_cls_status TINYINT, " +
"activation_type_id TINYINT, " +
"zone_user_type TINYINT, " +
"operator_instructions TEXT, " +
"contact_id_created_date INTEGER, " +
"contact_id_created_by INTEGER, " +
"contact_id_revised_date INTEGER, " +
"contact_id_revised_by INTEGER, " +
"record_syncronise TINYINT) ",

"CREATE TABLE bb_product_file_description (product_file_id INTEGER PRIMARY KEY, " +
"product_id INTEGER, " +
"product_file_name VARCHAR(32), " +
"product_file_type INTEGER, " +
"product_file_data BLOB, " +
"product_file_data_name VARCHAR(64), " +
"product_file_description VARCHAR(128), " +
"product_file_size DOUBLE, " +
"product_file_data_type VARCHAR(64), " +
"product_file_created_date INTEGER, " +
"product_file_created_by INTEGER, " +
"product_file_revised_date INTEGER, " +
"product_file_revised_by INTEGER, " +
"record_syncronise TINYINT) ",


"INSERT INTO bb_config (config_name, config_value) VALUES ('local_database_version', '" + local_database_version + "') "


};

                    // Open sits outside any try. If the connection cannot be opened, the exception
                    // goes to the caller, and the regenerating message stays in
                    // Syncronisation_Function_Status because the reset at the end is never
                    // reached.
                    conn.Open();
                    // Holds the rewritten text of the current statement, not the raw array entry.
                    // The catch block can then test and print exactly what was sent to SQLite.
                    string SQL_Executing = "";
                    // Each statement runs on its own and nothing wraps the loop in a transaction.
                    // If one statement fails, the ones before it stay applied and the ones after
                    // it still run, so a failed CREATE leaves that table missing while the rest
                    // are built.
                    foreach (string SQL in sqls)
                    {

                        // A new command is made for each statement, and the using block disposes
                        // it whether or not execution threw. The exception is caught inside the
                        // block, so disposal happens before the next iteration.
                        using (SqliteCommand c = conn.CreateCommand())
                        {
                            // Starts from the array entry. The Replace calls below return new
                            // strings, so the contents of sqls are never altered and the same text
                            // is rewritten afresh on every rebuild.
                            SQL_Executing = SQL;
                            // Replace is ordinal and case-sensitive, and all column names are
                            // lowercase, so only the uppercase type keyword matches. For example,
                            // file_data BLOB becomes file_data LONGBINARY, and so does each other
                            // BLOB column.
                            SQL_Executing = SQL_Executing.Replace("BLOB", "LONGBINARY");
                            // For example, event_number BIGINT PRIMARY KEY becomes event_number
                            // LONG PRIMARY KEY, and incident_id and report_id change the same way.
                            // Neither type name is exactly INTEGER, so these keys are not rowid
                            // aliases, and an insert that omits them gets no automatic value.
                            SQL_Executing = SQL_Executing.Replace("BIGINT", "LONG");
                            // Strips IF EXISTS, so dropping a table that is not in the file
                            // throws. On a freshly created file every DROP fails this way, and the
                            // catch below keeps those expected failures off the console.
                            SQL_Executing = SQL_Executing.Replace("DROP TABLE IF EXISTS", "DROP TABLE");
                            // The assigned text is the rewritten string, not the array entry, so
                            // SQLite only ever sees the LONGBINARY, LONG and plain DROP TABLE
                            // forms.
                            c.CommandText = SQL_Executing;
                            // CommandType.Text runs the string as literal SQL. No parameters are
                            // bound; the only runtime value spliced into any statement is
                            // local_database_version, in the final INSERT.
                            c.CommandType = CommandType.Text;
                            // The try covers only execution of a single statement, so one failure
                            // never stops the loop or skips closing the connection.
                            try
                            {
                                // The affected-row count that ExecuteNonQuery returns is ignored.
                                // Only whether the statement succeeded or threw matters here.
                                c.ExecuteNonQuery();
                            }
                            catch (Exception ex)
                            {
                                // Failures are printed only for statements that are not DROPs,
                                // because a failed DROP is expected whenever a table is absent. A
                                // failed CREATE or INSERT is printed, but it does not stop the
                                // loop or change the value this method returns.
                                if (SQL_Executing.Contains("DROP TABLE") == false)
                                {
                                    // Console output is the only trace a failed statement leaves.
                                    // The caller gets the same status it would have got if every
                                    // statement had succeeded.
                                    Console.WriteLine("Error with SQL Command " + SQL_Executing);
                                    // Concatenating ex calls Exception.ToString, which writes the
                                    // exception type, message and stack trace. That is enough to
                                    // tell a syntax error apart from a locked or read-only file.
                                    Console.WriteLine("Error is : " + ex);
                                }
                            }
                        }
                    }
                    // Reached once the loop ends normally. Each statement's execution error is
                    // already caught, so only a throw from Open or CreateCommand skips this and
                    // the cleanup after it.
                    conn.Close();
                    // Releases the connection after Close. The object is not used again in this
                    // method; a later call builds its own connection.
                    conn.Dispose();
                    // Empties the shared status text set before the rebuild, so readers of
                    // Syncronisation_Function_Status no longer see the regenerating message once
                    // the tables are done.
                    Syncronisation_Function_Status = "";

            }

            // The rebuild never changes database_status. A file that was just created and filled,
            // or an unreadable one that was rebuilt, still returns 0, while a matching version
            // returns 1.
            return database_status;
        }
    }
}
