/*
 * Downloads product, sub-product, barcode and product-file data from the web service into the
 * local SQLite database, and checks whether a person's job schedule covers a given job or site.
 * The product, sub-item and barcode methods follow one pattern. Each sends a request through
 * SEND_cydelor_web_request and loads the reply into an XmlDocument. It reads every field as a
 * separate element list matched to the others by index, builds one UPDATE or INSERT per record
 * depending on check_database_record_exists, and hands the whole batch to
 * execute_database_commands. sql_numeric_value decides whether each numeric field is written bare
 * or quoted. GET_site_description_sales_schedule_records and GET_product_file_records instead walk
 * a list of ids and call per-record download methods, reporting progress through the shared
 * Syncronisation_Function_Status, Syncronisation_Function_Current_Record and
 * Syncronisation_Function_Total_Records fields.
 */
using System;
using System.IO;
using System.Collections;
using System.Timers;
using Mono.Data.Sqlite;
using System.Xml;
using System.Globalization;


namespace WelroTo
{
    public partial class cydelor_database_module
    {

        /// <summary>
        /// Joins the person's schedule rows through bb_job_schedule to bb_job_description and asks
        /// for one matching row. When both ids are non-zero only the job is tested, so job_id 7
        /// with site_id 3 ignores the site entirely. When both are zero the database is never
        /// opened and the result is false.
        /// </summary>
        public static bool IS_person_allocated_job_site(int person_id, int site_id, int job_id)
        {

            // Stays false when both ids are zero or when the query returns no row, so false covers
            // both "not allocated" and "nothing to check".
            bool Site_Found_In_Jobs = false;
            //Returns true if the persons est job schedule includes the supplied job or site

            //check that job_id or site_id is not zero
            if (job_id != 0 || site_id != 0)
            {

                // Each call opens its own connection to the local database file. It is opened only
                // after the command text is chosen.
                Mono.Data.Sqlite.SqliteConnection Database_Connection = new Mono.Data.Sqlite.SqliteConnection("Data Source=" + local_database_path());
               
                string Insert_SQL_Command = "";
                //If a job id has been supplied query by job
                if (job_id != 0)
                {
                    // Job branch: matches the exact job_id among the jobs reachable from the
                    // person's schedule entries. LIMIT 1 is enough because only the presence of a
                    // row matters.
                    Insert_SQL_Command = "SELECT bb_job_description.job_id " +
                        "FROM bb_job_schedule_employee, bb_job_schedule, bb_job_description " +
                        "WHERE bb_job_schedule_employee.person_id = " + Convert.ToString(person_id) + " " +
                        "AND bb_job_schedule.job_schedule_id = bb_job_schedule_employee.job_schedule_id " +
                        "AND bb_job_description.job_id = bb_job_schedule.job_id " +
                        "AND bb_job_description.job_id = " + Convert.ToString(job_id) + " LIMIT 1";
                }
                else
                { //isn't a job but is a site query by site.
                    // Site branch, reached only when job_id is zero: true if any job in the
                    // person's schedule belongs to the given site.
                    Insert_SQL_Command = "SELECT bb_job_description.job_id " +
                        "FROM bb_job_schedule_employee, bb_job_schedule, bb_job_description " +
                        "WHERE bb_job_schedule_employee.person_id = " + Convert.ToString(person_id) + " " +
                        "AND bb_job_schedule.job_schedule_id = bb_job_schedule_employee.job_schedule_id " +
                        "AND bb_job_description.job_id = bb_job_schedule.job_id " +
                        "AND bb_job_description.site_id = " + Convert.ToString(site_id) + " LIMIT 1";

                }
                
                // The SQL text is fully built before the command is created, so the choice between
                // the job and site query is fixed at this point.
                Mono.Data.Sqlite.SqliteCommand Insert_Job_Data = new Mono.Data.Sqlite.SqliteCommand(Insert_SQL_Command, Database_Connection);
                Database_Connection.Open();

                Mono.Data.Sqlite.SqliteDataReader Database_Records;
                Database_Records = Insert_Job_Data.ExecuteReader();
                // HasRows answers the question without calling Read, because the query returns at
                // most one row and its value is never used.
                if (Database_Records.HasRows)
                    Site_Found_In_Jobs = true;

                //close connection
                Database_Records.Close();
                // The reader is closed and disposed before the connection it reads from.
                Database_Records.Dispose();
                Database_Connection.Close();
                Database_Connection.Dispose();
                
            }
            // Returns true only when a matching schedule row was found for the person.
            return Site_Found_In_Jobs;

        }

        /// <summary>
        /// Collects the distinct site ids that have a sales schedule starting on or after
        /// start_date. For each site it then downloads the site record, its contacts and its file
        /// descriptions, in that order. It returns the number of distinct sites found, not the
        /// number of rows written by the per-site calls.
        /// </summary>
        public static int GET_site_description_sales_schedule_records(int start_date, int end_date, int sync_person_id)
        {
            //1) Get a list of all the site descriptions with a schedule date between now and next year.

            //Create a link to the datahbase
            // This connection is closed before any per-site download starts, so the GET_ calls
            // below can open their own connections without this one still being held open.
            Mono.Data.Sqlite.SqliteConnection Database_Connection = new Mono.Data.Sqlite.SqliteConnection("Data Source=" + local_database_path());

            //execute the query that list all the site_id's 
            Mono.Data.Sqlite.SqliteCommand Insert_Site_Data = new Mono.Data.Sqlite.SqliteCommand("SELECT bb_sales_schedule.site_id " + 
                 "FROM bb_sales_schedule " +
                 "WHERE bb_sales_schedule.sales_schedule_start_date >= " + Convert.ToString(start_date) + " GROUP BY bb_sales_schedule.site_id", Database_Connection);
            
            // Opened after the command is built. Opening can throw, and nothing here catches it.
            Database_Connection.Open();


            // The reader yields one row per site because of the GROUP BY in the query.
            Mono.Data.Sqlite.SqliteDataReader Database_Records;
            Database_Records = Insert_Site_Data.ExecuteReader();

            // Site ids are kept as strings and converted back with Convert.ToInt32 for each
            // download call. A non-integer site_id would throw at that point.
            ArrayList Database_Site_ID = new ArrayList();
            // Database_Site_Count is the total shown in the progress text and the return value.
            // Database_Site_Current_Record is the 1-based position within the loop.
            int Database_Site_Count = 0;
            int Database_Site_Current_Record = 0;

            // With no matching schedules the list stays empty, the loop below does nothing, and
            // the method returns 0.
            if (Database_Records.HasRows)
            {
                while (Database_Records.Read())
                {
                    // Each row adds one entry. The GROUP BY guarantees a site id appears only
                    // once.
                    Database_Site_ID.Add(Convert.ToString(Database_Records["site_id"]));
                    Database_Site_Count++;
                }

            }


            //close connection
            Database_Records.Close();
            // The connection is released before any per-site download starts. The list is already
            // fully read at this point.
            Database_Records.Dispose();
            Database_Connection.Close();
            Database_Connection.Dispose();

            // Starts at 1 so the status reads naturally. With three sites the second pass shows
            // "Syncronising Site 2 (id) of 3 Sites".
            Database_Site_Current_Record = 1;
            //2) For each site description, update the database
            foreach (string Database_Site in Database_Site_ID)
            {
                //update the log
                Syncronisation_Function_Status = "Syncronising Site " + Convert.ToString(Database_Site_Current_Record) + " (" + Database_Site + ") of " +
                    Convert.ToString(Database_Site_Count) + " Sites\n\n";
                // Exposes the 1-based site position through the shared field so progress can be
                // read while the loop runs.
                Syncronisation_Function_Current_Record = Database_Site_Current_Record;

                // The status text is rewritten before each of the three calls, so the field always
                // names the step in progress for this site.
                GET_site_record(Convert.ToInt32(Database_Site));


                // Same progress text as above with "(Contacts)" appended for the contact download
                // step.
                Syncronisation_Function_Status = "Syncronising Site " + Convert.ToString(Database_Site_Current_Record) + " (" + Database_Site + ") of " +
                     Convert.ToString(Database_Site_Count) + " Sites (Contacts)\n\n";
                // The second argument is passed as 0 for every site.
                GET_site_contact_records(Convert.ToInt32(Database_Site), 0);


                // Progress text for the last per-site step, the file description download.
                Syncronisation_Function_Status = "Syncronising Site " + Convert.ToString(Database_Site_Current_Record) + " (" + Database_Site + ") of " +
                    Convert.ToString(Database_Site_Count) + " Sites (Files)\n\n";

                // Runs only after the site record and contacts calls have returned for this site.
                GET_site_file_description_records(Convert.ToInt32(Database_Site));

                // Advanced only after all three downloads for the site have returned.
                Database_Site_Current_Record = Database_Site_Current_Record + 1;

            }

             // Clears the progress text. This is reached only when every per-site call returns
             // without throwing.
             Syncronisation_Function_Status = "";
            //return the number of description records pulled down
            return Database_Site_Count;

        }


        /// <summary>
        /// Formats one field for direct insertion into SQL. Numeric text comes back bare and
        /// trimmed, so " 42 " gives 42 and "3.5e2" gives 3.5e2. NULL in any letter case comes back
        /// as the bare keyword, and anything else comes back quoted through check_sql_string. A
        /// null value would throw at Trim; every caller passes an XmlNode's InnerText.
        /// </summary>
        private static string sql_numeric_value(string value)
        {
            //numbers are written as literals, anything else as a quoted string
            string text = value.Trim();
            // Used only as the out target of TryParse; the parsed value itself is discarded and
            // the trimmed text is what gets written.
            double number;
            // Both tests must pass. Trimming the allowed characters from both ends leaves nothing
            // only when every character is a digit, sign, point or exponent letter. That keeps
            // words such as "Infinity" or "NaN", which TryParse can accept, out of the bare form.
            // Text like "-" or "1.2.3" passes the character test but fails TryParse, so it is
            // quoted instead.
            if (text.Length > 0 && text.Trim("0123456789+-.eE".ToCharArray()).Length == 0
                && double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                return text;
            // Lets the server send NULL, or null, to store an SQL NULL rather than the four-letter
            // string.
            if (string.Equals(text, "NULL", StringComparison.OrdinalIgnoreCase))
                return "NULL";
            // The fallback for text, and also for empty or whitespace-only input. It quotes the
            // original untrimmed value, so surrounding spaces survive here but not in the numeric
            // form.
            return "'" + cydelor_module.check_sql_string(value) + "'";
        }

        /// <summary>
        /// Fetches product descriptions changed since sync_date and upserts them into
        /// bb_product_description with record_syncronise set to 0. It returns the number of records
        /// processed. It returns 0 when sync_date is negative, when the request or parse fails, or
        /// when any record or the batch execution throws.
        /// </summary>
        public static int GET_product_description_records(int sync_date)
        {
            //1) Download data from the server in XML format
            
            string Comms_Return = "";
            string Database_Update_SQL = "";
            // Serves as the loop index into every element list and as the return value. The catch
            // resets it to 0.
            int Description_Records_Downloaded = 0;

            XmlDocument Comms_XML = new XmlDocument();

            // A negative sync_date skips the request entirely and the method returns 0.
            if (sync_date >= 0)
            {
                // The request is wrapped on its own, so a failed call only leaves an empty reply
                // instead of ending the method.
                try
                {
                    string Comms_Extras = "";
                    // The extra parameters start with an ampersand and are appended to the request
                    // as given.
                    Comms_Extras = Comms_Extras + "&sync_date=" + Convert.ToString(sync_date);

                    // The false argument is passed through unchanged to SEND_cydelor_web_request.
                    Comms_Return = cydelor_database_module.SEND_cydelor_web_request("product_details_xml.php", Comms_Extras, false);

                }
                catch (Exception e)
                {
                    // After a failed request the reply is empty. LoadXml then throws on the empty
                    // text, and the second catch turns the result into 0.
                    System.Console.WriteLine(e);
                    Comms_Return = "";

                }

                //2) Parse the XML
                try
                {
                    // Any malformed reply throws here and skips the whole batch, leaving the local
                    // table untouched.
                    Comms_XML.LoadXml(Comms_Return);
                    // GetElementsByTagName searches the whole document in document order, so each
                    // field list lines up with the id list only if every record carries every tag.
                    // A missing tag shifts later records onto the wrong values. If a list runs
                    // short, the indexer returns null and InnerText throws into the catch.
                    XmlNodeList Comms_id = Comms_XML.GetElementsByTagName("id");
                    XmlNodeList Comms_product_name = Comms_XML.GetElementsByTagName("pn");
                    XmlNodeList Comms_product_description = Comms_XML.GetElementsByTagName("pd");
                    XmlNodeList Comms_product_code = Comms_XML.GetElementsByTagName("pc");
                    XmlNodeList Comms_product_min = Comms_XML.GetElementsByTagName("mn");
                    XmlNodeList Comms_product_max = Comms_XML.GetElementsByTagName("mx");
                    XmlNodeList Comms_product_supplier = Comms_XML.GetElementsByTagName("ps");
                    XmlNodeList Comms_product_catno = Comms_XML.GetElementsByTagName("ca");
                    XmlNodeList Comms_product_stock = Comms_XML.GetElementsByTagName("st");
                    XmlNodeList Comms_product_type = Comms_XML.GetElementsByTagName("pt");
                    XmlNodeList Comms_quote_price = Comms_XML.GetElementsByTagName("qp");
                    XmlNodeList Comms_quote_quantity = Comms_XML.GetElementsByTagName("qt");
                    XmlNodeList Comms_quote_extra = Comms_XML.GetElementsByTagName("ed");
                    XmlNodeList Comms_product_qty_type = Comms_XML.GetElementsByTagName("ty");

                    XmlNodeList Comms_product_public_holiday = Comms_XML.GetElementsByTagName("ph");
                    XmlNodeList Comms_product_obsolete = Comms_XML.GetElementsByTagName("ob");

                    XmlNodeList Comms_created_date = Comms_XML.GetElementsByTagName("c1");
                    XmlNodeList Comms_created_by = Comms_XML.GetElementsByTagName("c2");
                    XmlNodeList Comms_revised_date = Comms_XML.GetElementsByTagName("r1");
                    XmlNodeList Comms_revised_by = Comms_XML.GetElementsByTagName("r2");


                    // One SQL string per downloaded id. Every slot is filled, because both
                    // branches below write the slot at the current index before incrementing.
                    string[] ArrayList = new string [ Comms_id.Count ];

                    Description_Records_Downloaded = 0;
                    // Runs once per id element; the count of "id" elements alone sets the number
                    // of records.
                    while (Description_Records_Downloaded < Comms_id.Count)
                    {



                        // A result of exactly 1 means the row exists and gets an UPDATE; any other
                        // result gives an INSERT. The checks all run before any statement is
                        // executed, so two records with the same new id both become INSERTs. A
                        // non-integer id makes Convert.ToInt32 throw, which abandons the whole
                        // batch.
                        if (check_database_record_exists("bb_product_description", "product_id", "", Convert.ToInt32(Comms_id[Description_Records_Downloaded].InnerText)) == 1)
                        {
                            // Text columns are quoted through check_sql_string, and numeric ones
                            // go through sql_numeric_value. The pc element fills product_cost. The
                            // created and revised fields are overwritten as well, and
                            // record_syncronise is set to 0.
                            Database_Update_SQL = "UPDATE bb_product_description SET " +
                                " product_name = '" + cydelor_module.check_sql_string(Comms_product_name[Description_Records_Downloaded].InnerText) + "', " +
                                " product_description = '" + cydelor_module.check_sql_string(Comms_product_description[Description_Records_Downloaded].InnerText) + "', " +
                                " product_cost = " + sql_numeric_value(Comms_product_code[Description_Records_Downloaded].InnerText) + ", " +
                                " product_min = " + sql_numeric_value(Comms_product_min[Description_Records_Downloaded].InnerText) + ", " +
                                " product_max = " + sql_numeric_value(Comms_product_max[Description_Records_Downloaded].InnerText) + ", " +
                                " product_supplier = '" + cydelor_module.check_sql_string(Comms_product_supplier[Description_Records_Downloaded].InnerText) + "', " +
                                " product_type = '" + cydelor_module.check_sql_string(Comms_product_type[Description_Records_Downloaded].InnerText) + "', " +
                                " product_quote_price = " + sql_numeric_value(Comms_quote_price[Description_Records_Downloaded].InnerText) + ", " +
                                " product_quote_quantity = " + sql_numeric_value(Comms_quote_quantity[Description_Records_Downloaded].InnerText) + ", " +
                                " product_extra_details = '" + cydelor_module.check_sql_string(Comms_quote_extra[Description_Records_Downloaded].InnerText) + "', " +
                                " product_qty_type = '" + cydelor_module.check_sql_string(Comms_product_qty_type[Description_Records_Downloaded].InnerText) + "', " +
                                " product_stock = " + sql_numeric_value(Comms_product_stock[Description_Records_Downloaded].InnerText) + ", " +
                                " product_cat_number = '" + cydelor_module.check_sql_string(Comms_product_catno[Description_Records_Downloaded].InnerText) + "', " +
                                " public_holiday_item = " + sql_numeric_value(Comms_product_public_holiday[Description_Records_Downloaded].InnerText) + ", " +
                                " obsolete_item = " + sql_numeric_value(Comms_product_obsolete[Description_Records_Downloaded].InnerText) + ", " +
                                " product_created_date = " + sql_numeric_value(Comms_created_date[Description_Records_Downloaded].InnerText) + ", " +
                                " product_created_by = " + sql_numeric_value(Comms_created_by[Description_Records_Downloaded].InnerText) + ", " +
                                " product_revised_date = " + sql_numeric_value(Comms_revised_date[Description_Records_Downloaded].InnerText) + ", " +
                                " product_revised_by = " + sql_numeric_value(Comms_revised_by[Description_Records_Downloaded].InnerText) + ", " +
                                " record_syncronise = 0 " +
                                " WHERE product_id = " + sql_numeric_value(Comms_id[Description_Records_Downloaded].InnerText) + " ";

                            // Stored rather than executed, so nothing reaches the database until
                            // the whole reply has been turned into statements.
                            ArrayList[Description_Records_Downloaded] = Database_Update_SQL;
                            Description_Records_Downloaded++;
                        }
                        else
                        {
                            // The column list and the VALUES list are matched by position. Adding
                            // or removing a field means changing both in the same place and order,
                            // with record_syncronise last and fixed at 0.
                            Database_Update_SQL = "INSERT INTO bb_product_description " +
                             " (product_id,  " +
                             " product_name,  " +
                             " product_description,  " +
                             " product_cost,  " +
                             " product_min,  " +
                             " product_max,  " +
                             " product_supplier,  " +
                             " product_type,  " +
                             " product_quote_price,  " +
                             " product_quote_quantity,  " +
                             " product_extra_details,  " +
                             " product_qty_type,  " +
                             " product_stock,  " +
                             " product_cat_number,  " +
                             " public_holiday_item,  " +
                             " obsolete_item,  " +
                             " product_created_date,  " +
                             " product_created_by,  " +
                             " product_revised_date,  " +
                             " product_revised_by,  " +
                             " record_syncronise) " +
                             " VALUES (" + sql_numeric_value(Comms_id[Description_Records_Downloaded].InnerText) + ",  " +
                             "'" + cydelor_module.check_sql_string(Comms_product_name[Description_Records_Downloaded].InnerText) + "',  " +
                             "'" + cydelor_module.check_sql_string(Comms_product_description[Description_Records_Downloaded].InnerText) + "',  " +
                             sql_numeric_value(Comms_product_code[Description_Records_Downloaded].InnerText) + ",  " +
                             sql_numeric_value(Comms_product_min[Description_Records_Downloaded].InnerText) + ",  " +
                             sql_numeric_value(Comms_product_max[Description_Records_Downloaded].InnerText) + ",  " +
                             "'" + cydelor_module.check_sql_string(Comms_product_supplier[Description_Records_Downloaded].InnerText) + "',  " +
                             "'" + cydelor_module.check_sql_string(Comms_product_type[Description_Records_Downloaded].InnerText) + "',  " +
                             sql_numeric_value(Comms_quote_price[Description_Records_Downloaded].InnerText) + ",  " +
                             sql_numeric_value(Comms_quote_quantity[Description_Records_Downloaded].InnerText) + ",  " +
                             "'" + cydelor_module.check_sql_string(Comms_quote_extra[Description_Records_Downloaded].InnerText) + "',  " +
                             "'" + cydelor_module.check_sql_string(Comms_product_qty_type[Description_Records_Downloaded].InnerText) + "',  " +
                             sql_numeric_value(Comms_product_stock[Description_Records_Downloaded].InnerText) + ",  " +
                             "'" + cydelor_module.check_sql_string(Comms_product_catno[Description_Records_Downloaded].InnerText) + "',  " +
                             sql_numeric_value(Comms_product_public_holiday[Description_Records_Downloaded].InnerText) + ",  " +
                             sql_numeric_value(Comms_product_obsolete[Description_Records_Downloaded].InnerText) + ",  " +
                             sql_numeric_value(Comms_created_date[Description_Records_Downloaded].InnerText) + ",  " +
                             sql_numeric_value(Comms_created_by[Description_Records_Downloaded].InnerText) + ",  " +
                             sql_numeric_value(Comms_revised_date[Description_Records_Downloaded].InnerText) + ",  " +
                             sql_numeric_value(Comms_revised_by[Description_Records_Downloaded].InnerText) + ",  " +
                             " 0)";

                            // The INSERT branch fills the slot and advances the index exactly like
                            // the UPDATE branch, keeping every array slot filled.
                            ArrayList[Description_Records_Downloaded] = Database_Update_SQL;
                            Description_Records_Downloaded++;
                        }
                    }
                    //1. do modification to db in SQLite file.
                    execute_database_commands(ArrayList);
                }
                catch (Exception er)
                {
                    // Any exception, whether from parsing, the existence checks or
                    // execute_database_commands, reports 0 records.
                    System.Console.WriteLine("Insert product description died " + er);
                    Description_Records_Downloaded = 0;
                }


            }
            // Returns the processed count on success, otherwise 0.
            return Description_Records_Downloaded;

        }

        /// <summary>
        /// Fetches the list of product file ids changed since sync_date, optionally narrowed by the
        /// two limit strings. It calls GET_product_file_description_record for each id in turn. It
        /// returns the count of ids processed, -1 when a file call returns -1, and 0 on a negative
        /// sync_date, an empty list or any exception.
        /// </summary>
        public static int GET_product_file_records(int sync_date, string limit_to_file_type, string limit_to_quote_products)
        {
            //1) Download data from the server in XML format
            
            string Comms_Return = "";
            // Counts ids processed and doubles as the loop index. It is set to -1 below when a
            // file call asks for a new scan.
            int Description_Records_Downloaded = 0;

            XmlDocument Comms_XML = new XmlDocument();

            // A negative sync_date skips the request but still reaches the status reset at the end
            // and returns 0.
            if (sync_date >= 0)
            {
                
                try
                {
                    string Comms_Extras = "";
                    Comms_Extras = Comms_Extras + "&sync_date=" + Convert.ToString(sync_date);
                    // The two limit strings are appended exactly as passed, with no conversion.
                    Comms_Extras = Comms_Extras + "&limit_to_file_type=" + limit_to_file_type;
                    Comms_Extras = Comms_Extras + "&limit_to_quote_products=" + limit_to_quote_products;

                    // The false argument is passed through unchanged to SEND_cydelor_web_request.
                    Comms_Return = cydelor_database_module.SEND_cydelor_web_request("sync_product_files_xml.php", Comms_Extras, false);

                }
                catch (Exception e)
                {
                    System.Console.WriteLine(e);
                    Comms_Return = "";

                }

                //2) Parse the XML
                try
                {
                    // An empty or malformed reply throws here and the method returns 0. Only the
                    // id elements are read from this reply.
                    Comms_XML.LoadXml(Comms_Return);
                    XmlNodeList Comms_id = Comms_XML.GetElementsByTagName("id");


                    // The progress header shows the number of file ids listed in the reply.
                    Syncronisation_Function_Status = "Syncronising " + Convert.ToString(Comms_id.Count) + " Images\n\n";

                    Description_Records_Downloaded = 0;

                    //See how many listed files we are waiting to check

                    Syncronisation_Function_Total_Records = Comms_id.Count;
                    // Progress starts at zero; the shared total was set on the line above to the
                    // number of ids.
                    Syncronisation_Function_Current_Record = 0;
                    bool Force_New_Scan = false; //used to force FOR loop to restart if the files on the server have been changed.

                    // One pass per listed file id, unless a file call returns -1 and the loop is
                    // cut short.
                    while (Description_Records_Downloaded < Comms_id.Count)
                    {


                        // The displayed position is zero-based, so the first file shows
                        // "Downloading 0 of N".
                        Syncronisation_Function_Status = "Syncronising " + Convert.ToString(Comms_id.Count) + " Images\n\n" +
                            "Downloading " + Convert.ToString(Description_Records_Downloaded) + " of " +
                            Convert.ToString(Comms_id.Count) + " Image Records \n(" + 
                            "File ID " + Comms_id[Description_Records_Downloaded].InnerText + ")";

                        // Current_Record follows the same zero-based index as the status text.
                        Syncronisation_Function_Current_Record = Description_Records_Downloaded;
                        
                        // The first argument is always 0, and only the file id varies. A -1 result
                        // stops the remaining downloads.
                        if (GET_product_file_description_record(System.Convert.ToInt32(0), System.Convert.ToInt32(Comms_id[Description_Records_Downloaded].InnerText)) == -1)
                        {
                            //Stop and wait as we need to update the local files
                            Force_New_Scan = true;
                            // Pushes the index to the end so the loop exits. With 5 ids and a -1
                            // on the third, the index becomes 5, then 6 after the increment below,
                            // and the loop ends.
                            Description_Records_Downloaded = Comms_id.Count;
                        }

                        //move the count forward one
                        Description_Records_Downloaded++;

                    }
                    //2. resync files with the app files;
                     if (Force_New_Scan == true)
                    { 
                        // Overrides the count so the caller receives -1 instead of a number of
                        // records.
                        Description_Records_Downloaded = -1;
                    }

                }
                catch (Exception er)
                {
                    // Parsing or download failures print the exception and report 0.
                    System.Console.WriteLine("Insert product description died " + er);
                    Description_Records_Downloaded = 0;
                }


            }

            // Runs on every path, including a negative sync_date and a caught exception, so
            // progress never stays on a file.
            Syncronisation_Function_Status = "";
            Syncronisation_Function_Current_Record = 0;
            // Returns the count of ids processed, -1 for a requested rescan, or 0.
            return Description_Records_Downloaded;


        }


        /// <summary>
        /// Fetches sub-product items changed since sync_date and upserts them into
        /// bb_product_sub_item, following the same build-then-execute pattern as the product
        /// description download. It returns the number of records processed, or 0 on a negative
        /// sync_date or any failure.
        /// </summary>
        public static int GET_product_sub_item_records(int sync_date)
        {
            //1) Download data from the server in XML format
            
            string Comms_Return = "";
            string Database_Update_SQL = "";
            // Loop index into every element list and the final return value.
            int Description_Records_Downloaded = 0;

            XmlDocument Comms_XML = new XmlDocument();

            // As with the other downloads, a negative sync_date means no request and a return of
            // 0.
            if (sync_date >= 0)
            {
                try
                {
                    string Comms_Extras = "";
                    Comms_Extras = Comms_Extras + "&sync_date=" + Convert.ToString(sync_date);
                    // The request always carries include_sundry=0; no parameter of this method
                    // changes it.
                    Comms_Extras = Comms_Extras + "&include_sundry=0";

                    // The false argument is passed through unchanged to SEND_cydelor_web_request.
                    Comms_Return = cydelor_database_module.SEND_cydelor_web_request("sub_product_details_xml.php", Comms_Extras, false);

                }
                catch (Exception e)
                {
                    System.Console.WriteLine(e);
                    // An empty reply makes LoadXml throw below, so a failed request ends with 0
                    // records.
                    Comms_Return = "";

                }

                //2) Parse the XML
                try
                {
                    // One malformed reply aborts the whole batch before any SQL is built.
                    Comms_XML.LoadXml(Comms_Return);
                    XmlNodeList Comms_id = Comms_XML.GetElementsByTagName("id");
                    // In this reply pi is the parent product_id. Tags such as pn, pc, pd, ca and
                    // qt are reused with their own meaning per request.
                    XmlNodeList Comms_product_id = Comms_XML.GetElementsByTagName("pi");
                    XmlNodeList Comms_sub_product_name = Comms_XML.GetElementsByTagName("pn");
                    XmlNodeList Comms_sub_product_code = Comms_XML.GetElementsByTagName("pc");
                    XmlNodeList Comms_sub_product_supplier_id = Comms_XML.GetElementsByTagName("si");
                    XmlNodeList Comms_sub_product_supplier = Comms_XML.GetElementsByTagName("su");
                    XmlNodeList Comms_sub_product_location = Comms_XML.GetElementsByTagName("lo");
                    XmlNodeList Comms_sub_product_min_qty = Comms_XML.GetElementsByTagName("mq");
                    XmlNodeList Comms_sub_product_qty = Comms_XML.GetElementsByTagName("qt");
                    XmlNodeList Comms_sub_product_required_qty = Comms_XML.GetElementsByTagName("rq");
                    XmlNodeList Comms_sub_product_ordered_qty = Comms_XML.GetElementsByTagName("oq");
                    XmlNodeList Comms_sub_product_barcode = Comms_XML.GetElementsByTagName("pb");
                    XmlNodeList Comms_sub_product_catagory = Comms_XML.GetElementsByTagName("ca");
                    XmlNodeList Comms_sub_product_sub_catagory = Comms_XML.GetElementsByTagName("cs");
                    XmlNodeList Comms_sub_product_lead_time = Comms_XML.GetElementsByTagName("lt");
                    XmlNodeList Comms_sub_product_description = Comms_XML.GetElementsByTagName("pd");
                    XmlNodeList Comms_sub_product_cost = Comms_XML.GetElementsByTagName("co");
                    XmlNodeList Comms_sub_product_cost_direct = Comms_XML.GetElementsByTagName("cd");
                    XmlNodeList Comms_sub_product_cost_direct_currency = Comms_XML.GetElementsByTagName("cu");
                    XmlNodeList Comms_sub_product_min_order_qty = Comms_XML.GetElementsByTagName("mo");
                    XmlNodeList Comms_sub_product_obsolete = Comms_XML.GetElementsByTagName("ob");
                    XmlNodeList Comms_sub_product_sundry = Comms_XML.GetElementsByTagName("sd");
                    XmlNodeList Comms_sub_product_alarm_type_id = Comms_XML.GetElementsByTagName("pf");


                    XmlNodeList Comms_created_date = Comms_XML.GetElementsByTagName("c1");
                    XmlNodeList Comms_created_by = Comms_XML.GetElementsByTagName("c2");
                    XmlNodeList Comms_revised_date = Comms_XML.GetElementsByTagName("r1");
                    XmlNodeList Comms_revised_by = Comms_XML.GetElementsByTagName("r2");

                    // Sized by the id count. Every slot is filled, because each branch writes the
                    // current index and increments it.
                    string[] ArrayList = new string[Comms_id.Count];

                    Description_Records_Downloaded = 0;
                    // One iteration per id element. Each other field list must be at least as
                    // long, or InnerText on a null node throws.
                    while (Description_Records_Downloaded < Comms_id.Count)
                    {

                        // A result of exactly 1 updates; anything else inserts. All existence
                        // checks run against the database before the batch executes, so a repeated
                        // new id in one reply yields two INSERTs.
                        if (check_database_record_exists("bb_product_sub_item",
                                                         "product_sub_id",
                                                         "",
                                                         Convert.ToInt32(Comms_id[Description_Records_Downloaded].InnerText)) == 1)
                        {
                            
                            
                            // The UPDATE rewrites every downloaded column, including the parent
                            // product_id and the created fields. The su element goes into
                            // sub_product_supplier_url. Text columns are quoted and numeric
                            // columns go through sql_numeric_value.
                            Database_Update_SQL = "UPDATE bb_product_sub_item SET " +
                             " product_id = " + sql_numeric_value(Comms_product_id[Description_Records_Downloaded].InnerText) + ", " +
                             " sub_product_name = '" + cydelor_module.check_sql_string(Comms_sub_product_name[Description_Records_Downloaded].InnerText) + "', " +
                             " sub_product_code = '" + cydelor_module.check_sql_string(Comms_sub_product_code[Description_Records_Downloaded].InnerText) + "', " +
                             " sub_product_supplier_id = " + sql_numeric_value(Comms_sub_product_supplier_id[Description_Records_Downloaded].InnerText) + ", " +
                             " sub_product_supplier_url = '" + cydelor_module.check_sql_string(Comms_sub_product_supplier[Description_Records_Downloaded].InnerText) + "', " +
                             " sub_product_location = '" + cydelor_module.check_sql_string(Comms_sub_product_location[Description_Records_Downloaded].InnerText) + "', " +
                             " sub_product_min_qty = " + sql_numeric_value(Comms_sub_product_min_qty[Description_Records_Downloaded].InnerText) + ", " +
                             " sub_product_qty = " + sql_numeric_value(Comms_sub_product_qty[Description_Records_Downloaded].InnerText) + ", " +
                             " sub_product_required_qty = " + sql_numeric_value(Comms_sub_product_required_qty[Description_Records_Downloaded].InnerText) + ", " +
                             " sub_product_ordered_qty = " + sql_numeric_value(Comms_sub_product_ordered_qty[Description_Records_Downloaded].InnerText) + ", " +
                             " sub_product_barcode = '" + cydelor_module.check_sql_string(Comms_sub_product_barcode[Description_Records_Downloaded].InnerText) + "', " +
                             " sub_product_lead_time = " + sql_numeric_value(Comms_sub_product_lead_time[Description_Records_Downloaded].InnerText) + ", " +
                             " sub_product_catagory = '" + cydelor_module.check_sql_string(Comms_sub_product_catagory[Description_Records_Downloaded].InnerText) + "', " +
                             " sub_product_sub_catagory = '" + cydelor_module.check_sql_string(Comms_sub_product_sub_catagory[Description_Records_Downloaded].InnerText) + "', " +
                             " sub_product_description = '" + cydelor_module.check_sql_string(Comms_sub_product_description[Description_Records_Downloaded].InnerText) + "', " +
                             " sub_product_cost = " + sql_numeric_value(Comms_sub_product_cost[Description_Records_Downloaded].InnerText) + ", " +
                             " sub_product_cost_direct = " + sql_numeric_value(Comms_sub_product_cost_direct[Description_Records_Downloaded].InnerText) + ", " +
                             " sub_product_cost_direct_currency = '" + cydelor_module.check_sql_string(Comms_sub_product_cost_direct_currency[Description_Records_Downloaded].InnerText) + "', " +
                             " sub_product_min_order_qty = " + sql_numeric_value(Comms_sub_product_min_order_qty[Description_Records_Downloaded].InnerText) + ", " +
                             " sub_product_obsolete = " + sql_numeric_value(Comms_sub_product_obsolete[Description_Records_Downloaded].InnerText) + ", " +
                             " sub_product_sundry = " + sql_numeric_value(Comms_sub_product_sundry[Description_Records_Downloaded].InnerText) + ", " +
                             " sub_product_alarm_type_id = " + sql_numeric_value(Comms_sub_product_alarm_type_id[Description_Records_Downloaded].InnerText) + ", " +
                             " sub_product_created_date = " + sql_numeric_value(Comms_created_date[Description_Records_Downloaded].InnerText) + ", " +
                             " sub_product_created_by = " + sql_numeric_value(Comms_created_by[Description_Records_Downloaded].InnerText) + ", " +
                             " sub_product_revised_date = " + sql_numeric_value(Comms_revised_date[Description_Records_Downloaded].InnerText) + ", " +
                             " sub_product_revised_by = " + sql_numeric_value(Comms_revised_by[Description_Records_Downloaded].InnerText) + ", " +
                             " record_syncronise = 0 " +
                             " WHERE product_sub_id = " + sql_numeric_value(Comms_id[Description_Records_Downloaded].InnerText) + " ";

                             // Queued in the array; nothing is executed until the loop has
                             // finished.
                             ArrayList[Description_Records_Downloaded] = Database_Update_SQL;
                            Description_Records_Downloaded++;
                        }
                        else
                        {
                            // The column list and VALUES list are matched by position, with
                            // product_sub_id first and record_syncronise last and fixed at 0. Any
                            // change to one list must be mirrored in the other.
                            Database_Update_SQL = "INSERT INTO bb_product_sub_item " +
                             " (product_sub_id, " +
                             " product_id, " +
                             " sub_product_name, " +
                             " sub_product_code, " +
                             " sub_product_supplier_id, " +
                             " sub_product_supplier_url, " +
                             " sub_product_location, " +
                             " sub_product_min_qty, " +
                             " sub_product_qty, " +
                             " sub_product_required_qty, " +
                             " sub_product_ordered_qty, " +
                             " sub_product_barcode, " +
                             " sub_product_lead_time, " +
                             " sub_product_catagory, " +
                             " sub_product_sub_catagory, " +
                             " sub_product_description, " +
                             " sub_product_cost, " +
                             " sub_product_cost_direct, " +
                             " sub_product_cost_direct_currency, " +
                             " sub_product_min_order_qty, " +
                             " sub_product_obsolete, " +
                             " sub_product_sundry, " +
                             " sub_product_alarm_type_id, " +
                             " sub_product_created_date, " +
                             " sub_product_created_by, " +
                             " sub_product_revised_date, " +
                             " sub_product_revised_by, " +
                             " record_syncronise) " +
                             " VALUES (" + sql_numeric_value(Comms_id[Description_Records_Downloaded].InnerText) + ", " +
                             sql_numeric_value(Comms_product_id[Description_Records_Downloaded].InnerText) + ", " +
                             "'" + cydelor_module.check_sql_string(Comms_sub_product_name[Description_Records_Downloaded].InnerText) + "', " +
                             "'" + cydelor_module.check_sql_string(Comms_sub_product_code[Description_Records_Downloaded].InnerText) + "', " +
                             sql_numeric_value(Comms_sub_product_supplier_id[Description_Records_Downloaded].InnerText) + ", " +
                             "'" + cydelor_module.check_sql_string(Comms_sub_product_supplier[Description_Records_Downloaded].InnerText) + "', " +
                             "'" + cydelor_module.check_sql_string(Comms_sub_product_location[Description_Records_Downloaded].InnerText) + "', " +
                             sql_numeric_value(Comms_sub_product_min_qty[Description_Records_Downloaded].InnerText) + ", " +
                             sql_numeric_value(Comms_sub_product_qty[Description_Records_Downloaded].InnerText) + ", " +
                             sql_numeric_value(Comms_sub_product_required_qty[Description_Records_Downloaded].InnerText) + ", " +
                             sql_numeric_value(Comms_sub_product_ordered_qty[Description_Records_Downloaded].InnerText) + ", " +
                             "'" + cydelor_module.check_sql_string(Comms_sub_product_barcode[Description_Records_Downloaded].InnerText) + "', " +
                             sql_numeric_value(Comms_sub_product_lead_time[Description_Records_Downloaded].InnerText) + ", " +
                             "'" + cydelor_module.check_sql_string(Comms_sub_product_catagory[Description_Records_Downloaded].InnerText) + "', " +
                             "'" + cydelor_module.check_sql_string(Comms_sub_product_sub_catagory[Description_Records_Downloaded].InnerText) + "', " +
                             "'" + cydelor_module.check_sql_string(Comms_sub_product_description[Description_Records_Downloaded].InnerText) + "', " +
                             sql_numeric_value(Comms_sub_product_cost[Description_Records_Downloaded].InnerText) + ", " +
                             sql_numeric_value(Comms_sub_product_cost_direct[Description_Records_Downloaded].InnerText) + ", " +
                             "'" + cydelor_module.check_sql_string(Comms_sub_product_cost_direct_currency[Description_Records_Downloaded].InnerText) + "', " +
                             sql_numeric_value(Comms_sub_product_min_order_qty[Description_Records_Downloaded].InnerText) + ", " +
                             sql_numeric_value(Comms_sub_product_obsolete[Description_Records_Downloaded].InnerText) + ", " +
                             sql_numeric_value(Comms_sub_product_sundry[Description_Records_Downloaded].InnerText) + ", " +
                             sql_numeric_value(Comms_sub_product_alarm_type_id[Description_Records_Downloaded].InnerText) + ", " +
                             sql_numeric_value(Comms_created_date[Description_Records_Downloaded].InnerText) + ", " +
                             sql_numeric_value(Comms_created_by[Description_Records_Downloaded].InnerText) + ", " +
                             sql_numeric_value(Comms_revised_date[Description_Records_Downloaded].InnerText) + ", " +
                             sql_numeric_value(Comms_revised_by[Description_Records_Downloaded].InnerText) + ", " +
                             " 0)";

                            // The INSERT branch stores and advances the index exactly like the
                            // UPDATE branch.
                            ArrayList[Description_Records_Downloaded] = Database_Update_SQL;
                            Description_Records_Downloaded++;
                        }
                    }
                    // The whole reply is applied as one batch only after every statement was built
                    // without error.
                    execute_database_commands(ArrayList);

                    
                }
                catch (Exception er)
                {
                    // Any exception reports 0, whether it came from parsing, an existence check or
                    // the batch execution.
                    System.Console.WriteLine("Insert sub product description died " + er);
                    Description_Records_Downloaded = 0;
                }


            }
            // Returns the processed count on success, otherwise 0.
            return Description_Records_Downloaded;

        }


        /// <summary>
        /// Fetches barcode records for a job and person and upserts them into
        /// bb_product_sub_barcode with record_syncronise set to 0. It returns the number processed,
        /// or 0 on failure.
        /// </summary>
        public static int GET_product_sub_barcode_records(int job_id, int person_id)
        {
            //1) Download data from the server in XML format
            
            string Comms_Return = "";
            string Database_Update_SQL = "";
            // Loop index and return value, reset to 0 by the catch on failure.
            int Description_Records_Downloaded = 0;

            XmlDocument Comms_XML = new XmlDocument();

            // The request is skipped only when both ids are negative; job_id -1 with person_id 12
            // still makes a request.
            if (job_id >= 0 || person_id >= 0)
            {
                try
                {
                    string Comms_Extras = "";
                    // Both ids are always sent, including a negative one when only the other
                    // passed the check above.
                    Comms_Extras = Comms_Extras + "&job_id=" + Convert.ToString(job_id);
                    Comms_Extras = Comms_Extras + "&person_id=" + Convert.ToString(person_id);

                    // The false argument is passed through unchanged to SEND_cydelor_web_request.
                    Comms_Return = cydelor_database_module.SEND_cydelor_web_request("sub_product_barcode_details_xml.php", Comms_Extras, false);

                }
                catch (Exception e)
                {
                    System.Console.WriteLine(e);
                    // An empty reply makes the parse below throw, so a failed request returns 0.
                    Comms_Return = "";

                }

                //2) Parse the XML
                try
                {
                    // The reply is parsed in full before any statement is built; a parse failure
                    // leaves the table untouched.
                    Comms_XML.LoadXml(Comms_Return);
                    
                    XmlNodeList Comms_id = Comms_XML.GetElementsByTagName("id");
                    // In this reply pi is product_sub_id and pc is the barcode price, unlike the
                    // same tags in the other downloads.
                    XmlNodeList Comms_product_sub_id = Comms_XML.GetElementsByTagName("pi");
                    XmlNodeList Comms_product_sub_barcode = Comms_XML.GetElementsByTagName("bc");
                    XmlNodeList Comms_job_id = Comms_XML.GetElementsByTagName("ji");
                    XmlNodeList Comms_person_id = Comms_XML.GetElementsByTagName("ip");

                    XmlNodeList Comms_alarm_id = Comms_XML.GetElementsByTagName("ai");
                    XmlNodeList Comms_order_id = Comms_XML.GetElementsByTagName("oi");
                    XmlNodeList Comms_barcode_price = Comms_XML.GetElementsByTagName("pc");
                    XmlNodeList Comms_barcode_sell_price = Comms_XML.GetElementsByTagName("sp");
                    XmlNodeList Comms_barcode_description = Comms_XML.GetElementsByTagName("de");
                    XmlNodeList Comms_barcode_writeoff_date = Comms_XML.GetElementsByTagName("wd");

                    XmlNodeList Comms_created_date = Comms_XML.GetElementsByTagName("c1");
                    XmlNodeList Comms_created_by = Comms_XML.GetElementsByTagName("c2");
                    XmlNodeList Comms_revised_date = Comms_XML.GetElementsByTagName("r1");
                    XmlNodeList Comms_revised_by = Comms_XML.GetElementsByTagName("r2");

                    // One statement per id. Every slot is filled, because both branches write the
                    // current index before incrementing.
                    string[] ArrayList = new string[Comms_id.Count];

                    Description_Records_Downloaded = 0;
                    // Iterates over the id elements; every other list is read at the same index.
                    while (Description_Records_Downloaded < Comms_id.Count)
                    {

                        // A result of exactly 1 selects UPDATE; any other value inserts. The
                        // checks precede execution, so a duplicated new id in one reply produces
                        // two INSERTs.
                        if (check_database_record_exists("bb_product_sub_barcode",
                                                         "product_sub_barcode_id",
                                                         "",
                                                         Convert.ToInt32(Comms_id[Description_Records_Downloaded].InnerText)) == 1)
                        {
                            // The UPDATE leaves product_sub_id and the created fields as they are.
                            // The price and sell price go through check_sql_string and are written
                            // as quoted text, so 12.50 is stored as '12.50'.
                            Database_Update_SQL = "UPDATE bb_product_sub_barcode SET " +
                             " product_sub_barcode = '" + cydelor_module.check_sql_string(Comms_product_sub_barcode[Description_Records_Downloaded].InnerText) + "', " +
                             " job_id = " + sql_numeric_value(Comms_job_id[Description_Records_Downloaded].InnerText) + ", " +
                             " person_id = " + sql_numeric_value(Comms_person_id[Description_Records_Downloaded].InnerText) + ", " +
                             " alarm_id = " + sql_numeric_value(Comms_alarm_id[Description_Records_Downloaded].InnerText) + ", " +
                             " order_id = " + sql_numeric_value(Comms_order_id[Description_Records_Downloaded].InnerText) + ", " +
                             " product_sub_barcode_price = '" + cydelor_module.check_sql_string(Comms_barcode_price[Description_Records_Downloaded].InnerText) + "', " +
                             " product_sub_barcode_sell_price = '" + cydelor_module.check_sql_string(Comms_barcode_sell_price[Description_Records_Downloaded].InnerText) + "', " +
                             " product_sub_barcode_description = '" + cydelor_module.check_sql_string(Comms_barcode_description[Description_Records_Downloaded].InnerText) + "', " +
                             " product_sub_barcode_writeoff_date = " + sql_numeric_value(Comms_barcode_writeoff_date[Description_Records_Downloaded].InnerText) + ", " +
                             " product_sub_barcode_revised_date = " + sql_numeric_value(Comms_revised_date[Description_Records_Downloaded].InnerText) + ", " +
                             " product_sub_barcode_revised_by = " + sql_numeric_value(Comms_revised_by[Description_Records_Downloaded].InnerText) + ", " +
                             " record_syncronise = 0 " +
                             " WHERE product_sub_barcode_id = " + sql_numeric_value(Comms_id[Description_Records_Downloaded].InnerText) + " ";

                            // Queued; execution waits until every record has been converted.
                            ArrayList[Description_Records_Downloaded] = Database_Update_SQL;
                            Description_Records_Downloaded++;
                        }
                        else
                        {
                            // The INSERT is the only path that sets product_sub_id and the created
                            // fields. The column list and VALUES list are matched by position, and
                            // record_syncronise is fixed at 0.
                            Database_Update_SQL = "INSERT INTO bb_product_sub_barcode " +
                             " (product_sub_barcode_id, " +
                             " product_sub_id, " +
                             " product_sub_barcode, " +
                             " job_id, " +
                             " person_id, " +
                             " alarm_id, " +
                             " order_id, " +
                             " product_sub_barcode_price, " +
                             " product_sub_barcode_sell_price, " +
                             " product_sub_barcode_description, " +
                             " product_sub_barcode_writeoff_date, " +
                             " product_sub_barcode_created_date, " +
                             " product_sub_barcode_created_by, " +
                             " product_sub_barcode_revised_date, " +
                             " product_sub_barcode_revised_by, " +
                              " record_syncronise) " +
                             " VALUES (" + sql_numeric_value(Comms_id[Description_Records_Downloaded].InnerText) + ", " +
                             sql_numeric_value(Comms_product_sub_id[Description_Records_Downloaded].InnerText) + ", " +
                             "'" + cydelor_module.check_sql_string(Comms_product_sub_barcode[Description_Records_Downloaded].InnerText) + "', " +
                             sql_numeric_value(Comms_job_id[Description_Records_Downloaded].InnerText) + ", " +
                             sql_numeric_value(Comms_person_id[Description_Records_Downloaded].InnerText) + ", " +
                             sql_numeric_value(Comms_alarm_id[Description_Records_Downloaded].InnerText) + ", " +
                             sql_numeric_value(Comms_order_id[Description_Records_Downloaded].InnerText) + ", " +
                             "'" + cydelor_module.check_sql_string(Comms_barcode_price[Description_Records_Downloaded].InnerText) + "', " +
                             "'" + cydelor_module.check_sql_string(Comms_barcode_sell_price[Description_Records_Downloaded].InnerText) + "', " +
                             "'" + cydelor_module.check_sql_string(Comms_barcode_description[Description_Records_Downloaded].InnerText) + "', " +
                             sql_numeric_value(Comms_barcode_writeoff_date[Description_Records_Downloaded].InnerText) + ", " +
                             sql_numeric_value(Comms_created_date[Description_Records_Downloaded].InnerText) + ", " +
                             sql_numeric_value(Comms_created_by[Description_Records_Downloaded].InnerText) + ", " +
                             sql_numeric_value(Comms_revised_date[Description_Records_Downloaded].InnerText) + ", " +
                             sql_numeric_value(Comms_revised_by[Description_Records_Downloaded].InnerText) + ", " +
                             " 0)";

                            // Keeps the array and index in step, like the UPDATE branch.
                            ArrayList[Description_Records_Downloaded] = Database_Update_SQL;
                            Description_Records_Downloaded++;
                        }
                    }
                    // Applies all queued statements at once after the loop has completed without
                    // throwing.
                    execute_database_commands(ArrayList);

                    
                }
                catch (Exception er)
                {
                    // Any failure in parsing, existence checks or execution prints the error and
                    // reports 0.
                    System.Console.WriteLine("Insert product sub barcode record died " + er);
                    Description_Records_Downloaded = 0;
                }


            }
            // Returns the processed barcode count on success, otherwise 0.
            return Description_Records_Downloaded;

        }
    }
}
