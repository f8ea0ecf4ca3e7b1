/*
 * Stores notes and camera images in a local SQLite database, raises Android notifications for the
 * signed-in person's upcoming sales and job appointments, sends push acknowledgements to the web
 * service, and shows a simple error dialog. Note and image writes open their own connection to the
 * file from local_database_path. Each new row takes the value from obtain_max_record with its sign
 * flipped and is stored with record_syncronise = 1. Both alert methods read the time text at fixed
 * positions and pass a finished DateTime to create_notification. CREATE_super_note stores the
 * description row before any link rows, because every link row carries the new note id.
 */
using System;
using System.IO;
using System.Data;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.App;
using Android.OS;

using Mono.Data.Sqlite;

namespace WelroTo
{
	public partial class cydelor_database_module
	{
		private static bool debug_show_sql_commands = false;

		private static string m_Database_File_Name = "CydeLor.db3";
		/// <summary>
		/// Static progress state, read and set through the properties below. All of it is shared
		/// process-wide with no locking.
		/// </summary>
		private static string m_Syncronisation_Function_Status = "";
		private static int m_Syncronisation_Function_Total_Records = 0;
		private static int m_Syncronisation_Function_Current_Record = 0;

		public static string Database_File_Name { get { return m_Database_File_Name; } set { m_Database_File_Name = value; } }
		public static string Syncronisation_Function_Status { get { return m_Syncronisation_Function_Status; } set { m_Syncronisation_Function_Status = value; } }
		public static int Syncronisation_Function_Total_Records { get { return m_Syncronisation_Function_Total_Records; } set { m_Syncronisation_Function_Total_Records = value; } }
		public static int Syncronisation_Function_Current_Record { get { return m_Syncronisation_Function_Current_Record; } set { m_Syncronisation_Function_Current_Record = value; } }

		// ******************************************************
		//'Notification Process
		// ******************************************************
		public static void create_sales_schedule_alert (int schedule_date, string schedule_time, string schedule_person_id, string site_name, string site_id, string schedule_id)
		{
			// epoch_date gives the day itself. The time of day is added in three steps from
			// schedule_time, which is read as "HH:mm:ss" at fixed positions 0, 3 and 6. For
			// example, "14:30:05" adds 14 hours, 30 minutes and 5 seconds.
			DateTime alert_date_time = cydelor_module.epoch_date (schedule_date);
			DateTime current_date_time = DateTime.Now;
			string time_element = "";

			// A string shorter than eight characters makes Substring throw. Non-digit text makes
			// Convert.ToInt16 throw a FormatException, and neither is caught here.
			time_element = schedule_time.Substring(0, 2);
			alert_date_time = alert_date_time.AddHours(Convert.ToInt16(time_element));

			time_element = schedule_time.Substring(3, 2);
			alert_date_time = alert_date_time.AddMinutes(Convert.ToInt16(time_element));

			time_element = schedule_time.Substring(6, 2);
			alert_date_time = alert_date_time.AddSeconds(Convert.ToInt16(time_element));

			// Only future times for the signed-in person raise an alert. schedule_person_id must
			// parse as an integer or the call throws.
			if ((alert_date_time > current_date_time) && (Convert.ToInt32(schedule_person_id) == cydelor_module.USER_PERSON_ID)) {
				// The alert_action text "I Know !" becomes the label of the notification's single
				// action button.
				create_notification (alert_date_time, "Sales Appointment for " + site_name + " reminder", "I Know !");
			}
		}

		// ******************************************************
		// Super Notes Update
		// ******************************************************
		public static void APPEND_super_note_details (int super_note_id, int site_id, int person_id, int job_id, int sales_schedule_id,
			string super_note_title, string super_note_description)
		{
			// Records whether any owner id was nonzero. Without one, the lookup query would match
			// every note description, so it is not run.
			bool owner_id_given = false;
			string get_sql_query = "";

			// A zero super_note_id means the note is found through its owners. Each nonzero owner
			// id adds its link table to the FROM list and two conditions to the WHERE clause. For
			// example, site_id 12 alone gives "... FROM bb_super_note_description,
			// bb_super_note_site WHERE 1 AND bb_super_note_site.site_id = 12 AND
			// bb_super_note_description.super_note_id = bb_super_note_site.super_note_id".
			if (super_note_id == 0) {
				get_sql_query = "SELECT bb_super_note_description.super_note_id AS record FROM bb_super_note_description";
				if( site_id != 0) {
					get_sql_query += ", bb_super_note_site";
					owner_id_given = true;
				}
				if( person_id != 0) {
					get_sql_query += ", bb_super_note_person";
					owner_id_given = true;
				}
				if( job_id != 0) {
					get_sql_query += ", bb_super_note_job";
					owner_id_given = true;
				}
				if( sales_schedule_id != 0) {
					get_sql_query += ", bb_super_note_sales_schedule";
					owner_id_given = true;
				}
				// "WHERE 1" is always true, so every later condition can begin with AND whichever
				// owner ids are present.
				get_sql_query += " WHERE 1";
				if( site_id != 0) {
					get_sql_query = get_sql_query + " AND bb_super_note_site.site_id = " + Convert.ToString(site_id);
					get_sql_query += " AND bb_super_note_description.super_note_id = bb_super_note_site.super_note_id";
				}
				if( person_id != 0) {
					get_sql_query = get_sql_query + " AND bb_super_note_person.person_id = " + Convert.ToString(person_id);
					get_sql_query += " AND bb_super_note_description.super_note_id = bb_super_note_person.super_note_id";
				}
				if( job_id != 0) {
					get_sql_query = get_sql_query + " AND bb_super_note_job.job_id = " + Convert.ToString(job_id);
					get_sql_query += " AND bb_super_note_description.super_note_id = bb_super_note_job.super_note_id";
				}
				if( sales_schedule_id != 0) {
					get_sql_query = get_sql_query + " AND bb_super_note_sales_schedule.sales_schedule_id = " + Convert.ToString(sales_schedule_id);
					get_sql_query += " AND bb_super_note_description.super_note_id = bb_super_note_sales_schedule.super_note_id";
				}
				if (owner_id_given) {
					// Several owner ids narrow the match to notes linked to all of them at once.
					// The id that obtain_record_id returns becomes the note to update.
					super_note_id = obtain_record_id(get_sql_query);
				}
			}
			// If no note was found or given, nothing is written and no new note is created.
			// Callers that need a note to exist use CREATE_super_note.
			if( super_note_id != 0) {
				string previous_description = "";
				// The new text is appended under the old text with a dashed separator, so earlier
				// entries are kept. The title is replaced outright. Only the description and title
				// go in as parameters; the ids and stamps are concatenated numbers.
				previous_description = obtain_record_string ("SELECT super_note_description AS record FROM bb_super_note_description WHERE super_note_id = " + Convert.ToString (super_note_id));
				previous_description += "\n--------------------------\n\n";
				previous_description += super_note_description;
				get_sql_query = "UPDATE bb_super_note_description SET ";
				get_sql_query += "super_note_description = @super_note_description, ";
				get_sql_query += "super_note_title = @super_note_title, ";
				// The revision date uses the same integer day count as todays_date elsewhere, and
				// the reviser is the signed-in USER_ID.
				get_sql_query += "super_note_revised_date = " + Convert.ToString (cydelor_module.todays_date ()) + ", ";
				get_sql_query += "super_note_revised_by = " + Convert.ToString (cydelor_module.USER_ID) + ", ";
				// Pending again, so the change is sent again.
				get_sql_query += "record_syncronise = 1 ";
				get_sql_query += "WHERE super_note_id = " + Convert.ToString (super_note_id);
				execute_parameter_command (get_sql_query,
					new SqliteParameter ("@super_note_description", previous_description),
					new SqliteParameter ("@super_note_title", super_note_title));
			}
		}

		public static string CREATE_super_note (int site_id, int person_id, int job_id, int sales_schedule_id,
			string super_note_title, string super_note_description, int super_note_date, bool super_note_status)
		{
			// Kept as text because the id is spliced straight into every INSERT below and returned
			// to the caller as a string.
			string super_note_id = "0";
			string link_id = "";
			int status = 1;

			// Maps the flag to 1 or 0 for the super_note_status column. The starting value of 1 is
			// always overwritten.
			if (super_note_status) {
				status = 1;
			} else {
				status = 0;
			}
			// A minus sign is placed in front of the returned value, so a returned 5 becomes the
			// id -5.
			super_note_id = obtain_max_record ("bb_super_note_description", "super_note_id", -1);
			super_note_id = "-" + super_note_id;

			// The created and revised columns get the same user, day and clock time, and
			// super_note_distribute starts at 0. If this insert fails, "0" is returned at once and
			// no link rows are written.
			if (!execute_parameter_command ("INSERT INTO bb_super_note_description (super_note_id, super_note_title, super_note_date, " +
				"super_note_distribute, super_note_description, super_note_status, " +
				"super_note_created_by, super_note_created_date, super_note_created_time, " +
				"super_note_revised_by, super_note_revised_date, super_note_revised_time, record_syncronise) VALUES (" +
				super_note_id + ", @super_note_title, " + Convert.ToString (super_note_date) + ", 0, " +
				"@super_note_description, " + Convert.ToString (status) + ", " +
				cydelor_module.USER_ID + ", " + cydelor_module.todays_date () + ", '" + DateTime.Now.ToString ("HH:mm:ss") + "', " +
				cydelor_module.USER_ID + ", " + cydelor_module.todays_date () + ", '" + DateTime.Now.ToString ("HH:mm:ss") + "', 1)",
				new SqliteParameter ("@super_note_title", super_note_title),
				new SqliteParameter ("@super_note_description", super_note_description)))
				return "0";
			// Each nonzero owner id gets its own link row. Each link row takes its own id from its
			// own table the same way as the note, for example a returned 3 becomes -3. Up to four
			// links can be written for one note. Their results from execute_database_command do
			// not change the returned id.
			if (site_id != 0) {
				link_id = obtain_max_record ("bb_super_note_site", "super_note_site_id", -1);
				link_id = "-" + link_id;
				execute_database_command ("INSERT INTO bb_super_note_site (super_note_site_id, super_note_id, site_id) VALUES (" + link_id + ", " + super_note_id + ", " + Convert.ToString (site_id) + ")");
			}
			if (person_id != 0) {
				link_id = obtain_max_record ("bb_super_note_person", "super_note_person_id", -1);
				link_id = "-" + link_id;
				execute_database_command ("INSERT INTO bb_super_note_person (super_note_person_id, super_note_id, person_id) VALUES (" + link_id + ", " + super_note_id + ", " + Convert.ToString (person_id) + ")");
			}
			if (job_id != 0) {
				link_id = obtain_max_record ("bb_super_note_job", "super_note_job_id", -1);
				link_id = "-" + link_id;
				execute_database_command ("INSERT INTO bb_super_note_job (super_note_job_id, super_note_id, job_id) VALUES (" + link_id + ", " + super_note_id + ", " + Convert.ToString (job_id) + ")");
			}
			if (sales_schedule_id != 0) {
				link_id = obtain_max_record ("bb_super_note_sales_schedule", "super_note_sales_schedule_id", -1);
				link_id = "-" + link_id;
				execute_database_command ("INSERT INTO bb_super_note_sales_schedule (super_note_sales_schedule_id, super_note_id, sales_schedule_id) VALUES (" + link_id + ", " + super_note_id + ", " + Convert.ToString (sales_schedule_id) + ")");
			}
			// The id is returned as text, for example "-5", not as an int; "0" when the note was not stored.
			return super_note_id;
		}

		/// <summary>
		/// Shared by the note writers so that user-typed text reaches SQLite as bound parameters
		/// rather than as part of the SQL string.
		/// </summary>
		private static bool execute_parameter_command (string sql_command, params SqliteParameter[] parameters)
		{
			// Every command opens its own connection to the database file in the Personal folder.
			// Any error is written to the console and swallowed; false tells the caller that the
			// write did not happen.
			try {
				// The using blocks close and dispose the connection and command even on the early
				// return or when an exception is thrown.
				using (SqliteConnection dbconnection = new SqliteConnection ("Data Source=" + local_database_path ())) {
					using (SqliteCommand dbcommand = dbconnection.CreateCommand ()) {
						dbcommand.CommandText = sql_command;
						foreach (SqliteParameter parameter in parameters) {
							// Parameters are attached before Open, and their names must match the
							// @ markers in sql_command.
							dbcommand.Parameters.Add (parameter);
						}
						dbconnection.Open ();
						dbcommand.ExecuteNonQuery ();
						return true;
					}
				}
			} catch (Exception ex) {
				Console.WriteLine (ex);
				return false;
			}
		}
		// ******************************************************

		public static void create_job_schedule_alert (string job_id, string job_schedule_id, string schedule_time, int schedule_date, int schedule_person_id, string site_name)
		{
			// As in the sales alert, only the signed-in person's visits qualify, and only dates
			// after today, so appointments later today get no alert.
			if (schedule_person_id == cydelor_module.USER_PERSON_ID) {
				// schedule_date and todays_date are compared as the same integer day values. A
				// date equal to today fails the test.
				if (schedule_date > cydelor_module.todays_date ()) {
					DateTime alert_date_time = cydelor_module.epoch_date (schedule_date);
					// The date comes from epoch_date. Its year, month and day are formatted to
					// text and parsed back, and the hour, minute and second come from
					// schedule_time at positions 0, 3 and 6. The job_schedule_id is passed as the
					// action label of the notification.
					create_notification (new DateTime (Convert.ToInt32(alert_date_time.ToString ("yyyy")), Convert.ToInt16(alert_date_time.ToString ("MM")), Convert.ToInt16(alert_date_time.ToString ("dd")), Convert.ToInt16(schedule_time.Substring (0, 2)), Convert.ToInt16(schedule_time.Substring (3, 2)), Convert.ToInt16(schedule_time.Substring (6, 2))),
						"Scheduled to be onsite " + site_name, job_schedule_id);
				}
			}
		}

		public static void acknowledge_cydelor_remote_push (int push_id)
		{
			// Zero and negative push ids are ignored, and no request is sent for them.
			if (push_id > 0) {
				string sdata = "";

				try {
					string sPostString = "";
					// The post body is a single field. For example, push_id 42 gives
					// "&push_id=42".
					sPostString = sPostString + "&push_id=" + Convert.ToString (push_id);
					// Any exception from the web request is logged, and the reply is treated as
					// empty. The outcome is only written to the console, so the caller gets no
					// result.
					sdata = SEND_cydelor_web_request ("acknowledge_push_xml.php", sPostString, false);
				} catch (Exception ex) {
					Console.WriteLine (ex);
					sdata = "";
				}
				Console.WriteLine ("Push Acknowledgement returned " + sdata);
			}
		}

		//    ' Local Phone Notification Item
		public static void create_notification (DateTime alert_date_time, string alert_body, string alert_action)
		{
			// Uses the application context, so this works without an Activity. The title is the
			// app's non-localized label.
			Context context = Android.App.Application.Context;
			Notification.Builder builder = new Notification.Builder (context);
			builder.SetSmallIcon (Resource.Drawable.Icon);
			builder.SetContentTitle (context.ApplicationInfo.NonLocalizedLabel.ToString ());
			builder.SetContentText (alert_body);
			// SetWhen takes milliseconds since the Unix epoch in UTC, so the local alert time is
			// converted to UTC before the subtraction. The notification is posted at once by
			// Notify. The alert time only sets the timestamp that is shown.
			builder.SetWhen ((long)(alert_date_time.ToUniversalTime () - new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds);
			builder.SetShowWhen (true);
			// The action has no icon and no intent attached, so it carries only the alert_action
			// label.
			builder.AddAction (0, alert_action, null);
			// The same alert for the same time replaces the earlier one rather than adding another.
			NotificationManager manager = (NotificationManager)context.GetSystemService (Context.NotificationService);
			// The notification id is the hash of the body text plus the sortable "s" form of the
			// time (yyyy-MM-ddTHH:mm:ss).
			manager.Notify ((alert_body + alert_date_time.ToString ("s")).GetHashCode (), builder.Build ());
		}

		// ******************************************************
		// QDue 
		// ******************************************************
		public static long INSERT_camera_image (byte[] image_databytes, string file_name, string file_title, string file_description, string file_usage)
		{
			long image_id = 0;

			if( image_databytes != null) {
				// The value from obtain_max_record is parsed and negated, so a returned 7 gives
				// the image the file_id -7.
				image_id = Convert.ToInt64(obtain_max_record ("bb_file_description", "file_id", -1));
				image_id *= -1;

				string fullPath = local_database_path ();

				// Nothing is inserted unless the database file already exists at
				// local_database_path.
				if (File.Exists (fullPath)) {
					try {
						using SqliteConnection dbconnection = new SqliteConnection ("Data Source=" + fullPath);

						//'prepare statement for insert
						using SqliteCommand dbcommand = dbconnection.CreateCommand ();
						dbcommand.CommandText = "INSERT INTO bb_file_description ( file_id, file_description, file_name, file_type, file_title, " +
							"file_size, file_data, file_hidden, file_usage, file_created_date, file_created_by, file_revised_date, file_revised_by, " +
							"file_created_time, file_revised_time, record_syncronise) " +
							" VALUES(" +
							" @file_id, @file_description, @file_name, " +
							" @file_type, @file_title, @file_size, @file_data, " +
							" @file_hidden, @file_usage, " +
							" @file_created_date, @file_created_by, " +
							" @file_revised_date, @file_revised_by, " +
							" @file_created_time, @file_revised_time, 1)";
						dbcommand.Parameters.Add ("@file_id", System.Data.DbType.Int32);
						// The id is narrowed to Int32 for the column. A value outside the Int32
						// range makes Convert.ToInt32 throw, and the catch below turns that into a
						// return of 0.
						dbcommand.Parameters ["@file_id"].Value = System.Convert.ToInt32 (image_id);
						dbcommand.Parameters.Add ("@file_description", System.Data.DbType.String);
						dbcommand.Parameters ["@file_description"].Value = file_description;
						dbcommand.Parameters.Add ("@file_name", System.Data.DbType.String);
						dbcommand.Parameters ["@file_name"].Value = file_name;
						dbcommand.Parameters.Add ("@file_type", System.Data.DbType.String);
						// Every image is stored with the generic binary type whatever its format,
						// and file_size is the byte count of the array.
						dbcommand.Parameters ["@file_type"].Value = "application/octet-stream";
						dbcommand.Parameters.Add ("@file_title", System.Data.DbType.String);
						dbcommand.Parameters ["@file_title"].Value = file_title;
						dbcommand.Parameters.Add ("@file_size", System.Data.DbType.Int32);
						dbcommand.Parameters ["@file_size"].Value = image_databytes.Length;
						dbcommand.Parameters.Add ("@file_data", System.Data.DbType.Binary);
						dbcommand.Parameters ["@file_data"].Value = image_databytes;
						dbcommand.Parameters.Add ("@file_hidden", System.Data.DbType.Int32);
						dbcommand.Parameters ["@file_hidden"].Value = 0;
						dbcommand.Parameters.Add ("@file_usage", System.Data.DbType.String);
						dbcommand.Parameters ["@file_usage"].Value = file_usage;
						dbcommand.Parameters.Add ("@file_created_date", System.Data.DbType.Int32);
						dbcommand.Parameters ["@file_created_date"].Value = cydelor_module.todays_date ();
						dbcommand.Parameters.Add ("@file_created_by", System.Data.DbType.Int32);
						dbcommand.Parameters ["@file_created_by"].Value = cydelor_module.USER_ID;
						dbcommand.Parameters.Add ("@file_revised_date", System.Data.DbType.Int32);
						dbcommand.Parameters ["@file_revised_date"].Value = cydelor_module.todays_date ();
						dbcommand.Parameters.Add ("@file_revised_by", System.Data.DbType.Int32);
						dbcommand.Parameters ["@file_revised_by"].Value = cydelor_module.USER_ID;
						dbcommand.Parameters.Add ("@file_created_time", System.Data.DbType.String);
						// The created and revised times are each read separately from
						// DateTime.Now. Both use "HH:mm:ss", matching the note rows.
						dbcommand.Parameters ["@file_created_time"].Value = DateTime.Now.ToString ("HH:mm:ss");
						dbcommand.Parameters.Add ("@file_revised_time", System.Data.DbType.String);
						dbcommand.Parameters ["@file_revised_time"].Value = DateTime.Now.ToString ("HH:mm:ss");

						//'run statement for insert
						dbconnection.Open ();
						// If the insert throws, the catch sets image_id to 0 so that callers can
						// tell no row was stored.
						dbcommand.ExecuteNonQuery ();

						//'clean up
						dbconnection.Close ();
						dbconnection.Dispose ();
					} catch (Exception) {
						// The exception is dropped without logging, unlike
						// execute_parameter_command, which writes it to the console.
						image_id = 0;
					}
				}
			}
			// Returns 0 when image_databytes is null or the insert fails.
			return image_id;
		}
		// ******************************************************
		// Error Handling
		// ******************************************************
		private static void action_error (int button_pressed)
		{
		}
		//'standard close from product with error handling
		public static void error_dialog_box (string error_message, string error_description, string button_label, Context calling_context)
		{
			// calling_context must be able to show a dialog, such as an Activity. error_message
			// becomes the title, error_description becomes the body, and the button always reads
			// "OK".
			AlertDialog.Builder builder = new AlertDialog.Builder (calling_context);
			builder.SetIconAttribute (global::Android.Resource.Attribute.AlertDialogIcon);
			builder.SetMessage (error_description);
			builder.SetTitle (error_message);
			// The handler does nothing, so pressing OK only dismisses the dialog by the default
			// AlertDialog behaviour.
			builder.SetPositiveButton ("OK", delegate {
				return;
			});
			builder.Show ();
		}
	}
}
