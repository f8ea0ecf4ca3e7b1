/*
 * Pushes single locally stored records to the web server: quote product lines, job service
 * sub-product lines, generic and job roster employee entries, and job rosters. It also queues an
 * email record there. Each record sender reads one row by id from the local SQLite database and
 * releases the connection. It then joins the column values into an ampersand-prefixed form string
 * and hands it, with a server script name, to SEND_cydelor_web_request. A negative id selects
 * insert mode and any other id selects update mode. The server reply turns into the returned int:
 * 0 for failure, a server-issued id for flagged inserts, or the caller's own id. The email sender
 * skips the local database and takes its fields from its arguments, the current user and the
 * clock.
 */
using System;
using System.Linq;

using System.IO;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Mono.Data.Sqlite;
using System.Xml;

namespace WelroTo
{
   public partial class cydelor_database_module
   {


      /// <summary>
      /// Sends one bb_quote_product_link row to the server and returns 0 on failure or an id on
      /// success. For an insert (negative id) whose row has record_syncronise set to "1", the id
      /// returned is the one the server sends back in its reply. In every other successful case it
      /// is the quote_product_id passed in. Errors from opening or reading the local database are
      /// not caught here and reach the caller; only the web request and reply parsing are guarded.
      /// </summary>
      public static int SEND_quote_product_link_record (int quote_product_id)
      {

         // Stays 0 unless a later branch sets it, so 0 is what callers see for an empty reply, an
         // unparseable reply or a reply without OK.
         int return_value = 0;

         // Stays empty if the request throws, which routes the method into the failure branch
         // below.
         string webpage_response = "";
         // The integer id is concatenated straight into the WHERE clause; being an int, it can
         // only contribute digits and a leading minus sign.
         SqliteConnection db_connection = new SqliteConnection ("Data Source=" + local_database_path ());
         SqliteCommand db_command = new SqliteCommand ("SELECT bb_quote_product_link.quote_product_id, bb_quote_product_link.quote_id, bb_quote_product_link.product_id, bb_quote_product_link.quote_product_qty, bb_quote_product_link.quote_product_price, bb_quote_product_link.quote_product_label, bb_quote_product_link.quote_product_created_date, bb_quote_product_link.quote_product_created_by, bb_quote_product_link.quote_product_revised_date, bb_quote_product_link.quote_product_revised_by, bb_quote_product_link.record_syncronise " +
                                                       "FROM bb_quote_product_link " +
                                                       "WHERE bb_quote_product_link.quote_product_id = " + Convert.ToString (quote_product_id), db_connection); 
         // The connection must be open before ExecuteReader, and it is closed again before any
         // network work starts.
         db_connection.Open ( );

         SqliteDataReader db_reader = db_command.ExecuteReader ( );

         // The sign of the id picks the server action: -5 gives "1" (insert) and 12 gives "2"
         // (update). Zero counts as non-negative, so it gives "2".
         string query_mode = "1";
         if (quote_product_id < 0) {
            query_mode = "1"; // insert new row into the database
         } else {  query_mode = "2"; } // update a existing row in the database

         // Every field starts empty, so when no row matches the id the post still goes out with
         // blank values.
         string quote_product_id_text = "";
         string quote_id = "";
         string product_id = "";
         string quote_product_qty = "";
         string quote_product_price = "";
         string quote_product_label = "";
         string quote_product_created_date = "";
         string quote_product_created_by = "";
         string quote_product_revised_date = "";
         string quote_product_revised_by = "";
         // Defaults to "0" so that a missing row never takes the XML id-parsing path below.
         string record_syncronise = "0"; 
         // Convert.ToString turns a NULL column (DBNull) into an empty string, so NULLs are posted
         // as blank values, not as text.
         if (db_reader.HasRows) {
            // If several rows share the id, each pass overwrites the variables and the last row
            // read wins.
            while (db_reader.Read ( )) {
                  // Taken from the row rather than from the parameter, so it stays empty when
                  // nothing was found.
                  quote_product_id_text = Convert.ToString (db_reader ["quote_product_id"]); 
                  quote_id = Convert.ToString (db_reader ["quote_id"]); 
                  product_id = Convert.ToString (db_reader ["product_id"]); 
                  quote_product_qty = Convert.ToString (db_reader ["quote_product_qty"]); 
                  quote_product_price = Convert.ToString (db_reader ["quote_product_price"]); 
                  quote_product_label = Convert.ToString (db_reader ["quote_product_label"]); 
                  quote_product_created_date = Convert.ToString (db_reader ["quote_product_created_date"]); 
                  quote_product_created_by = Convert.ToString (db_reader ["quote_product_created_by"]); 
                  quote_product_revised_date = Convert.ToString (db_reader ["quote_product_revised_date"]); 
                  quote_product_revised_by = Convert.ToString (db_reader ["quote_product_revised_by"]); 
                  // Compared later as the string "1", so a stored integer 1 matches because
                  // Convert.ToString renders it as "1".
                  record_syncronise = Convert.ToString (db_reader ["record_syncronise"]); 
            }
         } // close if (db_reader.HasRows)
         // Reader and connection are released before the web request, so the local database is not
         // held open while waiting on the server.
         db_reader.Close ( );
         db_reader.Dispose ( );
         db_connection.Close ( );
         db_connection.Dispose ( );

         // Only the post and request are inside this try; a thrown exception is logged and treated
         // exactly like an empty reply.
         try {

            /*  take the amendements and post them to the webserver for database insertion   */
            string StringPost = "";
            // Each field is appended with a leading ampersand, so the finished string itself
            // begins with "&query_mode=".
            StringPost = StringPost + "&query_mode=" + query_mode;
            StringPost = StringPost + "&quote_id=" + quote_id;
            StringPost = StringPost + "&product_id=" + product_id; 
            StringPost = StringPost + "&quote_product_id=" + quote_product_id_text;
            // Quantity, price and label go through check_post_string with argument 0, while ids,
            // users and dates are appended as read.
            StringPost = StringPost + "&product_quantity=" + cydelor_module.check_post_string (quote_product_qty, 0); 
            StringPost = StringPost + "&product_price=" + cydelor_module.check_post_string (quote_product_price, 0); 
            StringPost = StringPost + "&product_label=" + cydelor_module.check_post_string (quote_product_label, 0);             
            // Created and revised stamps are the stored values from the row, not the current time,
            // so the server receives the local history unchanged.
            StringPost = StringPost + "&quote_product_created_by=" + quote_product_created_by;
            StringPost = StringPost + "&quote_product_created_date=" + quote_product_created_date;
            StringPost = StringPost + "&quote_product_revised_date=" + quote_product_revised_date;
            StringPost = StringPost + "&quote_product_revised_by=" + quote_product_revised_by;
            // Sent so the server knows whether the record is flagged for synchronising, which also
            // decides below how the reply is read.
            StringPost = StringPost + "&record_syncronise=" + record_syncronise;
            // The third argument is fixed at false here, as in every other call in this class.
            webpage_response = SEND_cydelor_web_request ("insert_quote_product_record_xml.php", StringPost, false);

         }  catch(Exception e) {
            // The exception is only written to the console and not rethrown, so callers learn of
            // the failure only through a 0 result.
            System.Console.WriteLine (e);
            webpage_response = "";
         }

         // An empty reply means either the request failed or the server sent nothing, and both are
         // reported as 0.
         if (webpage_response == "") {
            return_value = 0;
         } else {
            
            // if the record is to be syncronised
            if ((record_syncronise == "1") && (query_mode == "1")) {
               // parse the XML in the webpage_response 
               try {
                  // Reached only for a flagged insert, where the server is expected to send back
                  // an id for the row it created.
                  int i = 0;
                  XmlDocument doc = new XmlDocument ( );
                  // A reply that is not well-formed XML throws here and is caught below, leaving
                  // the result at 0.
                  doc.LoadXml (webpage_response);
                  // Looks for elements named OK anywhere in the reply; if there are none, the loop
                  // does not run and the result stays 0.
                  XmlNodeList node_1 = doc.GetElementsByTagName ("OK");
                  // With several OK elements each one overwrites the result, so the last one
                  // decides it.
                  for (i = 0; i < node_1.Count; i++) {
                     // Line breaks are stripped before converting, so a reply containing an OK
                     // element whose text is "\r\n57\r\n" yields 57. Text that is still not a
                     // whole number, including an empty element, throws FormatException.
                     return_value = Convert.ToInt32 (node_1 [i].InnerText.Replace ("\n", "").Replace ("\r", ""));
                  }
               } catch (Exception e) {
                  // A parse or conversion failure is logged; the result keeps whatever an earlier
                  // OK element set, or 0 if none did.
                  System.Console.WriteLine (e);
               }
            } else {
               // A plain case-sensitive substring test: any reply containing "OK" anywhere counts
               // as success.
               if (webpage_response.Contains ("OK")) {
                  // Echoes the id the caller passed. An update of id 12 returns 12, and an
                  // unflagged insert of id -5 returns -5.
                  return_value = quote_product_id;
               } else {
                  return_value = 0;
               }
            } 

         }

         // A non-zero result means the server accepted the row; whether it is a new server id or
         // the caller's own id depends on the branch taken above.
         return return_value;
      }


      /// <summary>
      /// Does the same read, post and reply handling as the quote product sender, but for one
      /// bb_job_service_sub_product_link row. It posts to the job service sub-product script and
      /// returns 0, a server-issued id, or the id passed in.
      /// </summary>
      public static int SEND_job_service_sub_product_link_RECORD (int job_service_sub_product_id)
      {

         // Remains 0 on every failure path; only a parsed OK value or a successful echo changes
         // it.
         int return_value = 0;

         string webpage_response = "";
         // Opens a fresh connection for this one lookup, and it is disposed before the network
         // call.
         SqliteConnection db_connection = new SqliteConnection ("Data Source=" + local_database_path ());
         // The selected column names must match the reader keys used below; a column left out of
         // this list would make its reader lookup throw.
         SqliteCommand db_command = new SqliteCommand ("SELECT bb_job_service_sub_product_link.job_service_sub_product_id, bb_job_service_sub_product_link.job_id, bb_job_service_sub_product_link.sub_product_id, bb_job_service_sub_product_link.job_service_sub_product_qty, bb_job_service_sub_product_link.job_service_sub_product_price, bb_job_service_sub_product_link.job_service_sub_product_label, bb_job_service_sub_product_link.job_service_sub_product_created_date, bb_job_service_sub_product_link.job_service_sub_product_created_by, bb_job_service_sub_product_link.job_service_sub_product_revised_date, bb_job_service_sub_product_link.job_service_sub_product_revised_by, bb_job_service_sub_product_link.record_syncronise " +
                                                       "FROM bb_job_service_sub_product_link " +
                                                       "WHERE bb_job_service_sub_product_link.job_service_sub_product_id = " + Convert.ToString (job_service_sub_product_id), db_connection); 
         // Database errors from here through the reader loop are not caught and reach the caller.
         db_connection.Open ( );

         SqliteDataReader db_reader = db_command.ExecuteReader ( );

         // A negative id such as -3 posts mode "1" (insert); any other value, including 0, posts
         // mode "2" (update).
         string query_mode = "1";
         if (job_service_sub_product_id < 0)
         {
            query_mode = "1"; // insert new row into the database
         }
         else { query_mode = "2"; } // update a existing row in the database

         string job_service_sub_product_id_text = "";
         string job_id = "";
         string sub_product_id = "";
         string job_service_sub_product_qty = "";
         string job_service_sub_product_price = "";
         string job_service_sub_product_label = "";
         string job_service_sub_product_created_date = "";
         string job_service_sub_product_created_by = "";
         string job_service_sub_product_revised_date = "";
         string job_service_sub_product_revised_by = "";
         // Starts at "0", so without a matching row the reply is judged only by the OK substring
         // test.
         string record_syncronise = "0";
         // With no rows every text field stays empty, and the post carries an empty
         // job_service_sub_product_id.
         if (db_reader.HasRows)
         {
            while (db_reader.Read())
            {
               // This value is read from the row; the integer parameter is used only in the query,
               // the mode choice and the echo below.
               job_service_sub_product_id_text = Convert.ToString(db_reader["job_service_sub_product_id"]); 
               job_id = Convert.ToString(db_reader["job_id"]); 
               sub_product_id = Convert.ToString(db_reader["sub_product_id"]); 
               job_service_sub_product_qty = Convert.ToString(db_reader["job_service_sub_product_qty"]); 
               job_service_sub_product_price = Convert.ToString(db_reader["job_service_sub_product_price"]); 
               job_service_sub_product_label = Convert.ToString(db_reader["job_service_sub_product_label"]); 
               job_service_sub_product_created_date = Convert.ToString(db_reader["job_service_sub_product_created_date"]); 
               job_service_sub_product_created_by = Convert.ToString(db_reader["job_service_sub_product_created_by"]); 
               job_service_sub_product_revised_date = Convert.ToString(db_reader["job_service_sub_product_revised_date"]); 
               job_service_sub_product_revised_by = Convert.ToString(db_reader["job_service_sub_product_revised_by"]); 
               // Its value, together with the mode, chooses between the XML id parse and the
               // substring test.
               record_syncronise = Convert.ToString(db_reader["record_syncronise"]); 
            }
         } // close if (db_reader.HasRows)
         // Both objects are closed and disposed before posting, so the database is free during the
         // web round trip.
         db_reader.Close();
         db_reader.Dispose();
         db_connection.Close();
         db_connection.Dispose();

         // Any exception from building the post or from the request is caught here and turns into
         // an empty reply.
         try
         {

            /*  take the amendements and post them to the webserver for database insertion   */
            string StringPost = "";
            // The leading ampersand on each pair means the post string begins with "&".
            StringPost = StringPost + "&query_mode=" + query_mode;
            // Ids are appended without passing through check_post_string.
            StringPost = StringPost + "&job_id=" + job_id;
            StringPost = StringPost + "&sub_product_id=" + sub_product_id;
            StringPost = StringPost + "&job_service_sub_product_id=" + job_service_sub_product_id_text;
            // The quantity goes out under the key job_service_sub_product_quantity, whose name
            // differs from its _qty column.
            StringPost = StringPost + "&job_service_sub_product_quantity=" + cydelor_module.check_post_string(job_service_sub_product_qty, 0);  
            StringPost = StringPost + "&job_service_sub_product_price=" + cydelor_module.check_post_string(job_service_sub_product_price, 0);  
            StringPost = StringPost + "&job_service_sub_product_label=" + cydelor_module.check_post_string(job_service_sub_product_label, 0);              
            StringPost = StringPost + "&job_service_sub_product_created_by=" + job_service_sub_product_created_by;
            StringPost = StringPost + "&job_service_sub_product_created_date=" + job_service_sub_product_created_date;
            StringPost = StringPost + "&job_service_sub_product_revised_date=" + job_service_sub_product_revised_date;
            StringPost = StringPost + "&job_service_sub_product_revised_by=" + job_service_sub_product_revised_by;
            StringPost = StringPost + "&record_syncronise=" + record_syncronise;
            // The reply text is kept for the checks below; an empty reply counts as failure.
            webpage_response = SEND_cydelor_web_request("insert_job_service_sub_product_record_xml.php", StringPost, false);

         }
         catch (Exception e)
         {
            // Only logged; the caller sees the failure as a 0 result.
            System.Console.WriteLine(e);
            webpage_response = "";
         }

         // An empty reply returns 0 whatever the mode or sync flag.
         if (webpage_response == "")
         {
            return_value = 0;
         }
         else
         {

            // if the record is to be syncronised
            if ((record_syncronise == "1") && (query_mode == "1"))
            {
               // parse the XML in the webpage_response 
               try
               {
                  // This branch runs only for a flagged insert, whose reply should carry the new
                  // server id.
                  int i = 0;
                  XmlDocument doc = new XmlDocument();
                  // A malformed reply throws XmlException, which is caught below.
                  doc.LoadXml(webpage_response);
                  // Finds every element named OK in the reply; an empty list leaves the result at
                  // 0.
                  XmlNodeList node_1 = doc.GetElementsByTagName("OK");
                  for (i = 0; i < node_1.Count; i++)
                  {
                     // Strips CR and LF before converting, so OK text such as "\n88\n" becomes 88;
                     // any other non-digit text throws FormatException.
                     return_value = Convert.ToInt32(node_1[i].InnerText.Replace("\n", "").Replace("\r", ""));
                  }
               }
               catch (Exception e)
               {
                  // After a caught failure the result is whatever an earlier OK element produced,
                  // otherwise 0.
                  System.Console.WriteLine(e);
               }
            }
            else
            {
               // Matches "OK" anywhere in the reply text, case-sensitively, for updates and for
               // unflagged inserts.
               if (webpage_response.Contains("OK"))
               {
                  // Returns the caller's own id, for example 40 after a successful update of row
                  // 40.
                  return_value = job_service_sub_product_id;
               }
               else
               {
                  return_value = 0;
               }
            }

         }

         // Callers can treat a non-zero value as acceptance by the server.
         return return_value;
      }


      /// <summary>
      /// Sends one bb_generic_schedule_employee row to the generic roster employee script,
      /// reporting the result the same way as the other record senders: 0, a server-issued id for
      /// flagged inserts, or the id passed in.
      /// </summary>
      public static int SEND_generic_schedule_employee_record (int generic_schedule_employee_id)
      {

         int return_value = 0;

         string webpage_response = "";
         // No try surrounds the database work, so a missing table or locked file raises an
         // exception to the caller.
         SqliteConnection db_connection = new SqliteConnection ("Data Source=" + local_database_path ());
         // Ten columns are selected, and each one is read back by name in the loop below.
         SqliteCommand db_command = new SqliteCommand ("SELECT bb_generic_schedule_employee.generic_schedule_employee_id, bb_generic_schedule_employee.person_id, bb_generic_schedule_employee.generic_schedule_id, bb_generic_schedule_employee.generic_schedule_employee_start_time, bb_generic_schedule_employee.generic_schedule_employee_end_time, bb_generic_schedule_employee.generic_schedule_employee_created_date, bb_generic_schedule_employee.generic_schedule_employee_created_by, bb_generic_schedule_employee.generic_schedule_employee_revised_date, bb_generic_schedule_employee.generic_schedule_employee_revised_by, bb_generic_schedule_employee.record_syncronise " +
                                                       "FROM bb_generic_schedule_employee " +
                                                       "WHERE bb_generic_schedule_employee.generic_schedule_employee_id = " + Convert.ToString (generic_schedule_employee_id), db_connection); 
         db_connection.Open ( );

         SqliteDataReader db_reader = db_command.ExecuteReader ( );

         string query_mode = "1";
         // The sign of the id picks the mode: -1 gives insert "1", and 7 or 0 gives update "2".
         if (generic_schedule_employee_id < 0) {
            query_mode = "1"; // insert new row into the database
         } else {  query_mode = "2"; } // update a existing row in the database

         string generic_schedule_employee_id_text = "";
         string person_id = "";
         string generic_schedule_id = "";
         string generic_schedule_employee_start_time = "";
         string generic_schedule_employee_end_time = "";
         string generic_schedule_employee_created_date = "";
         string generic_schedule_employee_created_by = "";
         string generic_schedule_employee_revised_date = "";
         string generic_schedule_employee_revised_by = "";
         // Defaults to "0", so a missing row is never treated as a flagged insert.
         string record_syncronise = "0"; 
         // NULL columns become empty strings through Convert.ToString; if no row is found, all
         // fields stay blank.
         if (db_reader.HasRows) {
            while (db_reader.Read ( )) {
                  generic_schedule_employee_id_text = Convert.ToString (db_reader ["generic_schedule_employee_id"]); 
                  person_id = Convert.ToString (db_reader ["person_id"]); 
                  generic_schedule_id = Convert.ToString (db_reader ["generic_schedule_id"]); 
                  generic_schedule_employee_start_time = Convert.ToString (db_reader ["generic_schedule_employee_start_time"]); 
                  generic_schedule_employee_end_time = Convert.ToString (db_reader ["generic_schedule_employee_end_time"]); 
                  generic_schedule_employee_created_date = Convert.ToString (db_reader ["generic_schedule_employee_created_date"]); 
                  generic_schedule_employee_created_by = Convert.ToString (db_reader ["generic_schedule_employee_created_by"]); 
                  generic_schedule_employee_revised_date = Convert.ToString (db_reader ["generic_schedule_employee_revised_date"]); 
                  generic_schedule_employee_revised_by = Convert.ToString (db_reader ["generic_schedule_employee_revised_by"]); 
                  record_syncronise = Convert.ToString (db_reader ["record_syncronise"]); 
            }
         } // close if (db_reader.HasRows)
         // The database is released here, before the network request.
         db_reader.Close ( );
         db_reader.Dispose ( );
         db_connection.Close ( );
         db_connection.Dispose ( );

         try {

            /*  take the amendements and post them to the webserver for database insertion   */
            string StringPost = "";
            // Every pair starts with an ampersand, including the first.
            StringPost = StringPost + "&query_mode=" + query_mode;
            // The id text comes from the row, so it is blank when no row matched.
            StringPost = StringPost + "&generic_schedule_employee_id=" + generic_schedule_employee_id_text;
            StringPost = StringPost + "&person_id=" + person_id;
            StringPost = StringPost + "&generic_schedule_id=" + generic_schedule_id;
            // Only the start and end times pass through check_post_string; ids, users and dates
            // are sent as read.
            StringPost = StringPost + "&generic_schedule_employee_start_time=" + cydelor_module.check_post_string (generic_schedule_employee_start_time, 0); 
            StringPost = StringPost + "&generic_schedule_employee_end_time=" + cydelor_module.check_post_string (generic_schedule_employee_end_time, 0); 
            // The created and revised fields are posted with by before date, the reverse of the
            // quote product sender; the order does not change the key names.
            StringPost = StringPost + "&generic_schedule_employee_created_by=" + generic_schedule_employee_created_by;
            StringPost = StringPost + "&generic_schedule_employee_created_date=" + generic_schedule_employee_created_date;
            StringPost = StringPost + "&generic_schedule_employee_revised_by=" + generic_schedule_employee_revised_by;
            StringPost = StringPost + "&generic_schedule_employee_revised_date=" + generic_schedule_employee_revised_date;
            // The sync flag goes out under the key generic_schedule_syncronise, not
            // record_syncronise as the quote and sub-product senders use.
            StringPost = StringPost + "&generic_schedule_syncronise=" + record_syncronise;
            // The reply feeds the result logic below, and an exception empties it.
            webpage_response = SEND_cydelor_web_request ("insert_generic_roster_employee_record_xml.php", StringPost, false);

         }  catch(Exception e) {
            System.Console.WriteLine (e);
            webpage_response = "";
         }

         // An empty reply from either cause gives 0.
         if (webpage_response == "") {
            return_value = 0;
         } else {
            
            // if the record is to be syncronised
            if ((record_syncronise == "1") && (query_mode == "1")) {
               // parse the XML in the webpage_response 
               try {
                  int i = 0;
                  XmlDocument doc = new XmlDocument ( );
                  doc.LoadXml (webpage_response);
                  // Only OK elements are read; any other element names in the reply are ignored.
                  XmlNodeList node_1 = doc.GetElementsByTagName ("OK");
                  for (i = 0; i < node_1.Count; i++) {
                     // The last OK element's text, stripped of line breaks, becomes the result;
                     // for example "\r\n21" gives 21.
                     return_value = Convert.ToInt32 (node_1 [i].InnerText.Replace ("\n", "").Replace ("\r", ""));
                  }
               } catch (Exception e) {
                  System.Console.WriteLine (e);
               }
            } else {
               // Any occurrence of the substring OK is accepted as success.
               if (webpage_response.Contains ("OK")) {
                  // Echoes the parameter; for an unflagged insert this is the negative id passed
                  // in.
                  return_value = generic_schedule_employee_id;
               } else {
                  return_value = 0;
               }
            } 

         }

         // The result is 0 on failure and non-zero when the server accepted the row.
         return return_value;
      }


      /// <summary>
      /// Sends one bb_job_schedule_employee row, including GPS coordinates and the schedule date,
      /// to the job roster employee script. The result is handled the same way as by the other
      /// senders.
      /// </summary>
      public static int SEND_job_schedule_employee_record (int job_schedule_employee_id)
      {

         int return_value = 0;

         string webpage_response = "";
         SqliteConnection db_connection = new SqliteConnection ("Data Source=" + local_database_path ());
         // Fourteen columns are selected here, and each name must match a reader key in the loop
         // below or that lookup throws.
         SqliteCommand db_command = new SqliteCommand ("SELECT bb_job_schedule_employee.job_schedule_employee_id, bb_job_schedule_employee.person_id, bb_job_schedule_employee.job_schedule_id, bb_job_schedule_employee.job_id, bb_job_schedule_employee.job_schedule_employee_gps_longitude, bb_job_schedule_employee.job_schedule_employee_gps_latitude, bb_job_schedule_employee.job_schedule_employee_start_time, bb_job_schedule_employee.job_schedule_employee_end_time, bb_job_schedule_employee.job_schedule_date, bb_job_schedule_employee.job_schedule_employee_created_date, bb_job_schedule_employee.job_schedule_employee_created_by, bb_job_schedule_employee.job_schedule_employee_revised_date, bb_job_schedule_employee.job_schedule_employee_revised_by, bb_job_schedule_employee.record_syncronise " +
                                                       "FROM bb_job_schedule_employee " +
                                                       "WHERE bb_job_schedule_employee.job_schedule_employee_id = " + Convert.ToString (job_schedule_employee_id), db_connection); 
         db_connection.Open ( );

         SqliteDataReader db_reader = db_command.ExecuteReader ( );

         string query_mode = "1";
         // Negative ids such as -9 are posted as inserts ("1"); 0 and positive ids as updates
         // ("2").
         if (job_schedule_employee_id < 0) {
            query_mode = "1"; // insert new row into the database
         } else {  query_mode = "2"; } // update a existing row in the database

         string job_schedule_employee_id_text = "";
         string person_id = "";
         string job_schedule_id = "";
         string job_id = "";
         string job_schedule_employee_gps_longitude = "";
         string job_schedule_employee_gps_latitude = "";
         string job_schedule_employee_start_time = "";
         string job_schedule_employee_end_time = "";
         string job_schedule_date = "";
         string job_schedule_employee_created_date = "";
         string job_schedule_employee_created_by = "";
         string job_schedule_employee_revised_date = "";
         string job_schedule_employee_revised_by = "";
         // Defaults to "0", so the XML parse runs only when a row was found and flagged with "1".
         string record_syncronise = "0"; 
         if (db_reader.HasRows) {
            while (db_reader.Read ( )) {
                  // With several rows for the same id, each read overwrites these variables and
                  // the last row wins.
                  job_schedule_employee_id_text = Convert.ToString (db_reader ["job_schedule_employee_id"]); 
                  person_id = Convert.ToString (db_reader ["person_id"]); 
                  job_schedule_id = Convert.ToString (db_reader ["job_schedule_id"]); 
                  job_id = Convert.ToString (db_reader ["job_id"]); 
                  job_schedule_employee_gps_longitude = Convert.ToString (db_reader ["job_schedule_employee_gps_longitude"]); 
                  job_schedule_employee_gps_latitude = Convert.ToString (db_reader ["job_schedule_employee_gps_latitude"]); 
                  job_schedule_employee_start_time = Convert.ToString (db_reader ["job_schedule_employee_start_time"]); 
                  job_schedule_employee_end_time = Convert.ToString (db_reader ["job_schedule_employee_end_time"]); 
                  job_schedule_date = Convert.ToString (db_reader ["job_schedule_date"]); 
                  job_schedule_employee_created_date = Convert.ToString (db_reader ["job_schedule_employee_created_date"]); 
                  job_schedule_employee_created_by = Convert.ToString (db_reader ["job_schedule_employee_created_by"]); 
                  job_schedule_employee_revised_date = Convert.ToString (db_reader ["job_schedule_employee_revised_date"]); 
                  job_schedule_employee_revised_by = Convert.ToString (db_reader ["job_schedule_employee_revised_by"]); 
                  // A NULL flag becomes "", which does not equal "1" and so leads to the substring
                  // test.
                  record_syncronise = Convert.ToString (db_reader ["record_syncronise"]); 
            }
         } // close if (db_reader.HasRows)
         // The reader and connection are closed and disposed before the post, releasing the
         // database file.
         db_reader.Close ( );
         db_reader.Dispose ( );
         db_connection.Close ( );
         db_connection.Dispose ( );

         try {

            /*  take the amendements and post them to the webserver for database insertion   */
            string StringPost = "";
            // Every pair has a leading ampersand, so the string starts with "&query_mode=".
            StringPost = StringPost + "&query_mode=" + query_mode;
            StringPost = StringPost + "&job_schedule_employee_id=" + job_schedule_employee_id_text;
            StringPost = StringPost + "&person_id=" + person_id;
            StringPost = StringPost + "&job_schedule_id=" + job_schedule_id;
            StringPost = StringPost + "&job_id=" + job_id;
            // Longitude, latitude and both times pass through check_post_string with argument 0;
            // the remaining fields go out raw.
            StringPost = StringPost + "&job_schedule_employee_gps_longitude=" + cydelor_module.check_post_string (job_schedule_employee_gps_longitude, 0); 
            StringPost = StringPost + "&job_schedule_employee_gps_latitude=" + cydelor_module.check_post_string (job_schedule_employee_gps_latitude, 0); 
            StringPost = StringPost + "&job_schedule_employee_start_time=" + cydelor_module.check_post_string (job_schedule_employee_start_time, 0); 
            StringPost = StringPost + "&job_schedule_employee_end_time=" + cydelor_module.check_post_string (job_schedule_employee_end_time, 0); 
            // The schedule date is appended as read from the row, without check_post_string.
            StringPost = StringPost + "&job_schedule_date=" + job_schedule_date;
            StringPost = StringPost + "&job_schedule_employee_created_by=" + job_schedule_employee_created_by;
            StringPost = StringPost + "&job_schedule_employee_created_date=" + job_schedule_employee_created_date;
            StringPost = StringPost + "&job_schedule_employee_revised_by=" + job_schedule_employee_revised_by;
            StringPost = StringPost + "&job_schedule_employee_revised_date=" + job_schedule_employee_revised_date;
            // The sync flag is posted under job_schedule_syncronise, another per-script key name.
            StringPost = StringPost + "&job_schedule_syncronise=" + record_syncronise;
            // An exception here is caught below and leaves the reply empty.
            webpage_response = SEND_cydelor_web_request ("insert_job_roster_employee_record_xml.php", StringPost, false);

         }  catch(Exception e) {
            System.Console.WriteLine (e);
            webpage_response = "";
         }

         // An empty reply produces 0.
         if (webpage_response == "") {
            return_value = 0;
         } else {
            
            // if the record is to be syncronised
            if ((record_syncronise == "1") && (query_mode == "1")) {
               // parse the XML in the webpage_response 
               try {
                  int i = 0;
                  XmlDocument doc = new XmlDocument ( );
                  doc.LoadXml (webpage_response);
                  // Collects OK elements anywhere in the parsed reply.
                  XmlNodeList node_1 = doc.GetElementsByTagName ("OK");
                  for (i = 0; i < node_1.Count; i++) {
                     // With several OK elements the last one wins; text that is not a whole number
                     // once CR and LF are removed throws and is caught below.
                     return_value = Convert.ToInt32 (node_1 [i].InnerText.Replace ("\n", "").Replace ("\r", ""));
                  }
               } catch (Exception e) {
                  System.Console.WriteLine (e);
               }
            } else {
               // The substring check applies to updates and to inserts not flagged for sync.
               if (webpage_response.Contains ("OK")) {
                  // Returns the id supplied by the caller, for example 15 after an update of row
                  // 15.
                  return_value = job_schedule_employee_id;
               } else {
                  return_value = 0;
               }
            } 

         }

         // Callers get 0 on failure and otherwise the server id or their own id.
         return return_value;
      }



      /// <summary>
      /// Sends one bb_job_schedule row to the job roster script, renaming its fields to roster_*
      /// keys on the way. It reports the outcome as 0, a server-issued id for flagged inserts, or
      /// the id passed in.
      /// </summary>
      public static int SEND_job_schedule_record (int job_schedule_id)
      {

         int return_value = 0;

         string webpage_response = "";
         SqliteConnection db_connection = new SqliteConnection ("Data Source=" + local_database_path ());
         // Thirteen columns are read back by name in the loop that follows.
         SqliteCommand db_command = new SqliteCommand ("SELECT bb_job_schedule.job_schedule_id, bb_job_schedule.job_id, bb_job_schedule.job_schedule_start_date, bb_job_schedule.job_schedule_end_date, bb_job_schedule.job_schedule_start_time, bb_job_schedule.job_schedule_end_time, bb_job_schedule.job_schedule_description, bb_job_schedule.job_schedule_confirmed, bb_job_schedule.job_schedule_created_date, bb_job_schedule.job_schedule_created_by, bb_job_schedule.job_schedule_revised_date, bb_job_schedule.job_schedule_revised_by, bb_job_schedule.record_syncronise " +
                                                       "FROM bb_job_schedule " +
                                                       "WHERE bb_job_schedule.job_schedule_id = " + Convert.ToString (job_schedule_id), db_connection); 
         db_connection.Open ( );

         SqliteDataReader db_reader = db_command.ExecuteReader ( );

         string query_mode = "1";
         // For example, -2 selects insert "1" and 30 selects update "2"; 0 also selects update.
         if (job_schedule_id < 0) {
            query_mode = "1"; // insert new row into the database
         } else {  query_mode = "2"; } // update a existing row in the database

         string job_schedule_id_text = "";
         string job_id = "";
         string job_schedule_start_date = "";
         string job_schedule_end_date = "";
         string job_schedule_start_time = "";
         string job_schedule_end_time = "";
         string job_schedule_description = "";
         // The confirmed flag is carried as text, so it is posted exactly as Convert.ToString
         // renders the stored value.
         string job_schedule_confirmed = "";
         string job_schedule_created_date = "";
         string job_schedule_created_by = "";
         string job_schedule_revised_date = "";
         string job_schedule_revised_by = "";
         // Starts at "0", so a missing row is judged by the substring test alone.
         string record_syncronise = "0"; 
         if (db_reader.HasRows) {
            while (db_reader.Read ( )) {
                  // Stays empty when no row matches, so roster_id is then posted blank.
                  job_schedule_id_text = Convert.ToString (db_reader ["job_schedule_id"]); 
                  job_id = Convert.ToString (db_reader ["job_id"]); 
                  job_schedule_start_date = Convert.ToString (db_reader ["job_schedule_start_date"]); 
                  job_schedule_end_date = Convert.ToString (db_reader ["job_schedule_end_date"]); 
                  job_schedule_start_time = Convert.ToString (db_reader ["job_schedule_start_time"]); 
                  job_schedule_end_time = Convert.ToString (db_reader ["job_schedule_end_time"]); 
                  job_schedule_description = Convert.ToString (db_reader ["job_schedule_description"]); 
                  job_schedule_confirmed = Convert.ToString (db_reader ["job_schedule_confirmed"]); 
                  job_schedule_created_date = Convert.ToString (db_reader ["job_schedule_created_date"]); 
                  job_schedule_created_by = Convert.ToString (db_reader ["job_schedule_created_by"]); 
                  job_schedule_revised_date = Convert.ToString (db_reader ["job_schedule_revised_date"]); 
                  job_schedule_revised_by = Convert.ToString (db_reader ["job_schedule_revised_by"]); 
                  record_syncronise = Convert.ToString (db_reader ["record_syncronise"]); 
            }
         } // close if (db_reader.HasRows)
         // Database resources are released before the network call.
         db_reader.Close ( );
         db_reader.Dispose ( );
         db_connection.Close ( );
         db_connection.Dispose ( );

         try {

            /*  take the amendements and post them to the webserver for database insertion   */
            string StringPost = "";
            // The leading ampersand on each pair means the string begins with "&".
            StringPost = StringPost + "&query_mode=" + query_mode;
            // The server expects roster_* names here, so each job_schedule column is mapped to a
            // roster key.
            StringPost = StringPost + "&roster_id=" + job_schedule_id_text;
            StringPost = StringPost + "&job_id=" + job_id;
            // The start and end dates are appended as read, without check_post_string.
            StringPost = StringPost + "&roster_start_date=" + job_schedule_start_date;
            StringPost = StringPost + "&roster_end_date=" + job_schedule_end_date;
            // Both times pass through check_post_string with argument 0.
            StringPost = StringPost + "&roster_start_time=" + cydelor_module.check_post_string (job_schedule_start_time, 0); 
            StringPost = StringPost + "&roster_end_time=" + cydelor_module.check_post_string (job_schedule_end_time, 0); 
            // The confirmed flag and the description are also passed through check_post_string.
            StringPost = StringPost + "&roster_confirmed=" + cydelor_module.check_post_string (job_schedule_confirmed, 0); 
            StringPost = StringPost + "&roster_description=" + cydelor_module.check_post_string (job_schedule_description, 0); 
            // Posted as the fixed value 0 every time, whatever the row holds.
            StringPost = StringPost + "&email_roster=0";
            // The created and revised stamps come from the local row.
            StringPost = StringPost + "&roster_created_by=" + job_schedule_created_by;
            StringPost = StringPost + "&roster_created_date=" + job_schedule_created_date;
            StringPost = StringPost + "&roster_revised_by=" + job_schedule_revised_by;
            StringPost = StringPost + "&roster_revised_date=" + job_schedule_revised_date;
            // The sync flag goes out under record_syncronise here, as in the quote and sub-product
            // senders.
            StringPost = StringPost + "&record_syncronise=" + record_syncronise;
            // The reply decides the result below; an exception leaves it empty.
            webpage_response = SEND_cydelor_web_request ("insert_job_roster_xml.php", StringPost, false);

         }  catch(Exception e) {
            System.Console.WriteLine (e);
            webpage_response = "";
         }

         // An empty reply returns 0.
         if (webpage_response == "") {
            return_value = 0;
         } else {
            
            // if the record is to be syncronised
            if ((record_syncronise == "1") && (query_mode == "1")) {
               // parse the XML in the webpage_response 
               try {
                  int i = 0;
                  XmlDocument doc = new XmlDocument ( );
                  doc.LoadXml (webpage_response);
                  // Finds the OK elements in the reply; with none, the result stays 0.
                  XmlNodeList node_1 = doc.GetElementsByTagName ("OK");
                  for (i = 0; i < node_1.Count; i++) {
                     // Removes line breaks and converts, so "42\n" yields 42; the last OK element
                     // wins.
                     return_value = Convert.ToInt32 (node_1 [i].InnerText.Replace ("\n", "").Replace ("\r", ""));
                  }
               } catch (Exception e) {
                  System.Console.WriteLine (e);
               }
            } else {
               // A case-sensitive substring test for OK decides success on this path.
               if (webpage_response.Contains ("OK")) {
                  // Echoes the job_schedule_id that was passed in.
                  return_value = job_schedule_id;
               } else {
                  return_value = 0;
               }
            } 

         }

         // The result is 0 on failure and non-zero when the server took the roster.
         return return_value;
      }


      /// <summary>
      /// Posts an email record built entirely from the arguments, the current user and the clock,
      /// without touching the local database. The server reply is not read, and the method returns
      /// 0 on every path.
      /// </summary>
      public static int SEND_email_record (string person_email_address, int person_id, int person_email_id, string email_header, string email_details, int message_charge_site_id)
      {

         // Never reassigned, so the return value carries no success information.
         int return_value = 0;

         // Exceptions from building the post or from the request are caught and only logged.
         try {

            /*  take the amendements and post them to the webserver for database insertion   */
            string query_mode = "1";
            // Unlike the record senders, the mode is fixed at "1" here, so every call asks the
            // server for an insert.
            string StringPost = "";
            // Each pair starts with an ampersand, so the string begins with "&query_mode=1".
            StringPost = StringPost + "&query_mode=" + query_mode;
            // The address, header and details are the only values passed through
            // check_post_string.
            StringPost = StringPost + "&person_email_address=" + cydelor_module.check_post_string(person_email_address, 0); 
            // The integer arguments are appended using their default string form, for example 12
            // becomes "12".
            StringPost = StringPost + "&person_id=" + person_id;
            StringPost = StringPost + "&person_email_id=" + person_email_id;
            StringPost = StringPost + "&email_header=" + cydelor_module.check_post_string(email_header, 0); 
            StringPost = StringPost + "&email_details=" + cydelor_module.check_post_string(email_details, 0); 
            // Sent as 0 on every call, so the record goes to the server as not yet sent.
            StringPost = StringPost + "&email_sent=0";
            // Passed through unchanged from the caller.
            StringPost = StringPost + "&message_charge_site_id=" + message_charge_site_id;
            // The creator and reviser are both the current USER_ID.
            StringPost = StringPost + "&email_created_by=" + cydelor_module.USER_ID;
            // The same todays_date value is used for both the created and the revised date.
            StringPost = StringPost + "&email_created_date=" + cydelor_module.todays_date();
            // Uses the 24-hour clock, so 2:05:09 pm is formatted as hours 14, minutes 05 and
            // seconds 09.
            StringPost = StringPost + "&email_created_time=" + DateTime.Now.ToString("HH:mm:ss");
            // The revised stamps repeat the created values, matching a freshly inserted record.
            StringPost = StringPost + "&email_revised_by=" + cydelor_module.USER_ID;
            StringPost = StringPost + "&email_revised_date=" + cydelor_module.todays_date();
            StringPost = StringPost + "&email_revised_time=" + DateTime.Now.ToString("HH:mm:ss");          
            // The reply is discarded, so a failed request cannot be detected from the return
            // value.
            SEND_cydelor_web_request("insert_email_record_xml.php", StringPost, false);

         }  catch(Exception e) {
            // Logged only; the caller still receives 0.
            System.Console.WriteLine (e);
         }

         // This is 0 on every path, whatever the server answered.
         return return_value;
      }


   }
}
