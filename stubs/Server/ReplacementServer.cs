// Small working replacement for the central server's PHP scripts under /cydelor/, which can't
// be had here: an HttpListener on 127.0.0.1 with one SQLite store filled from a seed SQL file.
// Every script reads the posted fields, works on the store and computes its reply from it.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;
using System.Web;
using Mono.Data.Sqlite;

namespace CydelorServer
{
	public class ReplacementServer : IDisposable
	{
		// Scripts that store what is posted: script -> store table, its key column(s) and, where the
		// script takes a file, the column posted as base64 bytes. query_mode 1 (or none) inserts
		// with a new id (kept as posted for a key of several columns) and answers <OK>id</OK>;
		// 2 updates the row with that key, or stores it when the server doesn't have it.
		private static readonly Dictionary<string, string[]> insert_scripts = new Dictionary<string, string[]> {
			{ "agree_tos.php", new[] { "tos_agreements", "tos_agreement_id" } },
			{ "acknowledge_push_xml.php", new[] { "push_acknowledgements", "push_acknowledgement_id" } },
			{ "insert_bookmark_record_xml.php", new[] { "bb_bookmarks", "bookmark_id" } },
			{ "insert_job_description_issue_record_xml.php", new[] { "bb_job_description_issue", "job_issue_id" } },
			{ "insert_area_record_xml.php", new[] { "bb_area_description", "area_id" } },
			{ "insert_sales_roster_xml.php", new[] { "bb_sales_schedule", "roster_id" } },
			{ "insert_job_payment_record_xml.php", new[] { "bb_job_payment_method", "payment_type_id" } },
			{ "insert_sub_product_required_record_xml.php", new[] { "bb_product_sub_required", "product_sub_required_id" } },
			{ "insert_sub_product_job_record_xml.php", new[] { "bb_product_sub_jobs", "product_sub_job_id" } },
			{ "insert_sub_product_barcode_record_xml.php", new[] { "bb_product_sub_barcode", "product_sub_barcode_id" } },
			{ "insert_sub_product_allocation_record_xml.php", new[] { "bb_product_sub_allocation", "product_sub_allocation_id" } },
			{ "insert_timesheet_record_xml.php", new[] { "bb_employee_timesheet", "timesheet_id" } },
			{ "insert_alarm_schedule_record_xml.php", new[] { "bb_alarm_opncls_list", "alarm_opncls_id" } },
			{ "insert_alarm_user_schedule_record_xml.php", new[] { "bb_alarm_user_opncls_list", "alarm_user_opncls_id" } },
			{ "insert_alarm_zone_schedule_record_xml.php", new[] { "bb_alarm_zone_opncls_list", "alarm_zone_opncls_id" } },
			{ "insert_quote_record_xml.php", new[] { "bb_site_quote_description", "quote_id" } },
			{ "insert_quote_product_record_xml.php", new[] { "bb_quote_product_link", "quote_product_id" } },
			{ "insert_job_service_sub_product_record_xml.php", new[] { "bb_job_service_sub_product_link", "job_service_sub_product_id" } },
			{ "insert_generic_roster_employee_record_xml.php", new[] { "bb_generic_schedule_employee", "generic_schedule_employee_id" } },
			{ "insert_job_roster_employee_record_xml.php", new[] { "bb_job_schedule_employee", "job_schedule_employee_id" } },
			{ "insert_job_roster_xml.php", new[] { "bb_job_schedule", "roster_id" } },
			{ "insert_email_record_xml.php", new[] { "bb_email", "email_id" } },
			{ "insert_file_record_xml.php", new[] { "bb_file_description", "file_id", "file_data" } },
			{ "insert_alarm_record_xml.php", new[] { "bb_alarm_description", "alarm_id" } },
			{ "insert_alarm_user_record_xml.php", new[] { "bb_alarm_user_list", "alarm_id,alarm_user_number" } },
			{ "insert_alarm_area_record_xml.php", new[] { "bb_alarm_area", "alarm_id,record_number" } },
			{ "insert_site_record_xml.php", new[] { "bb_site_description", "site_id" } },
			{ "insert_job_record_xml.php", new[] { "bb_job_description", "job_id" } },
			{ "insert_super_note_record_xml.php", new[] { "bb_super_note_description", "super_note_id" } },
			{ "insert_super_note_site_record_xml.php", new[] { "bb_super_note_site", "super_note_site_id" } },
			{ "insert_super_note_person_record_xml.php", new[] { "bb_super_note_person", "super_note_person_id" } },
			{ "insert_super_note_job_record_xml.php", new[] { "bb_super_note_job", "super_note_job_id" } },
			{ "insert_super_note_sales_schedule_record_xml.php", new[] { "bb_super_note_sales_schedule", "super_note_sales_schedule_id" } },
			{ "insert_privmsgs_record_xml.php", new[] { "bb_privmsgs", "privmsgs_id" } },
		};

		// A product file by its id, or with file id 0 the product's first file.
		private const string one_product_file = "(@product_file_id <> 0 AND product_file_id = @product_file_id) OR " +
			"(@product_file_id = 0 AND product_file_id = (SELECT MIN(product_file_id) FROM bb_product_file_description WHERE product_id = @product_id))";

		// Scripts that answer from the store: script -> its queries, each the record's element,
		// the store tables, the filter (@name is the posted field) and its tags, "tag=column" by
		// "; ", or "*" for every column under its own name.
		private static readonly Dictionary<string, string[][]> download_scripts = new Dictionary<string, string[][]> {
			{ "sync_super_notes_xml.php", new[] { new[] { "note", "bb_super_note_description n",
				"super_note_id IN (SELECT super_note_id FROM bb_super_note_site WHERE site_id = @site_id UNION SELECT super_note_id FROM bb_super_note_person WHERE person_id = @person_id " +
				"UNION SELECT super_note_id FROM bb_super_note_job WHERE job_id = @job_id UNION SELECT super_note_id FROM bb_super_note_sales_schedule WHERE sales_schedule_id = @sales_schedule_id)",
				"id=super_note_id; ti=super_note_title; sd=super_note_date; di=super_note_distribute; de=super_note_description; st=super_note_status; " +
				"is=IFNULL((SELECT super_note_site_id FROM bb_super_note_site l WHERE l.super_note_id = n.super_note_id AND l.site_id = @site_id), 0); " +
				"ip=IFNULL((SELECT super_note_person_id FROM bb_super_note_person l WHERE l.super_note_id = n.super_note_id AND l.person_id = @person_id), 0); " +
				"ij=IFNULL((SELECT super_note_job_id FROM bb_super_note_job l WHERE l.super_note_id = n.super_note_id AND l.job_id = @job_id), 0); " +
				"ss=IFNULL((SELECT super_note_sales_schedule_id FROM bb_super_note_sales_schedule l WHERE l.super_note_id = n.super_note_id AND l.sales_schedule_id = @sales_schedule_id), 0); " +
				"c1=super_note_created_date; c2=super_note_created_by; c3=super_note_created_time; r1=super_note_revised_date; r2=super_note_revised_by; r3=super_note_revised_time" } } },
			{ "sync_job_roster_employees_xml.php", new[] { new[] { "employee",
				"bb_job_schedule_employee e LEFT JOIN bb_job_schedule r ON r.roster_id = e.job_schedule_id LEFT JOIN bb_job_description j ON j.job_id = e.job_id LEFT JOIN bb_site_description s ON s.site_id = j.site_id",
				"e.job_schedule_id = @job_schedule_id",
				"id=e.job_schedule_employee_id; pi=e.person_id; si=e.job_id; sc=e.job_schedule_id; la=e.job_schedule_employee_gps_latitude; lo=e.job_schedule_employee_gps_longitude; " +
				"st=e.job_schedule_employee_start_time; et=e.job_schedule_employee_end_time; ss=r.roster_start_time; se=r.roster_end_time; da=e.job_schedule_date; sn=s.site_name; " +
				"c1=e.job_schedule_employee_created_date; c2=e.job_schedule_employee_created_by; r1=e.job_schedule_employee_revised_date; r2=e.job_schedule_employee_revised_by" } } },
			{ "sync_generic_roster_employees_xml.php", new[] { new[] { "employee",
				"bb_generic_schedule_employee e LEFT JOIN bb_generic_schedule g ON g.generic_schedule_id = e.generic_schedule_id LEFT JOIN bb_site_description s ON s.site_id = e.site_id",
				"e.generic_schedule_id = @generic_schedule_id",
				"id=e.generic_schedule_employee_id; pi=e.person_id; si=e.site_id; sc=e.generic_schedule_id; st=e.generic_schedule_employee_start_time; et=e.generic_schedule_employee_end_time; " +
				"ss=g.generic_schedule_start_time; se=g.generic_schedule_end_time; sn=s.site_name; " +
				"c1=e.generic_schedule_employee_created_date; c2=e.generic_schedule_employee_created_by; r1=e.generic_schedule_employee_revised_date; r2=e.generic_schedule_employee_revised_by" } } },
			{ "job_details_xml.php", new[] { new[] { "job", "bb_job_description",
				"job_id = @job_id",
				"id=job_id; sd=site_id; qu=quote_id; de=job_description; al=job_allocated; ia=job_invoice_amount; pa=job_payment_amount; rd=job_required_date; pr=job_priority; di=job_invoiced_date; da=job_payment_date; cd=job_completed_date; ad=job_approved_date; cs=commission_sheet; js=job_status; sf=job_status_flags; ts=job_scheduled_time; cn=contact_name; cb=contact_business; cp=contact_phone; co=contact_order; pd=parts_description; jc=job_completion_report; m1=job_site_address_message; m2=job_site_contact_message; dp=job_printed_date; pc=job_print_count; pp=pick_print_count; te=to_email_job; ec=job_email_count; cj=job_percent_complete; c2=job_created_by; c1=job_created_date; c3=job_created_time; r2=job_revised_by; r1=job_revised_date; r3=job_revised_time" } } },
			{ "job_description_issue_xml.php", new[] { new[] { "issue", "bb_job_description_issue",
				"job_id = @job_id AND (@quote_id IS NULL OR customer_quote_id = @quote_id)",
				"id=job_issue_id; ji=job_id; qi=customer_quote_id; si=site_id; is=job_issue; fi=job_issue_findings; so=job_issue_solution; no=job_issue_notes; hr=job_issue_hours; fc=job_issue_findings_created_by; sc=job_issue_solution_created_by; c2=job_issue_created_by; c1=job_issue_created_date; c3=job_issue_created_time; r2=job_issue_revised_by; r1=job_issue_revised_date; r3=job_issue_revised_time" } } },
			{ "site_details_xml.php", new[] { new[] { "site", "bb_site_description",
				"site_id = @site_id",
				"id=site_id; sn=site_name; ty=site_type; al=site_ausway_location; de=site_description; so=site_owner; no=site_street_number; ns=site_street_name; st=site_street_type; su=site_suburb; pc=site_postcode; ci=site_city; te=site_state; ld=site_location_description; pp=site_primary_phone; pf=site_primary_fax; pe=site_primary_email; pw=site_primary_website; pv=site_primary_voip; od=site_other_description; ac=site_active; cn=site_country; lo=site_gps_longitude; la=site_gps_latitude; si=site_standing_instructions; pr=site_gps_proximity; cr=site_messages_credit; cp=site_messages_credit_plan; hp=high_priority_message_limit; mr=site_message_reminder; ch=site_credit_hold; bi=beuro_id; ii=invoice_site_id; bc=site_billing_contact; be=site_billing_email; bp=site_billing_phone; pa=site_billing_bpay_crn; c2=site_created_by; c1=site_created_date; r2=site_revised_by; r1=site_revised_date" } } },
			{ "sync_sales_roster_quotes_xml.php", new[] { new[] { "quote", "bb_site_quote_description",
				"quote_id IN (SELECT quote_id FROM bb_sales_schedule WHERE roster_start_date >= @start AND roster_end_date <= @end)",
				"id=quote_id; qn=quote_name; qd=quote_description; wo=quote_works; qt=quote_type; qs=quote_status; si=site_id; qa=quote_amount; al=quote_allocated_to; ex=quote_expiry_date; st=quote_sub_type; co=quote_conditions; in=quote_internal_notes; ji=job_id; so=quote_source; ca=quote_catagory; te=email_quote; ec=quote_email_count; jh=job_estimated_hours; c2=quote_created_by; c1=quote_created_date; c3=quote_created_time; r3=quote_revised_time; r2=quote_revised_by; r1=quote_revised_date" } } },
			{ "sync_quote_product_link_records_xml.php", new[] { new[] { "product", "bb_quote_product_link",
				"quote_id = @quote_id AND IFNULL(quote_product_revised_date, 0) >= @start",
				"id=quote_product_id; qi=quote_id; pi=product_id; qt=product_quantity; pr=product_price; la=product_label; c2=quote_product_created_by; c1=quote_product_created_date; r2=quote_product_revised_by; r1=quote_product_revised_date" } } },
			{ "sync_job_service_sub_product_link_records_xml.php", new[] { new[] { "product", "bb_job_service_sub_product_link",
				"job_id = @job_id AND IFNULL(job_service_sub_product_revised_date, 0) >= @start",
				"id=job_service_sub_product_id; ji=job_id; pi=sub_product_id; qt=job_service_sub_product_quantity; pr=job_service_sub_product_price; la=job_service_sub_product_label; c2=job_service_sub_product_created_by; c1=job_service_sub_product_created_date; r2=job_service_sub_product_revised_by; r1=job_service_sub_product_revised_date" } } },
			{ "sync_quote_payment_method_records_xml.php", new[] { new[] { "method", "bb_quote_invoice_methods",
				"(@quote_id <> 0 AND quote_id = @quote_id) OR (@job_id <> 0 AND job_id = @job_id) OR (@site_id <> 0 AND site_id = @site_id)",
				"id=invoice_type_id; qi=quote_id; si=site_id; ji=job_id; it=invoice_type; pn=pay_by_name; ip=immediate_payment; ps=payment_site_id; me=invoice_method_enabled; c2=invoice_method_created_by; c1=invoice_method_created_date; r2=invoice_method_revised_by; r1=invoice_method_revised_date" } } },
			{ "sync_job_roster_xml.php", new[] { new[] { "roster", "bb_job_schedule r",
				"roster_start_date >= @start AND roster_end_date <= @end AND (@person_id = 0 OR EXISTS (SELECT 1 FROM bb_job_schedule_employee e WHERE e.job_schedule_id = r.roster_id AND e.person_id = @person_id))",
				"id=roster_id; ji=job_id; sd=roster_start_date; st=roster_start_time; ed=roster_end_date; et=roster_end_time; rf=roster_confirmed; rd=roster_description; c2=roster_created_by; c1=roster_created_date; r2=roster_revised_by; r1=roster_revised_date" } } },
			{ "sync_generic_roster_xml.php", new[] { new[] { "roster", "bb_generic_schedule g",
				"generic_schedule_start_date >= @start AND generic_schedule_end_date <= @end AND (@person_id = 0 OR EXISTS (SELECT 1 FROM bb_generic_schedule_employee e WHERE e.generic_schedule_id = g.generic_schedule_id AND e.person_id = @person_id))",
				"id=generic_schedule_id; si=site_id; sd=generic_schedule_start_date; st=generic_schedule_start_time; ed=generic_schedule_end_date; et=generic_schedule_end_time; rf=generic_schedule_confirmed; rd=generic_schedule_description; c2=generic_schedule_created_by; c1=generic_schedule_created_date; r2=generic_schedule_revised_by; r1=generic_schedule_revised_date" } } },
			{ "product_details_xml.php", new[] { new[] { "product", "bb_product_description",
				"IFNULL(product_revised_date, 0) >= @sync_date",
				"id=product_id; pn=product_name; pd=product_description; pc=product_cost; mn=product_min; mx=product_max; ps=product_supplier; pt=product_type; qp=product_quote_price; qt=product_quote_quantity; ed=product_extra_details; ty=product_qty_type; st=product_stock; ca=product_cat_number; ph=public_holiday_item; ob=obsolete_item; c1=product_created_date; c2=product_created_by; r1=product_revised_date; r2=product_revised_by" } } },
			{ "sync_product_files_xml.php", new[] { new[] { "file", "bb_product_file_description",
				"IFNULL(product_file_revised_date, 0) >= @sync_date AND (IFNULL(@limit_to_file_type, '') = '' OR product_file_type = @limit_to_file_type) AND (IFNULL(@limit_to_quote_products, '') IN ('', '0') OR product_id IN (SELECT product_id FROM bb_quote_product_link))",
				"id=product_file_id" } } },
			{ "product_file_description.php", new[] { new[] { "file", "bb_product_file_description",
				one_product_file,
				"id=product_file_id; fi=product_id; fn=product_file_name; ft=product_file_type; dn=product_file_data_name; de=product_file_description; sz=product_file_size; ty=product_file_data_type; c1=product_file_created_date; c2=product_file_created_by; r1=product_file_revised_date; r2=product_file_revised_by" } } },
			{ "sub_product_details_xml.php", new[] { new[] { "item", "bb_product_sub_item",
				"IFNULL(sub_product_revised_date, 0) >= @sync_date AND (IFNULL(@include_sundry, 1) <> 0 OR IFNULL(sub_product_sundry, 0) = 0)",
				"id=product_sub_id; pi=product_id; pn=sub_product_name; pc=sub_product_code; si=sub_product_supplier_id; su=sub_product_supplier_url; lo=sub_product_location; mq=sub_product_min_qty; qt=sub_product_qty; rq=sub_product_required_qty; oq=sub_product_ordered_qty; pb=sub_product_barcode; lt=sub_product_lead_time; ca=sub_product_catagory; cs=sub_product_sub_catagory; pd=sub_product_description; co=sub_product_cost; cd=sub_product_cost_direct; cu=sub_product_cost_direct_currency; mo=sub_product_min_order_qty; ob=sub_product_obsolete; sd=sub_product_sundry; pf=sub_product_alarm_type_id; c1=sub_product_created_date; c2=sub_product_created_by; r1=sub_product_revised_date; r2=sub_product_revised_by" } } },
			{ "sub_product_barcode_details_xml.php", new[] { new[] { "barcode", "bb_product_sub_barcode",
				"job_id = @job_id AND (IFNULL(@person_id, '') IN ('', 0) OR person_id = @person_id)",
				"id=product_sub_barcode_id; pi=product_sub_id; bc=product_sub_barcode; ji=job_id; ip=person_id; ai=alarm_id; oi=order_id; pc=product_sub_barcode_price; sp=product_sub_barcode_sell_price; de=product_sub_barcode_description; wd=product_sub_barcode_writeoff_date; c1=product_sub_barcode_created_date; c2=product_sub_barcode_created_by; r1=product_sub_barcode_revised_date; r2=product_sub_barcode_revised_by" } } },
			{ "sync_site_files_xml.php", new[] { new[] { "file", "bb_file_description f JOIN bb_file_site s ON s.file_id = f.file_id LEFT JOIN bb_file_quote q ON q.file_id = f.file_id LEFT JOIN bb_file_job j ON j.file_id = f.file_id",
				"s.site_id = @site_id AND IFNULL(f.file_revised_date, 0) >= @sync_date",
				"id=f.file_id; si=s.file_site_id; sd=f.file_description; fn=f.file_name; ft=f.file_type; ti=f.file_title; fs=f.file_size; fh=f.file_hidden; fu=f.file_usage; fq=IFNULL(q.file_quote_id, 0); qi=IFNULL(q.quote_id, 0); eq=IFNULL(q.email_file_quote, 0); fj=IFNULL(j.file_job_id, 0); ji=IFNULL(j.job_id, 0); ej=IFNULL(j.email_file_job, 0); c1=f.file_created_date; c2=f.file_created_by; c3=f.file_created_time; r1=f.file_revised_date; r2=f.file_revised_by; r3=f.file_revised_time" } } },
			{ "sync_product_sub_required_xml.php", new[] { new[] { "part", "bb_product_sub_required",
				"job_id = @job_id AND (IFNULL(@technician_id, '') = '' OR technician_id = @technician_id)",
				"id=product_sub_required_id; si=product_sub_id; ji=job_id; qi=quote_id; ti=technician_id; rq=required_qty; pq=picked_qty; rt=returned_qty; pi=product_sub_installed; de=product_sub_installed_description; c1=product_sub_required_created_date; c2=product_sub_required_created_by; c3=product_sub_required_created_time; r1=product_sub_required_revised_date; r2=product_sub_required_revised_by; r3=product_sub_required_revised_time" } } },
			{ "sync_product_sub_allocation_xml.php", new[] { new[] { "part", "bb_product_sub_allocation",
				"job_id = @job_id AND (IFNULL(@technician_id, 0) = 0 OR technician_id = @technician_id)",
				"id=product_sub_allocation_id; si=product_sub_id; ar=stock_adjustment_reason; ad=stock_adjustment; ra=required_adjustment; ji=job_id; pi=purchase_id; ti=technician_id; sp=stock_level_previous; sn=stock_level_new; rp=required_level_previous; rn=required_level_new; bc=product_sub_barcode; c1=product_sub_allocation_created_date; c2=product_sub_allocation_created_by; c3=product_sub_allocation_created_time; r1=product_sub_allocation_revised_date; r2=product_sub_allocation_revised_by; r3=product_sub_allocation_revised_time" } } },
			{ "quote_text_description_records_xml.php", new[] { new[] { "text", "bb_quote_text_description",
				"IFNULL(quote_text_description_revised_date, 0) >= @sync_date",
				"id=quote_text_description_id; hi=quote_text_header_id; na=quote_text_description_name; de=quote_text_description; c1=quote_text_description_created_date; c2=quote_text_description_created_by; r1=quote_text_description_revised_date; r2=quote_text_description_revised_by" } } },
			{ "quote_text_header_records_xml.php", new[] { new[] { "header", "bb_quote_text_header",
				"IFNULL(quote_text_header_revised_date, 0) >= @sync_date",
				"id=quote_text_header_id; na=quote_text_header_name; c1=quote_text_header_created_date; c2=quote_text_header_created_by; r1=quote_text_header_revised_date; r2=quote_text_header_revised_by" } } },
			{ "sync_product_catagories_xml.php", new[] { new[] { "catagory", "bb_product_catagories",
				"IFNULL(product_catagory_revised_date, 0) >= @sync_date",
				"id=product_catagory_id; na=product_catagory_name; de=product_catagory_description; ty=product_catagory_type; c1=product_catagory_created_date; c2=product_catagory_created_by; r1=product_catagory_revised_date; r2=product_catagory_revised_by" } } },
			{ "sync_product_catagory_link_xml.php", new[] { new[] { "link", "bb_product_catagory_link",
				"1",
				"id=product_catagory_link_id; ci=product_catagory_id; pi=product_id; or=product_catagory_order" } } },
			{ "sync_product_sub_item_link_xml.php", new[] { new[] { "link", "bb_product_sub_item_link",
				"1",
				"id=product_sub_item_link_id; pi=product_id; si=product_sub_id" } } },
			{ "sync_alarm_type_details_xml.php", new[] { new[] { "type", "bb_alarm_type",
				"IFNULL(alarm_type_revised_date, 0) >= @sync_date",
				"id=alarm_type_id; ty=alarm_type; mk=alarm_make; mo=alarm_model; cm=alarm_can_monitor; pd=alarm_handover_pdf; st=alarm_model_type_array_start; as=alarm_model_type_array_seperator; en=alarm_model_type_array_end; de=alarm_description; uu=alarm_user_manual_url; iu=alarm_installer_manual_url; sp=alarm_person_supplier; su=alarm_person_support; us=alarm_supplier_url; up=alarm_support_url; ns=alarm_support_username; ps=alarm_support_password; pu=alarm_pricelist_url; un=alarm_pricelist_username; pp=alarm_pricelist_password; ii=alarm_installer_doc_id; ui=alarm_user_doc_id; fi=alarm_installer_file_id; fu=alarm_user_file_id; c1=alarm_type_created_date; c2=alarm_type_created_by; r1=alarm_type_revised_date; r2=alarm_type_revised_by" } } },
			{ "alarm_type_form_labels_xml.php", new[] { new[] { "label", "bb_alarm_type_form_labels",
				"IFNULL(@show_hidden, 0) = 1 OR IFNULL(edit_form_label_hidden, 0) = 0 ORDER BY alarm_type_form_label_id LIMIT @limit OFFSET @start",
				"ti=alarm_type_id; lk=edit_form_label_key; kv=edit_form_label_key_value; lh=edit_form_label_hidden; ro=edit_form_label_read_only; df=edit_form_label_default_value; id=alarm_type_form_label_id; rq=edit_form_label_required; pr=edit_form_label_priority; ds=edit_form_label_disable_simple" } } },
			{ "alarm_type_form_zones_xml.php", new[] { new[] { "zone", "bb_alarm_type_form_zones",
				"1",
				"id=alarm_type_form_zones_id; at=alarm_type; zt=alarm_zone_type; so=alarm_zone_sort_order" } } },
			{ "info_receiver_names_xml.php", new[] { new[] { "receiver", "bb_receiver_details",
				"1",
				"id=receiver_id; na=receiver_name; no=receiver_phone_number; po=ip_receiver_port; pw=ip_receiver_password; bn=receiver_phone_number_sec; bp=ip_receiver_port_2; c1=receiver_created_date; c2=receiver_created_by; r1=receiver_revised_date; r2=receiver_revised_by" } } },
			{ "contactid_details_xml.php", new[] { new[] { "code", "bb_contact_id_codes",
				"IFNULL(contact_id_revised_date, 0) >= @doc_sub_id",
				"id=contact_id_code_id; ce=contact_id_event; cc=contact_id_code; cd=contact_id_code_description; cp=code_priority; rr=requires_response; sf=sound_file; oc=opn_cls_status; at=activation_type_id; zu=zone_user_type; in=operator_instructions; c1=contact_id_created_date; c2=contact_id_created_by; r1=contact_id_revised_date; r2=contact_id_revised_by" } } },
			{ "draw_image_files_xml.php", new[] { new[] { "image", "bb_draw_images",
				"IFNULL(draw_image_revised_date, 0) >= @doc_sub_id",
				"id=draw_image_id; na=draw_image_name; c1=draw_image_created_date; c2=draw_image_created_by; r1=draw_image_revised_date; r2=draw_image_revised_by" } } },
			{ "sync_sales_roster_employees_xml.php", new[] { new[] { "employee", "bb_sales_schedule_employee",
				"sales_schedule_id = @sales_schedule_id",
				"id=sales_schedule_employee_id; pi=person_id; si=site_id; sc=sales_schedule_id" } } },
			{ "contact_details_xml.php", Contact_Tables ("person_id = @person_id") },
			{ "site_contacts_xml.php", new[] { new[] { "bb_site_person", "bb_site_person", "site_id = @site_id", "*" } }.Concat (
				Contact_Tables ("person_id IN (SELECT person_id FROM bb_site_person WHERE site_id = @site_id)")).ToArray () },
			{ "site_areas_xml.php", new[] { new[] { "bb_area_description", "bb_area_description", "site_id = @site_id", "*" } } },
			{ "automated_alarm_message_persons_xml.php", new[] { new[] { "bb_automated_alarm_message_person", "bb_automated_alarm_message_person", "site_id = @site_id", "*" } } },
			{ "site_alarms_xml.php", new[] { "bb_alarm_description", "bb_alarm_area", "bb_alarm_area_list", "bb_alarm_opncls_list", "bb_alarm_user_list", "bb_alarm_user_opncls_list", "bb_alarm_zone_opncls_list" }
				.Select (table => new[] { table, table, "alarm_id IN (SELECT alarm_id FROM bb_alarm_description WHERE site_id = @site_id)" +
					(table == "bb_alarm_description" ? " AND IFNULL(alarm_revised_date, 0) >= IFNULL(@sync_date, 0)" : ""), "*" }).ToArray () },
		};

		// Scripts that answer with a stored file's bytes: script -> store table, its file column and filter.
		private static readonly Dictionary<string, string[]> file_scripts = new Dictionary<string, string[]> {
			{ "product_file_download.php", new[] { "bb_product_file_description", "product_file_data", one_product_file } },
			{ "file_download.php", new[] { "bb_file_description", "file_data", "file_id = @file_id" } },
			{ "draw_file_download.php", new[] { "bb_draw_images", "draw_image_data", "draw_image_id = @draw_image_id" } },
		};

		private static string[][] Contact_Tables (string filter)
		{
			return new[] { "bb_person_description", "bb_person_email", "bb_person_phone", "bb_person_address" }
				.Select (table => new[] { table, table, filter + (table == "bb_person_description" ? " AND IFNULL(person_revised_date, 0) >= IFNULL(@sync_date, 0)" : ""), "*" }).ToArray ();
		}

		// Login scripts answer the user's row in these tags (the users table's columns).
		private static readonly string[] login_scripts = { "cydelor_login_xml.php", "portal_login_xml.php" };

		private readonly HttpListener listener = new HttpListener ();
		private readonly SqliteConnection store;
		private readonly object store_lock = new object ();

		public ReplacementServer (int port, string seed_file)
		{
			store = new SqliteConnection ("Data Source=:memory:");
			store.Open ();
			Execute (File.ReadAllText (seed_file));
			listener.Prefixes.Add ("http://127.0.0.1:" + port + "/cydelor/");
			listener.Start ();
			listener.BeginGetContext (Serve, null);
		}

		public static int Main (string[] args)
		{
			if (args.Length != 2) {
				Console.Error.WriteLine ("usage: mono Server.exe PORT SEED.sql");
				return 2;
			}
			using (new ReplacementServer (int.Parse (args [0]), args [1])) {
				Console.WriteLine ("Serving http://127.0.0.1:" + args [0] + "/cydelor/ (Ctrl+C stops)");
				System.Threading.Thread.Sleep (System.Threading.Timeout.Infinite);
			}
			return 0;
		}

		public void Dispose ()
		{
			listener.Close ();
			lock (store_lock)
				store.Dispose ();
		}

		/// <summary>Runs SQL on the store, with @name parameters from the values given.</summary>
		public List<Dictionary<string, object>> Query<T> (string sql, IDictionary<string, T> values)
		{
			lock (store_lock) {
				using (SqliteCommand command = new SqliteCommand (sql, store)) {
					if (values != null)
						foreach (var pair in values) {
							// Whole numbers are bound as numbers, as the seed's numbers are stored.
							string text = pair.Value as string;
							bool number = text != null && System.Text.RegularExpressions.Regex.IsMatch (text, "^-?(0|[1-9][0-9]{0,17})$");
							command.Parameters.AddWithValue ("@" + pair.Key, number ? (object)long.Parse (text) : pair.Value);
						}
					var rows = new List<Dictionary<string, object>> ();
					using (SqliteDataReader reader = command.ExecuteReader ())
						while (reader.Read ()) {
							var row = new Dictionary<string, object> ();
							for (int i = 0; i < reader.FieldCount; i++)
								row [reader.GetName (i)] = reader.GetValue (i);
							rows.Add (row);
						}
					return rows;
				}
			}
		}

		public List<Dictionary<string, object>> Query (string sql)
		{
			return Query (sql, new Dictionary<string, object> ());
		}

		private void Execute<T> (string sql, IDictionary<string, T> values)
		{
			Query (sql, values);
		}

		private void Execute (string sql)
		{
			Query (sql);
		}

		private void Serve (IAsyncResult result)
		{
			HttpListenerContext context;
			try {
				context = listener.EndGetContext (result);
				listener.BeginGetContext (Serve, null);
			} catch (Exception) {
				return;
			}
			object reply;
			try {
				string body = new StreamReader (context.Request.InputStream).ReadToEnd ();
				NameValueCollection fields = HttpUtility.ParseQueryString (body);
				fields.Add (HttpUtility.ParseQueryString (context.Request.Url.Query));
				reply = Answer (Path.GetFileName (context.Request.Url.AbsolutePath), fields);
			} catch (Exception ex) {
				Console.Error.WriteLine (ex);
				context.Response.StatusCode = 500;
				reply = "<ERROR>" + SecurityElement.Escape (ex.Message) + "</ERROR>";
			}
			byte[] bytes = reply as byte[] ?? Encoding.UTF8.GetBytes ((string)reply);
			context.Response.ContentType = reply is byte[] ? "application/octet-stream" : "text/xml";
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write (bytes, 0, bytes.Length);
			context.Response.Close ();
		}

		private static string Tag (string name, object value)
		{
			return "<" + name + ">" + SecurityElement.Escape (Convert.ToString (value)) + "</" + name + ">";
		}

		private object Answer (string script, NameValueCollection fields)
		{
			if (login_scripts.Contains (script)) {
				var user = Query ("SELECT users.*, CAST(strftime('%s', 'now', 'localtime') AS INTEGER) AS tz FROM users WHERE un = @un AND pw = @pw",
					new Dictionary<string, string> { { "un", fields ["un"] }, { "pw", fields ["pw"] } });
				return "<users>" + string.Concat (user.Select (row =>
					"<user>" + string.Concat (row.Where (column => column.Key != "pw").Select (column => Tag (column.Key, column.Value))) + "</user>")) + "</users>";
			}
			var known = Query ("SELECT id FROM users WHERE id = @uid AND pw = @pw",
				new Dictionary<string, string> { { "uid", fields ["uid"] }, { "pw", fields ["pw"] } });
			if (known.Count == 0)
				return "<ERROR>Unknown user</ERROR>";

			string[] insert;
			if (insert_scripts.TryGetValue (script, out insert))
				return Store (insert [0], insert [1].Split (','), insert.Length > 2 ? insert [2] : null, fields);
			string[] file;
			if (file_scripts.TryGetValue (script, out file))
				return Query ("SELECT " + file [1] + " FROM " + file [0] + " WHERE " + file [2], Values (file [2], fields)).Select (row => row [file [1]] as byte[]).FirstOrDefault () ?? new byte[0];
			string[][] queries;
			if (download_scripts.TryGetValue (script, out queries))
				return "<records>" + string.Concat (queries.Select (query => Records (query, fields))) + "</records>";
			throw new FileNotFoundException ("No script " + script);
		}

		private string Records (string[] query, NameValueCollection fields)
		{
			string tags = query [3] == "*" ? "*" : string.Join (", ", query [3].Split (new[] { "; " }, StringSplitOptions.None)
				.Select (tag => tag.Substring (tag.IndexOf ('=') + 1) + " AS \"" + tag.Substring (0, tag.IndexOf ('=')) + "\""));
			return string.Concat (Query ("SELECT " + tags + " FROM " + query [1] + " WHERE " + query [2], Values (query [2] + query [3], fields)).Select (row =>
				"<" + query [0] + ">" + string.Concat (row.Select (column => Tag (column.Key, column.Value is byte[] ? Convert.ToBase64String ((byte[])column.Value) : column.Value))) + "</" + query [0] + ">"));
		}

		/// <summary>The posted fields, with null for each @name of the SQL that wasn't posted.</summary>
		private static Dictionary<string, string> Values (string sql, NameValueCollection fields)
		{
			var values = fields.AllKeys.Where (name => name != null).ToDictionary (name => name, name => fields [name]);
			foreach (System.Text.RegularExpressions.Match parameter in System.Text.RegularExpressions.Regex.Matches (sql, "@([a-z_]+)"))
				if (!values.ContainsKey (parameter.Groups [1].Value))
					values [parameter.Groups [1].Value] = null;
			return values;
		}

		/// <summary>Stores the posted fields under their names: a new row for query_mode 1, the row with the key for 2.</summary>
		private string Store (string table, string[] key, string file_column, NameValueCollection fields)
		{
			var values = new Dictionary<string, object> ();
			foreach (string name in fields.AllKeys)
				if (name != null && name != "uid" && name != "pw" && name != "query_mode" && System.Text.RegularExpressions.Regex.IsMatch (name, "^[A-Za-z_][A-Za-z0-9_]*$"))
					values [name] = name == file_column ? (object)Convert.FromBase64String (fields [name]) : fields [name];
			lock (store_lock) {
				Execute ("CREATE TABLE IF NOT EXISTS " + table + " (" + string.Join (", ", key) + (key.Length == 1 ? " INTEGER PRIMARY KEY" : "") + ")");
				var columns = Query ("PRAGMA table_info(" + table + ")").Select (row => Convert.ToString (row ["name"])).ToList ();
				foreach (string name in values.Keys.Where (name => !columns.Contains (name)))
					Execute ("ALTER TABLE " + table + " ADD COLUMN " + name);
				if (fields ["query_mode"] == "2") {
					int changed = Query ("UPDATE " + table + " SET " + string.Join (", ", values.Keys.Select (name => name + " = @" + name)) +
						" WHERE " + string.Join (" AND ", key.Select (name => name + " = @" + name)) + "; SELECT changes() AS changed", values).Select (row => Convert.ToInt32 (row ["changed"])).Single ();
					if (changed > 0)
						return Tag ("OK", values [key [0]]);
				} else if (key.Length == 1) {
					values [key [0]] = Query ("SELECT COALESCE(MAX(" + key [0] + "), 0) + 1 AS id FROM " + table).Single () ["id"];
				}
				Execute ("INSERT INTO " + table + " (" + string.Join (", ", values.Keys) + ") VALUES (" + string.Join (", ", values.Keys.Select (name => "@" + name)) + ")", values);
				return Tag ("OK", values [key [0]]);
			}
		}
	}
}
