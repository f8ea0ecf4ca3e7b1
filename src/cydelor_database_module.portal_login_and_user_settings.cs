/*
 * Loads saved login details and display preferences from Android shared preferences into static
 * fields on cydelor_module, hashes the password to an upper-case MD5 hex string and fills in fixed
 * defaults and sound paths. obtain_user_settings_from_db then looks up the local SQLite bb_users
 * row by that user name and hashed password and copies the user's permissions and formats into the
 * same static fields. cydelor_portal_login must therefore run first, because the query uses the
 * USER_NAME and hashed USER_PASSWORD it leaves behind. The database read can also override
 * SHOW_ONLY_ME, which the login step set from preferences.
 */
using System;
using System.IO;
using System.Data;
using System.Security.Cryptography;

using Android.Content;
using Android.App;
using Android.Views;
using Android.Runtime;
using Android.OS;
using Mono.Data.Sqlite;



namespace WelroTo
{
	/*
	 This class handles the database interactions for the Cydelor application.
	*/
	public partial class cydelor_database_module
	{


		//This method loads the stored login preferences and prepares the user's credentials and default settings.
		public static bool cydelor_portal_login()
		{
			bool success = true;

			// All settings are read as strings from one private preferences file, so flags such as
			// rotate are compared against "0" rather than parsed.
			ISharedPreferences myPreferences = Android.App.Application.Context.GetSharedPreferences("zalmeNix", FileCreationMode.Private);

			cydelor_module.USER_NAME = myPreferences.GetString("username", null);
			cydelor_module.SERVER_URL = "secure.service-portal.example";
			// GetString returns null when the key is missing. The check below only tests for "",
			// so a null password reaches the hashing block, where GetBytes(null) throws and the
			// catch marks the login as failed.
			cydelor_module.USER_PASSWORD = myPreferences.GetString("password", null);

			//check to see requirement to roate the account dashboards
			if (myPreferences.GetString("rotate", "1") == "0") {
				cydelor_module.ALLOW_ROTATE = 0;
			} else {
				cydelor_module.ALLOW_ROTATE = 1;
			}

			//check to view all jobs or only assigned jobs.
			if (myPreferences.GetString("show_only_me", "1") == "0") {
				cydelor_module.SHOW_ONLY_ME = 0;
			} else {
				cydelor_module.SHOW_ONLY_ME = 1;
			}

			//signal that a standard save has occured.
			cydelor_module.Client_Type_Syncronisation = 1;

			// The database file name is set before the credential check, so it is in place even
			// when the login fails.
			Database_File_Name = "CydeLor.db3";
			// SERVER_URL was just assigned a fixed non-empty host, so in practice only the user
			// name and password decide this test.
			if (string.IsNullOrEmpty(cydelor_module.USER_NAME) || (cydelor_module.USER_PASSWORD == "") || (cydelor_module.SERVER_URL == "")) {
				success = false;
			} else {
				try{
					//------------------------Hashing Password Start------------------------
					byte[] bytes = System.Text.Encoding.Default.GetBytes(cydelor_module.USER_PASSWORD);
					MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
					byte[] hash = md5.ComputeHash(bytes);
					//convert password bytes to lower case strings
					string hex_hash = "";
					// Each hash byte becomes two lower-case hex digits, with a leading zero below
					// 16. For example, 0x0A gives "0a" and 0xAB gives "ab", so the 16-byte MD5
					// hash becomes a 32-character string.
					foreach (byte hash_byte in hash)
					{
						if (hash_byte < 16)
						{
							hex_hash = hex_hash + "0" + hash_byte.ToString("x");
						}
						else
						{
							hex_hash = hex_hash + hash_byte.ToString("x");
						}
					}

					cydelor_module.USER_PASSWORD = hex_hash;
					// The hash is stored upper-case (for example "0A..."), and the user query
					// compares it exactly, so stored passwords must use the same form.
					cydelor_module.USER_PASSWORD = cydelor_module.USER_PASSWORD.ToUpper();
					cydelor_module.SERVER_URL = "https://" + cydelor_module.SERVER_URL ;
					cydelor_module.SERVER_URL += "/cydelor/";
				}
				catch
				{
					// A failed hash clears all three credentials, so later code sees empty values
					// rather than a plain-text password.
					cydelor_module.USER_NAME = "";
					cydelor_module.USER_PASSWORD = "";
					cydelor_module.SERVER_URL = "";
					success = false;
				}
				//-----------------------Hashing Password End-----------------




				cydelor_module.USER_ID = 0;
				// These defaults are set whenever credentials were present, even if hashing
				// failed. USER_ID stays 0 until obtain_user_settings_from_db finds the user.
				cydelor_module.REFRESH_INTERVAL = 6000; //'Set to 6 secs
				cydelor_module.STARTUP_ITEMS = 30; //'Max number of failed items to process per startup
				cydelor_module.LISTVIEW_LIMIT = 100; //'Number of records to load per header refresh
				cydelor_module.SEARCH_RESULT_LIMIT = 15; //'Number of search results to return
				cydelor_module.AUTO_SEARCH = 0; //'Auto search when enter quick search site
				cydelor_module.Data_Source_Name = "Monitoring";
				cydelor_module.USER_REMEMBER_ME_DEFAULT = 0; //'Default to selecting the remember me checkbox when loggin in
				cydelor_module.CHECK_FOR_UPDATES = 1;
				cydelor_module.REGISTERED_PHONE_EXT = "0"; //'Displayed under username
				cydelor_module.DISPLAY_CLOCK = 1;

				try{
					// A missing key gives null, and adding null to a string adds nothing, so the
					// path ends at the folder. The fallback below runs only if a read itself
					// throws.
					cydelor_module.SOUND_DISCONNECT = myPreferences.GetString("sound_disconnect", null);
					cydelor_module.SOUND_DISCONNECT = "/System/Library/Audio/UISounds/" + cydelor_module.SOUND_DISCONNECT;

					cydelor_module.SOUND_RECONNECT = myPreferences.GetString("sound_reconnect", null);
					cydelor_module.SOUND_RECONNECT = "/System/Library/Audio/UISounds/" + cydelor_module.SOUND_RECONNECT;

					cydelor_module.SOUND_PRI_1 = myPreferences.GetString("sound_pri_1", null);
					cydelor_module.SOUND_PRI_1 = "/System/Library/Audio/UISounds/" + cydelor_module.SOUND_PRI_1;

					cydelor_module.SOUND_PRI_2 = myPreferences.GetString("sound_pri_2", null);
					cydelor_module.SOUND_PRI_2 = "/System/Library/Audio/UISounds/" + cydelor_module.SOUND_PRI_2;

					cydelor_module.SOUND_PRI_3 = myPreferences.GetString("sound_pri_3", null);
					cydelor_module.SOUND_PRI_3 = "/System/Library/Audio/UISounds/" + cydelor_module.SOUND_PRI_3;

					cydelor_module.SOUND_PRI_4 = myPreferences.GetString("sound_pri_4", null);
					cydelor_module.SOUND_PRI_4 = "/System/Library/Audio/UISounds/" + cydelor_module.SOUND_PRI_4;

					cydelor_module.SOUND_PRI_5 = myPreferences.GetString("sound_pri_5", null);
					cydelor_module.SOUND_PRI_5 = "/System/Library/Audio/UISounds/" + cydelor_module.SOUND_PRI_5;

					cydelor_module.SOUND_PRI_6 = myPreferences.GetString("sound_pri_6", null);
					cydelor_module.SOUND_PRI_6 = "/System/Library/Audio/UISounds/" + cydelor_module.SOUND_PRI_6;

					cydelor_module.SOUND_NEW_PM = myPreferences.GetString("sound_new_pm", null);
					cydelor_module.SOUND_NEW_PM = "/System/Library/Audio/UISounds/" + cydelor_module.SOUND_NEW_PM;
				}
				catch{
					// The fallback gives all nine sounds the same file in the same folder.
					cydelor_module.SOUND_DISCONNECT = "Jbl_ambiguous.caf";
					cydelor_module.SOUND_DISCONNECT = "/System/Library/Audio/UISounds/" + cydelor_module.SOUND_DISCONNECT;

					cydelor_module.SOUND_RECONNECT = "Jbl_ambiguous.caf";
					cydelor_module.SOUND_RECONNECT = "/System/Library/Audio/UISounds/" + cydelor_module.SOUND_RECONNECT;

					cydelor_module.SOUND_PRI_1 = "Jbl_ambiguous.caf";
					cydelor_module.SOUND_PRI_1 = "/System/Library/Audio/UISounds/" + cydelor_module.SOUND_PRI_1;

					cydelor_module.SOUND_PRI_2 = "Jbl_ambiguous.caf";
					cydelor_module.SOUND_PRI_2 = "/System/Library/Audio/UISounds/" + cydelor_module.SOUND_PRI_2;

					cydelor_module.SOUND_PRI_3 = "Jbl_ambiguous.caf";
					cydelor_module.SOUND_PRI_3 = "/System/Library/Audio/UISounds/" + cydelor_module.SOUND_PRI_3;

					cydelor_module.SOUND_PRI_4 = "Jbl_ambiguous.caf";
					cydelor_module.SOUND_PRI_4 = "/System/Library/Audio/UISounds/" + cydelor_module.SOUND_PRI_4;

					cydelor_module.SOUND_PRI_5 = "Jbl_ambiguous.caf";
					cydelor_module.SOUND_PRI_5 = "/System/Library/Audio/UISounds/" + cydelor_module.SOUND_PRI_5;

					cydelor_module.SOUND_PRI_6 = "Jbl_ambiguous.caf";
					cydelor_module.SOUND_PRI_6 = "/System/Library/Audio/UISounds/" + cydelor_module.SOUND_PRI_6;

					cydelor_module.SOUND_NEW_PM = "Jbl_ambiguous.caf";
					cydelor_module.SOUND_NEW_PM = "/System/Library/Audio/UISounds/" + cydelor_module.SOUND_NEW_PM;
				}
			}
			// True only when both credentials were present and hashing succeeded. The defaults
			// above are applied either way.
			return success;
		}


		//This method loads the user's settings and permissions from the local database.
		public static bool obtain_user_settings_from_db()
		{
			// Stays false unless at least one matching row is fully read.
			bool success = false;
			try{
				using SqliteConnection conn = new SqliteConnection ("Data Source=" + local_database_path ());

				using SqliteCommand userCmd = new SqliteCommand ("SELECT bb_users.user_id, bb_users.user_person_id, bb_users.user_active, bb_users.user_level, bb_users.user_notify, bb_users.user_notify_pm, bb_users.user_popup_pm, bb_users.user_person_id, bb_users.user_speech_on, bb_users.user_beep_on, bb_users.user_date_format_short, bb_users.user_date_format_medium, bb_users.user_date_format_long, bb_users.jobnet_job_status, bb_users.jobnet_enquiry_type, bb_users.jobnet_enquiry_status, bb_users.user_list_lines, bb_users.user_advanced_options, bb_users.user_kick, bb_users.monitoring_multi_select, bb_users.user_activity_monitored, bb_users.beuro_id," +
					"bb_users.user_view_job_invoice, bb_users.user_view_full_schedule, bb_users.user_can_complete_jobs FROM bb_users WHERE bb_users.username LIKE @username AND bb_users.user_password = @password", conn);
				// The user name is matched with LIKE, so % or _ in the stored login act as
				// wildcards. The password must equal the upper-case hex hash exactly.
				userCmd.Parameters.AddWithValue ("@username", cydelor_module.USER_NAME);
				userCmd.Parameters.AddWithValue ("@password", cydelor_module.USER_PASSWORD);

				// The connection is opened after the parameters are bound. The using declarations
				// close the reader, command and connection when the method returns.
				conn.Open ();

				using SqliteDataReader reader = userCmd.ExecuteReader ();
				if (reader.HasRows) {
					// If several rows match, each one overwrites the same static fields, so the
					// last row read wins.
					while (reader.Read ()) {
						// A NULL column makes Convert throw, which jumps to the catch. Fields
						// assigned before that column keep their new values, while success stays
						// false.
						cydelor_module.USER_ID = Convert.ToInt32 (reader ["user_id"]) ;
						cydelor_module.USER_BEURO_ID = Convert.ToInt32(reader["beuro_id"]);
						cydelor_module.USER_LEVEL = Convert.ToByte (reader ["user_level"]);
						cydelor_module.USER_POPUP_PM = Convert.ToInt32 (reader ["user_popup_pm"]);
						cydelor_module.USER_SPEECH_ON = Convert.ToByte (reader ["user_speech_on"]);
						cydelor_module.USER_BEEP_ON = Convert.ToByte (reader ["user_beep_on"]);
						cydelor_module.USER_LIST_LINES = Convert.ToByte (reader ["user_list_lines"]);
						cydelor_module.USER_PERSON_ID = Convert.ToInt32 (reader ["user_person_id"]);
						cydelor_module.ADVANCED_OPTIONS = Convert.ToByte(reader["user_advanced_options"]);
						cydelor_module.MONITORING_MULTI_SELECT = Convert.ToByte (reader ["monitoring_multi_select"]);
						cydelor_module.USER_ACTIVITY_MONITORED = Convert.ToByte (reader ["user_activity_monitored"]);
						cydelor_module.user_kick = Convert.ToByte (reader ["user_kick"]);
						cydelor_module.DATE_FORMAT_SHORT = Convert.ToString(reader ["user_date_format_short"]);

						cydelor_module.DATE_FORMAT_MEDIUM = Convert.ToString (reader ["user_date_format_medium"]);
						cydelor_module.DATE_FORMAT_LONG = Convert.ToString (reader ["user_date_format_long"]);
						cydelor_module.JOBNET_JOB_STATUS = Convert.ToString (reader ["jobnet_job_status"]);
						cydelor_module.JOBNET_ENQUIRY_TYPE = Convert.ToString (reader ["jobnet_enquiry_type"]);

						// Flags are compared as text, so an integer 1 or the string "1" both count
						// and any other value means no permission.
						if (Convert.ToString (reader ["user_view_full_schedule"]) == "1") {
							cydelor_module.CAN_VIEW_FULL_SCHEDULE = true;
						} else {
							cydelor_module.CAN_VIEW_FULL_SCHEDULE = false;
							// Users without full-schedule rights are forced to see only their own
							// jobs, overriding the show_only_me preference read at login.
							cydelor_module.SHOW_ONLY_ME = 1;
						}

						if (Convert.ToString (reader ["user_view_job_invoice"]) == "1") {
							cydelor_module.SHOW_JOB_INVOICE_AMOUNT = true;
						} else {
							cydelor_module.SHOW_JOB_INVOICE_AMOUNT = false;
						}

						if (Convert.ToString (reader ["user_can_complete_jobs"]) == "1") {
							cydelor_module.CAN_COMPLETE_JOB = true;
						} else {
							cydelor_module.CAN_COMPLETE_JOB = false;
						}

						success = true;
					}
				}
				else
				{
					// No row means the name or hashed password did not match, and the static
					// fields keep their login-time values.
					Console.WriteLine ("Database has no record of this user..... !!!!!");
					success = false;
				}
			}
			catch(Exception ex){
				// Any failure, including opening the database file, lands here and the method
				// reports false instead of throwing.
				Console.WriteLine ("Error Obtaining User information... The error is...");
				Console.WriteLine (ex);

				success = false;
			}
			return success;
		}
	}
}
