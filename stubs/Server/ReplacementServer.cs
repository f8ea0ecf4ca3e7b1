// Small working replacement for the central server's PHP scripts under /cydelor/, which can't
// be had here: an HttpListener on 127.0.0.1 with one SQLite store filled from a seed SQL file.
// Every script reads the posted fields, works on the store and computes its reply from it.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;
using System.Web;
using Mono.Data.Sqlite;

namespace CydelorServer
{
	public class ReplacementServer : IDisposable
	{
		// Scripts that store what is posted: script -> store table and its key column.
		// query_mode 1 (or none) inserts with a new id and answers <OK>id</OK>; 2 updates by the key.
		private static readonly Dictionary<string, string[]> insert_scripts = new Dictionary<string, string[]> {
			{ "agree_tos.php", new[] { "tos_agreements", "tos_agreement_id" } },
			{ "acknowledge_push_xml.php", new[] { "push_acknowledgements", "push_acknowledgement_id" } },
			{ "insert_bookmark_record_xml.php", new[] { "bb_bookmarks", "bookmark_id" } },
			{ "insert_job_description_issue_record_xml.php", new[] { "bb_job_description_issue", "job_issue_id" } },
			{ "insert_area_record_xml.php", new[] { "bb_area_description", "area_id" } },
			{ "insert_sales_roster_xml.php", new[] { "bb_sales_schedule", "roster_id" } },
			{ "insert_job_payment_record_xml.php", new[] { "bb_job_payment_method", "payment_type_id" } },
			{ "insert_sub_product_required_record_xml.php", new[] { "bb_product_sub_required", "product_sub_required_id" } },
			{ "insert_sub_product_job_record_xml.php", new[] { "bb_product_sub_jobs", "product_sub_job_id" } },
			{ "insert_sub_product_barcode_record_xml.php", new[] { "bb_product_sub_barcode", "product_sub_barcode_id" } },
			{ "insert_sub_product_allocation_record_xml.php", new[] { "bb_product_sub_allocation", "product_sub_allocation_id" } },
			{ "insert_timesheet_record_xml.php", new[] { "bb_employee_timesheet", "timesheet_id" } },
			{ "insert_alarm_schedule_record_xml.php", new[] { "bb_alarm_opncls_list", "alarm_opncls_id" } },
			{ "insert_alarm_user_schedule_record_xml.php", new[] { "bb_alarm_user_opncls_list", "alarm_user_opncls_id" } },
			{ "insert_alarm_zone_schedule_record_xml.php", new[] { "bb_alarm_zone_opncls_list", "alarm_zone_opncls_id" } },
			{ "insert_quote_record_xml.php", new[] { "bb_site_quote_description", "quote_id" } },
			{ "insert_quote_product_record_xml.php", new[] { "bb_quote_product_link", "quote_product_id" } },
			{ "insert_job_service_sub_product_record_xml.php", new[] { "bb_job_service_sub_product_link", "job_service_sub_product_id" } },
			{ "insert_generic_roster_employee_record_xml.php", new[] { "bb_generic_schedule_employee", "generic_schedule_employee_id" } },
			{ "insert_job_roster_employee_record_xml.php", new[] { "bb_job_schedule_employee", "job_schedule_employee_id" } },
			{ "insert_job_roster_xml.php", new[] { "bb_job_schedule", "roster_id" } },
			{ "insert_email_record_xml.php", new[] { "bb_email", "email_id" } },
		};

		// Login scripts answer the user's row in these tags (the users table's columns).
		private static readonly string[] login_scripts = { "cydelor_login_xml.php", "portal_login_xml.php" };

		private readonly HttpListener listener = new HttpListener ();
		private readonly SqliteConnection store;
		private readonly object store_lock = new object ();

		public ReplacementServer (int port, string seed_file)
		{
			store = new SqliteConnection ("Data Source=:memory:");
			store.Open ();
			Execute (File.ReadAllText (seed_file));
			listener.Prefixes.Add ("http://127.0.0.1:" + port + "/cydelor/");
			listener.Start ();
			listener.BeginGetContext (Serve, null);
		}

		public static int Main (string[] args)
		{
			if (args.Length != 2) {
				Console.Error.WriteLine ("usage: mono Server.exe PORT SEED.sql");
				return 2;
			}
			using (new ReplacementServer (int.Parse (args [0]), args [1])) {
				Console.WriteLine ("Serving http://127.0.0.1:" + args [0] + "/cydelor/ (Ctrl+C stops)");
				System.Threading.Thread.Sleep (System.Threading.Timeout.Infinite);
			}
			return 0;
		}

		public void Dispose ()
		{
			listener.Close ();
			lock (store_lock)
				store.Dispose ();
		}

		/// <summary>Runs SQL on the store, with @name parameters from the values given.</summary>
		public List<Dictionary<string, object>> Query (string sql, IDictionary<string, string> values = null)
		{
			lock (store_lock) {
				using (SqliteCommand command = new SqliteCommand (sql, store)) {
					if (values != null)
						foreach (var pair in values)
							command.Parameters.AddWithValue ("@" + pair.Key, pair.Value);
					var rows = new List<Dictionary<string, object>> ();
					using (SqliteDataReader reader = command.ExecuteReader ())
						while (reader.Read ()) {
							var row = new Dictionary<string, object> ();
							for (int i = 0; i < reader.FieldCount; i++)
								row [reader.GetName (i)] = reader.GetValue (i);
							rows.Add (row);
						}
					return rows;
				}
			}
		}

		private void Execute (string sql, IDictionary<string, string> values = null)
		{
			Query (sql, values);
		}

		private void Serve (IAsyncResult result)
		{
			HttpListenerContext context;
			try {
				context = listener.EndGetContext (result);
				listener.BeginGetContext (Serve, null);
			} catch (Exception) {
				return;
			}
			string reply;
			try {
				string body = new StreamReader (context.Request.InputStream).ReadToEnd ();
				NameValueCollection fields = HttpUtility.ParseQueryString (body);
				fields.Add (HttpUtility.ParseQueryString (context.Request.Url.Query));
				reply = Answer (Path.GetFileName (context.Request.Url.AbsolutePath), fields);
			} catch (Exception ex) {
				Console.Error.WriteLine (ex);
				context.Response.StatusCode = 500;
				reply = "<ERROR>" + SecurityElement.Escape (ex.Message) + "</ERROR>";
			}
			byte[] bytes = Encoding.UTF8.GetBytes (reply);
			context.Response.ContentType = "text/xml";
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write (bytes, 0, bytes.Length);
			context.Response.Close ();
		}

		private static string Tag (string name, object value)
		{
			return "<" + name + ">" + SecurityElement.Escape (Convert.ToString (value)) + "</" + name + ">";
		}

		private string Answer (string script, NameValueCollection fields)
		{
			if (login_scripts.Contains (script)) {
				var user = Query ("SELECT users.*, CAST(strftime('%s', 'now', 'localtime') AS INTEGER) AS tz FROM users WHERE un = @un AND pw = @pw",
					new Dictionary<string, string> { { "un", fields ["un"] }, { "pw", fields ["pw"] } });
				return "<users>" + string.Concat (user.Select (row =>
					"<user>" + string.Concat (row.Where (column => column.Key != "pw").Select (column => Tag (column.Key, column.Value))) + "</user>")) + "</users>";
			}
			var known = Query ("SELECT id FROM users WHERE id = @uid AND pw = @pw",
				new Dictionary<string, string> { { "uid", fields ["uid"] }, { "pw", fields ["pw"] } });
			if (known.Count == 0)
				return "<ERROR>Unknown user</ERROR>";

			string[] insert;
			if (insert_scripts.TryGetValue (script, out insert))
				return Store (insert [0], insert [1], fields);
			throw new FileNotFoundException ("No script " + script);
		}

		/// <summary>Stores the posted fields under their names: a new row for query_mode 1, the row updated for 2.</summary>
		private string Store (string table, string key, NameValueCollection fields)
		{
			var values = new Dictionary<string, string> ();
			foreach (string name in fields.AllKeys)
				if (name != null && name != "uid" && name != "pw" && name != "query_mode" && System.Text.RegularExpressions.Regex.IsMatch (name, "^[A-Za-z_][A-Za-z0-9_]*$"))
					values [name] = fields [name];
			lock (store_lock) {
				Execute ("CREATE TABLE IF NOT EXISTS " + table + " (" + key + " INTEGER PRIMARY KEY)");
				var columns = Query ("PRAGMA table_info(" + table + ")").Select (row => Convert.ToString (row ["name"])).ToList ();
				foreach (string name in values.Keys.Where (name => !columns.Contains (name)))
					Execute ("ALTER TABLE " + table + " ADD COLUMN " + name);
				if (fields ["query_mode"] == "2") {
					int changed = Query ("UPDATE " + table + " SET " + string.Join (", ", values.Keys.Select (name => name + " = @" + name)) +
						" WHERE " + key + " = @" + key + "; SELECT changes() AS changed", values).Select (row => Convert.ToInt32 (row ["changed"])).Single ();
					return changed > 0 ? Tag ("OK", values [key]) : "<ERROR>No record " + SecurityElement.Escape (values [key]) + "</ERROR>";
				}
				values [key] = Convert.ToString (Query ("SELECT COALESCE(MAX(" + key + "), 0) + 1 AS id FROM " + table).Single () ["id"]);
				Execute ("INSERT INTO " + table + " (" + string.Join (", ", values.Keys) + ") VALUES (" + string.Join (", ", values.Keys.Select (name => "@" + name)) + ")", values);
				return Tag ("OK", values [key]);
			}
		}
	}
}
