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
		// Scripts that store what is posted: script -> store table, its key column(s) and, where the
		// script takes a file, the column posted as base64 bytes. query_mode 1 (or none) inserts
		// with a new id (kept as posted for a key of several columns) and answers <OK>id</OK>;
		// 2 updates the row with that key, or stores it when the server doesn't have it.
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
			{ "insert_file_record_xml.php", new[] { "bb_file_description", "file_id", "file_data" } },
			{ "insert_alarm_record_xml.php", new[] { "bb_alarm_description", "alarm_id" } },
			{ "insert_alarm_user_record_xml.php", new[] { "bb_alarm_user_list", "alarm_id,alarm_user_number" } },
			{ "insert_alarm_area_record_xml.php", new[] { "bb_alarm_area", "alarm_id,record_number" } },
			{ "insert_site_record_xml.php", new[] { "bb_site_description", "site_id" } },
			{ "insert_job_record_xml.php", new[] { "bb_job_description", "job_id" } },
			{ "insert_super_note_record_xml.php", new[] { "bb_super_note_description", "super_note_id" } },
			{ "insert_super_note_site_record_xml.php", new[] { "bb_super_note_site", "super_note_site_id" } },
			{ "insert_super_note_person_record_xml.php", new[] { "bb_super_note_person", "super_note_person_id" } },
			{ "insert_super_note_job_record_xml.php", new[] { "bb_super_note_job", "super_note_job_id" } },
			{ "insert_super_note_sales_schedule_record_xml.php", new[] { "bb_super_note_sales_schedule", "super_note_sales_schedule_id" } },
			{ "insert_privmsgs_record_xml.php", new[] { "bb_privmsgs", "privmsgs_id" } },
		};

		// Scripts that answer from the store: script -> its queries, each the record's element,
		// the store tables, the filter (@name is the posted field) and its tags, "tag=column" by
		// "; ", or "*" for every column under its own name.
		private static readonly Dictionary<string, string[][]> download_scripts = new Dictionary<string, string[][]> {
			{ "sync_super_notes_xml.php", new[] { new[] { "note", "bb_super_note_description n",
				"super_note_id IN (SELECT super_note_id FROM bb_super_note_site WHERE site_id = @site_id UNION SELECT super_note_id FROM bb_super_note_person WHERE person_id = @person_id " +
				"UNION SELECT super_note_id FROM bb_super_note_job WHERE job_id = @job_id UNION SELECT super_note_id FROM bb_super_note_sales_schedule WHERE sales_schedule_id = @sales_schedule_id)",
				"id=super_note_id; ti=super_note_title; sd=super_note_date; di=super_note_distribute; de=super_note_description; st=super_note_status; " +
				"is=IFNULL((SELECT super_note_site_id FROM bb_super_note_site l WHERE l.super_note_id = n.super_note_id AND l.site_id = @site_id), 0); " +
				"ip=IFNULL((SELECT super_note_person_id FROM bb_super_note_person l WHERE l.super_note_id = n.super_note_id AND l.person_id = @person_id), 0); " +
				"ij=IFNULL((SELECT super_note_job_id FROM bb_super_note_job l WHERE l.super_note_id = n.super_note_id AND l.job_id = @job_id), 0); " +
				"ss=IFNULL((SELECT super_note_sales_schedule_id FROM bb_super_note_sales_schedule l WHERE l.super_note_id = n.super_note_id AND l.sales_schedule_id = @sales_schedule_id), 0); " +
				"c1=super_note_created_date; c2=super_note_created_by; c3=super_note_created_time; r1=super_note_revised_date; r2=super_note_revised_by; r3=super_note_revised_time" } } },
			{ "sync_job_roster_employees_xml.php", new[] { new[] { "employee",
				"bb_job_schedule_employee e LEFT JOIN bb_job_schedule r ON r.roster_id = e.job_schedule_id LEFT JOIN bb_job_description j ON j.job_id = e.job_id LEFT JOIN bb_site_description s ON s.site_id = j.site_id",
				"e.job_schedule_id = @job_schedule_id",
				"id=e.job_schedule_employee_id; pi=e.person_id; si=e.job_id; sc=e.job_schedule_id; la=e.job_schedule_employee_gps_latitude; lo=e.job_schedule_employee_gps_longitude; " +
				"st=e.job_schedule_employee_start_time; et=e.job_schedule_employee_end_time; ss=r.roster_start_time; se=r.roster_end_time; da=e.job_schedule_date; sn=s.site_name; " +
				"c1=e.job_schedule_employee_created_date; c2=e.job_schedule_employee_created_by; r1=e.job_schedule_employee_revised_date; r2=e.job_schedule_employee_revised_by" } } },
			{ "sync_generic_roster_employees_xml.php", new[] { new[] { "employee",
				"bb_generic_schedule_employee e LEFT JOIN bb_generic_schedule g ON g.generic_schedule_id = e.generic_schedule_id LEFT JOIN bb_site_description s ON s.site_id = e.site_id",
				"e.generic_schedule_id = @generic_schedule_id",
				"id=e.generic_schedule_employee_id; pi=e.person_id; si=e.site_id; sc=e.generic_schedule_id; st=e.generic_schedule_employee_start_time; et=e.generic_schedule_employee_end_time; " +
				"ss=g.generic_schedule_start_time; se=g.generic_schedule_end_time; sn=s.site_name; " +
				"c1=e.generic_schedule_employee_created_date; c2=e.generic_schedule_employee_created_by; r1=e.generic_schedule_employee_revised_date; r2=e.generic_schedule_employee_revised_by" } } },
			{ "contact_details_xml.php", Contact_Tables ("person_id = @person_id") },
			{ "site_contacts_xml.php", new[] { new[] { "bb_site_person", "bb_site_person", "site_id = @site_id", "*" } }.Concat (
				Contact_Tables ("person_id IN (SELECT person_id FROM bb_site_person WHERE site_id = @site_id)")).ToArray () },
			{ "site_areas_xml.php", new[] { new[] { "bb_area_description", "bb_area_description", "site_id = @site_id", "*" } } },
			{ "automated_alarm_message_persons_xml.php", new[] { new[] { "bb_automated_alarm_message_person", "bb_automated_alarm_message_person", "site_id = @site_id", "*" } } },
			{ "site_alarms_xml.php", new[] { "bb_alarm_description", "bb_alarm_area", "bb_alarm_area_list", "bb_alarm_opncls_list", "bb_alarm_user_list", "bb_alarm_user_opncls_list", "bb_alarm_zone_opncls_list" }
				.Select (table => new[] { table, table, "alarm_id IN (SELECT alarm_id FROM bb_alarm_description WHERE site_id = @site_id)" +
					(table == "bb_alarm_description" ? " AND IFNULL(alarm_revised_date, 0) >= IFNULL(@sync_date, 0)" : ""), "*" }).ToArray () },
		};

		private static string[][] Contact_Tables (string filter)
		{
			return new[] { "bb_person_description", "bb_person_email", "bb_person_phone", "bb_person_address" }
				.Select (table => new[] { table, table, filter + (table == "bb_person_description" ? " AND IFNULL(person_revised_date, 0) >= IFNULL(@sync_date, 0)" : ""), "*" }).ToArray ();
		}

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
		public List<Dictionary<string, object>> Query<T> (string sql, IDictionary<string, T> values)
		{
			lock (store_lock) {
				using (SqliteCommand command = new SqliteCommand (sql, store)) {
					if (values != null)
						foreach (var pair in values) {
							// Whole numbers are bound as numbers, as the seed's numbers are stored.
							string text = pair.Value as string;
							bool number = text != null && System.Text.RegularExpressions.Regex.IsMatch (text, "^-?(0|[1-9][0-9]{0,17})$");
							command.Parameters.AddWithValue ("@" + pair.Key, number ? (object)long.Parse (text) : pair.Value);
						}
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

		public List<Dictionary<string, object>> Query (string sql)
		{
			return Query (sql, new Dictionary<string, object> ());
		}

		private void Execute<T> (string sql, IDictionary<string, T> values)
		{
			Query (sql, values);
		}

		private void Execute (string sql)
		{
			Query (sql);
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
				return Store (insert [0], insert [1].Split (','), insert.Length > 2 ? insert [2] : null, fields);
			string[][] queries;
			if (download_scripts.TryGetValue (script, out queries))
				return "<records>" + string.Concat (queries.Select (query => Records (query, fields))) + "</records>";
			throw new FileNotFoundException ("No script " + script);
		}

		private string Records (string[] query, NameValueCollection fields)
		{
			string tags = query [3] == "*" ? "*" : string.Join (", ", query [3].Split (new[] { "; " }, StringSplitOptions.None)
				.Select (tag => tag.Substring (tag.IndexOf ('=') + 1) + " AS \"" + tag.Substring (0, tag.IndexOf ('=')) + "\""));
			var values = fields.AllKeys.Where (name => name != null).ToDictionary (name => name, name => fields [name]);
			foreach (System.Text.RegularExpressions.Match parameter in System.Text.RegularExpressions.Regex.Matches (query [2], "@([a-z_]+)"))
				if (!values.ContainsKey (parameter.Groups [1].Value))
					values [parameter.Groups [1].Value] = null;
			return string.Concat (Query ("SELECT " + tags + " FROM " + query [1] + " WHERE " + query [2], values).Select (row =>
				"<" + query [0] + ">" + string.Concat (row.Select (column => Tag (column.Key, column.Value is byte[] ? Convert.ToBase64String ((byte[])column.Value) : column.Value))) + "</" + query [0] + ">"));
		}

		/// <summary>Stores the posted fields under their names: a new row for query_mode 1, the row with the key for 2.</summary>
		private string Store (string table, string[] key, string file_column, NameValueCollection fields)
		{
			var values = new Dictionary<string, object> ();
			foreach (string name in fields.AllKeys)
				if (name != null && name != "uid" && name != "pw" && name != "query_mode" && System.Text.RegularExpressions.Regex.IsMatch (name, "^[A-Za-z_][A-Za-z0-9_]*$"))
					values [name] = name == file_column ? (object)Convert.FromBase64String (fields [name]) : fields [name];
			lock (store_lock) {
				Execute ("CREATE TABLE IF NOT EXISTS " + table + " (" + string.Join (", ", key) + (key.Length == 1 ? " INTEGER PRIMARY KEY" : "") + ")");
				var columns = Query ("PRAGMA table_info(" + table + ")").Select (row => Convert.ToString (row ["name"])).ToList ();
				foreach (string name in values.Keys.Where (name => !columns.Contains (name)))
					Execute ("ALTER TABLE " + table + " ADD COLUMN " + name);
				if (fields ["query_mode"] == "2") {
					int changed = Query ("UPDATE " + table + " SET " + string.Join (", ", values.Keys.Select (name => name + " = @" + name)) +
						" WHERE " + string.Join (" AND ", key.Select (name => name + " = @" + name)) + "; SELECT changes() AS changed", values).Single () ["changed"] is long changes ? (int)changes : 0;
					if (changed > 0)
						return Tag ("OK", values [key [0]]);
				} else if (key.Length == 1) {
					values [key [0]] = Query ("SELECT COALESCE(MAX(" + key [0] + "), 0) + 1 AS id FROM " + table).Single () ["id"];
				}
				Execute ("INSERT INTO " + table + " (" + string.Join (", ", values.Keys) + ") VALUES (" + string.Join (", ", values.Keys.Select (name => "@" + name)) + ")", values);
				return Tag ("OK", values [key [0]]);
			}
		}
	}
}
