using System;
using System.Linq;
using System.IO;
using System.Collections;
using System.Xml;
using System.Globalization;

// Added Class for SQLLite
using Mono.Data.Sqlite;

namespace WelroTo
{	
	public partial class cydelor_database_module	
	{
		// Download Super Notes Records from Server utility	
		public static int GET_super_note_records (int site_id, int person_id, int job_id, int sales_schedule_id)
	    {
	        // Each of the three GET methods returns the number of rows parsed, or 0 when the ids
	        // are all zero, the request fails, the reply is not XML or any row cannot be
	        // processed.
	        string xml_text_string = "";
	        string insert_text_string = "";
	        int count = 0;

	        XmlDocument xml_document = new XmlDocument();

	        // check if site,contact,job or sales schedule is zero .. if so - no need to get notes
	        if ((site_id != 0) || (person_id != 0) || (job_id !=0) || (sales_schedule_id != 0)){
	        
	            try
	            {
	                // send post request - and get returned xml file
	                string request_parms = "";
	                request_parms = request_parms + "&site_id=" + Convert.ToString(site_id);
	                request_parms = request_parms + "&person_id=" + Convert.ToString(person_id);
	                request_parms = request_parms + "&job_id=" + Convert.ToString(job_id);
	                request_parms = request_parms + "&sales_schedule_id=" + Convert.ToString(sales_schedule_id);
	                xml_text_string = cydelor_database_module.SEND_cydelor_web_request("sync_super_notes_xml.php", request_parms, false);
	            }
	            catch (Exception e)
	            {
	                // Handle any problems encountered while opening or closing the connection.
	                Console.WriteLine(e);
	                xml_text_string = "";
	            }
	        
	            // An empty string from a failed request makes LoadXml throw, so the catch below
	            // returns 0 and nothing is inserted.
	            try
	            {
	                // load up xml string into an xml document
	                xml_document.LoadXml(xml_text_string);
	            
	                // Create collection of records from document
	                XmlNodeList id_list = xml_document.GetElementsByTagName("id");
	                // All tag lists are read by position, so row N of every list must belong to
	                // the same note. GetElementsByTagName matches at any depth, so a tag of the
	                // same name anywhere in the reply shifts the rows.
	                XmlNodeList t1_list = xml_document.GetElementsByTagName("ti");
	                XmlNodeList s1_list = xml_document.GetElementsByTagName("sd");
	                XmlNodeList d1_list = xml_document.GetElementsByTagName("di");
	                XmlNodeList d2_list = xml_document.GetElementsByTagName("de");
	                XmlNodeList s2_list = xml_document.GetElementsByTagName("st");
	                
	                // linked items
	                XmlNodeList isite_list = xml_document.GetElementsByTagName("is");
	                XmlNodeList iperson_list = xml_document.GetElementsByTagName("ip");
	                XmlNodeList ijob_list = xml_document.GetElementsByTagName("ij");
	                XmlNodeList isalessched_list = xml_document.GetElementsByTagName("ss");
	                
	                // description
	                XmlNodeList i1_list = xml_document.GetElementsByTagName("c1");
	                XmlNodeList i2_list = xml_document.GetElementsByTagName("c2");
	                XmlNodeList i3_list = xml_document.GetElementsByTagName("c3");
	                XmlNodeList u1_list = xml_document.GetElementsByTagName("r1");
	                XmlNodeList u2_list = xml_document.GetElementsByTagName("r2");
	                XmlNodeList u3_list = xml_document.GetElementsByTagName("r3");
	                
	                count = 0;
	                
	                // get record count to download
	                count = id_list.Count;
	                
	                // loop to count for records
	                // form string array for insert statements [count], 
	                string[] group_insert_string = new string[count];
	                // The loop variable is the count returned. After a full pass it equals
	                // id_list.Count, so callers receive the number of notes parsed.
	                for (count = 0; count < id_list.Count; count++)
	                {	
	                    // Record Sync Status
	                    cydelor_database_module.Syncronisation_Function_Status = "Syncronising " + Convert.ToString(id_list.Count) + " Super Notes\n\n"
	                                                                          + "Downloading " + Convert.ToString(count) + " of " + Convert.ToString(id_list.Count) + " Super Note Details \n"
	                                                                          + "(ID " + id_list[count].InnerText + ")";
	                    cydelor_database_module.Syncronisation_Function_Current_Record = count;
	                    
	                    // Numeric fields go through sql_number_literal, which throws on an empty
	                    // or non-numeric value. One such field in any row stops the batch. Text
	                    // fields go through check_sql_string and are wrapped in quotes.
	                    insert_text_string = "INSERT INTO bb_super_note_description (super_note_id, super_note_title, super_note_date, super_note_distribute, super_note_description, super_note_status, super_note_created_date, super_note_created_by, super_note_created_time, super_note_revised_date, super_note_revised_by, super_note_revised_time,record_syncronise) VALUES (" + sql_number_literal(id_list[count].InnerText) + ", '" + cydelor_module.check_sql_string(t1_list[count].InnerText) + "', " + sql_number_literal(s1_list[count].InnerText) + ", " +  sql_number_literal(d1_list[count].InnerText) + ", '" + cydelor_module.check_sql_string(d2_list[count].InnerText) + "', " + sql_number_literal(s2_list[count].InnerText) + ", " + sql_number_literal(i1_list[count].InnerText) + ", " + sql_number_literal(i2_list[count].InnerText) + ", '" + cydelor_module.check_sql_string(i3_list[count].InnerText) + "', " + sql_number_literal(u1_list[count].InnerText) + ", " + sql_number_literal(u2_list[count].InnerText) + ", '" +  cydelor_module.check_sql_string(u3_list[count].InnerText) + "', 0)";
	                    group_insert_string[count] = insert_text_string;
	                } // end for		
	                // The description rows are written in one batch before any link row, so a note
	                // exists locally before the links that refer to it.
	                cydelor_database_module.execute_database_commands(group_insert_string);
	
	                count = 0;
	                
	                // check linked items
	                for (count = 0; count < id_list.Count; count++)
	                {	
	                    // a site id exists
	                    if ((isite_list[count].InnerText != "0") && (isite_list[count].InnerText != ""))
	                    {
	                        // Record Sync Status
	                        cydelor_database_module.Syncronisation_Function_Status = "Linking " + Convert.ToString(id_list.Count) + " Super Notes to Sites\n\n" 
	                                                                      + "Linking " + Convert.ToString(count) + " of " + Convert.ToString(id_list.Count) + " Super Note to Site \n"
	                                                                      + "(Link ID " + isite_list[count].InnerText + ")";
	                        cydelor_database_module.Syncronisation_Function_Current_Record = count;
	                        // submit the site link request
	                        insert_text_string = "INSERT INTO bb_super_note_site (super_note_site_id, super_note_id, site_id) VALUES (" + sql_number_literal(isite_list[count].InnerText) + ", " + sql_number_literal(id_list[count].InnerText) + ", " + Convert.ToString(site_id) + ")";
	                        cydelor_database_module.execute_database_command(insert_text_string);
	                    }
	                    
	                    // a person id exists
	                    if ((iperson_list[count].InnerText != "0") && (iperson_list[count].InnerText != ""))
	                    {
	                        // Record Sync Status
	                        cydelor_database_module.Syncronisation_Function_Status = "Linking " + Convert.ToString(id_list.Count) + " Super Notes to Contacts\n\n" 
	                                                                      + "Linking " + Convert.ToString(count) + " of " + Convert.ToString(id_list.Count) + " Super Note to Contact \n"
	                                                                      + "(Link ID " + iperson_list[count].InnerText + ")";
	                        cydelor_database_module.Syncronisation_Function_Current_Record = count;
	                        // submit the person link request
	                        insert_text_string = "INSERT INTO bb_super_note_person (super_note_person_id, super_note_id, person_id) VALUES (" + sql_number_literal(iperson_list[count].InnerText) + ", " + sql_number_literal(id_list[count].InnerText) + ", " + Convert.ToString(person_id) + ")";
	                        cydelor_database_module.execute_database_command(insert_text_string);
	                    }
	                    
	                    // a job id exists
	                    if ((ijob_list[count].InnerText != "0") && (ijob_list[count].InnerText != ""))
	                    {
	                        // Record Sync Status
	                        cydelor_database_module.Syncronisation_Function_Status = "Linking " + Convert.ToString(id_list.Count) + " Super Notes to Jobs\n\n" 
	                                                                      + "Linking " + Convert.ToString(count) + " of " + Convert.ToString(id_list.Count) + " Super Note to Site \n"
	                                                                      + "(Job ID " + ijob_list[count].InnerText + ")";
	                        cydelor_database_module.Syncronisation_Function_Current_Record = count;
	                        // submit the job link request
	                        insert_text_string = "INSERT INTO bb_super_note_job (super_note_job_id, super_note_id, job_id) VALUES (" + sql_number_literal(ijob_list[count].InnerText) + ", " + sql_number_literal(id_list[count].InnerText) + ", " + Convert.ToString(job_id) + ")";
	                        cydelor_database_module.execute_database_command(insert_text_string);
	                    }
	                    
	                    // a sales schedule id exists
	                    if ((isalessched_list[count].InnerText != "0") && (isalessched_list[count].InnerText != ""))
	                    {
	                        // Record Sync Status
	                        cydelor_database_module.Syncronisation_Function_Status = "Linking " + Convert.ToString(id_list.Count) + " Super Notes to Sales Schedules\n\n" 
	                                                                      + "Linking " + Convert.ToString(count) + " of " + Convert.ToString(id_list.Count) + " Super Note to Sales Schedule \n"
	                                                                      + "(Link ID " + isalessched_list[count].InnerText + ")";
	                        cydelor_database_module.Syncronisation_Function_Current_Record = count;
	                        // submit the sales schedule link request
	                        insert_text_string = "INSERT INTO bb_super_note_sales_schedule (super_note_sales_schedule_id, super_note_id, sales_schedule_id) VALUES (" + sql_number_literal(isalessched_list[count].InnerText) + ", " + sql_number_literal(id_list[count].InnerText) + ", " + Convert.ToString(sales_schedule_id) + ")";
	                        cydelor_database_module.execute_database_command(insert_text_string);
	                    }
	                } // end for		
	            }
	            catch (Exception e)
	            {
	                // Link rows are inserted one by one. A failure part way leaves the
	                // descriptions and earlier links in place, yet still reports 0.
	                Console.WriteLine("Insert super_note_description died " + e);
	                count = 0;
	            } // end try
	     
	        } // end if - any id greater than zero   

	        // return records processed
	        return count;
	    } // end GET_super_note_records
		
		
		
		// Download Job Schedule Employee Records from Server utility	
		public static int GET_job_schedule_employee_records (int job_schedule_id)
	    {
	        string xml_text_string = "";
	        string insert_text_string = "";
	        int count = 0;

	        XmlDocument xml_document = new XmlDocument();

	        // check if job schedule id is zero .. if so - no need to get staff info
	        if (job_schedule_id != 0){
	        
	            try
	            {
	                // send post request - and get returned xml file
	                string request_parms = "";
	                request_parms = request_parms + "&job_schedule_id=" + Convert.ToString(job_schedule_id);
	                xml_text_string = cydelor_database_module.SEND_cydelor_web_request("sync_job_roster_employees_xml.php", request_parms, false);
	            }
	            catch (Exception e)
	            {
	                // Handle any problems encountered while opening or closing the connection.
	                Console.WriteLine(e);
	                xml_text_string = "";
	            }
	        
	            try
	            {
	                // load up xml string into an xml document
	                xml_document.LoadXml(xml_text_string);
	            
	                // Create collection of records from document
	                XmlNodeList e1_list = xml_document.GetElementsByTagName("id");
	                // These lists follow the same positional rule as the note download: row N of
	                // each list must describe the same roster entry.
	                XmlNodeList e3_list = xml_document.GetElementsByTagName("pi");
	                XmlNodeList e4_list = xml_document.GetElementsByTagName("si");
	                XmlNodeList e5_list = xml_document.GetElementsByTagName("sc");
	                
	                XmlNodeList js_list = xml_document.GetElementsByTagName("la");
	                XmlNodeList je_list = xml_document.GetElementsByTagName("lo");
	                XmlNodeList e6_list = xml_document.GetElementsByTagName("st");
	                XmlNodeList e7_list = xml_document.GetElementsByTagName("et");
	                XmlNodeList ss_list = xml_document.GetElementsByTagName("ss");
	                XmlNodeList se_list = xml_document.GetElementsByTagName("se");
	                XmlNodeList e8_list = xml_document.GetElementsByTagName("da");
	                XmlNodeList sn_list = xml_document.GetElementsByTagName("sn");
	                
	                XmlNodeList p1_list = xml_document.GetElementsByTagName("c1");
	                XmlNodeList p2_list = xml_document.GetElementsByTagName("c2");
	                XmlNodeList u1_list = xml_document.GetElementsByTagName("r1");
	                XmlNodeList u2_list = xml_document.GetElementsByTagName("r2");
	                
	                count = 0;
	                
	                // get record count to download
	                count = e1_list.Count;
	                
	                // loop to count for records
	                // form string array for insert statements [count], 
	                string[] group_insert_string = new string[count];
	                for (count = 0; count < e1_list.Count; count++)
	                {	
	                    insert_text_string = "INSERT INTO bb_job_schedule_employee (job_schedule_employee_id, person_id, job_id, job_schedule_id, "
	                                       + " job_schedule_employee_gps_latitude, job_schedule_employee_gps_longitude, " 
	                                       + " job_schedule_employee_start_time, job_schedule_employee_end_time, " 
	                                       + " job_schedule_date, "
	                                       + " job_schedule_employee_created_date, job_schedule_employee_created_by, "
	                                       + " job_schedule_employee_revised_date, job_schedule_employee_revised_by, record_syncronise) "
	                                       + " VALUES (" + sql_number_literal(e1_list[count].InnerText) + ", " 
	                                       + sql_number_literal(e3_list[count].InnerText) + ", " 
	                                       + sql_number_literal(e4_list[count].InnerText) + ", " 
	                                       + sql_number_literal(e5_list[count].InnerText) + ", '" 
	                                       + cydelor_module.check_sql_string(js_list[count].InnerText) + "', '" 
	                                       + cydelor_module.check_sql_string(je_list[count].InnerText) + "', '" 
	                                       + cydelor_module.check_sql_string(e6_list[count].InnerText) + "', '" 
	                                       + cydelor_module.check_sql_string(e7_list[count].InnerText) + "', " 
	                                       + sql_number_literal(e8_list[count].InnerText) + ", " 
	                                       + sql_number_literal(p1_list[count].InnerText) + ", " 
	                                       + sql_number_literal(p2_list[count].InnerText) + ", " 
	                                       + sql_number_literal(u1_list[count].InnerText) + ", " 
	                                       + sql_number_literal(u2_list[count].InnerText) + ", 0)";
	                    
	                    group_insert_string[count] = insert_text_string;
	                    
	                    // The alert is raised while rows are being built, before the batch insert
	                    // below. If a later row fails, alerts for earlier rows have already been
	                    // created without their rows being stored.
	                    create_job_schedule_alert (e4_list[count].InnerText, e5_list[count].InnerText, ss_list[count].InnerText, System.Convert.ToInt32(e8_list[count].InnerText), System.Convert.ToInt32(e3_list[count].InnerText), sn_list[count].InnerText);
	                    
	                    // check to see if the name is stored in the database .. if not - then download contact details
	                    if (cydelor_database_module.check_database_record_exists("bb_person_description", "person_id", "", System.Convert.ToInt32(e3_list[count].InnerText)) == 0)
	                    {
	                        cydelor_database_module.GET_contact_records(System.Convert.ToInt32(e3_list[count].InnerText), 0);
	                    } // end if
						
	                } // end for		
	                // Inserts run only after every row has parsed and every contact lookup has
	                // returned. Any exception before this point leaves the table unchanged.
	                cydelor_database_module.execute_database_commands(group_insert_string);
	                
	            }
	            catch (Exception e)
	            {
	                Console.WriteLine("Insert job schedule employee died " + e);
	                count = 0;
	            } // end try
	     
	        } // end if - job record id greater than zero   

	        // return records processed
	        return count;
	    } // end GET_job_schedule_employee_records		
		
		
		// Download Generic Schedule Employee Records from Server utility	
		public static int GET_generic_schedule_employee_records (int generic_schedule_id)
	    {
	        string xml_text_string = "";
	        string insert_text_string = "";
	        int count = 0;

	        XmlDocument xml_document = new XmlDocument();

	        // check if generic schedule id is zero .. if so - no need to get staff info
	        if (generic_schedule_id != 0){
	        
	            try
	            {
	                // send post request - and get returned xml file
	                string request_parms = "";
	                request_parms = request_parms + "&generic_schedule_id=" + Convert.ToString(generic_schedule_id);
	                xml_text_string = cydelor_database_module.SEND_cydelor_web_request("sync_generic_roster_employees_xml.php", request_parms, false);
	            }
	            catch (Exception e)
	            {
	                // Handle any problems encountered while opening or closing the connection.
	                Console.WriteLine(e);
	                xml_text_string = "";
	            }
	        
	            try
	            {
	                // load up xml string into an xml document
	                xml_document.LoadXml(xml_text_string);
	            
	                // Create collection of records from document
	                XmlNodeList e1_list = xml_document.GetElementsByTagName("id");
	                // Here "pi" is the person and "si" the site, in the same positional order as
	                // the job roster.
	                XmlNodeList e2_list = xml_document.GetElementsByTagName("pi");
	                XmlNodeList e3_list = xml_document.GetElementsByTagName("si");
	                XmlNodeList e4_list = xml_document.GetElementsByTagName("sc");
	                XmlNodeList e5_list = xml_document.GetElementsByTagName("st");
	                XmlNodeList e6_list = xml_document.GetElementsByTagName("et");
	                XmlNodeList ss_list = xml_document.GetElementsByTagName("ss");
	                XmlNodeList se_list = xml_document.GetElementsByTagName("se");
	                XmlNodeList sn_list = xml_document.GetElementsByTagName("sn");
	                
	                XmlNodeList p1_list = xml_document.GetElementsByTagName("c1");
	                XmlNodeList p2_list = xml_document.GetElementsByTagName("c2");
	                XmlNodeList u1_list = xml_document.GetElementsByTagName("r1");
	                XmlNodeList u2_list = xml_document.GetElementsByTagName("r2");
	                
	                count = 0;
	                
	                // get record count to download
	                count = e1_list.Count;
	                
	                // loop to count for records
	                // form string array for insert statements [count], 
	                string[] group_insert_string = new string[count];
	                for (count = 0; count < e1_list.Count; count++)
	                {	
	                    insert_text_string = "INSERT INTO bb_generic_schedule_employee (generic_schedule_employee_id, person_id, site_id, generic_schedule_id, "
	                                       + " generic_schedule_employee_start_time, generic_schedule_employee_end_time, "
	                                       + " generic_schedule_employee_created_date, generic_schedule_employee_created_by, "
	                                       + " generic_schedule_employee_revised_date, generic_schedule_employee_revised_by, record_syncronise) "
	                                       + " VALUES (" + sql_number_literal(e1_list[count].InnerText) + ", " 
	                                       + sql_number_literal(e2_list[count].InnerText) + ", " 
	                                       + sql_number_literal(e3_list[count].InnerText) + ", " 
	                                       + sql_number_literal(e4_list[count].InnerText) + ", '" 
	                                       + cydelor_module.check_sql_string(e5_list[count].InnerText) + "', '" 
	                                       + cydelor_module.check_sql_string(e6_list[count].InnerText) + "', " 
	                                       + sql_number_literal(p1_list[count].InnerText) + ", " 
	                                       + sql_number_literal(p2_list[count].InnerText) + ", " 
	                                       + sql_number_literal(u1_list[count].InnerText) + ", " 
	                                       + sql_number_literal(u2_list[count].InnerText) + ", 0)";
	                    
	                    group_insert_string[count] = insert_text_string;	
	                    
	                    // check to see if the name is stored in the database .. if not - then download contact details
	                    if (cydelor_database_module.check_database_record_exists("bb_person_description", "person_id", "", System.Convert.ToInt32(e2_list[count].InnerText)) == 0)
	                    {
	                        cydelor_database_module.GET_contact_records(System.Convert.ToInt32(e2_list[count].InnerText), 0);
	                    } // end if	
	                    				
	                } // end for		
	                // This is the only write of roster rows, so a failure earlier in the loop
	                // leaves bb_generic_schedule_employee untouched.
	                cydelor_database_module.execute_database_commands(group_insert_string);
	                
	            }
	            catch (Exception e)
	            {
	                Console.WriteLine("Insert generic schedule employee died " + e);
	                count = 0;
	            } // end try
	     
	        } // end if - generic schedule id greater than zero   
	
	        // return records processed
	        return count;
	    } // end GET_generic_schedule_employee_records			
	
		
		
		// Obtain maximum record ID
		public static string obtain_max_record(string table_name, string table_key, short record_syncronise_setting)
		{	
			// Returns one more than the largest key magnitude seen, as a string, and "1" when
			// nothing usable is found.
			string maxrecord="1";
			int maxrecnum = 0;
			int minrecnum = 0;
			
			try
			{
				// Create a new database connection:
				using SqliteConnection dbcon = new SqliteConnection("Data Source=" + local_database_path());
				
				// create sql string		
				string sql = "SELECT MAX(" + table_key + ") AS maximum_record FROM " + table_name;
				
				// filter syncronise flags
				if (record_syncronise_setting == 1)
			    {
			        sql = sql + " WHERE record_syncronise = 1";
			    }
			    if (record_syncronise_setting == 0)
			    {
			        sql = sql + " WHERE record_syncronise = 0";
			    }
			    
				SqliteCommand dbcmd = new SqliteCommand(sql, dbcon);
				// Open the database:
				dbcon.Open();
				
				// Execute our query
				SqliteDataReader dataReader = dbcmd.ExecuteReader();
				// An aggregate always returns one row, so HasRows is true even for an empty table.
				// MAX then gives NULL, which is handled by the catch below.
				if (dataReader.HasRows)
				{
					while (dataReader.Read())
					{
						// Record details
						try
						{
							// Converting DBNull throws, so an empty or fully filtered table falls
							// through to maxrecnum = 1.
							maxrecnum = Convert.ToInt32(dataReader["maximum_record"]);
							// A negative key yields its magnitude plus one: -5 becomes -6, then 6.
							// A positive key yields itself plus one: 5 becomes 6.
							if (maxrecnum < 0)
							{
								maxrecnum = maxrecnum - 1;
								maxrecnum = maxrecnum * -1;
							}
							else
							{
								maxrecnum = maxrecnum + 1;
							}
						}
						catch 
						{
							maxrecnum = 1;
						}
						
					} // end loop
				}
				else
				{
					maxrecnum = 1;
					
				} // end if
				dataReader.Close();
				
				// create sql string		
				sql = "SELECT MIN(" + table_key + ") AS minimum_record FROM " + table_name;
				
				// filter syncronise flags
				if (record_syncronise_setting == 1)
			    {
			        sql = sql + " WHERE record_syncronise = 1";
			    }
			    if (record_syncronise_setting == 0)
			    {
			        sql = sql + " WHERE record_syncronise = 0";
			    }
			    
				dbcmd = new SqliteCommand(sql, dbcon);
				// Execute our query
				dataReader = dbcmd.ExecuteReader();
				if (dataReader.HasRows)
				{
					while (dataReader.Read())
					{
						// Record details
						try
						{
							// Same transform as for the maximum: a minimum of -9 gives 10, and a
							// minimum of 3 gives 4.
							minrecnum = Convert.ToInt32(dataReader["minimum_record"]);
							if (minrecnum < 0)
							{
								minrecnum = minrecnum - 1;
								minrecnum = minrecnum * -1;
							}
							else
							{
								minrecnum = minrecnum + 1;
							}
						}
						catch 
						{
							// On a NULL minimum, minrecnum stays 0, so the maximum branch below
							// decides the result.
							maxrecord = "1";
						}
						
					} // end loop
				}
				else
				{
					maxrecord = "1";
					
				} // end if
				dataReader.Close(); // close datareader
				dataReader.Dispose(); // dispose datareader
				dbcon.Close(); // close database connection
				dbcon.Dispose(); // dispose database connection
	
			}
			catch
			{
				// If opening or querying fails, the last values reached are kept. They are still 0
				// when it fails early, and the result is then "1".
				maxrecnum = Math.Max(maxrecnum, 1);
			} // end
			
			// return largest
			if (minrecnum > maxrecnum)
			{
				maxrecord = Convert.ToString(minrecnum);
			}
			else
			{
				maxrecord = Convert.ToString(maxrecnum);
			}
			
			// return value
			return maxrecord;
		}

		
		// Upload File Description information
		public static void UPLOAD_bb_file_description_RECORDS(string site_id, string upload_file_type)
		{
			// Create a new database connection:
			SqliteConnection dbcon = new SqliteConnection("Data Source=" + local_database_path());
			
			string sql = "";
			// Check if site_id was set .. if so limit results to just images associated with that site
			if (site_id != "")
			{	
				// Check if we also should filter by the upload file type as well
				if (upload_file_type == "")
				{
					sql = "SELECT bb_file_description.file_id FROM bb_file_description, bb_file_site WHERE bb_file_site.site_id = @site_id AND bb_file_description.file_id = bb_file_site.file_id AND bb_file_description.record_syncronise = 1 ORDER BY bb_file_description.file_id ASC";
				}
				else
				{
					sql = "SELECT bb_file_description.file_id FROM bb_file_description, bb_file_site WHERE bb_file_site.site_id = @site_id AND bb_file_description.file_id = bb_file_site.file_id AND bb_file_description.record_syncronise = 1 AND bb_file_description.file_usage = @upload_file_type ORDER BY bb_file_description.file_id ASC";

				}
			}
			else
			{
				sql = "SELECT bb_file_description.file_id FROM bb_file_description WHERE record_syncronise = 1 ORDER BY file_id ASC"; 
			}
			
			// prepare sql command
			SqliteCommand  dbcmd = new SqliteCommand(sql, dbcon);
			if (site_id != "")
			{
				dbcmd.Parameters.AddWithValue("@site_id", site_id);
				if (upload_file_type != "")
				{
					dbcmd.Parameters.AddWithValue("@upload_file_type", upload_file_type);
				}
			}
			
			// Open the database for updating
			dbcon.Open();
			
			// Execute our query
			SqliteDataReader dataReader = dbcmd.ExecuteReader();
			
			// get count of records first
			ArrayList id_list = new ArrayList();			
			ArrayList new_id_list = new ArrayList();	
			int insert_record = 0;
			int record_count = 0;
			int count = 0;
			if (dataReader.HasRows)
			{
				while (dataReader.Read())
				{
					// hold ID Details
					id_list.Add(System.Convert.ToString(dataReader["file_id"]));
					new_id_list.Add(System.Convert.ToString(dataReader["file_id"]));
					record_count = record_count + 1;
				} // end loop
			} // end if
			dataReader.Close();
			dataReader.Dispose();
			
			// close connection
			dbcon.Close();
			dbcon.Dispose();
			
			// submit recordss to web server
			count = 0;
			// Files are sent and renumbered one at a time, so a failure part way leaves earlier
			// files already carrying server ids and record_syncronise = 0.
			foreach (string element in id_list)
			{
				// send off record - obtain returned ID
				insert_record = SEND_file_record(System.Convert.ToInt32(element));
				
				// Record Sync Status
	            cydelor_database_module.Syncronisation_Function_Status =  "Uploading  " + System.Convert.ToString(count + 1) + " (" + System.Convert.ToString(insert_record) + ") of " + System.Convert.ToString(record_count) +" Images\n\n";
	            cydelor_database_module.Syncronisation_Function_Current_Record = count;
				
				// A return of 0 means no server id was given. The row keeps its local id and
				// record_syncronise = 1, so it is picked up again on the next upload.
				if (insert_record != 0)
				{
					// update local database record with returned ID
					execute_database_command("UPDATE bb_file_description SET file_id = " + insert_record + ", record_syncronise = 0 WHERE file_id = " + id_list[count]);
					execute_database_command("UPDATE bb_file_site SET file_id = " + insert_record + " WHERE file_id = " + id_list[count]);
					execute_database_command("UPDATE bb_file_quote SET file_id = " + insert_record + " WHERE file_id = " + id_list[count]);
					execute_database_command("UPDATE bb_file_job SET file_id = " + insert_record + " WHERE file_id = " + id_list[count]);
				}
				
				count = count + 1;
			} // end loop
			
        	// Status is reset after the loop so that a stale progress message is not shown.
        	cydelor_database_module.Syncronisation_Function_Status = "";
	        cydelor_database_module.Syncronisation_Function_Current_Record = 0;
	      

		}

		
		// Upload Site Area Details
		public static void UPLOAD_bb_area_description_RECORDS(string site_id)
		{
			// Create a new database connection:
			SqliteConnection dbcon = new SqliteConnection("Data Source=" + local_database_path());
			
			// Check if site passed ... if so filter by the site ID
			string sql = "SELECT bb_area_description.area_id FROM bb_area_description WHERE record_syncronise = 1";
			if (site_id != ""){
			    sql = sql + " AND bb_area_description.site_id = @site_id";
			}
			
			// prepare sql command
			SqliteCommand  dbcmd = new SqliteCommand(sql, dbcon);
			if (site_id != ""){
			    dbcmd.Parameters.AddWithValue("@site_id", site_id);
			}
			
			// Open the database for updating
			dbcon.Open();
			
			// Execute our query
			SqliteDataReader dataReader = dbcmd.ExecuteReader();
			
			// get count of records first
			ArrayList id_list = new ArrayList();			
			ArrayList new_id_list = new ArrayList();			
			int insert_record = 0;
			int count = 0;
			if (dataReader.HasRows)
			{
				while (dataReader.Read())
				{
					// add id to array list
					id_list.Add(System.Convert.ToString(dataReader["area_id"]));
					new_id_list.Add(System.Convert.ToString(dataReader["area_id"]));
				} // end loop
			} // end if
			dataReader.Close();
			dataReader.Dispose();
			
			// close connection
			dbcon.Close();
			dbcon.Dispose();
			
			// submit recordss to web server
			foreach (string element in id_list)
			{
				// send off record - obtain returned ID
				insert_record = SEND_area_description_record(System.Convert.ToInt32(element));
				// save return ID over top copy
				new_id_list[count] = System.Convert.ToString(insert_record);
				// increment couner
				count = count + 1;
			} // end loop
			
			count = 0;
			foreach (string element in id_list)
			{
				// update local database record with returned ID
				if ((Convert.ToString(new_id_list[count]) != "0"))
				{
					execute_database_command("UPDATE bb_area_description SET area_id = " + new_id_list[count] + ", record_syncronise = 0 WHERE area_id = " + id_list[count]);
					// Alarm areas are renumbered together with the area so that they stay
					// attached.
					execute_database_command("UPDATE bb_alarm_area SET area_id = " + new_id_list[count] + " WHERE area_id = " + id_list[count]);
				}
				
				count = count + 1;
			} // end loop
		}
		

		// Upload Site Visit Schedules
		public static void UPLOAD_bb_sales_schedule_RECORDS()
		{
			// Create a new database connection:
			SqliteConnection dbcon = new SqliteConnection("Data Source=" + local_database_path());
			
			// create sql string		
			string sql = "SELECT bb_sales_schedule.sales_schedule_id FROM bb_sales_schedule WHERE record_syncronise = 1";
			
			// prepare sql command
			SqliteCommand  dbcmd = new SqliteCommand(sql, dbcon);
			
			// Open the database for updating
			dbcon.Open();
			
			// Execute our query
			SqliteDataReader dataReader = dbcmd.ExecuteReader();
			
			// get count of records first
			ArrayList id_list = new ArrayList();			
			ArrayList new_id_list = new ArrayList();			
			int insert_record = 0;
			int count = 0;
			if (dataReader.HasRows)
			{
				while (dataReader.Read())
				{
					// add id to array list
					id_list.Add(System.Convert.ToString(dataReader["sales_schedule_id"]));
					new_id_list.Add(System.Convert.ToString(dataReader["sales_schedule_id"]));
				} // end loop
			} // end if
			dataReader.Close();
			dataReader.Dispose();
			
			// close connection
			dbcon.Close();
			dbcon.Dispose();
			
			// submit recordss to web server
			foreach (string element in id_list)
			{
				// send off record - obtain returned ID
				insert_record = SEND_sales_schedule_record(System.Convert.ToInt32(element));
				// save return ID over top copy
				new_id_list[count] = System.Convert.ToString(insert_record);
				// increment couner
				count = count + 1;
			} // end loop
			
			count = 0;
			foreach (string element in id_list)
			{
				// update local database record with returned ID
				if ((Convert.ToString(new_id_list[count]) != "0"))
				{
					execute_database_command("UPDATE bb_sales_schedule SET sales_schedule_id = " + new_id_list[count] + ", record_syncronise = 0 WHERE sales_schedule_id = " + id_list[count]);
					// Quotes and super note links that refer to the schedule are renumbered with
					// it.
					execute_database_command("UPDATE bb_site_quote_description SET quote_schedule_id = " + new_id_list[count] + " WHERE quote_schedule_id = " + id_list[count]);
					execute_database_command("UPDATE bb_super_note_sales_schedule SET sales_schedule_id = " + new_id_list[count] + " WHERE sales_schedule_id = " + id_list[count]);
				}
				
				count = count + 1;
			} // end loop
		}
		
		
		// Upload Job Payment method Details
		public static void UPLOAD_bb_job_payment_method_RECORDS(string job_id)
		{
			System.Console.WriteLine("Begining to check for Job Payment methods to be sent to the server !");
			
			// Create a new database connection:
			SqliteConnection dbcon = new SqliteConnection("Data Source=" + local_database_path());
			
			// Check if job passed ... if so filter by the job ID
			string sql = "SELECT bb_job_payment_method.payment_type_id FROM bb_job_payment_method WHERE record_syncronise = 1";
			if (job_id != ""){
			    sql = sql + " AND bb_job_payment_method.payment_job_id = @job_id";
			}
			
			// prepare sql command
			SqliteCommand  dbcmd = new SqliteCommand(sql, dbcon);
			if (job_id != ""){
			    dbcmd.Parameters.AddWithValue("@job_id", job_id);
			}
			
			// Open the database for updating
			dbcon.Open();
			
			// Execute our query
			SqliteDataReader dataReader = dbcmd.ExecuteReader();
			
			// get count of records first
			ArrayList id_list = new ArrayList();			
			ArrayList new_id_list = new ArrayList();			
			int insert_record = 0;
			int count = 0;
			if (dataReader.HasRows)
			{
				while (dataReader.Read())
				{
					// add id to array list
					id_list.Add(System.Convert.ToString(dataReader["payment_type_id"]));
					new_id_list.Add(System.Convert.ToString(dataReader["payment_type_id"]));
				} // end loop
			} // end if
			dataReader.Close();
			dataReader.Dispose();
			
			// close connection
			dbcon.Close();
			dbcon.Dispose();
			
			// submit recordss to web server
			foreach (string element in id_list)
			{
				// send off record - obtain returned ID
				insert_record = SEND_job_payment_method_record(System.Convert.ToInt32(element));
				// save return ID over top copy
				new_id_list[count] = System.Convert.ToString(insert_record);
				// increment couner
				count = count + 1;
			} // end loop
			
			count = 0;
			foreach (string element in id_list)
			{
				// update local database record with returned ID
				if ((Convert.ToString(new_id_list[count]) != "0"))
				{
					execute_database_command("UPDATE bb_job_payment_method SET payment_type_id = " + new_id_list[count] + ", record_syncronise = 0 WHERE payment_type_id = " + id_list[count]);
				}
				
				count = count + 1;
			} // end loop
		}
		
		
		// Upload Job Sub Product details
		public static void UPLOAD_bb_product_sub_jobs_RECORDS(string job_id)
		{
			// Create a new database connection:
			SqliteConnection dbcon = new SqliteConnection("Data Source=" + local_database_path());
			
			// Check if job passed ... if so filter by the job ID
			string sql = "SELECT bb_product_sub_jobs.product_sub_job_id FROM bb_product_sub_jobs WHERE record_syncronise = 1";
			if (job_id != ""){
			    sql = sql + " AND bb_product_sub_jobs.job_id = @job_id";
			}
			
			// prepare sql command
			SqliteCommand  dbcmd = new SqliteCommand(sql, dbcon);
			if (job_id != ""){
			    dbcmd.Parameters.AddWithValue("@job_id", job_id);
			}
			
			// Open the database for updating
			dbcon.Open();
			
			// Execute our query
			SqliteDataReader dataReader = dbcmd.ExecuteReader();
			
			// get count of records first
			ArrayList id_list = new ArrayList();			
			ArrayList new_id_list = new ArrayList();			
			int insert_record = 0;
			int count = 0;
			if (dataReader.HasRows)
			{
				while (dataReader.Read())
				{
					// add id to array list
					id_list.Add(System.Convert.ToString(dataReader["product_sub_job_id"]));
					new_id_list.Add(System.Convert.ToString(dataReader["product_sub_job_id"]));
				} // end loop
			} // end if
			dataReader.Close();
			dataReader.Dispose();
			
			// close connection
			dbcon.Close();
			dbcon.Dispose();
			
			// submit recordss to web server
			foreach (string element in id_list)
			{
				// send off record - obtain returned ID
				insert_record = SEND_product_sub_job_record(System.Convert.ToInt32(element));
				// save return ID over top copy
				new_id_list[count] = System.Convert.ToString(insert_record);
				// increment couner
				count = count + 1;
			} // end loop
			
			count = 0;
			foreach (string element in id_list)
			{
				// update local database record with returned ID
				if ((Convert.ToString(new_id_list[count]) != "0") && (new_id_list[count] != id_list[count]))
				{
					execute_database_command("UPDATE bb_product_sub_jobs SET product_sub_job_id = " + new_id_list[count] + ", record_syncronise = 0 WHERE product_sub_job_id = " + id_list[count]);
				}
				
				count = count + 1;
			} // end loop
		}
		
		
		// Upload Job Sub Required details
		public static void UPLOAD_bb_product_sub_required_RECORDS(string job_id)
		{
			// Create a new database connection:
			SqliteConnection dbcon = new SqliteConnection("Data Source=" + local_database_path());
			
			// Check if job passed ... if so filter by the job ID
			string sql = "SELECT bb_product_sub_required.product_sub_required_id FROM bb_product_sub_required WHERE record_syncronise = 1";
			if (job_id != ""){
			    sql = sql + " AND bb_product_sub_required.job_id = @job_id";
			}
			
			// prepare sql command
			SqliteCommand  dbcmd = new SqliteCommand(sql, dbcon);
			if (job_id != ""){
			    dbcmd.Parameters.AddWithValue("@job_id", job_id);
			}
			
			// Open the database for updating
			dbcon.Open();
			
			// Execute our query
			SqliteDataReader dataReader = dbcmd.ExecuteReader();
			
			// get count of records first
			ArrayList id_list = new ArrayList();			
			ArrayList new_id_list = new ArrayList();			
			int insert_record = 0;
			int count = 0;
			if (dataReader.HasRows)
			{
				while (dataReader.Read())
				{
					// add id to array list
					id_list.Add(System.Convert.ToString(dataReader["product_sub_required_id"]));
					new_id_list.Add(System.Convert.ToString(dataReader["product_sub_required_id"]));
				} // end loop
			} // end if
			dataReader.Close();
			dataReader.Dispose();
			
			// close connection
			dbcon.Close();
			dbcon.Dispose();
			
			// submit recordss to web server
			foreach (string element in id_list)
			{
				// send off record - obtain returned ID
				insert_record = SEND_product_sub_required_record(System.Convert.ToInt32(element));
				// save return ID over top copy
				new_id_list[count] = System.Convert.ToString(insert_record);
				// increment couner
				count = count + 1;
			} // end loop
			
			count = 0;
			foreach (string element in id_list)
			{
				// update local database record with returned ID
				if ((Convert.ToString(new_id_list[count]) != "0") && (new_id_list[count] != id_list[count]))
				{
					execute_database_command("UPDATE bb_product_sub_required SET product_sub_required_id = " + new_id_list[count] + ", record_syncronise = 0 WHERE product_sub_required_id = " + id_list[count]);
				}
				
				count = count + 1;
			} // end loop
		}
		
		
		// Format a numeric XML value as an SQL number literal
		private static string sql_number_literal(string value)
		{
			// Invariant culture keeps "." as the decimal point whatever the device locale.
			// NumberStyles.Float accepts a sign and an exponent, so "1e3" becomes "1000", and
			// decimal keeps scale, so "1.50" stays "1.50". An empty string or a thousands
			// separator throws a FormatException.
			return decimal.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
		}
		
	} // end cydelor_database_module class	
	
} // end namespace WelroTo
