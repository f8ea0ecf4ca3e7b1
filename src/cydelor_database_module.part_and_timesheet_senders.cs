/*
 * Pushes single rows from the local SQLite tables for product sub jobs, product sub barcodes,
 * product sub allocations and employee timesheets to server scripts, and also writes today's
 * timesheet row locally. Each SEND_ method follows the same path: it reads one row by id, copies
 * every column into strings, closes the database, joins the values into an ampersand-separated
 * field string, posts it through SEND_cydelor_web_request, and turns the reply into an int. The
 * sign of the id picks query_mode, and together with record_syncronise it decides whether the
 * reply is parsed as XML for a number or only searched for OK. ADD_timesheet_entry writes rows
 * with a negative id and record_syncronise 1, which is the combination
 * SEND_employee_timesheet_record later handles through its XML branch.
 */
namespace WelroTo
{
    using System;
    using System.Xml;
    using Android.App;
    using Android.Views;
    using Android.Widget;
    using Android.OS;
    using Android.Content;
    using Android.Graphics;
    using SQLite = Mono.Data.Sqlite;

    public partial class cydelor_database_module
    {
        /// <summary>
        /// Sends one bb_product_sub_jobs row and returns an int. The result is 0 when the send
        /// fails or is rejected, the number in the last OK element for a negative id flagged
        /// record_syncronise 1, or the passed-in id when any other reply contains OK. For example,
        /// id -4 with record_syncronise 1 and a reply whose OK element holds 57 returns 57, while
        /// id 12 with any reply containing OK returns 12.
        /// </summary>
        public static int SEND_product_sub_job_record(int product_sub_job_id)
        {
            // Stays 0 unless one of the reply branches below sets it, so 0 is the failure value
            // callers receive.
            int mobileRetVal = 0;

            // An empty string here means there is no usable reply. The catch below also resets it
            // to empty, so a single test covers both a failed call and an empty answer.
            string webRetVal = "";

            SQLite.SqliteConnection db_con = new SQLite.SqliteConnection("Data Source=" + local_database_path());

            string sqlCMD;
            sqlCMD = "SELECT bb_product_sub_jobs.product_sub_job_id, ";
            sqlCMD = sqlCMD + "bb_product_sub_jobs.product_sub_id, ";
            sqlCMD = sqlCMD + "bb_product_sub_jobs.job_id, ";
            sqlCMD = sqlCMD + "bb_product_sub_jobs.required_qty, ";
            sqlCMD = sqlCMD + "bb_product_sub_jobs.product_sub_job_created_by, ";
            sqlCMD = sqlCMD + "bb_product_sub_jobs.product_sub_job_created_date, ";
            sqlCMD = sqlCMD + "bb_product_sub_jobs.product_sub_job_revised_date, ";
            sqlCMD = sqlCMD + "bb_product_sub_jobs.product_sub_job_revised_by, ";
            sqlCMD = sqlCMD + "bb_product_sub_jobs.record_syncronise ";
            sqlCMD = sqlCMD + "FROM bb_product_sub_jobs ";
            // The id is an int passed through Convert.ToString, so the WHERE clause always gets a
            // plain integer literal, negative ones included, e.g. product_sub_job_id = -4.
            sqlCMD = sqlCMD + "WHERE bb_product_sub_jobs.product_sub_job_id = " + Convert.ToString(product_sub_job_id);

            db_con.Open();
            SQLite.SqliteCommand db_command = new SQLite.SqliteCommand(sqlCMD, db_con);
            SQLite.SqliteDataReader db_reader = db_command.ExecuteReader();

            // Negative ids give query_mode 1, and zero or positive ids give 2, so the initial
            // value is overwritten on both paths. Mode 1 is the only mode in which the XML reply
            // branch below can run.
            string queryMode = "1";
            if (product_sub_job_id < 0)
                queryMode = "1";
            else
                queryMode = "2";

            string productSubJobId = "";
            string productSubId = "";
            string jobId = "";
            string requiredQty = "";
            string createdDate = "";
            string createdBy = "";
            string revisedDate = "";
            string revisedBy = "";
            // Defaults to "0" so that a missing row can never reach the XML branch, which needs
            // "1".
            string recordSyncronise = "0";

            // When no row matches, every field stays empty and the post is still sent with blank
            // values, including an empty product_sub_job_id.
            if (db_reader.HasRows)
            {
                // If more than one row matched, each pass overwrites the strings, so the last row
                // read is the one that gets sent.
                while (db_reader.Read())
                {
                    // Convert.ToString turns a NULL column (DBNull) into an empty string, so nulls
                    // are posted as empty values instead of throwing.
                    productSubJobId = Convert.ToString(db_reader["product_sub_job_id"]);
                    productSubId = Convert.ToString(db_reader["product_sub_id"]);
                    jobId = Convert.ToString(db_reader["job_id"]);
                    requiredQty = Convert.ToString(db_reader["required_qty"]);
                    createdDate = Convert.ToString(db_reader["product_sub_job_created_date"]);
                    createdBy = Convert.ToString(db_reader["product_sub_job_created_by"]);
                    revisedDate = Convert.ToString(db_reader["product_sub_job_revised_date"]);
                    revisedBy = Convert.ToString(db_reader["product_sub_job_revised_by"]);
                    recordSyncronise = Convert.ToString(db_reader["record_syncronise"]);
                }
            }

            // The reader and connection are released before the network call, so the database file
            // is not held open while the request runs.
            db_reader.Close();
            db_reader.Dispose();
            db_con.Close();
            db_con.Dispose();

            try
            {
                string postFields = "";

                // The string starts with "&" and carries only the query part.
                // SEND_cydelor_web_request is given the script name separately.
                postFields = postFields + "&query_mode=" + queryMode;
                postFields = postFields + "&product_sub_job_id=" + productSubJobId;
                // Foreign keys and the quantity pass through cydelor_module.check_post_string with
                // 0 as the second argument. The id, the four audit fields and the sync flag are
                // appended exactly as read.
                postFields = postFields + "&product_sub_id=" + cydelor_module.check_post_string(productSubId, 0);
                postFields = postFields + "&job_id=" + cydelor_module.check_post_string(jobId, 0);
                postFields = postFields + "&required_qty=" + cydelor_module.check_post_string(requiredQty, 0);
                postFields = postFields + "&product_sub_job_created_by=" + createdBy;
                postFields = postFields + "&product_sub_job_created_date=" + createdDate;
                postFields = postFields + "&product_sub_job_revised_by=" + revisedBy;
                postFields = postFields + "&product_sub_job_revised_date=" + revisedDate;
                postFields = postFields + "&record_syncronise=" + recordSyncronise;

                // The third argument is false for all four senders in this file. The reply text
                // alone decides the return value below.
                webRetVal = SEND_cydelor_web_request("insert_sub_product_job_record_xml.php", postFields, false);
            }
            catch (System.Exception eb)
            {
                // Any exception from building or sending the request is logged to the console and
                // collapsed to an empty reply, which maps to a 0 result.
                Console.WriteLine(eb);
                webRetVal = "";
            }

            // Branch order matters here. The empty test comes first, and the XML branch is tried
            // before the substring test, so a mode 1 row flagged for sync never falls through to
            // echoing its own negative id.
            if (webRetVal == "")
            {
                mobileRetVal = 0;
            }
            else if (recordSyncronise == "1" && queryMode == "1")
            {
                // Only a locally created row (negative id) flagged record_syncronise 1 reads the
                // reply as XML. The number inside the OK element is returned in place of the local
                // id.
                try
                {
                    int i = 0;
                    XmlDocument replyDoc = new XmlDocument();

                    replyDoc.LoadXml(webRetVal);
                    // GetElementsByTagName finds OK elements at any depth. If there are none, the
                    // loop never runs and the result stays 0.
                    XmlNodeList okNodes = replyDoc.GetElementsByTagName("OK");

                    // Each pass overwrites mobileRetVal, so when there are several OK elements the
                    // last one wins.
                    for (i = 0; i < okNodes.Count; i++)
                    {
                        // Line breaks are stripped before parsing, so text made of a newline, 57,
                        // and a CRLF becomes "57" and returns 57. Non-numeric text throws and is
                        // caught below.
                        mobileRetVal = Convert.ToInt32(okNodes[i].InnerText.Replace("\n", "").Replace("\r", ""));
                    }
                }
                catch (System.Exception xe)
                {
                    // A malformed reply or non-numeric OK text is only logged. The result keeps
                    // whatever value it already had: 0, unless an earlier OK element had parsed.
                    Console.WriteLine(xe);
                }
            }
            else if (webRetVal.Contains("OK"))
            {
                // A plain substring test is enough here. Any reply containing OK echoes back the
                // id that was passed in, and that id is negative for a local row not flagged for
                // sync.
                mobileRetVal = product_sub_job_id;
            }
            else
            {
                // A non-empty reply without OK counts as a rejection.
                mobileRetVal = 0;
            }

            return mobileRetVal;
        }

        /// <summary>
        /// Reads, posts and interprets the reply exactly as SEND_product_sub_job_record does, but
        /// for bb_product_sub_barcode rows and the insert_sub_product_barcode_record_xml.php
        /// script. The return value follows the same three rules: 0, the OK number, or the echoed
        /// id.
        /// </summary>
        public static int SEND_product_sub_barcode_record(int product_sub_barcode_id)
        {
            int mobileRetVal = 0;

            string webRetVal = "";

            SQLite.SqliteConnection db_con = new SQLite.SqliteConnection("Data Source=" + local_database_path());

            string sqlCMD;
            sqlCMD = "SELECT bb_product_sub_barcode.product_sub_barcode_id, ";
            sqlCMD = sqlCMD + "bb_product_sub_barcode.product_sub_id, ";
            sqlCMD = sqlCMD + "bb_product_sub_barcode.product_sub_barcode, ";
            sqlCMD = sqlCMD + "bb_product_sub_barcode.job_id, ";
            sqlCMD = sqlCMD + "bb_product_sub_barcode.person_id, ";
            sqlCMD = sqlCMD + "bb_product_sub_barcode.alarm_id, ";
            sqlCMD = sqlCMD + "bb_product_sub_barcode.order_id, ";
            sqlCMD = sqlCMD + "bb_product_sub_barcode.product_sub_barcode_price, ";
            sqlCMD = sqlCMD + "bb_product_sub_barcode.product_sub_barcode_sell_price, ";
            sqlCMD = sqlCMD + "bb_product_sub_barcode.product_sub_barcode_description, ";
            sqlCMD = sqlCMD + "bb_product_sub_barcode.product_sub_barcode_writeoff_date, ";
            sqlCMD = sqlCMD + "bb_product_sub_barcode.product_sub_barcode_created_by, ";
            sqlCMD = sqlCMD + "bb_product_sub_barcode.product_sub_barcode_created_date, ";
            sqlCMD = sqlCMD + "bb_product_sub_barcode.product_sub_barcode_revised_date, ";
            sqlCMD = sqlCMD + "bb_product_sub_barcode.product_sub_barcode_revised_by, ";
            sqlCMD = sqlCMD + "bb_product_sub_barcode.record_syncronise ";
            sqlCMD = sqlCMD + "FROM bb_product_sub_barcode ";
            // As in the other senders, the int id becomes a bare numeric literal in the WHERE
            // clause.
            sqlCMD = sqlCMD + "WHERE bb_product_sub_barcode.product_sub_barcode_id = " + Convert.ToString(product_sub_barcode_id);

            db_con.Open();
            SQLite.SqliteCommand db_command = new SQLite.SqliteCommand(sqlCMD, db_con);
            SQLite.SqliteDataReader db_reader = db_command.ExecuteReader();

            // Same sign rule: a negative barcode id selects query_mode 1, and anything else
            // selects 2.
            string queryMode = "1";
            if (product_sub_barcode_id < 0)
                queryMode = "1";
            else
                queryMode = "2";

            string productSubBarcodeId = "";
            string productSubId = "";
            string productSubBarcode = "";
            string jobId = "";
            string personId = "";
            string alarmId = "";
            string orderId = "";
            string productSubBarcodePrice = "";
            string productSubBarcodeSellPrice = "";
            string productSubBarcodeDescription = "";
            string productSubBarcodeWriteoffDate = "";
            string createdDate = "";
            string createdBy = "";
            string revisedDate = "";
            string revisedBy = "";
            // Starts at "0", so a barcode id with no local row cannot take the XML branch.
            string recordSyncronise = "0";

            if (db_reader.HasRows)
            {
                // With duplicate matches, the last row read overwrites the earlier ones.
                while (db_reader.Read())
                {
                    productSubBarcodeId = Convert.ToString(db_reader["product_sub_barcode_id"]);
                    productSubId = Convert.ToString(db_reader["product_sub_id"]);
                    productSubBarcode = Convert.ToString(db_reader["product_sub_barcode"]);
                    jobId = Convert.ToString(db_reader["job_id"]);
                    personId = Convert.ToString(db_reader["person_id"]);
                    alarmId = Convert.ToString(db_reader["alarm_id"]);
                    orderId = Convert.ToString(db_reader["order_id"]);
                    productSubBarcodePrice = Convert.ToString(db_reader["product_sub_barcode_price"]);
                    productSubBarcodeSellPrice = Convert.ToString(db_reader["product_sub_barcode_sell_price"]);
                    productSubBarcodeDescription = Convert.ToString(db_reader["product_sub_barcode_description"]);
                    productSubBarcodeWriteoffDate = Convert.ToString(db_reader["product_sub_barcode_writeoff_date"]);
                    createdDate = Convert.ToString(db_reader["product_sub_barcode_created_date"]);
                    createdBy = Convert.ToString(db_reader["product_sub_barcode_created_by"]);
                    revisedDate = Convert.ToString(db_reader["product_sub_barcode_revised_date"]);
                    revisedBy = Convert.ToString(db_reader["product_sub_barcode_revised_by"]);
                    recordSyncronise = Convert.ToString(db_reader["record_syncronise"]);
                }
            }

            // Released before the web request, so the local database is not tied up while waiting
            // for the reply.
            db_reader.Close();
            db_reader.Dispose();
            db_con.Close();
            db_con.Dispose();

            try
            {
                string postFields = "";

                postFields = postFields + "&query_mode=" + queryMode;
                postFields = postFields + "&product_sub_barcode_id=" + productSubBarcodeId;
                // Here the barcode text, both prices, the description and the write-off date go
                // through check_post_string along with the foreign keys. Only the id, the four
                // audit fields and the sync flag bypass it.
                postFields = postFields + "&product_sub_barcode=" + cydelor_module.check_post_string(productSubBarcode, 0);
                postFields = postFields + "&product_sub_id=" + cydelor_module.check_post_string(productSubId, 0);
                postFields = postFields + "&job_id=" + cydelor_module.check_post_string(jobId, 0);
                postFields = postFields + "&person_id=" + cydelor_module.check_post_string(personId, 0);
                postFields = postFields + "&alarm_id=" + cydelor_module.check_post_string(alarmId, 0);
                postFields = postFields + "&order_id=" + cydelor_module.check_post_string(orderId, 0);
                postFields = postFields + "&product_sub_barcode_price=" + cydelor_module.check_post_string(productSubBarcodePrice, 0);
                postFields = postFields + "&product_sub_barcode_sell_price=" + cydelor_module.check_post_string(productSubBarcodeSellPrice, 0);
                postFields = postFields + "&product_sub_barcode_description=" + cydelor_module.check_post_string(productSubBarcodeDescription, 0);
                postFields = postFields + "&product_sub_barcode_writeoff_date=" + cydelor_module.check_post_string(productSubBarcodeWriteoffDate, 0);
                postFields = postFields + "&product_sub_barcode_created_by=" + createdBy;
                postFields = postFields + "&product_sub_barcode_created_date=" + createdDate;
                postFields = postFields + "&product_sub_barcode_revised_by=" + revisedBy;
                postFields = postFields + "&product_sub_barcode_revised_date=" + revisedDate;
                postFields = postFields + "&record_syncronise=" + recordSyncronise;

                // The reply from insert_sub_product_barcode_record_xml.php drives the same branch
                // chain as the other senders.
                webRetVal = SEND_cydelor_web_request("insert_sub_product_barcode_record_xml.php", postFields, false);
            }
            catch (System.Exception eb)
            {
                // A failed request is logged and treated like an empty reply, which returns 0.
                Console.WriteLine(eb);
                webRetVal = "";
            }

            // Empty means failure and is checked before any reply parsing.
            if (webRetVal == "")
            {
                mobileRetVal = 0;
            }
            else if (recordSyncronise == "1" && queryMode == "1")
            {
                // The XML parse runs only for a negative id whose row has record_syncronise "1".
                try
                {
                    int i = 0;
                    XmlDocument replyDoc = new XmlDocument();

                    replyDoc.LoadXml(webRetVal);
                    XmlNodeList okNodes = replyDoc.GetElementsByTagName("OK");

                    for (i = 0; i < okNodes.Count; i++)
                    {
                        // The text of the last OK element, with line breaks removed, becomes the
                        // returned id.
                        mobileRetVal = Convert.ToInt32(okNodes[i].InnerText.Replace("\n", "").Replace("\r", ""));
                    }
                }
                catch (System.Exception xe)
                {
                    Console.WriteLine(xe);
                }
            }
            else if (webRetVal.Contains("OK"))
            {
                // Any other reply containing OK returns the barcode id that was passed in
                // unchanged.
                mobileRetVal = product_sub_barcode_id;
            }
            else
            {
                mobileRetVal = 0;
            }

            return mobileRetVal;
        }
		
		/// <summary>
		/// Follows the same pattern for bb_product_sub_allocation rows. It also carries the created
		/// and revised times as separate columns, and it logs the raw reply before returning.
		/// </summary>
		public static int SEND_product_sub_allocation_record(int product_sub_allocation_id)
        {
            int mobileRetVal = 0;

            string webRetVal = "";

            SQLite.SqliteConnection db_con = new SQLite.SqliteConnection("Data Source=" + local_database_path());

            string sqlCMD;
            sqlCMD = "SELECT bb_product_sub_allocation.product_sub_allocation_id, ";
            sqlCMD = sqlCMD + "bb_product_sub_allocation.product_sub_id, ";
            sqlCMD = sqlCMD + "bb_product_sub_allocation.stock_adjustment_reason, ";
            sqlCMD = sqlCMD + "bb_product_sub_allocation.stock_adjustment, ";
            sqlCMD = sqlCMD + "bb_product_sub_allocation.required_adjustment, ";
            sqlCMD = sqlCMD + "bb_product_sub_allocation.job_id, ";
            sqlCMD = sqlCMD + "bb_product_sub_allocation.purchase_id, ";
            sqlCMD = sqlCMD + "bb_product_sub_allocation.technician_id, ";
            sqlCMD = sqlCMD + "bb_product_sub_allocation.stock_level_previous, ";
            sqlCMD = sqlCMD + "bb_product_sub_allocation.stock_level_new, ";
            sqlCMD = sqlCMD + "bb_product_sub_allocation.required_level_previous, ";
            sqlCMD = sqlCMD + "bb_product_sub_allocation.required_level_new, ";
            sqlCMD = sqlCMD + "bb_product_sub_allocation.product_sub_allocation_created_by, ";
            sqlCMD = sqlCMD + "bb_product_sub_allocation.product_sub_allocation_created_date, ";
            sqlCMD = sqlCMD + "bb_product_sub_allocation.product_sub_allocation_created_time, ";
            sqlCMD = sqlCMD + "bb_product_sub_allocation.product_sub_allocation_revised_date, ";
            sqlCMD = sqlCMD + "bb_product_sub_allocation.product_sub_allocation_revised_time, ";
            sqlCMD = sqlCMD + "bb_product_sub_allocation.product_sub_allocation_revised_by, ";
            sqlCMD = sqlCMD + "bb_product_sub_allocation.record_syncronise ";
            sqlCMD = sqlCMD + "FROM bb_product_sub_allocation ";
            // The WHERE literal comes from the int parameter, so it is always numeric.
            sqlCMD = sqlCMD + "WHERE bb_product_sub_allocation.product_sub_allocation_id = " + Convert.ToString(product_sub_allocation_id);

            db_con.Open();
            SQLite.SqliteCommand db_command = new SQLite.SqliteCommand(sqlCMD, db_con);
            SQLite.SqliteDataReader db_reader = db_command.ExecuteReader();

            // A negative allocation id gives query_mode 1, and zero or positive gives 2.
            string queryMode = "1";
            if (product_sub_allocation_id < 0)
                queryMode = "1";
            else
                queryMode = "2";

            string productSubAllocationId = "";
            string productSubId = "";
            string stockAdjustmentReason = "";
            string stockAdjustment = "";
            string requiredAdjustment = "";
            string jobId = "";
            string purchaseId = "";
            string technicianId = "";
            string stockLevelPrevious = "";
            string stockLevelNew = "";
            string requiredLevelPrevious = "";
            string requiredLevelNew = "";
            string createdDate = "";
            string createdTime = "";
            string createdBy = "";
            string revisedDate = "";
            string revisedTime = "";
            string revisedBy = "";
            // Defaults to "0", which keeps a missing row out of the XML branch.
            string recordSyncronise = "0";

            // With no row, all nineteen strings stay at their defaults and the post still goes
            // out.
            if (db_reader.HasRows)
            {
                while (db_reader.Read())
                {
                    productSubAllocationId = Convert.ToString(db_reader["product_sub_allocation_id"]);
                    productSubId = Convert.ToString(db_reader["product_sub_id"]);
                    stockAdjustmentReason = Convert.ToString(db_reader["stock_adjustment_reason"]);
                    stockAdjustment = Convert.ToString(db_reader["stock_adjustment"]);
                    requiredAdjustment = Convert.ToString(db_reader["required_adjustment"]);
                    jobId = Convert.ToString(db_reader["job_id"]);
                    purchaseId = Convert.ToString(db_reader["purchase_id"]);
                    technicianId = Convert.ToString(db_reader["technician_id"]);
                    stockLevelPrevious = Convert.ToString(db_reader["stock_level_previous"]);
                    stockLevelNew = Convert.ToString(db_reader["stock_level_new"]);
                    requiredLevelPrevious = Convert.ToString(db_reader["required_level_previous"]);
                    requiredLevelNew = Convert.ToString(db_reader["required_level_new"]);
                    createdDate = Convert.ToString(db_reader["product_sub_allocation_created_date"]);
                    createdTime = Convert.ToString(db_reader["product_sub_allocation_created_time"]);
                    createdBy = Convert.ToString(db_reader["product_sub_allocation_created_by"]);
                    revisedDate = Convert.ToString(db_reader["product_sub_allocation_revised_date"]);
                    revisedTime = Convert.ToString(db_reader["product_sub_allocation_revised_time"]);
                    revisedBy = Convert.ToString(db_reader["product_sub_allocation_revised_by"]);
                    recordSyncronise = Convert.ToString(db_reader["record_syncronise"]);
                }
            }

            // Database handles are closed before the network call, as in the other senders.
            db_reader.Close();
            db_reader.Dispose();
            db_con.Close();
            db_con.Dispose();

            try
            {
                string postFields = "";

                postFields = postFields + "&query_mode=" + queryMode;
                postFields = postFields + "&product_sub_allocation_id=" + productSubAllocationId;
                postFields = postFields + "&product_sub_id=" + cydelor_module.check_post_string(productSubId, 0);
                // The adjustment reason, both adjustments, the job, purchase and technician ids,
                // and the previous and new stock and required levels all pass through
                // check_post_string. The created and revised dates, times and users are appended
                // raw.
                postFields = postFields + "&stock_adjustment_reason=" + cydelor_module.check_post_string(stockAdjustmentReason, 0);
                postFields = postFields + "&stock_adjustment=" + cydelor_module.check_post_string(stockAdjustment, 0);
                postFields = postFields + "&required_adjustment=" + cydelor_module.check_post_string(requiredAdjustment, 0);
                postFields = postFields + "&job_id=" + cydelor_module.check_post_string(jobId, 0);
                postFields = postFields + "&purchase_id=" + cydelor_module.check_post_string(purchaseId, 0);
                postFields = postFields + "&technician_id=" + cydelor_module.check_post_string(technicianId, 0);
                postFields = postFields + "&stock_level_previous=" + cydelor_module.check_post_string(stockLevelPrevious, 0);
                postFields = postFields + "&stock_level_new=" + cydelor_module.check_post_string(stockLevelNew, 0);
                postFields = postFields + "&required_level_previous=" + cydelor_module.check_post_string(requiredLevelPrevious, 0);
                postFields = postFields + "&required_level_new=" + cydelor_module.check_post_string(requiredLevelNew, 0);
                postFields = postFields + "&product_sub_allocation_created_by=" + createdBy;
                postFields = postFields + "&product_sub_allocation_created_date=" + createdDate;
                postFields = postFields + "&product_sub_allocation_created_time=" + createdTime;
                postFields = postFields + "&product_sub_allocation_revised_by=" + revisedBy;
                postFields = postFields + "&product_sub_allocation_revised_date=" + revisedDate;
                postFields = postFields + "&product_sub_allocation_revised_time=" + revisedTime;
                postFields = postFields + "&record_syncronise=" + recordSyncronise;

                // The reply from insert_sub_product_allocation_record_xml.php is interpreted below
                // with the same rules as the other senders.
                webRetVal = SEND_cydelor_web_request("insert_sub_product_allocation_record_xml.php", postFields, false);
            }
            catch (System.Exception eb)
            {
                // Any exception is logged and turned into an empty reply, and therefore a 0
                // result.
                Console.WriteLine(eb);
                webRetVal = "";
            }

            // An empty reply returns 0 before any parsing is tried.
            if (webRetVal == "")
            {
                mobileRetVal = 0;
            }
            else if (recordSyncronise == "1" && queryMode == "1")
            {
                // Reached only for a negative id with record_syncronise "1".
                try
                {
                    int i = 0;
                    XmlDocument replyDoc = new XmlDocument();

                    replyDoc.LoadXml(webRetVal);
                    XmlNodeList okNodes = replyDoc.GetElementsByTagName("OK");

                    for (i = 0; i < okNodes.Count; i++)
                    {
                        // For example, an OK element holding 120 followed by a line break parses
                        // to 120, which is returned.
                        mobileRetVal = Convert.ToInt32(okNodes[i].InnerText.Replace("\n", "").Replace("\r", ""));
                    }
                }
                catch (System.Exception xe)
                {
                    // A parse failure is logged, and the result stays 0 unless an earlier OK
                    // element had already parsed.
                    Console.WriteLine(xe);
                }
            }
            else if (webRetVal.Contains("OK"))
            {
                // A reply that merely contains OK echoes the allocation id that was passed in.
                mobileRetVal = product_sub_allocation_id;
            }
            else
            {
                mobileRetVal = 0;
            }
			
			// The raw reply is logged after the result is chosen, including an empty one, so a 0
			// result can be matched to what the server actually sent.
			System.Console.WriteLine("Send product_sub_allocation returned " + webRetVal);
			
            return mobileRetVal;
        }

        /// <summary>
        /// Sends one bb_employee_timesheet row. Rows written by ADD_timesheet_entry carry a
        /// negative id and record_syncronise 1, so sending them goes through the XML branch and
        /// returns the number in the reply's OK element. Rows with a positive id return that same
        /// id when the reply contains OK.
        /// </summary>
        public static int SEND_employee_timesheet_record(int timesheet_id)
        {
            int mobileRetVal = 0;

            string webRetVal = "";

            SQLite.SqliteConnection db_con = new SQLite.SqliteConnection("Data Source=" + local_database_path());

            string sqlCMD;
            sqlCMD = "SELECT bb_employee_timesheet.timesheet_id, ";
            sqlCMD = sqlCMD + "bb_employee_timesheet.timesheet_employee_id, ";
            sqlCMD = sqlCMD + "bb_employee_timesheet.timesheet_person_id, ";
            sqlCMD = sqlCMD + "bb_employee_timesheet.timesheet_user_id, ";
            sqlCMD = sqlCMD + "bb_employee_timesheet.timesheet_date, ";
            sqlCMD = sqlCMD + "bb_employee_timesheet.timesheet_start_time, ";
            sqlCMD = sqlCMD + "bb_employee_timesheet.timesheet_end_time, ";
            sqlCMD = sqlCMD + "bb_employee_timesheet.timesheet_description, ";
            sqlCMD = sqlCMD + "bb_employee_timesheet.timesheet_paid, ";
            sqlCMD = sqlCMD + "bb_employee_timesheet.timesheet_hours, ";
            sqlCMD = sqlCMD + "bb_employee_timesheet.timesheet_end_date, ";
            sqlCMD = sqlCMD + "bb_employee_timesheet.timesheet_catagory, ";
            sqlCMD = sqlCMD + "bb_employee_timesheet.timesheet_created_by, ";
            sqlCMD = sqlCMD + "bb_employee_timesheet.timesheet_created_date, ";
            sqlCMD = sqlCMD + "bb_employee_timesheet.timesheet_revised_date, ";
            sqlCMD = sqlCMD + "bb_employee_timesheet.timesheet_revised_by, ";
            sqlCMD = sqlCMD + "bb_employee_timesheet.record_syncronise ";
            sqlCMD = sqlCMD + "FROM bb_employee_timesheet ";
            // The timesheet id is rendered as a bare integer literal, negative values included.
            sqlCMD = sqlCMD + "WHERE bb_employee_timesheet.timesheet_id = " + Convert.ToString(timesheet_id);

            db_con.Open();
            SQLite.SqliteCommand db_command = new SQLite.SqliteCommand(sqlCMD, db_con);
            SQLite.SqliteDataReader db_reader = db_command.ExecuteReader();

            // The sign of timesheet_id alone chooses query_mode: negative gives 1, and anything
            // else gives 2.
            string queryMode = "1";
            if (timesheet_id < 0)
                queryMode = "1";
            else
                queryMode = "2";

            string timesheetId = "";
            string timesheetEmployeeId = "";
            string timesheetPersonId = "";
            string timesheetUserId = "";
            string timesheetDate = "";
            string timesheetStartTime = "";
            string timesheetEndTime = "";
            string timesheetDescription = "";
            string timesheetPaid = "";
            string timesheetHours = "";
            string timesheetEndDate = "";
            string timesheetCatagory = "";
            string timesheetCreatedDate = "";
            string timesheetCreatedBy = "";
            string timesheetRevisedDate = "";
            string timesheetRevisedBy = "";
            // Stays "0" when no row is found, so an unknown id can only take the substring branch.
            string recordSyncronise = "0";

            // Without a matching row, every timesheet field is sent as an empty string.
            if (db_reader.HasRows)
            {
                // With several matching rows, the last one read is what gets posted.
                while (db_reader.Read())
                {
                    timesheetId = Convert.ToString(db_reader["timesheet_id"]);
                    timesheetEmployeeId = Convert.ToString(db_reader["timesheet_employee_id"]);
                    timesheetPersonId = Convert.ToString(db_reader["timesheet_person_id"]);
                    timesheetUserId = Convert.ToString(db_reader["timesheet_user_id"]);
                    timesheetDate = Convert.ToString(db_reader["timesheet_date"]);
                    timesheetStartTime = Convert.ToString(db_reader["timesheet_start_time"]);
                    timesheetEndTime = Convert.ToString(db_reader["timesheet_end_time"]);
                    timesheetDescription = Convert.ToString(db_reader["timesheet_description"]);
                    timesheetPaid = Convert.ToString(db_reader["timesheet_paid"]);
                    timesheetHours = Convert.ToString(db_reader["timesheet_hours"]);
                    timesheetEndDate = Convert.ToString(db_reader["timesheet_end_date"]);
                    timesheetCatagory = Convert.ToString(db_reader["timesheet_catagory"]);
                    timesheetCreatedDate = Convert.ToString(db_reader["timesheet_created_date"]);
                    timesheetCreatedBy = Convert.ToString(db_reader["timesheet_created_by"]);
                    timesheetRevisedDate = Convert.ToString(db_reader["timesheet_revised_date"]);
                    timesheetRevisedBy = Convert.ToString(db_reader["timesheet_revised_by"]);
                    recordSyncronise = Convert.ToString(db_reader["record_syncronise"]);
                }
            }

            // Reader and connection are disposed before posting, so no SQLite handle outlives the
            // read.
            db_reader.Close();
            db_reader.Dispose();
            db_con.Close();
            db_con.Dispose();

            try
            {
                string postFields = "";

                postFields = postFields + "&query_mode=" + queryMode;
                postFields = postFields + "&timesheet_id=" + timesheetId;
                // The times, date, description, the three person and user ids, the paid flag, the
                // hours, the end date and the category all pass through check_post_string. The id,
                // the audit fields and the sync flag are appended as read.
                postFields = postFields + "&timesheet_start_time=" + cydelor_module.check_post_string(timesheetStartTime, 0);
                postFields = postFields + "&timesheet_end_time=" + cydelor_module.check_post_string(timesheetEndTime, 0);
                postFields = postFields + "&timesheet_date=" + cydelor_module.check_post_string(timesheetDate, 0);
                postFields = postFields + "&timesheet_description=" + cydelor_module.check_post_string(timesheetDescription, 0);
                postFields = postFields + "&timesheet_user_id=" + cydelor_module.check_post_string(timesheetUserId, 0);
                postFields = postFields + "&timesheet_employee_id=" + cydelor_module.check_post_string(timesheetEmployeeId, 0);
                postFields = postFields + "&timesheet_person_id=" + cydelor_module.check_post_string(timesheetPersonId, 0);
                postFields = postFields + "&timesheet_paid=" + cydelor_module.check_post_string(timesheetPaid, 0);
                postFields = postFields + "&timesheet_hours=" + cydelor_module.check_post_string(timesheetHours, 0);
                postFields = postFields + "&timesheet_end_date=" + cydelor_module.check_post_string(timesheetEndDate, 0);
                postFields = postFields + "&timesheet_catagory=" + cydelor_module.check_post_string(timesheetCatagory, 0);
                postFields = postFields + "&timesheet_created_by=" + timesheetCreatedBy;
                postFields = postFields + "&timesheet_created_date=" + timesheetCreatedDate;
                postFields = postFields + "&timesheet_revised_by=" + timesheetRevisedBy;
                postFields = postFields + "&timesheet_revised_date=" + timesheetRevisedDate;
                postFields = postFields + "&record_syncronise=" + recordSyncronise;

                // The reply from insert_timesheet_record_xml.php decides the result below.
                webRetVal = SEND_cydelor_web_request("insert_timesheet_record_xml.php", postFields, false);
            }
            catch (System.Exception eb)
            {
                // A thrown request is logged and reduced to an empty reply, giving 0.
                Console.WriteLine(eb);
                webRetVal = "";
            }

            // An empty reply means failure and returns 0.
            if (webRetVal == "")
            {
                mobileRetVal = 0;
            }
            else if (recordSyncronise == "1" && queryMode == "1")
            {
                // This branch is taken for timesheet rows created by ADD_timesheet_entry, because
                // they have both a negative id and record_syncronise 1.
                try
                {
                    int i = 0;
                    XmlDocument replyDoc = new XmlDocument();

                    replyDoc.LoadXml(webRetVal);
                    XmlNodeList okNodes = replyDoc.GetElementsByTagName("OK");

                    for (i = 0; i < okNodes.Count; i++)
                    {
                        // For example, a local row -7 whose reply holds 310 in its OK element
                        // returns 310, not -7.
                        mobileRetVal = Convert.ToInt32(okNodes[i].InnerText.Replace("\n", "").Replace("\r", ""));
                    }
                }
                catch (System.Exception xe)
                {
                    // Bad XML or a non-numeric OK value is logged, and the method then returns the
                    // current value, normally 0.
                    Console.WriteLine(xe);
                }
            }
            else if (webRetVal.Contains("OK"))
            {
                // Any other reply containing OK returns the timesheet id that was passed in.
                mobileRetVal = timesheet_id;
            }
            else
            {
                // A non-empty reply without OK is treated as rejected.
                mobileRetVal = 0;
            }

            return mobileRetVal;
        }


        /// <summary>
        /// Creates or refreshes today's timesheet row with fixed values: 07:00:00 to 15:00:00, 8
        /// hours, timesheet_paid 0, and the given entry type stored as timesheet_catagory. Both the
        /// insert path and the update path set record_syncronise to 1, so
        /// SEND_employee_timesheet_record later treats the row as flagged for sync.
        /// </summary>
        public static void ADD_timesheet_entry(string timesheet_entry_type)
        {
            // A null type becomes an empty string, and each single quote is doubled so the value
            // can sit inside a quoted SQL literal. For example, it's is written as it''s and
            // stored as it's.
            string entryType = (timesheet_entry_type ?? "").Replace("'", "''");

            // Timesheet Entry
            if (check_database_record_exists("bb_employee_timesheet", "timesheet_date", "", Convert.ToInt32(cydelor_module.todays_date())) == 0)
            {
                // A minus sign is prefixed to the value returned by obtain_max_record, so a
                // returned 5 becomes id -5. That negative sign is what makes
                // SEND_employee_timesheet_record choose query_mode 1.
                string maxID = obtain_max_record("bb_employee_timesheet", "timesheet_id", -1);
                maxID = "-" + maxID;
                // timesheet_employee_id is inserted as 0. todays_date() fills the date, end date,
                // created date and revised date. The person and user come from
                // cydelor_module.LOGIN_PERSON_ID and USER_ID, inserted unquoted. Only entryType is
                // spliced in as a quoted string.
                execute_database_command("INSERT INTO bb_employee_timesheet (timesheet_id, timesheet_person_id, timesheet_user_id, timesheet_employee_id, timesheet_date, timesheet_start_time, timesheet_end_time, timesheet_description, timesheet_paid, timesheet_hours, timesheet_end_date, timesheet_catagory, timesheet_created_by, timesheet_created_date, timesheet_revised_by, timesheet_revised_date, record_syncronise) VALUES (" + maxID + ", " + cydelor_module.LOGIN_PERSON_ID + ", " + cydelor_module.USER_ID + ", 0, " + cydelor_module.todays_date() + ", '07:00:00', '15:00:00', 'mJOB - mQUOTE Timesheet Entry', 0, 8, " + cydelor_module.todays_date() + ", '" + entryType + "', " + cydelor_module.USER_ID + ", " + cydelor_module.todays_date() + ", " + cydelor_module.USER_ID + ", " + cydelor_module.todays_date() + ", 1)");
            }
            else
            {
                // The update rewrites the same fixed times, hours, description and category, and
                // matches rows on today's date and the current USER_ID. It leaves the id and the
                // created fields untouched, so a row that still has a negative id keeps it.
                execute_database_command("UPDATE bb_employee_timesheet SET timesheet_start_time = '07:00:00', timesheet_end_time = '15:00:00', timesheet_description = 'mJOB - mQUOTE Timesheet Entry', timesheet_paid = 0, timesheet_hours = 8, timesheet_end_date = " + cydelor_module.todays_date() + ", timesheet_catagory = '" + entryType + "', timesheet_revised_by = " + cydelor_module.USER_ID + ", timesheet_revised_date = " + cydelor_module.todays_date() + ", record_syncronise = 1 WHERE timesheet_date = " + cydelor_module.todays_date() + " AND timesheet_user_id = " + cydelor_module.USER_ID);
            }
        }
    }
}
