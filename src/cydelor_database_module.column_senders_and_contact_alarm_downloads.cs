using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Mono.Data.Sqlite;

namespace WelroTo
{
	public partial class cydelor_database_module
	{
		/* SYNCRONISATION PROCEDURES: each posts its local row(s) with every column of the table */
		public static int SEND_file_record (int file_id)
		{
			return SEND_local_records ("insert_file_record_xml.php", "bb_file_description", "file_id", "file_id = @id", file_id);
		}

		public static int SEND_alarm_description_record (int alarm_id)
		{
			return SEND_local_records ("insert_alarm_record_xml.php", "bb_alarm_description", "alarm_id", "alarm_id = @id", alarm_id);
		}

		public static int SEND_alarm_user_record (int alarm_id, int alarm_user_number)
		{
			return SEND_local_records ("insert_alarm_user_record_xml.php", "bb_alarm_user_list", "alarm_id", "alarm_id = @id AND alarm_user_number = @number", alarm_id, alarm_user_number);
		}

		public static int SEND_alarm_area_record (int alarm_id, int record_number)
		{
			return SEND_local_records ("insert_alarm_area_record_xml.php", "bb_alarm_area", "alarm_id", "alarm_id = @id AND record_number = @number", alarm_id, record_number);
		}

		public static int SEND_site_description_record (int site_id)
		{
			return SEND_local_records ("insert_site_record_xml.php", "bb_site_description", "site_id", "site_id = @id", site_id);
		}

		public static int SEND_job_description_record (int job_id)
		{
			return SEND_local_records ("insert_job_record_xml.php", "bb_job_description", "job_id", "job_id = @id", job_id);
		}

		public static int SEND_super_note_description_record (int super_note_id)
		{
			return SEND_local_records ("insert_super_note_record_xml.php", "bb_super_note_description", "super_note_id", "super_note_id = @id", super_note_id);
		}

		public static int SEND_super_note_site_records (int super_note_id)
		{
			return SEND_local_records ("insert_super_note_site_record_xml.php", "bb_super_note_site", "super_note_site_id", "super_note_id = @id", super_note_id);
		}

		public static int SEND_super_note_person_records (int super_note_id)
		{
			return SEND_local_records ("insert_super_note_person_record_xml.php", "bb_super_note_person", "super_note_person_id", "super_note_id = @id", super_note_id);
		}

		public static int SEND_super_note_job_records (int super_note_id)
		{
			return SEND_local_records ("insert_super_note_job_record_xml.php", "bb_super_note_job", "super_note_job_id", "super_note_id = @id", super_note_id);
		}

		public static int SEND_super_note_sales_schedule_records (int super_note_id)
		{
			return SEND_local_records ("insert_super_note_sales_schedule_record_xml.php", "bb_super_note_sales_schedule", "super_note_sales_schedule_id", "super_note_id = @id", super_note_id);
		}

		// The message's text row, under the same id, is posted with it.
		public static int SEND_privmsgs_record (int privmsgs_id)
		{
			return SEND_local_records ("insert_privmsgs_record_xml.php", "bb_privmsgs LEFT JOIN bb_privmsgs_text ON privmsgs_text_id = privmsgs_id", "privmsgs_id", "privmsgs_id = @id", privmsgs_id);
		}

		/// <summary>
		/// Posts each row of the table that the condition selects, every column under its own name
		/// (the first table's where two share a name; bytes as base64), query_mode "1" for a
		/// negative key and "2" otherwise. Returns the server's id from &lt;OK&gt; for a new row
		/// waiting to sync (link rows, which have no flag, always are), the key for an update the
		/// server took, and 0 when there is no reply; with several rows, the last row's answer.
		/// </summary>
		private static int SEND_local_records (string server_script, string table_name, string key_column, string condition, int id, int number = 0)
		{
			int return_int = 0;
			var rows = new List<Dictionary<string, object>> ();
			using (SqliteConnection connection = new SqliteConnection ("Data Source=" + local_database_path ()))
			using (SqliteCommand select_command = new SqliteCommand ("SELECT * FROM " + table_name + " WHERE " + condition, connection)) {
				select_command.Parameters.AddWithValue ("@id", id);
				select_command.Parameters.AddWithValue ("@number", number);
				connection.Open ();
				using (SqliteDataReader reader = select_command.ExecuteReader ()) {
					while (reader.Read ()) {
						var row = new Dictionary<string, object> ();
						for (int column = 0; column < reader.FieldCount; column++)
							if (!row.ContainsKey (reader.GetName (column)))
								row [reader.GetName (column)] = reader.GetValue (column);
						rows.Add (row);
					}
				}
			}

			foreach (Dictionary<string, object> row in rows) {
				int record_id = Convert.ToInt32 (row [key_column]);
				string query_mode = record_id < 0 ? "1" : "2";
				string post_content_string = "&query_mode=" + query_mode;
				foreach (KeyValuePair<string, object> field in row) {
					string value = field.Value is byte[] ? Convert.ToBase64String ((byte[])field.Value) : Convert.ToString (field.Value);
					post_content_string += "&" + field.Key + "=" + cydelor_module.check_post_string (value, 0);
				}
				string return_string = SEND_cydelor_web_request (server_script, post_content_string, false);
				return_int = sent_record_id (return_string, (!row.ContainsKey ("record_syncronise") || Convert.ToString (row ["record_syncronise"]) == "1") && query_mode == "1", record_id);
			}
			return return_int;
		}

		/// <summary>
		/// What a sender hands back for the server's reply: the id in &lt;OK&gt; for a new row waiting
		/// to sync, the record's own id for an update the server took, 0 when there is no reply.
		/// </summary>
		private static int sent_record_id (string return_string, bool new_pending_row, int record_id)
		{
			int return_int = 0;
			if (return_string == "") {
				return_int = 0;
			} else if (new_pending_row) {
				try {
					XmlDocument response_doc = new XmlDocument ();
					response_doc.LoadXml (return_string);
					foreach (XmlNode node in response_doc.GetElementsByTagName ("OK"))
						return_int = Convert.ToInt32 (node.InnerText.Trim ());
				} catch (Exception ex) {
					Console.WriteLine (ex);
					return_int = 0;
				}
			} else {
				return_int = return_string.Contains ("OK") ? record_id : 0;
			}
			return return_int;
		}

		/* DOWNLOADS: the reply holds one element per record, named after its local table, with one
		   element per column */
		public static int GET_site_contact_records (int site_id, int sync_date)
		{
			return GET_local_records ("site_contacts_xml.php", "&site_id=" + site_id + "&sync_date=" + sync_date);
		}

		public static int GET_contact_records (int person_id, int sync_date)
		{
			return GET_local_records ("contact_details_xml.php", "&person_id=" + person_id + "&sync_date=" + sync_date);
		}

		public static int GET_site_area_description_RECORDS (string site_id)
		{
			return GET_local_records ("site_areas_xml.php", "&site_id=" + cydelor_module.check_post_string (site_id, 0));
		}

		public static int GET_site_alarm_RECORDS (int site_id, int sync_date)
		{
			return GET_local_records ("site_alarms_xml.php", "&site_id=" + site_id + "&sync_date=" + sync_date);
		}

		public static int GET_automated_alarm_message_person_RECORDS (string site_id)
		{
			return GET_local_records ("automated_alarm_message_persons_xml.php", "&site_id=" + cydelor_module.check_post_string (site_id, 0));
		}

		// Tables without a primary key, and the columns that name one of their rows.
		private static readonly Dictionary<string, string[]> record_keys = new Dictionary<string, string[]> {
			{ "bb_alarm_area", new[] { "alarm_id", "record_number" } },
			{ "bb_alarm_area_list", new[] { "alarm_id", "alarm_area_id" } },
			{ "bb_alarm_user_list", new[] { "alarm_id", "alarm_user_number" } },
		};

		/// <summary>
		/// Posts the filters to the script and stores each record of the reply in its local table,
		/// marked synced, updating the row with the same key or inserting it, all in one
		/// transaction. Returns the number of records stored, 0 when there is no reply or it can't be stored.
		/// </summary>
		private static int GET_local_records (string server_script, string post_fields)
		{
			int record_count = 0;
			string response = SEND_cydelor_web_request (server_script, post_fields, false);
			if (response == "")
				return 0;
			try {
				XmlDocument response_doc = new XmlDocument ();
				response_doc.LoadXml (response);
				using (SqliteConnection connection = new SqliteConnection ("Data Source=" + local_database_path ())) {
					connection.Open ();
					using (SqliteTransaction transaction = connection.BeginTransaction ()) {
						// Each local table's columns, and the ones that make its primary key.
						var table_columns = new Dictionary<string, List<string>> ();
						var table_keys = new Dictionary<string, List<string>> ();
						foreach (XmlElement record in response_doc.DocumentElement.ChildNodes.OfType<XmlElement> ()) {
							string table_name = record.LocalName;
							if (!table_columns.ContainsKey (table_name)) {
								table_columns [table_name] = new List<string> ();
								table_keys [table_name] = new List<string> ();
								using (SqliteCommand info = new SqliteCommand ("PRAGMA table_info(" + table_name + ")", connection, transaction))
								using (SqliteDataReader reader = info.ExecuteReader ())
									while (reader.Read ()) {
										table_columns [table_name].Add (Convert.ToString (reader ["name"]));
										if (Convert.ToInt32 (reader ["pk"]) > 0)
											table_keys [table_name].Add (Convert.ToString (reader ["name"]));
									}
								if (table_columns [table_name].Count == 0)
									throw new InvalidOperationException ("No local table " + table_name);
							}
							List<string> keys = record_keys.ContainsKey (table_name) ? record_keys [table_name].ToList () : table_keys [table_name];
							List<XmlElement> fields = record.ChildNodes.OfType<XmlElement> ().Where (f => table_columns [table_name].Contains (f.LocalName)).ToList ();

							using (SqliteCommand command = new SqliteCommand (connection)) {
								command.Transaction = transaction;
								foreach (XmlElement field in fields)
									command.Parameters.AddWithValue ("@" + field.LocalName, field.LocalName == "record_syncronise" ? "0" : field.InnerText);
								command.CommandText = "UPDATE " + table_name + " SET " + string.Join (", ", fields.Select (f => f.LocalName + " = @" + f.LocalName)) +
									" WHERE " + string.Join (" AND ", keys.Select (k => k + " = @" + k));
								if (command.ExecuteNonQuery () == 0) {
									command.CommandText = "INSERT INTO " + table_name + " (" + string.Join (", ", fields.Select (f => f.LocalName)) +
										") VALUES (" + string.Join (", ", fields.Select (f => "@" + f.LocalName)) + ")";
									command.ExecuteNonQuery ();
								}
							}
							record_count++;
						}
						transaction.Commit ();
					}
				}
			} catch (Exception ex) {
				Console.WriteLine (ex);
				record_count = 0;
			}
			return record_count;
		}
	}
}
