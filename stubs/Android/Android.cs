// Plain stand-in for the Android host, which these machines lack: only the types and members
// that the app calls, each doing the plain thing so that the app's code runs. Dialogs, toasts
// and notifications are recorded on their Context and printed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android
{
	public static class Resource
	{
		public static class Attribute
		{
			public const int AlertDialogIcon = 16843605;
		}
	}
}

namespace Android.Runtime
{
	public static class ResourceIdManager
	{
		public static void UpdateIdValues ()
		{
		}
	}
}

namespace Android.OS
{
	public class Bundle
	{
	}
}

namespace Android.Content.PM
{
	public enum LaunchMode { Standard, SingleTop, SingleTask, SingleInstance }

	[Flags]
	public enum PackageInfoFlags { None = 0 }

	public class ApplicationInfo
	{
		public string NonLocalizedLabel { get; set; }
	}

	public class PackageInfo
	{
		public string PackageName { get; set; }
		public string VersionName { get; set; }
	}

	public class PackageManager
	{
		private readonly Context context;

		public PackageManager (Context context)
		{
			this.context = context;
		}

		public PackageInfo GetPackageInfo (string package_name, PackageInfoFlags flags)
		{
			// An unknown package throws ArgumentException here, whereas Android throws
			// PackageManager.NameNotFoundException.
			if (package_name != context.PackageName)
				throw new ArgumentException ("Package not installed: " + package_name);
			return new PackageInfo { PackageName = package_name, VersionName = context.VersionName };
		}
	}
}

namespace Android.Content
{
	public enum FileCreationMode { Private = 0 }

	public interface ISharedPreferencesEditor
	{
		ISharedPreferencesEditor Remove (string key);
		ISharedPreferencesEditor PutString (string key, string value);
		void Apply ();
	}

	public interface ISharedPreferences
	{
		string GetString (string key, string default_value);
		ISharedPreferencesEditor Edit ();
	}

	/// <summary>Preferences kept per name in an XML file in the app's Personal folder.</summary>
	internal class SharedPreferences : ISharedPreferences, ISharedPreferencesEditor
	{
		private static readonly object file_lock = new object ();
		private readonly string path;
		private readonly List<KeyValuePair<string, string>> changes = new List<KeyValuePair<string, string>> ();

		public SharedPreferences (string name)
		{
			path = Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.Personal), "shared_prefs", name + ".xml");
		}

		private Dictionary<string, string> Load ()
		{
			var values = new Dictionary<string, string> ();
			if (File.Exists (path)) {
				var doc = new XmlDocument ();
				doc.Load (path);
				foreach (XmlElement item in doc.GetElementsByTagName ("string"))
					values [item.GetAttribute ("name")] = item.InnerText;
			}
			return values;
		}

		public string GetString (string key, string default_value)
		{
			lock (file_lock) {
				string value;
				return Load ().TryGetValue (key, out value) ? value : default_value;
			}
		}

		public ISharedPreferencesEditor Edit ()
		{
			return new SharedPreferences (Path.GetFileNameWithoutExtension (path));
		}

		public ISharedPreferencesEditor Remove (string key)
		{
			changes.Add (new KeyValuePair<string, string> (key, null));
			return this;
		}

		public ISharedPreferencesEditor PutString (string key, string value)
		{
			changes.Add (new KeyValuePair<string, string> (key, value));
			return this;
		}

		/// <summary>
		/// Changes are written to the file at once under the lock, whereas Android's Apply writes
		/// to disk in the background.
		/// </summary>
		public void Apply ()
		{
			lock (file_lock) {
				var values = Load ();
				foreach (var change in changes) {
					if (change.Value == null)
						values.Remove (change.Key);
					else
						values [change.Key] = change.Value;
				}
				changes.Clear ();
				var doc = new XmlDocument ();
				var map = doc.AppendChild (doc.CreateElement ("map"));
				foreach (var pair in values) {
					var item = (XmlElement)map.AppendChild (doc.CreateElement ("string"));
					item.SetAttribute ("name", pair.Key);
					item.InnerText = pair.Value;
				}
				Directory.CreateDirectory (Path.GetDirectoryName (path));
				doc.Save (path);
			}
		}
	}

	public class Context
	{
		/// <summary>What was shown on this context: "Alert: title: message", "Toast: text", ...</summary>
		public List<string> Shown { get; } = new List<string> ();

		public string PackageName { get; set; }
		public string VersionName { get; set; }
		public ApplicationInfo ApplicationInfo { get; } = new ApplicationInfo ();
		public PackageManager PackageManager { get; }

		public Context ()
		{
			PackageManager = new PackageManager (this);
			if (Android.App.Application.Context != null) {
				PackageName = Android.App.Application.Context.PackageName;
				VersionName = Android.App.Application.Context.VersionName;
				ApplicationInfo.NonLocalizedLabel = Android.App.Application.Context.ApplicationInfo.NonLocalizedLabel;
			}
		}

		/// <summary>The host's part: the application context as the app's manifest describes it.</summary>
		public static Context FromManifest (string manifest_path)
		{
			var doc = new XmlDocument ();
			doc.Load (manifest_path);
			XmlElement manifest = doc.DocumentElement;
			var application = (XmlElement)manifest.GetElementsByTagName ("application") [0];
			const string android = "http://schemas.android.com/apk/res/android";
			var context = new Context ();
			context.PackageName = manifest.GetAttribute ("package");
			context.VersionName = manifest.GetAttribute ("versionName", android);
			context.ApplicationInfo.NonLocalizedLabel = application.GetAttribute ("label", android);
			return context;
		}

		public const string NotificationService = "notification";

		public object GetSystemService (string name)
		{
			// Any name other than the notification service throws, whereas Android returns null
			// for a name that is not a system service.
			if (name != NotificationService)
				throw new NotSupportedException (name);
			return new Android.App.NotificationManager (this);
		}

		public ISharedPreferences GetSharedPreferences (string name, FileCreationMode mode)
		{
			return new SharedPreferences (name);
		}

		internal void Record (string entry)
		{
			lock (Shown)
				Shown.Add (entry);
			Console.WriteLine (entry);
		}
	}
}

namespace Android.App
{
	[AttributeUsage (AttributeTargets.Class)]
	public class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public string Icon { get; set; }
		public bool NoHistory { get; set; }
		public LaunchMode LaunchMode { get; set; }
	}

	public static class Application
	{
		public static Context Context { get; set; }
	}

	public class Activity : Context
	{
		/// <summary>Held while the "UI thread" runs something, so the host sees whole steps.</summary>
		public static readonly object UiLock = new object ();
		private View content;
		internal readonly List<ProgressDialog> progress_dialogs = new List<ProgressDialog> ();

		public bool IsFinishing { get; private set; }
		public LayoutInflater LayoutInflater { get { return new LayoutInflater (this); } }

		protected virtual void OnCreate (Bundle savedInstanceState)
		{
		}

		protected virtual void OnStart ()
		{
		}

		/// <summary>The host's part: create the activity.</summary>
		public void PerformCreate (Bundle savedInstanceState)
		{
			lock (UiLock)
				OnCreate (savedInstanceState);
		}

		/// <summary>The host's part: bring the activity to the front.</summary>
		public void PerformStart ()
		{
			lock (UiLock)
				OnStart ();
		}

		/// <summary>The host's part: wait until no progress dialog of this activity shows.</summary>
		public bool WaitForProgress (TimeSpan timeout)
		{
			DateTime until = DateTime.Now + timeout;
			while (DateTime.Now < until) {
				lock (UiLock)
					if (!progress_dialogs.Any (dialog => dialog.IsShowing))
						return true;
				System.Threading.Thread.Sleep (20);
			}
			return false;
		}

		public void SetContentView (int layout_id)
		{
			content = LayoutInflater.Inflate (layout_id, null);
		}

		public T FindViewById<T> (int id) where T : View
		{
			return content == null ? null : content.FindViewById<T> (id);
		}

		public void RunOnUiThread (Action action)
		{
			lock (UiLock)
				action ();
		}

		public void Finish ()
		{
			// Only the flag is set and an entry recorded; unlike Android, no OnPause, OnStop or
			// OnDestroy is called, and the activity keeps running.
			IsFinishing = true;
			Record ("Finished");
		}
	}

	public class DialogClickEventArgs : EventArgs
	{
	}

	public class AlertDialog
	{
		public class Builder
		{
			private readonly Context context;
			private string title = "", message = "";

			public Builder (Context context)
			{
				this.context = context;
			}

			/// <summary>
			/// The attribute is ignored, so no icon is set.
			/// </summary>
			public Builder SetIconAttribute (int attribute)
			{
				return this;
			}

			public Builder SetTitle (string text)
			{
				title = text;
				return this;
			}

			public Builder SetMessage (string text)
			{
				message = text;
				return this;
			}

			/// <summary>
			/// The button text and handler are dropped. The handler can never run, unlike Android,
			/// where pressing the button calls it.
			/// </summary>
			public Builder SetPositiveButton (string text, EventHandler<DialogClickEventArgs> handler)
			{
				return this;
			}

			public AlertDialog Show ()
			{
				context.Record ("Alert: " + title + ": " + message);
				return new AlertDialog ();
			}
		}
	}

	public class PendingIntent
	{
	}

	public class Notification
	{
		public string Title { get; private set; }
		public string Text { get; private set; }
		public long When { get; private set; }
		public List<string> Actions { get; } = new List<string> ();

		public class Builder
		{
			private readonly Notification notification = new Notification ();

			public Builder (Context context)
			{
			}

			public Builder SetSmallIcon (int icon)
			{
				return this;
			}

			public Builder SetContentTitle (string title)
			{
				notification.Title = title;
				return this;
			}

			public Builder SetContentText (string text)
			{
				notification.Text = text;
				return this;
			}

			public Builder SetWhen (long when)
			{
				notification.When = when;
				return this;
			}

			public Builder SetShowWhen (bool show)
			{
				return this;
			}

			public Builder AddAction (int icon, string title, PendingIntent intent)
			{
				notification.Actions.Add (title);
				return this;
			}

			public Notification Build ()
			{
				return notification;
			}
		}
	}

	public class NotificationManager
	{
		private readonly Context context;

		public NotificationManager (Context context)
		{
			this.context = context;
		}

		/// <summary>
		/// The id is ignored and every call is recorded, whereas Android replaces a shown
		/// notification that has the same id.
		/// </summary>
		public void Notify (int id, Notification notification)
		{
			DateTime when = new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds (notification.When).ToLocalTime ();
			context.Record ("Notification: " + when.ToString ("yyyy-MM-dd HH:mm:ss") + ": " + notification.Title + ": " + notification.Text + " [" + string.Join (", ", notification.Actions) + "]");
		}
	}

	public class ProgressDialog
	{
		public bool IsShowing { get; private set; }

		public static ProgressDialog Show (Context context, string title, string message, bool indeterminate)
		{
			var dialog = new ProgressDialog { IsShowing = true };
			context.Record ("Progress: " + title + ": " + message);
			var activity = context as Activity;
			if (activity != null)
				lock (Activity.UiLock)
					activity.progress_dialogs.Add (dialog);
			return dialog;
		}

		public void Hide ()
		{
			// This hides the dialog just as Dismiss does, and the dialog stays in the activity's
			// list.
			IsShowing = false;
		}

		public void Dismiss ()
		{
			Hide ();
		}
	}
}

namespace Android.Graphics
{
	public struct Color
	{
		private readonly int argb;

		public Color (int r, int g, int b)
		{
			argb = unchecked((int)0xFF000000) | (r << 16) | (g << 8) | b;
		}

		public override string ToString ()
		{
			return "#" + argb.ToString ("X8");
		}
	}
}

namespace Android.Views
{
	public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

	public class View
	{
		public int Id { get; set; }
		public ViewStates Visibility { get; set; }
		public Android.Graphics.Color BackgroundColor { get; private set; }
		public List<View> Children { get; } = new List<View> ();
		public event EventHandler Click;

		public View FindViewById (int id)
		{
			if (Id == id)
				return this;
			foreach (View child in Children) {
				View found = child.FindViewById (id);
				if (found != null)
					return found;
			}
			return null;
		}

		public T FindViewById<T> (int id) where T : View
		{
			return FindViewById (id) as T;
		}

		public void SetBackgroundColor (Android.Graphics.Color color)
		{
			BackgroundColor = color;
		}

		/// <summary>The host's part: press the view.</summary>
		public bool PerformClick ()
		{
			Click?.Invoke (this, EventArgs.Empty);
			return Click != null;
		}
	}

	public class ViewGroup : View
	{
	}

	/// <summary>Builds views from the app's layout files, shipped beside the build.</summary>
	public class LayoutInflater
	{
		private const string android = "http://schemas.android.com/apk/res/android";
		private readonly Context context;

		public LayoutInflater (Context context)
		{
			this.context = context;
		}

		private static Type ResourceClass (string nested)
		{
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies ()) {
				Type[] types;
				try {
					types = assembly.GetTypes ();
				} catch (ReflectionTypeLoadException ex) {
					types = ex.Types.Where (type => type != null).ToArray ();
				}
				foreach (Type type in types)
					if (type.Name == "Resource" && type.GetNestedType (nested) != null && type.GetNestedType ("Layout") != null)
						return type.GetNestedType (nested);
			}
			throw new InvalidOperationException ("No Resource class loaded");
		}

		public View Inflate (int resource, ViewGroup root)
		{
			Type layouts = ResourceClass ("Layout");
			FieldInfo field = layouts.GetFields ().First (f => f.IsLiteral && (int)f.GetRawConstantValue () == resource);
			string path = Path.Combine (AppDomain.CurrentDomain.BaseDirectory, "Resources", "layout", field.Name + ".axml");
			var doc = new XmlDocument ();
			doc.Load (path);
			return Build (doc.DocumentElement, ResourceClass ("Id"));
		}

		private View Build (XmlElement element, Type ids)
		{
			Type type = typeof (Android.Widget.TextView).Assembly.GetType ("Android.Widget." + element.LocalName) ?? typeof (ViewGroup);
			var view = (View)Activator.CreateInstance (type);
			string id = element.GetAttribute ("id", android);
			if (id.StartsWith ("@+id/") || id.StartsWith ("@id/")) {
				FieldInfo field = ids.GetField (id.Substring (id.IndexOf ('/') + 1));
				if (field != null)
					view.Id = (int)field.GetRawConstantValue ();
			}
			var text = view as Android.Widget.TextView;
			if (text != null) {
				text.Text = element.GetAttribute ("text", android);
				text.Hint = element.GetAttribute ("hint", android);
			}
			foreach (XmlNode child in element.ChildNodes)
				if (child is XmlElement)
					view.Children.Add (Build ((XmlElement)child, ids));
			return view;
		}
	}
}

namespace Android.Widget
{
	public class LinearLayout : ViewGroup
	{
	}

	public class ProgressBar : View
	{
	}

	public class TextView : View
	{
		public enum BufferType { Normal, Spannable, Editable }

		private string text = "";
		public string Hint { get; set; }
		public Android.Graphics.Color TextColor { get; private set; }
		public event EventHandler AfterTextChanged;

		public string Text {
			get { return text; }
			set {
				text = value ?? "";
				AfterTextChanged?.Invoke (this, EventArgs.Empty);
			}
		}

		public void SetText (string value, BufferType type)
		{
			Text = value;
		}

		public void SetTextColor (Android.Graphics.Color color)
		{
			TextColor = color;
		}
	}

	public class EditText : TextView
	{
	}

	public class Button : TextView
	{
	}

	public class CheckBox : Button
	{
		/// <summary>
		/// A plain property: PerformClick on a CheckBox does not toggle Checked here, unlike
		/// Android's CompoundButton, which flips its state when clicked.
		/// </summary>
		public bool Checked { get; set; }
	}

	public enum ToastLength { Short = 0, Long = 1 }

	public class Toast
	{
		private readonly Context context;
		private readonly string text;

		private Toast (Context context, string text)
		{
			this.context = context;
			this.text = text;
		}

		public static Toast MakeText (Context context, string text, ToastLength duration)
		{
			// The duration is ignored, and Show records the text at once.
			return new Toast (context, text);
		}

		public void Show ()
		{
			context.Record ("Toast: " + text);
		}
	}

	public abstract class BaseAdapter<T>
	{
		public abstract int Count { get; }
		public abstract T this [int position] { get; }
		public abstract View GetView (int position, View convertView, ViewGroup parent);
		public abstract long GetItemId (int position);
	}
}
