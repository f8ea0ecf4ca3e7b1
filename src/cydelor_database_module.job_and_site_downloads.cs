/*
 * Pulls one job, the issues of a job or quote, or one site from the web service as XML and mirrors
 * them into local database tables. Each public method posts an id to its own PHP endpoint through
 * SEND_cydelor_web_request, reads parallel lists of short-tagged elements, and builds one SQL
 * string per record with values passed through cydelor_module.check_sql_string. The batch then
 * goes to execute_database_commands. A failed request leaves an empty response, so parsing throws
 * and the method logs to the console and returns 0. Site fetches then recurse into each record's
 * invoice site, and a shared static list stops cycles.
 */
using System;
using System.Xml;
using Mono.Data.Sqlite;

namespace WelroTo
{
    public partial class cydelor_database_module
    {
        /// <summary>
        /// Fetches the record for job_id and writes it into bb_job_description, inserting when no
        /// local row has that job_id and updating it otherwise. Returns the number of sd elements
        /// in the response once their commands are built and executed, for example 1 for a single
        /// job. Returns 0 when job_id is 0 or when the request, parse or command building throws.
        /// </summary>
        public static int GET_job_record(int job_id)
        {
            string response = "";
            string sql_insert_record = "";
            // j is both the record loop counter and the return value, so its value when the loop
            // ends is what the caller receives.
            int j = 0;

            System.Xml.XmlDocument chk_response = new System.Xml.XmlDocument();

            // A job_id of 0 skips the request and the parse entirely, leaving j at 0.
            if (job_id != 0)
            {
                try
                {
                    string optional_data_to_post = "";
                    // The body is a query-string fragment; for job 1234 it is "&job_id=1234".
                    optional_data_to_post = optional_data_to_post + "&job_id=" + Convert.ToString(job_id);

                    // Each fetch in this class posts to its own endpoint through the same helper
                    // with false as the third argument; only the returned string is used here.
                    response = cydelor_database_module.SEND_cydelor_web_request("job_details_xml.php", optional_data_to_post, false);
                }
                catch (Exception ex2)
                {
                    // A failed request is only logged; response becomes empty, so the parse below
                    // throws and takes the second catch, which returns 0.
                    Console.WriteLine(ex2);
                    response = "";
                }

                // parse XML response (if it exists)
                try
                {
                    // LoadXml on an empty or malformed response throws XmlException, which lands
                    // in the catch below before any table is touched.
                    chk_response.LoadXml(response);

                    // GetElementsByTagName matches at any depth, so each list holds every element
                    // with that tag across all records, and all the lists are read in parallel by
                    // the same index j. The id list supplies the inserted job_id value.
                    XmlNodeList job_id_list = chk_response.GetElementsByTagName("id");

                    XmlNodeList job_site_id_list = chk_response.GetElementsByTagName("sd");
                    XmlNodeList job_quote_id_list = chk_response.GetElementsByTagName("qu");
                    XmlNodeList job_description_list = chk_response.GetElementsByTagName("de");
                    XmlNodeList job_allocated_list = chk_response.GetElementsByTagName("al");
                    XmlNodeList job_required_date_list = chk_response.GetElementsByTagName("rd");
                    XmlNodeList job_priority_list = chk_response.GetElementsByTagName("pr");

                    XmlNodeList job_invoiced_date_list = chk_response.GetElementsByTagName("di");
                    XmlNodeList job_invoice_amount_list = chk_response.GetElementsByTagName("ia");
                    XmlNodeList job_payment_date_list = chk_response.GetElementsByTagName("da");
                    XmlNodeList job_approved_date_list = chk_response.GetElementsByTagName("ad");
                    XmlNodeList job_payment_amount_list = chk_response.GetElementsByTagName("pa");
                    XmlNodeList job_completed_date_list = chk_response.GetElementsByTagName("cd");
                    XmlNodeList job_commission_sheet_list = chk_response.GetElementsByTagName("cs");
                    XmlNodeList job_status_list = chk_response.GetElementsByTagName("js");
                    XmlNodeList job_status_flags_list = chk_response.GetElementsByTagName("sf");
                    XmlNodeList job_schedule_time_list = chk_response.GetElementsByTagName("ts");
                    XmlNodeList job_completion_report_list = chk_response.GetElementsByTagName("jc");

                    XmlNodeList contact_name_list = chk_response.GetElementsByTagName("cn");
                    XmlNodeList contact_order_list = chk_response.GetElementsByTagName("co");
                    XmlNodeList contact_phone_list = chk_response.GetElementsByTagName("cp");
                    XmlNodeList contact_business_list = chk_response.GetElementsByTagName("cb");

                    XmlNodeList parts_description_list = chk_response.GetElementsByTagName("pd");

                    XmlNodeList job_site_address_message_list = chk_response.GetElementsByTagName("m1");
                    XmlNodeList job_site_contact_message_list = chk_response.GetElementsByTagName("m2");

                    XmlNodeList job_printed_date_list = chk_response.GetElementsByTagName("dp");
                    XmlNodeList job_print_count_list = chk_response.GetElementsByTagName("pc");
                    XmlNodeList job_pick_print_count_list = chk_response.GetElementsByTagName("pp");
                    XmlNodeList job_to_email_list = chk_response.GetElementsByTagName("te");
                    XmlNodeList job_email_count_list = chk_response.GetElementsByTagName("ec");
                    XmlNodeList job_percent_complete_list = chk_response.GetElementsByTagName("cj");


                    XmlNodeList job_created_date_list = chk_response.GetElementsByTagName("c1");
                    XmlNodeList job_created_by_list = chk_response.GetElementsByTagName("c2");
                    XmlNodeList job_created_time_list = chk_response.GetElementsByTagName("c3");
                    XmlNodeList job_revised_date_list = chk_response.GetElementsByTagName("r1");
                    XmlNodeList job_revised_by_list = chk_response.GetElementsByTagName("r2");
                    XmlNodeList job_revised_time_list = chk_response.GetElementsByTagName("r3");

                    // The command array and the loop are sized by the count of sd elements, not
                    // id. Every other list is read with the same j; if one holds fewer elements,
                    // its indexer returns null and the InnerText access throws. The catch then
                    // returns 0 with nothing written, because execute_database_commands has not
                    // been reached.
                    string[] sql_commands = new string[job_site_id_list.Count];
                    for (j = 0; j < job_site_id_list.Count; j++)
                    {

                        // The existence test keys on the job_id argument, not on the id element of
                        // row j. It runs before any command in the batch executes, so every row of
                        // one response sees the same table state and takes the same branch.
                        if (check_database_record_exists("bb_job_description", "job_id", "", job_id) == 0)
                        {
                            // New rows carry every field from the response, with record_syncronise
                            // fixed at 0. Ids, dates, counts and flags are spliced in without
                            // quotes, so their element text must already be a valid SQL literal.
                            // Text such as job_description, status, scheduled time, contact and
                            // message fields is wrapped in single quotes after check_sql_string.
                            sql_insert_record = "INSERT INTO bb_job_description (job_id, site_id, quote_id, job_description, job_allocated, job_invoice_amount, job_payment_amount, job_required_date, job_priority, job_invoiced_date, job_payment_date, job_completed_date, job_approved_date, commission_sheet, job_status, job_status_flags, job_scheduled_time, contact_name, contact_business, contact_phone, contact_order, parts_description, job_completion_report, job_site_address_message, job_site_contact_message, job_printed_date, job_print_count, pick_print_count, to_email_job, job_email_count, job_percent_complete, record_syncronise, job_created_by, job_created_date, job_created_time, job_revised_by, job_revised_date, job_revised_time) VALUES (" + cydelor_module.check_sql_string(job_id_list[j].InnerText) + ", " + cydelor_module.check_sql_string(job_site_id_list[j].InnerText) + ", " + cydelor_module.check_sql_string(job_quote_id_list[j].InnerText) + ", '" + cydelor_module.check_sql_string(job_description_list[j].InnerText) + "', " + cydelor_module.check_sql_string(job_allocated_list[j].InnerText) + ", '" + cydelor_module.check_sql_string(job_invoice_amount_list[j].InnerText) + "', '" + cydelor_module.check_sql_string(job_payment_amount_list[j].InnerText) + "', " + cydelor_module.check_sql_string(job_required_date_list[j].InnerText) + ", " + cydelor_module.check_sql_string(job_priority_list[j].InnerText) + ", " + cydelor_module.check_sql_string(job_invoiced_date_list[j].InnerText) + ", " + cydelor_module.check_sql_string(job_payment_date_list[j].InnerText) + ", " + cydelor_module.check_sql_string(job_completed_date_list[j].InnerText) + ", " + cydelor_module.check_sql_string(job_approved_date_list[j].InnerText) + ", " + cydelor_module.check_sql_string(job_commission_sheet_list[j].InnerText) + ", '" + cydelor_module.check_sql_string(job_status_list[j].InnerText) + "', " + cydelor_module.check_sql_string(job_status_flags_list[j].InnerText) + ", '" + cydelor_module.check_sql_string(job_schedule_time_list[j].InnerText) + "', '" + cydelor_module.check_sql_string(contact_name_list[j].InnerText) + "', '" + cydelor_module.check_sql_string(contact_business_list[j].InnerText) + "', '" + cydelor_module.check_sql_string(contact_phone_list[j].InnerText) + "', '" + cydelor_module.check_sql_string(contact_order_list[j].InnerText) + "', '" + cydelor_module.check_sql_string(parts_description_list[j].InnerText) + "', '" + cydelor_module.check_sql_string(job_completion_report_list[j].InnerText) + "', '" + cydelor_module.check_sql_string(job_site_address_message_list[j].InnerText) + "', '" + cydelor_module.check_sql_string(job_site_contact_message_list[j].InnerText) + "', " + cydelor_module.check_sql_string(job_printed_date_list[j].InnerText) + ", " + cydelor_module.check_sql_string(job_print_count_list[j].InnerText) + ", " + cydelor_module.check_sql_string(job_pick_print_count_list[j].InnerText) + ", " + cydelor_module.check_sql_string(job_to_email_list[j].InnerText) + ", " + cydelor_module.check_sql_string(job_email_count_list[j].InnerText) + ", " + cydelor_module.check_sql_string(job_percent_complete_list[j].InnerText) + ", 0, " + cydelor_module.check_sql_string(job_created_by_list[j].InnerText) + ", " + cydelor_module.check_sql_string(job_created_date_list[j].InnerText) + ", '" + cydelor_module.check_sql_string(job_created_time_list[j].InnerText) + "', " + cydelor_module.check_sql_string(job_revised_by_list[j].InnerText) + ", " + cydelor_module.check_sql_string(job_revised_date_list[j].InnerText) + ", '" + cydelor_module.check_sql_string(job_revised_time_list[j].InnerText) + "') ";
                        }
                        else
                        {
                            // The update rewrites every column except job_id and the three created
                            // fields, which keep their first values, and resets record_syncronise
                            // to 0. Its WHERE clause uses the job_id argument, so with several sd
                            // rows each command targets that same row.
                            sql_insert_record = "UPDATE bb_job_description SET site_id=" + cydelor_module.check_sql_string(job_site_id_list[j].InnerText) + ", quote_id=" + cydelor_module.check_sql_string(job_quote_id_list[j].InnerText) + ", job_description='" + cydelor_module.check_sql_string(job_description_list[j].InnerText) + "', job_allocated=" + cydelor_module.check_sql_string(job_allocated_list[j].InnerText) + ", job_status='" + cydelor_module.check_sql_string(job_status_list[j].InnerText) + "', job_status_flags='" + cydelor_module.check_sql_string(job_status_flags_list[j].InnerText) + "', job_invoice_amount='" + cydelor_module.check_sql_string(job_invoice_amount_list[j].InnerText) + "', job_payment_amount='" + cydelor_module.check_sql_string(job_payment_amount_list[j].InnerText) + "', job_required_date=" + cydelor_module.check_sql_string(job_required_date_list[j].InnerText) + ", job_priority=" + cydelor_module.check_sql_string(job_priority_list[j].InnerText) + ", job_invoiced_date=" + cydelor_module.check_sql_string(job_invoiced_date_list[j].InnerText) + ", job_payment_date=" + cydelor_module.check_sql_string(job_payment_date_list[j].InnerText) + ", job_completed_date=" + cydelor_module.check_sql_string(job_completed_date_list[j].InnerText) + ", job_approved_date=" + cydelor_module.check_sql_string(job_approved_date_list[j].InnerText) + ", commission_sheet=" + cydelor_module.check_sql_string(job_commission_sheet_list[j].InnerText) + ", job_scheduled_time='" + cydelor_module.check_sql_string(job_schedule_time_list[j].InnerText) + "', contact_name='" + cydelor_module.check_sql_string(contact_name_list[j].InnerText) + "', contact_business='" + cydelor_module.check_sql_string(contact_business_list[j].InnerText) + "', contact_order='" + cydelor_module.check_sql_string(contact_order_list[j].InnerText) + "', contact_phone='" + cydelor_module.check_sql_string(contact_phone_list[j].InnerText) + "', parts_description='" + cydelor_module.check_sql_string(parts_description_list[j].InnerText) + "', job_site_address_message='" + cydelor_module.check_sql_string(job_site_address_message_list[j].InnerText) + "', job_site_contact_message='" + cydelor_module.check_sql_string(job_site_contact_message_list[j].InnerText) + "', job_completion_report='" + cydelor_module.check_sql_string(job_completion_report_list[j].InnerText) + "', job_printed_date=" + cydelor_module.check_sql_string(job_printed_date_list[j].InnerText) + ", job_print_count=" + cydelor_module.check_sql_string(job_print_count_list[j].InnerText) + ", pick_print_count=" + cydelor_module.check_sql_string(job_pick_print_count_list[j].InnerText) + ", to_email_job=" + cydelor_module.check_sql_string(job_to_email_list[j].InnerText) + ", job_email_count=" + cydelor_module.check_sql_string(job_email_count_list[j].InnerText) + ", job_percent_complete=" + cydelor_module.check_sql_string(job_percent_complete_list[j].InnerText) + ", record_syncronise=0, job_revised_by=" + cydelor_module.check_sql_string(job_revised_by_list[j].InnerText) + ", job_revised_date=" + cydelor_module.check_sql_string(job_revised_date_list[j].InnerText) + ", job_revised_time='" + cydelor_module.check_sql_string(job_revised_time_list[j].InnerText) + "' WHERE job_id=" + Convert.ToString(job_id);
                        }

                        sql_commands[j] = sql_insert_record;
                    }

                    // Commands run only after all rows are built, so a throw while building writes
                    // nothing from this response.
                    execute_database_commands(sql_commands);
                }
                catch (Exception ex2)
                {
                    // Any exception from parsing onward, including one escaping
                    // execute_database_commands, resets j so the caller sees 0.
                    Console.WriteLine("Update Job Details Died : " + ex2);
                    j = 0;
                }
            }
            // Example: a response with two sd elements that builds and executes without error
            // returns 2.
            return j;
        }



        /// <summary>
        /// Replaces the local issue rows of a job with those the service returns for job_id and,
        /// when given, quote_id. Unlike the job and site fetches it never updates in place: it
        /// deletes by job_id and inserts every returned issue. It returns 0 whether it succeeds,
        /// fails or is skipped.
        /// </summary>
        public static int GET_job_description_issue_record(int job_id, int quote_id)
        {
            string response = "";
            string sql_insert_record = "";
            int j = 0;

            System.Xml.XmlDocument chk_response = new System.Xml.XmlDocument();

            // Either id being non-zero is enough; only when both are 0 is nothing requested or
            // deleted.
            if (job_id != 0 || quote_id != 0)
            {
                try
                {
                    string optional_data_to_post = "";
                    // job_id is always posted, even when it is 0, while quote_id is appended only
                    // when non-zero; job 0 with quote 42 posts "&job_id=0&quote_id=42".
                    optional_data_to_post = optional_data_to_post + "&job_id=" + Convert.ToString(job_id);
                    if (quote_id != 0)
                    {
                        optional_data_to_post = optional_data_to_post + "&quote_id=" + Convert.ToString(quote_id);
                    }
                    response = cydelor_database_module.SEND_cydelor_web_request("job_description_issue_xml.php", optional_data_to_post, false);
                }
                catch (Exception ex2)
                {
                    // As in the job fetch, a failed request becomes an empty response, so LoadXml
                    // throws and nothing is deleted.
                    Console.WriteLine(ex2);
                    response = "";
                }

                // parse XML response (if it exists)
                try
                {
                    // Parsing comes before the delete, so an unreadable response leaves the
                    // existing issue rows in place.
                    chk_response.LoadXml(response);

                    // The id list sets the number of issues; every other tag list is read at the
                    // same index.
                    XmlNodeList issue_id_list = chk_response.GetElementsByTagName("id");
                    XmlNodeList issue_job_id_list = chk_response.GetElementsByTagName("ji");
                    XmlNodeList issue_quote_id_list = chk_response.GetElementsByTagName("qi");
                    XmlNodeList issue_site_id_list = chk_response.GetElementsByTagName("si");
                    XmlNodeList issue_description_list = chk_response.GetElementsByTagName("is");
                    XmlNodeList issue_findings_list = chk_response.GetElementsByTagName("fi");
                    XmlNodeList issue_solution_list = chk_response.GetElementsByTagName("so");
                    XmlNodeList issue_notes_list = chk_response.GetElementsByTagName("no");
                    XmlNodeList issue_hours_list = chk_response.GetElementsByTagName("hr");
                    XmlNodeList issue_findings_by_list = chk_response.GetElementsByTagName("fc");
                    XmlNodeList issue_solution_by_list = chk_response.GetElementsByTagName("sc");
                    XmlNodeList issue_created_date_list = chk_response.GetElementsByTagName("c1");
                    XmlNodeList issue_created_by_list = chk_response.GetElementsByTagName("c2");
                    XmlNodeList issue_created_time_list = chk_response.GetElementsByTagName("c3");
                    XmlNodeList issue_revised_date_list = chk_response.GetElementsByTagName("r1");
                    XmlNodeList issue_revised_by_list = chk_response.GetElementsByTagName("r2");
                    XmlNodeList issue_revised_time_list = chk_response.GetElementsByTagName("r3");


                    // The array is sized before the delete runs. A response with no issues still
                    // clears the job's rows, and an empty array is then passed to
                    // execute_database_commands.
                    string[] sql_commands = new string[issue_id_list.Count];

                    // delete all previous issues of the job
                    sql_insert_record = "DELETE FROM bb_job_description_issue WHERE job_id = '" + Convert.ToString(job_id) + "'";
                    // The delete runs on its own, immediately, and compares job_id with the
                    // argument written as a quoted string; with job_id 0 it targets rows whose
                    // job_id is 0. It runs before the inserts are built, so a throw while building
                    // them, such as from a missing element, leaves the job with no local issue
                    // rows.
                    execute_database_command(sql_insert_record);


                    // No existence check is made here because the delete has just cleared the job;
                    // each insert takes its job_id from the ji element of that issue, not from the
                    // argument.
                    for (j = 0; j < issue_id_list.Count; j++)
                    {
                        // Each issue is stored with record_syncronise 0. Ids, user ids and dates
                        // go in unquoted, so their text must already be valid SQL literals.
                        // Description, findings, solution, notes, hours and times are quoted.
                        sql_insert_record = "INSERT INTO bb_job_description_issue (job_issue_id, job_id, customer_quote_id, site_id, job_issue, job_issue_findings, job_issue_solution, job_issue_notes, job_issue_hours, job_issue_findings_created_by, job_issue_solution_created_by, record_syncronise, job_issue_created_by, job_issue_created_date, job_issue_created_time, job_issue_revised_by, job_issue_revised_date, job_issue_revised_time) VALUES (" + cydelor_module.check_sql_string(issue_id_list[j].InnerText) + ", " + cydelor_module.check_sql_string(issue_job_id_list[j].InnerText) + ", " + cydelor_module.check_sql_string(issue_quote_id_list[j].InnerText) + ", " + cydelor_module.check_sql_string(issue_site_id_list[j].InnerText) + ", '" + cydelor_module.check_sql_string(issue_description_list[j].InnerText) + "', '" + cydelor_module.check_sql_string(issue_findings_list[j].InnerText) + "', '" + cydelor_module.check_sql_string(issue_solution_list[j].InnerText) + "', '" + cydelor_module.check_sql_string(issue_notes_list[j].InnerText) + "', '" + cydelor_module.check_sql_string(issue_hours_list[j].InnerText) + "', " + cydelor_module.check_sql_string(issue_findings_by_list[j].InnerText) + ", " + cydelor_module.check_sql_string(issue_solution_by_list[j].InnerText) + ", 0, " + cydelor_module.check_sql_string(issue_created_by_list[j].InnerText) + ", " + cydelor_module.check_sql_string(issue_created_date_list[j].InnerText) + ", '" + cydelor_module.check_sql_string(issue_created_time_list[j].InnerText) + "', " + cydelor_module.check_sql_string(issue_revised_by_list[j].InnerText) + ", " + cydelor_module.check_sql_string(issue_revised_date_list[j].InnerText) + ", '" + cydelor_module.check_sql_string(issue_revised_time_list[j].InnerText) + "') ";

                        sql_commands[j] = sql_insert_record;
                    }

                    execute_database_commands(sql_commands);

                    // j is cleared after a successful batch, so the number of inserted issues is
                    // not reported to the caller.
                    j = 0;
                }
                catch (Exception ex2)
                {
                    // Any throw after the delete lands here as well, so the return value is 0 in
                    // every path.
                    Console.WriteLine("Update Job Description Issues Died : " + ex2);
                    j = 0;
                }
            }
            return j;

        }


        /// <summary>
        /// Holds the site ids, as exact element text, of calls still on the stack that are waiting
        /// for their invoice site to be fetched. It is static, so every call in the process shares
        /// it. An entry is added just before a recursive fetch and removed right after it.
        /// </summary>
        private static readonly System.Collections.Generic.List<string> site_records_awaiting_invoice_site = new System.Collections.Generic.List<string>();

        /// <summary>
        /// Fetches site_id into bb_site_description, inserting or updating as the job fetch does,
        /// then fetches each returned record's invoice site the same way, recursively. Returns the
        /// count of id elements in the response, or 0 when site_id is 0 or when the parse, write or
        /// invoice-site step throws.
        /// </summary>
        public static int GET_site_record(int site_id)
        {
            string response = "";
            string sql_insert_record = "";
            int j = 0;

            System.Xml.XmlDocument chk_response = new System.Xml.XmlDocument();

            // A site_id of 0 returns 0 without sending a request.
            if (site_id != 0)
            {
                try
                {
                    string optional_data_to_post = "";
                    optional_data_to_post = optional_data_to_post + "&site_id=" + Convert.ToString(site_id);


                    response = cydelor_database_module.SEND_cydelor_web_request("site_details_xml.php", optional_data_to_post, false);
                }
                catch (Exception ex2)
                {
                    Console.WriteLine(ex2);
                    response = "";
                }

                // parse XML response (if it exists)
                try
                {
                    // LoadXml throwing on an empty or malformed response sends control to the
                    // catch before any write or recursion.
                    chk_response.LoadXml(response);

                    XmlNodeList site_id_list = chk_response.GetElementsByTagName("id");
                    // ii carries each record's invoice site id. Besides being stored as
                    // invoice_site_id, it drives the recursive fetch after the writes.
                    XmlNodeList site_invoice_id_list = chk_response.GetElementsByTagName("ii");
                    XmlNodeList site_beuro_id_list = chk_response.GetElementsByTagName("bi");
                    XmlNodeList site_name_list = chk_response.GetElementsByTagName("sn");
                    XmlNodeList site_type_list = chk_response.GetElementsByTagName("ty");
                    XmlNodeList site_location_list = chk_response.GetElementsByTagName("al");
                    XmlNodeList site_description_list = chk_response.GetElementsByTagName("de");
                    XmlNodeList site_owner_list = chk_response.GetElementsByTagName("so");
                    XmlNodeList site_number_list = chk_response.GetElementsByTagName("no");
                    XmlNodeList site_st_name_list = chk_response.GetElementsByTagName("ns");
                    XmlNodeList site_st_type_list = chk_response.GetElementsByTagName("st");
                    XmlNodeList site_suburb_list = chk_response.GetElementsByTagName("su");
                    XmlNodeList site_postcode_list = chk_response.GetElementsByTagName("pc");
                    XmlNodeList site_city_list = chk_response.GetElementsByTagName("ci");
                    XmlNodeList site_state_list = chk_response.GetElementsByTagName("te");
                    XmlNodeList site_location_desc_list = chk_response.GetElementsByTagName("ld");
                    XmlNodeList site_phone_list = chk_response.GetElementsByTagName("pp");
                    XmlNodeList site_fax_list = chk_response.GetElementsByTagName("pf");
                    XmlNodeList site_email_list = chk_response.GetElementsByTagName("pe");
                    XmlNodeList site_website_list = chk_response.GetElementsByTagName("pw");
                    XmlNodeList site_voip_list = chk_response.GetElementsByTagName("pv");
                    XmlNodeList site_other_desc_list = chk_response.GetElementsByTagName("od");
                    XmlNodeList site_active_list = chk_response.GetElementsByTagName("ac");
                    XmlNodeList site_country_list = chk_response.GetElementsByTagName("cn");
                    XmlNodeList site_long_list = chk_response.GetElementsByTagName("lo");
                    XmlNodeList site_lat_list = chk_response.GetElementsByTagName("la");
                    XmlNodeList site_instruct_list = chk_response.GetElementsByTagName("si");
                    XmlNodeList site_message_list = chk_response.GetElementsByTagName("cr");
                    XmlNodeList site_proximity_list = chk_response.GetElementsByTagName("pr");
                    XmlNodeList site_messages_plan_list = chk_response.GetElementsByTagName("cp");
                    XmlNodeList site_messages_hp_list = chk_response.GetElementsByTagName("hp");
                    XmlNodeList site_messages_remind_list = chk_response.GetElementsByTagName("mr");
                    XmlNodeList site_messages_hold_list = chk_response.GetElementsByTagName("ch");
                    XmlNodeList site_bill_contact_list = chk_response.GetElementsByTagName("bc");
                    XmlNodeList site_bill_email_list = chk_response.GetElementsByTagName("be");
                    XmlNodeList site_bill_phone_list = chk_response.GetElementsByTagName("bp");
                    XmlNodeList site_bill_crn_list = chk_response.GetElementsByTagName("pa");
                    XmlNodeList site_created_date_list = chk_response.GetElementsByTagName("c1");
                    XmlNodeList site_created_by_list = chk_response.GetElementsByTagName("c2");
                    XmlNodeList site_revised_date_list = chk_response.GetElementsByTagName("r1");
                    XmlNodeList site_revised_by_list = chk_response.GetElementsByTagName("r2");

                    // Sized by the id count; the other lists are read in parallel, and a shorter
                    // one yields a null node whose InnerText throws, so nothing is written.
                    string[] sql_commands = new string[site_id_list.Count];
                    for (j = 0; j < site_id_list.Count; j++)
                    {

                        // As in the job fetch, existence is checked against the site_id argument
                        // before any command runs, so all rows of one response take the same
                        // branch.
                        if (check_database_record_exists("bb_site_description", "site_id", "", site_id) == 0)
                        {
                            // Inserts store every field with record_syncronise 0. site_active,
                            // proximity, the message and credit values, beuro_id, invoice_site_id
                            // and site_billing_bpay_crn go in without quotes, so their text must
                            // already be a valid SQL literal. Names, address parts, contact
                            // details and GPS coordinates are quoted.
                            sql_insert_record = "INSERT INTO bb_site_description (site_id, site_name, site_type, site_ausway_location, site_description, site_owner, site_street_number, site_street_name, site_street_type, site_suburb, site_postcode, site_city, site_state, site_location_description, site_primary_phone, site_primary_fax, site_primary_email, site_primary_website, site_primary_voip, site_other_description, site_active, site_country, site_gps_longitude, site_gps_latitude, site_standing_instructions, site_gps_proximity, site_messages_credit, site_messages_credit_plan, high_priority_message_limit, site_message_reminder, site_credit_hold, beuro_id, invoice_site_id, site_billing_contact, site_billing_email, site_billing_phone, site_billing_bpay_crn, record_syncronise, site_created_by, site_created_date, site_revised_by, site_revised_date) VALUES (" + cydelor_module.check_sql_string(site_id_list[j].InnerText) + ", '" + cydelor_module.check_sql_string(site_name_list[j].InnerText) + "', '" + cydelor_module.check_sql_string(site_type_list[j].InnerText) + "', '" + cydelor_module.check_sql_string(site_location_list[j].InnerText) + "', '" + cydelor_module.check_sql_string(site_description_list[j].InnerText) + "', '" + cydelor_module.check_sql_string(site_owner_list[j].InnerText) + "', '" + cydelor_module.check_sql_string(site_number_list[j].InnerText) + "', '" + cydelor_module.check_sql_string(site_st_name_list[j].InnerText) + "', '" + cydelor_module.check_sql_string(site_st_type_list[j].InnerText) + "', '" + cydelor_module.check_sql_string(site_suburb_list[j].InnerText) + "', '" + cydelor_module.check_sql_string(site_postcode_list[j].InnerText) + "', '" + cydelor_module.check_sql_string(site_city_list[j].InnerText) + "', '" + cydelor_module.check_sql_string(site_state_list[j].InnerText) + "', '" + cydelor_module.check_sql_string(site_location_desc_list[j].InnerText) + "', '" + cydelor_module.check_sql_string(site_phone_list[j].InnerText) + "', '" + cydelor_module.check_sql_string(site_fax_list[j].InnerText) + "', '" + cydelor_module.check_sql_string(site_email_list[j].InnerText) + "', '" + cydelor_module.check_sql_string(site_website_list[j].InnerText) + "', '" + cydelor_module.check_sql_string(site_voip_list[j].InnerText) + "', '" + cydelor_module.check_sql_string(site_other_desc_list[j].InnerText) + "', " + cydelor_module.check_sql_string(site_active_list[j].InnerText) + ", '" + cydelor_module.check_sql_string(site_country_list[j].InnerText) + "', '" + cydelor_module.check_sql_string(site_long_list[j].InnerText) + "', '" + cydelor_module.check_sql_string(site_lat_list[j].InnerText) + "', '" + cydelor_module.check_sql_string(site_instruct_list[j].InnerText) + "', " + cydelor_module.check_sql_string(site_proximity_list[j].InnerText) + ", " + cydelor_module.check_sql_string(site_message_list[j].InnerText) + ", " + cydelor_module.check_sql_string(site_messages_plan_list[j].InnerText) + ", " + cydelor_module.check_sql_string(site_messages_hp_list[j].InnerText) + ", " + cydelor_module.check_sql_string(site_messages_remind_list[j].InnerText) + ", " + cydelor_module.check_sql_string(site_messages_hold_list[j].InnerText) + ", " + cydelor_module.check_sql_string(site_beuro_id_list[j].InnerText) + ", " + cydelor_module.check_sql_string(site_invoice_id_list[j].InnerText) + ", '" + cydelor_module.check_sql_string(site_bill_contact_list[j].InnerText) + "', '" + cydelor_module.check_sql_string(site_bill_email_list[j].InnerText) + "', '" + cydelor_module.check_sql_string(site_bill_phone_list[j].InnerText) + "', " + cydelor_module.check_sql_string(site_bill_crn_list[j].InnerText) + ", 0, " + cydelor_module.check_sql_string(site_created_by_list[j].InnerText) + ", " + cydelor_module.check_sql_string(site_created_date_list[j].InnerText) + ", " + cydelor_module.check_sql_string(site_revised_by_list[j].InnerText) + ", " + cydelor_module.check_sql_string(site_revised_date_list[j].InnerText) + ") ";
                        }
                        else
                        {
                            // The update keeps site_id and the created fields, resets
                            // record_syncronise to 0, and targets the row whose site_id equals the
                            // argument.
                            sql_insert_record = "UPDATE bb_site_description SET site_name='" + cydelor_module.check_sql_string(site_name_list[j].InnerText) + "', site_type='" + cydelor_module.check_sql_string(site_type_list[j].InnerText) + "', site_ausway_location='" + cydelor_module.check_sql_string(site_location_list[j].InnerText) + "', site_description='" + cydelor_module.check_sql_string(site_description_list[j].InnerText) + "', site_owner='" + cydelor_module.check_sql_string(site_owner_list[j].InnerText) + "', site_street_number='" + cydelor_module.check_sql_string(site_number_list[j].InnerText) + "', site_street_name='" + cydelor_module.check_sql_string(site_st_name_list[j].InnerText) + "', site_street_type='" + cydelor_module.check_sql_string(site_st_type_list[j].InnerText) + "', site_suburb='" + cydelor_module.check_sql_string(site_suburb_list[j].InnerText) + "', site_postcode='" + cydelor_module.check_sql_string(site_postcode_list[j].InnerText) + "', site_city='" + cydelor_module.check_sql_string(site_city_list[j].InnerText) + "', site_state='" + cydelor_module.check_sql_string(site_state_list[j].InnerText) + "', site_location_description='" + cydelor_module.check_sql_string(site_location_desc_list[j].InnerText) + "', site_primary_phone='" + cydelor_module.check_sql_string(site_phone_list[j].InnerText) + "', site_primary_fax='" + cydelor_module.check_sql_string(site_fax_list[j].InnerText) + "', site_primary_email='" + cydelor_module.check_sql_string(site_email_list[j].InnerText) + "', site_primary_website='" + cydelor_module.check_sql_string(site_website_list[j].InnerText) + "', site_primary_voip='" + cydelor_module.check_sql_string(site_voip_list[j].InnerText) + "', site_other_description='" + cydelor_module.check_sql_string(site_other_desc_list[j].InnerText) + "', site_active=" + cydelor_module.check_sql_string(site_active_list[j].InnerText) + ", site_country='" + cydelor_module.check_sql_string(site_country_list[j].InnerText) + "', site_gps_longitude='" + cydelor_module.check_sql_string(site_long_list[j].InnerText) + "', site_gps_latitude='" + cydelor_module.check_sql_string(site_lat_list[j].InnerText) + "', site_standing_instructions='" + cydelor_module.check_sql_string(site_instruct_list[j].InnerText) + "', site_gps_proximity=" + cydelor_module.check_sql_string(site_proximity_list[j].InnerText) + ", site_messages_credit=" + cydelor_module.check_sql_string(site_message_list[j].InnerText) + ", beuro_id=" + cydelor_module.check_sql_string(site_beuro_id_list[j].InnerText) + ", invoice_site_id=" + cydelor_module.check_sql_string(site_invoice_id_list[j].InnerText) + ", site_messages_credit_plan=" + cydelor_module.check_sql_string(site_messages_plan_list[j].InnerText) + ", high_priority_message_limit=" + cydelor_module.check_sql_string(site_messages_hp_list[j].InnerText) + ", site_message_reminder=" + cydelor_module.check_sql_string(site_messages_remind_list[j].InnerText) + ", site_credit_hold=" + cydelor_module.check_sql_string(site_messages_hold_list[j].InnerText) + ", site_billing_contact='" + cydelor_module.check_sql_string(site_bill_contact_list[j].InnerText) + "', site_billing_email='" + cydelor_module.check_sql_string(site_bill_email_list[j].InnerText) + "', site_billing_phone='" + cydelor_module.check_sql_string(site_bill_phone_list[j].InnerText) + "', site_billing_bpay_crn=" + cydelor_module.check_sql_string(site_bill_crn_list[j].InnerText) + ", record_syncronise=0, site_revised_by=" + cydelor_module.check_sql_string(site_revised_by_list[j].InnerText) + ", site_revised_date=" + cydelor_module.check_sql_string(site_revised_date_list[j].InnerText) + " WHERE site_id=" + Convert.ToString(site_id);
                        }

                        sql_commands[j] = sql_insert_record;
                    }

                    // The writes for this site finish before the invoice-site pass, and each
                    // recursive call catches its own exceptions, so a failing nested fetch does
                    // not stop this site's rows from being sent.
                    execute_database_commands(sql_commands);

                    // This second pass over the same records reuses j, so when it finishes j again
                    // equals the record count returned below.
                    for (j = 0; j < site_id_list.Count; j++)
                    {
                        // A site already waiting on its own invoice site further up is not fetched
                        // again, so two sites that name each other end the chain.
                        if ((site_invoice_id_list[j].InnerText != "0") && (site_invoice_id_list[j].InnerText != site_id_list[j].InnerText) && !site_records_awaiting_invoice_site.Contains(site_invoice_id_list[j].InnerText)) {
                            // The test passes only when the invoice id is not "0", differs from
                            // the record's own id, and is not already waiting. The comparison uses
                            // exact text, so "07" and "7" count as different ids. Chain example:
                            // site 5 invoices to 7, 7 to 9 and 9 to 5. The call for 5 adds "5" and
                            // fetches 7, which adds "7" and fetches 9. That call finds "5" in the
                            // list, and the chain stops.
                            site_records_awaiting_invoice_site.Add(site_id_list[j].InnerText);
                            // Non-numeric invoice text makes Convert.ToInt32 throw, which ends
                            // this call through the catch; the count returned by the nested call
                            // is ignored.
                            GET_site_record(Convert.ToInt32(site_invoice_id_list[j].InnerText));
                            // Removing the entry once the nested fetch returns means the list
                            // tracks only the current chain. A site reached again through a
                            // separate chain later is therefore fetched again.
                            site_records_awaiting_invoice_site.Remove(site_id_list[j].InnerText);
                        }
                    }
                }
                catch (Exception ex2)
                {
                    // A failure here, including one in the invoice-site pass after the writes have
                    // run, returns 0 even though this site's rows may already be stored.
                    Console.WriteLine("Update Site Details Died : " + ex2);
                    j = 0;
                }
            }
            // Example: a single site record that writes and resolves its invoice site without
            // error returns 1.
            return j;
        }
    }
}
