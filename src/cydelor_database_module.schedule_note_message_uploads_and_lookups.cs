/*
 * Uploads locally flagged rows from five SQLite tables and provides small lookup helpers over the
 * same local database. Each UPLOAD_ method works in three passes: it collects the ids of rows with
 * record_syncronise = 1, sends each id through its SEND_ helper, and then rewrites each local
 * row's id to the returned value and clears the flag. A returned 0 means no id came back, so that
 * row is left unchanged and still flagged. The lookup helpers each open their own connection on
 * local_database_path(), run one query, and return a count, a maximum plus one, or a single value,
 * falling back to 0 or an empty string. CHECK_area_description_record_exists either finds an area
 * row or inserts one under an id it derives from obtain_max_record.
 */
using System;

namespace WelroTo {
public partial class cydelor_database_module { 
/// <summary>
/// Uploads flagged bb_job_schedule rows and moves each uploaded row, and the
/// bb_job_schedule_employee rows that point to it, onto the id returned by
/// SEND_job_schedule_record. All sends finish before any local update is made, so the loop never
/// reads rows it has already rewritten.
/// </summary>
public static void UPLOAD_bb_job_schedule_RECORDS()
{

    int result = 0;
    int count = 0;
    int counter = 0;

    Mono.Data.Sqlite.SqliteConnection sql_con;
    Mono.Data.Sqlite.SqliteCommand sql_cmd;
    Mono.Data.Sqlite.SqliteDataReader dbReader;

    String sql = "";
    // The three lists run in parallel by index. record_array drives both loops,
    // record_array_return has each slot replaced by the id the send returns, and
    // record_array_local keeps the original id so the UPDATE can still find the row afterwards.
    System.Collections.ArrayList record_array = new System.Collections.ArrayList();
    System.Collections.ArrayList record_array_return = new System.Collections.ArrayList();
    System.Collections.ArrayList record_array_local = new System.Collections.ArrayList();

    //---------------------------------------------------------------------------------------//
    //	STEP 1: Check Database for Records To Upload		                             //
    //---------------------------------------------------------------------------------------//

    sql = "";
    // Only the id is read here. SEND_job_schedule_record is given the id and loads whatever else
    // it needs.
    sql = sql + "SELECT bb_job_schedule.job_schedule_id";
    sql = sql + " FROM bb_job_schedule ";
    sql = sql + " WHERE record_syncronise = 1";

    // The reader is fully drained and closed before any UPDATE runs, so step 3 never writes to the
    // table while this query is still open on it.
    sql_con = new Mono.Data.Sqlite.SqliteConnection("Data Source=" + local_database_path());
    sql_cmd = new Mono.Data.Sqlite.SqliteCommand(sql, sql_con);

    sql_con.Open();

    dbReader = sql_cmd.ExecuteReader();

    // With no flagged rows the lists stay empty, both loops do nothing, and the method returns
    // without touching the database again.
    if (dbReader.HasRows)
    {
        while (dbReader.Read())
        {
            record_array.Add(System.Convert.ToString(dbReader["job_schedule_id"]));
            record_array_return.Add(System.Convert.ToString(dbReader["job_schedule_id"]));
            record_array_local.Add(System.Convert.ToString(dbReader["job_schedule_id"]));

            count = count + 1;
        }
    }
    dbReader.Close(); dbReader.Dispose();
    sql_cmd.Dispose();
    sql_con.Close(); sql_con.Dispose();

    //---------------------------------------------------------------------------------------//
    //	STEP 2: Upload Records and Return Id's				    				             //
    //---------------------------------------------------------------------------------------//

    foreach (var record in record_array)
    {
        // The id was read as a string, so it is parsed back to an int for the send. A non-numeric
        // id would throw here and stop the remaining uploads.
        result = SEND_job_schedule_record(System.Convert.ToInt32(record));

        // Overwrites the slot at the same index, so record_array_return[i] always belongs to
        // record_array_local[i]. For example, local id 5 that comes back as 120 gives return "120"
        // and local "5".
        record_array_return[counter] = System.Convert.ToString(result);
        counter = counter + 1;
    }

    //---------------------------------------------------------------------------------------//
    //	STEP 3: Update the Local Recors with New Id's		    				             //
    //---------------------------------------------------------------------------------------//

    counter = 0;
    // counter is reset to 0 so this second pass walks the lists in the same order as the send
    // pass.
    foreach (var record in record_array)
    {
        sql = "";
        sql = sql + "UPDATE bb_job_schedule SET ";
        sql = sql + "job_schedule_id = " + record_array_return[counter];
        sql = sql + ", record_syncronise = 0";
        // Example: return "120" and local "5" give UPDATE bb_job_schedule SET job_schedule_id =
        // 120, record_syncronise = 0 WHERE job_schedule_id = 5.
        sql = sql + " WHERE job_schedule_id = " + record_array_local[counter] + "";

        // A 0 from the send means no id came back. The row keeps its id and its flag of 1, so the
        // next call picks it up again.
        if (System.Convert.ToString(record_array_return[counter]) != "0")
        {
             execute_database_command(sql);

            sql = "";
            // Employee rows that still reference the old job_schedule_id are moved to the new one.
            // Without this they would point to an id that no longer exists locally once the parent
            // row has been renamed.
            sql = sql + "UPDATE bb_job_schedule_employee SET ";
            sql = sql + "job_schedule_id = " + record_array_return[counter];
            sql = sql + " WHERE job_schedule_id = " + record_array_local[counter] + "";

             execute_database_command(sql);
        }

        counter = counter + 1;
    }




} //End Function UPLOAD_bb_job_schedule_RECORDS




/// <summary>
/// Uploads flagged bb_job_schedule_employee rows using the same three passes, and reports whether
/// every send returned an id.
/// </summary>
public static bool UPLOAD_bb_job_schedule_employee_RECORDS()
{

    // Starts as true, so when there are no flagged rows at all the method returns true.
    bool return_result = true;
    int result = 0;
    int count = 0;
    int counter = 0;

    Mono.Data.Sqlite.SqliteConnection sql_con;
    Mono.Data.Sqlite.SqliteCommand sql_cmd;
    Mono.Data.Sqlite.SqliteDataReader dbReader;

    String sql = "";
    System.Collections.ArrayList record_array = new System.Collections.ArrayList();
    System.Collections.ArrayList record_array_return = new System.Collections.ArrayList();
    System.Collections.ArrayList record_array_local = new System.Collections.ArrayList();

    //---------------------------------------------------------------------------------------//
    //	STEP 1: Check Database for Records To Upload		                             //
    //---------------------------------------------------------------------------------------//

    sql = "";
    sql = sql + "SELECT bb_job_schedule_employee.job_schedule_employee_id";
    sql = sql + " FROM bb_job_schedule_employee ";
    sql = sql + " WHERE record_syncronise = 1";

    sql_con = new Mono.Data.Sqlite.SqliteConnection("Data Source=" + local_database_path());
    sql_cmd = new Mono.Data.Sqlite.SqliteCommand(sql, sql_con);

    sql_con.Open();

    dbReader = sql_cmd.ExecuteReader();

    if (dbReader.HasRows)
    {
        while (dbReader.Read())
        {
            record_array.Add(System.Convert.ToString(dbReader["job_schedule_employee_id"]));
            record_array_return.Add(System.Convert.ToString(dbReader["job_schedule_employee_id"]));
            record_array_local.Add(System.Convert.ToString(dbReader["job_schedule_employee_id"]));

            count = count + 1;
        }
    }
    dbReader.Close(); dbReader.Dispose();
    sql_cmd.Dispose();
    sql_con.Close(); sql_con.Dispose();

    //---------------------------------------------------------------------------------------//
    //	STEP 2: Upload Records and Return Id's				    				             //
    //---------------------------------------------------------------------------------------//

    foreach (var record in record_array)
    {
        // Each employee row is sent on its own id, which is the row's job_schedule_employee_id and
        // not its job_schedule_id.
        result = SEND_job_schedule_employee_record(System.Convert.ToInt32(record));

        record_array_return[counter] = System.Convert.ToString(result);
        counter = counter + 1;
    }

    //---------------------------------------------------------------------------------------//
    //	STEP 3: Update the Local Recors with New Id's		    				             //
    //---------------------------------------------------------------------------------------//

    counter = 0;
    foreach (var record in record_array)
    {
        // A single 0 from any send makes the whole result false. The other rows are still updated
        // by the check below.
        if (System.Convert.ToString(record_array_return[counter]) == "0")
        {
            return_result = false;
        }


        // Only the row's own id and flag are rewritten here. No other table references
        // job_schedule_employee_id in this method.
        if (System.Convert.ToString(record_array_return[counter]) != "0")
        {
            sql = "";
            sql = sql + "UPDATE bb_job_schedule_employee SET ";
            sql = sql + "job_schedule_employee_id = " + record_array_return[counter];
            sql = sql + ", record_syncronise = 0";
            sql = sql + " WHERE job_schedule_employee_id = " + record_array_local[counter] + "";

             execute_database_command(sql);
        }

        counter = counter + 1;
    }

    // True only when every flagged row was sent and a nonzero id came back for it.
    return return_result;

} //End Function UPLOAD_bb_job_schedule_employee_RECORDS







/// <summary>
/// Uploads flagged bb_employee_timesheet rows and renames each uploaded row to the id returned by
/// SEND_employee_timesheet_record. No child tables are touched.
/// </summary>
public static void UPLOAD_bb_employee_timesheet_RECORDS()
{

    int result = 0;
    int count = 0;
    int counter = 0;

    Mono.Data.Sqlite.SqliteConnection sql_con;
    Mono.Data.Sqlite.SqliteCommand sql_cmd;
    Mono.Data.Sqlite.SqliteDataReader dbReader;

    String sql = "";
    System.Collections.ArrayList record_array = new System.Collections.ArrayList();
    System.Collections.ArrayList record_array_return = new System.Collections.ArrayList();
    System.Collections.ArrayList record_array_local = new System.Collections.ArrayList();

    //---------------------------------------------------------------------------------------//
    //	STEP 1: Check Database for Records                              			         //
    //---------------------------------------------------------------------------------------//

    sql = "";
    sql = sql + "SELECT bb_employee_timesheet.timesheet_id";
    sql = sql + " FROM bb_employee_timesheet ";
    sql = sql + " WHERE record_syncronise = 1";

    sql_con = new Mono.Data.Sqlite.SqliteConnection("Data Source=" + local_database_path());
    sql_cmd = new Mono.Data.Sqlite.SqliteCommand(sql, sql_con);

    sql_con.Open();

    dbReader = sql_cmd.ExecuteReader();

    if (dbReader.HasRows)
    {
        while (dbReader.Read())
        {
            record_array.Add(System.Convert.ToString(dbReader["timesheet_id"]));
            record_array_return.Add(System.Convert.ToString(dbReader["timesheet_id"]));
            record_array_local.Add(System.Convert.ToString(dbReader["timesheet_id"]));

            count = count + 1;
        }
    }
    dbReader.Close(); dbReader.Dispose();
    sql_cmd.Dispose();
    sql_con.Close(); sql_con.Dispose();

    //-------------------------------------------------------------------------------------------//
    //	STEP 2: Upload Records and Return Id's		    				                         //
    //-------------------------------------------------------------------------------------------//

    foreach (var record in record_array)
    {
        // The loop has no error handling, so an exception from the send leaves every row in this
        // batch flagged, because step 3 is never reached.
        result = SEND_employee_timesheet_record(System.Convert.ToInt32(record));

        record_array_return[counter] = System.Convert.ToString(result);
        counter = counter + 1;
    }

    //---------------------------------------------------------------------------------------//
    //	STEP 3: Update the Local Recors with New Id's		    				             //
    //---------------------------------------------------------------------------------------//


    counter = 0;

    foreach (var record in record_array)
    {
        sql = "";
        sql = sql + "UPDATE bb_employee_timesheet SET ";
        sql = sql + "timesheet_id = " + record_array_return[counter];
        sql = sql + ", record_syncronise = 0";
        sql = sql + " WHERE timesheet_id = " + record_array_local[counter] + "";

        // Rows whose send returned 0 are skipped, so they stay flagged for the next upload.
        if (System.Convert.ToString(record_array_return[counter]) != "0")
        {
             execute_database_command(sql);
        }

        counter = counter + 1;
    }


} //End Function UPLOAD_bb_employee_timesheet_RECORDS





/// <summary>
/// Uploads flagged bb_super_note_description rows. For each one that gets an id back, it moves the
/// four link tables (site, person, job, sales schedule) onto the new super_note_id and then uploads
/// those link rows as well, writing their returned link ids back.
/// </summary>
public static void UPLOAD_bb_super_note_description_RECORDS()
{

    int result = 0;
    int count = 0;
    int counter = 0;

    Mono.Data.Sqlite.SqliteConnection sql_con;
    Mono.Data.Sqlite.SqliteCommand sql_cmd;
    Mono.Data.Sqlite.SqliteDataReader dbReader;

    String sql = "";
    System.Collections.ArrayList record_array = new System.Collections.ArrayList();
    System.Collections.ArrayList record_array_return = new System.Collections.ArrayList();
    System.Collections.ArrayList record_array_local = new System.Collections.ArrayList();

    //---------------------------------------------------------------------------------------//
    //	STEP 1: Check Database for Records 				                                     //
    //---------------------------------------------------------------------------------------//

    sql = "";
    sql = sql + "SELECT bb_super_note_description.super_note_id";
    sql = sql + " FROM bb_super_note_description ";
    sql = sql + " WHERE record_syncronise = 1";

    sql_con = new Mono.Data.Sqlite.SqliteConnection("Data Source=" + local_database_path());
    sql_cmd = new Mono.Data.Sqlite.SqliteCommand(sql, sql_con);

    sql_con.Open();

    dbReader = sql_cmd.ExecuteReader();

    if (dbReader.HasRows)
    {
        while (dbReader.Read())
        {
            record_array.Add(System.Convert.ToString(dbReader["super_note_id"]));
            record_array_return.Add(System.Convert.ToString(dbReader["super_note_id"]));
            record_array_local.Add(System.Convert.ToString(dbReader["super_note_id"]));


            count = count + 1;
        }
    }
    dbReader.Close(); dbReader.Dispose();
    sql_cmd.Dispose();
    sql_con.Close(); sql_con.Dispose();

    //---------------------------------------------------------------------------------------//
    //	STEP 2: Upload Records and Return Id's 				                                 //
    //---------------------------------------------------------------------------------------//

    foreach (var record in record_array)
    {
        // Sends only the description row. The link rows are sent later in step 3, once they carry
        // the new super_note_id.
        result = SEND_super_note_description_record(System.Convert.ToInt32(record));

        record_array_return[counter] = System.Convert.ToString(result);

        counter = counter + 1;
    }

    //---------------------------------------------------------------------------------------//
    //	STEP 3: Update the Local Recors with New Id's	  		    				         //
    //---------------------------------------------------------------------------------------//

    counter = 0;
    // Holds the id returned by each SEND_super_note_..._records; 0 means nothing is written back.
    int link_id = 0;
    foreach (var record in record_array)
    {
        sql = "";
        sql = sql + "UPDATE bb_super_note_description SET ";
        // The SET uses the returned id and the WHERE uses the original id, because
        // record_array_return and record_array_local diverged in step 2.
        sql = sql + "super_note_id = " + record_array_return[counter];
        sql = sql + ", record_syncronise = 0";
        sql = sql + " WHERE super_note_id = " + record_array_local[counter] + "";

        // Everything inside this branch depends on the new id existing. A 0 leaves the description
        // row and all four link tables untouched.
        if (System.Convert.ToString(record_array_return[counter]) != "0")
        {
             execute_database_command(sql);

            sql = "";
            // The four link tables must be renamed before the SEND_ calls below. Those calls, and
            // the WHERE clauses after them, look rows up by the new super_note_id, so links still
            // on the old id would be neither sent nor updated.
            sql = sql + "UPDATE bb_super_note_site SET ";
            sql = sql + "super_note_id = " + System.Convert.ToString(record_array_return[counter]);
            sql = sql + " WHERE super_note_id = " + record_array_local[counter] + "";
             execute_database_command(sql);

            sql = "";
            sql = sql + "UPDATE bb_super_note_person SET ";
            sql = sql + "super_note_id = " + System.Convert.ToString(record_array_return[counter]);
            sql = sql + " WHERE super_note_id = " + record_array_local[counter] + "";

             execute_database_command(sql);

            sql = "";
            sql = sql + "UPDATE bb_super_note_job SET ";
            sql = sql + "super_note_id = " + System.Convert.ToString(record_array_return[counter]);
            sql = sql + " WHERE super_note_id = " + record_array_local[counter] + "";

             execute_database_command(sql);

            sql = "";
            sql = sql + "UPDATE bb_super_note_sales_schedule SET ";
            sql = sql + "super_note_id = " + System.Convert.ToString(record_array_return[counter]);
            sql = sql + " WHERE super_note_id = " + record_array_local[counter] + "";

             execute_database_command(sql);

            // The new super_note_id is passed, which matches the link rows only because of the
            // renames above. A nonzero result is written to every site row under that note, not
            // just one.
            link_id = SEND_super_note_site_records(System.Convert.ToInt32(record_array_return[counter]));
            if(link_id != 0){
                sql = "";
                sql = sql + "UPDATE bb_super_note_site SET ";
                sql = sql + "super_note_site_id = " + link_id;
                sql = sql + " WHERE super_note_id = " + record_array_return[counter] + "";

                 execute_database_command(sql);
			}
           

            // Same pattern as the site link, but the values are bound as parameters through
            // execute_parameter_command and are not concatenated into the SQL text.
            link_id = SEND_super_note_person_records(System.Convert.ToInt32(record_array_return[counter]));
            if (link_id != 0)
                execute_parameter_command("UPDATE bb_super_note_person SET super_note_person_id = @link_id WHERE super_note_id = @super_note_id", new Mono.Data.Sqlite.SqliteParameter("@link_id", link_id), new Mono.Data.Sqlite.SqliteParameter("@super_note_id", record_array_return[counter]));

            link_id = SEND_super_note_job_records(System.Convert.ToInt32(record_array_return[counter]));
            if (link_id != 0)
                execute_parameter_command("UPDATE bb_super_note_job SET super_note_job_id = @link_id WHERE super_note_id = @super_note_id", new Mono.Data.Sqlite.SqliteParameter("@link_id", link_id), new Mono.Data.Sqlite.SqliteParameter("@super_note_id", record_array_return[counter]));

            link_id = SEND_super_note_sales_schedule_records(System.Convert.ToInt32(record_array_return[counter]));
            if (link_id != 0)
                execute_parameter_command("UPDATE bb_super_note_sales_schedule SET super_note_sales_schedule_id = @link_id WHERE super_note_id = @super_note_id", new Mono.Data.Sqlite.SqliteParameter("@link_id", link_id), new Mono.Data.Sqlite.SqliteParameter("@super_note_id", record_array_return[counter]));
        }

        counter = counter + 1;
    }


} //End Function UPLOAD_bb_super_note_description_RECORDS



/// <summary>
/// Uploads flagged bb_privmsgs rows, renames each uploaded row to the id returned by
/// SEND_privmsgs_record, and moves the matching bb_privmsgs_text row onto that id too.
/// </summary>
public static void UPLOAD_bb_privmsgs_RECORDS()
{

    int result = 0;
    int count = 0;
    int counter = 0;

    Mono.Data.Sqlite.SqliteConnection sql_con;
    Mono.Data.Sqlite.SqliteCommand sql_cmd;
    Mono.Data.Sqlite.SqliteDataReader dbReader;

    String sql = "";
    System.Collections.ArrayList record_array = new System.Collections.ArrayList();
    System.Collections.ArrayList record_array_return = new System.Collections.ArrayList();
    System.Collections.ArrayList record_array_local = new System.Collections.ArrayList();

    //---------------------------------------------------------------------------------------//
    //	STEP 1: Check Database for Records To Upload		                             //
    //---------------------------------------------------------------------------------------//

    sql = "";
    sql = sql + "SELECT bb_privmsgs.privmsgs_id";
    sql = sql + " FROM bb_privmsgs ";
    sql = sql + " WHERE record_syncronise = 1";

    sql_con = new Mono.Data.Sqlite.SqliteConnection("Data Source=" + local_database_path());
    sql_cmd = new Mono.Data.Sqlite.SqliteCommand(sql, sql_con);

    sql_con.Open();

    dbReader = sql_cmd.ExecuteReader();

    if (dbReader.HasRows)
    {
        while (dbReader.Read())
        {
            record_array.Add(System.Convert.ToString(dbReader["privmsgs_id"]));
            record_array_return.Add(System.Convert.ToString(dbReader["privmsgs_id"]));
            record_array_local.Add(System.Convert.ToString(dbReader["privmsgs_id"]));

            count = count + 1;
        }
    }
    dbReader.Close(); dbReader.Dispose();
    sql_cmd.Dispose();
    sql_con.Close(); sql_con.Dispose();

    //---------------------------------------------------------------------------------------//
    //	STEP 2: Upload Records and Return Id's				    				             //
    //---------------------------------------------------------------------------------------//

    foreach (var record in record_array)
    {
        // As in the other uploads, all messages are sent before any local id changes.
        result = SEND_privmsgs_record(System.Convert.ToInt32(record));

        record_array_return[counter] = System.Convert.ToString(result);
        counter = counter + 1;
    }

    //---------------------------------------------------------------------------------------//
    //	STEP 3: Update the Local Recors with New Id's		    				             //
    //---------------------------------------------------------------------------------------//

    counter = 0;
    foreach (var record in record_array)
    {
        sql = "";
        sql = sql + "UPDATE bb_privmsgs SET ";
        sql = sql + "privmsgs_id = " + record_array_return[counter];
        sql = sql + ", record_syncronise = 0";
        sql = sql + " WHERE privmsgs_id = " + record_array_local[counter] + "";

        if (System.Convert.ToString(record_array_return[counter]) != "0")
        {
             execute_database_command(sql);

            sql = "";
            // The text row is matched on privmsgs_text_id equal to the old privmsgs_id, so message
            // and text share one id both before and after the upload.
            sql = sql + "UPDATE bb_privmsgs_text SET ";
            sql = sql + "privmsgs_text_id = " + record_array_return[counter];
            sql = sql + " WHERE privmsgs_text_id = " + record_array_local[counter] + "";

             execute_database_command(sql);
        }

        counter = counter + 1;
    }




} //End Function UPLOAD_bb_privmsgs_RECORDS

/// <summary>
/// Returns the highest event_number in bb_operations for one alarm, or 0 when there is none.
/// </summary>
public static int obtain_last_operation_record(string alarm_id)
{
    int return_record = 0;

    Mono.Data.Sqlite.SqliteConnection sql_con;
    Mono.Data.Sqlite.SqliteCommand sql_cmd;
    Mono.Data.Sqlite.SqliteDataReader dbReader;

    String sql = "";
    // MAX always yields exactly one row. When no operation matches, that row holds NULL instead of
    // no rows at all.
    sql = sql + "SELECT MAX(event_number) AS operation_id from bb_operations ";
    sql = sql + "WHERE alarm_id = @alarm_id";

    sql_con = new Mono.Data.Sqlite.SqliteConnection("Data Source=" + local_database_path());
    sql_cmd = new Mono.Data.Sqlite.SqliteCommand(sql, sql_con);
    sql_cmd.Parameters.AddWithValue("@alarm_id", alarm_id);

    sql_con.Open();

    dbReader = sql_cmd.ExecuteReader();

    if (dbReader.HasRows)
    {
        while (dbReader.Read())
        {
            // Converting the NULL from an empty MAX throws, and the empty catch turns it into the
            // default 0.
            try { return_record = System.Convert.ToInt32(dbReader["operation_id"]); }
            catch { }
        }
    }
    else
    {
        System.Console.WriteLine("Database Error for obtain last operation record");
    }
    dbReader.Close(); dbReader.Dispose();
    sql_cmd.Dispose();
    sql_con.Close(); sql_con.Dispose();

    return return_record;
} //End Function obtain_last_operation_record


/// <summary>
/// Counts the bb_alarm_description rows for a site. An empty site_id skips the query and returns 0.
/// </summary>
public static int obtain_site_panel_count(string site_id)
{
    int return_record = 0;
    // Any value other than the empty string passes this test, including " ".
    if (site_id != "" || site_id == " ")
    {

        Mono.Data.Sqlite.SqliteConnection sql_con;
        Mono.Data.Sqlite.SqliteCommand sql_cmd;
        Mono.Data.Sqlite.SqliteDataReader dbReader;

        sql_con = new Mono.Data.Sqlite.SqliteConnection("Data Source=" + local_database_path());

        String sql = "";
        // COUNT returns a single row even when nothing matches, so the result is 0 rather than no
        // row.
        sql = sql + "SELECT COUNT(alarm_id) AS record_count from bb_alarm_description ";
        sql = sql + "WHERE site_id = @site_id";

        try
        {
            sql_cmd = new Mono.Data.Sqlite.SqliteCommand(sql, sql_con);
            sql_cmd.Parameters.AddWithValue("@site_id", site_id);

            sql_con.Open();

            dbReader = sql_cmd.ExecuteReader();

            if (dbReader.HasRows)
            {
                while (dbReader.Read())
                {
                    // Any failure in the query lands in the catch below, and the method then
                    // returns whatever return_record held, normally 0.
                    return_record = System.Convert.ToInt32(dbReader["record_count"]);
                }
            }
            else
            {
                System.Console.WriteLine("Database Error at obtain site panel count");
            }
            dbReader.Close(); dbReader.Dispose();
            sql_cmd.Dispose();
        }
        catch (Exception ex)
        {
            // Errors are only logged. The caller gets 0 and cannot tell a failure apart from a
            // site with no alarms.
            System.Console.WriteLine("Failed at obtain site panel count" + ex);

        }

        // Sits outside the try so the connection is closed whether or not the query threw.
        sql_con.Close(); sql_con.Dispose();
    }
    return return_record;

} //End Function obtain_site_panel_count


/// <summary>
/// Runs caller-supplied SQL and returns the integer in a column that must be aliased "record". The
/// SQL is executed exactly as given.
/// </summary>
public static int obtain_record_id(string execute_sql_string)
{

    int return_record = 0;
    try
    {


        using Mono.Data.Sqlite.SqliteConnection sql_con = new Mono.Data.Sqlite.SqliteConnection("Data Source=" + local_database_path());
        using Mono.Data.Sqlite.SqliteCommand sql_cmd = new Mono.Data.Sqlite.SqliteCommand(execute_sql_string, sql_con);

        sql_con.Open();

        using Mono.Data.Sqlite.SqliteDataReader dbReader = sql_cmd.ExecuteReader();

        if (dbReader.HasRows)
        {
            while (dbReader.Read())
            {
                // When several rows come back, each read overwrites the last, so the final row's
                // value is returned.
                return_record = System.Convert.ToInt32(dbReader["record"]);
            }
        }
        else
        {
            System.Console.WriteLine("No Records found matching sql at obtain record id");
        }
        dbReader.Close(); dbReader.Dispose();
        sql_cmd.Dispose();
        sql_con.Close(); sql_con.Dispose();

    }
    catch
    {
        //database error
        return 0;
    }

    // Gives 0 when there were no rows. A missing "record" column, a NULL or a non-numeric value
    // throws and also gives 0 through the catch.
    return return_record;
}

/// <summary>
/// String version of obtain_record_id. The caller's SQL must alias the wanted column as "record",
/// and an empty string comes back on no rows or any error.
/// </summary>
public static string obtain_record_string(string execute_sql_string)
{

    String return_record = "";
    try
    {


        using Mono.Data.Sqlite.SqliteConnection sql_con = new Mono.Data.Sqlite.SqliteConnection("Data Source=" + local_database_path());
        using Mono.Data.Sqlite.SqliteCommand sql_cmd = new Mono.Data.Sqlite.SqliteCommand(execute_sql_string, sql_con);

        sql_con.Open();

        using Mono.Data.Sqlite.SqliteDataReader dbReader = sql_cmd.ExecuteReader();

        if (dbReader.HasRows)
        {
            while (dbReader.Read())
            {
                // A NULL value converts to an empty string instead of throwing. As in
                // obtain_record_id, the last row read wins.
                return_record = System.Convert.ToString(dbReader["record"]);
            }
        }
        else
        {
            System.Console.WriteLine("Database Error at obtain record value");
        }
        dbReader.Close(); dbReader.Dispose();
        sql_cmd.Dispose();
        sql_con.Close(); sql_con.Dispose();

    }
    catch
    {
        //database error
        return "";
    }

    return return_record;
} //End Function obtain_record_string

/// <summary>
/// Counts bb_site_person rows filtered by person, by site, or by both. Callers must pass at least
/// one non-empty id, since the WHERE clause needs a condition.
/// </summary>
public static int obtain_contact_site_count(string person_id, string site_id)
{

    Mono.Data.Sqlite.SqliteConnection sql_con;
    Mono.Data.Sqlite.SqliteCommand sql_cmd;
    Mono.Data.Sqlite.SqliteDataReader dbReader;

    int return_record = 0;

    String sql = "";
    sql = sql + "SELECT COUNT(site_id) AS record_count from bb_site_person ";
    sql = sql + "WHERE ";


    // The filter is built from whichever ids are non-empty. For example, person "4" with site ""
    // gives WHERE person_id = @person_id, and both set gives person_id = @person_id AND site_id =
    // @site_id.
    if (person_id != "")
    {
        sql = sql + "person_id = @person_id";
    }

    if (person_id != "" && site_id != "")
    {
        sql = sql + " AND ";
    }

    if (site_id != "")
    {
        sql = sql + "site_id = @site_id";
    }

    sql_con = new Mono.Data.Sqlite.SqliteConnection("Data Source=" + local_database_path());
    sql_cmd = new Mono.Data.Sqlite.SqliteCommand(sql, sql_con);

    // Parameters are added under the same conditions that put their placeholders into the SQL, so
    // every placeholder has a value bound to it.
    if (person_id != "")
    {
        sql_cmd.Parameters.AddWithValue("@person_id", person_id);
    }

    if (site_id != "")
    {
        sql_cmd.Parameters.AddWithValue("@site_id", site_id);
    }

    sql_con.Open();

    dbReader = sql_cmd.ExecuteReader();

    if (dbReader.HasRows)
    {
        while (dbReader.Read())
        {
            return_record = System.Convert.ToInt32(dbReader["record_count"]);
        }
    }
    else
    {
        System.Console.WriteLine("Database Error at obtain site contact count");
    }
    dbReader.Close(); dbReader.Dispose();
    sql_cmd.Dispose();
    sql_con.Close(); sql_con.Dispose();

    return return_record;
} //End Function obtain_contact_site_count

/// <summary>
/// Returns one more than the highest record_number in bb_alarm_area for the alarm, giving the next
/// number to use. The first record gets 1.
/// </summary>
public static int obtain_max_alarm_zone_record_number(string alarm_id_value)
{

    Mono.Data.Sqlite.SqliteConnection sql_con;
    sql_con = new Mono.Data.Sqlite.SqliteConnection("Data Source=" + local_database_path());

    int return_record = 0;
    Mono.Data.Sqlite.SqliteCommand sql_cmd;
    sql_cmd = new Mono.Data.Sqlite.SqliteCommand();

    // MAX returns one row holding NULL when the alarm has no rows yet.
    sql_cmd.CommandText = "SELECT MAX(bb_alarm_area.record_number) AS max_record_number " +
                            "FROM bb_alarm_area " +
                            "WHERE bb_alarm_area.alarm_id = @alarm_id ";
    sql_cmd.Connection = sql_con;
    sql_cmd.Parameters.AddWithValue("@alarm_id", alarm_id_value);

    sql_con.Open();

    Mono.Data.Sqlite.SqliteDataReader dbReader = sql_cmd.ExecuteReader();

    if (dbReader.HasRows)
    {
        while (dbReader.Read())
        {
            try
            {
                // A NULL, or a value outside the Int16 range, throws and is treated as 0.
                return_record = System.Convert.ToInt16(dbReader["max_record_number"]);
            }
            catch
            {
                return_record = 0;

            }
        }
    }
    dbReader.Close();
    dbReader.Dispose();
    sql_cmd.Dispose();
    sql_con.Close();
    sql_con.Dispose();

    // Example: a current maximum of 7 returns 8, and no rows (NULL, so 0) returns 1.
    return_record = return_record + 1;

    return return_record;
} //End Function obtain_max_alarm_zone_record_number

/// <summary>
/// Returns one more than the highest alarm_area_id in bb_alarm_area_list for the alarm, or 1 when
/// the alarm has none.
/// </summary>
public static int obtain_max_alarm_area_record_number(string alarm_id_value)
{

    Mono.Data.Sqlite.SqliteConnection sql_con;
    sql_con = new Mono.Data.Sqlite.SqliteConnection("Data Source=" + local_database_path());

    int return_record = 0;
    Mono.Data.Sqlite.SqliteCommand sql_cmd;
    sql_cmd = new Mono.Data.Sqlite.SqliteCommand();

    // Same MAX-plus-one lookup as the method above, but over bb_alarm_area_list and its
    // alarm_area_id column.
    sql_cmd.CommandText = "SELECT MAX(bb_alarm_area_list.alarm_area_id) AS max_record_number " +
                            "FROM bb_alarm_area_list " +
                            "WHERE bb_alarm_area_list.alarm_id = @alarm_id ";
    sql_cmd.Connection = sql_con;
    sql_cmd.Parameters.AddWithValue("@alarm_id", alarm_id_value);

    sql_con.Open();

    Mono.Data.Sqlite.SqliteDataReader dbReader = sql_cmd.ExecuteReader();

    if (dbReader.HasRows)
    {
        while (dbReader.Read())
        {
            try
            {
                return_record = System.Convert.ToInt16(dbReader["max_record_number"]);
            }
            catch
            {
                return_record = 0;

            }
        }
    }
    dbReader.Close();
    dbReader.Dispose();
    sql_cmd.Dispose();
    sql_con.Close();
    sql_con.Dispose();

    return_record = return_record + 1;

    return return_record;
} //End Function obtain_max_alarm_area_record_number

/// <summary>
/// Returns one more than the highest alarm_user_number in bb_alarm_user_list for the alarm, or 1
/// when it has none.
/// </summary>
public static int obtain_max_alarm_user_record_number(string alarm_id_value)
{

    Mono.Data.Sqlite.SqliteConnection sql_con;
    sql_con = new Mono.Data.Sqlite.SqliteConnection("Data Source=" + local_database_path());

    int return_record = 0;
    Mono.Data.Sqlite.SqliteCommand sql_cmd;
    sql_cmd = new Mono.Data.Sqlite.SqliteCommand();

    // NULL from an empty MAX, or a value too large for Int16, becomes 0 below and so yields 1.
    sql_cmd.CommandText = "SELECT MAX(bb_alarm_user_list.alarm_user_number) AS max_record_number " +
                            "FROM bb_alarm_user_list " +
                            "WHERE bb_alarm_user_list.alarm_id = @alarm_id ";
    sql_cmd.Connection = sql_con;
    sql_cmd.Parameters.AddWithValue("@alarm_id", alarm_id_value);

    sql_con.Open();

    Mono.Data.Sqlite.SqliteDataReader dbReader = sql_cmd.ExecuteReader();

    if (dbReader.HasRows)
    {
        while (dbReader.Read())
        {
            try
            {
                return_record = System.Convert.ToInt16(dbReader["max_record_number"]);
            }
            catch
            {
                return_record = 0;

            }
        }
    }
    dbReader.Close();
    dbReader.Dispose();
    sql_cmd.Dispose();
    sql_con.Close();
    sql_con.Dispose();

    return_record = return_record + 1;

    return return_record;
} //End Function obtain_max_alarm_user_record_number


/// <summary>
/// Looks up the alarm_user_opncls_id for one alarm, opncls entry and user number. Unlike the max
/// helpers above, no 1 is added.
/// </summary>
public static int obtain_alarm_user_opncls_record_number(string alarm_id_value, string alarm_opncls_id_value, string alarm_user_number_value)
{

    Mono.Data.Sqlite.SqliteConnection sql_con;
    sql_con = new Mono.Data.Sqlite.SqliteConnection("Data Source=" + local_database_path());

    int return_record = 0;
    Mono.Data.Sqlite.SqliteCommand sql_cmd;
    sql_cmd = new Mono.Data.Sqlite.SqliteCommand();

    // All three values must match. When several rows match, the last one read is returned.
    sql_cmd.CommandText = "SELECT alarm_user_opncls_id " +
                            "FROM bb_alarm_user_opncls_list " +
                            "WHERE bb_alarm_user_opncls_list.alarm_id = @alarm_id " +
                            "AND alarm_opncls_id = @alarm_opncls_id " +
                            "AND alarm_user_number = @alarm_user_number";
    sql_cmd.Connection = sql_con;
    sql_cmd.Parameters.AddWithValue("@alarm_id", alarm_id_value);
    sql_cmd.Parameters.AddWithValue("@alarm_opncls_id", alarm_opncls_id_value);
    sql_cmd.Parameters.AddWithValue("@alarm_user_number", alarm_user_number_value);

    sql_con.Open();

    Mono.Data.Sqlite.SqliteDataReader dbReader = sql_cmd.ExecuteReader();

    if (dbReader.HasRows)
    {
        while (dbReader.Read())
        {
            try
            {
                return_record = System.Convert.ToInt32(dbReader["alarm_user_opncls_id"]);
            }
            catch
            {
                return_record = 0;

            }
        }
    }
    dbReader.Close();
    dbReader.Dispose();
    sql_cmd.Dispose();
    sql_con.Close();
    sql_con.Dispose();


    // 0 means no matching row, or a NULL id.
    return return_record;
} //End Function obtain_alarm_user_opncls_record_number

/// <summary>
/// Returns the area_id for a site and location, inserting a new bb_area_description row when none
/// exists. Only site_id and area_location are used for the lookup. The other arguments are used
/// only to fill in a new row.
/// </summary>
public static int CHECK_area_description_record_exists(string site_id, string area_location, string area_description, string area_code, string area_client_description, string area_type)
{
    int return_record = 0;

    string path = local_database_path();

    Mono.Data.Sqlite.SqliteConnection sql_con;
    Mono.Data.Sqlite.SqliteCommand sql_cmd;
    Mono.Data.Sqlite.SqliteDataReader dbReader;


    String sql;

    //check area description

    sql = "";
    // When several areas share the site and location, the descending order with LIMIT 1 picks the
    // highest area_id.
    sql = sql + "SELECT bb_area_description.area_id ";
    sql = sql + "FROM bb_area_description ";
    sql = sql + "WHERE bb_area_description.site_id = @site_id ";
    sql = sql + "AND bb_area_description.area_location = @area_location ";
    sql = sql + "ORDER BY area_id DESC LIMIT 1";

    sql_con = new Mono.Data.Sqlite.SqliteConnection("Data Source=" + path);
    sql_cmd = new Mono.Data.Sqlite.SqliteCommand(sql, sql_con);
    sql_cmd.Parameters.AddWithValue("@site_id", site_id);
    sql_cmd.Parameters.AddWithValue("@area_location", area_location);
    sql_con.Open();

    dbReader = sql_cmd.ExecuteReader();

    if (dbReader.HasRows)
    {
        while (dbReader.Read())
        {
            try
            {
                // A NULL id throws and becomes 0, which leads to a new insert below.
                return_record = System.Convert.ToInt32(dbReader["area_id"]);
            }
            catch
            {
                return_record = 0;

            }
        }
    }
    dbReader.Close(); dbReader.Dispose();
    sql_cmd.Dispose();
    sql_con.Close(); sql_con.Dispose();

    // Reaching this branch means no usable id was found, so a new row is created.
    if (return_record == 0)
    {
        // The -1 argument and the negation below decide the sign of the new id, so both must
        // change together.
        return_record = System.Convert.ToInt32(obtain_max_record("bb_area_description", "area_id", -1));

        // Example: a value of 7 from obtain_max_record becomes -7 here.
        return_record = return_record * -1;

        sql = "";
        // The new row is written with record_syncronise = 1, so it counts as flagged for upload.
        // Dates and user come from cydelor_module and are placed straight into the SQL text.
        sql = sql + "INSERT INTO bb_area_description " +
            "(site_id, " +
            "area_id, " +
            "area_code, " +
            "area_description, " +
            "area_location, " +
            "area_client_description, " +
            "area_type, " +
            "area_created_date, " +
            "area_created_by, " +
            "area_revised_date, " +
            "area_revised_by, " +
            "record_syncronise) " +
            "VALUES (@site_id, " +
            "" + System.Convert.ToString(return_record) + ", " +
            "@area_code, " +
            "@area_description, " +
            "@area_location, " +
            "@area_client_description, " +
            "@area_type, " +
            "" + cydelor_module.todays_date() + ", " +
            "" + cydelor_module.USER_ID + ", " +
            "" + cydelor_module.todays_date() + ", " +
            "" + cydelor_module.USER_ID + ", " +
            "1)";

        // A fresh connection is opened, because the lookup connection above has already been
        // disposed.
        sql_con = new Mono.Data.Sqlite.SqliteConnection("Data Source=" + path);
        sql_cmd = new Mono.Data.Sqlite.SqliteCommand(sql, sql_con);
        sql_cmd.Parameters.AddWithValue("@site_id", site_id);
        sql_cmd.Parameters.AddWithValue("@area_code", area_code);
        sql_cmd.Parameters.AddWithValue("@area_description", area_description);
        sql_cmd.Parameters.AddWithValue("@area_location", area_location);
        sql_cmd.Parameters.AddWithValue("@area_client_description", area_client_description);
        sql_cmd.Parameters.AddWithValue("@area_type", area_type);

        // A failed insert is logged, and 0 is returned, as no row was written.
        try
        {
            sql_con.Open();
            sql_cmd.ExecuteNonQuery();
        }
        catch (Exception ex)
        {
            System.Console.WriteLine("Failed at insert area description" + ex);
            return_record = 0;
        }

        sql_cmd.Dispose();
        sql_con.Close(); sql_con.Dispose();
    }
    // Either the existing id found above or the new id, or 0 when the insert failed.
    return return_record;
} //End Function CHECK_area_description_record_exists




}
}
