/*
 * Logs a user in against a remote server and mirrors the returned account settings into shared
 * static fields on cydelor_module and into the local bb_users table. cydelor_login runs first: it
 * loads the username, server and password from local config, turns the password into an uppercase
 * MD5 hex string and builds the base server URL, storing all three on cydelor_module.
 * GET_user_record and GET_portal_user_record then post those stored credentials to a login script,
 * parse the XML reply, copy each returned value into shared fields and insert or update the
 * matching local row. agree_to_terms_of_service posts an acceptance flag and only sends anything
 * once USER_ID is non-zero, which in this file only a successful record fetch sets.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml;
using Mono.Data.Sqlite;
using System.Net.NetworkInformation;
using System.Net;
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
        //'********************** METHODS TO GET DETAILS FROM XML FILE *******************************************************************************************
        public static int GET_user_record(String username)
        {
            // Fetches the account for the stored login and applies it. With users in the reply,
            // the result is what check_database_exists returned for the last one, with a 0 raised
            // to 1. It returns -1 when the reply parses but holds no id element. It returns 0 when
            // username is empty or the reply cannot be parsed; an empty reply, which every network
            // failure leaves, is not valid XML. The username argument is used only for the local
            // existence check; the name actually posted is cydelor_module.USER_NAME.
            string responseXml = "";
            int i = 0;
            // Holds the existence-check result for the user being processed; 0 sends that user to
            // the INSERT branch.
            byte new_record = 0;
            var doc = new XmlDocument();
            int ReturnCode = 0;

            // An empty username skips the request and the parse, so the method returns 0 and no
            // shared field is touched.
            if (username != "")
            {
                try
                {
                    String strPostData = "";
                    String PackageVersionName;
                    // The application label and version name are sent together as the rv field,
                    // joined by a single space.
                    String PackageLabel = Android.App.Application.Context.ApplicationInfo.NonLocalizedLabel.ToString();
                    PackageVersionName = Android.App.Application.Context.PackageManager.GetPackageInfo(Android.App.Application.Context.PackageName, default(Android.Content.PM.PackageInfoFlags)).VersionName;
                
                    // Only the user name is percent-encoded. The password is appended as
                    // cydelor_login leaves it, an uppercase hex MD5 digest, and hex digits need no
                    // encoding.
                    strPostData = "un=" + Uri.EscapeDataString(cydelor_module.USER_NAME);
                    strPostData = strPostData + "&pw=" + cydelor_module.USER_PASSWORD;
                    strPostData = strPostData + "&rv=" + PackageLabel + ' ' + PackageVersionName;

                    // After cydelor_login, SERVER_URL already ends in a slash, so the script name
                    // is appended directly.
                    String sURL = cydelor_module.SERVER_URL + "cydelor_login_xml.php";
                    Console.WriteLine("Login URL is " + sURL);

                    // NB: This line is required in .NET as .NET checks if a trusted CA has signed the SSL certificate for the site. 
                    System.Net.ServicePointManager.ServerCertificateValidationCallback = (se, cert, chain, sslerror) =>
                    {
                        // The callback is process-wide on ServicePointManager. After this
                        // assignment, every later HTTPS request in the app is judged by
                        // cydelor_module.Validator, not only this login.
                        return cydelor_module.Validator(se, cert, chain, sslerror);
                    };

                    System.Net.WebRequest loginRequest;
                    loginRequest = System.Net.WebRequest.Create(sURL);
                    loginRequest.ContentType = "application/x-www-form-urlencoded";
                    loginRequest.Method = "POST";
                    // The form body is encoded as ASCII, and its byte count becomes ContentLength,
                    // which has to be set before GetRequestStream is called.
                    var bytes = System.Text.Encoding.ASCII.GetBytes(strPostData);
                    System.IO.Stream rstream = null;
                    // A WebException while sending is only logged, and control still falls through
                    // to GetResponse below. Any other exception type skips to the outer catch and
                    // leaves responseXml empty.
                    try {
                        loginRequest.ContentLength = bytes.Length;
                        rstream = loginRequest.GetRequestStream();
                        rstream.Write(bytes, 0, bytes.Length);
                    } catch (WebException xv) {
                        Console.WriteLine(xv);
                        responseXml = "";
                    } finally {
                        // The request stream is closed whether or not the write succeeded, which
                        // completes the request body before the response is requested.
                        if (rstream != null)
                            rstream.Close();
                    }

                    try {
                        // GetResponse throws WebException for failed connections and for HTTP
                        // error statuses. A non-success reply therefore ends up as an empty
                        // responseXml rather than as an error body handed to the parser.
                        System.Net.WebResponse objResponse = loginRequest.GetResponse();
                        if (objResponse == null) {
                            responseXml = "";
                        } else {
                            StreamReader stream = new StreamReader(objResponse.GetResponseStream());
                            // The whole body is read and trimmed, because whitespace ahead of an
                            // XML declaration would make LoadXml reject the document.
                            responseXml = stream.ReadToEnd().Trim();
                            stream.Close();
                            stream.Dispose();   
                        }

                    } catch (WebException we) {
                        Console.WriteLine(we);
                        responseXml = "";
                    }
             
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                    responseXml = "";
                }

                try
                {
                    // LoadXml throws on an empty string. Every network failure above therefore
                    // lands in the catch at the bottom with ReturnCode still 0, never -1.
                    doc.LoadXml(responseXml);

                    // Each tag is fetched as a document-wide list, and the lists are read in
                    // parallel by the same index i, so the nth id pairs with the nth occurrence of
                    // every other tag. An index past a list's end yields null, and the InnerText
                    // access then throws into the catch below.
                    XmlNodeList nodeUserIDs = doc.GetElementsByTagName("id");
                    XmlNodeList nodeUsername = doc.GetElementsByTagName("un");
                    XmlNodeList nodeKick = doc.GetElementsByTagName("uk");
                    XmlNodeList nodePersonId = doc.GetElementsByTagName("pi");
                    XmlNodeList nodeDisplayShortDate = doc.GetElementsByTagName("ds");
                    XmlNodeList nodeDisplayMediumDate = doc.GetElementsByTagName("dm");
                    XmlNodeList nodeDisplayLongDate = doc.GetElementsByTagName("dl");
                    XmlNodeList nodeBeepOn = doc.GetElementsByTagName("bp");
                    XmlNodeList nodeUserBureau = doc.GetElementsByTagName("bi");
                    XmlNodeList nodeSpeechOn = doc.GetElementsByTagName("sp");
                    XmlNodeList nodeListLines = doc.GetElementsByTagName("ll");
                    XmlNodeList nodeMultiSelect = doc.GetElementsByTagName("ms");
                    XmlNodeList nodeUserActive = doc.GetElementsByTagName("ua");
                    XmlNodeList nodeUserActivity = doc.GetElementsByTagName("am");
                    XmlNodeList nodeUserLevel = doc.GetElementsByTagName("lv");
                    XmlNodeList nodeJobStatus = doc.GetElementsByTagName("jb");
                    XmlNodeList nodeEnquiryStatus = doc.GetElementsByTagName("es");
                    XmlNodeList nodeEnquiryType = doc.GetElementsByTagName("et");
                    XmlNodeList nodeAdvanced = doc.GetElementsByTagName("ao");
                    XmlNodeList nodePopupPM = doc.GetElementsByTagName("pm");
                    XmlNodeList nodeSite = doc.GetElementsByTagName("sn");
                    XmlNodeList nodeCountry = doc.GetElementsByTagName("co");
                    XmlNodeList nodeState = doc.GetElementsByTagName("st");
                    XmlNodeList nodeTimeZone = doc.GetElementsByTagName("tz");
                    XmlNodeList nodeDST = doc.GetElementsByTagName("sy");
                    XmlNodeList HB_Receiver = doc.GetElementsByTagName("hb1");
                    XmlNodeList HB_Receiver_Timeout = doc.GetElementsByTagName("ht1");
                    XmlNodeList HB_Proactive = doc.GetElementsByTagName("hb2");
                    XmlNodeList HB_Proactive_Timeout = doc.GetElementsByTagName("ht2");
                    XmlNodeList HB_DBLock = doc.GetElementsByTagName("hb3");
                    XmlNodeList HB_Operator = doc.GetElementsByTagName("hb4");
                    XmlNodeList HB_Terminal = doc.GetElementsByTagName("hb5");
                    XmlNodeList HB_Operator_Check = doc.GetElementsByTagName("hb6");
                    XmlNodeList HB_Opr_Timeout = doc.GetElementsByTagName("ht6");
                    XmlNodeList HB_Status = doc.GetElementsByTagName("hb7");
                    XmlNodeList HB_Term_Timeout = doc.GetElementsByTagName("ht7");
                    XmlNodeList HB_RFID = doc.GetElementsByTagName("hb8");
                    XmlNodeList HB_Manpower = doc.GetElementsByTagName("hb9");
                    XmlNodeList BMItems = doc.GetElementsByTagName("bm");
                    XmlNodeList I_TimeoutPri1 = doc.GetElementsByTagName("t1");
                    XmlNodeList I_TimeoutPri2 = doc.GetElementsByTagName("t2");
                    XmlNodeList I_TimeoutPri3 = doc.GetElementsByTagName("t3");
                    XmlNodeList I_TimeoutPri4 = doc.GetElementsByTagName("t4");
                    XmlNodeList I_TimeoutPri5 = doc.GetElementsByTagName("t5");
                    XmlNodeList I_PriStatusListenerPort = doc.GetElementsByTagName("p1");
                    XmlNodeList I_SecStatusListenerPort = doc.GetElementsByTagName("p2");
                    XmlNodeList I_MinIncidentDescLength = doc.GetElementsByTagName("mw"); 
                    XmlNodeList CM_ViewFullSchedule = doc.GetElementsByTagName("fs");
                    XmlNodeList I_ViewJobInvoiceInfo = doc.GetElementsByTagName("vi");
                    XmlNodeList I_CanCompleteJobs = doc.GetElementsByTagName("cj");

                    i = 0;
                    // One pass runs per id element. With several ids, each pass overwrites the
                    // same shared fields, so the last user's values are the ones left in
                    // cydelor_module.
                    for (; i <= nodeUserIDs.Count-1; i++)
                    {
                      // The lookup uses the method's username argument, not the name in the reply,
                      // and it runs before any shared field changes in this pass.
                      new_record = check_database_record_exists("bb_users", "username", username, 0);
 
                        // Convert.ToInt16, ToInt32 and ToByte throw on text that is not a number
                        // or is out of range, for example "256" for a byte. The exception jumps to
                        // the outer catch, and fields already assigned in this pass keep their new
                        // values.
                        cydelor_module.USER_NAME = cydelor_module.check_sql_string(nodeUsername[i].InnerText);
                        cydelor_module.USER_ID = System.Convert.ToInt32(nodeUserIDs[i].InnerText);
                        // The same pi value sets both LOGIN_PERSON_ID and USER_PERSON_ID.
                        cydelor_module.LOGIN_PERSON_ID = System.Convert.ToInt32(nodePersonId[i].InnerText);
                        cydelor_module.USER_PERSON_ID = System.Convert.ToInt32(nodePersonId[i].InnerText);
                        cydelor_module.USER_BEEP_ON = System.Convert.ToInt16(nodeBeepOn[i].InnerText);
                        cydelor_module.USER_BEURO_ID = System.Convert.ToInt32(nodeUserBureau[i].InnerText);
                        cydelor_module.USER_SPEECH_ON = System.Convert.ToInt16(nodeSpeechOn[i].InnerText);
                        cydelor_module.USER_POPUP_PM = System.Convert.ToInt16(nodePopupPM[i].InnerText);
                        cydelor_module.USER_LIST_LINES = System.Convert.ToInt16(nodeListLines[i].InnerText);
                        cydelor_module.MONITORING_MULTI_SELECT = System.Convert.ToByte(nodeMultiSelect[i].InnerText);
                        cydelor_module.USER_LEVEL = System.Convert.ToByte(nodeUserLevel[i].InnerText);
                        cydelor_module.USER_ACTIVE = System.Convert.ToByte(nodeUserActive[i].InnerText);
                        cydelor_module.USER_ACTIVITY_MONITORED = System.Convert.ToByte(nodeUserActivity[i].InnerText);
                        cydelor_module.DATE_FORMAT_SHORT = cydelor_module.check_sql_string(nodeDisplayShortDate[i].InnerText);
                        cydelor_module.DATE_FORMAT_MEDIUM = cydelor_module.check_sql_string(nodeDisplayMediumDate[i].InnerText);
                        cydelor_module.DATE_FORMAT_LONG = cydelor_module.check_sql_string(nodeDisplayLongDate[i].InnerText);
                        cydelor_module.JOBNET_JOB_STATUS = cydelor_module.check_sql_string(nodeJobStatus[i].InnerText);
                        cydelor_module.JOBNET_ENQUIRY_STATUS = cydelor_module.check_sql_string(nodeEnquiryStatus[i].InnerText);
                        cydelor_module.JOBNET_ENQUIRY_TYPE = cydelor_module.check_sql_string(nodeEnquiryType[i].InnerText);
                        cydelor_module.ADVANCED_OPTIONS = System.Convert.ToByte(nodeAdvanced[i].InnerText);
                        cydelor_module.user_kick = System.Convert.ToByte(nodeKick[i].InnerText);
                        cydelor_module.MONITORING_SITE_NAME = cydelor_module.check_sql_string(nodeSite[i].InnerText);
                        cydelor_module.SYSTEM_DEFAULT_COUNTRY = cydelor_module.check_sql_string(nodeCountry[i].InnerText);
                        cydelor_module.SYSTEM_DEFAULT_STATE = cydelor_module.check_sql_string(nodeState[i].InnerText);
                        // Each heartbeat field takes the tag held by the variable on its right.
                        // For instance, hb3 feeds GPS_CHECK_HEARTBEAT and hb4 feeds
                        // SMS_CHECK_HEARTBEAT, so check the tag itself when changing one of these
                        // lines.
                        cydelor_module.RECEIVER_CHECK_HEARTBEAT = System.Convert.ToByte(HB_Receiver[i].InnerText);
                        cydelor_module.PROACTIVE_CHECK_HEARTBEAT = System.Convert.ToByte(HB_Proactive[i].InnerText);
                        cydelor_module.GPS_CHECK_HEARTBEAT = System.Convert.ToByte(HB_DBLock[i].InnerText);
                        cydelor_module.SMS_CHECK_HEARTBEAT = System.Convert.ToByte(HB_Operator[i].InnerText);
                        cydelor_module.RFID_CHECK_HEARTBEAT = System.Convert.ToByte(HB_RFID[i].InnerText);
                        cydelor_module.MANPOWER_CHECK_HEARTBEAT = System.Convert.ToByte(HB_Manpower[i].InnerText);
                        cydelor_module.TERMINAL_CHECK_HEARTBEAT = System.Convert.ToByte(HB_Terminal[i].InnerText);
                        cydelor_module.OPERATOR_CHECK_HEARTBEAT = System.Convert.ToByte(HB_Operator_Check[i].InnerText);
                        cydelor_module.STATUS_CHECK_HEARTBEAT = System.Convert.ToByte(HB_Status[i].InnerText);
                        // Timeouts follow the same pairing and are read as 16-bit values: ht6
                        // feeds OPERATOR_HEARTBEAT_TIMEOUT, ht2 feeds TERMINAL_HEARTBEAT_TIMEOUT,
                        // ht7 feeds OPERATOR_INACTIVE_ACTION_TIME and ht1 feeds
                        // RECEIVER_HEARTBEAT_TIMEOUT.
                        cydelor_module.OPERATOR_HEARTBEAT_TIMEOUT = System.Convert.ToInt16(HB_Opr_Timeout[i].InnerText);
                        cydelor_module.TERMINAL_HEARTBEAT_TIMEOUT = System.Convert.ToInt16(HB_Proactive_Timeout[i].InnerText);
                        cydelor_module.OPERATOR_INACTIVE_ACTION_TIME = System.Convert.ToInt16(HB_Term_Timeout[i].InnerText);
                        cydelor_module.RECEIVER_HEARTBEAT_TIMEOUT = System.Convert.ToInt16(HB_Receiver_Timeout[i].InnerText);
                        cydelor_module.BOOKMARK_ITEMS = System.Convert.ToInt16(BMItems[i].InnerText);
                        cydelor_module.TIMEOUT_PRI_1 = System.Convert.ToInt16(I_TimeoutPri1[i].InnerText);
                        cydelor_module.TIMEOUT_PRI_2 = System.Convert.ToInt16(I_TimeoutPri2[i].InnerText);
                        cydelor_module.TIMEOUT_PRI_3 = System.Convert.ToInt16(I_TimeoutPri3[i].InnerText);
                        cydelor_module.TIMEOUT_PRI_4 = System.Convert.ToInt16(I_TimeoutPri4[i].InnerText);
                        cydelor_module.TIMEOUT_PRI_5 = System.Convert.ToInt16(I_TimeoutPri5[i].InnerText);
                        // Listener ports are converted as Int32, so values above 32767 still fit,
                        // unlike the Int16 fields above.
                        cydelor_module.PRI_STATUS_LISTENER_PORT = System.Convert.ToInt32(I_PriStatusListenerPort[i].InnerText);
                        cydelor_module.SEC_STATUS_LISTENER_PORT = System.Convert.ToInt32(I_SecStatusListenerPort[i].InnerText);
                        cydelor_module.INCIDENT_DESCRIPTION_MIN_WORDS = System.Convert.ToInt16(I_MinIncidentDescLength[i].InnerText);
                        // Only the exact text "1" turns a permission on; "true", " 1" or "2" all
                        // count as off. Refusing the full schedule also forces SHOW_ONLY_ME to 1,
                        // overriding what cydelor_login read from local config, while granting it
                        // leaves SHOW_ONLY_ME as it was.
                        if ((CM_ViewFullSchedule[i].InnerText == "1"))
                        {
                            cydelor_module.CAN_VIEW_FULL_SCHEDULE = true;
                        }
                        else
                        {
                            cydelor_module.SHOW_ONLY_ME = 1;
                            cydelor_module.CAN_VIEW_FULL_SCHEDULE = false;
                        }
                        if ((I_ViewJobInvoiceInfo[i].InnerText == "1"))
                        {
                            cydelor_module.SHOW_JOB_INVOICE_AMOUNT = true;
                        }
                        else
                        {
                            cydelor_module.SHOW_JOB_INVOICE_AMOUNT = false;
                        }
                        if ((I_CanCompleteJobs[i].InnerText == "1"))
                        {
                            cydelor_module.CAN_COMPLETE_JOB = true;
                        }
                        else
                        {
                            cydelor_module.CAN_COMPLETE_JOB = false;
                        }

                        // The server's tz value is subtracted from the local wall-clock seconds
                        // since 1970-01-01, and the gap becomes whole hours. Both operands are
                        // integers, so the division by 3600 truncates toward zero before the
                        // decimal conversion: a gap of 7200 gives 2, 5400 gives 1 and -5400 gives
                        // -1.
                        try 
                        {
                            var gmttime = new System.DateTime(1970,1,1, 0,0,0);
                            cydelor_module.SYSTEM_TIMEZONE_OFFSET = Convert.ToDecimal((DateAndTime.DateDiff(DateInterval.Second, gmttime, System.DateTime.Now) - Convert.ToInt64(nodeTimeZone[i].InnerText)) / 3600);
                        }
                        catch
                        {
                            // A missing or non-numeric tz element, or any other failure in the
                            // calculation, sets the offset to 0 instead of abandoning the login.
                            cydelor_module.SYSTEM_TIMEZONE_OFFSET = 0;
                        }
                        Console.WriteLine("Local Timezone offset compared to Server timezone offset is " + Convert.ToString(cydelor_module.SYSTEM_TIMEZONE_OFFSET));
  
                        // check_database_exists runs once for every returned user, and its result
                        // becomes ReturnCode. A 0 is logged and raised to 1, so the UPDATE branch
                        // below treats 0 and 1 alike.
                        ReturnCode = check_database_exists(true);
                        if (ReturnCode == 0) {
                            Console.WriteLine("I think we just re-created the database !, check to see if anything fails");
                            ReturnCode = 1;
                        }

                        // A 0 from the existence check inserts a fresh row. Otherwise the row is
                        // updated only when ReturnCode is 1, so any other check_database_exists
                        // result leaves the local row unchanged.
                        if ((new_record == 0))
                        {
                             Console.WriteLine("Record does not exist, we need to check the database to see if it exists !");

                            // The INSERT takes the reply values through check_sql_string and
                            // concatenates numeric columns unquoted and text columns in single
                            // quotes. It uses fixed literals for session, timestamp, last IP,
                            // client_version and audit columns, sets record_syncronise to 0, and
                            // stores the hashed USER_PASSWORD.
                            execute_database_command("INSERT INTO bb_users (user_id, username, user_password, user_status_timestamp, user_session_time, user_session_page, user_lastvisit, user_regdate, user_level, user_notify, user_new_privmsg, user_unread_privmsg, user_notify_pm, user_popup_pm, user_person_id, user_speech_on, user_beep_on, user_active_time, user_date_format_short, user_date_format_medium, user_date_format_long, jobnet_job_status, jobnet_enquiry_type, jobnet_enquiry_status, user_list_lines, user_advanced_options, user_kick, user_last_ip, monitoring_multi_select, user_activity_monitored, client_version, beuro_id, user_view_job_invoice, user_view_full_schedule, user_can_complete_jobs, record_syncronise, user_created_by, user_created_date, user_revised_by, user_revised_date)" + "VALUES(" + cydelor_module.check_sql_string(nodeUserIDs[i].InnerText) + ", '" + cydelor_module.check_sql_string(nodeUsername[i].InnerText) + "', '" + cydelor_module.USER_PASSWORD + "', 0, 0, 1, 0, 0, " + cydelor_module.check_sql_string(nodeUserLevel[i].InnerText) + ", 1, 0, 0, 1, " + cydelor_module.check_sql_string(nodePopupPM[i].InnerText) + ", " + cydelor_module.check_sql_string(nodePersonId[i].InnerText) + ", " + cydelor_module.check_sql_string(nodeSpeechOn[i].InnerText) + ", " + cydelor_module.check_sql_string(nodeBeepOn[i].InnerText) + ", 0, '" + cydelor_module.check_sql_string(nodeDisplayShortDate[i].InnerText) + "', '" + cydelor_module.check_sql_string(nodeDisplayMediumDate[i].InnerText) + "', '" + cydelor_module.check_sql_string(nodeDisplayLongDate[i].InnerText) + "', '" + cydelor_module.check_sql_string(nodeJobStatus[i].InnerText) + "', '" + cydelor_module.check_sql_string(nodeEnquiryType[i].InnerText) + "', '" + cydelor_module.check_sql_string(nodeEnquiryStatus[i].InnerText) + "', " + cydelor_module.check_sql_string(nodeListLines[i].InnerText) + ", " + cydelor_module.check_sql_string(nodeAdvanced[i].InnerText) + ", " + cydelor_module.check_sql_string(nodeKick[i].InnerText) + ", '0.0.0.0', " + cydelor_module.check_sql_string(nodeMultiSelect[i].InnerText) + ", " + cydelor_module.check_sql_string(nodeUserActivity[i].InnerText) + ", 'iPhone', " + cydelor_module.check_sql_string(nodeUserBureau[i].InnerText) + ", " + cydelor_module.check_sql_string(I_ViewJobInvoiceInfo[i].InnerText) + ", " + cydelor_module.check_sql_string(CM_ViewFullSchedule[i].InnerText) + ", " + cydelor_module.check_sql_string(I_CanCompleteJobs[i].InnerText) + ", 0, 0, 0, 0, 0)");
                        }
                        else if (ReturnCode == 1)
                        {
                            // The UPDATE is keyed on user_id from the reply. It refreshes every
                            // reply-derived column the INSERT fills, stores the current hashed
                            // password and resets record_syncronise to 0, while session, last IP,
                            // client_version and audit columns keep their stored values.
                            execute_database_command("UPDATE bb_users SET username='" + cydelor_module.check_sql_string(nodeUsername[i].InnerText) + "', user_password='" + cydelor_module.USER_PASSWORD + "', user_level=" + cydelor_module.check_sql_string(nodeUserLevel[i].InnerText) + ", user_popup_pm=" + cydelor_module.check_sql_string(nodePopupPM[i].InnerText) + ", user_person_id=" + cydelor_module.check_sql_string(nodePersonId[i].InnerText) + ", user_speech_on=" + cydelor_module.check_sql_string(nodeSpeechOn[i].InnerText) + ", user_beep_on=" + cydelor_module.check_sql_string(nodeBeepOn[i].InnerText) + ", user_date_format_short='" + cydelor_module.check_sql_string(nodeDisplayShortDate[i].InnerText) + "', user_date_format_medium='" + cydelor_module.check_sql_string(nodeDisplayMediumDate[i].InnerText) + "', user_date_format_long='" + cydelor_module.check_sql_string(nodeDisplayLongDate[i].InnerText) + "', jobnet_job_status='" + cydelor_module.check_sql_string(nodeJobStatus[i].InnerText) + "', jobnet_enquiry_type='" + cydelor_module.check_sql_string(nodeEnquiryType[i].InnerText) + "', jobnet_enquiry_status='" + cydelor_module.check_sql_string(nodeEnquiryStatus[i].InnerText) + "', user_list_lines=" + cydelor_module.check_sql_string(nodeListLines[i].InnerText) + ", user_advanced_options=" + cydelor_module.check_sql_string(nodeAdvanced[i].InnerText) + ", user_kick=" + cydelor_module.check_sql_string(nodeKick[i].InnerText) + ", monitoring_multi_select=" + cydelor_module.check_sql_string(nodeMultiSelect[i].InnerText) + ", user_activity_monitored=" + cydelor_module.check_sql_string(nodeUserActivity[i].InnerText) + ", beuro_id=" + cydelor_module.check_sql_string(nodeUserBureau[i].InnerText) + ", user_view_job_invoice=" + cydelor_module.check_sql_string(I_ViewJobInvoiceInfo[i].InnerText) + ", user_view_full_schedule=" + cydelor_module.check_sql_string(CM_ViewFullSchedule[i].InnerText) + ", user_can_complete_jobs=" + cydelor_module.check_sql_string(I_CanCompleteJobs[i].InnerText) + ", record_syncronise=" + 0 + " WHERE user_id=" + cydelor_module.check_sql_string(nodeUserIDs[i].InnerText));
                        }	      
                    }
                    // A reply that holds no user means the login details were refused.
                    if (nodeUserIDs.Count == 0)
                    {
                        ReturnCode = -1;
                    }
                }
                catch (Exception e)
                {
                    // Parse, conversion and database errors are logged and swallowed. ReturnCode
                    // keeps whatever the last completed step gave it, which is 0 if the failure
                    // happens in the first user before check_database_exists.
                    Console.WriteLine(e);
                    i = 0;
                }
            }
            return ReturnCode;
        }

        /// <summary>
        /// Tells the server the logged-in user accepts the terms of service. It returns 1 when the
        /// reply contains the literal text &lt;OK&gt;. It returns 0 when the reply lacks it or when
        /// nothing is sent because USER_ID is 0 or USER_PASSWORD is empty. It returns -1 when
        /// SEND_cydelor_web_request throws. In this file only the record fetches set USER_ID, and
        /// cydelor_login resets it to 0, so this call belongs after a successful fetch.
        /// </summary>
        public static int agree_to_terms_of_service()
        {
            string responseXml = "";
            var doc = new XmlDocument();
            int ReturnCode = 0;

            if ((cydelor_module.USER_ID != 0) && (cydelor_module.USER_PASSWORD != ""))
            {
                try
                {
                    string ServerPostData = "";
                    // Only the agreement flag is built here. The post body starts with an
                    // ampersand and carries no credentials of its own.
                    ServerPostData += "&agree_tos=1";
                    responseXml = cydelor_database_module.SEND_cydelor_web_request("agree_tos.php", ServerPostData, false);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                    responseXml = "";
                    ReturnCode = -1;
                    return ReturnCode;
                }
            }

            Console.WriteLine("Agree to TOS has returned " + responseXml);
            // The test is a plain substring search, so <OK> anywhere in the text counts, and an
            // empty reply gives 0.
            return (responseXml.IndexOf("<OK>") != -1) ? 1 : 0;
        }

        /// <summary>
        /// Portal variant of the login fetch. It posts to portal_login_xml.php with an rv built
        /// from the assembly version, reads a smaller tag set, and stores no job-net, heartbeat or
        /// permission values. Failure handling differs from GET_user_record: any send or receive
        /// error returns -1 at once, a parse or conversion error returns 0, and a reply with no id
        /// element also returns 0 because ReturnCode is only set inside the loop.
        /// </summary>
        public static int GET_portal_user_record(String username)
        {
            string responseXml = "";
            int i = 0;
            byte new_record = 0;
            var doc = new XmlDocument();
            int ReturnCode = 0;

            if (username != "")
            {
                System.Version version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                // Major and minor are concatenated with no separator, so assembly version 2.1
                // gives rv=Portal21.
                string PortalVersion = Convert.ToString(version.Major) + Convert.ToString(version.Minor);

                try
                {
                    string strPostData = "";
                    strPostData = "un=" + Uri.EscapeDataString(cydelor_module.USER_NAME);
                    strPostData = strPostData + "&pw=" + cydelor_module.USER_PASSWORD;
                    strPostData = strPostData + "&rv=Portal" + PortalVersion;

                    string sURL = cydelor_module.SERVER_URL + "portal_login_xml.php";
                    Console.WriteLine("Login URL is " + sURL);

                    // NB: This line is required in .NET as .NET checks if a trusted CA has signed the SSL certificate for the site. 
                    System.Net.ServicePointManager.ServerCertificateValidationCallback = (se, cert, chain, sslerror) =>
                    {
                        return cydelor_module.Validator(se, cert, chain, sslerror);
                    };

                    System.Net.WebRequest loginRequest;
                    loginRequest = System.Net.WebRequest.Create(sURL);
                    loginRequest.ContentType = "application/x-www-form-urlencoded";
                    loginRequest.Method = "POST";
                    var bytes = System.Text.Encoding.ASCII.GetBytes(strPostData);
                    System.IO.Stream rstream = null;
                    // Unlike GET_user_record, a send failure returns -1 immediately. The finally
                    // block still closes the stream before the method exits.
                    try {
                        loginRequest.ContentLength = bytes.Length;
                        rstream = loginRequest.GetRequestStream();
                        rstream.Write(bytes, 0, bytes.Length);
                    } catch (WebException xv) {
                        Console.WriteLine(xv);
                        responseXml = "";
                        ReturnCode = -1;
                        return ReturnCode;
                    } finally {
                        if (rstream != null)
                            rstream.Close();
                    }

                    // A lost connection or an HTTP error status also returns -1 here, rather than
                    // leaving an empty string for the parser.
                    try
                    {
                        System.Net.WebResponse objResponse = loginRequest.GetResponse();

                        if (objResponse == null) {
                            responseXml = "";
                        } else {
                            StreamReader stream = new StreamReader(objResponse.GetResponseStream());
                            responseXml = stream.ReadToEnd().Trim();
                            stream.Close();
                            stream.Dispose();   
                        }

                    } catch (WebException we) {
                        Console.WriteLine(we);
                        responseXml = "";
                        ReturnCode = -1;
                        return ReturnCode;
                    }
                 
                }
                catch (Exception e)
                {
                    // Anything else thrown while building or sending the request also returns -1.
                    // An example is the UriFormatException raised when SERVER_URL does not form an
                    // absolute URI.
                    Console.WriteLine(e);
                    responseXml = "";
                    ReturnCode = -1;
                    return ReturnCode;

                }

                try
                {
                    // An empty or malformed reply throws here, and the method returns 0, not -1.
                    doc.LoadXml(responseXml);

                    // Tags are paired by index exactly as in GET_user_record; only the user,
                    // display and location tags are read.
                    XmlNodeList nodeUserIDs = doc.GetElementsByTagName("id");
                    XmlNodeList nodeUsername = doc.GetElementsByTagName("un");
                    XmlNodeList nodeKick = doc.GetElementsByTagName("uk");
                    XmlNodeList nodePersonId = doc.GetElementsByTagName("pi");
                    XmlNodeList nodeDisplayShortDate = doc.GetElementsByTagName("ds");
                    XmlNodeList nodeDisplayMediumDate = doc.GetElementsByTagName("dm");
                    XmlNodeList nodeDisplayLongDate = doc.GetElementsByTagName("dl");
                    XmlNodeList nodeBeepOn = doc.GetElementsByTagName("bp");
                    XmlNodeList nodeUserBureau = doc.GetElementsByTagName("bi");
                    XmlNodeList nodeSpeechOn = doc.GetElementsByTagName("sp");
                    XmlNodeList nodeListLines = doc.GetElementsByTagName("ll");
                    XmlNodeList nodeMultiSelect = doc.GetElementsByTagName("ms");
                    XmlNodeList nodeUserActive = doc.GetElementsByTagName("ua");
                    XmlNodeList nodeUserActivity = doc.GetElementsByTagName("am");
                    XmlNodeList nodeUserLevel = doc.GetElementsByTagName("lv");
                    XmlNodeList nodeAdvanced = doc.GetElementsByTagName("ao");
                    XmlNodeList nodePopupPM = doc.GetElementsByTagName("pm");
                    XmlNodeList nodeSite = doc.GetElementsByTagName("sn");
                    XmlNodeList nodeCountry = doc.GetElementsByTagName("co");
                    XmlNodeList nodeState = doc.GetElementsByTagName("st");
                    XmlNodeList nodeTimeZone = doc.GetElementsByTagName("tz");
                    XmlNodeList nodeDST = doc.GetElementsByTagName("sy");

                    i = 0;
                    // Same per-id loop as GET_user_record: each later id overwrites the shared
                    // fields written for the earlier ones.
                    for (; i <= nodeUserIDs.Count-1; i++)
                    {
                      new_record = check_database_record_exists("bb_users", "username", username, 0);
 
                        cydelor_module.USER_NAME = cydelor_module.check_sql_string(nodeUsername[i].InnerText);
                        cydelor_module.USER_ID = System.Convert.ToInt32(nodeUserIDs[i].InnerText);
                        cydelor_module.LOGIN_PERSON_ID = System.Convert.ToInt32(nodePersonId[i].InnerText);
                        cydelor_module.USER_PERSON_ID = System.Convert.ToInt32(nodePersonId[i].InnerText);
                        cydelor_module.USER_BEEP_ON = System.Convert.ToInt16(nodeBeepOn[i].InnerText);
                        cydelor_module.USER_BEURO_ID = System.Convert.ToInt32(nodeUserBureau[i].InnerText);
                        cydelor_module.USER_SPEECH_ON = System.Convert.ToInt16(nodeSpeechOn[i].InnerText);
                        cydelor_module.USER_POPUP_PM = System.Convert.ToInt16(nodePopupPM[i].InnerText);
                        cydelor_module.USER_LIST_LINES = System.Convert.ToInt16(nodeListLines[i].InnerText);
                        cydelor_module.MONITORING_MULTI_SELECT = System.Convert.ToByte(nodeMultiSelect[i].InnerText);
                        cydelor_module.USER_LEVEL = System.Convert.ToByte(nodeUserLevel[i].InnerText);
                        cydelor_module.USER_ACTIVE = System.Convert.ToByte(nodeUserActive[i].InnerText);
                        cydelor_module.USER_ACTIVITY_MONITORED = System.Convert.ToByte(nodeUserActivity[i].InnerText);
                        cydelor_module.DATE_FORMAT_SHORT = cydelor_module.check_sql_string(nodeDisplayShortDate[i].InnerText);
                        cydelor_module.DATE_FORMAT_MEDIUM = cydelor_module.check_sql_string(nodeDisplayMediumDate[i].InnerText);
                        cydelor_module.DATE_FORMAT_LONG = cydelor_module.check_sql_string(nodeDisplayLongDate[i].InnerText);
                        cydelor_module.ADVANCED_OPTIONS = System.Convert.ToByte(nodeAdvanced[i].InnerText);
                        cydelor_module.user_kick = System.Convert.ToByte(nodeKick[i].InnerText);
                        cydelor_module.MONITORING_SITE_NAME = cydelor_module.check_sql_string(nodeSite[i].InnerText);
                        cydelor_module.SYSTEM_DEFAULT_COUNTRY = cydelor_module.check_sql_string(nodeCountry[i].InnerText);
                        cydelor_module.SYSTEM_DEFAULT_STATE = cydelor_module.check_sql_string(nodeState[i].InnerText);
                        try 
                        {
                            // Same whole-hour offset as GET_user_record, using truncating division
                            // of the seconds gap by 3600 and falling back to 0 on any error.
                            var gmttime = new System.DateTime(1970,1,1, 0,0,0);
                            cydelor_module.SYSTEM_TIMEZONE_OFFSET = Convert.ToDecimal((DateAndTime.DateDiff(DateInterval.Second, gmttime, System.DateTime.Now) - Convert.ToInt64(nodeTimeZone[i].InnerText)) / 3600);
                        }
                        catch
                        {
                            cydelor_module.SYSTEM_TIMEZONE_OFFSET = 0;
                        }

                        // Each user that converts cleanly sets ReturnCode to 1. With no id
                        // elements the loop never runs and the method returns 0.
                        ReturnCode = 1;
                        if ((new_record == 0))
                        {
                             Console.WriteLine("Record does not exist, we need to check the database to see if it exists !");
                            // Here check_database_exists is called only before an insert, and its
                            // result is ignored, so ReturnCode stays 1 whatever it reports.
                            check_database_exists(true);

                            ReturnCode = 1;
                            // Portal rows get empty job-net strings and omit the view-invoice,
                            // full-schedule and complete-job columns, so those columns take
                            // whatever the table defines for them.
                            execute_database_command("INSERT INTO bb_users (user_id, username, user_password, user_status_timestamp, user_session_time, user_session_page, user_lastvisit, user_regdate, user_level, user_notify, user_new_privmsg, user_unread_privmsg, user_notify_pm, user_popup_pm, user_person_id, user_speech_on, user_beep_on, user_active_time, user_date_format_short, user_date_format_medium, user_date_format_long, jobnet_job_status, jobnet_enquiry_type, jobnet_enquiry_status, user_list_lines, user_advanced_options, user_kick, user_last_ip, monitoring_multi_select, user_activity_monitored, client_version, beuro_id, record_syncronise, user_created_by, user_created_date, user_revised_by, user_revised_date)" + "VALUES(" + cydelor_module.check_sql_string(nodeUserIDs[i].InnerText) + ", '" + cydelor_module.check_sql_string(nodeUsername[i].InnerText) + "', '" + cydelor_module.USER_PASSWORD + "', 0, 0, 1, 0, 0, " + cydelor_module.check_sql_string(nodeUserLevel[i].InnerText) + ", 1, 0, 0, 1, " + cydelor_module.check_sql_string(nodePopupPM[i].InnerText) + ", " + cydelor_module.check_sql_string(nodePersonId[i].InnerText) + ", " + cydelor_module.check_sql_string(nodeSpeechOn[i].InnerText) + ", " + cydelor_module.check_sql_string(nodeBeepOn[i].InnerText) + ", 0, '" + cydelor_module.check_sql_string(nodeDisplayShortDate[i].InnerText) + "', '" + cydelor_module.check_sql_string(nodeDisplayMediumDate[i].InnerText) + "', '" + cydelor_module.check_sql_string(nodeDisplayLongDate[i].InnerText) + "', '', '', '', " + cydelor_module.check_sql_string(nodeListLines[i].InnerText) + ", " + cydelor_module.check_sql_string(nodeAdvanced[i].InnerText) + ", " + cydelor_module.check_sql_string(nodeKick[i].InnerText) + ", '0.0.0.0', " + cydelor_module.check_sql_string(nodeMultiSelect[i].InnerText) + ", " + cydelor_module.check_sql_string(nodeUserActivity[i].InnerText) + ", 'iPhone', " + cydelor_module.check_sql_string(nodeUserBureau[i].InnerText) + ", 0, 0, 0, 0, 0)");
                        }
                        else
                        {
                            // Unlike the UPDATE in GET_user_record, this one blanks the three
                            // job-net columns and leaves the three permission columns untouched.
                            // It runs whenever the record exists, with no check on a database
                            // result.
                            execute_database_command("UPDATE bb_users SET username='" + cydelor_module.check_sql_string(nodeUsername[i].InnerText) + "', user_password='" + cydelor_module.USER_PASSWORD + "', user_level=" + cydelor_module.check_sql_string(nodeUserLevel[i].InnerText) + ", user_popup_pm=" + cydelor_module.check_sql_string(nodePopupPM[i].InnerText) + ", user_person_id=" + cydelor_module.check_sql_string(nodePersonId[i].InnerText) + ", user_speech_on=" + cydelor_module.check_sql_string(nodeSpeechOn[i].InnerText) + ", user_beep_on=" + cydelor_module.check_sql_string(nodeBeepOn[i].InnerText) + ", user_date_format_short='" + cydelor_module.check_sql_string(nodeDisplayShortDate[i].InnerText) + "', user_date_format_medium='" + cydelor_module.check_sql_string(nodeDisplayMediumDate[i].InnerText) + "', user_date_format_long='" + cydelor_module.check_sql_string(nodeDisplayLongDate[i].InnerText) + "', jobnet_job_status='', jobnet_enquiry_type='', jobnet_enquiry_status='', user_list_lines=" + cydelor_module.check_sql_string(nodeListLines[i].InnerText) + ", user_advanced_options=" + cydelor_module.check_sql_string(nodeAdvanced[i].InnerText) + ", user_kick=" + cydelor_module.check_sql_string(nodeKick[i].InnerText) + ", monitoring_multi_select=" + cydelor_module.check_sql_string(nodeMultiSelect[i].InnerText) + ", user_activity_monitored=" + cydelor_module.check_sql_string(nodeUserActivity[i].InnerText) + ", beuro_id=" + cydelor_module.check_sql_string(nodeUserBureau[i].InnerText) + ", record_syncronise=" + 0 + " WHERE user_id=" + cydelor_module.check_sql_string(nodeUserIDs[i].InnerText));
                        }	      
                    }
                }
                catch (Exception e)
                {
                    // Parse, conversion or database errors return 0 at once, even when an earlier
                    // user in the same reply was already stored.
                    Console.WriteLine(e);
                    i = 0;
                    return 0;
                }
            }
            return ReturnCode;
        }

        /// <summary>
        /// Prepares the shared login state from local config. It returns false when the username,
        /// server or password is empty, or when hashing or URL building throws. It has to run
        /// before either record fetch, because those read the hashed USER_PASSWORD and the full
        /// SERVER_URL it builds. It also resets USER_ID to 0 and loads fixed defaults for refresh,
        /// list and search limits.
        /// </summary>
        public static bool cydelor_login()
        {
        	bool blnResult = true;
        
        	cydelor_module.USER_NAME = cydelor_module.GET_local_config( "username" );
        	cydelor_module.SERVER_URL = cydelor_module.GET_local_config( "server" );
        	cydelor_module.USER_PASSWORD = cydelor_module.GET_local_config( "password" );
            // Any non-empty rotate value, including "0", enables rotation; only an empty string
            // disables it. show_only_me below follows the same rule.
            if (cydelor_module.GET_local_config("rotate") == "")
            {
                cydelor_module.ALLOW_ROTATE = 0;
            } else {
                cydelor_module.ALLOW_ROTATE = 1;
            }
            if (cydelor_module.GET_local_config("show_only_me") == "")
            {
                cydelor_module.SHOW_ONLY_ME = 0;
            } else {
                cydelor_module.SHOW_ONLY_ME = 1;
            }

        	// These two values are set before the credential check, so they apply even when the
        	// method returns false.
        	cydelor_module.Client_Type_Syncronisation = 1;
        	cydelor_database_module.Database_File_Name = "CydeLor.db3";
        
          // When any required value is empty, the hashing, the URL building and the defaults below
          // are all skipped. USER_ID and the limits then keep whatever values they had before.
          if ((cydelor_module.USER_NAME == "") || (cydelor_module.USER_PASSWORD == "") || (cydelor_module.SERVER_URL == "")) {
              blnResult = false;
          } else {
                  try {
                      //'*** create md5 hash from password for check against database ***********************
                      byte[] byteHash;
                      // The digest depends on Encoding.Default for any non-ASCII character in the
                      // password.
                      byte[] bytePwd = System.Text.Encoding.Default.GetBytes( cydelor_module.USER_PASSWORD );
                      byteHash = ( new System.Security.Cryptography.MD5CryptoServiceProvider() ).ComputeHash( bytePwd );
                      string PHash = "";
                      int i = 0;
                      // Each of the 16 digest bytes becomes two lowercase hex digits, with a
                      // leading zero for a byte under 16. For example, 0x0A gives "0a" and 0xFF
                      // gives "ff", so the string is always 32 characters.
                      for ( i = 0; i <= byteHash.Length - 1; i++ ) {
                      		if ( byteHash[ i ] < 16 ) {
                      			PHash = PHash + "0" + byteHash[ i ].ToString( "x" );
                      		} else {
                      			PHash = PHash + byteHash[ i ].ToString( "x" );
                      		}
                      }
                      // The stored password is replaced by the uppercase form of that digest, so
                      // "0a" becomes "0A". This is the value the record fetches post as pw and
                      // write to bb_users.
                      cydelor_module.USER_PASSWORD = PHash;
                      cydelor_module.USER_PASSWORD = cydelor_module.USER_PASSWORD.ToUpper();


                      //'*** create full file paths *****************
          						cydelor_module.SERVER_URL = "https://" + cydelor_module.SERVER_URL;
          						// The configured server value gets an https scheme in front and
          						// the /cydelor/ path behind, and the record fetches append their
          						// script names straight onto the result.
          						cydelor_module.SERVER_URL = cydelor_module.SERVER_URL + "/cydelor/";

                  } catch ( Exception ex ) {
                      //'*** no file information, no saved login *******
                      cydelor_module.USER_NAME = "";
                      // If hashing or URL building throws, all three credentials are cleared and
                      // false is returned. The defaults below still apply, because they sit after
                      // the catch.
                      cydelor_module.USER_PASSWORD = "";
                      cydelor_module.SERVER_URL = "";
                      blnResult = false;
                  }
      
          				 // These defaults are set on every path that got past the empty-value
          				 // check, success or failure. USER_ID stays 0 until a record fetch sets it
          				 // again.
          				 cydelor_module.USER_ID = 0;
          				 cydelor_module.REFRESH_INTERVAL = 6000;
          				 cydelor_module.STARTUP_ITEMS = 30;
          				 cydelor_module.LISTVIEW_LIMIT = 100;
          				 cydelor_module.SEARCH_RESULT_LIMIT = 15;
          				 cydelor_module.AUTO_SEARCH = 0;
          				 cydelor_module.Data_Source_Name = "Monitoring";
          				 cydelor_module.USER_REMEMBER_ME_DEFAULT = 0;
                   cydelor_module.CHECK_FOR_UPDATES = 1;
                   cydelor_module.REGISTERED_PHONE_EXT = "0";
                   cydelor_module.DISPLAY_CLOCK = 1;
            }
            // True only when all three config values were present and hashing and URL building
            // finished without an exception.
            return blnResult;
        }
    }
    
}
