#pragma warning disable 1591

namespace WelroTo
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public class Resource
	{
		static Resource()
		{
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
		
		public static void UpdateIdValues()
		{
		}
		
		public class Attribute
		{
			
			static Attribute()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Attribute()
			{
			}
		}
		
		public class Drawable
		{
			
			// aapt resource value: 0x7f020000
			public const int ic_access_time_black_24dp = 2130837504;
			
			// aapt resource value: 0x7f020001
			public const int ic_action_content_create = 2130837505;
			
			// aapt resource value: 0x7f020002
			public const int ic_action_content_save = 2130837506;
			
			// aapt resource value: 0x7f020003
			public const int ic_add_a_photo_white_24dp = 2130837507;
			
			// aapt resource value: 0x7f020004
			public const int ic_assignment_turned_in_white_24dp = 2130837508;
			
			// aapt resource value: 0x7f020005
			public const int ic_backup_black_24dp = 2130837509;
			
			// aapt resource value: 0x7f020006
			public const int ic_backup_white_24dp = 2130837510;
			
			// aapt resource value: 0x7f020007
			public const int ic_cached_white_24dp = 2130837511;
			
			// aapt resource value: 0x7f020008
			public const int ic_call_white_24dp = 2130837512;
			
			// aapt resource value: 0x7f020009
			public const int ic_camera_roll_white_24dp = 2130837513;
			
			// aapt resource value: 0x7f02000a
			public const int ic_cancel_white_24dp = 2130837514;
			
			// aapt resource value: 0x7f02000b
			public const int ic_check_white_24dp = 2130837515;
			
			// aapt resource value: 0x7f02000c
			public const int ic_cloud_circle_white_24dp = 2130837516;
			
			// aapt resource value: 0x7f02000d
			public const int ic_cloud_download_white_24dp = 2130837517;
			
			// aapt resource value: 0x7f02000e
			public const int ic_contacts_white_24dp = 2130837518;
			
			// aapt resource value: 0x7f02000f
			public const int ic_date_range_white_24dp = 2130837519;
			
			// aapt resource value: 0x7f020010
			public const int ic_edit_white_24dp = 2130837520;
			
			// aapt resource value: 0x7f020011
			public const int ic_event_busy_white_24dp = 2130837521;
			
			// aapt resource value: 0x7f020012
			public const int ic_layers_white_24dp = 2130837522;
			
			// aapt resource value: 0x7f020013
			public const int ic_map_white_24dp = 2130837523;
			
			// aapt resource value: 0x7f020014
			public const int ic_menu_copy_holo_dark = 2130837524;
			
			// aapt resource value: 0x7f020015
			public const int ic_menu_cut_holo_dark = 2130837525;
			
			// aapt resource value: 0x7f020016
			public const int ic_menu_paste_holo_dark = 2130837526;
			
			// aapt resource value: 0x7f020017
			public const int ic_menu_search_holo_dark = 2130837527;
			
			// aapt resource value: 0x7f020018
			public const int ic_message_white_24dp = 2130837528;
			
			// aapt resource value: 0x7f020019
			public const int ic_monetization_on_white_24dp = 2130837529;
			
			// aapt resource value: 0x7f02001a
			public const int ic_people_white_24dp = 2130837530;
			
			// aapt resource value: 0x7f02001b
			public const int ic_question_answer_white_24dp = 2130837531;
			
			// aapt resource value: 0x7f02001c
			public const int ic_warning_white_24dp = 2130837532;
			
			// aapt resource value: 0x7f02001d
			public const int Icon = 2130837533;
			
			// aapt resource value: 0x7f02001e
			public const int Logo = 2130837534;
			
			// aapt resource value: 0x7f02001f
			public const int cydelor = 2130837535;
			
			// aapt resource value: 0x7f020020
			public const int cydelor114 = 2130837536;
			
			// aapt resource value: 0x7f020021
			public const int sample = 2130837537;
			
			// aapt resource value: 0x7f020022
			public const int Signature_Panel = 2130837538;
			
			static Drawable()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable()
			{
			}
		}
		
		public class Id
		{
			
			// aapt resource value: 0x7f07001d
			public const int TextViewx = 2131165213;
			
			// aapt resource value: 0x7f070058
			public const int add_new_issues_menu = 2131165272;
			
			// aapt resource value: 0x7f07004f
			public const int bottom_menu_job_billing_sync = 2131165263;
			
			// aapt resource value: 0x7f070052
			public const int bottom_menu_job_can_complete = 2131165266;
			
			// aapt resource value: 0x7f070051
			public const int bottom_menu_job_incomplete = 2131165265;
			
			// aapt resource value: 0x7f07004d
			public const int bottom_menu_job_issues = 2131165261;
			
			// aapt resource value: 0x7f07004e
			public const int bottom_menu_job_notes = 2131165262;
			
			// aapt resource value: 0x7f070050
			public const int bottom_menu_job_signature = 2131165264;
			
			// aapt resource value: 0x7f07000e
			public const int edit_file_file_description_txt = 2131165198;
			
			// aapt resource value: 0x7f070001
			public const int edit_file_file_image_view = 2131165185;
			
			// aapt resource value: 0x7f07000c
			public const int edit_file_file_name_txt = 2131165196;
			
			// aapt resource value: 0x7f07000a
			public const int edit_file_installation_button = 2131165194;
			
			// aapt resource value: 0x7f070008
			public const int edit_file_location_button = 2131165192;
			
			// aapt resource value: 0x7f070007
			public const int edit_file_primary_button = 2131165191;
			
			// aapt resource value: 0x7f070003
			public const int edit_file_type_label = 2131165187;
			
			// aapt resource value: 0x7f070013
			public const int edit_signature_layout_job_invoice_amount_txt = 2131165203;
			
			// aapt resource value: 0x7f070014
			public const int edit_signature_layout_job_invoice_gst_txt = 2131165204;
			
			// aapt resource value: 0x7f07000f
			public const int edit_signature_layout_job_number_txt = 2131165199;
			
			// aapt resource value: 0x7f070017
			public const int edit_signature_layout_job_signature_complete_button = 2131165207;
			
			// aapt resource value: 0x7f070016
			public const int edit_signature_layout_signature_name_txt = 2131165206;
			
			// aapt resource value: 0x7f070012
			public const int edit_signature_layout_site_postcode_txt = 2131165202;
			
			// aapt resource value: 0x7f070010
			public const int edit_signature_layout_site_street_txt = 2131165200;
			
			// aapt resource value: 0x7f070011
			public const int edit_signature_layout_site_suburb_txt = 2131165201;
			
			// aapt resource value: 0x7f070018
			public const int edit_tech_notes_layout_technotes_txt = 2131165208;
			
			// aapt resource value: 0x7f070034
			public const int edit_toolbar = 2131165236;
			
			// aapt resource value: 0x7f070055
			public const int file_menu_import_photo_gallery = 2131165269;
			
			// aapt resource value: 0x7f070054
			public const int file_menu_syncronise_photos = 2131165268;
			
			// aapt resource value: 0x7f070053
			public const int file_menu_take_photo = 2131165267;
			
			// aapt resource value: 0x7f07001b
			public const int follow_up_layout_notes_txt = 2131165211;
			
			// aapt resource value: 0x7f070019
			public const int follow_up_layout_parts_button = 2131165209;
			
			// aapt resource value: 0x7f07001a
			public const int follow_up_layout_schedule_button = 2131165210;
			
			// aapt resource value: 0x7f070057
			public const int follow_up_menu_cancel = 2131165271;
			
			// aapt resource value: 0x7f070056
			public const int follow_up_menu_ok = 2131165270;
			
			// aapt resource value: 0x7f070030
			public const int imageButton3 = 2131165232;
			
			// aapt resource value: 0x7f07001f
			public const int issue_finding_layout_finding_txt = 2131165215;
			
			// aapt resource value: 0x7f07001e
			public const int issue_finding_layout_issue_txt = 2131165214;
			
			// aapt resource value: 0x7f070021
			public const int issue_finding_layout_solution_txt = 2131165217;
			
			// aapt resource value: 0x7f070059
			public const int issues_menu_sync = 2131165273;
			
			// aapt resource value: 0x7f07002b
			public const int job_details_call_button = 2131165227;
			
			// aapt resource value: 0x7f07002c
			public const int job_details_contact_name_txt = 2131165228;
			
			// aapt resource value: 0x7f07002d
			public const int job_details_contact_number_txt = 2131165229;
			
			// aapt resource value: 0x7f070032
			public const int job_details_jcr_number_txt = 2131165234;
			
			// aapt resource value: 0x7f07002e
			public const int job_details_job_created_by_txt = 2131165230;
			
			// aapt resource value: 0x7f070033
			public const int job_details_job_description_txt = 2131165235;
			
			// aapt resource value: 0x7f070027
			public const int job_details_map_button = 2131165223;
			
			// aapt resource value: 0x7f07002f
			public const int job_details_onsite_offsite_button = 2131165231;
			
			// aapt resource value: 0x7f070025
			public const int job_details_site_name_txt = 2131165221;
			
			// aapt resource value: 0x7f070028
			public const int job_details_site_street_name_txt = 2131165224;
			
			// aapt resource value: 0x7f070029
			public const int job_details_site_suburb_txt = 2131165225;
			
			// aapt resource value: 0x7f070031
			public const int job_details_start_end_time_txt = 2131165233;
			
			// aapt resource value: 0x7f07005c
			public const int job_menu_contacts = 2131165276;
			
			// aapt resource value: 0x7f07005d
			public const int job_menu_sync = 2131165277;
			
			// aapt resource value: 0x7f07005a
			public const int job_menu_take_photo = 2131165274;
			
			// aapt resource value: 0x7f07005b
			public const int job_menu_view_photos = 2131165275;
			
			// aapt resource value: 0x7f070002
			public const int linearLayout1 = 2131165186;
			
			// aapt resource value: 0x7f070006
			public const int linearLayout2 = 2131165190;
			
			// aapt resource value: 0x7f070005
			public const int linearLayout3 = 2131165189;
			
			// aapt resource value: 0x7f070009
			public const int linearLayout4 = 2131165193;
			
			// aapt resource value: 0x7f07003b
			public const int login_button = 2131165243;
			
			// aapt resource value: 0x7f070038
			public const int login_password_txt = 2131165240;
			
			// aapt resource value: 0x7f070036
			public const int login_progress_bar = 2131165238;
			
			// aapt resource value: 0x7f070037
			public const int login_username_txt = 2131165239;
			
			// aapt resource value: 0x7f070039
			public const int cydelor_host_txt = 2131165241;
			
			// aapt resource value: 0x7f070035
			public const int cydelor_logo_image = 2131165237;
			
			// aapt resource value: 0x7f07003c
			public const int progressBar1 = 2131165244;
			
			// aapt resource value: 0x7f07003d
			public const int quote_product_cell_quote_product_image_element = 2131165245;
			
			// aapt resource value: 0x7f07003e
			public const int quote_product_cell_quote_product_name_element = 2131165246;
			
			// aapt resource value: 0x7f07003f
			public const int quote_product_cell_quote_product_qty_element = 2131165247;
			
			// aapt resource value: 0x7f070004
			public const int radioGroup1 = 2131165188;
			
			// aapt resource value: 0x7f07003a
			public const int remember_me_button = 2131165242;
			
			// aapt resource value: 0x7f070064
			public const int rosters_menu_date_range = 2131165284;
			
			// aapt resource value: 0x7f070063
			public const int rosters_menu_only_me = 2131165283;
			
			// aapt resource value: 0x7f070062
			public const int rosters_menu_sync = 2131165282;
			
			// aapt resource value: 0x7f070048
			public const int schedule_cell_bottom_txt = 2131165256;
			
			// aapt resource value: 0x7f070040
			public const int schedule_cell_date_day_txt = 2131165248;
			
			// aapt resource value: 0x7f070045
			public const int schedule_cell_date_txt = 2131165253;
			
			// aapt resource value: 0x7f070041
			public const int schedule_cell_date_weekday_txt = 2131165249;
			
			// aapt resource value: 0x7f070042
			public const int schedule_cell_details_background = 2131165250;
			
			// aapt resource value: 0x7f070044
			public const int schedule_cell_job_details_txt = 2131165252;
			
			// aapt resource value: 0x7f070043
			public const int schedule_cell_site_name_txt = 2131165251;
			
			// aapt resource value: 0x7f070046
			public const int schedule_cell_time_txt = 2131165254;
			
			// aapt resource value: 0x7f070047
			public const int schedule_cell_top_txt = 2131165255;
			
			// aapt resource value: 0x7f07001c
			public const int scrollView1 = 2131165212;
			
			// aapt resource value: 0x7f070015
			public const int signatureView = 2131165205;
			
			// aapt resource value: 0x7f070024
			public const int space1 = 2131165220;
			
			// aapt resource value: 0x7f070060
			public const int sync_menu_parts = 2131165280;
			
			// aapt resource value: 0x7f07005f
			public const int sync_menu_schedules = 2131165279;
			
			// aapt resource value: 0x7f070061
			public const int sync_menu_upload = 2131165281;
			
			// aapt resource value: 0x7f07004a
			public const int syncprogressbar = 2131165258;
			
			// aapt resource value: 0x7f070049
			public const int syncronisation_details = 2131165257;
			
			// aapt resource value: 0x7f070022
			public const int tableLayout1 = 2131165218;
			
			// aapt resource value: 0x7f070023
			public const int tableRow1 = 2131165219;
			
			// aapt resource value: 0x7f070026
			public const int tableRow2 = 2131165222;
			
			// aapt resource value: 0x7f07002a
			public const int tableRow3 = 2131165226;
			
			// aapt resource value: 0x7f07000b
			public const int textView1 = 2131165195;
			
			// aapt resource value: 0x7f07000d
			public const int textView2 = 2131165197;
			
			// aapt resource value: 0x7f070020
			public const int textView3 = 2131165216;
			
			// aapt resource value: 0x7f070000
			public const int toolbar = 2131165184;
			
			// aapt resource value: 0x7f07005e
			public const int top_menu_signature_clear = 2131165278;
			
			// aapt resource value: 0x7f07004b
			public const int view_file_scale_image_view = 2131165259;
			
			// aapt resource value: 0x7f07004c
			public const int view_files_file_image_view = 2131165260;
			
			static Id()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id()
			{
			}
		}
		
		public class Layout
		{
			
			// aapt resource value: 0x7f030000
			public const int edit_file_layout = 2130903040;
			
			// aapt resource value: 0x7f030001
			public const int edit_signature_layout = 2130903041;
			
			// aapt resource value: 0x7f030002
			public const int edit_tech_notes_layout = 2130903042;
			
			// aapt resource value: 0x7f030003
			public const int follow_up_layout = 2130903043;
			
			// aapt resource value: 0x7f030004
			public const int issue_finding_layout = 2130903044;
			
			// aapt resource value: 0x7f030005
			public const int job_details_layout = 2130903045;
			
			// aapt resource value: 0x7f030006
			public const int login_layout = 2130903046;
			
			// aapt resource value: 0x7f030007
			public const int Main = 2130903047;
			
			// aapt resource value: 0x7f030008
			public const int quote_product_cell_layout = 2130903048;
			
			// aapt resource value: 0x7f030009
			public const int schedule_cell_layout = 2130903049;
			
			// aapt resource value: 0x7f03000a
			public const int schedule_layout = 2130903050;
			
			// aapt resource value: 0x7f03000b
			public const int search_issue_finding_layout = 2130903051;
			
			// aapt resource value: 0x7f03000c
			public const int search_schedules_layout = 2130903052;
			
			// aapt resource value: 0x7f03000d
			public const int syncronise_view = 2130903053;
			
			// aapt resource value: 0x7f03000e
			public const int toolbar = 2130903054;
			
			// aapt resource value: 0x7f03000f
			public const int view_file_layout = 2130903055;
			
			// aapt resource value: 0x7f030010
			public const int view_files_layout = 2130903056;
			
			static Layout()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout()
			{
			}
		}
		
		public class Menu
		{
			
			// aapt resource value: 0x7f060000
			public const int bottom_menu_job = 2131099648;
			
			// aapt resource value: 0x7f060001
			public const int bottom_menu_job_billing = 2131099649;
			
			// aapt resource value: 0x7f060002
			public const int bottom_menu_job_can_complete = 2131099650;
			
			// aapt resource value: 0x7f060003
			public const int bottom_menu_job_completed = 2131099651;
			
			// aapt resource value: 0x7f060004
			public const int bottom_menu_job_issue = 2131099652;
			
			// aapt resource value: 0x7f060005
			public const int bottom_menu_job_signature = 2131099653;
			
			// aapt resource value: 0x7f060006
			public const int top_menu_blank = 2131099654;
			
			// aapt resource value: 0x7f060007
			public const int top_menu_file = 2131099655;
			
			// aapt resource value: 0x7f060008
			public const int top_menu_follow_up_ok = 2131099656;
			
			// aapt resource value: 0x7f060009
			public const int top_menu_issues = 2131099657;
			
			// aapt resource value: 0x7f06000a
			public const int top_menu_job = 2131099658;
			
			// aapt resource value: 0x7f06000b
			public const int top_menu_signature = 2131099659;
			
			// aapt resource value: 0x7f06000c
			public const int top_menu_syncronisation = 2131099660;
			
			// aapt resource value: 0x7f06000d
			public const int top_menus = 2131099661;
			
			static Menu()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Menu()
			{
			}
		}
		
		public class String
		{
			
			// aapt resource value: 0x7f040001
			public const int app_name = 2130968577;
			
			// aapt resource value: 0x7f040000
			public const int hello = 2130968576;
			
			static String()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String()
			{
			}
		}
		
		public class Style
		{
			
			// aapt resource value: 0x7f050000
			public const int MyTheme = 2131034112;
			
			static Style()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style()
			{
			}
		}
	}
}
#pragma warning restore 1591
