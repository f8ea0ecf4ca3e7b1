using System;
using Android.Content;
using Android.App;
using System.Text;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.IO;


namespace WelroTo
{
	/// <summary>
	/// Every member is static and shared by the whole process, with no locking around reads or
	/// writes.
	/// </summary>
	public class cydelor_module
	{
		// APPLICATION SETTINGS
		public static int Client_Type_Syncronisation { get; set; }
		public static int Document_Type_Syncronisation { get; set; }
		public static string Data_Source_Name { get; set; } = "DSN=hh";
		public static byte tcp_port_connect { get; set; }
		public static decimal SYSTEM_TIMEZONE_OFFSET { get; set; }
		public static string GOOGLE_MAPS_KEY { get; set; } = "YOUR_GOOGLE_MAPS_KEY";
		public static string SYSTEM_DEFAULT_STATE { get; set; } = "NSW";
		public static string SYSTEM_DEFAULT_COUNTRY { get; set; } = "Australia";
		public static string REGISTERED_PHONE_EXT { get; set; } = "";

		// USER DETAILS
		public static int USER_ID { get; set; }
		public static int USER_PERSON_ID { get; set; }
		public static string USER_PASSWORD { get; set; } = "";
		public static int LOGIN_PERSON_ID { get; set; }
		public static string USER_NAME { get; set; } = "";
		public static byte USER_LEVEL { get; set; }
		public static int USER_PM { get; set; }
		public static byte USER_ACTIVE { get; set; }
		public static byte USER_ACTIVITY_MONITORED { get; set; }
		public static byte user_kick { get; set; }

		// MONITORING SITE DETAILS
		public static string MONITORING_SITE_NAME { get; set; } = "";
		public static byte RECEIVER_CHECK_HEARTBEAT { get; set; } = 0;
		public static byte PROACTIVE_CHECK_HEARTBEAT { get; set; } = 0;
		public static byte SMS_CHECK_HEARTBEAT { get; set; } = 0;
		public static byte GPS_CHECK_HEARTBEAT { get; set; } = 0;
		public static byte RFID_CHECK_HEARTBEAT { get; set; } = 0;
		public static byte MANPOWER_CHECK_HEARTBEAT { get; set; } = 0;
		public static byte TERMINAL_CHECK_HEARTBEAT { get; set; } = 0;
		public static byte OPERATOR_CHECK_HEARTBEAT { get; set; } = 0;
		public static byte OPERATOR_ALERT_DISPLAYED { get; set; } = 0;
		// END INFORMATION
		public static int INCIDENT_DESCRIPTION_MIN_WORDS { get; set; } = 5;
		public static byte STATUS_CHECK_HEARTBEAT { get; set; } = 0;
		public static byte ASTERISK_CHECK_HEARTBEAT { get; set; } = 0;
		public static int RECEIVER_HEARTBEAT_TIMEOUT { get; set; } = 360;
		public static int OPERATOR_HEARTBEAT_TIMEOUT { get; set; } = 360;
		public static int TERMINAL_HEARTBEAT_TIMEOUT { get; set; } = 360;
		public static int OPERATOR_INACTIVE_ACTION_TIME { get; set; } = 30;
		// USER LOGIN AND LISTENER PORTS
		public static int PRI_STATUS_LISTENER_PORT { get; set; } = 86;
		public static int SEC_STATUS_LISTENER_PORT { get; set; } = 84;
		// USER OPERATION DATA
		public static byte USER_IS_ACTIVE { get; set; } = 1;
		public static long MON_LAST_OPERATION_ID { get; set; } = -1;
		public static int MON_INTERVENTION_ITEMS { get; set; } = -1;
		public static int MON_PENDING_ITEMS { get; set; } = -1;
		public static long MAN_LAST_OPERATION_ID { get; set; } = -1;
		public static int MAN_INTERVENTION_ITEMS { get; set; } = -1;
		public static int MAN_PENDING_ITEMS { get; set; } = -1;
		public static long DVR_LAST_OPERATION_ID { get; set; } = -1;
		public static int DVR_INTERVENTION_ITEMS { get; set; } = -1;
		public static int DVR_PENDING_ITEMS { get; set; } = -1;
		public static long CALL_LAST_OPERATION_ID { get; set; } = -1;
		public static int CALL_INTERVENTION_ITEMS { get; set; } = -1;
		public static int CALL_PENDING_ITEMS { get; set; } = -1;

		// SMS DATA
		public static int NEW_INCOMING_SMS { get; set; } = 0;
		public static int NEW_OUTGOING_SMS { get; set; } = 0;
		public static string STATUS_SMS_ID { get; set; } = "";
		public static string STATUS_SMS_PHONE_ID { get; set; } = "";
		public static string STATUS_SMS_PERSON_ID { get; set; } = "";
		public static string STATUS_SMS_NUMBER { get; set; } = "";
		public static string STATUS_SMS_DESCRIPTION { get; set; } = "";
		public static string STATUS_SMS_TYPE { get; set; } = "";
		public static string STATUS_SMS_STATUS { get; set; } = "";
		public static string STATUS_SMS_DISPLAY_NAME { get; set; } = "";
		public static string STATUS_SMS_DATE { get; set; } = "";
		public static string STATUS_SMS_TIME { get; set; } = "";
		// MISC.
		public static int CHANGED_WEBSITE_ITEMS { get; set; } = 0;
		public static string CONNECTION_STATUS { get; set; } = "";
		public static byte EVENT_TYPE { get; set; } = 0;
		public static string MONITORING_CLIENT_VERSION { get; set; }
		public static string MONITORING_CLIENT_VERSION_INSTALLED { get; set; }

		// STANDARD VALIDATIONS
		public static string DATE_FORMAT_SHORT { get; set; } = "dd MMM";
		public static string DATE_FORMAT_MEDIUM { get; set; } = "dd/MM/yy";
		public static string DATE_FORMAT_LONG { get; set; } = "ddd dd/MMM/yyyy";
		public static byte CHECK_FOR_UPDATES { get; set; } = 0;
		public static byte ALLOW_ROTATE { get; set; } = 0;
		public static byte SHOW_ONLY_ME { get; set; } = 0;
		public static int LISTVIEW_LIMIT { get; set; } = 100;
		public static byte MONITORING_MULTI_SELECT { get; set; } = 1;
		public static int LAST_EVENT_NUMBER { get; set; } = 0;
		public static int FORM_LOADED { get; set; } = 0;
		public static int SEARCH_RESULT_LIMIT { get; set; } = 25;
		// JOBNET
		public static string JOBNET_JOB_STATUS { get; set; } = "Job Is Active";
		public static string JOBNET_ENQUIRY_STATUS { get; set; } = "Show All";
		public static string JOBNET_ENQUIRY_TYPE { get; set; } = "Show All";
		public static bool SHOW_JOB_INVOICE_AMOUNT { get; set; } = false;
		public static bool CAN_COMPLETE_JOB { get; set; } = false;
		public static bool CAN_VIEW_FULL_SCHEDULE { get; set; } = false;
		// ADVANCED OPTIONS AND BOOKMARKS
		public static byte ADVANCED_OPTIONS { get; set; } = 0;
		public static int BOOKMARK_ITEMS { get; set; } = 0;
		public static int USER_BEURO_ID { get; set; } = 0;
		public static int PAYMENT_SUBMISSION_ITEMS { get; set; } = 0;
		public static byte NEW_SYSTEM_MESSAGE { get; set; } = 0;
		public static int MENU_COUNT { get; set; } = 0;

		// Internet connection to central server
		public static string SERVER_URL { get; set; } = "http://server.example/montest/";

		// Direct connection to server 
		public static string SERVER_IP { get; set; } = "server.example";
		public static int SERVER_PORT { get; set; } = 82;
		// Variables defined to overwrite current settings
		public static int DATABASE_ERROR { get; set; } = 0;
		public static int TIMEOUT_PRI_1 { get; set; } = 30;
		public static int TIMEOUT_PRI_2 { get; set; } = 30;
		public static int TIMEOUT_PRI_3 { get; set; } = 30;
		public static int TIMEOUT_PRI_4 { get; set; } = 30;
		public static int TIMEOUT_PRI_5 { get; set; } = 30;
		// Variables defined to overwrite current settings
		public static byte REFRESH_MON_STATUS { get; set; } = 0;
		public static byte REFRESH_MAN_STATUS { get; set; } = 0;
		public static byte REFRESH_SYS_STATUS { get; set; } = 0;
		public static byte REFRESH_GPS_STATUS { get; set; } = 0;
		public static byte REFRESH_RFID_STATUS { get; set; } = 0;
		public static byte REFRESH_SMS_STATUS { get; set; } = 0;
		public static byte REFRESH_PHN_STATUS { get; set; } = 0;
		public static byte REFRESH_USR_STATUS { get; set; } = 0;
		public static byte REFRESH_VID_STATUS { get; set; } = 0;
		public static byte REFRESH_MMS_STATUS { get; set; } = 0;
		public static byte REFRESH_HBT_STATUS { get; set; } = 0;
		public static byte REFRESH_CALL_STATUS { get; set; } = 0;
		// Variables defined to overwrite current settings
		public static byte OPEN_MON_STATUS_FORM { get; set; } = 0;
		public static byte OPEN_MAN_STATUS_FORM { get; set; } = 0;
		public static byte OPEN_SYS_STATUS_FORM { get; set; } = 0;
		public static byte OPEN_HRT_STATUS_FORM { get; set; } = 0;
		public static byte OPEN_GPS_STATUS_FORM { get; set; } = 0;
		public static byte OPEN_SMS_STATUS_FORM { get; set; } = 0;
		public static byte OPEN_PHN_STATUS_FORM { get; set; } = 0;
		public static byte OPEN_USR_STATUS_FORM { get; set; } = 0;
		public static byte OPEN_RFD_STATUS_FORM { get; set; } = 0;
		public static byte OPEN_CALL_STATUS_FORM { get; set; } = 0;
		public static byte OPEN_VID_STATUS_FORM { get; set; } = 0;
		public static int terminal_heartbeat_value { get; set; }
		public static int operator_heartbeat_value { get; set; } = 360;
		public static int server_heartbeat_value { get; set; }
		public static int proactive_heartbeat_value { get; set; }
		public static int receiver_heartbeat_value { get; set; }
		public static int gps_heartbeat_value { get; set; }
		public static int rfid_heartbeat_value { get; set; }
		public static int manpower_heartbeat_value { get; set; }
		public static int asterisk_heartbeat_value { get; set; }
		public static int sms_heartbeat_value { get; set; }
		public static int dvrconn_heartbeat_value { get; set; }
		public static int disconnection_timer { get; set; }
		public static double GPS_LONGITUDE { get; set; }
		public static double GPS_LATITUDE { get; set; }
		// User options
		public static int USER_SPEECH_ON { get; set; } = 1;
		public static int USER_BEEP_ON { get; set; } = 1;
		public static int USER_POPUP_PM { get; set; } = 1;
		public static int USER_LIST_LINES { get; set; } = 1;
		public static int USER_REMEMBER_ME_DEFAULT { get; set; } = 0;
		public static byte USER_REQUIRE_PERSISTANT_LOGIN { get; set; } = 0;
		public static int REFRESH_INTERVAL { get; set; } = 6000;
		public static int TOOLTIP_ON { get; set; } = 0;
		public static int STARTUP_ITEMS { get; set; } = 30;
		public static int AUTO_SEARCH { get; set; } = 0;
		public static int DISPLAY_CLOCK { get; set; } = 1;
		public static int STICKY_MENU { get; set; } = 0;
		// Sound files
		public static string SOUND_DISCONNECT { get; set; } = "";
		public static string SOUND_RECONNECT { get; set; } = "";
		public static string SOUND_NEW_PM { get; set; } = "";
		public static string SOUND_PRI_1 { get; set; } = "";
		public static string SOUND_PRI_2 { get; set; } = "";
		public static string SOUND_PRI_3 { get; set; } = "";
		public static string SOUND_PRI_4 { get; set; } = "";
		public static string SOUND_PRI_5 { get; set; } = "";
		public static string SOUND_PRI_6 { get; set; } = "";

		/// <summary>
		/// This function will start the client updater
		/// </summary>
		public static byte download_monitoring_client ()
		{
			// The relative name is resolved against the current working directory. Process.Start
			// throws if the file cannot be started, and otherwise the method always returns 0.
			System.Diagnostics.Process.Start ("SyleRo_Update.exe");
			return 0;
		}

		/// <summary>
		/// This function will calculate the distance between two lat and long points
		/// </summary>
		public static double gps_distance (double gps_latitude_1, double gps_longitude_1, double gps_latitude_2, double gps_longitude_2)
		{
			double lat1 = 0;
			double lon1 = 0;
			double lat2 = 0;
			double delon = 0;
			double cosvalue = 0;
			double distance = 0;
			//
			//  Convert degrees to radians
			//
			lat1 = gps_latitude_1 * 0.017453292519943295;

			lon1 = gps_longitude_1 * 0.017453292519943295;

			lat2 = gps_latitude_2 * 0.017453292519943295;

			delon = (gps_longitude_2 * 0.017453292519943295) - (lon1);
			//
			//  Calculate the cosine of the combined angles of separation 
			//
			cosvalue = Math.Pow(Math.Sin((lat2 - lat1) / 2), 2) + Math.Cos(lat1) * Math.Cos(lat2) * Math.Pow(Math.Sin(delon / 2), 2);

			distance = 2 * Math.Atan2(System.Math.Sqrt(cosvalue), System.Math.Sqrt(1 - cosvalue));

			// The radius 6376.5 gives kilometres. Two points one degree of latitude apart on the
			// same meridian give about 111.3.
			distance = 6376.5 * distance;
			return distance;
		}

		/// <summary>
		/// This function will visit the URL
		/// </summary> 
		public static byte visit_url (string site_url)
		{
			return 0;
		}

		/// <summary>
		/// This function will replace string with special characters to replicate correctly
		/// </summary> 
		public static string check_xml_string (string check_string)
		{
			check_string = check_string.Replace ("[br]", "\n");
			check_string = check_string.Replace ("[eq]", "=");

			return check_string;
		}

		/// <summary>
		/// This function will check for the valid length of a string
		/// </summary> 
		public static int check_valid_word_count (string check_explaination)
		{
			int tmp_count = 0;
			// Splits on single spaces only, so tabs and newlines do not separate words. "a fire at
			// the gate" counts 3. A null argument throws.
			foreach (string tmp_word in check_explaination.Split (' ')) {
				if (tmp_word != "" && tmp_word.Length >= 3) {
					tmp_count++;
				}
			}
			return tmp_count;
		}

		/// <summary>
		/// This function will double the special character ' in a string for database insertion; " is kept as it is
		/// </summary>
		public static string check_sql_string (string check_string)
		{
			int tmp_position = 0;

			// Markers are expanded first, so quotes produced by expansion are doubled too.
			check_string = check_xml_string (check_string);

			tmp_position = check_string.IndexOf ("'");
			while (tmp_position != -1) {
				check_string = check_string.Insert (tmp_position + 1, "'");
				// Moves onto the quote just inserted, so the search starts after it. Without this
				// step the inserted quote would be found again and the loop would never end.
				// "O'Neil" becomes "O''Neil".
				tmp_position++;
				try {
					tmp_position = check_string.IndexOf ("'", tmp_position + 1);
				} catch {
					tmp_position = -1;
				}
			}
			return check_string;
		}

		/// <summary>
		/// This function will check and replace the special character to convert to post string
		/// </summary>
		public static string check_post_string (string check_string, byte sql_direct)
		{
			int tmp_position = 0;

			// Percent signs are handled before the replacements below, because those replacements
			// add their own '%' characters, which must not be escaped again. A '%' already
			// followed by "25" is left as is, so "%25" passes unchanged.
			tmp_position = check_string.IndexOf ("%");
			while (tmp_position != -1) {
				try {
					if (check_string.Substring (tmp_position + 1, 2) != "25") {
						check_string = check_string.Insert (tmp_position + 1, "25");
					}
					tmp_position = check_string.IndexOf ("%", tmp_position + 1);
				} catch {
					// Substring throws when fewer than two characters follow the '%', as in "50%",
					// which becomes "50%25". That case also ends the loop.
					check_string = check_string.Insert (tmp_position + 1, "25");
					tmp_position = -1;
				}
			}

			check_string = check_string.Replace (";", "%3B");
			check_string = check_string.Replace ("/", "%2F");
			check_string = check_string.Replace ("?", "%3F");
			check_string = check_string.Replace (":", "%3A");
			check_string = check_string.Replace ("@", "%40");
			check_string = check_string.Replace ("&", "%26");
			check_string = check_string.Replace ("=", "%3D");
			check_string = check_string.Replace ("+", "%2B");
			check_string = check_string.Replace ("$", "%24");
			check_string = check_string.Replace (",", "%2C");

			return check_string;
		}

		/// <summary>
		/// This function will check for a valid card number for luhn check
		/// </summary>
		public static bool is_valid_luhn_number (string card_number)
		{
			// Each entry plus its own digit gives the digit sum of twice that digit, e.g. 7 + (-2)
			// = 5 = 1 + 4 from 14, and 4 + 4 = 8. So the doubled digit is never formed, and the
			// table must keep ten entries in this order.
			int[] doubleDigit = new int[] {
				0,
				1,
				2,
				3,
				4,
				-4,
				-3,
				-2,
				-1,
				0
			};
			int tmp_total = 0;
			bool doubleDigitLocation = false;

			char[] digits = card_number.ToCharArray();
			// Walks right to left, so the doubled positions are the second, fourth, and so on from
			// the end. "79927398713" totals 70 and passes. An empty string totals 0 and returns
			// true.
			for (int i = digits.Length - 1; i > -1; i--) {
				// Assumes ASCII digits. A non-digit is added as its raw offset, and on a doubled
				// position it indexes outside the table and throws IndexOutOfRangeException.
				int tmp_number = digits[i] - 48;
				tmp_total = tmp_total + tmp_number;
				if (doubleDigitLocation) {
					tmp_total = tmp_total + doubleDigit[tmp_number];
				}
				doubleDigitLocation = !doubleDigitLocation;
			}
			return ((tmp_total % 10) == 0);
		}

		/// <summary>
		/// This function will get the directory of the executable
		/// </summary>
		public static string executable_directory ()
		{
			string tmp_dir = "";
			string exe_name = "";

			exe_name = System.Reflection.Assembly.GetExecutingAssembly ().GetName ().Name;
			exe_name = exe_name + ".exe";

			tmp_dir = System.Reflection.Assembly.GetExecutingAssembly ().Location;
			// Removes as many trailing characters as the assembly name plus ".exe". The result
			// keeps the trailing directory separator.
			tmp_dir = tmp_dir.Substring (0, tmp_dir.Length - exe_name.Length);
			return tmp_dir;

		}

		/// <summary>
		/// This function will strip the version string for comparison
		/// </summary>
		public static string strip_version_string (string check_string)
		{
			string tmp_check_characters = ".";
			int i = 0;
			string tmp_character;
			string tmp_string = "";


			// Drops every '.', e.g. "1.2.10" becomes "1210".
			for (i = 0; i <= check_string.Length - 1; i++) {
				tmp_character = Convert.ToString (check_string [i]);
				if (tmp_check_characters.IndexOf (tmp_character) == -1) {
					tmp_string = tmp_string + tmp_character;
				}
			}
			check_string = tmp_string;
			return check_string;
		}

		public static void Set_Local_Config (string configuration_name, string configuration_value)
		{
		}

		public static string Get_Local_Config (string configuration_name)
		{
			return "";
		}

		/// <summary>
		/// INI files
		/// </summary>
		public static string GetFilePath ()
		{
			return ("Redundant Code");
		}

		/// <summary>
		/// This function get required length charcters from the left side of a string
		/// </summary>
		public static string Left (string text, int length)
		{
			// check if the length if valid
			if (length < 0) {
				// A null text throws NullReferenceException at text.Length before any range check
				// on it.
				throw new ArgumentOutOfRangeException ("length", length, "length must be > 0");
			} else if (length == 0 || text.Length == 0) {
				// if we want none of the string or the string is empty, return an empty string
				return "";
			} else if (text.Length <= length) {
				// if the string length is equal or less than the required
				// return the orginial string
				return text;
			} else {
				// otherwise return the required subset of the string
				return text.Substring (0, length);
			}
		}


		/// <summary>
		/// This function returns todays date
		/// </summary>
		public static long todays_date ()
		{
			DateTime BaseDate = new DateTime (1970, 1, 1, 0, 0, 0);
			// Uses local time, so results follow the device clock and time zone, and the count is
			// taken from the base day.
			DateTime TodayDate = DateTime.Now;
			return DateAndTime.DateDiff (DateInterval.Day, BaseDate, TodayDate);
		}

		/// <summary>
		/// This function returns todays date in seconds
		/// </summary>
		public static long todays_date_seconds ()
		{
			DateTime BaseDate = new DateTime (1970, 1, 1, 0, 0, 0);
			DateTime TodayDate = DateTime.Now;
			return DateAndTime.DateDiff (DateInterval.Second, BaseDate, TodayDate);
		}

		/// <summary>
		/// This function returns epoch date
		/// </summary>
		public static DateTime epoch_date (int days_from_epoch)
		{
			DateTime BaseDate = new DateTime (1970, 1, 1, 0, 0, 0);
			// A count from todays_date maps back to the midnight that starts that day.
			System.TimeSpan Timing = new System.TimeSpan (days_from_epoch, 0, 0, 0);
			return BaseDate.Add (Timing);
		}
		/// <summary>
		/// This function returns epoch date
		/// </summary>
		public static DateTime epoch_date_seconds (double seconds_from_epoch)
		{
			DateTime BaseDate = new DateTime (1970, 1, 1, 0, 0, 0);
			//
			return BaseDate.AddSeconds (seconds_from_epoch);
		}
			
		/// <summary>
		/// This function will copmile the logic and communicate with the server to insert a new bookmark item
		/// </summary>
		public static int add_bookmark_object (string bookmark_id, string bookmark_description, string bookmark_item, string bookmark_item_id)
		{
			string sPostString = "";
			string sErrorString = "";
			int iReturnValue = -1;

			sPostString = "uid=" + USER_ID + "&pw=" + USER_PASSWORD + "&query_mode=1";

			// Object deatils
			sPostString = sPostString + "&bookmark_id=" + bookmark_id;
			// Only the description goes through check_post_string. The other values are appended
			// as given, so they must not contain '&' or '='.
			sPostString = sPostString + "&bookmark_description=" + check_post_string (bookmark_description, 0);
			//
			// User deatils
			sPostString = sPostString + "&user_id=" + USER_ID;
			// Object and Assigned Bureau details
			sPostString = sPostString + "&bookmark_item=" + bookmark_item;
			sPostString = sPostString + "&bookmark_item_id=" + bookmark_item_id;
			sPostString = sPostString + "&bookmark_status=1";
			// Creation details
			sPostString = sPostString + "&bookmark_created_by=" + USER_ID;
			sPostString = sPostString + "&bookmark_created_date=" + todays_date ();
			// Revision details
			sPostString = sPostString + "&bookmark_revised_by=" + USER_ID;
			sPostString = sPostString + "&bookmark_revised_date=" + todays_date ();
			// Client Syncronisation
			sPostString = sPostString + "&record_syncronise=" + Client_Type_Syncronisation;

			try {
				// create a request to the URL to communicate with
				WebRequest objWebRequest = WebRequest.Create (SERVER_URL + "insert_bookmark_record_xml.php");
				objWebRequest.ContentType = "application/x-www-form-urlencoded";
				objWebRequest.Method = "POST";
				//
				// convert the post content into a byte
				byte[] byteArray = Encoding.UTF8.GetBytes (sPostString);
				//
				// set up the packet to have a 
				// -> content length
				// -> content type
				// -> set the method to POST because we don't want to send data normally
				// -> then write the byte stream into the request
				//
				Stream requestStream = null;
				try {
					// ContentLength has to be set before GetRequestStream. The finally block
					// closes the stream so the body is complete before GetResponse is called.
					objWebRequest.ContentLength = byteArray.Length;
					requestStream = objWebRequest.GetRequestStream ();
					requestStream.Write (byteArray, 0, byteArray.Length);
				} catch (System.Net.WebException ex) {
					// A failed write still falls through to GetResponse, whose outcome then
					// decides the result.
					sErrorString = "";
				} finally {
					if (requestStream != null) {
						requestStream.Close ();
					}
				}

				// grabs the response from the HTML page I was accessing
				try {
					WebResponse objWebResponse = objWebRequest.GetResponse ();
					if (objWebResponse == null) {
						sErrorString = "";
					} else {
						StreamReader objStreamReader = new StreamReader (objWebResponse.GetResponseStream ());
						sErrorString = objStreamReader.ReadToEnd ().Trim ();
						objWebResponse.Close ();
					}
				} catch (System.Net.WebException ex) {
					sErrorString = "";
				}
			} catch (System.Exception ex) {
				sErrorString = "";
			}

			// IndexOf gives the position of the marker, which is then collapsed to 1. The only
			// results are therefore 1 (server answered with "<OK>") or -1 (any other reply, or any
			// exception). The counter grows only on success.
			iReturnValue = sErrorString.IndexOf ("<OK>");
			if (iReturnValue != -1) {
				iReturnValue = 1;
				BOOKMARK_ITEMS++;
			}
			return iReturnValue;
		}

		/// <summary>
		/// Get local configuration data from the Android App
		/// </summary>
		public static string GET_local_config (string configuration_name)
		{
			string tmpLocalConfigData = "";
			tmpLocalConfigData = Android.App.Application.Context.GetSharedPreferences ("zalmeNix", Android.Content.FileCreationMode.Private).GetString (configuration_name, null);
			// A missing key and a key stored as "" both come back as "".
			if (tmpLocalConfigData == null) {
				return "";
			} else {
				return tmpLocalConfigData;
			}
		}

		/// <summary>
		/// Set local configuration data from the Android App
		/// </summary>
		public static void SET_local_config (string configuration_name, string configuration_value)
		{
			var editor = Android.App.Application.Context.GetSharedPreferences ("zalmeNix", FileCreationMode.Private).Edit ();
			editor.Remove (configuration_name);
			editor.PutString (configuration_name, configuration_value);
			// Apply updates the in-memory preferences at once and writes to disk in the
			// background.
			editor.Apply ();
		}

		/// <summary>
		/// Store a configuration value in the local database's bb_config table
		/// </summary>
		public static void update_config (string configuration_name, string configuration_value)
		{
			using (var dbconnection = new Mono.Data.Sqlite.SqliteConnection ("Data Source=" + cydelor_database_module.local_database_path ()))
			using (var dbcommand = dbconnection.CreateCommand ()) {
				dbcommand.CommandText = "UPDATE bb_config SET config_value = @config_value WHERE config_name = @config_name";
				dbcommand.Parameters.AddWithValue ("@config_name", configuration_name);
				dbcommand.Parameters.AddWithValue ("@config_value", configuration_value);
				dbconnection.Open ();
				// ExecuteNonQuery returns 0 when no row has this name, and only then is a row
				// inserted. SQLite counts matched rows even when the value is unchanged, so an
				// existing name is never inserted twice by one call.
				if (dbcommand.ExecuteNonQuery () == 0) {
					// Reuses the two parameters bound above, so the names in both statements must
					// match.
					dbcommand.CommandText = "INSERT INTO bb_config (config_name, config_value) VALUES (@config_name, @config_value)";
					dbcommand.ExecuteNonQuery ();
				}
			}
		}

		/// <summary>
		/// Get GPS distance from two locations in K, N, M
		/// </summary>
		public static double GET_gps_distance (double lat1, double lon1, double lat2, double lon2, char unit)
		{
			double theta = lon1 - lon2;
			double dist = Math.Sin (deg2rad (lat1)) * Math.Sin (deg2rad (lat2)) + Math.Cos (deg2rad (lat1)) * Math.Cos (deg2rad (lat2)) * Math.Cos (deg2rad (theta));
			// Rounding can push dist just above 1 for identical points, and Acos would then return
			// NaN. The clamp keeps it at 0.
			dist = Math.Acos (Math.Min (dist, 1.0));
			dist = rad2deg (dist);
			// Degrees of arc times 60 gives nautical miles, and times 1.1515 gives statute miles.
			// One degree is about 69.09 miles, or 111.19 with 'K'.
			dist = dist * 60 * 1.1515;
			// 'K' gives kilometres and 'N' gives nautical miles. Any other character returns
			// statute miles.
			if (unit == 'K') {
				dist = dist * 1.609344;
			} else if (unit == 'N') {
				dist = dist * 0.8684;
			}
			return (dist);
		}

		private static double deg2rad (double deg)
		{
			return (deg * Math.PI / 180.0);
		}

		private static double rad2deg (double rad)
		{
			return (rad / Math.PI * 180.0);
		}

		public static bool Validator (object sender, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
		{
			// Matches RemoteCertificateValidationCallback. It returns true only when the platform
			// reported no certificate policy error.
			return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
		}
	}
}
