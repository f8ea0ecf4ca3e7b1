/*
 * Pushes locally pending rows, those with record_syncronise = 1, from sub-barcode, sub-allocation,
 * alarm, quote, site and job tables out through per-record SEND_ calls, then marks them as done in
 * the local SQLite database. Most methods follow one pattern: read the pending ids into a list,
 * release the connection, send each id in turn, then rewrite each row whose returned id is nonzero
 * to carry that id, clear its flag, and carry the new id into rows of other tables that point at
 * it. A row whose send returns 0 keeps its flag and is read again on a later call. The alarm user
 * and area uploads keep their local keys and only clear the flag. Child rows get a parent's new id
 * but keep their own flag, so uploading sites, jobs, quotes and alarms before their children lets
 * the child uploads find and send the new ids; the quote upload does this itself right after each
 * quote.
 */
using System;
using System.Collections;
using System.IO;
// per collegarsi ai database sqlite3
using Mono.Data.Sqlite;


using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace WelroTo
{
	public partial class cydelor_database_module
	{
		/*
		 * Upload Barcode Sub Records
		 */
		public static void UPLOAD_bb_product_sub_barcode_RECORDS ( string job_id, string technician_id)
		{
			// Uploads pending sub-barcode rows, optionally narrowed to one job and one technician;
			// an argument of "" or "0" drops that filter, so ("0", "0") reads every pending row in
			// the table.
			String sql;

			SqliteConnection db_link;
			db_link = new SqliteConnection("Data Source=" + local_database_path ());

			sql = "SELECT bb_product_sub_barcode.product_sub_barcode_id FROM bb_product_sub_barcode WHERE record_syncronise = 1";

			if ( job_id != "" && job_id != "0" ) {
				sql = sql + " AND bb_product_sub_barcode.job_id = @job_id";
			}
			// The technician filter matches the person_id column here, while the allocation upload
			// below matches a technician_id column.
			if ( technician_id != "" && technician_id != "0" ) {
				sql = sql + " AND bb_product_sub_barcode.person_id = @technician_id";
			} 

			// Execute the query
			SqliteCommand db_command;
			db_command = new SqliteCommand(sql, db_link);

			// Parameters are bound under the same tests that appended their placeholders, so each
			// @name in the SQL has exactly one value and none is bound without a placeholder.
			if ( job_id != "" && job_id != "0" ) {
				db_command.Parameters.AddWithValue ( "@job_id", job_id );
			}
			if ( technician_id != "" && technician_id != "0" ) {
				db_command.Parameters.AddWithValue ( "@technician_id", technician_id );
			}

			db_link.Open();

			SqliteDataReader query;
			query = db_command.ExecuteReader();

			// Both lists start with the same local ids in read order; the second is overwritten
			// slot by slot with the ids the send calls return, so index i pairs a local id with
			// its replacement.
			ArrayList record_id_array = new ArrayList ();
			ArrayList record_id_array_new = new ArrayList ();
			int server_id = 0;
			int count = 0;
			int record_index = 0;

			if (query.HasRows) {

				// Load the retrieved records into an array
				while (query.Read()) {
					record_id_array.Add ( System.Convert.ToString ( query[ "product_sub_barcode_id" ] ) );
					record_id_array_new.Add ( System.Convert.ToString ( query[ "product_sub_barcode_id" ] ) );
					count += 1;
				}
			}

			// The reader and connection are released before anything is sent, so the send loop and
			// the later updates run with no reader from this query left open.
			query.Close();
			query.Dispose();

			/*
			 * Close the database link
			 */

			db_link.Close();
			db_link.Dispose();

			/*
			 * Transmit the event records one at a time
			 */
			foreach (string product_sub_barcode_id in record_id_array) {			
				// Convert.ToInt32 throws on a non-numeric id; because every send finishes before
				// any local update, an exception here leaves all rows of this batch still flagged.
				server_id = SEND_product_sub_barcode_record ( System.Convert.ToInt32 ( product_sub_barcode_id ));
				record_id_array_new [record_index] = System.Convert.ToString ( server_id );
				record_index += 1;
			}

			/*
			 * Clean Up the temporary records
			 */
			count = 0;
			foreach (string product_sub_barcode_id in record_id_array) {			
				// A returned 0 leaves the row untouched and still flagged for the next run. For
				// example, local id 17 with a returned 5021 becomes id 5021 with record_syncronise
				// 0.
				if (System.Convert.ToString ( record_id_array_new[count] ) != "0") {
					execute_database_command ( "UPDATE bb_product_sub_barcode SET product_sub_barcode_id = " + record_id_array_new[count] + ", record_syncronise = 0 WHERE product_sub_barcode_id = " + record_id_array[count] + "" );
				}
				count += 1;
			}

		}

		/*
		 * Upload Part Record Records
		 */
		public static void UPLOAD_bb_product_sub_allocation_RECORDS ( string job_id, string technician_id)
		{
			// Same flow as the barcode upload, for allocation rows; "" or "0" for either argument
			// skips that filter, and both given combine with AND.
			String sql;

			SqliteConnection db_link;
			db_link = new SqliteConnection("Data Source=" + local_database_path ());

			sql = "SELECT bb_product_sub_allocation.product_sub_allocation_id FROM bb_product_sub_allocation WHERE record_syncronise = 1";

			if ( job_id != "" && job_id != "0" ) {
				sql = sql + " AND bb_product_sub_allocation.job_id = @job_id";
			}
			if ( technician_id != "" && technician_id != "0" ) {
				sql = sql + " AND bb_product_sub_allocation.technician_id = @technician_id";
			} 

			// Execute the query
			SqliteCommand db_command;
			db_command = new SqliteCommand(sql, db_link);

			if ( job_id != "" && job_id != "0" ) {
				db_command.Parameters.AddWithValue ( "@job_id", job_id );
			}
			if ( technician_id != "" && technician_id != "0" ) {
				db_command.Parameters.AddWithValue ( "@technician_id", technician_id );
			}

			db_link.Open();

			SqliteDataReader query;
			query = db_command.ExecuteReader();

			ArrayList record_id_array = new ArrayList ();
			ArrayList record_id_array_new = new ArrayList ();
			int server_id = 0;
			int count = 0;
			int record_index = 0;

			if (query.HasRows) {

				// Load the retrieved records into an array
				while (query.Read()) {
					record_id_array.Add ( System.Convert.ToString ( query[ "product_sub_allocation_id" ] ) );
					record_id_array_new.Add ( System.Convert.ToString ( query[ "product_sub_allocation_id" ] ) );
					count += 1;
				}
			}

			query.Close();
			query.Dispose();

			/*
			 * Close the database link
			 */

			db_link.Close();
			db_link.Dispose();

			/*
			 * Transmit the event records one at a time
			 */
			foreach (string product_sub_allocation_id in record_id_array) {			
				// The returned id is stored as a string so the clean-up loop can compare it with
				// "0" and place it straight into the UPDATE text.
				server_id = SEND_product_sub_allocation_record ( System.Convert.ToInt32 ( product_sub_allocation_id ));
				record_id_array_new [record_index] = System.Convert.ToString ( server_id );
				record_index += 1;
			}

			/*
			 * Clean Up the temporary records
			 */
			count = 0;
			foreach (string product_sub_allocation_id in record_id_array) {			
				// Only rows with a nonzero returned id get their key replaced and their flag
				// cleared; the rest stay pending.
				if (System.Convert.ToString ( record_id_array_new[count] ) != "0") {
					execute_database_command ( "UPDATE bb_product_sub_allocation SET product_sub_allocation_id = " + record_id_array_new[count] + ", record_syncronise = 0 WHERE product_sub_allocation_id = " + record_id_array[count] + "" );
				}
				count += 1;
			}

		}

		/*
		 * Upload Alarm Description Records
		 */
		public static void UPLOAD_bb_alarm_description_RECORDS ()
		{
			// Uploads every pending alarm description with no filter; a nonzero returned id
			// replaces alarm_id in the description row and in each alarm child table.
			String sql;

			SqliteConnection db_link;
			db_link = new SqliteConnection("Data Source=" + local_database_path ());

			sql = "SELECT bb_alarm_description.alarm_id FROM bb_alarm_description WHERE record_syncronise = 1";

			// Execute the query
			SqliteCommand db_command;
			db_command = new SqliteCommand(sql, db_link);

			db_link.Open();

			SqliteDataReader query;
			query = db_command.ExecuteReader();

			ArrayList record_id_array = new ArrayList ();
			ArrayList record_id_array_new = new ArrayList ();
			int server_id = 0;
			int count = 0;
			int record_index = 0;

			if (query.HasRows) {

				// Load the retrieved records into an array
				while (query.Read()) {
					record_id_array.Add ( System.Convert.ToString ( query[ "alarm_id" ] ) );
					record_id_array_new.Add ( System.Convert.ToString ( query[ "alarm_id" ] ) );
					count += 1;
				}
			}

			query.Close();
			query.Dispose();
			db_command.Dispose();
			db_link.Close();
			db_link.Dispose();

			/*
			 * Transmit the event records one at a time
			 */
			foreach (string alarm_id in record_id_array) {			
				// All sends complete before the rewrite loop starts, so the child-table updates
				// below only ever use ids that have already come back.
				server_id = SEND_alarm_description_record ( System.Convert.ToInt32 ( alarm_id ));
				record_id_array_new [record_index] = System.Convert.ToString ( server_id );
				record_index += 1;
			}

			/*
			 * Clean Up the temporary records
			 */
			record_index = 0;
			foreach (string alarm_id in record_id_array) {			
				// The description row's flag is cleared, but the child rows only get the new
				// alarm_id and keep their own record_syncronise, so the per-table uploads below
				// still pick them up and send the returned alarm id.
				if (System.Convert.ToString ( record_id_array_new[record_index] ) != "0") {
					execute_database_command ( "UPDATE bb_alarm_description SET alarm_id = " + record_id_array_new[record_index] + ", record_syncronise = 0 WHERE alarm_id = " + record_id_array[record_index] + "" );
					execute_database_command ( "UPDATE bb_alarm_area SET alarm_id = " + record_id_array_new[record_index] + " WHERE alarm_id = " + record_id_array[record_index] + "" );
					execute_database_command ( "UPDATE bb_alarm_user_list SET alarm_id = " + record_id_array_new[record_index] + " WHERE alarm_id = " + record_id_array[record_index] + "" );
					execute_database_command ( "UPDATE bb_alarm_opncls_list SET alarm_id = " + record_id_array_new[record_index] + " WHERE alarm_id = " + record_id_array[record_index] + "" );
					execute_database_command ( "UPDATE bb_alarm_user_opncls_list SET alarm_id = " + record_id_array_new[record_index] + " WHERE alarm_id = " + record_id_array[record_index] + "" );
					execute_database_command ( "UPDATE bb_alarm_area_list SET alarm_id = " + record_id_array_new[record_index] + " WHERE alarm_id = " + record_id_array[record_index] + "" );
					// The zone schedule column goes through move_local_id, named as a table.column
					// string, instead of a direct UPDATE statement.
					move_local_id ( record_id_array[record_index], record_id_array_new[record_index], "bb_alarm_zone_opncls_list.alarm_id" );
				}
				record_index += 1;
			}
		}

		/*
		 * Upload bb_alarm_user_list_RECORDS
		 */
		public static void UPLOAD_bb_alarm_user_list_RECORDS ( string alarm_id ) 
		{
			// Figure out any records that we have to Transmit
			String sql;
			
			// Uploads pending alarm user rows, keyed by alarm_id plus alarm_user_number; only ""
			// drops the alarm filter, so "0" filters on alarm 0, unlike the job uploads above.
			SqliteConnection db_link;
			db_link = new SqliteConnection("Data Source=" + local_database_path ());

			sql = "SELECT bb_alarm_user_list.alarm_id, bb_alarm_user_list.alarm_user_number FROM bb_alarm_user_list WHERE record_syncronise = 1";

			if ( alarm_id != "" ) {
				sql = sql + " AND bb_alarm_user_list.alarm_id = @alarm_id";
			} 

			// Execute the query
			SqliteCommand db_command;
			db_command = new SqliteCommand(sql, db_link);

			if ( alarm_id != "" ) {
				db_command.Parameters.AddWithValue ( "@alarm_id", alarm_id );
			}

			db_link.Open();

			SqliteDataReader query;
			query = db_command.ExecuteReader();

			// Parallel lists: index i holds the alarm_id and the user number of the i-th row read,
			// and count walks them in step inside the send loop.
			ArrayList record_id_array = new ArrayList ();
			ArrayList record_number_array = new ArrayList ();
		
			int count = 0;

			if (query.HasRows) {

				// Load the retrieved records into an array
				while (query.Read()) {
					record_id_array.Add ( System.Convert.ToString ( query[ "alarm_id" ] ) );
					record_number_array.Add ( System.Convert.ToString ( query[ "alarm_user_number" ] ) );
				}
			}

			query.Close();
			query.Dispose();

			/*
			 * Close the database link
			 */

			db_command.Dispose();
			db_link.Close();
			db_link.Dispose();
			

			/*
			 * Transmit the event records one at a time
			 */

			foreach (string alrm_id in record_id_array) {			
				// A row the server took is no longer pending.
				if (SEND_alarm_user_record ( System.Convert.ToInt32 ( alrm_id ), System.Convert.ToInt32 ( record_number_array[count] )) != 0) {
					// The keys stay as they are; only the flag is cleared, matching on both
					// columns so other users of the same alarm are left pending.
					execute_parameter_command ( "UPDATE bb_alarm_user_list SET record_syncronise = 0 WHERE alarm_id = @alarm_id AND alarm_user_number = @alarm_user_number", new SqliteParameter ( "@alarm_id", alrm_id ), new SqliteParameter ( "@alarm_user_number", record_number_array[count] ) );
				}
				count += 1;
			}
		}

		/*
		 * Upload bb_alarm_opncls_list_RECORDS
		 */
		public static void UPLOAD_bb_alarm_opncls_list_RECORDS ( string alarm_id ) 
		{
			// Figure out any records that we have to Transmit
			String sql;

			// Uploads pending bb_alarm_opncls_list rows, keyed by alarm_id and alarm_opncls_id,
			// for one alarm or, when given "", for all alarms.
			SqliteConnection db_link;
			db_link = new SqliteConnection("Data Source=" + local_database_path ());

			sql = "SELECT bb_alarm_opncls_list.alarm_id, bb_alarm_opncls_list.alarm_opncls_id FROM bb_alarm_opncls_list WHERE record_syncronise = 1";

			if ( alarm_id != "" ) {
				sql = sql + " AND bb_alarm_opncls_list.alarm_id = @alarm_id";
			} 

			// Execute the query
			SqliteCommand db_command;
			db_command = new SqliteCommand(sql, db_link);

			if ( alarm_id != "" ) {
				db_command.Parameters.AddWithValue ( "@alarm_id", alarm_id );
			}

			db_link.Open();

			SqliteDataReader query;
			query = db_command.ExecuteReader();

			ArrayList record_id_array = new ArrayList ();
			ArrayList record_number_array = new ArrayList ();
		
			int count = 0;

			if (query.HasRows) {

				// Load the retrieved records into an array
				while (query.Read()) {
					// alarm_id and alarm_opncls_id are read into parallel lists so each send and
					// update can rebuild the two-column key of its row.
					record_id_array.Add ( System.Convert.ToString ( query[ "alarm_id" ] ) );
					record_number_array.Add ( System.Convert.ToString ( query[ "alarm_opncls_id" ] ) );
				}
			}

			query.Close();
			query.Dispose();

			/*
			 * Close the database link
			 */

			db_command.Dispose();
			db_link.Close();
			db_link.Dispose();

			/*
			 * Transmit the event records one at a time
			 */

			foreach (string alrm_id in record_id_array) {			
				// The server's id replaces the temporary one, here and in the user schedules that
				// point at it; 0 leaves the row pending.
				int alarm_opncls_id = SEND_alarm_opncls_record ( System.Convert.ToInt32 ( alrm_id ), System.Convert.ToInt32 ( record_number_array[count] ));
				if (alarm_opncls_id != 0) {
					// The WHERE uses the local alarm_opncls_id together with alarm_id, so equal
					// local numbers under different alarms stay apart. For example, alarm 40,
					// local id 2 and a returned 311 turn the row into (40, 311) with flag 0.
					execute_parameter_command ( "UPDATE bb_alarm_opncls_list SET alarm_opncls_id = @server_id, record_syncronise = 0 WHERE alarm_id = @alarm_id AND alarm_opncls_id = @local_id", new SqliteParameter ( "@server_id", alarm_opncls_id ), new SqliteParameter ( "@alarm_id", alrm_id ), new SqliteParameter ( "@local_id", record_number_array[count] ) );
					// References in the user schedule table are moved only after this row has been
					// rewritten, and only when the send returned a nonzero id.
					move_local_id ( record_number_array[count], alarm_opncls_id, "bb_alarm_user_opncls_list.alarm_opncls_id" );
				}
				count += 1;
			}
		}

		/*
		 * Upload bb_alarm_user_opncls_list_RECORDS
		 */
		public static void UPLOAD_bb_alarm_user_opncls_list_RECORDS ( string alarm_id ) 
		{
			// Figure out any records that we have to Transmit
			String sql;
			
			// Uploads pending bb_alarm_user_opncls_list rows for one alarm or, with "", for all; a
			// nonzero returned id replaces alarm_user_opncls_id.
			SqliteConnection db_link;
			db_link = new SqliteConnection("Data Source=" + local_database_path ());

			sql = "SELECT bb_alarm_user_opncls_list.alarm_id, bb_alarm_user_opncls_list.alarm_user_opncls_id FROM bb_alarm_user_opncls_list WHERE record_syncronise = 1";

			if ( alarm_id != "" ) {
				sql = sql + " AND bb_alarm_user_opncls_list.alarm_id = @alarm_id";
			} 

			// Execute the query
			SqliteCommand db_command;
			db_command = new SqliteCommand(sql, db_link);

			if ( alarm_id != "" ) {
				db_command.Parameters.AddWithValue ( "@alarm_id", alarm_id );
			}

			db_link.Open();

			SqliteDataReader query;
			query = db_command.ExecuteReader();

			ArrayList record_id_array = new ArrayList ();
			ArrayList record_number_array = new ArrayList ();
		
			int count = 0;

			if (query.HasRows) {

				// Load the retrieved records into an array
				while (query.Read()) {
					// The two lists are filled in step, so list position pairs each alarm_id with
					// the local alarm_user_opncls_id read from the same row.
					record_id_array.Add ( System.Convert.ToString ( query[ "alarm_id" ] ) );
					record_number_array.Add ( System.Convert.ToString ( query[ "alarm_user_opncls_id" ] ) );
				}
			}

			query.Close();
			query.Dispose();

			/*
			 * Close the database link
			 */

			db_command.Dispose();
			db_link.Close();
			db_link.Dispose();

			/*
			 * Transmit the event records one at a time
			 */

			foreach (string alrm_id in record_id_array) {			
				int alarm_user_opncls_id = SEND_alarm_user_opncls_record ( System.Convert.ToInt32 ( alrm_id ), System.Convert.ToInt32 ( record_number_array[count] ));
				if (alarm_user_opncls_id != 0) {
					// Matching on alarm_id plus the local id limits the rewrite to this one row;
					// no other table is changed by this method.
					execute_parameter_command ( "UPDATE bb_alarm_user_opncls_list SET alarm_user_opncls_id = @server_id, record_syncronise = 0 WHERE alarm_id = @alarm_id AND alarm_user_opncls_id = @local_id", new SqliteParameter ( "@server_id", alarm_user_opncls_id ), new SqliteParameter ( "@alarm_id", alrm_id ), new SqliteParameter ( "@local_id", record_number_array[count] ) );
				}
				count += 1;
			}
		}


		/*
		 * Upload bb_alarm_area_RECORDS
		 */
		public static void UPLOAD_bb_alarm_area_RECORDS ( string alarm_id ) 
		{
			// Figure out any records that we have to Transmit
			String sql;

			// Uploads pending bb_alarm_area rows for one alarm or all; like the user list, it
			// keeps the local keys and only clears the flag when the send returns nonzero.
			SqliteConnection db_link;
			db_link = new SqliteConnection("Data Source=" + local_database_path ());

			sql = "SELECT bb_alarm_area.alarm_id, bb_alarm_area.record_number FROM bb_alarm_area WHERE record_syncronise = 1";

			if ( alarm_id != "" ) {
				sql = sql + " AND bb_alarm_area.alarm_id = @alarm_id";
			} 

			// Execute the query
			SqliteCommand db_command;
			db_command = new SqliteCommand(sql, db_link);

			if ( alarm_id != "" ) {
				db_command.Parameters.AddWithValue ( "@alarm_id", alarm_id );
			}

			db_link.Open();

			SqliteDataReader query;
			query = db_command.ExecuteReader();

			ArrayList record_id_array = new ArrayList ();
			ArrayList record_number_array = new ArrayList ();
		
			int count = 0;

			if (query.HasRows) {

				// Load the retrieved records into an array
				while (query.Read()) {
					record_id_array.Add ( System.Convert.ToString ( query[ "alarm_id" ] ) );
					// record_number is held as a string and converted back to int only for the
					// send call; the update binds the string form.
					record_number_array.Add ( System.Convert.ToString ( query[ "record_number" ] ) );
				}
			}

			query.Close();
			query.Dispose();

			/*
			 * Close the database link
			 */

			db_command.Dispose();
			db_link.Close();
			db_link.Dispose();

			/*
			 * Transmit the event records one at a time
			 */

			foreach (string alrm_id in record_id_array) {			
				// Area rows are keyed by alarm id and record number.
				if (SEND_alarm_area_record ( System.Convert.ToInt32 ( alrm_id ), System.Convert.ToInt32 ( record_number_array[count] )) != 0) {
					execute_parameter_command ( "UPDATE bb_alarm_area SET record_syncronise = 0 WHERE alarm_id = @alarm_id AND record_number = @record_number", new SqliteParameter ( "@alarm_id", alrm_id ), new SqliteParameter ( "@record_number", record_number_array[count] ) );
				}
				count += 1;
			}
		}


		/*
		 * Upload Site Quote Description Records
		 */
		public static void UPLOAD_bb_site_quote_description_RECORDS ()
		{
			// Uploads every pending site quote, then, for each quote with a nonzero returned id,
			// rewrites it and its dependants and uploads those dependants straight away.
			String sql;

			SqliteConnection db_link;
			db_link = new SqliteConnection("Data Source=" + local_database_path ());

			sql = "SELECT bb_site_quote_description.customer_quote_id FROM bb_site_quote_description WHERE record_syncronise = 1";

			// Execute the query
			SqliteCommand db_command;
			db_command = new SqliteCommand(sql, db_link);

			db_link.Open();

			SqliteDataReader query;
			query = db_command.ExecuteReader();

			ArrayList record_id_array = new ArrayList ();
			ArrayList record_id_array_new = new ArrayList ();
			int server_id = 0;
			int count = 0;
			int record_index = 0;

			if (query.HasRows) {

				// Load the retrieved records into an array
				while (query.Read()) {
					record_id_array.Add ( System.Convert.ToString ( query[ "customer_quote_id" ] ) );
					record_id_array_new.Add ( System.Convert.ToString ( query[ "customer_quote_id" ] ) );
					count += 1;
				}
			}

			query.Close();
			query.Dispose();
			db_command.Dispose();
			db_link.Close();
			db_link.Dispose();

			/*
			 * Transmit the event records one at a time
			 */
			foreach (string site_quote_description_id in record_id_array) {			
				// Each quote is sent on its own; the nested uploads for its dependants wait until
				// the clean-up loop below.
				server_id = SEND_site_quote_description_record ( System.Convert.ToInt32 ( site_quote_description_id ));
				record_id_array_new [record_index] = System.Convert.ToString ( server_id );
				record_index += 1;
			}

			/*
			 * Clean Up the temporary records
			 */
			record_index = 0;
			foreach (string site_quote_description_id in record_id_array) {			
				if (System.Convert.ToString ( record_id_array_new[record_index] ) != "0") {
					// to_email_quote is reset to 0 in the same statement that replaces the key and
					// clears the flag.
					execute_database_command ( "UPDATE bb_site_quote_description SET customer_quote_id = " + record_id_array_new[record_index] + ", record_syncronise = 0, to_email_quote = 0 WHERE customer_quote_id = " + record_id_array[record_index] + "" );
					// Product links, sales schedules and job issues get the new quote id before
					// the nested uploads run, because those uploads filter by quote id and would
					// find nothing under the old local value.
					execute_database_command ( "UPDATE bb_quote_product_link SET quote_id = " + record_id_array_new[record_index] + " WHERE quote_id = " + record_id_array[record_index] + "" );
					execute_database_command ( "UPDATE bb_sales_schedule SET quote_id = " + record_id_array_new[record_index] + " WHERE quote_id = " + record_id_array[record_index] + "" );
					execute_database_command ( "UPDATE bb_job_description_issue SET customer_quote_id = " + record_id_array_new[record_index] + " WHERE customer_quote_id = " + record_id_array[record_index] + "" );
					// The byte returned by the product link upload is not used here. The issue
					// upload gets "" for the job, so it is narrowed by this quote id alone.
					UPLOAD_bb_quote_product_link_RECORDS ( System.Convert.ToString ( record_id_array_new[record_index] ) );
					UPLOAD_bb_job_description_issue_RECORDS ( "", System.Convert.ToString ( record_id_array_new[record_index] ) );
				}
				record_index += 1;
			}
		}

		/*
		 * Upload Quote Product Link Records
		 */
		public static byte UPLOAD_bb_quote_product_link_RECORDS ( string quote_id_txt)
		{
			// Figure out any records that we have to Transmit
			String sql;

			// Returns 1 unless some sent row came back with id 0; with no pending rows the loops
			// do nothing and it returns 1.
			Byte record_success;
			record_success = 1;
			
			SqliteConnection db_link;
			db_link = new SqliteConnection("Data Source=" + local_database_path ());

			sql = "SELECT bb_quote_product_link.quote_product_id FROM bb_quote_product_link WHERE record_syncronise = 1";

			// An empty quote id uploads the pending links of every quote.
			if ( quote_id_txt != "" ) {
				sql = sql + " AND bb_quote_product_link.quote_id = @quote_id";
			} 

			// Execute the query
			SqliteCommand db_command;
			db_command = new SqliteCommand(sql, db_link);

			if ( quote_id_txt != "" ) {
				db_command.Parameters.AddWithValue ( "@quote_id", quote_id_txt );
			}

			db_link.Open();

			SqliteDataReader query;
			query = db_command.ExecuteReader();

			ArrayList record_id_array = new ArrayList ();
			ArrayList record_id_array_new = new ArrayList ();
			int quote_product_id = 0;
			int count = 0;
			int record_index = 0;

			if (query.HasRows) {

				// Load the retrieved records into an array
				while (query.Read()) {
					record_id_array.Add ( System.Convert.ToString ( query[ "quote_product_id" ] ) );
					record_id_array_new.Add ( System.Convert.ToString ( query[ "quote_product_id" ] ) );
					// Writes one R per row read to the console, and ...Finished once at least one
					// row was read.
					Console.Write("R");
					count += 1;
				}
				Console.WriteLine("...Finished");
			}

			query.Close();
			query.Dispose();
			db_command.Dispose();
			db_link.Close();
			db_link.Dispose();

			/*
			 * Transmit the event records one at a time
			 */
			foreach (string quote_product_link_id in record_id_array) {			
				quote_product_id = SEND_quote_product_link_record ( System.Convert.ToInt32 ( quote_product_link_id ));
				record_id_array_new [record_index] = System.Convert.ToString ( quote_product_id );
				record_index += 1;
			}

			/*
			 * Clean Up the temporary records
			 */
			record_index = 0;
			foreach (string quote_product_link_id in record_id_array) {			
				// A failed row is left flagged and turns the return value to 0, but the loop still
				// goes on to the remaining rows.
				if (System.Convert.ToString ( record_id_array_new[record_index] ) != "0" && System.Convert.ToString ( record_id_array_new[record_index] ) != "") {
					execute_database_command ( "UPDATE bb_quote_product_link SET quote_product_id = " + record_id_array_new[record_index] + ", record_syncronise = 0 WHERE quote_product_id = " + record_id_array[record_index] + "" );
				} else {
					record_success = 0;
				}
				record_index += 1;
			}

			return record_success;

		}

		/*
		 * Upload Job Service Product Link Records
		 */
		public static byte UPLOAD_bb_job_service_sub_product_link_RECORDS ( string job_id_txt)
		{
			// Figure out any records that we have to Transmit
			String sql;

			// Same return value rule as the quote product link upload: 1 unless some row's
			// returned id is 0, and 1 when nothing is pending.
			Byte record_success;
			record_success = 1;

			SqliteConnection db_link;
			db_link = new SqliteConnection("Data Source=" + local_database_path ());

			sql = "SELECT bb_job_service_sub_product_link.job_service_sub_product_id FROM bb_job_service_sub_product_link WHERE record_syncronise = 1";

			// The job filter is added only for a non-empty id; "0" is not special here and filters
			// on job 0.
			if ( job_id_txt != "" ) {
				sql = sql + " AND bb_job_service_sub_product_link.job_id = @job_id";
			} 

			// Execute the query
			SqliteCommand db_command;
			db_command = new SqliteCommand(sql, db_link);

			if ( job_id_txt != "" ) {
				db_command.Parameters.AddWithValue ( "@job_id", job_id_txt );
			}

			db_link.Open();

			SqliteDataReader query;
			query = db_command.ExecuteReader();

			ArrayList record_id_array = new ArrayList ();
			ArrayList record_id_array_new = new ArrayList ();
			int job_product_id = 0;
			int count = 0;
			int record_index = 0;

			if (query.HasRows) {

				// Load the retrieved records into an array
				while (query.Read()) {
					record_id_array.Add ( System.Convert.ToString ( query[ "job_service_sub_product_id" ] ) );
					record_id_array_new.Add ( System.Convert.ToString ( query[ "job_service_sub_product_id" ] ) );
					Console.Write("R");
					count += 1;
				}
				Console.WriteLine("...Finished");
			}

			query.Close();
			query.Dispose();
			db_command.Dispose();
			db_link.Close();
			db_link.Dispose();

			/*
			 * Transmit the event records one at a time
			 */
			foreach (string job_service_product_link_id in record_id_array) {			
				job_product_id = SEND_job_service_sub_product_link_RECORD ( System.Convert.ToInt32 ( job_service_product_link_id ));
				record_id_array_new [record_index] = System.Convert.ToString ( job_product_id );
				record_index += 1;
			}

			/*
			 * Clean Up the temporary records
			 */
			record_index = 0;
			foreach (string job_service_product_link_id in record_id_array) {			
				// A successful row takes the returned id as its job_service_sub_product_id and is
				// unflagged; any other row sets the result to 0.
				if (System.Convert.ToString ( record_id_array_new[record_index] ) != "0" && System.Convert.ToString ( record_id_array_new[record_index] ) != "") {
					execute_database_command ( "UPDATE bb_job_service_sub_product_link SET job_service_sub_product_id = " + record_id_array_new[record_index] + ", record_syncronise = 0 WHERE job_service_sub_product_id = " + record_id_array[record_index] + "" );
				} else {
					record_success = 0;
				
				}
				record_index += 1;
			}

			return record_success;

		}

		/*
		 * Upload Site Description Records
		 */
		public static void UPLOAD_bb_site_description_RECORDS ()
		{
			// Uploads every pending site; a nonzero returned id replaces site_id in the site row
			// and in each listed column that refers to a site.
			String sql;

			SqliteConnection db_link;
			db_link = new SqliteConnection("Data Source=" + local_database_path ());

			sql = "SELECT bb_site_description.site_id FROM bb_site_description WHERE record_syncronise = 1";

			// Execute the query
			SqliteCommand db_command;
			db_command = new SqliteCommand(sql, db_link);

			db_link.Open();

			SqliteDataReader query;
			query = db_command.ExecuteReader();

			ArrayList record_id_array = new ArrayList ();
			ArrayList record_id_array_new = new ArrayList ();
			int server_id = 0;
			int count = 0;
			int record_index = 0;

			if (query.HasRows) {

				// Load the retrieved records into an array
				while (query.Read()) {
					record_id_array.Add ( System.Convert.ToString ( query[ "site_id" ] ) );
					record_id_array_new.Add ( System.Convert.ToString ( query[ "site_id" ] ) );
					count += 1;
				}
			}

			query.Close();
			query.Dispose();
			db_command.Dispose();
			db_link.Close();
			db_link.Dispose();

			/*
			 * Transmit the event records one at a time
			 */
			foreach (string site_description_id in record_id_array) {			
				server_id = SEND_site_description_record ( System.Convert.ToInt32 ( site_description_id ));
				record_id_array_new [record_index] = System.Convert.ToString ( server_id );
				record_index += 1;
			}

			/*
			 * Clean Up the temporary records
			 */
			record_index = 0;
			foreach (string site_description_id in record_id_array) {			
				if (System.Convert.ToString ( record_id_array_new[record_index] ) != "0") {
					// The new id is bound from the list and the old one from the loop variable.
					// The column list below includes bb_site_description.invoice_site_id, so other
					// sites that name this one as their invoice site follow the new id too.
					execute_parameter_command ( "UPDATE bb_site_description SET site_id = @new_site_id, record_syncronise = 0 WHERE site_id = @site_id", new SqliteParameter ( "@new_site_id", record_id_array_new[record_index] ), new SqliteParameter ( "@site_id", site_description_id ) );
					// Every local row that holds the temporary site id moves to the server id.
					move_local_id ( site_description_id, record_id_array_new[record_index], "bb_area_description.site_id", "bb_job_description.site_id", "bb_job_description_issue.site_id",
						"bb_alarm_description.site_id", "bb_automated_alarm_message_person.site_id", "bb_file_site.site_id", "bb_generic_schedule.site_id", "bb_generic_schedule_employee.site_id",
						"bb_incident_description.site_id", "bb_quote_invoice_methods.site_id", "bb_sales_schedule.site_id", "bb_sales_schedule_employee.site_id", "bb_site_person.site_id",
						"bb_super_note_site.site_id", "bb_site_quote_description.customer_quote_site_id", "bb_job_payment_method.payment_site_id", "bb_quote_invoice_methods.payment_site_id",
						"bb_site_description.invoice_site_id" );
				}
				record_index += 1;
			}
		}

		/*
		 * Upload Job Description Records
		 */
		public static void UPLOAD_bb_job_description_RECORDS ()
		{
			// Uploads every pending job; a nonzero returned id replaces job_id in the job row and
			// in each listed job column.
			String sql;

			SqliteConnection db_link;
			db_link = new SqliteConnection("Data Source=" + local_database_path ());

			sql = "SELECT bb_job_description.job_id FROM bb_job_description WHERE record_syncronise = 1";

			// Execute the query
			SqliteCommand db_command;
			db_command = new SqliteCommand(sql, db_link);

			db_link.Open();

			SqliteDataReader query;
			query = db_command.ExecuteReader();

			ArrayList record_id_array = new ArrayList ();
			ArrayList record_id_array_new = new ArrayList ();
			int job_id = 0;
			int count = 0;
			int record_index = 0;

			if (query.HasRows) {

				// Load the retrieved records into an array
				while (query.Read()) {
					record_id_array.Add ( System.Convert.ToString ( query[ "job_id" ] ) );
					record_id_array_new.Add ( System.Convert.ToString ( query[ "job_id" ] ) );
					count += 1;
				}
			}

			query.Close();
			query.Dispose();
			db_command.Dispose();
			db_link.Close();
			db_link.Dispose();

			/*
			 * Transmit the event records one at a time
			 */
			foreach (string job_description_id in record_id_array) {			
				// As elsewhere, all jobs are sent first and rewritten afterwards, so a failing
				// send leaves every job of this batch flagged.
				job_id = SEND_job_description_record ( System.Convert.ToInt32 ( job_description_id ));
				record_id_array_new [record_index] = System.Convert.ToString ( job_id );
				record_index += 1;
			}

			/*
			 * Clean Up the temporary records
			 */
			record_index = 0;
			foreach (string job_description_id in record_id_array) {			
				if (System.Convert.ToString ( record_id_array_new[record_index] ) != "0") {
					// The listed columns include the sub-barcode and sub-allocation job_id, so the
					// job-filtered uploads at the top of this file find those rows under the new
					// job id once this has run.
					execute_database_command ( "UPDATE bb_job_description SET job_id = " + record_id_array_new[record_index] + ", record_syncronise = 0 WHERE job_id = " + record_id_array[record_index] + "" );
					// Every local row that holds the temporary job id moves to the server id.
					move_local_id ( job_description_id, record_id_array_new[record_index], "bb_job_description_issue.job_id", "bb_job_service_sub_product_link.job_id", "bb_product_sub_required.job_id",
						"bb_product_sub_jobs.job_id", "bb_product_sub_barcode.job_id", "bb_product_sub_allocation.job_id", "bb_job_schedule.job_id", "bb_job_schedule_employee.job_id",
						"bb_file_job.job_id", "bb_super_note_job.job_id", "bb_site_quote_description.job_id", "bb_alarm_description.job_id", "bb_quote_invoice_methods.job_id",
						"bb_job_payment_method.payment_job_id" );
				}
				record_index += 1;
			}
		}

		/*
		 * Upload Job Description Issue Records
		 */
		public static void UPLOAD_bb_job_description_issue_RECORDS ( string job_id_txt, string quote_id_txt)
		{
			// Figure out any records that we have to Transmit
			String sql;
			
			// Uploads pending job issues, narrowed by job id, by quote id, by both combined with
			// AND, or by neither when both are "".
			SqliteConnection db_link;
			db_link = new SqliteConnection("Data Source=" + local_database_path ());

			sql = "SELECT bb_job_description_issue.job_issue_id FROM bb_job_description_issue WHERE record_syncronise = 1";

			if ( job_id_txt != "" ) {
				sql = sql + " AND bb_job_description_issue.job_id = @job_id";
			} 

			if ( quote_id_txt != "" ) {
				sql = sql + " AND bb_job_description_issue.customer_quote_id = @quote_id";
			} 

			// Execute the query
			SqliteCommand db_command;
			db_command = new SqliteCommand(sql, db_link);

			// Each parameter is bound only when its clause was appended, keeping placeholders and
			// values matched for all four filter combinations.
			if ( job_id_txt != "" ) {
				db_command.Parameters.AddWithValue ( "@job_id", job_id_txt );
			}

			if ( quote_id_txt != "" ) {
				db_command.Parameters.AddWithValue ( "@quote_id", quote_id_txt );
			}

			db_link.Open();

			SqliteDataReader query;
			query = db_command.ExecuteReader();

			ArrayList record_id_array = new ArrayList ();
			ArrayList record_id_array_new = new ArrayList ();
			int job_issue_id = 0;
			int count = 0;
			int record_index = 0;

			if (query.HasRows) {

				// Load the retrieved records into an array
				while (query.Read()) {
					record_id_array.Add ( System.Convert.ToString ( query[ "job_issue_id" ] ) );
					record_id_array_new.Add ( System.Convert.ToString ( query[ "job_issue_id" ] ) );
					count += 1;
				}
			}

			query.Close();
			query.Dispose();
			db_command.Dispose();
			db_link.Close();
			db_link.Dispose();

			/*
			 * Transmit the event records one at a time
			 */
			foreach (string job_issue_id_txt in record_id_array) {			
				// Each issue is sent on its own and the returned id is kept in the matching slot
				// of the second list.
				job_issue_id = SEND_job_description_issue_record ( System.Convert.ToInt32 ( job_issue_id_txt ));
				record_id_array_new [record_index] = System.Convert.ToString ( job_issue_id );
				record_index += 1;
			}


			/*
			 * Clean Up the temporary records
			 */

			record_index = 0;
			foreach (string job_issue_id_txt in record_id_array) {			
				// Only the issue's own key and flag change; no other table is rewritten by this
				// method.
				if (System.Convert.ToString ( record_id_array_new[record_index] ) != "0") {
					execute_database_command ( "UPDATE bb_job_description_issue SET job_issue_id = " + record_id_array_new[record_index] + ", record_syncronise = 0 WHERE job_issue_id = " + record_id_array[record_index] + "" );
				}
				record_index += 1;
			}
		}
	}
}
