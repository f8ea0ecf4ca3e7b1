/*
 * Downloads reference tables from the server as XML and rewrites the matching local SQLite tables.
 * Each GET_ method posts a form string to a named script through SEND_cydelor_web_request and
 * loads the reply into an XmlDocument. It then reads parallel node lists by short tag name and
 * turns each record into an INSERT. Numeric fields go through sql_numeric_value_strict and text
 * fields through cydelor_module.check_sql_string. Tables that carry a revised date are fetched
 * with a sync date and have each returned row replaced; the other tables are emptied and refilled,
 * and draw images are fetched and stored one file at a time. A request that throws leaves the
 * reply empty, so LoadXml fails and the error is logged before any table is touched.
 */
using System;
using System.Globalization;
using System.Xml;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Mono.Data.Sqlite;

namespace WelroTo
{
	public partial class cydelor_database_module
    {
        //******************** Get the BB codes ******************************
		///<summary>
		///Gets the quote text header details.
		///</summary>
		public static int GET_quote_text_header_records()
		{
			// webtext holds the raw XML reply. It stays empty when the request throws, and the
			// empty text then makes LoadXml fail, so no SQL runs for this call.
			string webtext = "";
			string sqltext = "";
			int j = 0;
            
			XmlDocument xmldoc = new XmlDocument();
			// Setting XmlResolver to null stops LoadXml from fetching any external DTD or entity
			// that the reply refers to. Every method here sets it the same way.
			xmldoc.XmlResolver = null;
			// Each list below holds every element with one tag, in document order. Index j in all
			// of them is read as the same record, so a list shorter than id fails when the loop
			// reads past its end, and the catch skips the whole write.
			XmlNodeList id;
			XmlNodeList quote_text_header_name;
            XmlNodeList quote_text_header_created_date;
			XmlNodeList quote_text_header_created_by;
			XmlNodeList quote_text_header_revised_date;
			XmlNodeList quote_text_header_revised_by;
            
			// The "0" default is replaced at once. The string that obtain_max_record reads from
			// this table's revised-date column is what gets posted as sync_date.
			string temp_sync_date = "0";
			//Get the latest date
			temp_sync_date = cydelor_database_module.obtain_max_record("bb_quote_text_header", "quote_text_header_revised_date", -1);
            
			try
			{
				string post_string;
				post_string = "";
				// The form string starts with an ampersand. If the stored maximum is 1500,
				// post_string becomes "&sync_date=1500".
				post_string = post_string + "&sync_date=" + temp_sync_date;
                
				webtext = SEND_cydelor_web_request("quote_text_header_records_xml.php", post_string, false);
			}
			catch (Exception Ex)
			{
				// Any exception from the request is only logged. webtext is reset to empty, so the
				// parse below throws and its catch ends the method without writing anything.
				System.Console.WriteLine(Ex);
				webtext = "";
			}

			try
			{


				// An empty or malformed reply throws XmlException here, which skips every database
				// step in this block.
				xmldoc.LoadXml(webtext);
				id = xmldoc.GetElementsByTagName("id");
				quote_text_header_name = xmldoc.GetElementsByTagName("na");
				quote_text_header_created_date = xmldoc.GetElementsByTagName("c1");
				quote_text_header_created_by = xmldoc.GetElementsByTagName("c2");
				quote_text_header_revised_date = xmldoc.GetElementsByTagName("r1");
				quote_text_header_revised_by = xmldoc.GetElementsByTagName("r2");
                
				j = 0;
				//Loop and insert the new records
                string[] sqltext_batch = new string[id.Count * 2];
				// Publishes progress through the shared Syncronisation_Function_Status field;
				// three records give "Downloading 3 Quotes". The field is cleared again before the
				// method returns.
				Syncronisation_Function_Status = "Downloading " + System.Convert.ToString(id.Count) + " Quotes\n\n";
				// The batch has two halves. Slot j holds a DELETE only when record j's id already
				// exists locally, and slot id.Count + j always holds its INSERT, so every delete
				// comes before every insert. For ids 10 (stored), 11 (new) and 12 (stored) the
				// batch is [DEL 10, null, DEL 12, INS 10, INS 11, INS 12]; slots for new ids stay
				// null.
				for(j = 0; j < id.Count; j++)
				{
					//Check Has Record
					if (cydelor_database_module.check_database_record_exists("bb_quote_text_header", "quote_text_header_id", "", System.Convert.ToInt32(id[j].InnerText)) == 1)
					{
                        // The delete is queued ahead of the inserts, so if a later record throws,
                        // the old row stays.
                        sqltext = "DELETE FROM bb_quote_text_header WHERE quote_text_header_id = '" + id[j].InnerText + "'";
                        sqltext_batch[j] = sqltext;
					}
                    
                    
					// Column names and values must stay in the same order. Numeric fields are
					// unquoted and go through sql_numeric_value_strict, which throws on
					// non-numeric text and so drops the whole batch. The name is quoted after
					// check_sql_string, and record_syncronise is always written as 0.
					sqltext = "INSERT INTO bb_quote_text_header " 
							  + "(quote_text_header_id, " 
							  + "quote_text_header_name,  " 
							  + "quote_text_header_created_date, " 
							  + "quote_text_header_created_by,  " 
							  + "quote_text_header_revised_date, " 
							  + "quote_text_header_revised_by, " 
							  + "record_syncronise) " 
							  + " VALUES (" 
							  + sql_numeric_value_strict(id[j].InnerText) + ", " 
							  + "'" + cydelor_module.check_sql_string(quote_text_header_name[j].InnerText) + "', " 
							  + sql_numeric_value_strict(quote_text_header_created_date[j].InnerText) + ", " 
							  + sql_numeric_value_strict(quote_text_header_created_by[j].InnerText) + ", " 
							  + sql_numeric_value_strict(quote_text_header_revised_date[j].InnerText) + ", " 
                    
							  + sql_numeric_value_strict(quote_text_header_revised_by[j].InnerText) + ", " 
							  + " 0)";
                    
                    
					// Indexing by id.Count + j keeps each insert in the second half, whatever
					// number of deletes were queued in the first.
					sqltext_batch[id.Count + j] = sqltext;
                    
				}//for j in quote text header count
                
				//Execute the SQL commands in a single transcation
				cydelor_database_module.execute_database_commands(sqltext_batch);
			}
			catch(Exception Ex)
			{
				// Parsing errors, a non-integer id in Convert.ToInt32, and a value rejected while
				// building a statement all arrive here before execute_database_commands runs, so
				// nothing from this reply is stored. An exception thrown by the batch call itself
				// is also caught here.
				System.Console.WriteLine("Insert Quote Text Header died " + Ex);
				j = 0;
			}

			// The success path and the failure path both reach this line, so the status text is
			// cleared either way.
			Syncronisation_Function_Status = ""; 
			// Returns 0 whether or not the download succeeded, so the result does not tell a
			// caller which case happened.
			return 0;
		}
        
		/// <summary>
		///Gets the product catagories.
		///</summary>
		public static int GET_product_catagories_records()
		{
			string webtext = "";
			string sqltext = "";
			int j = 0;
            
			XmlDocument xmldoc = new XmlDocument();
			xmldoc.XmlResolver = null;
			XmlNodeList id;
			XmlNodeList product_catagory_name;
			XmlNodeList product_catagory_description;
			XmlNodeList product_catagory_type;
			XmlNodeList product_catagory_created_date;
			XmlNodeList product_catagory_created_by;
			XmlNodeList product_catagory_revised_date;
			XmlNodeList product_catagory_revised_by;
            
			// Works incrementally, like the quote headers: the highest stored
			// product_catagory_revised_date is posted as sync_date.
			string temp_sync_date = "0";
			//Get the latest date
			temp_sync_date = cydelor_database_module.obtain_max_record("bb_product_catagories", "product_catagory_revised_date", -1);
            
			try
			{
				string post_string;
				post_string = "";
				post_string = post_string + "&sync_date=" + temp_sync_date;
                
				webtext = SEND_cydelor_web_request("sync_product_catagories_xml.php", post_string, false);
			}
			catch (Exception Ex)
			{
				System.Console.WriteLine(Ex);
				webtext = "";
			}

			try
			{
				// Tags de and ty supply the description and type. The other tags follow the same
				// id, na, c1, c2, r1, r2 layout as the quote headers.
				xmldoc.LoadXml(webtext);
				id = xmldoc.GetElementsByTagName("id");
				product_catagory_name = xmldoc.GetElementsByTagName("na");
				product_catagory_description = xmldoc.GetElementsByTagName("de");
				product_catagory_type = xmldoc.GetElementsByTagName("ty");
				product_catagory_created_date = xmldoc.GetElementsByTagName("c1");
				product_catagory_created_by = xmldoc.GetElementsByTagName("c2");
				product_catagory_revised_date = xmldoc.GetElementsByTagName("r1");
				product_catagory_revised_by = xmldoc.GetElementsByTagName("r2");
                
				j = 0;
                
				//Loop and insert the new records
                string[] sqltext_batch = new string[id.Count * 2];
				// Uses the same two-half batch as the quote headers. With 2 records the array has
				// 4 slots: deletes for existing ids in slots 0 and 1, and inserts in slots 2 and
				// 3.
				for (j = 0; j < id.Count; j++)
				{
					//Check Has Record
					if (cydelor_database_module.check_database_record_exists("bb_product_catagories", "product_catagory_id", "", System.Convert.ToInt32(id[j].InnerText)) == 1)
					{
                        // The id goes into the DELETE as quoted reply text. Convert.ToInt32 in the
                        // existence check above has already thrown for any id that is not an
                        // integer.
                        sqltext = "DELETE FROM bb_product_catagories WHERE product_catagory_id = '" + id[j].InnerText + "'";
                        sqltext_batch[j] = sqltext;
					}
                    // Name, description and type are quoted text. The id and the four created and
                    // revised fields are unquoted and validated as numbers.
                    sqltext = "INSERT INTO bb_product_catagories " 
							  + "(product_catagory_id, " 
							  + "product_catagory_name, " 
							  + "product_catagory_description,  " 
							  + "product_catagory_type, " 
							  + "product_catagory_created_date, " 
							  + "product_catagory_created_by,  " 
							  + "product_catagory_revised_date, " 
							  + "product_catagory_revised_by, " 
							  + "record_syncronise) " 
							  + " VALUES (" 
							  + sql_numeric_value_strict(id[j].InnerText) + ", " 
							  + "'" + cydelor_module.check_sql_string(product_catagory_name[j].InnerText) + "', " 
							  + "'" + cydelor_module.check_sql_string(product_catagory_description[j].InnerText) + "', " 
							  + "'" + cydelor_module.check_sql_string(product_catagory_type[j].InnerText) + "', " 
							  + sql_numeric_value_strict(product_catagory_created_date[j].InnerText) + ", " 
							  + sql_numeric_value_strict(product_catagory_created_by[j].InnerText) + ", " 
							  + sql_numeric_value_strict(product_catagory_revised_date[j].InnerText) + ", " 
							  + sql_numeric_value_strict(product_catagory_revised_by[j].InnerText) + ", " 
							  + " 0)";
                    
                    
					sqltext_batch[id.Count + j] = sqltext;
                    
				}//for j in product catagory count
                
				//Execute the SQL commands in a single transcation
				cydelor_database_module.execute_database_commands(sqltext_batch);
                
			}
			catch(Exception Ex)
			{
				// Unlike the quote header download, this method neither sets nor clears the status
				// text.
				System.Console.WriteLine("Insert product catagory died " + Ex);
				j = 0;
			}
            
			// Returns 0 on both success and failure.
			return 0;
		}
        
		/// <summary>
		///Gets the product catagory link.
		///</summary> 
		public static int GET_product_catagory_link_records()
		{
			string webtext = "";
			string sqltext = "";
			int j = 0;
            
			XmlDocument xmldoc = new XmlDocument();
			xmldoc.XmlResolver = null;
			XmlNodeList id;
			XmlNodeList product_catagory_id;
			XmlNodeList product_id;
			XmlNodeList product_catagory_order;
            
			// No sync date is posted. Whatever the reply holds replaces the whole link table
			// below.
			try
			{
				string post_string;
				post_string = "";
                
				webtext = SEND_cydelor_web_request("sync_product_catagory_link_xml.php", post_string, false);
			}
			catch (Exception Ex)
			{
				System.Console.WriteLine(Ex);
				webtext = "";
			}
            
			try
			{
				// Tags ci, pi and or hold the category id, product id and order. All four columns
				// of the link table are numeric.
				xmldoc.LoadXml(webtext);
				id = xmldoc.GetElementsByTagName("id");
				product_catagory_id = xmldoc.GetElementsByTagName("ci");
				product_id = xmldoc.GetElementsByTagName("pi");
				product_catagory_order = xmldoc.GetElementsByTagName("or");
                
				//clear the old data first
				j = 0;
                
				//Loop and insert the new records
                string[] sqltext_batch = new string[id.Count];
				// The batch holds only inserts and is sized exactly id.Count, so it has no null
				// slots.
				for (j = 0; j < id.Count; j++)
				{
                    
					sqltext = "INSERT INTO bb_product_catagory_link " 
							  + "(product_catagory_link_id, " 
							  + "product_catagory_id, " 
							  + "product_id, " 
							  + "product_catagory_order) " 
							  + " VALUES (" 
							  + sql_numeric_value_strict(id[j].InnerText) + ", " 
							  + sql_numeric_value_strict(product_catagory_id[j].InnerText) + ", " 
							  + sql_numeric_value_strict(product_id[j].InnerText) + ", " 
							  + sql_numeric_value_strict(product_catagory_order[j].InnerText) + ") ";
                    
                    
					sqltext_batch[j] = sqltext;

				}//for j in product catagory count
                
				// The table is emptied only after every INSERT has been built. A reply that fails
				// to parse, or that holds a non-numeric value, throws before this line and leaves
				// the old links in place. The condition product_catagory_link_id >= 0 matches
				// every row with a non-negative id.
				sqltext = "DELETE FROM bb_product_catagory_link WHERE product_catagory_link_id >= 0";
				// This is a separate call from the batch below. A reply that is valid XML but has
				// no id elements still empties the table, and the batch then has nothing to
				// insert.
				cydelor_database_module.execute_database_command(sqltext);     
				//Execute the SQL commands in a single transcation
				cydelor_database_module.execute_database_commands(sqltext_batch);
                
			}
			catch(Exception Ex)
			{
				System.Console.WriteLine("Insert product catagory link died " + Ex);
				j = 0;
			}
            
			return 0;
		}
        
		/// <summary>
		///Gets the product sub item link records.
		///</summary>
		public static int GET_product_sub_item_link_records()
		{
			string webtext = "";
			int j = 0;
            
			XmlDocument xmldoc = new XmlDocument();
			xmldoc.XmlResolver = null;
			XmlNodeList id;
			XmlNodeList product_id;
			XmlNodeList product_sub_id;
            
			try
			{
				string post_string;
				post_string = "";
                
				// No sync date is posted, so the reply replaces the whole sub-item link table.
				webtext = SEND_cydelor_web_request("sync_product_sub_item_link_xml.php", post_string, false);
			}
			catch (Exception Ex)
			{
				System.Console.WriteLine(Ex);
				webtext = "";
			}
            
			try
			{
				xmldoc.LoadXml(webtext);
				id = xmldoc.GetElementsByTagName("id");
				product_id = xmldoc.GetElementsByTagName("pi");
				product_sub_id = xmldoc.GetElementsByTagName("si");
                
				//clear the old data first
				j = 0;
                // Here the table is emptied before any row is checked, and each row is then
                // inserted with its own command instead of a batch. If row k makes
                // sql_numeric_value_strict throw, rows 0 to k-1 are stored and the rest are not.
                cydelor_database_module.execute_database_command("DELETE FROM bb_product_sub_item_link WHERE product_sub_item_link_id >= 0");     
                
				//Loop and insert the new records
				for (j = 0; j < id.Count; j++)
				{
                    // Tags pi and si give product_id and product_sub_id. All three values are
                    // unquoted numbers.
                    cydelor_database_module.execute_database_command("INSERT INTO bb_product_sub_item_link " 
                        + "(product_sub_item_link_id, " 
                        + "product_id, " 
                        + "product_sub_id) " 
                        + " VALUES (" 
                        + sql_numeric_value_strict(id[j].InnerText) + ", " 
                        + sql_numeric_value_strict(product_id[j].InnerText) + ", " 
                        + sql_numeric_value_strict(product_sub_id[j].InnerText) + ") ");
                    
				}//for j in product sub item link count
			}
			catch(Exception Ex)
			{
				// Failures here can come after the DELETE and after some inserts, so the table may
				// hold only part of the reply.
				System.Console.WriteLine("Insert product sub item link died " + Ex);
				j = 0;
			}
            
			return 0;
		}
        
        //-------------------  General Form Routines

		#region Get The Alarm Type Records
		//******************** Get the Alarm Type ******************************
		///<summary>
		///Gets the alarm type records
		///</summary>
		public static int GET_alarm_type_RECORDS()
		{
			string webtext = "";
			string sqltext = "";
			int j = 0;
            
			XmlDocument xmldoc = new XmlDocument();
			xmldoc.XmlResolver = null;
			XmlNodeList id;
			XmlNodeList alarm_type;
			XmlNodeList alarm_make;
			XmlNodeList alarm_model;
			XmlNodeList alarm_can_monitor;
			XmlNodeList alarm_handover_pdf;
			XmlNodeList alarm_model_type_array_start;
			XmlNodeList alarm_model_type_array_seperator;
			XmlNodeList alarm_model_type_array_end;
			XmlNodeList alarm_description;
			XmlNodeList alarm_user_manual_url;
			XmlNodeList alarm_installer_manual_url;
			XmlNodeList alarm_person_supplier;
			XmlNodeList alarm_person_support;
			XmlNodeList alarm_supplier_url;
			XmlNodeList alarm_support_url;
			XmlNodeList alarm_support_username;
			XmlNodeList alarm_support_password;
			XmlNodeList alarm_pricelist_url;
			XmlNodeList alarm_pricelist_username;
			XmlNodeList alarm_pricelist_password;
			XmlNodeList alarm_installer_doc_id;
			XmlNodeList alarm_user_doc_id;
			XmlNodeList alarm_installer_file_id;
			XmlNodeList alarm_user_file_id;
			XmlNodeList alarm_type_created_date;
			XmlNodeList alarm_type_created_by;
			XmlNodeList alarm_type_revised_date;
			XmlNodeList alarm_type_revised_by;
            
			// Works incrementally on alarm_type_revised_date: each returned alarm type replaces
			// its local row, and alarm types the reply leaves out are kept.
			string temp_sync_date = "0";
			//Get the latest date
			temp_sync_date = cydelor_database_module.obtain_max_record("bb_alarm_type", "alarm_type_revised_date", -1);
            
			try
			{
				string post_string;
				post_string = "";
				post_string = post_string + "&sync_date=" + temp_sync_date;
                
				webtext = SEND_cydelor_web_request("sync_alarm_type_details_xml.php", post_string, false);
			}
			catch (Exception Ex)
			{
				System.Console.WriteLine(Ex);
				webtext = "";
			}

			try
			{
				// The reply carries 29 tags per record, from id through r2. Each list is read at
				// index j together with id, so every list must be at least as long as id.
				xmldoc.LoadXml(webtext);
				id = xmldoc.GetElementsByTagName("id");
				alarm_type = xmldoc.GetElementsByTagName("ty");
				alarm_make = xmldoc.GetElementsByTagName("mk");
				alarm_model = xmldoc.GetElementsByTagName("mo");
				alarm_can_monitor = xmldoc.GetElementsByTagName("cm");
				alarm_handover_pdf = xmldoc.GetElementsByTagName("pd");
				alarm_model_type_array_start = xmldoc.GetElementsByTagName("st");
				alarm_model_type_array_seperator = xmldoc.GetElementsByTagName("as");
				alarm_model_type_array_end = xmldoc.GetElementsByTagName("en");
				alarm_description = xmldoc.GetElementsByTagName("de");
				alarm_user_manual_url = xmldoc.GetElementsByTagName("uu");
				alarm_installer_manual_url = xmldoc.GetElementsByTagName("iu");
				alarm_person_supplier = xmldoc.GetElementsByTagName("sp");
				alarm_person_support = xmldoc.GetElementsByTagName("su");
				alarm_supplier_url = xmldoc.GetElementsByTagName("us");
				alarm_support_url = xmldoc.GetElementsByTagName("up");
				alarm_support_username = xmldoc.GetElementsByTagName("ns");
				alarm_support_password = xmldoc.GetElementsByTagName("ps");
				alarm_pricelist_url = xmldoc.GetElementsByTagName("pu");
				alarm_pricelist_username = xmldoc.GetElementsByTagName("un");
				alarm_pricelist_password = xmldoc.GetElementsByTagName("pp");
				alarm_installer_doc_id = xmldoc.GetElementsByTagName("ii");
				alarm_user_doc_id = xmldoc.GetElementsByTagName("ui");
				alarm_installer_file_id = xmldoc.GetElementsByTagName("fi");
				alarm_user_file_id = xmldoc.GetElementsByTagName("fu");
				alarm_type_created_date = xmldoc.GetElementsByTagName("c1");
				alarm_type_created_by = xmldoc.GetElementsByTagName("c2");
				alarm_type_revised_date = xmldoc.GetElementsByTagName("r1");
				alarm_type_revised_by = xmldoc.GetElementsByTagName("r2");
                
				j = 0;
                
				//Loop and insert the new records
                string[] sqltext_batch = new string[id.Count * 2];
				// Uses the same two-half batch as the quote headers: deletes for alarm types
				// already stored, then one insert per record.
				for (j = 0; j < id.Count; j++)
				{
					//Check Has Record
					if (cydelor_database_module.check_database_record_exists("bb_alarm_type", "alarm_type_id", "", System.Convert.ToInt32(id[j].InnerText)) == 1)
					{
                        // The existing row is removed in the batch, ahead of its replacement.
                        sqltext = "DELETE FROM bb_alarm_type WHERE alarm_type_id = '" + id[j].InnerText + "'";
                        sqltext_batch[j] = sqltext;
					}
                    
                    
					// The insert has 30 columns. id, can_monitor, handover_pdf, the four doc and
					// file ids and the four created and revised fields (11 in all) are unquoted
					// and validated. The other 18 fields, including the support and pricelist
					// credentials, are quoted text after check_sql_string, and record_syncronise
					// is 0.
					sqltext = "INSERT INTO bb_alarm_type " 
							  + "(alarm_type_id, " 
							  + "alarm_type, " 
							  + "alarm_make, " 
							  + "alarm_model, " 
							  + "alarm_can_monitor, " 
							  + "alarm_handover_pdf, " 
							  + "alarm_model_type_array_start, " 
							  + "alarm_model_type_array_seperator, " 
							  + "alarm_model_type_array_end, " 
							  + "alarm_description, " 
							  + "alarm_user_manual_url, " 
							  + "alarm_installer_manual_url, " 
							  + "alarm_person_supplier, " 
							  + "alarm_person_support, " 
							  + "alarm_supplier_url, " 
							  + "alarm_support_url, " 
							  + "alarm_support_username, " 
							  + "alarm_support_password, " 
							  + "alarm_pricelist_url, " 
							  + "alarm_pricelist_username, " 
							  + "alarm_pricelist_password, " 
							  + "alarm_installer_doc_id, " 
							  + "alarm_user_doc_id, " 
							  + "alarm_installer_file_id, " 
							  + "alarm_user_file_id, " 
                    
							  + "alarm_type_created_date, " 
							  + "alarm_type_created_by,  " 
							  + "alarm_type_revised_date, " 
							  + "alarm_type_revised_by, " 
							  + "record_syncronise) " 
							  + " VALUES (" 
							  + sql_numeric_value_strict(id[j].InnerText) + ", " 
							  + "'" + cydelor_module.check_sql_string(alarm_type[j].InnerText) + "', " 
							  + "'" + cydelor_module.check_sql_string(alarm_make[j].InnerText) + "', " 
							  + "'" + cydelor_module.check_sql_string(alarm_model[j].InnerText) + "', " 
                    
							  + sql_numeric_value_strict(alarm_can_monitor[j].InnerText) + ", " 
							  + sql_numeric_value_strict(alarm_handover_pdf[j].InnerText) + ", " 
							  + "'" + cydelor_module.check_sql_string(alarm_model_type_array_start[j].InnerText) + "', " 
							  + "'" + cydelor_module.check_sql_string(alarm_model_type_array_seperator[j].InnerText) + "', " 
							  + "'" + cydelor_module.check_sql_string(alarm_model_type_array_end[j].InnerText) + "', " 
							  + "'" + cydelor_module.check_sql_string(alarm_description[j].InnerText) + "', " 
                    
							  + "'" + cydelor_module.check_sql_string(alarm_user_manual_url[j].InnerText) + "', " 
							  + "'" + cydelor_module.check_sql_string(alarm_installer_manual_url[j].InnerText) + "', " 
							  + "'" + cydelor_module.check_sql_string(alarm_person_supplier[j].InnerText) + "', " 
							  + "'" + cydelor_module.check_sql_string(alarm_person_support[j].InnerText) + "', " 
							  + "'" + cydelor_module.check_sql_string(alarm_supplier_url[j].InnerText) + "', " 
							  + "'" + cydelor_module.check_sql_string(alarm_support_url[j].InnerText) + "', " 
							  + "'" + cydelor_module.check_sql_string(alarm_support_username[j].InnerText) + "', " 
							  + "'" + cydelor_module.check_sql_string(alarm_support_password[j].InnerText) + "', " 
							  + "'" + cydelor_module.check_sql_string(alarm_pricelist_url[j].InnerText) + "', " 
                    
							  + "'" + cydelor_module.check_sql_string(alarm_pricelist_username[j].InnerText) + "', " 
							  + "'" + cydelor_module.check_sql_string(alarm_pricelist_password[j].InnerText) + "', " 
							  + sql_numeric_value_strict(alarm_installer_doc_id[j].InnerText) + ", " 
							  + sql_numeric_value_strict(alarm_user_doc_id[j].InnerText) + ", " 
							  + sql_numeric_value_strict(alarm_installer_file_id[j].InnerText) + ", " 
							  + sql_numeric_value_strict(alarm_user_file_id[j].InnerText) + ", " 
                    
							  + sql_numeric_value_strict(alarm_type_created_date[j].InnerText) + ", " 
							  + sql_numeric_value_strict(alarm_type_created_by[j].InnerText) + ", " 
							  + sql_numeric_value_strict(alarm_type_revised_date[j].InnerText) + ", " 
							  + sql_numeric_value_strict(alarm_type_revised_by[j].InnerText) + ", " 
							  + " 0)";
                    
                    
					// Each insert lands in the second half of the array, after every delete.
					sqltext_batch[id.Count + j] = sqltext;
                    
				}//for j in alarm_type count
                
				//Execute the SQL commands in a single transcation
				cydelor_database_module.execute_database_commands(sqltext_batch);
			}
			catch(Exception Ex)
			{
				// Any failure skips the whole batch, so the stored alarm types stay as they were.
				System.Console.WriteLine("Insert alarm type died " + Ex);
				j = 0;
			}
            
			return 0;
		}
		#endregion
        
		#region Get The Alarm Type Form Labels Records
		//******************** Get the Alarm Type Form Labels******************************
		///<summary>
		///Gets the alarm type form labels records
		///</summary>
		public static int GET_alarm_type_form_labels_RECORDS(int start_record, int limit_records)
		{
			string webtext = "";
			string sqltext = "";
			int j = 0;
            
			XmlDocument xmldoc = new XmlDocument();
			xmldoc.XmlResolver = null;
			XmlNodeList alarm_type;
			XmlNodeList edit_form_label_key;
			XmlNodeList edit_form_label_key_value;
			XmlNodeList edit_form_label_hidden;
			XmlNodeList edit_form_label_read_only;
			XmlNodeList edit_form_label_default_value;
			XmlNodeList id;
			XmlNodeList edit_form_label_priority;
			XmlNodeList edit_form_label_required;
			XmlNodeList edit_form_label_disable_simple;
            
			try
			{
				// Requests one page. show_hidden is fixed at 0, and start_record and limit_records
				// are posted as start and limit; 200 and 100 give
				// "&show_hidden=0&start=200&limit=100".
				string post_string = "";
				post_string = post_string + "&show_hidden=0";
				post_string = post_string + "&start=" + System.Convert.ToString(start_record);
				post_string = post_string + "&limit=" + System.Convert.ToString(limit_records);
                
				webtext = SEND_cydelor_web_request("alarm_type_form_labels_xml.php", post_string, false);
			}
			catch (Exception Ex)
			{
				System.Console.WriteLine(Ex);
				webtext = "";
			}
            // Declared outside the try so that the maximum reached before a failure is still
            // returned. It stays 0 for an empty or failed reply.
            int temp_max_record = 0;
			try
			{
				xmldoc.LoadXml(webtext);
				// Here the record count comes from the ti list, not from id. ti holds the alarm
				// type id each label row belongs to, while the id tag holds
				// alarm_type_form_label_id.
				alarm_type = xmldoc.GetElementsByTagName("ti");
				edit_form_label_key = xmldoc.GetElementsByTagName("lk");
				edit_form_label_key_value = xmldoc.GetElementsByTagName("kv");
				edit_form_label_hidden = xmldoc.GetElementsByTagName("lh");
				edit_form_label_read_only = xmldoc.GetElementsByTagName("ro");
				edit_form_label_default_value = xmldoc.GetElementsByTagName("df");
				id = xmldoc.GetElementsByTagName("id");
				edit_form_label_priority = xmldoc.GetElementsByTagName("pr");
				edit_form_label_required = xmldoc.GetElementsByTagName("rq");
				edit_form_label_disable_simple = xmldoc.GetElementsByTagName("ds");
                
				j = 0;
                
				//Loop and insert the new records
                string[] sqltext_batch = new string[alarm_type.Count];
				// No DELETE is issued in this method. Every row in the page is inserted, and the
				// batch is sized to the ti count.
				for (j = 0; j < alarm_type.Count; j++)
				{
                    
					// Tracks the largest alarm type id in the page; ti values 3, 7 and 5 leave
					// temp_max_record at 7. A non-integer ti throws here and stops the loop before
					// the batch runs.
					if (System.Convert.ToInt32(alarm_type[j].InnerText) > temp_max_record)
					{
						temp_max_record = System.Convert.ToInt32(alarm_type[j].InnerText); 
					}
                    
					// The column order differs from the tag order above. edit_form_label_hidden
					// and default_value are quoted text, while read_only, required, priority and
					// disable_simple are validated numbers, with required written before priority.
					sqltext = "INSERT INTO bb_alarm_type_form_labels " 
							  + "(alarm_type_id, " 
							  + "edit_form_label_key, " 
							  + "edit_form_label_key_value, " 
							  + "edit_form_label_hidden, " 
							  + "edit_form_label_read_only, " 
							  + "edit_form_label_default_value, " 
							  + "alarm_type_form_label_id, " 
							  + "edit_form_label_required, " 
							  + "edit_form_label_priority, " 
							  + "edit_form_label_disable_simple) " 
							  + " VALUES (" 
							  + sql_numeric_value_strict(alarm_type[j].InnerText) + ", " 
							  + "'" + cydelor_module.check_sql_string(edit_form_label_key[j].InnerText) + "', " 
							  + "'" + cydelor_module.check_sql_string(edit_form_label_key_value[j].InnerText) + "', " 
							  + "'" + cydelor_module.check_sql_string(edit_form_label_hidden[j].InnerText) + "', " 
                    
							  + sql_numeric_value_strict(edit_form_label_read_only[j].InnerText) + ", " 
							  + "'" + cydelor_module.check_sql_string(edit_form_label_default_value[j].InnerText) + "', " 
							  + sql_numeric_value_strict(id[j].InnerText) + ", " 
                    
							  + sql_numeric_value_strict(edit_form_label_required[j].InnerText) + ", " 
							  + sql_numeric_value_strict(edit_form_label_priority[j].InnerText) + ", " 
							  + sql_numeric_value_strict(edit_form_label_disable_simple[j].InnerText) + ")";
                    
					sqltext_batch[j] = sqltext;
                    
				}//for j in alarm_type count
                
				//Execute the SQL commands in a single transcation
				cydelor_database_module.execute_database_commands(sqltext_batch);
			}
			catch(Exception Ex)
			{
				System.Console.WriteLine("Insert alarm type form labels died " + Ex);
				j = 0;
			}
            
			// Returns the highest alarm type id seen, not a count or a status. The result is 0
			// when the page was empty or failed before its first record.
			return temp_max_record;
		}
		#endregion
        
		#region Get The Alarm Type Form Zones Records
		//******************** Get the Alarm Type Form Zones ******************************
		///<summary>
		///Gets the alarm type zones records
		///</summary>
		public static int GET_alarm_type_form_zones_RECORDS()
		{
			string webtext = "";
			string sqltext = "";
			int j = 0;
            
			XmlDocument xmldoc = new XmlDocument();
			xmldoc.XmlResolver = null;
			XmlNodeList id;
			XmlNodeList alarm_type;
			XmlNodeList alarm_zone_type;
			XmlNodeList alarm_zone_sort_order;
            
			try
			{
				string post_string;
				post_string = "";
                
				// No form fields are posted, so the reply replaces the whole zones table.
				webtext = SEND_cydelor_web_request("alarm_type_form_zones_xml.php", post_string, false);
			}
			catch (Exception Ex)
			{
				System.Console.WriteLine(Ex);
				webtext = "";
			}

			try
			{
				xmldoc.LoadXml(webtext);
				id = xmldoc.GetElementsByTagName("id");
				// The at tag holds alarm_type here, and it is stored as quoted text rather than as
				// a number.
				alarm_type = xmldoc.GetElementsByTagName("at");
				alarm_zone_type = xmldoc.GetElementsByTagName("zt");
				alarm_zone_sort_order = xmldoc.GetElementsByTagName("so");
                
				//clear the old data first
				j = 0;
                
				//Loop and insert the new records
                string[] sqltext_batch = new string[id.Count];
				// The batch holds only inserts, one per id, with no null slots.
				for (j = 0; j < id.Count; j++)
				{
					sqltext = "INSERT INTO bb_alarm_type_form_zones " 
							  + "(alarm_type_form_zones_id, " 
							  + "alarm_type, " 
							  + "alarm_zone_type, " 
							  + "alarm_zone_sort_order) " 
							  + " VALUES (" 
							  + sql_numeric_value_strict(id[j].InnerText) + ", " 
							  + "'" + cydelor_module.check_sql_string(alarm_type[j].InnerText) + "', " 
							  + "'" + cydelor_module.check_sql_string(alarm_zone_type[j].InnerText) + "', " 
							  + sql_numeric_value_strict(alarm_zone_sort_order[j].InnerText) +")";
                    
                    
					sqltext_batch[j] = sqltext;
                    
				}//for j in alarm_type count
                
				// A DELETE without WHERE empties the table. It runs only after every row has been
				// built, so a bad reply leaves the old zones in place.
				sqltext = "DELETE FROM bb_alarm_type_form_zones";
				cydelor_database_module.execute_database_command(sqltext);     
				//Execute the SQL commands in a single transcation
				cydelor_database_module.execute_database_commands(sqltext_batch);
                
			}
			catch(Exception Ex)
			{
				System.Console.WriteLine("Insert alarm type form zones died " + Ex);
				j = 0;
			}
            
			return 0;
		}
		#endregion
        
		#region Get The Receiver Details Records
		//******************** Get the Receiver Details ******************************
		///<summary>
		///Gets the receiver details records.
		///</summary>
		public static int GET_receiver_details_RECORDS()
		{
			string webtext = "";
			string sqltext = "";
			int j = 0;
            
			XmlDocument xmldoc = new XmlDocument();
			xmldoc.XmlResolver = null;
			XmlNodeList id;
			XmlNodeList receiver_name;
			XmlNodeList receiver_phone_number;
			XmlNodeList ip_receiver_port;
			XmlNodeList ip_receiver_password;
			XmlNodeList receiver_phone_number_sec;
			XmlNodeList ip_receiver_port_2;
			XmlNodeList receiver_created_date;
			XmlNodeList receiver_created_by;
			XmlNodeList receiver_revised_date;
			XmlNodeList receiver_revised_by;
            
			try
			{
				string post_string;
				post_string = "";
                
				// No form fields are posted; the reply is the full receiver list that replaces the
				// local table.
				webtext = SEND_cydelor_web_request("info_receiver_names_xml.php", post_string, false);
			}
			catch (Exception Ex)
			{
				System.Console.WriteLine(Ex);
				webtext = "";
			}
			try
			{
				xmldoc.LoadXml(webtext);
				id = xmldoc.GetElementsByTagName("id");
				receiver_name = xmldoc.GetElementsByTagName("na");
				// Tags no, po and pw give the first phone number, port and password; bn and bp
				// give the second phone number and port.
				receiver_phone_number = xmldoc.GetElementsByTagName("no");
				ip_receiver_port = xmldoc.GetElementsByTagName("po");
				ip_receiver_password = xmldoc.GetElementsByTagName("pw");
				receiver_phone_number_sec = xmldoc.GetElementsByTagName("bn");
				ip_receiver_port_2 = xmldoc.GetElementsByTagName("bp");
				receiver_created_date = xmldoc.GetElementsByTagName("c1");
				receiver_created_by = xmldoc.GetElementsByTagName("c2");
				receiver_revised_date = xmldoc.GetElementsByTagName("r1");
				receiver_revised_by = xmldoc.GetElementsByTagName("r2");
                
				//clear the old data first
				j = 0;
                
				//Loop and insert the new records
                string[] sqltext_batch = new string[id.Count];
				for (j = 0; j < id.Count; j++)
				{
					// Phone numbers and the password are quoted text. Both ports go through
					// sql_numeric_value_strict, so an empty port value throws and the whole
					// refresh is skipped.
					sqltext = "INSERT INTO bb_receiver_details " 
							  + "(receiver_id, " 
							  + "receiver_name, " 
							  + "receiver_phone_number, " 
							  + "ip_receiver_port, " 
							  + "ip_receiver_password, " 
							  + "receiver_phone_number_sec, " 
                    
							  + "ip_receiver_port_2, " 
							  + "receiver_created_date, " 
							  + "receiver_created_by, " 
							  + "receiver_revised_date, " 
							  + "receiver_revised_by, " 
							  + "record_syncronise) " 
							  + " VALUES (" 
							  + sql_numeric_value_strict(id[j].InnerText) + ", " 
							  + "'" + cydelor_module.check_sql_string(receiver_name[j].InnerText) + "', " 
							  + "'" + cydelor_module.check_sql_string(receiver_phone_number[j].InnerText) + "', " 
							  + sql_numeric_value_strict(ip_receiver_port[j].InnerText) + ", " 
							  + "'" + cydelor_module.check_sql_string(ip_receiver_password[j].InnerText) + "', " 
                    
							  + "'" + cydelor_module.check_sql_string(receiver_phone_number_sec[j].InnerText) + "', " 
							  + sql_numeric_value_strict(ip_receiver_port_2[j].InnerText) + ", " 
							  + sql_numeric_value_strict(receiver_created_date[j].InnerText) + ", " 
							  + sql_numeric_value_strict(receiver_created_by[j].InnerText) + ", " 
							  + sql_numeric_value_strict(receiver_revised_date[j].InnerText) + ", " 
							  + sql_numeric_value_strict(receiver_revised_by[j].InnerText) + ", 0)";
                    
					sqltext_batch[j] = sqltext;
                    
				}//for j in receiver_id count
                
				// The table is emptied only after all rows have been built, and the DELETE runs as
				// its own call ahead of the insert batch.
				sqltext = "DELETE FROM bb_receiver_details";
				cydelor_database_module.execute_database_command(sqltext);     
				//Execute the SQL commands in a single transcation
				cydelor_database_module.execute_database_commands(sqltext_batch);
			}
			catch(Exception Ex)
			{
				System.Console.WriteLine("Insert receiver details died " + Ex);
				j = 0;
			}
            
			return 0;
		}
		#endregion
        
		#region Get Contact IDSecurity Codes
		//******************** Get Contact ID Codes ******************************
		///<summary>
		///Gets the contact identifier codes.
		///</summary>
		public static int GET_contact_id_codes_RECORDS(string site_id)
		{
			string webtext = "";
			string sqltext = "";
			int j = 0;
            
			XmlDocument xmldoc = new XmlDocument();
			xmldoc.XmlResolver = null;
			XmlNodeList id;
			XmlNodeList contact_id_code;
			XmlNodeList contact_id_event;
			XmlNodeList contact_id_code_description;
			XmlNodeList code_priority;
			XmlNodeList requires_response;
			XmlNodeList sound_file;
			XmlNodeList opn_cls_status;
			XmlNodeList activation_type_id;
			XmlNodeList zone_user_type;
			XmlNodeList operator_instructions;
			XmlNodeList contact_id_created_date;
			XmlNodeList contact_id_created_by;
			XmlNodeList contact_id_revised_date;
			XmlNodeList contact_id_revised_by;
            
			try
			{
				string post_string;
				post_string = "";
				// doc_sub_id is always posted as 0, and site_id is appended as given with no
				// encoding; site_id "42" gives "&doc_sub_id=0&site_id=42".
				post_string = post_string + "&doc_sub_id=" + "0";
                post_string = post_string + "&site_id=" + site_id;
				webtext = SEND_cydelor_web_request("contactid_details_xml.php", post_string, false);
			}
			catch (Exception Ex)
			{
				System.Console.WriteLine(Ex);
				webtext = "";
			}



			try
			{
				xmldoc.LoadXml(webtext);
				id = xmldoc.GetElementsByTagName("id");
				// The ce event tag is stored as quoted text, while the cc code tag is numeric. A
				// non-numeric code therefore throws and cancels the whole refresh.
				contact_id_event = xmldoc.GetElementsByTagName("ce");
				contact_id_code = xmldoc.GetElementsByTagName("cc");
				contact_id_code_description = xmldoc.GetElementsByTagName("cd");
				code_priority = xmldoc.GetElementsByTagName("cp");
				requires_response = xmldoc.GetElementsByTagName("rr");
				sound_file = xmldoc.GetElementsByTagName("sf");
				opn_cls_status = xmldoc.GetElementsByTagName("oc");
				activation_type_id = xmldoc.GetElementsByTagName("at");
				zone_user_type = xmldoc.GetElementsByTagName("zu");
				operator_instructions = xmldoc.GetElementsByTagName("in");
				contact_id_created_date = xmldoc.GetElementsByTagName("c1");
				contact_id_created_by = xmldoc.GetElementsByTagName("c2");
				contact_id_revised_date = xmldoc.GetElementsByTagName("r1");
				contact_id_revised_by = xmldoc.GetElementsByTagName("r2");
                
				//clear the old data first
				j = 0;
                // Sized to one insert per id; the DELETE runs separately.
                string[] sqltext_batch = new string[id.Count];
                
				//Loop and insert the new records
				for (j = 0; j < id.Count; j++)
				{
					// The text columns are event, description, sound_file and
					// operator_instructions. Code, priority, requires_response, open/close status,
					// activation type, zone/user type and the created and revised fields are
					// validated numbers.
					sqltext = "INSERT INTO bb_contact_id_codes " 
							  + "(contact_id_code_id, " 
							  + "contact_id_event, " 
							  + "contact_id_code, " 
							  + "contact_id_code_description, " 
							  + "code_priority, " 
							  + "requires_response, " 
                    
							  + "sound_file, " 
							  + "opn_cls_status, " 
							  + "activation_type_id, " 
							  + "zone_user_type, " 
							  + "operator_instructions, " 
                    
							  + "contact_id_created_date, " 
							  + "contact_id_created_by, " 
							  + "contact_id_revised_date, " 
							  + "contact_id_revised_by, " 
							  + "record_syncronise) " 
							  + " VALUES (" 
							  + sql_numeric_value_strict(id[j].InnerText) + ", " 
							  + "'" + cydelor_module.check_sql_string(contact_id_event[j].InnerText) + "', " 
							  + sql_numeric_value_strict(contact_id_code[j].InnerText) + ", " 
							  + "'" + cydelor_module.check_sql_string(contact_id_code_description[j].InnerText) + "', " 
                    
							  + sql_numeric_value_strict(code_priority[j].InnerText) + ", " 
							  + sql_numeric_value_strict(requires_response[j].InnerText) + ", " 
							  + "'" + cydelor_module.check_sql_string(sound_file[j].InnerText) + "', " 
                    
							  + sql_numeric_value_strict(opn_cls_status[j].InnerText) + ", " 
							  + sql_numeric_value_strict(activation_type_id[j].InnerText) + ", " 
							  + sql_numeric_value_strict(zone_user_type[j].InnerText) + ", " 
							  + "'" + cydelor_module.check_sql_string(operator_instructions[j].InnerText) + "', " 
                    
							  + sql_numeric_value_strict(contact_id_created_date[j].InnerText) + ", " 
							  + sql_numeric_value_strict(contact_id_created_by[j].InnerText) + ", " 
							  + sql_numeric_value_strict(contact_id_revised_date[j].InnerText) + ", " 
							  + sql_numeric_value_strict(contact_id_revised_by[j].InnerText) + ", 0)";
                    
					sqltext_batch[j] = sqltext;
				}//for j in contact_id_code_id count
                
				// The whole table is emptied even though the request named one site_id. After a
				// successful call, bb_contact_id_codes holds only the rows from this reply.
				sqltext = "DELETE FROM bb_contact_id_codes";
				cydelor_database_module.execute_database_command(sqltext);     
				//Execute the SQL commands in a single transcation
				cydelor_database_module.execute_database_commands(sqltext_batch);
			}
			catch(Exception Ex)
			{
				System.Console.WriteLine("Insert Contact ID details died " + Ex);
				j = 0;
			}
            
			return 0;
		}
		#endregion
        
		#region Get The Draw Image Files
		///<summary>
		///Gets the draw image records
		///</summary>
		public static int GET_draw_images_RECORDS(int latest_draw_image_record_date)
		{
			string webtext = "";
			int j = 0;
            
			XmlDocument xmldoc = new XmlDocument();
			xmldoc.XmlResolver = null;
			XmlNodeList xmlnodelist_id;
			XmlNodeList xmlnodelist_na;
			XmlNodeList xmlnodelist_c1;
			XmlNodeList xmlnodelist_c2;
			XmlNodeList xmlnodelist_r1;
			XmlNodeList xmlnodelist_r2;
            
			try
			{
				string post_string;
				post_string = "";
				// The integer argument is posted under the doc_sub_id field; 1700 gives
				// "&doc_sub_id=1700".
				post_string = post_string + "&doc_sub_id=" + System.Convert.ToString(latest_draw_image_record_date);
				webtext = SEND_cydelor_web_request("draw_image_files_xml.php", post_string, false);
			}
			catch (Exception Ex)
			{
				System.Console.WriteLine(Ex);
				webtext = "";
			}

			try
			{
				// This reply carries only metadata: id, na, c1, c2, r1 and r2. The image bytes
				// come from a second request for each record inside the loop.
				xmldoc.LoadXml(webtext);
				xmlnodelist_id = xmldoc.GetElementsByTagName("id");
				xmlnodelist_na = xmldoc.GetElementsByTagName("na");
				xmlnodelist_c1 = xmldoc.GetElementsByTagName("c1");
				xmlnodelist_c2 = xmldoc.GetElementsByTagName("c2");
				xmlnodelist_r1 = xmldoc.GetElementsByTagName("r1");
				xmlnodelist_r2 = xmldoc.GetElementsByTagName("r2");
                
				//old images are replaced one at a time below
				j = 0;
				//Loop and insert the new records
				// Each image is downloaded and stored on its own. A failure affects only that
				// image, and the loop moves on.
				for (j = 0; j < xmlnodelist_id.Count; j++)
				{
                    // Set in the try or in the catch on every pass; only the insert reads it.
                    byte[] temp_image_bytes;
					//Download the image
					try
					{
						// One image is requested at a time by id; id 8 gives "&draw_image_id=8".
						string temp_post_fields = "&draw_image_id=" 
                            + xmlnodelist_id[j].InnerText;
                        
                        // If this download throws, control jumps to the catch below before the
                        // DELETE, so the stored row for this id is left as it was.
                        temp_image_bytes = SEND_cydelor_file_request("draw_file_download.php", temp_post_fields);
                        // Only the image that came is replaced; the others stay.
                        execute_parameter_command("DELETE FROM bb_draw_images WHERE draw_image_id = @draw_image_id", new SqliteParameter("@draw_image_id", System.Convert.ToInt32(xmlnodelist_id[j].InnerText)));
						
                        // The insert runs only when a file exists at local_database_path(). It
                        // opens its own SqliteConnection on that file and does not use the batch
                        // helpers.
                        string temp_db_path = local_database_path();
                        if(System.IO.File.Exists(temp_db_path))
                        {
                            using SqliteConnection temp_db_connection = new SqliteConnection("Data Source=" + temp_db_path);
                            using SqliteCommand cmd = temp_db_connection.CreateCommand();
                            // Values are bound as parameters instead of being concatenated, so the
                            // name needs no check_sql_string pass and the byte array is stored as
                            // the image data.
                            cmd.CommandText = "INSERT INTO bb_draw_images "
                                + "( draw_image_id, "
                                + "draw_image_name, "
                                + "draw_image_data, "
                                + "draw_image_created_date, "
                                + "draw_image_created_by, "
                                + "draw_image_revised_date, "
                                + "draw_image_revised_by, "
                                + "record_syncronise) "
                                + " VALUES( "
                                + "@draw_image_id, "
                                + "@draw_image_name, "
                                + "@draw_image_data, "
                                + " @draw_image_created_date, "
                                + "@draw_image_created_by, "
                                + " @draw_image_revised_date, "
                                + "@draw_image_revised_by, "
                                + "0)";
                            
                            // Each parameter is added with a DbType and then given its value by
                            // name. The id and the four created and revised fields are parsed with
                            // Convert.ToInt32, which throws on non-integer text.
                            cmd.Parameters.Add("@draw_image_id", System.Data.DbType.Int32);
                            cmd.Parameters["@draw_image_id"].Value = System.Convert.ToInt32(xmlnodelist_id[j].InnerText); 
                            cmd.Parameters.Add("@draw_image_name", System.Data.DbType.String);
                            cmd.Parameters["@draw_image_name"].Value = xmlnodelist_na[j].InnerText;
                            cmd.Parameters.Add("@draw_image_data", System.Data.DbType.Object);
                            cmd.Parameters["@draw_image_data"].Value = temp_image_bytes;
                            cmd.Parameters.Add("@draw_image_created_date", System.Data.DbType.Int32);
                            cmd.Parameters["@draw_image_created_date"].Value = System.Convert.ToInt32(xmlnodelist_c1[j].InnerText);
                            cmd.Parameters.Add("@draw_image_created_by", System.Data.DbType.Int32);
                            cmd.Parameters["@draw_image_created_by"].Value = System.Convert.ToInt32(xmlnodelist_c2[j].InnerText);
                            cmd.Parameters.Add("@draw_image_revised_date", System.Data.DbType.Int32);
                            cmd.Parameters["@draw_image_revised_date"].Value = System.Convert.ToInt32(xmlnodelist_r1[j].InnerText);
                            cmd.Parameters.Add("@draw_image_revised_by", System.Data.DbType.Int32);
                            cmd.Parameters["@draw_image_revised_by"].Value = System.Convert.ToInt32(xmlnodelist_r2[j].InnerText);
                            
                            // The connection opens only after the command is fully built, and it
                            // is closed right after the single ExecuteNonQuery.
                            temp_db_connection.Open();
                            cmd.ExecuteNonQuery();
                            
                            temp_db_connection.Close();
                            temp_db_connection.Dispose();
                        }
					}
					catch(Exception Ex)
					{
						System.Console.WriteLine("Error Inserting file " + Ex);
                        // This value is not used after the catch. An image whose download failed
                        // keeps its stored copy.
                        temp_image_bytes = new byte[1];
					}
					//End Download the image
					
				}//for j in draw image meta data count
                
			}
			catch(Exception Ex)
			{
				// Reached only when the metadata reply fails to load, because failures for a
				// single image are caught inside the loop.
				System.Console.WriteLine("Insert Draw Image details died " + Ex);
				j = 0;
			}
            
			return 0;
		}
		#endregion

        #region Get Sales Schedule Employee Record

        /// <summary>
        /// Refreshes the employee rows for one sales schedule and returns how many were written: 0
        /// for a schedule id of 0 or for any failure, otherwise id.Count. People not yet in
        /// bb_person_description are fetched through GET_contact_records during the loop, before
        /// the batch is written.
        /// </summary>
        public static int GET_sales_schedule_employee_records(int sales_schedule_id)
        {
            string webtext = "";
            string sqltext = "";
            int j = 0;
            
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.XmlResolver = null;
            // A schedule id of 0 skips the request entirely, and the method returns j's initial
            // value of 0.
            if (sales_schedule_id != 0)
            {
                XmlNodeList id;
                XmlNodeList person_id;
                XmlNodeList site_id;
                XmlNodeList sales_schedule_id_sched;
                
                try
                {
                    string post_string;
                    post_string = "";
                    // Only the schedule id is posted; 15 gives "&sales_schedule_id=15".
                    post_string = post_string + "&sales_schedule_id=" + System.Convert.ToString(sales_schedule_id);
                    
                    webtext = SEND_cydelor_web_request("sync_sales_roster_employees_xml.php", post_string, false);
                }
                catch (Exception Ex)
                {
                    System.Console.WriteLine(Ex);
                    webtext = "";
                }

                try
                {
                    xmldoc.LoadXml(webtext);
                    id = xmldoc.GetElementsByTagName("id");
                    person_id = xmldoc.GetElementsByTagName("pi");
                    site_id = xmldoc.GetElementsByTagName("si");
                    // The sc tag carries the schedule id of each row, which is stored as
                    // sales_schedule_id.
                    sales_schedule_id_sched = xmldoc.GetElementsByTagName("sc");
                    
                    //clear the old data first
                    j = 0;
                    
                    //Loop and insert the new records
                    string[] sqltext_batch = new string[id.Count];
                    for (j = 0; j < id.Count; j++)
                    {
						//Show status
						Syncronisation_Function_Status = "Syncronising " + System.Convert.ToString(id.Count) + " Employee Schedule" + "\n\nDownloading " + System.Convert.ToString(j + 1) + " of " + System.Convert.ToString(id.Count) + " Employee Schedule \n(ID " + id[j].InnerText + ")";
						// The status text counts from 1 ("Downloading 1 of 4"), while
						// Syncronisation_Function_Current_Record holds the zero-based j. This
						// method clears neither field.
						Syncronisation_Function_Current_Record = j;
                        
                        sqltext = "INSERT INTO bb_sales_schedule_employee " 
                            + "(sales_schedule_employee_id, " 
                            + "person_id, " 
                            + "site_id, " 
                            + "sales_schedule_id) " 
                            + " VALUES (" 
                            + sql_numeric_value_strict(id[j].InnerText) + ", " 
                            + sql_numeric_value_strict(person_id[j].InnerText) + ", " 
                            + sql_numeric_value_strict(site_id[j].InnerText) + ", " 
                            + sql_numeric_value_strict(sales_schedule_id_sched[j].InnerText) + ")";

                        sqltext_batch[j] = sqltext;
                        
                        //Go check person and download if we need to
                        if (cydelor_database_module.check_database_record_exists("bb_person_description", "person_id", "", System.Convert.ToInt32(person_id[j].InnerText)) == 0)
                        {
                            // Each missing person is fetched here with GET_contact_records(person,
                            // 0), inside the loop. These downloads happen even if the employee
                            // batch later fails.
                            GET_contact_records(System.Convert.ToInt32(person_id[j].InnerText), 0);
                        }
                        
                    }//for j in sales_schedule_employee_id count
                    
                    //Check and delete can use the same sales id
                    if (cydelor_database_module.check_database_record_exists("bb_sales_schedule_employee", "sales_schedule_id", "", System.Convert.ToInt32(sales_schedule_id)) == 1)
                    {
                        // Removes only the rows for this schedule and leaves other schedules' rows
                        // in place. It runs after the whole batch has been built, so a bad reply
                        // leaves the old rows.
                        sqltext = "DELETE FROM bb_sales_schedule_employee WHERE sales_schedule_id = '" + System.Convert.ToString(sales_schedule_id) + "'";
                        cydelor_database_module.execute_database_command(sqltext);     
                    }
                    //Execute the SQL commands in a single transcation
                    cydelor_database_module.execute_database_commands(sqltext_batch);
                }
                catch(Exception Ex)
                {
                    System.Console.WriteLine("Insert sales schedule employee died " + Ex);
                    j = 0;
                }
            }
            // After a successful pass j equals id.Count, so 4 employees return 4. The catch resets
            // j to 0.
            return j;
        }
		#endregion

		///<summary>
		///Returns the value for an unquoted numeric SQL column, or throws if it is not a number.
		///</summary>
		private static string sql_numeric_value_strict(string value)
		{
			// The value first goes through check_sql_string. That result, not the raw text, is
			// what gets tested and returned.
			string temp_value = cydelor_module.check_sql_string(value);
			decimal temp_number;
			// Accepts any text decimal.TryParse reads with NumberStyles.Float under the invariant
			// culture, such as "12", "-3.5" or "1e3". It also accepts the word NULL in any letter
			// case, with or without surrounding spaces. "1,000", an empty string and "abc" fail,
			// as does a null result.
			if (temp_value != null
				&& (decimal.TryParse(temp_value, NumberStyles.Float, CultureInfo.InvariantCulture, out temp_number)
					|| string.Equals(temp_value.Trim(), "NULL", StringComparison.OrdinalIgnoreCase)))
			{
				// Returns the checked text as it stands, not the parsed decimal, so " 12 " or
				// "null" goes into the SQL unchanged.
				return temp_value;
			}
			// The exception carries the original input and propagates to the calling GET_ method's
			// catch, which ends that method's write step before the remaining rows are sent.
			throw new FormatException("Invalid numeric value: " + value);
		}
	}//End Class
}
