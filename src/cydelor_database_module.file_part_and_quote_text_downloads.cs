/*
 * Pulls records from the server into the local SQLite database: product file descriptions, site
 * image files with their quote and job links, product sub required and allocation rows, and quote
 * text descriptions. Each method posts "&name=value" fields to a server script, reads the XML
 * reply with GetElementsByTagName, and treats the lists returned for each tag as parallel columns
 * indexed by the same position. The two file methods write binary data through parameterised
 * SqliteCommand inserts. The other three build literal SQL strings and pass the whole batch to
 * execute_database_commands once the loop ends. In those strings, every numeric value goes through
 * sql_number and every text value goes through cydelor_module.check_sql_string.
 */
using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.IO;
using System.Net;
using System.Xml;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;

using Mono.Data.Sqlite;

namespace WelroTo
{
	public partial class cydelor_database_module
	{

		/// <summary>
		/// Checks that a string read from the server XML is numeric before it is pasted unquoted
		/// into SQL text, throwing FormatException otherwise so the enclosing try abandons that
		/// record or batch.
		/// </summary>
		private static string sql_number(string value)
		{
			decimal parsed_value;
			// NumberStyles.Float with the invariant culture accepts surrounding whitespace, a
			// leading sign, a '.' decimal point and an exponent but no thousands separator, so "
			// -12.5 " and "1e3" pass while "1,000", "" and null throw.
			if (value == null || !decimal.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out parsed_value))
			{
				throw new FormatException("Invalid numeric value: " + value);
			}
			// Returns the trimmed original text rather than the parsed decimal, so "007" stays
			// "007" and "1e3" stays "1e3" in the SQL; only surrounding whitespace is removed.
			return value.Trim();
		}

		/// <summary>
		/// Downloads one product file's bytes, then its description XML, and stores one
		/// bb_product_file_description row per &lt;id&gt; element with those bytes attached.
		/// Returns -1 when the description reply is empty, the number of &lt;id&gt; elements when
		/// the XML parsed, and 0 otherwise, including when both ids are 0 or less or the file came
		/// back empty.
		/// </summary>
		public static int GET_product_file_description_record(int product_id, int product_file_id)
		{
			//Function returns the number of records received, -1 if there is no description or 0 if not
			int return_value = 0;

			//Do the checks
			if (product_id > 0 || product_file_id > 0)
			{
				//Declare variables and constants
				string downloaded_data = "";
				byte[] downloaded_file_data;

				//Directly download the file
				try
				{
					// The post string starts with '&' and carries both ids even when one is 0;
					// SEND_cydelor_file_request receives it as built here.
					string get_file_post_fields = "";
					get_file_post_fields += "&product_id=" + Convert.ToString(product_id);
					get_file_post_fields += "&product_file_id=" + Convert.ToString(product_file_id);

					//Get the file
					downloaded_file_data = SEND_cydelor_file_request("product_file_download.php", get_file_post_fields);
				}
				catch (Exception GET_product_file_description_record_einit)
				{
					// A failed download is treated like an empty file, so the Length check below
					// skips everything and the method returns 0. Zeroing product_id adds nothing
					// on this path because the empty byte array already stops it.
					Console.WriteLine("Error Downloading Product Image : " + GET_product_file_description_record_einit);
					downloaded_file_data = new byte[0];
					product_id = 0;
				}

				//Check returned file
				if (downloaded_file_data.Length != 0)
				{
					//Declare return data
					XmlDocument XmlDoc = new XmlDocument();
	
					//Check that we can download the file details (need to get the file type if it is not jpg)
					if (product_file_id != 0 || product_id != 0)
					{
						//Get the file details
						try
						{
							// The description is fetched only after file bytes arrived, so a
							// product with no file never gets a description row from this method.
							string post_fields = "";
							post_fields += "&product_id=" + Convert.ToString(product_id);
							post_fields += "&product_file_id=" + Convert.ToString(product_file_id);
							downloaded_data = SEND_cydelor_web_request("product_file_description.php", post_fields, false);
						}
						catch (Exception GET_product_file_description_record_end2)
						{
							Console.WriteLine(GET_product_file_description_record_end2);
							downloaded_data = "";
						}

						//Check for null values
						if (downloaded_data == "")
						{
							// This is the only path that returns -1; an unparsable but non-empty
							// reply instead reaches the outer catch and returns 0.
							return -1;
						}

						try
						{
							//Load xml data
							XmlDoc.LoadXml(downloaded_data);
							// Each tag list is read by the same counter as xml_file_id, so the
							// reply must hold one of every tag per record, in the same order. A
							// missing tag throws on indexing and only that row is lost, because
							// the per-row try catches it.
							XmlNodeList xml_file_id = XmlDoc.GetElementsByTagName("id");
							XmlNodeList xml_product_id = XmlDoc.GetElementsByTagName("fi");
							XmlNodeList xml_file_name = XmlDoc.GetElementsByTagName("fn");
							XmlNodeList xml_file_type = XmlDoc.GetElementsByTagName("ft");
							XmlNodeList xml_file_data_name = XmlDoc.GetElementsByTagName("dn");							
							XmlNodeList xml_file_description = XmlDoc.GetElementsByTagName("de");
							XmlNodeList xml_file_size = XmlDoc.GetElementsByTagName("sz");
							XmlNodeList xml_file_data_type = XmlDoc.GetElementsByTagName("ty");
		
							XmlNodeList xml_file_created_date = XmlDoc.GetElementsByTagName("c1");
							XmlNodeList xml_file_created_by = XmlDoc.GetElementsByTagName("c2");
							XmlNodeList xml_file_revised_date = XmlDoc.GetElementsByTagName("r1");
							XmlNodeList xml_file_revised_by = XmlDoc.GetElementsByTagName("r2");
	
							//Wrap all the data into the table
							return_value = 0;
							// Every row written in this loop receives the same
							// downloaded_file_data, since only one file is downloaded per call.
							for (int counter = 0; counter < xml_file_id.Count; counter = counter + 1)
							{

								// A failure for one row, whether a bad number, a missing tag or a
								// database error, is logged and the loop moves to the next row.
								try
								{
									using SqliteConnection database_connection = new SqliteConnection("Data Source=" + local_database_path());
									using SqliteCommand database_command = database_connection.CreateCommand();
									// Create all the fields
									database_command.CommandText =
									"INSERT INTO bb_product_file_description " + 
									"(product_file_id, product_id, product_file_data, product_file_name, product_file_type," +
									" product_file_data_name, product_file_description, product_file_size, " +
									" product_file_data_type, product_file_created_date, product_file_created_by, product_file_revised_date, product_file_revised_by, record_syncronise) " +
									" VALUES ( " +
									"@product_file_id, @product_id, @product_file_data, @product_file_name, " +
									" @product_file_type, @product_file_data_name, @product_file_description, " +
									" @product_file_size, @product_file_data_type, " +
									" @product_file_created_date, @product_file_created_by, " +
									" @product_file_revised_date, @product_file_revised_by, 0)";
									// Add the parameters
									database_command.Parameters.Add("@product_file_id", DbType.Int32);
									// All Convert.ToInt32 calls run before the DELETE further
									// down, so a record with a non-numeric id, size, date or user
									// value throws before the existing row is removed, leaving the
									// old copy in place.
									database_command.Parameters["@product_file_id"].Value = Convert.ToInt32(xml_file_id[counter].InnerText);
									database_command.Parameters.Add("@product_id", DbType.Int32);
									database_command.Parameters["@product_id"].Value = Convert.ToInt32(xml_product_id[counter].InnerText);
									database_command.Parameters.Add("@product_file_data", DbType.Object);
									// DbType.Object carries the raw byte array into the insert as
									// a blob without any text conversion.
									database_command.Parameters["@product_file_data"].Value = downloaded_file_data;
									database_command.Parameters.Add("@product_file_name", DbType.String);
									database_command.Parameters["@product_file_name"].Value = xml_file_name[counter].InnerText;
									database_command.Parameters.Add("@product_file_type", DbType.String);
									database_command.Parameters["@product_file_type"].Value = xml_file_type[counter].InnerText;
									database_command.Parameters.Add("@product_file_data_name", DbType.String);
									database_command.Parameters["@product_file_data_name"].Value = xml_file_data_name[counter].InnerText;
									database_command.Parameters.Add("@product_file_description", DbType.String);
									database_command.Parameters["@product_file_description"].Value = xml_file_description[counter].InnerText;
									database_command.Parameters.Add("@product_file_size", DbType.Int32);
									database_command.Parameters["@product_file_size"].Value = Convert.ToInt32(xml_file_size[counter].InnerText);
									database_command.Parameters.Add("@product_file_data_type", DbType.String);
									database_command.Parameters["@product_file_data_type"].Value = xml_file_data_type[counter].InnerText;
									database_command.Parameters.Add("@product_file_created_date", DbType.Int32);
									database_command.Parameters["@product_file_created_date"].Value = Convert.ToInt32(xml_file_created_date[counter].InnerText);
									database_command.Parameters.Add("@product_file_created_by", DbType.Int32);
									database_command.Parameters["@product_file_created_by"].Value = Convert.ToInt32(xml_file_created_by[counter].InnerText);
									database_command.Parameters.Add("@product_file_revised_date", DbType.Int32);
									database_command.Parameters["@product_file_revised_date"].Value = Convert.ToInt32(xml_file_revised_date[counter].InnerText);
									database_command.Parameters.Add("@product_file_revised_by", DbType.Int32);
									database_command.Parameters["@product_file_revised_by"].Value = Convert.ToInt32(xml_file_revised_by[counter].InnerText);
									//Delete the records first, once every field has been read
									execute_database_command("DELETE FROM bb_product_file_description WHERE product_file_id = '" + sql_number(xml_file_id[counter].InnerText) + "'");
									// The command's own connection opens only after the DELETE has
									// been issued through execute_database_command, so the removal
									// is complete before this INSERT runs.
									database_connection.Open();
									database_command.ExecuteNonQuery();
									database_connection.Close();
									database_connection.Dispose();
								}
								catch (Exception GET_product_file_description_record_einit2)
								{
									// A row that failed here is still included in the count
									// returned below, because return_value is set from
									// xml_file_id.Count and not from the number of successful
									// inserts.
									Console.WriteLine("Error saving Product Image " + GET_product_file_description_record_einit2);
								}
							}
							// For example, a reply with three <id> elements returns 3 even if one
							// insert threw.
							return_value = xml_file_id.Count;
						}
						catch (Exception GET_product_file_description_record_end9)
						{
							Console.WriteLine("Insert product file description died " +  GET_product_file_description_record_end9);
							// Reached when LoadXml rejects the reply; no rows were written in that
							// case.
							return_value = 0;
						}
					}
				}
			}

			//Return the value
			return return_value;
		}

		/// <summary>
		/// Synchronises the image files linked to one site. It compares the site's stored file ids
		/// and revision dates with the server list, downloads and inserts files that are new or
		/// need replacing, and records the site, quote and job link rows for each. Returns the
		/// number of server entries walked, or 0 if the reply cannot be parsed.
		/// </summary>
		public static int GET_site_file_description_records(int site_id)
		{
			//Function returns the number of files processed or 0 if not
			string downloaded_data = "";
			
			//Declare variables for counters
			int counter = 0;
			int stored_counter = 0;
			// Highest stored file_revised_date for this site, sent as sync_date so the server can
			// limit its reply; it stays 0 when nothing is stored.
			int max_sync_date = 0;
			// Decided again for every server entry in the loop below, starting from 0 (insert)
			// each time.
			byte file_sync_status = 0; //0 - Insert, 1 - Up to date, 2 - Replace

			//Attempt to sync all the database records
			string database_path = local_database_path();

			// This connection is opened for the read below and later reused by the insert command
			// in the loop.
			SqliteConnection database_connection = new SqliteConnection("Data Source=" + database_path);

			//Obtain the stored files for the supplied site_id on the handheld
			SqliteCommand database_command = new SqliteCommand("SELECT bb_file_description.file_id, bb_file_description.file_revised_date FROM bb_file_description, bb_file_site WHERE bb_file_site.site_id = " + site_id + " AND bb_file_description.file_id = bb_file_site.file_id", database_connection);
			// The stored rows are copied into two ArrayLists so the reader and connection can be
			// closed before any network call or write happens.
			database_connection.Open();
			SqliteDataReader database_reader = database_command.ExecuteReader();

			//Store the records in an arrayList, it does not close in the loop
			ArrayList arrList_file_id = new ArrayList();
			ArrayList arrList_file_revised_date = new ArrayList();
			counter = 0;
			if (database_reader.HasRows)
			{
				// Ids and dates are kept as strings at matching positions; index i of
				// arrList_file_revised_date belongs to index i of arrList_file_id.
				while (database_reader.Read())
				{
					arrList_file_id.Add(Convert.ToString(database_reader["file_id"]));
					arrList_file_revised_date.Add(Convert.ToString(database_reader["file_revised_date"]));

					// Ids containing '-' are still stored in the lists but do not raise
					// max_sync_date. For example, rows (12, 300) and (-4, 500) give max_sync_date
					// 300. Convert.ToInt32 throws on a non-numeric date here, and nothing in this
					// method catches that.
					if (Convert.ToInt32(database_reader["file_revised_date"]) > max_sync_date && !Convert.ToString(database_reader["file_id"]).Contains("-"))
					{
						max_sync_date = Convert.ToInt32(database_reader["file_revised_date"]);
					}

					counter++;
				}
			}

			// The reader is closed before the connection, which is the order SqliteDataReader
			// needs.
			database_reader.Close();
			database_reader.Dispose();

			//And clean up
			database_connection.Close();
			// If site_id is 0, the code below is skipped and the method returns counter, which at
			// this point is the number of stored rows just read.
			database_connection.Dispose();

			//Declare return data
			XmlDocument XmlDoc = new XmlDocument();

			//Check that we can download the file
			if (site_id != 0)
			{
				// A failed request leaves downloaded_data empty; LoadXml then throws, and the
				// outer catch makes the method return 0.
				try
				{
					string post_fields = "";
					post_fields += "&site_id=" + Convert.ToString(site_id);
					post_fields += "&sync_date=" + Convert.ToString(max_sync_date);
					// only_images=1 is always sent, so this method asks only for the image subset
					// of the site's files.
					post_fields += "&only_images=1";
					downloaded_data = SEND_cydelor_web_request("sync_site_files_xml.php", post_fields, false);
				}
				catch (Exception GET_site_file_description_record_end2)
				{
					Console.WriteLine(GET_site_file_description_record_end2);
					downloaded_data = "";
				}

				// One try wraps parsing and the whole loop, but each download and insert has its
				// own inner try, so only a parse failure or an error outside those inner blocks
				// ends the loop.
				try
				{
					//Load xml data
					XmlDoc.LoadXml(downloaded_data);
					XmlNodeList xml_file_id = XmlDoc.GetElementsByTagName("id");
					XmlNodeList xml_site_file_id = XmlDoc.GetElementsByTagName("si");
					XmlNodeList xml_file_description = XmlDoc.GetElementsByTagName("sd");
					XmlNodeList xml_file_name = XmlDoc.GetElementsByTagName("fn");
					XmlNodeList xml_file_type = XmlDoc.GetElementsByTagName("ft");
					XmlNodeList xml_file_title = XmlDoc.GetElementsByTagName("ti");
					XmlNodeList xml_file_size = XmlDoc.GetElementsByTagName("fs");
					XmlNodeList xml_file_hidden = XmlDoc.GetElementsByTagName("fh");
					XmlNodeList xml_file_usage = XmlDoc.GetElementsByTagName("fu");
					XmlNodeList xml_file_quote_id = XmlDoc.GetElementsByTagName("fq");
					XmlNodeList xml_quote_id = XmlDoc.GetElementsByTagName("qi");
					XmlNodeList xml_file_quote_email = XmlDoc.GetElementsByTagName("eq");
					XmlNodeList xml_file_job_id = XmlDoc.GetElementsByTagName("fj");
					XmlNodeList xml_job_id = XmlDoc.GetElementsByTagName("ji");
					XmlNodeList xml_file_job_email = XmlDoc.GetElementsByTagName("ej");
					XmlNodeList xml_file_created_date = XmlDoc.GetElementsByTagName("c1");
					XmlNodeList xml_file_created_by = XmlDoc.GetElementsByTagName("c2");
					XmlNodeList xml_file_created_time = XmlDoc.GetElementsByTagName("c3");
					XmlNodeList xml_file_revised_date = XmlDoc.GetElementsByTagName("r1");
					XmlNodeList xml_file_revised_by = XmlDoc.GetElementsByTagName("r2");
					XmlNodeList xml_file_revised_time = XmlDoc.GetElementsByTagName("r3");

					//Wrap all the data into the table
					Syncronisation_Function_Status += "(" + Convert.ToString(xml_site_file_id.Count) + " Total Files) ";
					// The loop runs over the <si> elements, and every other tag list is indexed by
					// the same position, so each entry must carry all tags.
					for (counter = 0; counter < xml_site_file_id.Count; counter = counter + 1)
					{
						// 0 - Insert, 1 - Up to date, 2 - Replace
						stored_counter = 0;
						file_sync_status = 0;
						// Linear search of the stored ids by exact string equality, so "7" and
						// "07" do not match and that entry is treated as new.
						for (stored_counter = 0; stored_counter < arrList_file_id.Count; stored_counter = stored_counter + 1)
						{
							if (Convert.ToString(arrList_file_id[stored_counter]) == xml_file_id[counter].InnerText)
							{
								file_sync_status = 2;
								// A stored match is left alone only when its revision date equals
								// the server's and is not the maximum sent as sync_date. For
								// example, with max_sync_date 300, a stored date of 250 matched by
								// a server 250 gives 1 and is skipped, while stored 300 and server
								// 300 gives 2 and is downloaded again.
								if (Convert.ToString(arrList_file_revised_date[stored_counter]) == xml_file_revised_date[counter].InnerText && Convert.ToInt32(arrList_file_revised_date[stored_counter]) != max_sync_date)
								{
									file_sync_status = 1;
								}
								// Setting the index to Count ends the search after the first
								// match.
								stored_counter = arrList_file_id.Count;
							}
						}

						// Both new entries (0) and replacements (2) are downloaded and inserted.
						if (file_sync_status != 1)
						{
							// The download happens before any delete, so if it throws, the catch
							// below runs and the stored copy of a replaced file is left untouched.
							try
							{
								//Get the file
								byte[] downloaded_file = SEND_cydelor_file_request("file_download.php", "&file_id=" + xml_file_id[counter].InnerText);

								//Is this an update or insert? The old copy goes only once the new one is here.
								if (file_sync_status == 2)
								{
									// Only the bb_file_description row is deleted here; the
									// bb_file_site, bb_file_quote and bb_file_job rows for that
									// file are not removed before new ones are inserted below.
									execute_database_command("DELETE FROM bb_file_description WHERE file_id = " + sql_number(xml_file_id[counter].InnerText));
								}

								// When the database file is not present, the entry is skipped
								// without an error, and nothing is inserted for it.
								if (System.IO.File.Exists(database_path))
								{
									//Insert the file
									SqliteCommand insert_file_command = database_connection.CreateCommand();
									insert_file_command.CommandText =
									"INSERT INTO bb_file_description " + 
									"( file_id, file_description, file_name, file_type, file_title, file_size, file_data, file_hidden, file_usage, file_created_date, file_created_by, file_revised_date, file_revised_by, file_created_time, file_revised_time, record_syncronise) " + 
									" VALUES( " + 
									" @file_id, @file_description, @file_name, " + 
									" @file_type, @file_title, @file_size, @file_data, " + 
									" @file_hidden, @file_usage, " + 
									" @file_created_date, @file_created_by, " + 
									" @file_revised_date, @file_revised_by, " + 
									" @file_created_time, @file_revised_time, 0)";

									// Add the parameters
									insert_file_command.Parameters.Add("@file_id", DbType.Int32);
									insert_file_command.Parameters["@file_id"].Value = Convert.ToInt32(xml_file_id[counter].InnerText);
									insert_file_command.Parameters.Add("@file_description", DbType.String);
									insert_file_command.Parameters["@file_description"].Value = xml_file_description[counter].InnerText;
									insert_file_command.Parameters.Add("@file_name", DbType.String);
									insert_file_command.Parameters["@file_name"].Value = xml_file_name[counter].InnerText;
									insert_file_command.Parameters.Add("@file_type", DbType.String);
									insert_file_command.Parameters["@file_type"].Value = xml_file_type[counter].InnerText;
									insert_file_command.Parameters.Add("@file_title", DbType.String);
									insert_file_command.Parameters["@file_title"].Value = xml_file_title[counter].InnerText;
									insert_file_command.Parameters.Add("@file_size", DbType.Int32);
									insert_file_command.Parameters["@file_size"].Value = Convert.ToInt32(xml_file_size[counter].InnerText);
									insert_file_command.Parameters.Add("@file_data", DbType.Object);
									insert_file_command.Parameters["@file_data"].Value = downloaded_file;
									insert_file_command.Parameters.Add("@file_hidden", DbType.Int32);
									insert_file_command.Parameters["@file_hidden"].Value = Convert.ToInt32(xml_file_hidden[counter].InnerText);
									insert_file_command.Parameters.Add("@file_usage", DbType.String);
									insert_file_command.Parameters["@file_usage"].Value = xml_file_usage[counter].InnerText;
									insert_file_command.Parameters.Add("@file_created_date", DbType.Int32);
									insert_file_command.Parameters["@file_created_date"].Value = Convert.ToInt32(xml_file_created_date[counter].InnerText);
									insert_file_command.Parameters.Add("@file_created_by", DbType.Int32);
									insert_file_command.Parameters["@file_created_by"].Value = Convert.ToInt32(xml_file_created_by[counter].InnerText);
									insert_file_command.Parameters.Add("@file_created_time", DbType.String);
									insert_file_command.Parameters["@file_created_time"].Value = xml_file_created_time[counter].InnerText;
									insert_file_command.Parameters.Add("@file_revised_date", DbType.Int32);
									insert_file_command.Parameters["@file_revised_date"].Value = Convert.ToInt32(xml_file_revised_date[counter].InnerText);
									insert_file_command.Parameters.Add("@file_revised_by", DbType.Int32);
									insert_file_command.Parameters["@file_revised_by"].Value = Convert.ToInt32(xml_file_revised_by[counter].InnerText);
									insert_file_command.Parameters.Add("@file_revised_time", DbType.String);
									insert_file_command.Parameters["@file_revised_time"].Value = xml_file_revised_time[counter].InnerText;
									// The insert reopens the shared connection and closes and
									// disposes it again after each file.
									database_connection.Open();
									insert_file_command.ExecuteNonQuery();
									database_connection.Close();
									database_connection.Dispose();

									// Releasing the reference lets the possibly large byte array
									// be collected before the next file is fetched.
									downloaded_file = null;

									// The site link uses the method's own site_id. Its
									// file_site_id and file_id come from the reply through
									// sql_number, so a non-numeric value throws after the file row
									// is already inserted.
									execute_database_command("INSERT INTO bb_file_site (file_site_id, site_id, file_id) VALUES (" + 
									sql_number(xml_site_file_id[counter].InnerText) + ", " + 
									Convert.ToString(site_id) + ", " + 
									sql_number(xml_file_id[counter].InnerText) + ") ");

									//Also get any quote details
									if (xml_file_quote_id[counter].InnerText != "" && xml_file_quote_id[counter].InnerText != "0")
									{
										// A quote link is written only when <fq> is neither empty
										// nor "0". Its quote id, file id and email flag must all
										// pass sql_number.
										execute_database_command("INSERT INTO bb_file_quote (file_quote_id, quote_id, file_id, email_file_quote) VALUES (" + 
										sql_number(xml_file_quote_id[counter].InnerText) + ", " + 
										sql_number(xml_quote_id[counter].InnerText) + ", " + 
										sql_number(xml_file_id[counter].InnerText) + ", " + 
										sql_number(xml_file_quote_email[counter].InnerText) + ") ");
									}

									//Also get any job details
									if (xml_file_job_id[counter].InnerText != "" && xml_file_job_id[counter].InnerText != "0")
									{
										// A job link follows the same rule as the quote link, but
										// keyed on <fj>; one file can get both links.
										execute_database_command("INSERT INTO bb_file_job (file_job_id, job_id, file_id, email_file_job) VALUES (" + 
										sql_number(xml_file_job_id[counter].InnerText) + ", " + 
										sql_number(xml_job_id[counter].InnerText) + ", " + 
										sql_number(xml_file_id[counter].InnerText) + ", " + 
										sql_number(xml_file_job_email[counter].InnerText) + ") ");
									}
								}
							}
							catch (Exception GET_site_file_description_record_einit2)
							{
								// A failed entry is logged and the connection is closed, then the
								// loop continues with the next entry.
								Console.WriteLine("Error Inserting file " + GET_site_file_description_record_einit2);
								database_connection.Close();
							}
						}

						// One dot is appended for every server entry, skipped or not, after the
						// "(N Total Files) " prefix added before the loop, so progress can be read
						// from Syncronisation_Function_Status.
						Syncronisation_Function_Status += ".";
					}
				}
				catch (Exception GET_site_file_description_record_end9)
				{
					Console.WriteLine("Insert file description died " +  GET_site_file_description_record_end9);
					// Resetting counter makes a parse failure return 0; otherwise counter equals
					// the number of <si> elements when the loop ends.
					counter = 0;
				}
			}

			//Return the value
			return counter;
		}

		/// <summary>
		/// Fetches product sub required rows for a job and technician and upserts them locally. It
		/// always returns 0, whether or not anything was written.
		/// </summary>
		public static int GET_product_sub_required_records(string job_id, string technician_id)
		{
			//Function always returns 0
			string downloaded_data = "";
			string sql_statement = "";

			//Declare return data
			XmlDocument XmlDoc = new XmlDocument();

			//Get the data from the server
			try
			{
				string post_fields = "";
				post_fields += "&job_id=" + Convert.ToString(job_id);
				post_fields += "&technician_id=" + Convert.ToString(technician_id);
				// job_id and technician_id are strings, so they are posted exactly as given,
				// including an empty string.
				downloaded_data = SEND_cydelor_web_request("sync_product_sub_required_xml.php", post_fields, false);
			}
			catch (Exception GET_product_sub_required_records_end2)
			{
				Console.WriteLine(GET_product_sub_required_records_end2);
				downloaded_data = "";
			}

			// LoadXml of an empty reply throws here, so a failed request writes nothing and
			// returns 0.
			try
			{
				//Load xml data
				XmlDoc.LoadXml(downloaded_data);
				XmlNodeList xml_product_sub_required_id = XmlDoc.GetElementsByTagName("id");
				XmlNodeList xml_product_sub_id = XmlDoc.GetElementsByTagName("si");
				XmlNodeList xml_job_id = XmlDoc.GetElementsByTagName("ji");
				XmlNodeList xml_technician_id = XmlDoc.GetElementsByTagName("ti");
				XmlNodeList xml_quote_id = XmlDoc.GetElementsByTagName("qi");
				XmlNodeList xml_required_qty = XmlDoc.GetElementsByTagName("rq");
				XmlNodeList xml_picked_qty = XmlDoc.GetElementsByTagName("pq");
				XmlNodeList xml_returned_qty = XmlDoc.GetElementsByTagName("rt");
				XmlNodeList xml_product_sub_installed = XmlDoc.GetElementsByTagName("pi");
				XmlNodeList xml_product_sub_installed_description = XmlDoc.GetElementsByTagName("de");
				XmlNodeList xml_product_sub_required_created_date = XmlDoc.GetElementsByTagName("c1");
				XmlNodeList xml_product_sub_required_created_by = XmlDoc.GetElementsByTagName("c2");
				XmlNodeList xml_product_sub_required_created_time = XmlDoc.GetElementsByTagName("c3");
				XmlNodeList xml_product_sub_required_revised_date = XmlDoc.GetElementsByTagName("r1");
				XmlNodeList xml_product_sub_required_revised_by = XmlDoc.GetElementsByTagName("r2");
				XmlNodeList xml_product_sub_required_revised_time = XmlDoc.GetElementsByTagName("r3");

				//Wrap all the data into the table
				string[] commands = new string[xml_product_sub_required_id.Count];
				// Statements are only built in this loop. A record that fails sql_number or
				// Convert.ToInt32 throws out of the loop, so no statement in the batch runs.
				for (int counter = 0; counter < xml_product_sub_required_id.Count; counter = counter + 1)
				{
					// Existence is checked against the table as it is before the batch runs, so an
					// id that appears twice in one reply produces two INSERT statements.
					if (check_database_record_exists("bb_product_sub_required", "product_sub_required_id", "", Convert.ToInt32(xml_product_sub_required_id[counter].InnerText)) == 1)
					{
						// The UPDATE rewrites every column from the reply and resets
						// record_syncronise to 0. Quantities and times are written as quoted text
						// passed through check_sql_string.
						sql_statement = "UPDATE bb_product_sub_required SET " +
						"product_sub_id = " + sql_number(xml_product_sub_id[counter].InnerText) + ", " +
						"job_id = " + sql_number(xml_job_id[counter].InnerText) + ", " +
						"technician_id = " + sql_number(xml_technician_id[counter].InnerText) + ", " +
						"quote_id = " + sql_number(xml_quote_id[counter].InnerText) + ", " +
						"required_qty = '" + cydelor_module.check_sql_string(xml_required_qty[counter].InnerText) + "', " +
						"picked_qty = '" + cydelor_module.check_sql_string(xml_picked_qty[counter].InnerText) + "', " +
						"returned_qty = '" + cydelor_module.check_sql_string(xml_returned_qty[counter].InnerText) + "', " +
						"product_sub_installed = " + sql_number(xml_product_sub_installed[counter].InnerText) + ", " +
						"product_sub_installed_description = '" + cydelor_module.check_sql_string(xml_product_sub_installed_description[counter].InnerText) + "', " +
						"product_sub_required_created_date = " + sql_number(xml_product_sub_required_created_date[counter].InnerText) + ", " +
						"product_sub_required_created_by = " + sql_number(xml_product_sub_required_created_by[counter].InnerText) + ", " +
						"product_sub_required_created_time = '" + cydelor_module.check_sql_string(xml_product_sub_required_created_time[counter].InnerText) + "', " +
						"product_sub_required_revised_date = " + sql_number(xml_product_sub_required_revised_date[counter].InnerText) + ", " +
						"product_sub_required_revised_by = " + sql_number(xml_product_sub_required_revised_by[counter].InnerText) + ", " +
						"product_sub_required_revised_time = '" + cydelor_module.check_sql_string(xml_product_sub_required_revised_time[counter].InnerText) + "', " +
						"record_syncronise = 0 " +
						" WHERE product_sub_required_id = " + sql_number(xml_product_sub_required_id[counter].InnerText) + " ";
					}
					else
					{
						// The INSERT supplies the same columns as the UPDATE plus
						// product_sub_required_id, with record_syncronise set to 0.
						sql_statement = "INSERT INTO bb_product_sub_required " +
						"(product_sub_required_id, product_sub_id, job_id, quote_id, " + 
						" technician_id, required_qty, picked_qty, returned_qty, product_sub_installed," +
						" product_sub_installed_description, " +
						" product_sub_required_created_date, product_sub_required_created_by, " +
						" product_sub_required_created_time, " +
						" product_sub_required_revised_date, product_sub_required_revised_by, " +
						" product_sub_required_revised_time, record_syncronise) " +
						" VALUES (" + 
						sql_number(xml_product_sub_required_id[counter].InnerText) + ", " + 
						sql_number(xml_product_sub_id[counter].InnerText) + ", " + 
						sql_number(xml_job_id[counter].InnerText) + ", " + 
						sql_number(xml_quote_id[counter].InnerText) + ", " + 
						sql_number(xml_technician_id[counter].InnerText) + ", " + 
						sql_number(xml_required_qty[counter].InnerText) + ", " + 
						sql_number(xml_picked_qty[counter].InnerText) + ", " + 
						sql_number(xml_returned_qty[counter].InnerText) + ", " + 
						sql_number(xml_product_sub_installed[counter].InnerText) + ", '" + 
						cydelor_module.check_sql_string(xml_product_sub_installed_description[counter].InnerText) + "', " + 
						sql_number(xml_product_sub_required_created_date[counter].InnerText) + ", " + 
						sql_number(xml_product_sub_required_created_by[counter].InnerText) + ", '" + 
						cydelor_module.check_sql_string(xml_product_sub_required_created_time[counter].InnerText) + "', " + 
						sql_number(xml_product_sub_required_revised_date[counter].InnerText) + ", " + 
						sql_number(xml_product_sub_required_revised_by[counter].InnerText) + ", '" + 
						cydelor_module.check_sql_string(xml_product_sub_required_revised_time[counter].InnerText) + "', " + 
						" 0)";
					}
					// One statement per record, at the record's own index, so the array is full
					// when the loop completes.
					commands[counter] = sql_statement;
				}
				// All statements are handed over in one call after the loop, so the database sees
				// either the whole batch or, if building failed, none of it.
				execute_database_commands(commands);
			}
			catch (Exception GET_product_sub_required_records_end9)
			{
				Console.WriteLine("Insert Update product sub required died " +  GET_product_sub_required_records_end9);
			}

			//Return the value
			return 0;
		}

		/// <summary>
		/// Fetches product sub allocation rows for a job and technician and upserts them locally in
		/// a single batch. It always returns 0.
		/// </summary>
		public static int GET_product_sub_allocation_records(int job_id, int technician_id)
		{
			//Function always returns 0
			string downloaded_data = "";
			string sql_statement = "";

			//Declare return data
			XmlDocument XmlDoc = new XmlDocument();

			//Get the data from the server
			try
			{
				string post_fields = "";
				post_fields += "&job_id=" + Convert.ToString(job_id);
				post_fields += "&technician_id=" + Convert.ToString(technician_id);
				// Both ids are int here and posted in their decimal form, so 0 is sent as "0".
				downloaded_data = SEND_cydelor_web_request("sync_product_sub_allocation_xml.php", post_fields, false);
			}
			catch (Exception GET_product_sub_allocation_records_end2)
			{
				Console.WriteLine(GET_product_sub_allocation_records_end2);
				downloaded_data = "";
			}

			try
			{
				//Load xml data
				XmlDoc.LoadXml(downloaded_data);
				XmlNodeList xml_product_sub_allocation_id = XmlDoc.GetElementsByTagName("id");
				XmlNodeList xml_product_sub_id = XmlDoc.GetElementsByTagName("si");
				XmlNodeList xml_stock_adjustment_reason = XmlDoc.GetElementsByTagName("ar");
				XmlNodeList xml_stock_adjustment = XmlDoc.GetElementsByTagName("ad");
				XmlNodeList xml_required_adjustment = XmlDoc.GetElementsByTagName("ra");
				XmlNodeList xml_job_id = XmlDoc.GetElementsByTagName("ji");
				XmlNodeList xml_technician_id = XmlDoc.GetElementsByTagName("ti");
				XmlNodeList xml_purchase_id = XmlDoc.GetElementsByTagName("pi");
				XmlNodeList xml_stock_level_previous = XmlDoc.GetElementsByTagName("sp");
				XmlNodeList xml_stock_level_new = XmlDoc.GetElementsByTagName("sn");
				XmlNodeList xml_required_level_previous = XmlDoc.GetElementsByTagName("rp");
				XmlNodeList xml_required_level_new = XmlDoc.GetElementsByTagName("rn");
				XmlNodeList xml_product_sub_barcode = XmlDoc.GetElementsByTagName("bc");
				XmlNodeList xml_product_sub_allocation_created_date = XmlDoc.GetElementsByTagName("c1");
				XmlNodeList xml_product_sub_allocation_created_by = XmlDoc.GetElementsByTagName("c2");
				XmlNodeList xml_product_sub_allocation_created_time = XmlDoc.GetElementsByTagName("c3");
				XmlNodeList xml_product_sub_allocation_revised_date = XmlDoc.GetElementsByTagName("r1");
				XmlNodeList xml_product_sub_allocation_revised_by = XmlDoc.GetElementsByTagName("r2");
				XmlNodeList xml_product_sub_allocation_revised_time = XmlDoc.GetElementsByTagName("r3");

				//Wrap all the data into the table
				string[] commands = new string[xml_product_sub_allocation_id.Count];
				for (int counter = 0; counter < xml_product_sub_allocation_id.Count; counter = counter + 1)
				{
					// As in the required-records method, the check uses the table before this
					// batch runs, so each id is expected only once per reply.
					if (check_database_record_exists("bb_product_sub_allocation", "product_sub_allocation_id", "", Convert.ToInt32(xml_product_sub_allocation_id[counter].InnerText)) == 1)
					{
						// The UPDATE rewrites every column from the reply and sets
						// record_syncronise to 0. Only the adjustment reason, barcode and the two
						// times are quoted text; all other values must pass sql_number.
						sql_statement = "UPDATE bb_product_sub_allocation SET " + 
						"product_sub_id = " + sql_number(xml_product_sub_id[counter].InnerText) + ", " + 
						"stock_adjustment_reason = '" + cydelor_module.check_sql_string(xml_stock_adjustment_reason[counter].InnerText) + "', " + 
						"stock_adjustment = " + sql_number(xml_stock_adjustment[counter].InnerText) + ", " + 
						"required_adjustment = " + sql_number(xml_required_adjustment[counter].InnerText) + ", " + 
						"job_id = " + sql_number(xml_job_id[counter].InnerText) + ", " + 
						"purchase_id = " + sql_number(xml_purchase_id[counter].InnerText) + ", " + 
						"technician_id = " + sql_number(xml_technician_id[counter].InnerText) + ", " + 
						"stock_level_previous = " + sql_number(xml_stock_level_previous[counter].InnerText) + ", " + 
						"stock_level_new = " + sql_number(xml_stock_level_new[counter].InnerText) + ", " + 
						"required_level_previous = " + sql_number(xml_required_level_previous[counter].InnerText) + ", " + 
						"required_level_new = " + sql_number(xml_required_level_new[counter].InnerText) + ", " + 
						"product_sub_barcode = '" + cydelor_module.check_sql_string(xml_product_sub_barcode[counter].InnerText) + "', " + 
						"product_sub_allocation_created_date = " + sql_number(xml_product_sub_allocation_created_date[counter].InnerText) + ", " + 
						"product_sub_allocation_created_by = " + sql_number(xml_product_sub_allocation_created_by[counter].InnerText) + ", " + 
						"product_sub_allocation_created_time = '" + cydelor_module.check_sql_string(xml_product_sub_allocation_created_time[counter].InnerText) + "', " + 
						"product_sub_allocation_revised_date = " + sql_number(xml_product_sub_allocation_revised_date[counter].InnerText) + ", " + 
						"product_sub_allocation_revised_by = " + sql_number(xml_product_sub_allocation_revised_by[counter].InnerText) + ", " + 
						"product_sub_allocation_revised_time = '" + cydelor_module.check_sql_string(xml_product_sub_allocation_revised_time[counter].InnerText) + "', " + 
						"record_syncronise = 0 " +
						" WHERE product_sub_allocation_id = " + sql_number(xml_product_sub_allocation_id[counter].InnerText) + " ";
					}
					else
					{
						// The INSERT mirrors the UPDATE columns plus product_sub_allocation_id,
						// with record_syncronise set to 0.
						sql_statement = "INSERT INTO bb_product_sub_allocation " +
						"(product_sub_allocation_id, product_sub_id, stock_adjustment_reason, " + 
						" stock_adjustment, required_adjustment, job_id, " + 
						" purchase_id, technician_id, stock_level_previous, " + 
						" stock_level_new, required_level_previous, required_level_new, " + 
						" product_sub_barcode, " + 
						" product_sub_allocation_created_date, product_sub_allocation_created_by, " + 
						" product_sub_allocation_created_time, " + 
						" product_sub_allocation_revised_date, product_sub_allocation_revised_by, " + 
						" product_sub_allocation_revised_time, record_syncronise) " + 
						" VALUES (" + 
						sql_number(xml_product_sub_allocation_id[counter].InnerText) + ", " + 
						sql_number(xml_product_sub_id[counter].InnerText) + ", '" + 
						cydelor_module.check_sql_string(xml_stock_adjustment_reason[counter].InnerText) + "', " + 
						sql_number(xml_stock_adjustment[counter].InnerText) + ", " + 
						sql_number(xml_required_adjustment[counter].InnerText) + ", " + 
						sql_number(xml_job_id[counter].InnerText) + ", " + 
						sql_number(xml_purchase_id[counter].InnerText) + ", " + 
						sql_number(xml_technician_id[counter].InnerText) + ", " + 
						sql_number(xml_stock_level_previous[counter].InnerText) + ", " + 
						sql_number(xml_stock_level_new[counter].InnerText) + ", " + 
						sql_number(xml_required_level_previous[counter].InnerText) + ", " + 
						sql_number(xml_required_level_new[counter].InnerText) + ", '" + 
						cydelor_module.check_sql_string(xml_product_sub_barcode[counter].InnerText) + "', " + 
						sql_number(xml_product_sub_allocation_created_date[counter].InnerText) + ", " + 
						sql_number(xml_product_sub_allocation_created_by[counter].InnerText) + ", '" + 
						cydelor_module.check_sql_string(xml_product_sub_allocation_created_time[counter].InnerText) + "', " + 
						sql_number(xml_product_sub_allocation_revised_date[counter].InnerText) + ", " + 
						sql_number(xml_product_sub_allocation_revised_by[counter].InnerText) + ", '" + 
						cydelor_module.check_sql_string(xml_product_sub_allocation_revised_time[counter].InnerText) + "', " + 
						" 0)";
					}
					commands[counter] = sql_statement;
				}
				// Nothing is written until every record has produced a statement; one bad value in
				// any record drops the whole batch.
				execute_database_commands(commands);
			}
			catch (Exception GET_product_sub_allocation_records_end9)
			{
				Console.WriteLine("Insert Update product sub allocation died " +  GET_product_sub_allocation_records_end9);
			}

			//Return the value
			return 0;
		}

		/// <summary>
		/// Downloads quote text descriptions revised since the newest stored revision and replaces
		/// the matching local rows by deleting and re-inserting them. It always returns 0.
		/// </summary>
		public static int GET_quote_text_description_records()
		{
			//Function always returns 0
			string downloaded_data = "";
			string sql_statement = "";

			//Declare return data
			XmlDocument XmlDoc = new XmlDocument();

			//Get the data from the server
			string sync_date = "0";
			// obtain_max_record supplies the sync date for the request; the "0" assigned above is
			// always replaced by its result.
			sync_date = obtain_max_record("bb_quote_text_description", "quote_text_description_revised_date", -1);

			try
			{
				string post_fields = "";
				post_fields += "&sync_date=" + sync_date;
				// sync_date is appended as returned, without going through sql_number.
				downloaded_data = SEND_cydelor_web_request("quote_text_description_records_xml.php", post_fields, false);
			}
			catch (Exception GET_quote_text_description_records_end2)
			{
				Console.WriteLine(GET_quote_text_description_records_end2);
				downloaded_data = "";
			}


			try
			{
				//Load xml data
				XmlDoc.LoadXml(downloaded_data);
				XmlNodeList xml_quote_text_description_id = XmlDoc.GetElementsByTagName("id");
				XmlNodeList xml_quote_text_header_id = XmlDoc.GetElementsByTagName("hi");
				XmlNodeList xml_quote_text_description = XmlDoc.GetElementsByTagName("de");
				XmlNodeList xml_quote_text_description_name = XmlDoc.GetElementsByTagName("na");
				XmlNodeList xml_quote_text_description_created_date = XmlDoc.GetElementsByTagName("c1");
				XmlNodeList xml_quote_text_description_created_by = XmlDoc.GetElementsByTagName("c2");
				XmlNodeList xml_quote_text_description_revised_date = XmlDoc.GetElementsByTagName("r1");
				XmlNodeList xml_quote_text_description_revised_by = XmlDoc.GetElementsByTagName("r2");

				//Wrap all the data into the table
				string[] commands = new string[xml_quote_text_description_id.Count * 2];
				// The command array is twice the record count. Index counter holds the DELETE for
				// a record that already exists, and index Count + counter holds its INSERT. Every
				// DELETE therefore sits ahead of every INSERT in the batch.
				for (int counter = 0; counter < xml_quote_text_description_id.Count; counter = counter + 1)
				{
					//Always delete and re-insert
					if (check_database_record_exists("bb_quote_text_description", "quote_text_description_id", "", Convert.ToInt32(xml_quote_text_description_id[counter].InnerText)) == 1)
					{
						// The id is compared as a quoted literal; the value has already passed
						// sql_number. For records not found locally, this slot stays null. For
						// example, with 3 records where only index 1 exists, the array is [null,
						// DELETE 1, null, INSERT 0, INSERT 1, INSERT 2].
						sql_statement = "DELETE FROM bb_quote_text_description WHERE quote_text_description_id = '" + sql_number(xml_quote_text_description_id[counter].InnerText) + "'";
						commands[counter] = sql_statement;
					}

					//Insert
					sql_statement = "INSERT INTO bb_quote_text_description " +
					"(quote_text_description_id, quote_text_header_id, quote_text_description_name, quote_text_description, " + 
					" quote_text_description_created_date, quote_text_description_created_by, " + 
					" quote_text_description_revised_date, quote_text_description_revised_by, record_syncronise) " +
					" VALUES (" + 
					sql_number(xml_quote_text_description_id[counter].InnerText) + ", " + 
					sql_number(xml_quote_text_header_id[counter].InnerText) + ", '" + 
					cydelor_module.check_sql_string(xml_quote_text_description_name[counter].InnerText) + "', '" + 
					cydelor_module.check_sql_string(xml_quote_text_description[counter].InnerText) + "', " + 
					sql_number(xml_quote_text_description_created_date[counter].InnerText) + ", " + 
					sql_number(xml_quote_text_description_created_by[counter].InnerText) + ", " + 
					sql_number(xml_quote_text_description_revised_date[counter].InnerText) + ", " + 
					sql_number(xml_quote_text_description_revised_by[counter].InnerText) + ", " + 
					" 0)";
					// Writing inserts to the second half keeps them in reply order after all the
					// deletes.
					commands[xml_quote_text_description_id.Count + counter] = sql_statement;
				}
				// The whole array, null slots included, goes to execute_database_commands in one
				// call after the loop.
				execute_database_commands(commands);
			}
			catch (Exception GET_quote_text_description_records_end9)
			{
				// Any parse or conversion failure lands here before the batch runs, so the table
				// is left unchanged.
				Console.WriteLine("Insert Quote Text Description died " +  GET_quote_text_description_records_end9);
			}

			//Return the value
			return 0;
		}
	}
}
