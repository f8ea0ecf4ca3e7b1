/*
 * Runs an Android login screen that collects a username, password and server host, validates them
 * and stores them in static fields of cydelor_module before checking the user on a background
 * thread. The click handler sets USER_NAME, an upper-case hex MD5 of the password, and SERVER_URL,
 * then starts a thread that calls cydelor_database_module.GET_user_record and hands results back
 * with RunOnUiThread. The static logged_in flag is set by that thread on success and read in
 * OnStart, which shows a logout message when this screen appears again. Saved values are read with
 * GET_local_config and written or blanked with SET_local_config, depending on remember-me.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Graphics;
using System.IO;
using System.Threading;

namespace WelroTo
{
	/// <summary>
	/// NoHistory finishes this screen once the user leaves it, so showing it again after logout
	/// builds a new instance through OnCreate.
	/// </summary>
	[Activity (Label="CydeLor Login", Icon="@drawable/icon", NoHistory=true, LaunchMode=LaunchMode.SingleTask)]	
	
	public class login_activity:Activity
	{
		/// <summary>
		/// Static so it outlives the activity instance: the login thread sets it to true, and
		/// OnStart resets it after announcing the logout.
		/// </summary>
		public static bool logged_in;
		
		private EditText login_username_txt, login_password_txt, cydelor_host_txt;
		private CheckBox remember_me_checkbox;
		private ProgressBar login_progress_bar;
		private Button login_button;
		
		private ProgressDialog progressDialog;
		
		/// <summary>
		/// Both are static; thread_remember_me copies the checkbox state on the UI thread so the
		/// worker thread reads a plain bool.
		/// </summary>
		private static Thread login_thread;
		private static bool thread_remember_me;
		
		// OVERIDED FUNCTIONS
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);

			SetContentView (Resource.Layout.login_layout);
			
			login_username_txt=FindViewById<EditText>(Resource.Id.login_username_txt);
			login_password_txt=FindViewById<EditText>(Resource.Id.login_password_txt);
			cydelor_host_txt=FindViewById<EditText>(Resource.Id.cydelor_host_txt);
			remember_me_checkbox=FindViewById<CheckBox>(Resource.Id.remember_me_button);
			login_progress_bar=FindViewById<ProgressBar>(Resource.Id.login_progress_bar);
			login_button=FindViewById<Button>(Resource.Id.login_button);
			
			// The progress bar stays hidden until a login attempt starts.
			login_progress_bar.Visibility=ViewStates.Invisible;
			login_button.Click+=login_button_Click;
			
			login_username_txt.Text=cydelor_module.GET_local_config("username");
			login_password_txt.Text=cydelor_module.GET_local_config("password");
			cydelor_module.SERVER_PORT=80;
			
			cydelor_host_txt.Hint="CydeLor Server";
			cydelor_host_txt.Text=cydelor_module.GET_local_config("server");
			cydelor_host_txt.AfterTextChanged+=cydelor_host_txt_Changed;
			
			// Remember-me starts checked only when all three saved values are non-empty.
			if(login_username_txt.Text!=""&&login_password_txt.Text!=""&&cydelor_host_txt.Text!="")
			{
				remember_me_checkbox.Checked=true;
			}
			else
			{
				remember_me_checkbox.Checked=false;
			}
		}

		protected override void OnStart()
		{
			base.OnStart();
			
			// True here means an earlier login succeeded and the screen is being shown again; the
			// flag is cleared so the toast appears only once.
			if(logged_in)
			{
				logged_in=false;
				
				if(!remember_me_checkbox.Checked)
				{
					login_username_txt.Text="";
					login_password_txt.Text="";
					cydelor_host_txt.Text="";
				}
				
				Toast.MakeText(this,"You have successfully logged out",ToastLength.Short).Show();
			}
		}
		
		// EVENTS
		private void cydelor_host_txt_Changed(object sender,EventArgs e)
		{
			// Any edit to the host resets the port to 80, so a port set earlier does not carry
			// over to a different host.
			cydelor_module.SERVER_PORT=80;
		}
		
		private void login_button_Click(object sender,EventArgs e)
		{
			// Becomes true as soon as one check fails; each later check is skipped then, so at
			// most one alert is shown.
			bool not_authenticated=false;
			
			thread_remember_me=remember_me_checkbox.Checked;
			
			if(login_username_txt.Text==""&&not_authenticated==false)
			{
				not_authenticated=true;
				AlertDialog.Builder alert=new AlertDialog.Builder(this);
				alert.SetIconAttribute(Android.Resource.Attribute.AlertDialogIcon);
				alert.SetMessage("Please specifiy a password before continuing");
				alert.SetTitle("Password not specified");
				alert.SetPositiveButton("OK",(senderAlert, args)=>
				{
					return;
				});
				alert.Show();
			}
			else
			{
				cydelor_module.USER_NAME=login_username_txt.Text;
			}

			if(login_password_txt.Text==""&&not_authenticated==false)
			{
				not_authenticated=true;
				AlertDialog.Builder alert=new AlertDialog.Builder(this);
				alert.SetIconAttribute(Android.Resource.Attribute.AlertDialogIcon);
				alert.SetMessage("Please select a Xecure Hostname ID before continuing");
				alert.SetTitle("Xecure Hostname not specified");
				alert.SetPositiveButton("OK",(senderAlert, args)=>
				{
					return;
				});
				alert.Show();
			}
			else
			{
				cydelor_module.USER_PASSWORD=login_password_txt.Text;
				try
				{
					// Each of the 16 MD5 bytes becomes two lowercase hex digits, zero-padded below
					// 16 (10 gives "0a", 171 gives "ab"); the 32-character result is then
					// upper-cased.
					byte[] encoded_password=System.Text.Encoding.Default.GetBytes(cydelor_module.USER_PASSWORD);
					byte[] password_hash=System.Security.Cryptography.MD5.Create().ComputeHash(encoded_password);
					
					string converted_password="";
					foreach(byte character in password_hash)
					{
						if(character<16)
						{
							converted_password=converted_password+"0"+character.ToString("x");
						}
						else
						{
							converted_password+=character.ToString("x");
						}
					}
					
					cydelor_module.USER_PASSWORD=converted_password;
					cydelor_module.USER_PASSWORD=cydelor_module.USER_PASSWORD.ToUpper();
				}
				catch
				{
					// If hashing throws, the stored credentials are blanked and the flow carries
					// on with not_authenticated still false.
					cydelor_module.USER_NAME="";
					cydelor_module.USER_PASSWORD="";
					not_authenticated=false;
				}
			}
			
			if(not_authenticated==false)
			{
				if(cydelor_host_txt.Text=="")
				{
					not_authenticated=true;
					AlertDialog.Builder alert=new AlertDialog.Builder(this);
					alert.SetIconAttribute(Android.Resource.Attribute.AlertDialogIcon);
					alert.SetMessage("Please select a CydeLor Server Hostname before continuing");
					alert.SetTitle("CydeLor Server not specified");
					alert.SetPositiveButton("OK",(senderAlert, args)=>
					{
						return;
					});
					alert.Show();
				}
				else
				{
					cydelor_module.SERVER_URL=cydelor_host_txt.Text;
					cydelor_module.SERVER_URL="http://"+cydelor_module.SERVER_URL;
					cydelor_module.SERVER_URL+="/cydelor/";
				}
			}

			if(not_authenticated==false)
			{
				login_progress_bar.Visibility=ViewStates.Visible;
				
				// The dialog is indeterminate and names the host being contacted.
				progressDialog=ProgressDialog.Show(this,"Please wait...","Authenticating with "+cydelor_host_txt.Text,true);
				
				// The lookup runs off the UI thread; the worker posts its results back with
				// RunOnUiThread.
				login_thread=new Thread(new ThreadStart(obtain_user_login_details));
				
				login_thread.Start();
			}
		}

		// DELEGATES
		protected void obtain_user_login_details()
		{
			int login_response_code=0;
			
			// The return value selects the outcome: -1 means a wrong login, 0 means the server
			// could not be reached, and any other value counts as success.
			login_response_code=cydelor_database_module.GET_user_record(cydelor_module.USER_NAME);

			if(login_response_code==-1)
			{
				RunOnUiThread(()=>display_cydelor_login_failure());
			}
			else
			{
				if(login_response_code==0)
				{
					RunOnUiThread(()=>display_cydelor_server_offline_failure());
				}
				else
				{
					logged_in=true;
					
					// With remember-me on, the credentials and host are saved; a port is stored
					// only when it differs from 80, and use_ssl is then blanked.
					if(thread_remember_me)
					{
						cydelor_module.SET_local_config("username",cydelor_module.USER_NAME);
						cydelor_module.SET_local_config("password",login_password_txt.Text);
						cydelor_module.SET_local_config("server",cydelor_host_txt.Text);
						
						if(cydelor_module.SERVER_PORT!=80)
						{
							cydelor_module.SET_local_config("server_port",cydelor_module.SERVER_PORT.ToString());
							cydelor_module.SET_local_config("use_ssl","");
						}
					}
					else
					{
						// With remember-me off, every stored login and connection setting is
						// blanked.
						cydelor_module.SET_local_config("username","");
						cydelor_module.SET_local_config("password","");
						
						cydelor_module.SET_local_config("connect_via","0");
						cydelor_module.SET_local_config("server","");
						cydelor_module.SET_local_config("server_ip_address","");
						
						cydelor_module.SET_local_config("server_port","");
						
						cydelor_module.SET_local_config("use_ssl","");
					}
					
					// Finishing closes the login screen once the user is authenticated.
					RunOnUiThread(()=>Finish());
				}
			}
			
			// These lines run after every outcome, so the progress bar is hidden and the dialog
			// dismissed even after a failure alert has already hidden it.
			RunOnUiThread(()=>login_progress_bar.Visibility=ViewStates.Invisible);
			RunOnUiThread(()=>progressDialog.Dismiss());
		}
		
		/// <summary>
		/// Runs on the UI thread; it hides the progress display and then reports the SERVER_URL
		/// that could not be reached.
		/// </summary>
		private void display_cydelor_server_offline_failure()
		{
			login_progress_bar.Visibility=ViewStates.Invisible;
			progressDialog.Hide();
			
			AlertDialog.Builder alert=new AlertDialog.Builder(this);
			alert.SetIconAttribute(Android.Resource.Attribute.AlertDialogIcon);
			alert.SetMessage("CydeLor Server "+cydelor_module.SERVER_URL+" not available");
			alert.SetTitle("Could not connect to CydeLor Server");
			alert.SetPositiveButton("OK",(senderAlert, args)=>
			{
				return;
			});
			alert.Show();
		}
		
		/// <summary>
		/// Runs on the UI thread after GET_user_record returns -1; it hides the progress display
		/// and shows the login-failure alert.
		/// </summary>
		private void display_cydelor_login_failure()
		{
			login_progress_bar.Visibility=ViewStates.Invisible;
			progressDialog.Hide();
			
			AlertDialog.Builder alert=new AlertDialog.Builder(this);
			alert.SetIconAttribute(Android.Resource.Attribute.AlertDialogIcon);
			alert.SetMessage("The User Login Details Specified Are Incorrect");
			alert.SetTitle("Incorrect User Login");
			alert.SetPositiveButton("OK",(senderAlert, args)=>
			{
				return;
			});
			alert.Show();
		}
	}
}
