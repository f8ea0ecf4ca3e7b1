/*
 * Pushes one record at a time from the local SQLite database to a web service, with one method
 * each for job description issues, area descriptions, sales schedules, job payment methods and
 * required sub-products. Every method follows the same path: it reads the row by id, closes the
 * connection, builds an ampersand-joined form body, posts it through SEND_cydelor_web_request to
 * an endpoint for that table, and turns the reply into an integer. A negative id selects query
 * mode 1 and any other id selects mode 2. Only a mode 1 row whose record_syncronise flag is "1"
 * has its id read from the XML reply. The methods share no state apart from the database path from
 * local_database_path.
 */
using System;
using System.Linq;


using System.Net;   // for HttpWebRequest
using System.IO;    // for StreamReader
using System.Text;  // for UTF8Encoding

using System.Xml; //support XML document types

using Mono.Data.Sqlite;
using System.Data.SqlClient;


namespace WelroTo
{
    public partial class cydelor_database_module
    {
        /* SYNCRONISATION PROCEDURES */
        public static int SEND_job_description_issue_record(int job_issue_id)
        {
            // Sends the bb_job_description_issue row with the given id and returns one of three
            // values: the id parsed from the reply for a flagged negative id, the caller's own id
            // for an acknowledged send, or 0. For example, id -7 with record_syncronise "1" and a
            // reply of <OK>315</OK> returns 315. Id 42 with any reply containing "OK" returns 42.
            int return_int = 0;
            
            // Holds the raw reply. It stays empty when the request throws, and the code below
            // treats only the empty string as a connection error.
            string return_string = "";

            SqliteConnection connection = new SqliteConnection("Data Source=" + local_database_path());
            // The values are read back by column name rather than by position, so each name in
            // this list must match an indexer name used in the loop below.
            SqliteCommand select_command = new SqliteCommand("SELECT bb_job_description_issue.job_issue_id, bb_job_description_issue.job_id, bb_job_description_issue.customer_quote_id, bb_job_description_issue.site_id, bb_job_description_issue.job_issue, bb_job_description_issue.job_issue_findings, bb_job_description_issue.job_issue_solution, bb_job_description_issue.job_issue_notes, bb_job_description_issue.job_issue_hours, bb_job_description_issue.job_issue_findings_created_by, bb_job_description_issue.job_issue_solution_created_by, bb_job_description_issue.job_issue_created_by, bb_job_description_issue.job_issue_created_date, bb_job_description_issue.job_issue_created_time, bb_job_description_issue.job_issue_revised_by, bb_job_description_issue.job_issue_revised_date, bb_job_description_issue.job_issue_revised_time, bb_job_description_issue.record_syncronise FROM bb_job_description_issue WHERE (bb_job_description_issue.job_issue_id = @job_issue_id)", connection);
            select_command.Parameters.AddWithValue("@job_issue_id", job_issue_id);

            // The connection is opened only for the read and is closed again before the request is
            // built, so the database is not held open while the network call runs.
            connection.Open();
            SqliteDataReader select_reader = select_command.ExecuteReader();

            // The mode comes from the sign of the caller's id, not from anything in the row. An id
            // of -7 gives "1", and 0 or any positive id gives "2". The initial "1" is always
            // replaced by the if/else.
            string query_mode = "1";
            if (job_issue_id < 0)
                query_mode = "1";
            else
                query_mode = "2";

            //DATA FIELDS
            string job_issue_id_field = "";
            // Every field starts as an empty string. If no row matches the id, the post still goes
            // out with every key present and blank values.
            string job_id_field = "";
            string customer_quote_id_field = "";
            string site_id_field = "";
            string job_issue_field = "";
            string job_issue_findings_field = "";
            string job_issue_solution_field = "";
            string job_issue_notes_field = "";
            string job_issue_hours_field = "";
            string job_issue_findings_created_by_field = "";
            string job_issue_solution_created_by_field = "";
            string job_issue_created_date_field = "";
            string job_issue_created_by_field = "";
            string job_issue_created_time_field = "";
            string job_issue_revised_date_field = "";
            string job_issue_revised_by_field = "";
            string job_issue_revised_time_field = "";
            // Defaults to "0", so when no row is found the reply is judged by the plain "OK"
            // substring test below and never by XML id parsing.
            string record_syncronise = "0";
            if (select_reader.HasRows)
            {
                // If several rows share the id, each pass overwrites the fields and the last row
                // read is the one sent. Convert.ToString turns a DBNull column into an empty
                // string, so NULL columns post as empty values.
                while (select_reader.Read())
                {
                    job_issue_id_field = Convert.ToString(select_reader["job_issue_id"]);
                    job_id_field = Convert.ToString(select_reader["job_id"]);
                    customer_quote_id_field = Convert.ToString(select_reader["customer_quote_id"]);
                    site_id_field = Convert.ToString(select_reader["site_id"]);
                    job_issue_field = Convert.ToString(select_reader["job_issue"]);
                    job_issue_findings_field = Convert.ToString(select_reader["job_issue_findings"]);
                    job_issue_solution_field = Convert.ToString(select_reader["job_issue_solution"]);
                    job_issue_notes_field = Convert.ToString(select_reader["job_issue_notes"]);
                    job_issue_hours_field = Convert.ToString(select_reader["job_issue_hours"]);
                    job_issue_findings_created_by_field = Convert.ToString(select_reader["job_issue_findings_created_by"]);
                    job_issue_solution_created_by_field = Convert.ToString(select_reader["job_issue_solution_created_by"]);
                    job_issue_created_date_field = Convert.ToString(select_reader["job_issue_created_date"]);
                    job_issue_created_by_field = Convert.ToString(select_reader["job_issue_created_by"]);
                    job_issue_created_time_field = Convert.ToString(select_reader["job_issue_created_time"]);
                    job_issue_revised_date_field = Convert.ToString(select_reader["job_issue_revised_date"]);
                    job_issue_revised_by_field = Convert.ToString(select_reader["job_issue_revised_by"]);
                    job_issue_revised_time_field = Convert.ToString(select_reader["job_issue_revised_time"]);
                    record_syncronise = Convert.ToString(select_reader["record_syncronise"]);
                }
            }
            // The reader is closed before its connection. Both are released before the try block,
            // so nothing from the database is still open when the request runs.
            select_reader.Close();
            select_reader.Dispose();
            connection.Close();
            connection.Dispose();

            // Any exception while building the body or sending it is logged and mapped to an empty
            // reply. That gives the same result as a connection error: 0.
            try
            {
                // The body begins with a leading ampersand, and each key is appended once in a
                // fixed order. The key names are those of the endpoint, not necessarily the local
                // column names.
                string post_content_string = "";
                //ADD POST FIELDS
                post_content_string += "&query_mode=" + query_mode;
                post_content_string += "&job_issue_id=" + job_issue_id_field;
                // The ids and descriptive columns from job_id to job_issue_solution_created_by go
                // through cydelor_module.check_post_string. job_issue_id before them, and the
                // audit fields after them, are appended exactly as read.
                post_content_string += "&job_id=" + cydelor_module.check_post_string(job_id_field, 0);
                post_content_string += "&customer_quote_id=" + cydelor_module.check_post_string(customer_quote_id_field, 0);
                post_content_string += "&site_id=" + cydelor_module.check_post_string(site_id_field, 0);
                post_content_string += "&job_issue=" + cydelor_module.check_post_string(job_issue_field, 0);
                post_content_string += "&job_issue_findings=" + cydelor_module.check_post_string(job_issue_findings_field, 0);
                post_content_string += "&job_issue_solution=" + cydelor_module.check_post_string(job_issue_solution_field, 0);
                post_content_string += "&job_issue_notes=" + cydelor_module.check_post_string(job_issue_notes_field, 0);
                post_content_string += "&job_issue_hours=" + cydelor_module.check_post_string(job_issue_hours_field, 0);
                post_content_string += "&job_issue_findings_created_by=" + cydelor_module.check_post_string(job_issue_findings_created_by_field, 0);
                post_content_string += "&job_issue_solution_created_by=" + cydelor_module.check_post_string(job_issue_solution_created_by_field, 0);
                // The created/revised by, date and time values and the record_syncronise flag are
                // appended without check_post_string.
                post_content_string += "&job_issue_created_by=" + job_issue_created_by_field;
                post_content_string += "&job_issue_created_date=" + job_issue_created_date_field;
                post_content_string += "&job_issue_created_time=" + job_issue_created_time_field;
                post_content_string += "&job_issue_revised_by=" + job_issue_revised_by_field;
                post_content_string += "&job_issue_revised_date=" + job_issue_revised_date_field;
                post_content_string += "&job_issue_revised_time=" + job_issue_revised_time_field;
                post_content_string += "&record_syncronise=" + record_syncronise;
                //SEND REQUEST
                return_string = SEND_cydelor_web_request("insert_job_description_issue_record_xml.php", post_content_string, false);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                // Forces the empty-reply path wherever the exception was raised, so the branch
                // below always sees "".
                return_string = "";
            }

            // Only an exactly empty string counts here. A non-empty error reply falls through to
            // the checks below and yields 0 unless it contains "OK".
            if (return_string == "")//CONNECTION ERROR
            {
                return_int = 0;
            }
            else
            {
                //NEW RECORD WAITING TO SYNCRONISE: READ THE NEW ID FROM THE RESPONSE
                if ((record_syncronise == "1") && (query_mode == "1"))
                {
                    // The reply must be well-formed XML on this path. A load failure or
                    // non-numeric OK text is logged, and the result keeps whatever value it
                    // already had, which is 0 unless an earlier OK element converted.
                    try
                    {
                        int xml_response_iterator = 0;
                        XmlDocument response_doc = new XmlDocument();
                        response_doc.LoadXml(return_string);
                        // GetElementsByTagName returns every element named OK at any depth, in
                        // document order. Each pass overwrites return_int, so the last OK element
                        // wins, and with none the result stays 0. For example,
                        // <r><OK>12</OK><OK>315</OK></r> returns 315.
                        for (XmlNodeList nodes = response_doc.GetElementsByTagName("OK"); xml_response_iterator < nodes.Count; xml_response_iterator++)
                        {
                            // Carriage returns and line feeds are removed before conversion, so
                            // "\r\n315\r\n" becomes "315". Convert.ToInt32 throws on non-numeric
                            // text or on values beyond the int range, and the catch below absorbs
                            // that.
                            return_int = Convert.ToInt32(nodes[xml_response_iterator].InnerText.Replace("\n", "").Replace("\r", ""));
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex);
                    }
                }
                else
                {
                    // This branch covers ids of zero or more, plus negative ids whose row is not
                    // flagged "1", including ids with no local row. The test is a case-sensitive
                    // substring match anywhere in the reply. On success the caller's own id comes
                    // back, so a negative id such as -7 can be returned as -7.
                    if (return_string.Contains("OK"))
                        return_int = job_issue_id;
                    else
                        return_int = 0;
                }
            }
            // The result is 0 after an empty reply, a reply without "OK", or a failed parse. An id
            // of 0 that succeeds also returns 0.
            return return_int;
        }

        /* AREA RECORD SYNC FUNCTION */
        public static int SEND_area_description_record(int area_id)
        {
            // Sends one bb_area_description row to insert_area_record_xml.php using the same read,
            // post and reply steps as the job issue sender. It returns the parsed id for a flagged
            // negative area_id, area_id itself for an acknowledged send, or 0.
            int return_int = 0;
            
            string return_string = "";

            SqliteConnection connection = new SqliteConnection("Data Source=" + local_database_path());
            // site_id comes first in the select list but is read by name, so the order of this
            // list has no effect on which value lands in which field.
            SqliteCommand select_command = new SqliteCommand("SELECT bb_area_description.site_id, bb_area_description.area_id, bb_area_description.area_code, bb_area_description.area_description, bb_area_description.area_location, bb_area_description.area_client_description, bb_area_description.area_type, bb_area_description.area_created_date, bb_area_description.area_created_by, bb_area_description.area_revised_date, bb_area_description.area_revised_by, bb_area_description.record_syncronise FROM bb_area_description WHERE (bb_area_description.area_id = @area_id)", connection);
            select_command.Parameters.AddWithValue("@area_id", area_id);

            // The connection stays open only for the single-row read and is closed before the
            // request is sent.
            connection.Open();
            SqliteDataReader select_reader = select_command.ExecuteReader();

            // The mode depends only on the sign: area_id -3 posts query_mode=1, while 0 or 12
            // posts query_mode=2.
            string query_mode = "1";
            if (area_id < 0)
                query_mode = "1";
            else
                query_mode = "2";

            //DATA FIELDS
            string area_id_field = "";
            string site_id_field = "";
            string area_code_field = "";
            string area_description_field = "";
            string area_location_field = "";
            string area_client_description_field = "";
            string area_type_field = "";
            string area_created_date_field = "";
            string area_created_by_field = "";
            string area_revised_date_field = "";
            string area_revised_by_field = "";
            // Defaults to "0" so that a missing row is handled by the substring check rather than
            // XML parsing.
            string record_syncronise = "0";
            if (select_reader.HasRows)
            {
                // The fields are overwritten on each row read, so if ids repeat, the last matching
                // row is sent. NULL columns become empty strings.
                while (select_reader.Read())
                {
                    area_id_field = Convert.ToString(select_reader["area_id"]);
                    site_id_field = Convert.ToString(select_reader["site_id"]);
                    area_code_field = Convert.ToString(select_reader["area_code"]);
                    area_description_field = Convert.ToString(select_reader["area_description"]);
                    area_location_field = Convert.ToString(select_reader["area_location"]);

                    area_client_description_field = Convert.ToString(select_reader["area_client_description"]);
                    area_type_field = Convert.ToString(select_reader["area_type"]);
                    area_created_date_field = Convert.ToString(select_reader["area_created_date"]);
                    area_created_by_field = Convert.ToString(select_reader["area_created_by"]);
                    area_revised_date_field = Convert.ToString(select_reader["area_revised_date"]);
                    area_revised_by_field = Convert.ToString(select_reader["area_revised_by"]);

                    record_syncronise = Convert.ToString(select_reader["record_syncronise"]);
                }
            }
            // Reader and connection are both released before the network call.
            select_reader.Close();
            select_reader.Dispose();
            connection.Close();
            connection.Dispose();

            // Exceptions from building the body or from the request are logged and turned into an
            // empty reply, which returns 0.
            try
            {
                string post_content_string = "";
                //ADD POST FIELDS
                post_content_string += "&query_mode=" + query_mode;
                // area_id and site_id are appended as read. Only the five text columns from
                // area_code to area_type pass through cydelor_module.check_post_string.
                post_content_string += "&area_id=" + area_id_field;
                post_content_string += "&site_id=" + site_id_field;
                post_content_string += "&area_code=" + cydelor_module.check_post_string(area_code_field, 0);
                post_content_string += "&area_description=" + cydelor_module.check_post_string(area_description_field, 0);
                post_content_string += "&area_location=" + cydelor_module.check_post_string(area_location_field, 0);
                post_content_string += "&area_client_description=" + cydelor_module.check_post_string(area_client_description_field, 0);
                post_content_string += "&area_type=" + cydelor_module.check_post_string(area_type_field, 0);
                // The audit fields are posted raw and in by/date order. Unlike the job issue
                // record, no time fields are read or sent here.
                post_content_string += "&area_created_by=" + area_created_by_field;
                post_content_string += "&area_created_date=" + area_created_date_field;
                post_content_string += "&area_revised_by=" + area_revised_by_field;
                post_content_string += "&area_revised_date=" + area_revised_date_field;
                post_content_string += "&record_syncronise=" + record_syncronise;
                //SEND REQUEST
                return_string = SEND_cydelor_web_request("insert_area_record_xml.php", post_content_string, false);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return_string = "";
            }

            // An empty reply returns 0 without looking further.
            if (return_string == "")//CONNECTION ERROR
            {
                return_int = 0;
            }
            else
            {
                //NEW RECORD WAITING TO SYNCRONISE: READ THE NEW ID FROM THE RESPONSE
                if ((record_syncronise == "1") && (query_mode == "1"))
                {
                    // XML parsing applies only to a negative area_id whose row is flagged "1". A
                    // malformed reply or non-numeric OK text is logged and leaves 0.
                    try
                    {
                        int xml_response_iterator = 0;
                        XmlDocument response_doc = new XmlDocument();
                        response_doc.LoadXml(return_string);
                        // The last OK element anywhere in the reply supplies the id. For example,
                        // <r><OK>88</OK></r> returns 88, and a reply with no OK element returns 0.
                        for (XmlNodeList nodes = response_doc.GetElementsByTagName("OK"); xml_response_iterator < nodes.Count; xml_response_iterator++)
                        {
                            return_int = Convert.ToInt32(nodes[xml_response_iterator].InnerText.Replace("\n", "").Replace("\r", ""));
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex);
                    }
                }
                else
                {
                    // Case-sensitive substring test: a reply containing "OK" anywhere returns
                    // area_id unchanged, and any other non-empty reply returns 0.
                    if (return_string.Contains("OK"))
                        return_int = area_id;
                    else
                        return_int = 0;
                }
            }
            // The result is 0 for every failure path and for an acknowledged area_id of 0.
            return return_int;
        }

        /* SALES SCHEDULE RECORD SYNC FUNCTION */
        public static int SEND_sales_schedule_record(int sales_schedule_id)
        {
            // Sends one bb_sales_schedule row to insert_sales_roster_xml.php and maps the reply
            // exactly as the other senders do. The difference is that local sales_schedule names
            // are posted under roster_ keys.
            int return_int = 0;
            
            string return_string = "";

            SqliteConnection connection = new SqliteConnection("Data Source=" + local_database_path());
            // All columns are named explicitly and read by name below, so a column added to the
            // table is not sent unless it is added both here and in the loop.
            SqliteCommand select_command = new SqliteCommand("SELECT bb_sales_schedule.sales_schedule_id, bb_sales_schedule.site_id, bb_sales_schedule.person_id, bb_sales_schedule.quote_id, bb_sales_schedule.prequote_id, bb_sales_schedule.action_date, bb_sales_schedule.action_active, bb_sales_schedule.sales_schedule_confirmed, bb_sales_schedule.sales_schedule_description, bb_sales_schedule.sales_schedule_start_date, bb_sales_schedule.sales_schedule_end_date, bb_sales_schedule.sales_schedule_start_time, bb_sales_schedule.sales_schedule_end_time, bb_sales_schedule.sales_schedule_source, bb_sales_schedule.sales_schedule_created_date, bb_sales_schedule.sales_schedule_created_by, bb_sales_schedule.sales_schedule_revised_date, bb_sales_schedule.sales_schedule_revised_by, bb_sales_schedule.record_syncronise FROM bb_sales_schedule WHERE (bb_sales_schedule.sales_schedule_id = @sales_schedule_id)", connection);
            select_command.Parameters.AddWithValue("@sales_schedule_id", sales_schedule_id);

            connection.Open();
            // The reader runs against the one open connection, which is disposed before the
            // request.
            SqliteDataReader select_reader = select_command.ExecuteReader();

            string query_mode = "1";
            // A sales_schedule_id of -1 gives mode "1". Zero or any positive id gives mode "2".
            if (sales_schedule_id < 0)
                query_mode = "1";
            else
                query_mode = "2";

            //DATA FIELDS
            string sales_schedule_id_field = "";
            string site_id_field = "";
            string person_id_field = "";
            string quote_id_field = "";
            string prequote_id_field = "";
            string action_date_field = "";
            string action_active_field = "";
            string sales_schedule_confirmed_field = "";
            string sales_schedule_description_field = "";
            string sales_schedule_source_field = "";
            string sales_schedule_start_date_field = "";
            string sales_schedule_end_date_field = "";
            string sales_schedule_start_time_field = "";
            string sales_schedule_end_time_field = "";
            string sales_schedule_created_date_field = "";
            string sales_schedule_created_by_field = "";
            string sales_schedule_revised_date_field = "";
            string sales_schedule_revised_by_field = "";
            // Defaults to "0", so a missing row never triggers XML id parsing.
            string record_syncronise = "0";
            if (select_reader.HasRows)
            {
                // Each row read overwrites every field, so the last row with this id is the one
                // posted. DBNull values convert to empty strings.
                while (select_reader.Read())
                {
                    sales_schedule_id_field = Convert.ToString(select_reader["sales_schedule_id"]);
                    site_id_field = Convert.ToString(select_reader["site_id"]);
                    person_id_field = Convert.ToString(select_reader["person_id"]);
                    quote_id_field = Convert.ToString(select_reader["quote_id"]);
                    prequote_id_field = Convert.ToString(select_reader["prequote_id"]);
                    action_date_field = Convert.ToString(select_reader["action_date"]);
                    action_active_field = Convert.ToString(select_reader["action_active"]);
                    sales_schedule_confirmed_field = Convert.ToString(select_reader["sales_schedule_confirmed"]);
                    sales_schedule_description_field = Convert.ToString(select_reader["sales_schedule_description"]);
                    sales_schedule_source_field = Convert.ToString(select_reader["sales_schedule_source"]);
                    sales_schedule_start_date_field = Convert.ToString(select_reader["sales_schedule_start_date"]);

                    sales_schedule_end_date_field = Convert.ToString(select_reader["sales_schedule_end_date"]);
                    sales_schedule_start_time_field = Convert.ToString(select_reader["sales_schedule_start_time"]);
                    sales_schedule_end_time_field = Convert.ToString(select_reader["sales_schedule_end_time"]);
                    sales_schedule_created_date_field = Convert.ToString(select_reader["sales_schedule_created_date"]);
                    sales_schedule_created_by_field = Convert.ToString(select_reader["sales_schedule_created_by"]);
                    sales_schedule_revised_date_field = Convert.ToString(select_reader["sales_schedule_revised_date"]);
                    sales_schedule_revised_by_field = Convert.ToString(select_reader["sales_schedule_revised_by"]);

                    record_syncronise = Convert.ToString(select_reader["record_syncronise"]);
                }
            }
            // Local resources are released before the post so the request does not hold the
            // database.
            select_reader.Close();
            select_reader.Dispose();
            connection.Close();
            connection.Dispose();

            try
            {
                string post_content_string = "";
                //ADD POST FIELDS
                post_content_string += "&query_mode=" + query_mode;
                // sales_schedule_id is posted as roster_id. The site, person, quote and prequote
                // ids keep their own names and are appended without check_post_string.
                post_content_string += "&roster_id=" + sales_schedule_id_field;
                post_content_string += "&site_id=" + site_id_field;
                post_content_string += "&person_id=" + person_id_field;
                post_content_string += "&quote_id=" + quote_id_field;
                post_content_string += "&prequote_id=" + prequote_id_field;

                // The action fields and the start/end dates and times are appended as read. The
                // date and time fields are renamed from sales_schedule_* to roster_*.
                post_content_string += "&action_date=" + action_date_field;
                post_content_string += "&action_active=" + action_active_field;
                post_content_string += "&roster_start_date=" + sales_schedule_start_date_field;
                post_content_string += "&roster_end_date=" + sales_schedule_end_date_field;
                post_content_string += "&roster_start_time=" + sales_schedule_start_time_field;
                post_content_string += "&roster_end_time=" + sales_schedule_end_time_field;
                // Only the description and source text pass through
                // cydelor_module.check_post_string.
                post_content_string += "&roster_description=" + cydelor_module.check_post_string(sales_schedule_description_field, 0);
                post_content_string += "&roster_source=" + cydelor_module.check_post_string(sales_schedule_source_field, 0);

                // The confirmed flag and the audit fields go as read under roster_ names.
                post_content_string += "&roster_confirmed=" + sales_schedule_confirmed_field;
                post_content_string += "&roster_created_by=" + sales_schedule_created_by_field;
                post_content_string += "&roster_created_date=" + sales_schedule_created_date_field;
                post_content_string += "&roster_revised_by=" + sales_schedule_revised_by_field;
                post_content_string += "&roster_revised_date=" + sales_schedule_revised_date_field;
                // email_roster is always posted as the literal "0", whatever the row holds.
                post_content_string += "&email_roster=" + "0";
                post_content_string += "&record_syncronise=" + record_syncronise;
                //SEND REQUEST
                return_string = SEND_cydelor_web_request("insert_sales_roster_xml.php", post_content_string, false);
            }
            catch (Exception ex)
            {
                // A thrown exception is logged, and the empty reply that follows makes the method
                // return 0.
                Console.WriteLine(ex);
                return_string = "";
            }

            // Only an exactly empty reply is treated as a connection failure here.
            if (return_string == "")//CONNECTION ERROR
            {
                return_int = 0;
            }
            else
            {
                // A new id is read from the XML only when sales_schedule_id is negative and the
                // row's flag is "1". Every other case uses the substring test.
                if ((record_syncronise == "1") && (query_mode == "1"))
                {
                    try
                    {
                        int xml_response_iterator = 0;
                        XmlDocument response_doc = new XmlDocument();
                        response_doc.LoadXml(return_string);
                        // Each element named OK overwrites the result in document order, so the
                        // last one decides. For example, <OK>\n204\n</OK> becomes 204. A parse or
                        // conversion failure is logged by the catch and leaves the earlier value,
                        // normally 0.
                        for (XmlNodeList nodes = response_doc.GetElementsByTagName("OK"); xml_response_iterator < nodes.Count; xml_response_iterator++)
                        {
                            return_int = Convert.ToInt32(nodes[xml_response_iterator].InnerText.Replace("\n", "").Replace("\r", ""));
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex);
                    }
                }
                else
                {
                    // Any reply containing the case-sensitive text "OK" returns the caller's
                    // sales_schedule_id. Anything else non-empty returns 0.
                    if (return_string.Contains("OK"))
                        return_int = sales_schedule_id;
                    else
                        return_int = 0;
                }
            }
            // The result is 0 for every failure path, and also for an acknowledged id of 0.
            return return_int;
        }

        /* JOB PAYMENT METHOD SYNC FUNCTION */
        public static int SEND_job_payment_method_record(int payment_type_id)
        {
            // Sends one bb_job_payment_method row to insert_job_payment_record_xml.php with the
            // shared reply mapping. Unlike the other senders, it reads with SELECT *, tolerates a
            // missing payment_made column, and logs the raw reply before returning.
            int return_int = 0;
            
            string return_string = "";

            SqliteConnection connection = new SqliteConnection("Data Source=" + local_database_path());
            // SELECT * makes the returned columns depend on the local table's schema. The reads
            // below still ask for each column by name, and only payment_made is guarded against
            // being absent.
            SqliteCommand select_command = new SqliteCommand("SELECT bb_job_payment_method.* FROM bb_job_payment_method WHERE (bb_job_payment_method.payment_type_id = @payment_type_id)", connection);
            select_command.Parameters.AddWithValue("@payment_type_id", payment_type_id);

            connection.Open();
            // The connection is opened just for this reader and closed before the request is sent.
            SqliteDataReader select_reader = select_command.ExecuteReader();

            string query_mode = "1";
            // A payment_type_id of -4 posts query_mode=1, while 0 or any positive id posts
            // query_mode=2.
            if (payment_type_id < 0)
                query_mode = "1";
            else
                query_mode = "2";

            //DATA FIELDS
            string payment_type_id_field = "";
            string payment_type_field = "";
            string payment_amount_field = "";
            string payment_reference_number_field = "";
            string credit_card_number_field = "";
            string credit_card_ccv_field = "";
            string credit_card_expires_field = "";
            string credit_card_type_field = "";
            string credit_card_holder_field = "";
            string payment_site_id_field = "";
            string payment_job_id_field = "";
            string payment_made_field = "";
            string payment_type_created_date_field = "";
            string payment_type_created_by_field = "";
            string payment_type_revised_date_field = "";
            string payment_type_revised_by_field = "";
            // Defaults to "0" so that a missing row goes to the substring check.
            string record_syncronise = "0";
            if (select_reader.HasRows)
            {
                // The last matching row read is the one sent. NULL columns become empty strings
                // through Convert.ToString.
                while (select_reader.Read())
                {
                    payment_type_id_field = Convert.ToString(select_reader["payment_type_id"]);
                    payment_type_field = Convert.ToString(select_reader["payment_type"]);
                    payment_amount_field = Convert.ToString(select_reader["payment_amount"]);
                    payment_reference_number_field = Convert.ToString(select_reader["payment_reference_number"]);
                    credit_card_number_field = Convert.ToString(select_reader["credit_card_number"]);
                    credit_card_ccv_field = Convert.ToString(select_reader["credit_card_ccv"]);
                    credit_card_expires_field = Convert.ToString(select_reader["credit_card_expires"]);
                    credit_card_type_field = Convert.ToString(select_reader["credit_card_type"]);
                    credit_card_holder_field = Convert.ToString(select_reader["credit_card_holder"]);
                    payment_site_id_field = Convert.ToString(select_reader["payment_site_id"]);
                    payment_job_id_field = Convert.ToString(select_reader["payment_job_id"]);
                    //SUPPORT OLDER DATABASE
                    try
                    {
                        // The read is wrapped so that a table without payment_made still sends.
                        // The catch keeps the field as "", and that empty string goes through
                        // check_post_string below.
                        payment_made_field = Convert.ToString(select_reader["payment_made"]);
                    }
                    catch
                    {
                    }
                    // These reads have no guard, so a missing column here throws out of the method
                    // before any request is made.
                    payment_type_created_date_field = Convert.ToString(select_reader["payment_type_created_date"]);
                    payment_type_created_by_field = Convert.ToString(select_reader["payment_type_created_by"]);
                    payment_type_revised_date_field = Convert.ToString(select_reader["payment_type_revised_date"]);
                    payment_type_revised_by_field = Convert.ToString(select_reader["payment_type_revised_by"]);
                    record_syncronise = Convert.ToString(select_reader["record_syncronise"]);
                }
            }
            // Reader then connection are released, ahead of the post.
            select_reader.Close();
            select_reader.Dispose();
            connection.Close();
            connection.Dispose();

            try
            {
                string post_content_string = "";
                //ADD POST FIELDS
                post_content_string += "&query_mode=" + query_mode;
                // Only the id is appended raw at the start. Type, amount, reference, the four card
                // fields and the site and job ids all pass through
                // cydelor_module.check_post_string.
                post_content_string += "&payment_type_id=" + payment_type_id_field;
                post_content_string += "&payment_type=" + cydelor_module.check_post_string(payment_type_field, 0);
                post_content_string += "&payment_amount=" + cydelor_module.check_post_string(payment_amount_field, 0);
                post_content_string += "&payment_reference_number=" + cydelor_module.check_post_string(payment_reference_number_field, 0);
                post_content_string += "&credit_card_number=" + cydelor_module.check_post_string(credit_card_number_field, 0);

                post_content_string += "&credit_card_ccv=" + cydelor_module.check_post_string(credit_card_ccv_field, 0);
                post_content_string += "&credit_card_expires=" + cydelor_module.check_post_string(credit_card_expires_field, 0);
                post_content_string += "&credit_card_type=" + cydelor_module.check_post_string(credit_card_type_field, 0);
                post_content_string += "&credit_card_holder=" + cydelor_module.check_post_string(credit_card_holder_field, 0);

                post_content_string += "&payment_site_id=" + cydelor_module.check_post_string(payment_site_id_field, 0);
                post_content_string += "&payment_job_id=" + cydelor_module.check_post_string(payment_job_id_field, 0);

                // payment_made goes through check_post_string even when it was left empty because
                // the column is absent.
                post_content_string += "&payment_made=" + cydelor_module.check_post_string(payment_made_field, 0);

                // The audit by/date fields and the sync flag are appended exactly as read.
                post_content_string += "&payment_type_created_by=" + payment_type_created_by_field;
                post_content_string += "&payment_type_created_date=" + payment_type_created_date_field;
                post_content_string += "&payment_type_revised_by=" + payment_type_revised_by_field;
                post_content_string += "&payment_type_revised_date=" + payment_type_revised_date_field;
                post_content_string += "&record_syncronise=" + record_syncronise;
                //SEND REQUEST
                return_string = SEND_cydelor_web_request("insert_job_payment_record_xml.php", post_content_string, false);
            }
            catch (Exception ex)
            {
                // Logged and replaced with "", which the branch below turns into a result of 0.
                Console.WriteLine(ex);
                return_string = "";
            }

            // An empty reply means no id is returned, but the reply is still logged further down.
            if (return_string == "")//CONNECTION ERROR
            {
                return_int = 0;
            }
            else
            {
                // XML id parsing applies only to a negative payment_type_id whose row flag is "1".
                if ((record_syncronise == "1") && (query_mode == "1"))
                {
                    try
                    {
                        int xml_response_iterator = 0;
                        XmlDocument response_doc = new XmlDocument();
                        response_doc.LoadXml(return_string);
                        // The last OK element supplies the id. For example, <r><OK>77</OK></r>
                        // returns 77, while a load or number failure is logged and leaves 0.
                        for (XmlNodeList nodes = response_doc.GetElementsByTagName("OK"); xml_response_iterator < nodes.Count; xml_response_iterator++)
                        {
                            return_int = Convert.ToInt32(nodes[xml_response_iterator].InnerText.Replace("\n", "").Replace("\r", ""));
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex);
                    }
                }
                else
                {
                    // The text "OK" anywhere in the reply, matched case-sensitively, returns
                    // payment_type_id unchanged. Otherwise the result is 0.
                    if (return_string.Contains("OK"))
                        return_int = payment_type_id;
                    else
                        return_int = 0;
                }
                
            }

            // Writes the raw reply to the console on every path, including the empty string after
            // a failure.
            Console.WriteLine("Send Job Payment details returned " + return_string);

            // The result is 0 for every failure and for an acknowledged id of 0.
            return return_int;
        }

        /* PRODUCT SUB REQUIRED SYNC FUNCTION */
        public static int SEND_product_sub_required_record(int product_sub_required_id)
        {
            // Sends one bb_product_sub_required row to insert_sub_product_required_record_xml.php.
            // The reply is mapped to an id, the caller's id, or 0 exactly as in the other senders.
            int return_int = 0;
            
            string return_string = "";

            SqliteConnection connection = new SqliteConnection("Data Source=" + local_database_path());
            // The columns are listed explicitly and read back by name in the loop, so the two
            // lists must stay in step.
            SqliteCommand select_command = new SqliteCommand("SELECT bb_product_sub_required.product_sub_required_id, bb_product_sub_required.product_sub_id, bb_product_sub_required.job_id, bb_product_sub_required.quote_id, bb_product_sub_required.technician_id, bb_product_sub_required.required_qty, bb_product_sub_required.picked_qty, bb_product_sub_required.returned_qty, bb_product_sub_required.product_sub_installed, bb_product_sub_required.product_sub_installed_description, bb_product_sub_required.product_sub_required_created_by, bb_product_sub_required.product_sub_required_created_date, bb_product_sub_required.product_sub_required_revised_date, bb_product_sub_required.product_sub_required_revised_by, bb_product_sub_required.record_syncronise FROM bb_product_sub_required WHERE (bb_product_sub_required.product_sub_required_id = @product_sub_required_id)", connection);
            select_command.Parameters.AddWithValue("@product_sub_required_id", product_sub_required_id);

            connection.Open();
            // The reader shares the single connection, which is closed before the request.
            SqliteDataReader select_reader = select_command.ExecuteReader();

            string query_mode = "1";
            // A product_sub_required_id of -2 gives mode "1". Zero or positive ids give mode "2".
            if (product_sub_required_id < 0)
                query_mode = "1";
            else
                query_mode = "2";

            //DATA FIELDS
            string product_sub_required_id_field = "";
            string product_sub_id_field = "";
            string job_id_field = "";
            string quote_id_field = "";
            string technician_id_field = "";
            string required_qty_field = "";
            string picked_qty_field = "";
            string returned_qty_field = "";
            string product_sub_installed_field = "";
            string product_sub_installed_description_field = "";
            string product_sub_required_created_date_field = "";
            string product_sub_required_created_by_field = "";
            string product_sub_required_revised_date_field = "";
            string product_sub_required_revised_by_field = "";
            // Defaults to "0", so a missing row skips XML id parsing.
            string record_syncronise = "0";
            if (select_reader.HasRows)
            {
                // Each row read overwrites the fields, so the last row with the id is sent. DBNull
                // columns become empty strings.
                while (select_reader.Read())
                {
                    product_sub_required_id_field = Convert.ToString(select_reader["product_sub_required_id"]);
                    product_sub_id_field = Convert.ToString(select_reader["product_sub_id"]);
                    job_id_field = Convert.ToString(select_reader["job_id"]);
                    quote_id_field = Convert.ToString(select_reader["quote_id"]);
                    technician_id_field = Convert.ToString(select_reader["technician_id"]);
                    required_qty_field = Convert.ToString(select_reader["required_qty"]);

                    picked_qty_field = Convert.ToString(select_reader["picked_qty"]);
                    returned_qty_field = Convert.ToString(select_reader["returned_qty"]);
                    product_sub_installed_field = Convert.ToString(select_reader["product_sub_installed"]);
                    product_sub_installed_description_field = Convert.ToString(select_reader["product_sub_installed_description"]);
                    product_sub_required_created_date_field = Convert.ToString(select_reader["product_sub_required_created_date"]);
                    product_sub_required_created_by_field = Convert.ToString(select_reader["product_sub_required_created_by"]);
                    product_sub_required_revised_date_field = Convert.ToString(select_reader["product_sub_required_revised_date"]);
                    product_sub_required_revised_by_field = Convert.ToString(select_reader["product_sub_required_revised_by"]);
                    record_syncronise = Convert.ToString(select_reader["record_syncronise"]);
                }
            }
            // Released before posting so that no database handle stays open during the request.
            select_reader.Close();
            select_reader.Dispose();
            connection.Close();
            connection.Dispose();

            try
            {
                string post_content_string = "";
                //ADD POST FIELDS
                post_content_string += "&query_mode=" + query_mode;
                // The id goes raw. The product, job, quote and technician ids, the three
                // quantities, and the installed flag and description all pass through
                // cydelor_module.check_post_string.
                post_content_string += "&product_sub_required_id=" + product_sub_required_id_field;
                post_content_string += "&product_sub_id=" + cydelor_module.check_post_string(product_sub_id_field, 0);
                post_content_string += "&job_id=" + cydelor_module.check_post_string(job_id_field, 0);
                post_content_string += "&quote_id=" + cydelor_module.check_post_string(quote_id_field, 0);
                post_content_string += "&technician_id=" + cydelor_module.check_post_string(technician_id_field, 0);
                post_content_string += "&required_qty=" + cydelor_module.check_post_string(required_qty_field, 0);

                post_content_string += "&picked_qty=" + cydelor_module.check_post_string(picked_qty_field, 0);
                post_content_string += "&returned_qty=" + cydelor_module.check_post_string(returned_qty_field, 0);
                post_content_string += "&product_sub_installed=" + cydelor_module.check_post_string(product_sub_installed_field, 0);
                post_content_string += "&product_sub_installed_description=" + cydelor_module.check_post_string(product_sub_installed_description_field, 0);

                // The audit by/date fields and the sync flag are appended as read, without
                // check_post_string.
                post_content_string += "&product_sub_required_created_by=" + product_sub_required_created_by_field;
                post_content_string += "&product_sub_required_created_date=" + product_sub_required_created_date_field;
                post_content_string += "&product_sub_required_revised_by=" + product_sub_required_revised_by_field;
                post_content_string += "&product_sub_required_revised_date=" + product_sub_required_revised_date_field;
                post_content_string += "&record_syncronise=" + record_syncronise;
                //SEND REQUEST
                return_string = SEND_cydelor_web_request("insert_sub_product_required_record_xml.php", post_content_string, false);
            }
            catch (Exception ex)
            {
                // Any failure becomes an empty reply, which returns 0.
                Console.WriteLine(ex);
                return_string = "";
            }

            // Only the empty string is treated as a connection error. Any other reply goes on to
            // the checks below.
            if (return_string == "")//CONNECTION ERROR
            {
                return_int = 0;
            }
            else
            {
                // The new id is read from the XML only for a negative product_sub_required_id
                // whose row flag is "1".
                if ((record_syncronise == "1") && (query_mode == "1"))
                {
                    try
                    {
                        int xml_response_iterator = 0;
                        XmlDocument response_doc = new XmlDocument();
                        response_doc.LoadXml(return_string);
                        // The last element named OK in the reply supplies the id. For example,
                        // <OK>\r\n19</OK> strips to "19" and returns 19, and a reply with no OK
                        // element leaves 0.
                        for (XmlNodeList nodes = response_doc.GetElementsByTagName("OK"); xml_response_iterator < nodes.Count; xml_response_iterator++)
                        {
                            return_int = Convert.ToInt32(nodes[xml_response_iterator].InnerText.Replace("\n", "").Replace("\r", ""));
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex);
                    }
                }
                else
                {
                    // A case-sensitive "OK" anywhere in the reply returns the caller's id. Any
                    // other non-empty reply returns 0.
                    if (return_string.Contains("OK"))
                        return_int = product_sub_required_id;
                    else
                        return_int = 0;
                }
            }
            // The result is 0 on every failure path, and also for an acknowledged id of 0.
            return return_int;
        }
    }

}
