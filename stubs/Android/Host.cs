// Stand-in for the Android system around the app (the "phone"): starts the app, keeps the activity back stack, and takes a user's taps and typing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
	public static partial class Host
	{
		static readonly List<Activity> stack = new List<Activity>();
		static readonly List<string> toasts = new List<string>();
		static readonly object gate = new object();
		static Assembly app;
		// the home screen is up: a screen that finishes leaves the app in the background
		static bool inBackground;
		static StreamWriter log;

		public static string DataDir { get; private set; }

		/// <summary>The app's assembly.</summary>
		internal static Assembly App => app;

		public static string PackageName { get; private set; }

		public static string VersionName { get; private set; }

		/// <summary>The last exception that reached the main loop, as Android would have crashed the app with it.</summary>
		public static Exception Crash { get; private set; }

		/// <summary>Every toast shown, oldest first.</summary>
		public static IReadOnlyList<string> Toasts
		{
			get
			{
				lock (gate)
					return toasts.ToList();
			}
		}

		/// <summary>The activity on top of the back stack, or null at the home screen.</summary>
		public static Activity Current => Looper.MainLooper.Invoke(() => stack.LastOrDefault(a => a.resumed));

		/// <summary>Starts the app from its assembly: the [Application] class, then its MainLauncher activity. The data directory holds prefs, files and the Personal folder.</summary>
		public static void Start(Assembly assembly, string dataDir)
		{
			app = assembly;
			DataDir = Path.GetFullPath(dataDir);
			Directory.CreateDirectory(DataDir);
			// Environment.SpecialFolder.Personal is $HOME/Documents on this platform (empty while it does not exist).
			System.Environment.SetEnvironmentVariable("HOME", DataDir);
			Directory.CreateDirectory(Path.Combine(DataDir, "Documents"));
			log = new StreamWriter(Path.Combine(DataDir, "logcat.txt"), true) { AutoFlush = true };
			var appClass = assembly.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<ApplicationAttribute>() != null && typeof(Application).IsAssignableFrom(t));
			var manifest = Path.Combine(Path.GetDirectoryName(assembly.Location), "AndroidManifest.xml");
			var m = File.Exists(manifest) ? XElement.Load(manifest) : null;
			PackageName = (string)m?.Attribute("package") ?? assembly.GetName().Name;
			VersionName = (string)m?.Attribute(Resources.AndroidNs + "versionName") ?? "1.0";
			Resources.Load(assembly, appClass?.Namespace ?? assembly.GetName().Name);
			Looper.MainLooper.Invoke(() =>
			{
				// [Application] classes need the (IntPtr, JniHandleOwnership) constructor, as in
				// Xamarin.Android; without it CreateInstance throws.
				var application = appClass != null ? (Application)Activator.CreateInstance(appClass, IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer) : new Application();
				application.OnCreate();
				return 0;
			});
			Launch();
		}

		/// <summary>Opens the app from the launcher icon afresh: its MainLauncher activity on a cleared back stack.</summary>
		public static void Launch()
		{
			var main = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
			StartActivity(Application.Context, new Intent(Application.Context, main).SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask), -1);
			WaitIdle();
		}

		internal static void Log(string line)
		{
			if (log != null)
				lock (log)
					log.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff ") + line);
			else
				Console.Error.WriteLine(line);
		}

		internal static void Crashed(Exception e) => Crash = e;

		internal static void Toast(string text)
		{
			lock (gate)
				toasts.Add(text);
		}

		internal static void StartActivity(Context from, Intent intent, int requestCode)
		{
			intent = new Intent(intent);
			if (!intent.HasCategory(Intent.CategoryHome) && intent.ComponentType == null && intent.Action != null)
			{
				StartExternal(from, intent, requestCode);
				return;
			}
			if (!intent.HasCategory(Intent.CategoryHome) && (intent.ComponentType == null || !typeof(Activity).IsAssignableFrom(intent.ComponentType)))
				throw new ActivityNotFoundException("No Activity found to handle " + intent);
			Looper.MainLooper.Post(() =>
			{
				if (intent.HasCategory(Intent.CategoryHome))
				{
					// the home screen: the app goes to the background
					var top = stack.LastOrDefault(a => a.resumed);
					if (top != null)
						Hide(top);
					inBackground = true;
					return;
				}
				inBackground = false;
				// the activity on screen is paused first, even when it is finishing
				var previous = stack.LastOrDefault(a => a.resumed) ?? stack.LastOrDefault(a => !a.IsFinishing);
				// ClearTask clears the stack here even without NewTask; Android ignores ClearTask
				// unless NewTask is set.
				if ((intent.Flags & ActivityFlags.ClearTask) != 0)
					foreach (var a in stack.ToArray())
						Finish(a);
				else if ((intent.Flags & ActivityFlags.ClearTop) != 0)
				{
					var i = stack.FindLastIndex(a => a.GetType() == intent.ComponentType && !a.IsFinishing);
					if (i >= 0)
						foreach (var a in stack.Skip(i).ToArray())
							Finish(a);
				}
				var activity = (Activity)Activator.CreateInstance(intent.ComponentType);
				activity.Intent = intent;
				if (requestCode >= 0)
				{
					activity.caller = from as Activity;
					activity.requestCode = requestCode;
				}
				if (previous != null && previous.resumed)
				{
					previous.resumed = false;
					previous.Pause();
				}
				stack.Add(activity);
				activity.Create();
				if (activity.IsFinishing)
					return;
				activity.Start();
				activity.resumed = true;
				activity.Resume();
				CreateOptionsMenu(activity);
				if (previous != null && !previous.IsFinishing)
					previous.Stop();
			});
		}

		static void Hide(Activity a)
		{
			a.resumed = false;
			a.Pause();
			a.Stop();
		}

		internal static void Finish(Activity activity)
		{
			if (activity.IsFinishing)
				return;
			activity.IsFinishing = true;
			Looper.MainLooper.Post(() =>
			{
				var wasTop = stack.LastOrDefault() == activity;
				stack.Remove(activity);
				if (activity.resumed)
				{
					activity.resumed = false;
					activity.Pause();
				}
				if (activity.caller != null && !activity.caller.IsFinishing)
					activity.caller.DeliverResult(activity.requestCode, activity.resultCode, activity.resultData);
				var below = stack.LastOrDefault(a => !a.IsFinishing);
				if (wasTop && below != null && !below.resumed && !inBackground)
				{
					below.Restart();
					below.Start();
					below.resumed = true;
					below.Resume();
				}
				activity.Stop();
				activity.Destroy();
			});
		}

		/// <summary>Starts an activity of the app afresh (on a cleared back stack) by its class name with string extras KEY=VALUE, as "am start" does.</summary>
		public static void Start(string activityName, string[] extras)
		{
			var type = app.GetTypes().FirstOrDefault(t => t.Name == activityName && typeof(Activity).IsAssignableFrom(t)) ?? throw new ArgumentException("no activity " + activityName);
			var intent = new Intent(Application.Context, type).SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
			foreach (var kv in extras)
			{
				var i = kv.IndexOf('=');
				intent.PutExtra(kv.Substring(0, i), kv.Substring(i + 1));
			}
			StartActivity(Application.Context, intent, -1);
			WaitIdle();
		}

		/// <summary>Waits until the main thread has nothing left to run now (pending delayed posts aside).</summary>
		public static void WaitIdle(int settleMs = 50)
		{
			var idleSince = -1L;
			while (true)
			{
				if (Looper.MainLooper.Idle)
				{
					if (idleSince < 0)
						idleSince = System.Environment.TickCount64;
					else if (System.Environment.TickCount64 - idleSince >= settleMs)
						return;
				}
				else
					idleSince = -1;
				Thread.Sleep(5);
			}
		}

		/// <summary>Waits until the condition holds on the main thread, up to the timeout; returns whether it held.</summary>
		public static bool WaitUntil(Func<bool> condition, int timeoutMs = 10000)
		{
			var end = System.Environment.TickCount64 + timeoutMs;
			while (System.Environment.TickCount64 < end)
			{
				if (Looper.MainLooper.Invoke(condition))
				{
					WaitIdle();
					return true;
				}
				Thread.Sleep(20);
			}
			return false;
		}

		public static T OnMain<T>(Func<T> f) => Looper.MainLooper.Invoke(f);

		/// <summary>The view with this Resource.Id name on the current screen (shown or not), or null.</summary>
		public static View Find(string idName)
		{
			var id = Resources.App.IdOf("Id", idName);
			return OnMain(() => id == 0 ? null : Current?.content?.FindViewById(id) ?? TitleView(Current)?.FindViewById(id));
		}

		static View Shown(string idName)
		{
			var v = FindShown(idName) ?? Find(idName);
			if (v == null || !OnMain(() => v.Shown))
				throw new ArgumentException("no view '" + idName + "' on the screen");
			return v;
		}

		public static void Tap(string idName)
		{
			var v = Shown(idName);
			OnMain(() => v.Touch() || v.PerformClick());
			WaitIdle();
		}

		public static void LongTap(string idName)
		{
			var v = Shown(idName);
			OnMain(() => v.PerformLongClick());
			WaitIdle();
		}

		public static void Type(string idName, string text)
		{
			var v = Shown(idName) as TextView ?? throw new ArgumentException("'" + idName + "' takes no text");
			// The whole text is set in one change, so text watchers see one edit, not one per key
			// as in real typing.
			OnMain(() => { v.Text = text; (v as EditText)?.SetSelection(text.Length); return 0; });
			WaitIdle();
		}

		public static void Back()
		{
			OnMain(() =>
			{
				var dialog = OpenDialog;
				if (dialog != null)
				{
					if (dialog.Cancelable)
						dialog.Dismiss();
				}
				else if (!CancelRequest())
					Current?.OnBackPressed();
				return 0;
			});
			WaitIdle();
		}

		/// <summary>The current screen as text: the activity, its shown views by id name with their state, and the toasts since the last call.</summary>
		public static string Screen()
		{
			return OnMain(() =>
			{
				var sb = new StringBuilder();
				var top = Current;
				sb.AppendLine(top == null ? "== (home screen)" : "== " + top.GetType().Name);
				if (TitleView(top) != null)
					Describe(TitleView(top), "  ", sb);
				if (top?.content != null)
					Describe(top.content, "  ", sb);
				if (top != null)
					foreach (var m in DescribeMenus(top))
						sb.AppendLine(m);
				var dialog = OpenDialog;
				if (dialog != null)
				{
					sb.AppendLine("  dialog: " + dialog.GetType().Name + " " + dialog.Describe());
					if (dialog.content != null)
						Describe(dialog.content, "    ", sb);
				}
				var request = DescribeRequest();
				if (request != null)
					sb.AppendLine(request);
				foreach (var n in notifications.ToList())
					sb.AppendLine("  notification " + n.Id + ": " + n.Notification);
				lock (gate)
				{
					foreach (var t in toasts.Skip(toastsShown))
						sb.AppendLine("  toast: " + t);
					toastsShown = toasts.Count;
				}
				if (Crash != null)
				{
					sb.AppendLine("  FATAL EXCEPTION: " + Crash.GetType().Name + ": " + Crash.Message);
					Crash = null;
				}
				return sb.ToString();
			});
		}

		static int toastsShown;

		static void Describe(View v, string indent, StringBuilder sb)
		{
			if (v.Visibility != ViewStates.Visible)
				return;
			var name = v.Id != 0 ? Resources.App.NameOf("Id", v.Id) : null;
			var state = v.Describe();
			var list = v as AdapterView<IListAdapter>;
			if (list != null)
				state = list.Count + " rows";
			if (name != null || state != null)
			{
				sb.AppendLine(indent + (name ?? "-") + " " + v.GetType().Name + (state != null ? " " + state : "") + (v.Enabled ? "" : " [disabled]"));
				indent += "  ";
			}
			var rows = list?.Rows ?? (v as AutoCompleteTextView)?.Suggestions;
			if (rows != null)
			{
				for (int i = 0; i < rows.Count; i++)
				{
					var row = new StringBuilder();
					Describe(rows[i], "", row);
					sb.AppendLine(indent + "[" + i + "] " + row.ToString().Replace(System.Environment.NewLine, " | ").TrimEnd(' ', '|'));
				}
			}
			else if (v is ViewGroup g)
				for (int i = 0; i < g.ChildCount; i++)
					Describe(g.GetChildAt(i), indent, sb);
		}
	}
}
