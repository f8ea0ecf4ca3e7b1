using System;
using System.IO;
using System.Net;
using System.Text;
using Mono.Data.Sqlite;

namespace WelroTo
{
	public partial class cydelor_database_module
	{
		// The schema version that check_database_exists writes into bb_config.
		public const string local_database_version = "2.42";

		internal static string local_database_path ()
		{
			return Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.Personal), Database_File_Name);
		}

		// ******************************************************
		// Server Communication
		// ******************************************************
		/// <summary>
		/// Posts the fields (which start with "&amp;") with the user's uid and pw to SERVER_URL + script.
		/// Returns the trimmed reply, or "" on any failure.
		/// </summary>
		public static string SEND_cydelor_web_request (string server_script, string post_fields, bool show_debug_output)
		{
			string return_string = "";
			string post_string = "uid=" + cydelor_module.USER_ID + "&pw=" + cydelor_module.USER_PASSWORD + post_fields;
			try {
				WebRequest web_request = WebRequest.Create (cydelor_module.SERVER_URL + server_script);
				web_request.ContentType = "application/x-www-form-urlencoded";
				web_request.Method = "POST";
				byte[] post_bytes = Encoding.UTF8.GetBytes (post_string);
				web_request.ContentLength = post_bytes.Length;
				using (Stream request_stream = web_request.GetRequestStream ()) {
					request_stream.Write (post_bytes, 0, post_bytes.Length);
				}
				using (WebResponse web_response = web_request.GetResponse ())
				using (StreamReader response_reader = new StreamReader (web_response.GetResponseStream ())) {
					return_string = response_reader.ReadToEnd ().Trim ();
				}
			} catch (Exception ex) {
				Console.WriteLine (ex.Message);
				return_string = "";
			}
			if (show_debug_output) {
				Console.WriteLine ("POST " + server_script + " " + post_string);
				Console.WriteLine ("REPLY " + return_string);
			}
			return return_string;
		}

		/// <summary>
		/// Posts the fields (which start with "&amp;") with the user's uid and pw to SERVER_URL + script,
		/// so the password stays out of the address, and returns the reply's bytes; throws on failure.
		/// </summary>
		internal static byte[] SEND_cydelor_file_request (string server_script, string post_fields)
		{
			using (WebClient web_client = new WebClient ()) {
				web_client.Headers [HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
				return web_client.UploadData (cydelor_module.SERVER_URL + server_script, Encoding.UTF8.GetBytes ("uid=" + cydelor_module.USER_ID + "&pw=" + cydelor_module.USER_PASSWORD + post_fields));
			}
		}

		// ******************************************************
		// Local Database
		// ******************************************************
		public static void execute_database_command (string sql_command)
		{
			execute_parameter_command (sql_command);
		}

		/// <summary>Moves each "table.column" given from the temporary id to the server's id.</summary>
		internal static void move_local_id (object local_id, object server_id, params string[] table_columns)
		{
			foreach (string table_column in table_columns) {
				string[] name = table_column.Split ('.');
				execute_parameter_command ("UPDATE " + name [0] + " SET " + name [1] + " = @server_id WHERE " + name [1] + " = @local_id",
					new SqliteParameter ("@server_id", server_id), new SqliteParameter ("@local_id", local_id));
			}
		}

		/// <summary>Runs the batch in one transaction; a failing statement is logged and skipped.</summary>
		public static void execute_database_commands (string[] sql_commands)
		{
			try {
				using (SqliteConnection dbconnection = new SqliteConnection ("Data Source=" + local_database_path ())) {
					dbconnection.Open ();
					using (SqliteTransaction transaction = dbconnection.BeginTransaction ()) {
						foreach (string sql_command in sql_commands) {
							if (string.IsNullOrEmpty (sql_command))
								continue;
							if (debug_show_sql_commands)
								Console.WriteLine (sql_command);
							try {
								using (SqliteCommand dbcommand = new SqliteCommand (sql_command, dbconnection, transaction)) {
									dbcommand.ExecuteNonQuery ();
								}
							} catch (Exception ex) {
								Console.WriteLine (ex.Message);
							}
						}
						transaction.Commit ();
					}
				}
			} catch (Exception ex) {
				Console.WriteLine (ex);
			}
		}

		/// <summary>
		/// 1 when the table holds a row whose column equals the string value (when one is given)
		/// or else the number value; 0 otherwise, also when the table or file is missing.
		/// </summary>
		public static byte check_database_record_exists (string table_name, string column_name, string string_value, int number_value)
		{
			try {
				using (SqliteConnection dbconnection = new SqliteConnection ("Data Source=" + local_database_path ()))
				using (SqliteCommand dbcommand = new SqliteCommand ("SELECT COUNT(*) FROM " + table_name + " WHERE " + column_name + " = @value", dbconnection)) {
					if (string_value != "")
						dbcommand.Parameters.AddWithValue ("@value", string_value);
					else
						dbcommand.Parameters.AddWithValue ("@value", number_value);
					dbconnection.Open ();
					return (byte)(Convert.ToInt32 (dbcommand.ExecuteScalar ()) > 0 ? 1 : 0);
				}
			} catch (Exception ex) {
				Console.WriteLine (ex.Message);
				return 0;
			}
		}

		/// <summary>The value stored in bb_config, "" when unset; throws when bb_config is missing.</summary>
		public static string GET_config_value (string config_name)
		{
			using (SqliteConnection dbconnection = new SqliteConnection ("Data Source=" + local_database_path ()))
			using (SqliteCommand dbcommand = new SqliteCommand ("SELECT config_value FROM bb_config WHERE config_name = @config_name", dbconnection)) {
				dbcommand.Parameters.AddWithValue ("@config_name", config_name);
				dbconnection.Open ();
				return Convert.ToString (dbcommand.ExecuteScalar ());
			}
		}
	}
}
