/*
 * Downloads quotes, quote product links, job service sub-product links, invoice methods, and job
 * and generic schedules from the server as XML, writes them into the local SQLite database, and
 * then drives per-job and per-site follow-up downloads. Each XML downloader posts form-style
 * parameters through SEND_cydelor_web_request, reads parallel lists of short tag names by index,
 * builds one SQL string per row and passes the whole array to execute_database_commands. Values
 * are passed through check_sql_number or cydelor_module.check_sql_string before being spliced into
 * SQL, and every inserted or updated row is written with record_syncronise = 0. Progress is
 * published through the shared Syncronisation_Function_Status,
 * Syncronisation_Function_Current_Record and Syncronisation_Function_Total_Records fields. The two
 * local readers at the end select from bb_job_schedule and bb_job_description, so they only see
 * schedules that were already downloaded before they run.
 */
using Mono.Data.Sqlite;
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Xml;

namespace WelroTo
{
	public partial class cydelor_database_module
	{
		/// <summary>
		/// Produces a numeric SQL literal, or the bare word NULL, from XML text so that it can be
		/// concatenated into a statement without quotes. The text first goes through
		/// cydelor_module.check_sql_string and is trimmed, and that trimmed text is what gets
		/// returned. For example, " 42 " returns "42" and "1e3" returns "1e3", because
		/// NumberStyles.Float allows an exponent. An empty string returns "NULL", and so does
		/// "1,000", because Float does not allow thousands separators.
		/// </summary>
		private static string check_sql_number(string value)
		{
			string text = cydelor_module.check_sql_string(value).Trim();
			double number;
			// Invariant culture makes "2.5" parse the same way on every device locale. The NaN and
			// infinity checks are needed because TryParse accepts the invariant words for those
			// values, which are not valid numeric SQL literals, so such input falls through to
			// NULL.
			if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number) && !double.IsNaN(number) && !double.IsInfinity(number))
			{
				return text;
			}
			return "NULL";
		}

		/// <summary>
		/// Downloads the quotes for the start..end range and replaces their local copies, then
		/// fetches each quote's product links. It returns the number of quotes processed. It
		/// returns 0 if the response is empty, is not well-formed XML, or any step throws, because
		/// every failure lands in the catch below.
		/// </summary>
		public static int GET_bb_schedule_site_quote_description_RECORDS(int start_date, int end_date, int sync_person_id)
		{
			string post_data = "", sql = "";
			int record_count = 0;

			XmlDocument xml_document = new XmlDocument();
			try
			{
				post_data = "";
				post_data += "&start=" + Convert.ToString(start_date);
				post_data += "&end=" + Convert.ToString(end_date);

				// The server's reply replaces the request string. From here on, post_data holds
				// the XML body rather than the parameters.
				post_data = SEND_cydelor_web_request("sync_sales_roster_quotes_xml.php", post_data, false);
			}
			catch (Exception error)
			{
				Console.WriteLine(error);

				// Blanking the reply makes the LoadXml call below throw. The method therefore
				// drops into the second catch and returns 0 instead of working on a half-read
				// response.
				post_data = "";
			}
			try
			{
				xml_document.LoadXml(post_data);
				// Each tag is collected from the whole document in document order, so the nth
				// element of every list is taken to belong to the nth quote. If any list is
				// shorter than the id list, its indexer returns null and InnerText throws. That
				// abandons the batch before anything has been executed.
				var cbb_site_quote_description_id = xml_document.GetElementsByTagName("id");
				var cbb_site_quote_description_name = xml_document.GetElementsByTagName("qn");
				var cbb_site_quote_description_description = xml_document.GetElementsByTagName("qd");
				var cbb_site_quote_description_works = xml_document.GetElementsByTagName("wo");
				var cbb_site_quote_description_type = xml_document.GetElementsByTagName("qt");
				var cbb_site_quote_description_status = xml_document.GetElementsByTagName("qs");
				var cbb_site_quote_description_site_id = xml_document.GetElementsByTagName("si");
				var cbb_site_quote_description_amount = xml_document.GetElementsByTagName("qa");
				var cbb_site_quote_description_allocated_to = xml_document.GetElementsByTagName("al");
				var cbb_site_quote_description_expiry_date = xml_document.GetElementsByTagName("ex");
				var cbb_site_quote_description_sub_type = xml_document.GetElementsByTagName("st");
				var cbb_site_quote_description_conditions = xml_document.GetElementsByTagName("co");
				var cbb_site_quote_description_internal_notes = xml_document.GetElementsByTagName("in");
				var cbb_site_quote_description_job_id = xml_document.GetElementsByTagName("ji");
				var cbb_site_quote_description_estimated_hours = xml_document.GetElementsByTagName("jh");
				var cbb_site_quote_description_quote_source = xml_document.GetElementsByTagName("so");
				var cbb_site_quote_description_quote_catagory = xml_document.GetElementsByTagName("ca");
				var cbb_site_quote_description_to_email_quote = xml_document.GetElementsByTagName("te");
				var cbb_site_quote_description_quote_email_count = xml_document.GetElementsByTagName("ec");
				var cbb_site_quote_description_created_by = xml_document.GetElementsByTagName("c1");
				var cbb_site_quote_description_created_date = xml_document.GetElementsByTagName("c2");
				var cbb_site_quote_description_created_time = xml_document.GetElementsByTagName("c3");
				var cbb_site_quote_description_created_rep_time = xml_document.GetElementsByTagName("r1");
				var cbb_site_quote_description_created_rep_date = xml_document.GetElementsByTagName("r2");
				var cbb_site_quote_description_created_done_by = xml_document.GetElementsByTagName("r3");
				
				string[] sql_commands;

				// Each quote produces exactly three statements: two deletes and one insert. For
				// example, 4 quotes give a 12-slot array, and count ends at 12 with every slot
				// filled.
				sql_commands = new string[cbb_site_quote_description_id.Count * 3];

				record_count = 0;

				int count = 0;

				// This status string is overwritten on the first pass through the loop. It is only
				// seen when the response contains no quotes.
				Syncronisation_Function_Status = "Downloading " + Convert.ToString(cbb_site_quote_description_id.Count) + " Quotes\n\n";
				for (record_count = 0; record_count < cbb_site_quote_description_id.Count; record_count++)
				{
					Syncronisation_Function_Status = "Syncronising " + Convert.ToString(cbb_site_quote_description_id.Count) + " Quotes\n\nDownloading " + Convert.ToString(record_count) + 
					" of " + Convert.ToString(cbb_site_quote_description_id.Count) + " Quote Records \n(Quote ID " + cbb_site_quote_description_id[record_count].InnerText + ")";
					Syncronisation_Function_Current_Record = record_count;
					// Only local rows with record_syncronise = 0 are removed. Rows with any other
					// value are left in place alongside the new insert.
					sql = "DELETE FROM bb_site_quote_description" +
						" WHERE customer_quote_id = " + check_sql_number(cbb_site_quote_description_id[record_count].InnerText) +
						" AND record_syncronise = 0";
					Console.WriteLine("Adding SQL Command " + sql);
					sql_commands[count] = sql;
					count++;
					/* Remove Old Product Links */
					sql = "DELETE FROM bb_quote_product_link" +
						" WHERE quote_id = " + check_sql_number(cbb_site_quote_description_id[record_count].InnerText) + " AND record_syncronise = 0";
					Console.WriteLine("Adding SQL Command " + sql);
					sql_commands[count] = sql;
					count++;
					// The local rows for this quote are deleted just before this INSERT inside the
					// same batch, so after the batch runs each downloaded quote has one fresh
					// copy. The amount is stored as a quoted string, and the id, site, allocation,
					// expiry, job, email and hours fields are written as bare numbers or NULL.
					sql = "INSERT INTO bb_site_quote_description" +
						" (customer_quote_id, customer_quote_name, customer_quote_description," +
						" customer_quote_works, customer_quote_type, customer_quote_status," +
						" customer_quote_site_id, customer_quote_amount, customer_quote_allocated_to," +
						" customer_quote_expiry_date, customer_quote_sub_type, customer_quote_conditions," +
						" customer_quote_internal_notes, job_id, quote_source," +
						" quote_catagory, to_email_quote, quote_email_count, job_estimated_hours," +
						" record_syncronise, customer_quote_created_by, customer_quote_created_date, customer_quote_created_time," +
						" customer_quote_revised_time, customer_quote_revised_by, customer_quote_revised_date)" +
						" VALUES (" + check_sql_number(cbb_site_quote_description_id[record_count].InnerText) + ", '" + cydelor_module.check_sql_string(cbb_site_quote_description_name[record_count].InnerText) + "', '" + cydelor_module.check_sql_string(cbb_site_quote_description_description[record_count].InnerText) +
						"', '" + cydelor_module.check_sql_string(cbb_site_quote_description_works[record_count].InnerText) + "', '" + cydelor_module.check_sql_string(cbb_site_quote_description_type[record_count].InnerText) + "', '" + cydelor_module.check_sql_string(cbb_site_quote_description_status[record_count].InnerText) +
					    "', " + check_sql_number(cbb_site_quote_description_site_id[record_count].InnerText) + ", '" + cydelor_module.check_sql_string(cbb_site_quote_description_amount[record_count].InnerText) + "', " + check_sql_number(cbb_site_quote_description_allocated_to[record_count].InnerText) +
						", " + check_sql_number(cbb_site_quote_description_expiry_date[record_count].InnerText) + ", '" + cydelor_module.check_sql_string(cbb_site_quote_description_sub_type[record_count].InnerText) + "', '" + cydelor_module.check_sql_string(cbb_site_quote_description_conditions[record_count].InnerText) +
						 "', '" + cydelor_module.check_sql_string(cbb_site_quote_description_internal_notes[record_count].InnerText) + "', " + check_sql_number(cbb_site_quote_description_job_id[record_count].InnerText) + ", '" + cydelor_module.check_sql_string(cbb_site_quote_description_quote_source[record_count].InnerText) +
						"', '" + cydelor_module.check_sql_string(cbb_site_quote_description_quote_catagory[record_count].InnerText) + "', " + check_sql_number(cbb_site_quote_description_to_email_quote[record_count].InnerText) + ", " + check_sql_number(cbb_site_quote_description_quote_email_count[record_count].InnerText) +
						", " + check_sql_number(cbb_site_quote_description_estimated_hours[record_count].InnerText) + ", 0, " + check_sql_number(cbb_site_quote_description_created_date[record_count].InnerText) + ", " + check_sql_number(cbb_site_quote_description_created_by[record_count].InnerText) +
						", '" + cydelor_module.check_sql_string(cbb_site_quote_description_created_time[record_count].InnerText) + "', '" + cydelor_module.check_sql_string(cbb_site_quote_description_created_done_by[record_count].InnerText) + "', " + check_sql_number(cbb_site_quote_description_created_rep_date[record_count].InnerText) +
						", " + check_sql_number(cbb_site_quote_description_created_rep_time[record_count].InnerText) + ") ";
					sql_commands[count] = sql;
					count++;
				}
				// All statements are collected first and executed in one call. As a result, an
				// exception while building any row means none of the deletes or inserts for this
				// response are applied.
				execute_database_commands(sql_commands);

				// Product links are fetched only after the batch has run. The batch has already
				// removed this quote's unsynchronised links, so GET_bb_quote_product_link_RECORDS
				// can insert without duplicating them. Convert.ToInt32 throws on a non-integer id;
				// after the batch has run, such an exception still resets the result to 0.
				for (record_count = 0; record_count < cbb_site_quote_description_id.Count; record_count++)
				{
					GET_bb_quote_product_link_RECORDS(0, Convert.ToInt32(cbb_site_quote_description_id[record_count].InnerText));

					Syncronisation_Function_Status = "Syncronising " + Convert.ToString(cbb_site_quote_description_id.Count) + " Quotes\n\nDownloading " + Convert.ToString(record_count) +
					" of " + Convert.ToString(cbb_site_quote_description_id.Count) + " Quote Product Link Tables \n(Quote ID " + cbb_site_quote_description_id[record_count].InnerText + ")";
					Syncronisation_Function_Current_Record = record_count;
				}
				}
			catch (Exception error)
			{
				Console.WriteLine(error);

				// A failure at any point reports 0 even if some statements or link downloads have
				// already completed.
				record_count = 0;
			}
					// When there is no failure, this holds the loop's final value, which is the
					// number of quote ids in the response.
					return record_count;
		}

		/// <summary>
		/// Downloads the product links for one quote and inserts them as new rows. It deletes
		/// nothing itself; both callers in this file delete the quote's unsynchronised links first,
		/// which is why plain INSERTs are enough. It returns the number of links inserted, or 0 on
		/// any failure, including an empty or malformed reply.
		/// </summary>
		public static int GET_bb_quote_product_link_RECORDS(int quote_sync_date, int quote_id)
		{
			string post_data = "", sql = "";
			int record_count = 0;

			XmlDocument xml_document = new XmlDocument();
			try
			{
				post_data = "";
				post_data += "&start=" + Convert.ToString(quote_sync_date);
				post_data += "&quote_id=" + Convert.ToString(quote_id);

				post_data = SEND_cydelor_web_request("sync_quote_product_link_records_xml.php", post_data, false);
			}
			catch (Exception error)
			{
				Console.WriteLine(error);

				post_data = "";
			}
			try
			{
				xml_document.LoadXml(post_data);
				var cbb_quote_product_link_id = xml_document.GetElementsByTagName("id");
				var cbb_quote_product_link_quote_id = xml_document.GetElementsByTagName("qi");
				var cbb_quote_product_link_product_id = xml_document.GetElementsByTagName("pi");
				var cbb_quote_product_link_qty = xml_document.GetElementsByTagName("qt");
				var cbb_quote_product_link_price = xml_document.GetElementsByTagName("pr");
				var cbb_quote_product_link_label = xml_document.GetElementsByTagName("la");
				var cbb_quote_product_link_created_by = xml_document.GetElementsByTagName("c1");
				var cbb_quote_product_link_created_date = xml_document.GetElementsByTagName("c2");
				var cbb_quote_product_link_revised_by = xml_document.GetElementsByTagName("r1");
				var cbb_quote_product_link_revised_date = xml_document.GetElementsByTagName("r2");

				string[] sql_commands;

				// The array holds one INSERT per returned link. An empty response gives an empty
				// array, which is still passed to execute_database_commands.
				sql_commands = new string[cbb_quote_product_link_id.Count];

				record_count = 0;

				int count = 0;

				for (record_count = 0; record_count < cbb_quote_product_link_id.Count; record_count++)
				{
					// Quantity, price and label are written as quoted strings. The ids and the
					// created/revised values are bare numbers or NULL through check_sql_number.
					sql = "INSERT INTO bb_quote_product_link" +
						" (quote_product_id, quote_id, product_id," +
					" quote_product_qty, quote_product_price, quote_product_label," +
					" record_syncronise, quote_product_created_by, quote_product_created_date," +
					" quote_product_revised_by, quote_product_revised_date)" +
						" VALUES (" + check_sql_number(cbb_quote_product_link_id[record_count].InnerText) + ", " + check_sql_number(cbb_quote_product_link_quote_id[record_count].InnerText) + ", " + check_sql_number(cbb_quote_product_link_product_id[record_count].InnerText) +
					", '" + cydelor_module.check_sql_string(cbb_quote_product_link_qty[record_count].InnerText) + "', '" + cydelor_module.check_sql_string(cbb_quote_product_link_price[record_count].InnerText) + "', '" + cydelor_module.check_sql_string(cbb_quote_product_link_label[record_count].InnerText) +
					"', 0, " + check_sql_number(cbb_quote_product_link_created_date[record_count].InnerText) + ", " + check_sql_number(cbb_quote_product_link_created_by[record_count].InnerText) +
					 ", " + check_sql_number(cbb_quote_product_link_revised_date[record_count].InnerText) + ", " + check_sql_number(cbb_quote_product_link_revised_by[record_count].InnerText) + ") ";
					sql_commands[count] = sql;
					count++;
				}
				// This is reached only if every row was built. A missing tag on any row makes the
				// indexer return null, which throws and skips the whole batch.
				execute_database_commands(sql_commands);
			}
			catch (Exception error)
			{
				Console.WriteLine(error);

				record_count = 0;
			}

			return record_count;
		}

		/// <summary>
		/// Downloads the service sub-product links for one job and inserts them. Like the quote
		/// link downloader, it only inserts; GET_job_description_schedule_records removes the job's
		/// unsynchronised rows just before calling it. The tag names match the quote link feed
		/// except that "ji" carries the job id where "qi" carries the quote id there. It returns
		/// the row count, or 0 on failure.
		/// </summary>
		public static int GET_bb_job_service_sub_product_link_RECORDS(int job_sync_date, int job_id)
		{
			string post_data = "", sql = "";
			int record_count = 0;

			XmlDocument xml_document = new XmlDocument();
			try
			{
				post_data = "";
				post_data += "&start=" + Convert.ToString(job_sync_date);
				post_data += "&job_id=" + Convert.ToString(job_id);

				post_data = SEND_cydelor_web_request("sync_job_service_sub_product_link_records_xml.php", post_data, false);
			}
			catch (Exception error)
			{
				Console.WriteLine(error);

				post_data = "";
			}
			try
			{
				xml_document.LoadXml(post_data);
				var cbb_job_service_sub_product_link_id = xml_document.GetElementsByTagName("id");
				var cbb_job_service_sub_product_link_job_id = xml_document.GetElementsByTagName("ji");
				var cbb_job_service_sub_product_link_product_id = xml_document.GetElementsByTagName("pi");
				var cbb_job_service_sub_product_link_qty = xml_document.GetElementsByTagName("qt");
				var cbb_job_service_sub_product_link_price = xml_document.GetElementsByTagName("pr");
				var cbb_job_service_sub_product_link_label = xml_document.GetElementsByTagName("la");
				var cbb_job_service_sub_product_link_created_by = xml_document.GetElementsByTagName("c1");
				var cbb_job_service_sub_product_link_created_date = xml_document.GetElementsByTagName("c2");
				var cbb_job_service_sub_product_link_revised_by = xml_document.GetElementsByTagName("r1");
				var cbb_job_service_sub_product_link_revised_date = xml_document.GetElementsByTagName("r2");

				string[] sql_commands;

				// One INSERT per returned link, so the array length equals the number of "id"
				// elements.
				sql_commands = new string[cbb_job_service_sub_product_link_id.Count];

				record_count = 0;

				int count = 0;

				for (record_count = 0; record_count < cbb_job_service_sub_product_link_id.Count; record_count++)
				{
					// The XML product id goes into the sub_product_id column. Quantity, price and
					// label are quoted text; the other values are numeric literals or NULL.
					sql = "INSERT INTO bb_job_service_sub_product_link" +
						" (job_service_sub_product_id, job_id, sub_product_id," +
					" job_service_sub_product_qty, job_service_sub_product_price, job_service_sub_product_label," +
					" record_syncronise, job_service_sub_product_created_by, job_service_sub_product_created_date," +
					" job_service_sub_product_revised_by, job_service_sub_product_revised_date)" +
						" VALUES (" + check_sql_number(cbb_job_service_sub_product_link_id[record_count].InnerText) + ", " + check_sql_number(cbb_job_service_sub_product_link_job_id[record_count].InnerText) + ", " + check_sql_number(cbb_job_service_sub_product_link_product_id[record_count].InnerText) +
					", '" + cydelor_module.check_sql_string(cbb_job_service_sub_product_link_qty[record_count].InnerText) + "', '" + cydelor_module.check_sql_string(cbb_job_service_sub_product_link_price[record_count].InnerText) + "', '" + cydelor_module.check_sql_string(cbb_job_service_sub_product_link_label[record_count].InnerText) +
					"', 0, " + check_sql_number(cbb_job_service_sub_product_link_created_date[record_count].InnerText) + ", " + check_sql_number(cbb_job_service_sub_product_link_created_by[record_count].InnerText) +
					 ", " + check_sql_number(cbb_job_service_sub_product_link_revised_date[record_count].InnerText) + ", " + check_sql_number(cbb_job_service_sub_product_link_revised_by[record_count].InnerText) + ") ";
					sql_commands[count] = sql;
					count++;
				}
				// All inserts for this job are applied in one call once every row string has been
				// built.
				execute_database_commands(sql_commands);
			}
			catch (Exception error)
			{
				Console.WriteLine(error);

				record_count = 0;
			}

			return record_count;
		}

		/// <summary>
		/// Downloads invoice methods filtered by any mix of quote, job and site id, and inserts
		/// them. The only caller in this file passes site_id 0 after deleting the unsynchronised
		/// rows that match the quote or job. It returns the number of rows inserted, or 0 on any
		/// failure.
		/// </summary>
		public static int GET_bb_quote_invoice_methods_RECORDS(int quote_id, int job_id, int site_id)
		{
			string post_data = "", sql = "";
			int record_count = 0;

			XmlDocument xml_document = new XmlDocument();
			try
			{
				post_data = "";
				post_data += "&quote_id=" + Convert.ToString(quote_id);
				post_data += "&job_id=" + Convert.ToString(job_id);
				post_data += "&site_id=" + Convert.ToString(site_id);

				// All three filters are always sent, including zero values. How zero is
				// interpreted is up to the server.
				post_data = SEND_cydelor_web_request("sync_quote_payment_method_records_xml.php", post_data, false);
			}
			catch (Exception error)
			{
				Console.WriteLine(error);

				post_data = "";
			}
			try
			{
				xml_document.LoadXml(post_data);
				var cbb_quote_invoice_methods_id = xml_document.GetElementsByTagName("id");
				var cbb_quote_invoice_methods_quote_id = xml_document.GetElementsByTagName("qi");
				var cbb_quote_invoice_methods_site_id = xml_document.GetElementsByTagName("si");
				var cbb_quote_invoice_methods_job_id = xml_document.GetElementsByTagName("ji");
				var cbb_quote_invoice_methods_invoice_type = xml_document.GetElementsByTagName("it");
				var cbb_quote_invoice_methods_name = xml_document.GetElementsByTagName("pn");
				var cbb_quote_invoice_methods_pay_immediately = xml_document.GetElementsByTagName("ip");
				var cbb_quote_invoice_methods_payment_site_id = xml_document.GetElementsByTagName("ps");
				var cbb_quote_invoice_methods_enabled = xml_document.GetElementsByTagName("me");
				var cbb_quote_invoice_methods_created_by = xml_document.GetElementsByTagName("c1");
				var cbb_quote_invoice_methods_created_date = xml_document.GetElementsByTagName("c2");
				var cbb_quote_invoice_methods_revised_by = xml_document.GetElementsByTagName("r1");
				var cbb_quote_invoice_methods_revised_date = xml_document.GetElementsByTagName("r2");

				string[] sql_commands;

				// The array is sized to the number of "id" elements, giving one INSERT per invoice
				// method.
				sql_commands = new string[cbb_quote_invoice_methods_id.Count];

				record_count = 0;

				int count = 0;

				for (record_count = 0; record_count < cbb_quote_invoice_methods_id.Count; record_count++)
				{
					// Unlike the link tables, invoice type, immediate payment and enabled are
					// written as numbers through check_sql_number. Only pay_by_name is quoted
					// text.
					sql = "INSERT INTO bb_quote_invoice_methods" +
						" (invoice_type_id, quote_id, site_id," +
						" job_id, invoice_type, pay_by_name," +
						" immediate_payment, payment_site_id, invoice_method_enabled," +
						" record_syncronise, invoice_method_created_by, invoice_method_created_date," +
						" invoice_method_revised_by, invoice_method_revised_date)" +
						" VALUES (" + check_sql_number(cbb_quote_invoice_methods_id[record_count].InnerText) + ", " + check_sql_number(cbb_quote_invoice_methods_quote_id[record_count].InnerText) + ", " + check_sql_number(cbb_quote_invoice_methods_site_id[record_count].InnerText) +
						", " + check_sql_number(cbb_quote_invoice_methods_job_id[record_count].InnerText) + ", " + check_sql_number(cbb_quote_invoice_methods_invoice_type[record_count].InnerText) + ", '" + cydelor_module.check_sql_string(cbb_quote_invoice_methods_name[record_count].InnerText) +
					"', " + check_sql_number(cbb_quote_invoice_methods_pay_immediately[record_count].InnerText) + ", " + check_sql_number(cbb_quote_invoice_methods_payment_site_id[record_count].InnerText) + ", " + check_sql_number(cbb_quote_invoice_methods_enabled[record_count].InnerText) +
					", 0, " + check_sql_number(cbb_quote_invoice_methods_created_date[record_count].InnerText) + ", " + check_sql_number(cbb_quote_invoice_methods_created_by[record_count].InnerText) +
					 ", " + check_sql_number(cbb_quote_invoice_methods_revised_date[record_count].InnerText) + ", " + check_sql_number(cbb_quote_invoice_methods_revised_by[record_count].InnerText) + ") ";
					sql_commands[count] = sql;
					count++;
				}
				// The batch runs only after every row has been built without an exception.
				execute_database_commands(sql_commands);
			}
			catch (Exception error)
			{
				Console.WriteLine(error);

				record_count = 0;
			}

			return record_count;
		}

		/// <summary>
		/// Refreshes the local job schedules for start..end and then fetches the staff for each
		/// schedule. It does nothing and returns 0 if either date is 0. Otherwise it returns the
		/// number of schedules in the response, or 0 when the response cannot be parsed or a step
		/// throws.
		/// </summary>
		public static int GET_job_schedule_records(int start_date, int end_date, int sync_person_id)
		{
			string post_data = "", sql = "";
			int record_count = 0;

			XmlDocument job_xml_document = new XmlDocument();

			if (start_date != 0 && end_date != 0)
			{
				// The clearing delete runs before the download and is not undone if the download
				// fails. A failed request therefore leaves the range empty locally. Only schedules
				// lying wholly inside the range are removed; for a range 100..200, a row running
				// 90..150 survives and is handled by the existence check below.
				sql = "DELETE FROM bb_job_schedule" +
					" WHERE job_schedule_start_date >= " + Convert.ToString(start_date) +
					" AND job_schedule_end_date <= " + Convert.ToString(end_date);
				// This delete removes rows whatever their record_syncronise value, unlike the
				// quote sync, which spares rows whose value is not 0.
				execute_database_command(sql);
				try
				{
					post_data = "";
					post_data += "&start=" + Convert.ToString(start_date);
					post_data += "&end=" + Convert.ToString(end_date);
					post_data += "&person_id=" + Convert.ToString(sync_person_id);

					post_data = SEND_cydelor_web_request("sync_job_roster_xml.php", post_data, false);
				}
				catch (Exception error)
				{
					Console.WriteLine(error);

					post_data = "";
				}
				try
				{
					job_xml_document.LoadXml(post_data);
					var cbb_job_schedule_id = job_xml_document.GetElementsByTagName("id");
					var cbb_job_schedule_job_id = job_xml_document.GetElementsByTagName("ji");
					var cbb_job_schedule_job_status = job_xml_document.GetElementsByTagName("js");
					var cbb_job_schedule_start_date = job_xml_document.GetElementsByTagName("sd");
					var cbb_job_schedule_start_time = job_xml_document.GetElementsByTagName("st");
					var cbb_job_schedule_end_date = job_xml_document.GetElementsByTagName("ed");
					var cbb_job_schedule_end_time = job_xml_document.GetElementsByTagName("et");
					var cbb_job_schedule_confirmed = job_xml_document.GetElementsByTagName("rf");
					var cbb_job_schedule_description = job_xml_document.GetElementsByTagName("rd");
					var cbb_job_schedule_created_by = job_xml_document.GetElementsByTagName("c1");
					var cbb_job_schedule_created_date = job_xml_document.GetElementsByTagName("c2");
					var cbb_job_schedule_revised_by = job_xml_document.GetElementsByTagName("r1");
					var cbb_job_schedule_revised_date = job_xml_document.GetElementsByTagName("r2");

					string[] sql_commands;

					sql_commands = new string[cbb_job_schedule_id.Count];

					record_count = 0;

					for (record_count = 0; record_count < cbb_job_schedule_id.Count; record_count++)
					{
						// Existence is checked against the table as it stands before the batch
						// runs. A schedule that survived the range delete therefore gets an
						// UPDATE, and a new one gets an INSERT. If the same id appears twice in
						// one response and is not yet stored, both copies become INSERTs.
						// Convert.ToInt32 throws on a non-integer id, which aborts the batch.
						if (check_database_record_exists("bb_job_schedule", "job_schedule_id", "", Convert.ToInt32(cbb_job_schedule_id[record_count].InnerText)) == 0)
						{
							// A new schedule is written with record_syncronise = 0. Start and end
							// times are quoted text; the dates and the confirmed flag are bare
							// numbers or NULL.
							sql = "INSERT INTO bb_job_schedule" +
								" (job_schedule_id, job_id, job_schedule_start_date, job_schedule_start_time," +
								" job_schedule_end_date, job_schedule_end_time, job_schedule_confirmed," +
								" job_schedule_description, record_syncronise, job_schedule_created_by," +
								" job_schedule_created_date, job_schedule_revised_by, job_schedule_revised_date)" +
								" VALUES (" + check_sql_number(cbb_job_schedule_id[record_count].InnerText) + ", " + check_sql_number(cbb_job_schedule_job_id[record_count].InnerText) + ", " + check_sql_number(cbb_job_schedule_start_date[record_count].InnerText) + ", '" + cydelor_module.check_sql_string(cbb_job_schedule_start_time[record_count].InnerText) +
							"', " + check_sql_number(cbb_job_schedule_end_date[record_count].InnerText) + ", '" + cydelor_module.check_sql_string(cbb_job_schedule_end_time[record_count].InnerText) + "', " + check_sql_number(cbb_job_schedule_confirmed[record_count].InnerText) +
							", '" + cydelor_module.check_sql_string(cbb_job_schedule_description[record_count].InnerText) + "', 0, " + check_sql_number(cbb_job_schedule_created_date[record_count].InnerText) + ", " + check_sql_number(cbb_job_schedule_created_by[record_count].InnerText) +
							", " + check_sql_number(cbb_job_schedule_revised_date[record_count].InnerText) + ", " + check_sql_number(cbb_job_schedule_revised_by[record_count].InnerText) + ") ";
						}
						else
						{
							// An existing row is overwritten in place, keyed by job_schedule_id,
							// and its record_syncronise is reset to 0.
							sql = "UPDATE bb_job_schedule" +
							" SET job_schedule_id=" + check_sql_number(cbb_job_schedule_id[record_count].InnerText) + ", job_id=" + check_sql_number(cbb_job_schedule_job_id[record_count].InnerText) + ", job_schedule_start_date=" + check_sql_number(cbb_job_schedule_start_date[record_count].InnerText) + ", job_schedule_start_time='" + cydelor_module.check_sql_string(cbb_job_schedule_start_time[record_count].InnerText) +
							"', job_schedule_end_date=" + check_sql_number(cbb_job_schedule_end_date[record_count].InnerText) + ",  job_schedule_end_time='" + cydelor_module.check_sql_string(cbb_job_schedule_end_time[record_count].InnerText) + "',  job_schedule_confirmed=" + check_sql_number(cbb_job_schedule_confirmed[record_count].InnerText) +
							",  job_schedule_description='" + cydelor_module.check_sql_string(cbb_job_schedule_description[record_count].InnerText) + "',  record_syncronise=0, job_schedule_revised_by=" + check_sql_number(cbb_job_schedule_revised_date[record_count].InnerText) + ", job_schedule_revised_date=" + check_sql_number(cbb_job_schedule_revised_by[record_count].InnerText) +
							" WHERE job_schedule_id=" + check_sql_number(cbb_job_schedule_id[record_count].InnerText);
						}
						
					
						// The loop index doubles as the array slot because every schedule yields
						// exactly one statement.
						sql_commands[record_count] = sql;
					}
					execute_database_commands(sql_commands);

					// record_count is reset and counted up again over the same ids. When the loop
					// finishes it equals the schedule count, which is the value returned.
					record_count = 0;
					while (record_count < cbb_job_schedule_id.Count)
					{
						// Employee records are fetched only after the schedule batch has been
						// executed, one call per downloaded schedule id.
						GET_job_schedule_employee_records(Convert.ToInt32(cbb_job_schedule_id[record_count].InnerText));
						record_count++;
					}
				}
				catch (Exception error)
				{
					Console.WriteLine(error);

					record_count = 0;
				}
			}
			return record_count;
		}

		/// <summary>
		/// Does the same job as the job schedule refresh, but for bb_generic_schedule, whose rows
		/// carry a site id instead of a job id, and then fetches each schedule's staff. It returns
		/// 0 without touching the database when either date is 0. Otherwise it returns the number
		/// of schedules downloaded, or 0 on failure.
		/// </summary>
		public static int GET_generic_schedule_records(int start_date, int end_date, int sync_person_id)
		{
			string post_data = "", sql = "";
			int record_count = 0;

			XmlDocument job_xml_document = new XmlDocument();

			if (start_date != 0 && end_date != 0)
			{
				// Rows lying wholly within start..end are removed whatever their sync flag, before
				// any download. If the request then fails, the range stays empty.
				sql = "DELETE FROM bb_generic_schedule" +
					" WHERE generic_schedule_start_date >= " + Convert.ToString(start_date) +
					" AND generic_schedule_end_date <= " + Convert.ToString(end_date);
				execute_database_command(sql);
				try
				{
					post_data = "";
					post_data += "&start=" + Convert.ToString(start_date);
					post_data += "&end=" + Convert.ToString(end_date);
					post_data += "&person_id=" + Convert.ToString(sync_person_id);

					post_data = SEND_cydelor_web_request("sync_generic_roster_xml.php", post_data, false);
				}
				catch (Exception error)
				{
					Console.WriteLine(error);

					post_data = "";
				}
				try
				{
					job_xml_document.LoadXml(post_data);
					var cbb_generic_schedule_id = job_xml_document.GetElementsByTagName("id");
					var cbb_generic_schedule_site_id = job_xml_document.GetElementsByTagName("si");
					var cbb_generic_schedule_start_date = job_xml_document.GetElementsByTagName("sd");
					var cbb_generic_schedule_start_time = job_xml_document.GetElementsByTagName("st");
					var cbb_generic_schedule_end_date = job_xml_document.GetElementsByTagName("ed");
					var cbb_generic_schedule_end_time = job_xml_document.GetElementsByTagName("et");
					var cbb_generic_schedule_confirmed = job_xml_document.GetElementsByTagName("rf");
					var cbb_generic_schedule_description = job_xml_document.GetElementsByTagName("rd");
					var cbb_generic_schedule_created_by = job_xml_document.GetElementsByTagName("c1");
					var cbb_generic_schedule_created_date = job_xml_document.GetElementsByTagName("c2");
					var cbb_generic_schedule_revised_by = job_xml_document.GetElementsByTagName("r1");
					var cbb_generic_schedule_revised_date = job_xml_document.GetElementsByTagName("r2");

					string[] sql_commands;

					sql_commands = new string[cbb_generic_schedule_id.Count];

					record_count = 0;

					for (record_count = 0; record_count < cbb_generic_schedule_id.Count; record_count++)
					{
						// This is decided against the table before the batch runs. Rows that
						// survived the range delete are updated, and new ids are inserted.
						if (check_database_record_exists("bb_generic_schedule", "generic_schedule_id", "", Convert.ToInt32(cbb_generic_schedule_id[record_count].InnerText)) == 0)
						{
							// New generic schedules get record_syncronise = 0. The times and
							// description are quoted text; the ids, dates and confirmed flag are
							// numeric or NULL.
							sql = "INSERT INTO bb_generic_schedule" +
								" (generic_schedule_id, site_id, generic_schedule_start_date, generic_schedule_start_time," +
								" generic_schedule_end_date, generic_schedule_end_time, generic_schedule_confirmed," +
								" generic_schedule_description, record_syncronise, generic_schedule_created_by," +
								" generic_schedule_created_date, generic_schedule_revised_by, generic_schedule_revised_date)" +
								" VALUES (" + check_sql_number(cbb_generic_schedule_id[record_count].InnerText) + ", " + check_sql_number(cbb_generic_schedule_site_id[record_count].InnerText) + ", " + check_sql_number(cbb_generic_schedule_start_date[record_count].InnerText) + ", '" + cydelor_module.check_sql_string(cbb_generic_schedule_start_time[record_count].InnerText) +
							"', " + check_sql_number(cbb_generic_schedule_end_date[record_count].InnerText) + ", '" + cydelor_module.check_sql_string(cbb_generic_schedule_end_time[record_count].InnerText) + "', " + check_sql_number(cbb_generic_schedule_confirmed[record_count].InnerText) +
							", '" + cydelor_module.check_sql_string(cbb_generic_schedule_description[record_count].InnerText) + "', 0, " + check_sql_number(cbb_generic_schedule_created_date[record_count].InnerText) + ", " + check_sql_number(cbb_generic_schedule_created_by[record_count].InnerText) +
							", " + check_sql_number(cbb_generic_schedule_revised_date[record_count].InnerText) + ", " + check_sql_number(cbb_generic_schedule_revised_by[record_count].InnerText) + ") ";
						}
						else
						{
							// An existing row is rewritten in place, keyed by generic_schedule_id,
							// and marked record_syncronise = 0.
							sql = "UPDATE bb_generic_schedule" +
							" SET generic_schedule_id=" + check_sql_number(cbb_generic_schedule_id[record_count].InnerText) + ", site_id=" + check_sql_number(cbb_generic_schedule_site_id[record_count].InnerText) + ", generic_schedule_start_date=" + check_sql_number(cbb_generic_schedule_start_date[record_count].InnerText) + ", generic_schedule_start_time='" + cydelor_module.check_sql_string(cbb_generic_schedule_start_time[record_count].InnerText) +
							"', generic_schedule_end_date=" + check_sql_number(cbb_generic_schedule_end_date[record_count].InnerText) + ",  generic_schedule_end_time='" + cydelor_module.check_sql_string(cbb_generic_schedule_end_time[record_count].InnerText) + "',  generic_schedule_confirmed=" + check_sql_number(cbb_generic_schedule_confirmed[record_count].InnerText) +
							",  generic_schedule_description='" + cydelor_module.check_sql_string(cbb_generic_schedule_description[record_count].InnerText) + "',  record_syncronise=0, generic_schedule_revised_by=" + check_sql_number(cbb_generic_schedule_revised_date[record_count].InnerText) + ", generic_schedule_revised_date=" + check_sql_number(cbb_generic_schedule_revised_by[record_count].InnerText) +
							" WHERE generic_schedule_id=" + check_sql_number(cbb_generic_schedule_id[record_count].InnerText);
						}


						// There is exactly one statement per schedule, so the loop index is used
						// as the slot.
						sql_commands[record_count] = sql;
					}
					// All inserts and updates for this response are executed together.
					execute_database_commands(sql_commands);

					record_count = 0;
					while (record_count < cbb_generic_schedule_id.Count)
					{
						// Staff for each generic schedule are downloaded only after the schedules
						// themselves are stored.
						GET_generic_schedule_employee_records(Convert.ToInt32(cbb_generic_schedule_id[record_count].InnerText));
						record_count++;
					}
				}
				catch (Exception error)
				{
					Console.WriteLine(error);

					record_count = 0;
				}
			}
			return record_count;
		}

		/// <summary>
		/// For every distinct job scheduled locally within start..end, downloads the job, its quote
		/// items, follow-up notes, issue details, invoice methods, service sub-products, picked
		/// items and required items. It reads bb_job_schedule, so it only sees jobs whose schedules
		/// are already stored locally. There is no exception handler here, so a failure in any
		/// download call propagates to the caller. It returns the number of distinct job ids found.
		/// </summary>
		public static int GET_job_description_schedule_records(int start_date, int end_date, int sync_person_id)
		{
			// get the documents folder

			var conn = new SqliteConnection("Data Source=" + local_database_path());
			// Grouping by job_id lists each job once even if it has several schedule rows in the
			// range. Rows with job_id 0 or below are excluded.
			var sql = "SELECT bb_job_schedule.job_id FROM bb_job_schedule";
			sql += " WHERE bb_job_schedule.job_schedule_start_date >= " + Convert.ToString(start_date);
			sql += " AND bb_job_schedule.job_schedule_end_date <= " + Convert.ToString(end_date);
			sql += " AND job_id > 0";
			sql += " GROUP BY bb_job_schedule.job_id";
			SqliteCommand cmd = new SqliteCommand(sql, conn);
			conn.Open();
			SqliteDataReader dr = cmd.ExecuteReader();

			ArrayList job_ids = new ArrayList();
			int record_count = 0;
			int new_record_count = 0;
			if (dr.HasRows == true)
			{
				while (dr.Read())
				{
					// Ids are kept as strings. They are concatenated into SQL below and converted
					// back with Convert.ToInt32 for the typed calls.
					job_ids.Add(Convert.ToString(dr["job_id"]));
					record_count++;
				}
			}
			// The reader and connection are closed before the loop so that the download calls
			// below work without this connection still open.
			dr.Close();
			dr.Dispose();
			conn.Close();
			conn.Dispose();

			/* Update */
			int quote_id = 0;
			// The progress counter starts at 1 here, so Current_Record for the first job is 1.
			new_record_count = 1;
			foreach (string job_id in job_ids)
			{
				GET_job_record(Convert.ToInt32(job_id));

				Syncronisation_Function_Status = "Obtaining Job " + Convert.ToString(new_record_count + 1) + " (" + job_id + ") of " + Convert.ToString(record_count + 1) + " Jobs (JCR)\n\n";
				Syncronisation_Function_Current_Record = new_record_count;

				/* Get Quote If Exists */
				quote_id = obtain_record_id("SELECT quote_id as record FROM bb_job_description WHERE job_id = " + job_id + "");
				if (quote_id != 0)
				{
					GET_job_record(Convert.ToInt32(job_id));
					Syncronisation_Function_Status = "Obtaining Job Quote Items " + Convert.ToString(new_record_count + 1) + " (" + Convert.ToString(quote_id) + ") of " + Convert.ToString(record_count + 1) + " Jobs (JCR)\n\n";
					Syncronisation_Function_Current_Record = new_record_count;
					// The quote's unsynchronised links are deleted before the download because
					// GET_bb_quote_product_link_RECORDS only inserts. Without this delete, every
					// sync would add another copy of each link.
					execute_parameter_command("DELETE FROM bb_quote_product_link WHERE quote_id = @quote_id AND record_syncronise = 0", new SqliteParameter("@quote_id", quote_id));
					GET_bb_quote_product_link_RECORDS(0, quote_id);
				}

				Syncronisation_Function_Status = "Obtaining Job Tech Note Follow Ups " + Convert.ToString(new_record_count + 1) + " (" + Convert.ToString(job_id) + ") of " + Convert.ToString(record_count + 1) + " Jobs (Follow Up)\n\n";
				GET_super_note_records(0, 0, Convert.ToInt32(job_id), 0);

				Syncronisation_Function_Status = "Obtaining Job Issue Details " + Convert.ToString(new_record_count + 1) + " (" + Convert.ToString(job_id) + ") of " + Convert.ToString(record_count + 1) + " Jobs (JCR)\n\n";
				GET_job_description_issue_record(Convert.ToInt32(job_id), 0);

				Syncronisation_Function_Status = "Obtaining Job Payment Details " + Convert.ToString(new_record_count + 1) + " (" + Convert.ToString(job_id) + ") of " + Convert.ToString(record_count + 1) + " Jobs (JCR)\n\n";
				// With quote_id 0, the guard stops this from matching every row whose quote_id is
				// 0. For example, quote 0 and job 55 deletes only unsynchronised rows for job 55,
				// while quote 7 and job 55 deletes rows for either. Rows whose record_syncronise
				// is not 0 are kept.
				execute_parameter_command("DELETE FROM bb_quote_invoice_methods WHERE ((@quote_id <> 0 AND quote_id = @quote_id) OR job_id = @job_id) AND record_syncronise = 0", new SqliteParameter("@quote_id", quote_id), new SqliteParameter("@job_id", Convert.ToInt32(job_id)));
				// site_id is passed as 0. The rows just deleted are the ones matching this quote
				// or job, which the download then replaces.
				GET_bb_quote_invoice_methods_RECORDS(quote_id, Convert.ToInt32(job_id), 0);

				Syncronisation_Function_Status = "Obtaining Job Service Product Details " + Convert.ToString(new_record_count + 1) + " (" + Convert.ToString(job_id) + ") of " + Convert.ToString(record_count + 1) + " Jobs (JCR)\n\n";
				// The job's unsynchronised service sub-product rows are cleared first, for the
				// same reason as the quote links: the downloader only inserts.
				execute_parameter_command("DELETE FROM bb_job_service_sub_product_link WHERE job_id = @job_id AND record_syncronise = 0", new SqliteParameter("@job_id", Convert.ToInt32(job_id)));
				GET_bb_job_service_sub_product_link_RECORDS(0, Convert.ToInt32(job_id));

				Syncronisation_Function_Status = "Obtaining Picked Item Details " + Convert.ToString(new_record_count + 1) + " (" + Convert.ToString(job_id) + ") of " + Convert.ToString(record_count + 1) + " Jobs (JCR)\n\n";
				GET_product_sub_barcode_records(Convert.ToInt32(job_id), 0);

				// This call takes the job id as a string, unlike the other per-job calls, which
				// convert it to an int.
				GET_product_sub_required_records(job_id, "");
				Syncronisation_Function_Current_Record = new_record_count;
				new_record_count++;
			}
			return record_count;
		}

		/// <summary>
		/// Collects each distinct site whose jobs have a local schedule starting on or after
		/// start_date, then downloads that site's record, automated alarm message contacts, areas,
		/// alarms and contacts. Site files are downloaded only when the current user is allocated
		/// to the site. It sets the shared progress fields, clears the status text when done, and
		/// returns the number of sites. Exceptions from any call propagate because there is no
		/// handler here.
		/// </summary>
		public static int GET_site_description_job_schedule_records(int start_date, int end_date, int sync_person_id)
		{
			// get the documents folder

			var conn = new SqliteConnection("Data Source=" + local_database_path());
			// The join ties each schedule to its job description to obtain the site id. Grouping
			// by site_id makes a site with several scheduled jobs appear only once.
			var sql = "SELECT bb_job_description.site_id FROM bb_job_description, bb_job_schedule";
			sql += " WHERE bb_job_schedule.job_schedule_start_date >= " + Convert.ToString(start_date);
			sql += " AND bb_job_schedule.job_id > 0";
			sql += " AND bb_job_description.job_id = bb_job_schedule.job_id";
			sql += " GROUP BY bb_job_description.site_id";
			SqliteCommand cmd = new SqliteCommand(sql, conn);
			conn.Open();
			SqliteDataReader dr = cmd.ExecuteReader();

			ArrayList site_ids = new ArrayList();
			int record_count = 0;
			int new_record_count = 0;
			if (dr.HasRows == true)
			{
				while (dr.Read())
				{
					site_ids.Add(Convert.ToString(dr["site_id"]));
					record_count++;
				}
			}
			// The local connection is released before the per-site network downloads begin.
			dr.Close();
			dr.Dispose();
			conn.Close();
			conn.Dispose();

			new_record_count = 0;

			// The total is published before the loop so that progress can be shown against the
			// number of sites collected.
			Syncronisation_Function_Total_Records = record_count;
			Syncronisation_Function_Current_Record = 0;

			foreach (string site_id in site_ids)
			{
				Syncronisation_Function_Status = "Syncronising Site " + Convert.ToString(new_record_count + 1) + " (" + site_id + ") of " + Convert.ToString(record_count + 1) + " Sites\n\n";
				Syncronisation_Function_Current_Record = new_record_count;
				// The site record is fetched first, then the child tables for the same site, each
				// preceded by its own status text.
				GET_site_record(Convert.ToInt32(site_id));
				Syncronisation_Function_Status = "Syncronising Site " + Convert.ToString(new_record_count + 1) + " (" + site_id + ") of " + Convert.ToString(record_count + 1) + " Sites (Auto Contacts)\n\n";
				GET_automated_alarm_message_person_RECORDS(site_id);
				Syncronisation_Function_Status = "Syncronising Site " + Convert.ToString(new_record_count + 1) + " (" + site_id + ") of " + Convert.ToString(record_count + 1) + " Sites (Areas)\n\n";
				GET_site_area_description_RECORDS(site_id);
				Syncronisation_Function_Status = "Syncronising Site " + Convert.ToString(new_record_count + 1) + " (" + site_id + ") of " + Convert.ToString(record_count + 1) + " Sites (Devices)\n\n";
				GET_site_alarm_RECORDS(Convert.ToInt32(site_id), 0);
				Syncronisation_Function_Status = "Syncronising Site " + Convert.ToString(new_record_count + 1) + " (" + site_id + ") of " + Convert.ToString(record_count + 1) + " Sites (Contacts)\n\n";
				GET_site_contact_records(Convert.ToInt32(site_id), 0);
				// Files are downloaded only for sites where IS_person_allocated_job_site returns
				// true for cydelor_module.USER_PERSON_ID. Other sites receive every table except
				// their files.
				if (IS_person_allocated_job_site(cydelor_module.USER_PERSON_ID, Convert.ToInt32(site_id), 0))
				{
					Syncronisation_Function_Status = "Syncronising Site " + Convert.ToString(new_record_count + 1) + " (" + site_id + ") of " + Convert.ToString(record_count + 1) + " Sites (Files)\n\n";
					GET_site_file_description_records(Convert.ToInt32(site_id));
				}
				new_record_count++;
			}
			// Clearing the status marks the end of site syncing for anything that displays
			// Syncronisation_Function_Status.
			Syncronisation_Function_Status = "";
			return record_count;
		}
	}
}
