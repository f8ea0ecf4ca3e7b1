/*
 * Sends single rows from the local SQLite database to the server: alarm schedule, alarm user
 * schedule, alarm zone schedule and site quote rows. Each sender works in the same order. It opens
 * a connection from local_database_path, selects the row by its ids and copies every column into a
 * string. It then closes the reader, command and connection, builds an "&"-joined key=value body
 * and passes it with a PHP endpoint name to SEND_cydelor_web_request. The sign of the id picks
 * query_mode: a negative id sends "1" and zero or above sends "2". The alarm and alarm user
 * senders turn the reply into an id through sent_record_id, the zone sender returns nothing, and
 * the quote sender reads the reply itself.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;


using System;
using System.Linq;
using System.IO;
using System.Net.Mail;
using System.Timers;
using System.Xml;
using Mono.Data.Sqlite;

namespace WelroTo
{
    public partial class cydelor_database_module
    {
        /// <summary>
        /// This posts one alarm schedule row, looked up by alarm and row id, to the server. It hands
        /// back the server's id for a new pending row, its own id for an update that was taken, and
        /// 0 when there is no reply.
        /// </summary>
        public static int SEND_alarm_opncls_record(int alarm_id, int alarm_opncls_id)
        {
            // A new connection is built on each call from local_database_path and is opened just
            // before the query runs. Because this happens outside the try block, a failure to open
            // or query the database reaches the caller instead of being logged.
            SqliteConnection record_conn = new SqliteConnection("Data Source=" + local_database_path());
            // The ids are concatenated straight into the SQL text, and both the alarm id and the
            // row id must match. The loop below expects at most one row.
            var record_cmd = new SqliteCommand(@"SELECT " + "bb_alarm_opncls_list.alarm_id, bb_alarm_opncls_list.alarm_opncls_id, bb_alarm_opncls_list.alarm_opncls_type, bb_alarm_opncls_list.alarm_opncls_day, bb_alarm_opncls_list.alarm_opncls_hour, bb_alarm_opncls_list.alarm_opncls_min, bb_alarm_opncls_list.alarm_opncls_description, bb_alarm_opncls_list.alarm_opncls_date, bb_alarm_opncls_list.alarm_client_code, bb_alarm_opncls_list.alarm_opncls_window_set, bb_alarm_opncls_list.alarm_opncls_window_hour, bb_alarm_opncls_list.alarm_opncls_window_min, bb_alarm_opncls_list.alarm_opncls_zone_id, bb_alarm_opncls_list.alarm_area_id, bb_alarm_opncls_list.alarm_opncls_created_date, bb_alarm_opncls_list.alarm_opncls_created_by, bb_alarm_opncls_list.alarm_opncls_revised_date, bb_alarm_opncls_list.alarm_opncls_revised_by, bb_alarm_opncls_list.record_syncronise " + "FROM bb_alarm_opncls_list WHERE bb_alarm_opncls_list.alarm_id = " + System.Convert.ToString(alarm_id) + " AND bb_alarm_opncls_list.alarm_opncls_id = " + alarm_opncls_id + " ", record_conn);
            record_conn.Open();
            SqliteDataReader record_reader = record_cmd.ExecuteReader();

            // This starting value never survives, because the sign test below always assigns the
            // mode.
            string cydelor_query_type = "1";

            // Every field starts empty, so when no row matches, the post still goes out with empty
            // values for these keys.
            string arg_alarm_id = "";
            string arg_alarm_opncls_type = "";
            string arg_alarm_opncls_day = "";
            string arg_alarm_opncls_hour = "";
            string arg_alarm_opncls_min = "";
            string arg_alarm_opncls_description = "";
            string arg_alarm_opncls_date = "";
            string arg_alarm_opncls_clinet_code = "";
            string arg_alarm_opncls_window_set = "";
            string arg_alarm_opncls_window_hour = "";
            string arg_alarm_opncls_window_min = "";
            string arg_alarm_opncls_zone_id = "";
            string arg_alarm_area_id = "";
            string arg_alarm_opncls_created_date = "";
            string arg_alarm_opncls_created_by = "";
            string arg_alarm_opncls_revised_date = "";
            string arg_alarm_opncls_revised_by = "";
            // This defaults to "0", so when no row is found the pending-new flag passed to
            // sent_record_id is false.
            string arg_alarm_record_syncronise = "0";
            // The reply stays empty if the request throws before it is assigned, and
            // sent_record_id then receives an empty string.
            string cydelor_server_reply = "";

            // A negative id is the only case treated as a new row. For example, -5 gives mode "1",
            // while 0 and 12 both give mode "2". This is the same condition used later to choose
            // how the reply is read.
            if (alarm_opncls_id < 0)
            {
                cydelor_query_type = "1";
            }
            else
            {
                cydelor_query_type = "2";
            }

            // If more than one row matched, each Read overwrites the strings, so the last row's
            // values are the ones posted.
            if (record_reader.HasRows == true)
            {
                while (record_reader.Read() == true)
                {
                    // Convert.ToString turns a database NULL into an empty string, so NULL columns
                    // post as empty values. The alarm_id sent comes from this stored column, not
                    // from the parameter, so with no row it is posted empty.
                    arg_alarm_id = System.Convert.ToString(record_reader["alarm_id"]);
                    arg_alarm_opncls_type = System.Convert.ToString(record_reader["alarm_opncls_type"]);
                    arg_alarm_opncls_day = System.Convert.ToString(record_reader["alarm_opncls_day"]);
                    arg_alarm_opncls_hour = System.Convert.ToString(record_reader["alarm_opncls_hour"]);
                    arg_alarm_opncls_min = System.Convert.ToString(record_reader["alarm_opncls_min"]);
                    arg_alarm_opncls_description = System.Convert.ToString(record_reader["alarm_opncls_description"]);
                    arg_alarm_opncls_date = System.Convert.ToString(record_reader["alarm_opncls_date"]);
                    // The variable is filled from the alarm_client_code column and posted under
                    // that key.
                    arg_alarm_opncls_clinet_code  = System.Convert.ToString(record_reader["alarm_client_code"]);
                    arg_alarm_opncls_window_set  = System.Convert.ToString(record_reader["alarm_opncls_window_set"]);
                    arg_alarm_opncls_window_hour  = System.Convert.ToString(record_reader["alarm_opncls_window_hour"]);
                    arg_alarm_opncls_window_min = System.Convert.ToString(record_reader["alarm_opncls_window_min"]);
                    arg_alarm_opncls_zone_id = System.Convert.ToString(record_reader["alarm_opncls_zone_id"]);
                    arg_alarm_area_id = System.Convert.ToString(record_reader["alarm_area_id"]);
                    arg_alarm_opncls_created_date = System.Convert.ToString(record_reader["alarm_opncls_created_date"]);
                    arg_alarm_opncls_created_by = System.Convert.ToString(record_reader["alarm_opncls_created_by"]);
                    arg_alarm_opncls_revised_date = System.Convert.ToString(record_reader["alarm_opncls_revised_date"]);
                    arg_alarm_opncls_revised_by = System.Convert.ToString(record_reader["alarm_opncls_revised_by"]);
                    // This is compared later with the exact string "1", so the stored value must
                    // convert to "1" for the pending-new case to apply.
                    arg_alarm_record_syncronise = System.Convert.ToString(record_reader["record_syncronise"]);
                }
            }

            // All database objects are released before the network call, so the database is not
            // held open while waiting on the server.
            record_reader.Close();
            record_reader.Dispose();
            record_cmd.Dispose();
            record_conn.Close();
            record_conn.Dispose();

            try
            {
                string cydelor_server_post_string = "";
                // The body begins with "&" and has no leading key. SEND_cydelor_web_request
                // receives it in that form, so any prefixing is left to it.
                cydelor_server_post_string = cydelor_server_post_string + "&alarm_id=" + arg_alarm_id;
                // The caller's row id is posted here, not a stored column, so a negative id
                // reaches the server unchanged along with query_mode "1".
                cydelor_server_post_string = cydelor_server_post_string + "&alarm_opncls_id=" + System.Convert.ToString(alarm_opncls_id);
                // The schedule fields pass through cydelor_module.check_post_string with 0 before
                // being appended. The ids, created and revised fields and the sync flag further
                // down are appended as read.
                cydelor_server_post_string = cydelor_server_post_string + "&alarm_opncls_type=" + cydelor_module.check_post_string(arg_alarm_opncls_type, 0);
                cydelor_server_post_string = cydelor_server_post_string + "&alarm_opncls_day=" + cydelor_module.check_post_string(arg_alarm_opncls_day, 0);
                cydelor_server_post_string = cydelor_server_post_string + "&alarm_opncls_hour=" + cydelor_module.check_post_string(arg_alarm_opncls_hour, 0);
                cydelor_server_post_string = cydelor_server_post_string + "&alarm_opncls_min=" + cydelor_module.check_post_string(arg_alarm_opncls_min, 0);
                cydelor_server_post_string = cydelor_server_post_string + "&alarm_opncls_description=" + cydelor_module.check_post_string(arg_alarm_opncls_description, 0);
                cydelor_server_post_string = cydelor_server_post_string + "&alarm_opncls_date=" + cydelor_module.check_post_string(arg_alarm_opncls_date, 0);
                cydelor_server_post_string = cydelor_server_post_string + "&alarm_client_code=" + cydelor_module.check_post_string(arg_alarm_opncls_clinet_code, 0);
                cydelor_server_post_string = cydelor_server_post_string + "&alarm_opncls_window_set=" + cydelor_module.check_post_string(arg_alarm_opncls_window_set, 0);
                cydelor_server_post_string = cydelor_server_post_string + "&alarm_opncls_window_hour=" + cydelor_module.check_post_string(arg_alarm_opncls_window_hour, 0);
                cydelor_server_post_string = cydelor_server_post_string + "&alarm_opncls_window_min=" + cydelor_module.check_post_string(arg_alarm_opncls_window_min, 0);
                cydelor_server_post_string = cydelor_server_post_string + "&alarm_opncls_zone_id=" + cydelor_module.check_post_string(arg_alarm_opncls_zone_id, 0);
                cydelor_server_post_string = cydelor_server_post_string + "&alarm_area_id=" + cydelor_module.check_post_string(arg_alarm_area_id, 0);
                // The created and revised values are appended without check_post_string, in the
                // form Convert.ToString produced from the row.
                cydelor_server_post_string = cydelor_server_post_string + "&alarm_opncls_created_by=" + arg_alarm_opncls_created_by;
                cydelor_server_post_string = cydelor_server_post_string + "&alarm_opncls_created_date=" + arg_alarm_opncls_created_date;
                cydelor_server_post_string = cydelor_server_post_string + "&alarm_opncls_revised_by=" + arg_alarm_opncls_revised_by;
                cydelor_server_post_string = cydelor_server_post_string + "&alarm_opncls_revised_date=" + arg_alarm_opncls_revised_date;
                cydelor_server_post_string = cydelor_server_post_string + "&record_syncronise=" + arg_alarm_record_syncronise;
                // query_mode is the last key here, and the server receives "1" or "2" as chosen by
                // the sign test.
                cydelor_server_post_string = cydelor_server_post_string + "&query_mode=" + cydelor_query_type;

                // The reply is kept only to be passed to sent_record_id below.
                cydelor_server_reply = SEND_cydelor_web_request("insert_alarm_schedule_record_xml.php", cydelor_server_post_string, false);
            }
            catch (System.Exception e_result)
            {
                // A failure while building or sending is written to the console and goes no
                // further, so the method still returns through sent_record_id with an empty reply.
                System.Console.WriteLine(e_result);
            }
            // The middle argument is true only when the stored row has record_syncronise "1" and
            // the id was negative. For example, id -4 with "1" gives true, id -4 with "0" gives
            // false, and id 9 gives false whatever the flag. The caller's id is passed as the
            // third argument.
            return sent_record_id(cydelor_server_reply, arg_alarm_record_syncronise == "1" && cydelor_query_type == "1", alarm_opncls_id);
        }


        /// <summary>
        /// This posts one alarm user schedule row, looked up by alarm and row id, to the server. It
        /// follows the same read, close and post sequence and the same negative-id rule as
        /// SEND_alarm_opncls_record, and hands back what it hands back.
        /// </summary>
        public static int SEND_alarm_user_opncls_record(int alarm_id, int alarm_user_opncls_id)
        {
            using SqliteConnection record_conn = new SqliteConnection("Data Source=" + local_database_path());
            // This selects from bb_alarm_user_opncls_list by alarm_id and alarm_user_opncls_id,
            // with both values concatenated into the SQL text.
            using var record_cmd = new SqliteCommand(@"SELECT " + "bb_alarm_user_opncls_list.alarm_user_opncls_id, bb_alarm_user_opncls_list.alarm_id, bb_alarm_user_opncls_list.alarm_user_number, bb_alarm_user_opncls_list.alarm_opncls_id, bb_alarm_user_opncls_list.alarm_user_opncls_enabled, bb_alarm_user_opncls_list.alarm_user_opncls_created_date, bb_alarm_user_opncls_list.alarm_user_opncls_created_by, bb_alarm_user_opncls_list.alarm_user_opncls_revised_date, bb_alarm_user_opncls_list.alarm_user_opncls_revised_by, bb_alarm_user_opncls_list.record_syncronise " + "FROM bb_alarm_user_opncls_list WHERE bb_alarm_user_opncls_list.alarm_id = " + System.Convert.ToString(alarm_id) + " AND bb_alarm_user_opncls_list.alarm_user_opncls_id = " + alarm_user_opncls_id + " ", record_conn);
            record_conn.Open();
            using SqliteDataReader record_reader = record_cmd.ExecuteReader();

            // This value is always replaced by the sign test that follows.
            string cydelor_query_type = "1";

            // Unlike the alarm schedule sender, the row id posted is the stored column, so with no
            // matching row alarm_user_opncls_id is posted empty.
            string arg_alarm_user_opncls_id = "";

            string arg_alarm_user_number = "";
            string arg_alarm_opncls_id = "";
            string arg_alarm_user_opncls_enabled = "";
            string arg_alarm_user_opncls_created_date = "";
            string arg_alarm_user_opncls_created_by = "";
            string arg_alarm_user_opncls_revised_date = "";
            string arg_alarm_user_opncls_revised_by = "";
            // With no row this stays "0", so the pending-new flag for sent_record_id is false.
            string arg_alarm_record_syncronise = "0";
            string cydelor_server_reply = "";

            // The same sign rule applies: below zero gives "1", and zero or above gives "2".
            if (alarm_user_opncls_id < 0)
            {
                cydelor_query_type = "1";
            }
            else
            {
                cydelor_query_type = "2";
            }

            // When several rows match, the last one read supplies the posted values.
            if (record_reader.HasRows == true)
            {
                while (record_reader.Read() == true)
                {
                    // The stored row id is read as text and is what the post carries under
                    // alarm_user_opncls_id.
                    arg_alarm_user_opncls_id = System.Convert.ToString(record_reader["alarm_user_opncls_id"]);
                    // This overwrites the alarm_id parameter with the stored value, and that value
                    // is what gets posted.
                    alarm_id = System.Convert.ToInt32(record_reader["alarm_id"]);
                    // A NULL in any of these columns becomes an empty string. Convert.ToInt32 on
                    // the alarm_id above would instead throw on NULL, and that exception reaches
                    // the caller because the read is outside the try.
                    arg_alarm_user_number = System.Convert.ToString(record_reader["alarm_user_number"]);
                    arg_alarm_opncls_id = System.Convert.ToString(record_reader["alarm_opncls_id"]);
                    arg_alarm_user_opncls_enabled = System.Convert.ToString(record_reader["alarm_user_opncls_enabled"]);
                    arg_alarm_user_opncls_created_date = System.Convert.ToString(record_reader["alarm_user_opncls_created_date"]);
                    arg_alarm_user_opncls_created_by = System.Convert.ToString(record_reader["alarm_user_opncls_created_by"]);
                    arg_alarm_user_opncls_revised_date = System.Convert.ToString(record_reader["alarm_user_opncls_revised_date"]);
                    arg_alarm_user_opncls_revised_by = System.Convert.ToString(record_reader["alarm_user_opncls_revised_by"]);
                    // The flag is kept as text for the exact "1" test in the return statement.
                    arg_alarm_record_syncronise = System.Convert.ToString(record_reader["record_syncronise"]);
                }
            }

            // The reader, command and connection are released before the request, so no database
            // handle is open during the network call.
            record_reader.Close();
            record_reader.Dispose();
            record_cmd.Dispose();
            record_conn.Close();
            record_conn.Dispose();

            try
            {
                string cydelor_server_post_string = "";
                // The stored row id leads the body, followed by the alarm_id, which holds the
                // stored value when a row was read and the caller's value otherwise.
                cydelor_server_post_string = cydelor_server_post_string + "&alarm_user_opncls_id=" + arg_alarm_user_opncls_id;
                cydelor_server_post_string = cydelor_server_post_string + "&alarm_id=" + System.Convert.ToString(alarm_id);
                // The user number, schedule id and enabled flag go through check_post_string,
                // while the created and revised fields below are appended as read.
                cydelor_server_post_string = cydelor_server_post_string + "&alarm_user_number=" + cydelor_module.check_post_string(arg_alarm_user_number, 0);
                cydelor_server_post_string = cydelor_server_post_string + "&alarm_opncls_id=" + cydelor_module.check_post_string(arg_alarm_opncls_id, 0);
                cydelor_server_post_string = cydelor_server_post_string + "&alarm_user_opncls_enabled=" + cydelor_module.check_post_string(arg_alarm_user_opncls_enabled, 0);
                cydelor_server_post_string = cydelor_server_post_string + "&alarm_user_opncls_created_by=" + arg_alarm_user_opncls_created_by;
                cydelor_server_post_string = cydelor_server_post_string + "&alarm_user_opncls_created_date=" + arg_alarm_user_opncls_created_date;
                cydelor_server_post_string = cydelor_server_post_string + "&alarm_user_opncls_revised_by=" + arg_alarm_user_opncls_revised_by;
                cydelor_server_post_string = cydelor_server_post_string + "&alarm_user_opncls_revised_date=" + arg_alarm_user_opncls_revised_date;
                cydelor_server_post_string = cydelor_server_post_string + "&record_syncronise=" + arg_alarm_record_syncronise;
                // query_mode closes the body, as in the alarm schedule sender.
                cydelor_server_post_string = cydelor_server_post_string + "&query_mode=" + cydelor_query_type;

                // The endpoint differs from the alarm schedule one, but the reply is handled the
                // same way.
                cydelor_server_reply = SEND_cydelor_web_request("insert_alarm_user_schedule_record_xml.php", cydelor_server_post_string, false);
            }
            catch (System.Exception e_result)
            {
                // Errors are only logged, and the reply stays empty for sent_record_id.
                System.Console.WriteLine(e_result);
            }
            // The caller's alarm_user_opncls_id is passed, not the stored one. For example, a call
            // with -7 on a row flagged "1" passes true and -7.
            return sent_record_id(cydelor_server_reply, arg_alarm_record_syncronise == "1" && cydelor_query_type == "1", alarm_user_opncls_id);
        }


        /// <summary>
        /// Posts one alarm zone schedule row, looked up by alarm and row id, following the same
        /// read, close and post steps and the same negative-id rule as the other alarm senders. It
        /// returns void, so the server's reply does not reach the caller.
        /// </summary>
        public static void SEND_alarm_zone_opncls_record(int alarm_id, int alarm_zone_opncls_id)
        {
            SqliteConnection record_conn = new SqliteConnection("Data Source=" + local_database_path());
            // The zone schedule query also reads the open and close times, the seven weekday
            // columns and the holiday, antipass and type columns, all filtered by alarm_id and
            // alarm_zone_opncls_id.
            var record_cmd = new SqliteCommand(@"SELECT " + "bb_alarm_zone_opncls_list.alarm_zone_opncls_id, bb_alarm_zone_opncls_list.alarm_id, bb_alarm_zone_opncls_list.alarm_zone_opncls_number, bb_alarm_zone_opncls_list.alarm_zone_id, bb_alarm_zone_opncls_list.alarm_zone_opncls_name, bb_alarm_zone_opncls_list.alarm_zone_opncls_description, bb_alarm_zone_opncls_list.alarm_zone_opn_hour, bb_alarm_zone_opncls_list.alarm_zone_opn_min, bb_alarm_zone_opncls_list.alarm_zone_cls_hour, bb_alarm_zone_opncls_list.alarm_zone_cls_min, bb_alarm_zone_opncls_list.alarm_zone_opncls_sunday, bb_alarm_zone_opncls_list.alarm_zone_opncls_monday, bb_alarm_zone_opncls_list.alarm_zone_opncls_tuesday, bb_alarm_zone_opncls_list.alarm_zone_opncls_wednesday, bb_alarm_zone_opncls_list.alarm_zone_opncls_thursday, bb_alarm_zone_opncls_list.alarm_zone_opncls_friday, bb_alarm_zone_opncls_list.alarm_zone_opncls_saturday, bb_alarm_zone_opncls_list.alarm_zone_opncls_holiday, bb_alarm_zone_opncls_list.alarm_zone_opncls_antipass, bb_alarm_zone_opncls_list.alarm_zone_opncls_type, bb_alarm_zone_opncls_list.alarm_zone_opncls_created_date, bb_alarm_zone_opncls_list.alarm_zone_opncls_created_by, bb_alarm_zone_opncls_list.alarm_zone_opncls_revised_date, bb_alarm_zone_opncls_list.alarm_zone_opncls_revised_by, bb_alarm_zone_opncls_list.record_syncronise " + "FROM bb_alarm_zone_opncls_list WHERE bb_alarm_zone_opncls_list.alarm_id = " + System.Convert.ToString(alarm_id) + " AND bb_alarm_zone_opncls_list.alarm_zone_opncls_id = " + alarm_zone_opncls_id + " ", record_conn);
            record_conn.Open();
            SqliteDataReader record_reader = record_cmd.ExecuteReader();

            // This is always replaced by the sign test below.
            string cydelor_query_type = "1";

            string arg_alarm_zone_opncls_id = "";

            string arg_alarm_zone_opncls_number = "";
            string arg_alarm_zone_id = "";
            string arg_alarm_zone_opncls_name = "";
            string arg_alarm_zone_opncls_description = "";
            string arg_alarm_zone_opn_hour = "";
            string arg_alarm_zone_opn_min = "";
            string arg_alarm_zone_cls_hour = "";
            string arg_alarm_zone_cls_min = "";
            string arg_alarm_zone_opncls_sunday = "";
            string arg_alarm_zone_opncls_monday = "";
            string arg_alarm_zone_opncls_tuesday = "";
            string arg_alarm_zone_opncls_wednesday = "";
            string arg_alarm_zone_opncls_thursday = "";
            string arg_alarm_zone_opncls_friday = "";
            string arg_alarm_zone_opncls_saturday = "";
            string arg_alarm_zone_opncls_holiday = "";
            string arg_alarm_zone_opncls_antipass = "";
            string arg_alarm_zone_opncls_type = "";
            string arg_alarm_zone_opncls_created_date = "";
            string arg_alarm_zone_opncls_created_by = "";
            string arg_alarm_zone_opncls_revised_date = "";
            string arg_alarm_zone_opncls_revised_by = "";
            // This defaults to "0" and is posted as record_syncronise when no row matches.
            string arg_alarm_record_syncronise = "0";

            // The sign rule is the same: negative gives "1", and zero or positive gives "2".
            if (alarm_zone_opncls_id < 0)
            {
                cydelor_query_type = "1";
            }
            else
            {
                cydelor_query_type = "2";
            }

            // With several matching rows, the last one read supplies the values.
            if (record_reader.HasRows == true)
            {
                while (record_reader.Read() == true)
                {
                    // The row id posted comes from this column, so it is empty when no row is
                    // found.
                    arg_alarm_zone_opncls_id = System.Convert.ToString(record_reader["alarm_zone_opncls_id"]);
                    arg_alarm_zone_opncls_number = System.Convert.ToString(record_reader["alarm_zone_opncls_number"]);
                    // Same as in the user schedule sender. The stored alarm_id replaces the
                    // argument.
                    alarm_id = System.Convert.ToInt32(record_reader["alarm_id"]);
                    arg_alarm_zone_id = System.Convert.ToString(record_reader["alarm_zone_id"]);
                    arg_alarm_zone_opncls_name = System.Convert.ToString(record_reader["alarm_zone_opncls_name"]);
                    arg_alarm_zone_opncls_description = System.Convert.ToString(record_reader["alarm_zone_opncls_description"]);
                    // The open and close hours and minutes are kept as separate strings, each
                    // converted on its own.
                    arg_alarm_zone_opn_hour = System.Convert.ToString(record_reader["alarm_zone_opn_hour"]);
                    arg_alarm_zone_opn_min = System.Convert.ToString(record_reader["alarm_zone_opn_min"]);
                    arg_alarm_zone_cls_hour = System.Convert.ToString(record_reader["alarm_zone_cls_hour"]);
                    arg_alarm_zone_cls_min = System.Convert.ToString(record_reader["alarm_zone_cls_min"]);
                    // Each weekday column is copied as its own string and posted under a key of
                    // the same name.
                    arg_alarm_zone_opncls_sunday = System.Convert.ToString(record_reader["alarm_zone_opncls_sunday"]);
                    arg_alarm_zone_opncls_monday = System.Convert.ToString(record_reader["alarm_zone_opncls_monday"]);
                    arg_alarm_zone_opncls_tuesday = System.Convert.ToString(record_reader["alarm_zone_opncls_tuesday"]);
                    arg_alarm_zone_opncls_wednesday = System.Convert.ToString(record_reader["alarm_zone_opncls_wednesday"]);
                    arg_alarm_zone_opncls_thursday = System.Convert.ToString(record_reader["alarm_zone_opncls_thursday"]);
                    arg_alarm_zone_opncls_friday = System.Convert.ToString(record_reader["alarm_zone_opncls_friday"]);
                    arg_alarm_zone_opncls_saturday = System.Convert.ToString(record_reader["alarm_zone_opncls_saturday"]);
                    arg_alarm_zone_opncls_holiday = System.Convert.ToString(record_reader["alarm_zone_opncls_holiday"]);
                    arg_alarm_zone_opncls_antipass = System.Convert.ToString(record_reader["alarm_zone_opncls_antipass"]);
                    arg_alarm_zone_opncls_type = System.Convert.ToString(record_reader["alarm_zone_opncls_type"]);
                    arg_alarm_zone_opncls_created_date = System.Convert.ToString(record_reader["alarm_zone_opncls_created_date"]);
                    arg_alarm_zone_opncls_created_by = System.Convert.ToString(record_reader["alarm_zone_opncls_created_by"]);
                    arg_alarm_zone_opncls_revised_date = System.Convert.ToString(record_reader["alarm_zone_opncls_revised_date"]);
                    arg_alarm_zone_opncls_revised_by = System.Convert.ToString(record_reader["alarm_zone_opncls_revised_by"]);
                    // The sync flag is read last and is sent as it was stored.
                    arg_alarm_record_syncronise = System.Convert.ToString(record_reader["record_syncronise"]);
                }
            }

            // Database objects are released before the post, so the request runs without an open
            // connection.
            record_reader.Close();
            record_reader.Dispose();
            record_cmd.Dispose();
            record_conn.Close();
            record_conn.Dispose();

            try
            {
                string cydelor_server_post_string = "";
                // The body starts with the stored row id, then the alarm_id, which is the stored
                // value when a row was read.
                cydelor_server_post_string = cydelor_server_post_string + "&alarm_zone_opncls_id=" + arg_alarm_zone_opncls_id;
                cydelor_server_post_string = cydelor_server_post_string + "&alarm_id=" + System.Convert.ToString(alarm_id);
                cydelor_server_post_string = cydelor_server_post_string + "&alarm_zone_opncls_number=" + cydelor_module.check_post_string(arg_alarm_zone_opncls_number, 0);
                cydelor_server_post_string = cydelor_server_post_string + "&alarm_zone_id=" + cydelor_module.check_post_string(arg_alarm_zone_id, 0);
                cydelor_server_post_string = cydelor_server_post_string + "&alarm_zone_opncls_name=" + cydelor_module.check_post_string(arg_alarm_zone_opncls_name, 0);
                cydelor_server_post_string = cydelor_server_post_string + "&alarm_zone_opn_hour=" + cydelor_module.check_post_string(arg_alarm_zone_opn_hour, 0);
                cydelor_server_post_string = cydelor_server_post_string + "&alarm_zone_opn_min=" + cydelor_module.check_post_string(arg_alarm_zone_opn_min, 0);
                cydelor_server_post_string = cydelor_server_post_string + "&alarm_zone_cls_hour=" + cydelor_module.check_post_string(arg_alarm_zone_cls_hour, 0);
                cydelor_server_post_string = cydelor_server_post_string + "&alarm_zone_cls_min=" + cydelor_module.check_post_string(arg_alarm_zone_cls_min, 0);
                // The day flags, holiday, antipass and type values pass through check_post_string
                // like the other schedule fields.
                cydelor_server_post_string = cydelor_server_post_string + "&alarm_zone_opncls_sunday=" + cydelor_module.check_post_string(arg_alarm_zone_opncls_sunday, 0);
                cydelor_server_post_string = cydelor_server_post_string + "&alarm_zone_opncls_monday=" + cydelor_module.check_post_string(arg_alarm_zone_opncls_monday, 0);
                cydelor_server_post_string = cydelor_server_post_string + "&alarm_zone_opncls_tuesday=" + cydelor_module.check_post_string(arg_alarm_zone_opncls_tuesday, 0);
                cydelor_server_post_string = cydelor_server_post_string + "&alarm_zone_opncls_wednesday=" + cydelor_module.check_post_string(arg_alarm_zone_opncls_wednesday, 0);
                cydelor_server_post_string = cydelor_server_post_string + "&alarm_zone_opncls_thursday=" + cydelor_module.check_post_string(arg_alarm_zone_opncls_thursday, 0);
                cydelor_server_post_string = cydelor_server_post_string + "&alarm_zone_opncls_friday=" + cydelor_module.check_post_string(arg_alarm_zone_opncls_friday, 0);
                cydelor_server_post_string = cydelor_server_post_string + "&alarm_zone_opncls_saturday=" + cydelor_module.check_post_string(arg_alarm_zone_opncls_saturday, 0);
                cydelor_server_post_string = cydelor_server_post_string + "&alarm_zone_opncls_holiday=" + cydelor_module.check_post_string(arg_alarm_zone_opncls_holiday, 0);
                cydelor_server_post_string = cydelor_server_post_string + "&alarm_zone_opncls_antipass=" + cydelor_module.check_post_string(arg_alarm_zone_opncls_antipass, 0);
                cydelor_server_post_string = cydelor_server_post_string + "&alarm_zone_opncls_type=" + cydelor_module.check_post_string(arg_alarm_zone_opncls_type, 0);
                // The created and revised fields are appended as read, without check_post_string.
                cydelor_server_post_string = cydelor_server_post_string + "&alarm_zone_opncls_created_by=" + arg_alarm_zone_opncls_created_by;
                cydelor_server_post_string = cydelor_server_post_string + "&alarm_zone_opncls_created_date=" + arg_alarm_zone_opncls_created_date;
                cydelor_server_post_string = cydelor_server_post_string + "&alarm_zone_opncls_revised_by=" + arg_alarm_zone_opncls_revised_by;
                cydelor_server_post_string = cydelor_server_post_string + "&alarm_zone_opncls_revised_date=" + arg_alarm_zone_opncls_revised_date;
                cydelor_server_post_string = cydelor_server_post_string + "&record_syncronise=" + arg_alarm_record_syncronise;
                cydelor_server_post_string = cydelor_server_post_string + "&query_mode=" + cydelor_query_type;

                // The return value of the request is not assigned, so nothing from the reply is
                // used.
                SEND_cydelor_web_request("insert_alarm_zone_schedule_record_xml.php", cydelor_server_post_string, false);
            }
            catch (System.Exception e_result)
            {
                // Errors during the build or send are written to the console, and the method then
                // returns normally.
                System.Console.WriteLine(e_result);
            }
        }





        /// <summary>
        /// Posts one site quote row, looked up by its id, and returns an id worked out from the
        /// reply. The result is 0 for an empty or failed reply, the number in the reply's OK
        /// element for a negative id with record_syncronise "1", and the caller's id when the reply
        /// contains "OK" in the other cases.
        /// </summary>
        public static int SEND_site_quote_description_record(int customer_quote_id)
        {
            // This stays 0 unless one of the reply branches below sets it.
            int returned_quote_id = 0;

            // This is set to an empty string on failure, and empty is the signal for a result of
            // 0.
            string server_response = "";

            SqliteConnection record_conn = new SqliteConnection("Data Source=" + local_database_path());
            // Only customer_quote_id filters the query, and it is concatenated into the SQL text.
            var record_cmd = new SqliteCommand(@"SELECT " + "bb_site_quote_description.customer_quote_id, bb_site_quote_description.customer_quote_name, bb_site_quote_description.customer_quote_description, bb_site_quote_description.customer_quote_works, bb_site_quote_description.customer_quote_type, bb_site_quote_description.customer_quote_status, bb_site_quote_description.customer_quote_site_id, bb_site_quote_description.customer_quote_amount, bb_site_quote_description.customer_quote_allocated_to, bb_site_quote_description.customer_quote_expiry_date, bb_site_quote_description.customer_quote_sub_type, bb_site_quote_description.customer_quote_conditions, bb_site_quote_description.customer_quote_internal_notes, bb_site_quote_description.customer_quote_accepted_name, bb_site_quote_description.job_id, bb_site_quote_description.job_estimated_hours, bb_site_quote_description.quote_source, bb_site_quote_description.quote_catagory, bb_site_quote_description.to_email_quote, bb_site_quote_description.quote_email_count, bb_site_quote_description.quote_schedule_id, bb_site_quote_description.customer_quote_created_date, bb_site_quote_description.customer_quote_created_by, bb_site_quote_description.customer_quote_revised_date, bb_site_quote_description.customer_quote_revised_by, bb_site_quote_description.customer_quote_created_time, bb_site_quote_description.customer_quote_revised_time, bb_site_quote_description.record_syncronise " + "FROM bb_site_quote_description WHERE bb_site_quote_description.customer_quote_id = " + System.Convert.ToString(customer_quote_id) + "", record_conn);

            record_conn.Open();
            SqliteDataReader record_reader = record_cmd.ExecuteReader();

            // This is always overwritten by the sign test that follows.
            string cydelor_query_type = "1";

            // A negative quote id gives mode "1" and the XML branch below. For example, -2 gives
            // "1", while 0 and 15 give "2".
            if (customer_quote_id < 0)
            {
                cydelor_query_type = "1";
            }
            else
            {
                cydelor_query_type = "2";
            }

            // All fields start empty, so a quote id with no row still posts every key, with empty
            // values.
            string arg_customer_quote_id = "";
            string arg_customer_quote_name = "";
            string arg_customer_quote_description = "";
            string arg_customer_quote_works = "";
            string arg_customer_quote_type = "";
            string arg_customer_quote_status = "";
            string arg_customer_quote_site_id = "";
            string arg_customer_quote_amount = "";
            string arg_customer_quote_allocated_to = "";
            string arg_customer_quote_expiry_date = "";

            string arg_customer_quote_sub_type = "";
            string arg_customer_quote_conditions = "";
            string arg_customer_quote_internal_notes = "";
            string arg_customer_quote_accepted_name = "";

            string arg_job_id = "";
            string arg_job_estimated_hours = "";
            string arg_quote_source = "";
            string arg_quote_catagory = "";

            string arg_to_email_quote = "";

            string arg_quote_schedule_id = "";

            string arg_customer_quote_created_date = "";
            string arg_customer_quote_created_by = "";
            string arg_customer_quote_created_time = "";
            string arg_customer_quote_revised_date = "";
            string arg_customer_quote_revised_by = "";
            string arg_customer_quote_revised_time = "";

            // This defaults to "0", so without a row the XML branch is never taken.
            string record_syncronise = "0";

            // If several rows matched, the last one read wins.
            if (record_reader.HasRows == true)
            {
                while (record_reader.Read() == true)
                {
                    // A NULL column converts to an empty string here.
                    arg_customer_quote_id = System.Convert.ToString(record_reader["customer_quote_id"]);
                    arg_customer_quote_name = System.Convert.ToString(record_reader["customer_quote_name"]);
                    arg_customer_quote_description = System.Convert.ToString(record_reader["customer_quote_description"]);
                    arg_customer_quote_works = System.Convert.ToString(record_reader["customer_quote_works"]);
                    arg_customer_quote_type = System.Convert.ToString(record_reader["customer_quote_type"]);
                    arg_customer_quote_status = System.Convert.ToString(record_reader["customer_quote_status"]);
                    arg_customer_quote_site_id = System.Convert.ToString(record_reader["customer_quote_site_id"]);
                    arg_customer_quote_amount = System.Convert.ToString(record_reader["customer_quote_amount"]);
                    arg_customer_quote_allocated_to = System.Convert.ToString(record_reader["customer_quote_allocated_to"]);
                    arg_customer_quote_expiry_date = System.Convert.ToString(record_reader["customer_quote_expiry_date"]);
                    arg_customer_quote_sub_type = System.Convert.ToString(record_reader["customer_quote_sub_type"]);
                    arg_customer_quote_conditions = System.Convert.ToString(record_reader["customer_quote_conditions"]);
                    arg_customer_quote_internal_notes = System.Convert.ToString(record_reader["customer_quote_internal_notes"]);
                    arg_customer_quote_accepted_name = System.Convert.ToString(record_reader["customer_quote_accepted_name"]);

                    arg_job_id = System.Convert.ToString(record_reader["job_id"]);
                    arg_job_estimated_hours = System.Convert.ToString(record_reader["job_estimated_hours"]);
                    arg_quote_source = System.Convert.ToString(record_reader["quote_source"]);
                    arg_quote_catagory = System.Convert.ToString(record_reader["quote_catagory"]);

                    arg_quote_schedule_id = System.Convert.ToString(record_reader["quote_schedule_id"]);

                    arg_customer_quote_created_date = System.Convert.ToString(record_reader["customer_quote_created_date"]);
                    arg_customer_quote_created_by = System.Convert.ToString(record_reader["customer_quote_created_by"]);
                    arg_customer_quote_created_time = System.Convert.ToString(record_reader["customer_quote_created_time"]);
                    arg_customer_quote_revised_date = System.Convert.ToString(record_reader["customer_quote_revised_date"]);
                    arg_customer_quote_revised_by = System.Convert.ToString(record_reader["customer_quote_revised_by"]);
                    arg_customer_quote_revised_time = System.Convert.ToString(record_reader["customer_quote_revised_time"]);
                    // The flag is kept as text for the exact "1" test after the post.
                    record_syncronise = System.Convert.ToString(record_reader["record_syncronise"]);
                    arg_to_email_quote = System.Convert.ToString(record_reader["to_email_quote"]);
                    System.Convert.ToString(record_reader["quote_email_count"]);
                }
            }

            // The reader, command and connection are released before the network call.
            record_reader.Close();
            record_reader.Dispose();
            record_cmd.Dispose();
            record_conn.Close();
            record_conn.Dispose();

            try
            {
                string cydelor_server_post_string = "";
                // Here query_mode leads the body, and the keys are shortened from the column
                // names, for example quote_id for customer_quote_id.
                cydelor_server_post_string = cydelor_server_post_string + "&query_mode=" + cydelor_query_type;
                // The stored id is posted, not the parameter, so with no matching row quote_id is
                // empty.
                cydelor_server_post_string = cydelor_server_post_string + "&quote_id=" + arg_customer_quote_id;
                cydelor_server_post_string = cydelor_server_post_string + "&site_id=" + arg_customer_quote_site_id;

                // The job id and estimated hours go in as read, without check_post_string.
                cydelor_server_post_string = cydelor_server_post_string + "&job_id=" + arg_job_id;
                cydelor_server_post_string = cydelor_server_post_string + "&job_estimated_hours=" + arg_job_estimated_hours;

                // The free-text fields pass through check_post_string with 0.
                cydelor_server_post_string = cydelor_server_post_string + "&quote_name=" + cydelor_module.check_post_string(arg_customer_quote_name, 0);
                cydelor_server_post_string = cydelor_server_post_string + "&quote_accepted_name=" + cydelor_module.check_post_string(arg_customer_quote_accepted_name, 0);
                cydelor_server_post_string = cydelor_server_post_string + "&quote_description=" + cydelor_module.check_post_string(arg_customer_quote_description, 0);
                cydelor_server_post_string = cydelor_server_post_string + "&quote_works=" + cydelor_module.check_post_string(arg_customer_quote_works, 0);
                cydelor_server_post_string = cydelor_server_post_string + "&quote_conditions=" + cydelor_module.check_post_string(arg_customer_quote_conditions, 0);
                cydelor_server_post_string = cydelor_server_post_string + "&quote_internal_notes=" + cydelor_module.check_post_string(arg_customer_quote_internal_notes, 0);

                // The allocated-to value is appended as read, while the status, type, category,
                // source and sub-type that follow go through check_post_string.
                cydelor_server_post_string = cydelor_server_post_string + "&quote_allocated_to=" + arg_customer_quote_allocated_to;
                cydelor_server_post_string = cydelor_server_post_string + "&quote_status=" + cydelor_module.check_post_string(arg_customer_quote_status, 0);
                cydelor_server_post_string = cydelor_server_post_string + "&quote_type=" + cydelor_module.check_post_string(arg_customer_quote_type, 0);
                cydelor_server_post_string = cydelor_server_post_string + "&quote_catagory=" + cydelor_module.check_post_string(arg_quote_catagory, 0);
                cydelor_server_post_string = cydelor_server_post_string + "&quote_source=" + cydelor_module.check_post_string(arg_quote_source, 0);
                cydelor_server_post_string = cydelor_server_post_string + "&quote_sub_type=" + cydelor_module.check_post_string(arg_customer_quote_sub_type, 0);
                // The amount and expiry date are appended in the form Convert.ToString produced
                // from the row.
                cydelor_server_post_string = cydelor_server_post_string + "&quote_amount=" + arg_customer_quote_amount;
                cydelor_server_post_string = cydelor_server_post_string + "&quote_expiry_date=" + arg_customer_quote_expiry_date;

                // The to_email_quote column is posted under the key email_quote.
                cydelor_server_post_string = cydelor_server_post_string + "&email_quote=" + arg_to_email_quote;

                cydelor_server_post_string = cydelor_server_post_string + "&quote_schedule_id=" + arg_quote_schedule_id;

                // The created and revised by, date and time fields are appended as read.
                cydelor_server_post_string = cydelor_server_post_string + "&quote_created_by=" + arg_customer_quote_created_by;
                cydelor_server_post_string = cydelor_server_post_string + "&quote_created_date=" + arg_customer_quote_created_date;
                cydelor_server_post_string = cydelor_server_post_string + "&quote_created_time=" + arg_customer_quote_created_time;
                cydelor_server_post_string = cydelor_server_post_string + "&quote_revised_by=" + arg_customer_quote_revised_by;
                cydelor_server_post_string = cydelor_server_post_string + "&quote_revised_date=" + arg_customer_quote_revised_date;
                cydelor_server_post_string = cydelor_server_post_string + "&quote_revised_time=" + arg_customer_quote_revised_time;
                cydelor_server_post_string = cydelor_server_post_string + "&record_syncronise=" + record_syncronise;

                // Unlike the alarm senders, this reply is read here instead of being passed to
                // sent_record_id.
                server_response = SEND_cydelor_web_request("insert_quote_record_xml.php", cydelor_server_post_string, false);

            }
            catch (System.Exception e_result)
            {
                System.Console.WriteLine(e_result);
                // Resetting the reply makes any failure during the build or send take the
                // empty-reply branch, which gives 0.
                server_response = "";
            }

            // An empty reply gives 0, whatever the id or sync flag.
            if (server_response == "")
            {
                returned_quote_id = 0;
            }
            else
            {
                // Only a negative id on a row flagged "1" reads a server-assigned id from the XML.
                // Any other pairing drops to the plain text check below.
                if (record_syncronise == "1" && cydelor_query_type == "1")
                {
                    try
                    {
                        int ok_index = 0;
                        XmlDocument reply_doc = new XmlDocument();
                        // LoadXml throws on a non-XML reply. The catch leaves returned_quote_id at 0, so
                        // the caller sees the quote as unsent.
                        reply_doc.LoadXml(server_response);
                        XmlNodeList ok_nodes;
                        // GetElementsByTagName matches every OK element in the document at any
                        // depth, and the match is case-sensitive.
                        ok_nodes = reply_doc.GetElementsByTagName("OK");
                        for (ok_index = 0; ok_index < ok_nodes.Count; ok_index++)
                        {
                            // If several OK elements come back, the last one wins. A non-numeric
                            // value throws, is caught below, and leaves returned_quote_id at whatever the
                            // earlier OK nodes set, or 0 if none were read. Line breaks are
                            // stripped first, so a body such as "<OK>\n1234\n</OK>" yields 1234.
                            returned_quote_id = System.Convert.ToInt32(ok_nodes[ok_index].InnerText.Replace("\n", "").Replace("\r", ""));
                        }
                    }
                    catch (System.Exception e_result)
                    {
                        System.Console.WriteLine(e_result);
                    }

                }
                else if (server_response.Contains("OK"))
                {
                    returned_quote_id = customer_quote_id;
                }
                else
                {
                    // A reply that is neither empty nor contains "OK" gives 0.
                    returned_quote_id = 0;
                }
            }

            // 0 is the only value these branches use for an unsent quote. Any other value is
            // either the reply's OK number or the caller's id.
            return returned_quote_id;
        }

    }
}
