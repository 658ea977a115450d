// Stand-in for Android.App: the Application, activities with Android's lifecycle order and back stack, and their attributes.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App
{
	public enum Result
	{
		Canceled = 0,
		Ok = -1,
		FirstUser = 1
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed partial class ApplicationAttribute : Attribute
	{
		public string Label { get; set; }
		public string Icon { get; set; }
		public string Theme { get; set; }
		public bool AllowBackup { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed partial class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public bool MainLauncher { get; set; }
		public string Icon { get; set; }
		public string Theme { get; set; }
		public bool NoHistory { get; set; }
		public Android.Content.PM.LaunchMode LaunchMode { get; set; }
		public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
		public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
	}

	public partial class Application : ContextWrapper
	{
		static Application current;
		readonly List<IActivityLifecycleCallbacks> callbacks = new List<IActivityLifecycleCallbacks>();

		public Application()
		{
			current = this;
		}

		public Application(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : this()
		{
		}

		public static new Context Context => current;

		public virtual void OnCreate()
		{
		}

		public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => callbacks.Add(callback);

		internal void Dispatch(Action<IActivityLifecycleCallbacks> call)
		{
			foreach (var c in callbacks.ToArray())
				call(c);
		}

		public interface IActivityLifecycleCallbacks
		{
			void OnActivityCreated(Activity activity, Bundle savedInstanceState);
			void OnActivityDestroyed(Activity activity);
			void OnActivityPaused(Activity activity);
			void OnActivityResumed(Activity activity);
			void OnActivitySaveInstanceState(Activity activity, Bundle outState);
			void OnActivityStarted(Activity activity);
			void OnActivityStopped(Activity activity);
		}
	}

	public partial class Activity : ContextWrapper
	{
		internal View content;
		internal Activity caller;
		internal int requestCode = -1;
		internal Result resultCode = Result.Canceled;
		internal Intent resultData;
		internal bool resumed;

		public Intent Intent { get; set; }

		public bool IsFinishing { get; internal set; }

		public Application Application => (Application)Application.Context;

		public LayoutInflater LayoutInflater => LayoutInflater.From(this);

		protected virtual void OnCreate(Bundle savedInstanceState) => Application.Dispatch(c => c.OnActivityCreated(this, savedInstanceState));

		protected virtual void OnStart() => Application.Dispatch(c => c.OnActivityStarted(this));

		protected virtual void OnRestart()
		{
		}

		protected virtual void OnResume() => Application.Dispatch(c => c.OnActivityResumed(this));

		protected virtual void OnPause() => Application.Dispatch(c => c.OnActivityPaused(this));

		protected virtual void OnStop() => Application.Dispatch(c => c.OnActivityStopped(this));

		protected virtual void OnDestroy() => Application.Dispatch(c => c.OnActivityDestroyed(this));

		protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
		}

		public virtual void OnBackPressed() => Finish();

		/// <summary>
		/// Each activity is created with a null bundle here, unlike Android, which passes the saved
		/// state when it recreates an activity.
		/// </summary>
		internal void Create() => OnCreate(null);
		internal void Start() => OnStart();
		internal void Restart() => OnRestart();
		internal void Resume() => OnResume();
		internal void Pause() => OnPause();
		internal void Stop() => OnStop();
		internal void Destroy() => OnDestroy();
		internal void DeliverResult(int code, Result result, Intent data) => OnActivityResult(code, result, data);

		/// <summary>
		/// Any feature at any time gives true in this stub, unlike Android, which returns whether
		/// the feature is supported and throws once the content view is set.
		/// </summary>
		public bool RequestWindowFeature(WindowFeatures feature) => true;

		public virtual void SetContentView(int layoutResID) => content = LayoutInflater.Inflate(layoutResID, null);

		public virtual void SetContentView(View view) => content = view;

		public T FindViewById<T>(int id) where T : View => content?.FindViewById(id) as T;

		public View FindViewById(int id) => content?.FindViewById(id);

		public void StartActivityForResult(Intent intent, int requestCode) => Host.StartActivity(this, intent, requestCode);

		public void StartActivityForResult(Type type, int requestCode) => StartActivityForResult(new Intent(this, type), requestCode);

		public void SetResult(Result resultCode) => SetResult(resultCode, null);

		public void SetResult(Result resultCode, Intent data)
		{
			this.resultCode = resultCode;
			resultData = data;
		}

		public virtual void Finish() => Host.Finish(this);

		// Runs at once on the main thread, as Android does; posted from other threads.
		public void RunOnUiThread(Action action)
		{
			if (Looper.MainLooper.IsCurrentThread)
				action();
			else
				Looper.MainLooper.Post(action);
		}
	}
}

namespace Android.Content.PM
{
	public enum LaunchMode
	{
		Multiple = 0,
		SingleTop = 1,
		SingleTask = 2,
		SingleInstance = 3
	}

	[Flags]
	public enum ConfigChanges
	{
		Orientation = 128,
		KeyboardHidden = 32,
		ScreenSize = 1024
	}

	public enum ScreenOrientation
	{
		Unspecified = -1,
		Portrait = 1
	}
}

namespace Android.Runtime
{
	public enum JniHandleOwnership
	{
		DoNotTransfer = 0,
		TransferLocalRef = 1
	}
}

namespace Android.Support.V7.App
{
	public partial class AppCompatActivity : Android.App.Activity
	{
	}
}

namespace Android.Util
{
	public static partial class Log
	{
		/// <summary>
		/// These log methods return 0 here, unlike Android, where they return the number of bytes
		/// written.
		/// </summary>
		public static int Debug(string tag, string msg) => Write("D", tag, msg);
		public static int Info(string tag, string msg) => Write("I", tag, msg);
		public static int Warn(string tag, string msg) => Write("W", tag, msg);
		public static int Error(string tag, string msg) => Write("E", tag, msg);

		static int Write(string level, string tag, string msg)
		{
			Android.App.Host.Log(level + "/" + tag + ": " + msg);
			return 0;
		}
	}
}

namespace Java.IO
{
	public partial class File : Java.Lang.Object
	{
		public File(string path)
		{
			Path = path;
		}

		public File(File dir, string name) : this(System.IO.Path.Combine(dir.Path, name))
		{
		}

		public string Path { get; }

		// A relative path is taken from the root, the working directory of an Android app.
		public string AbsolutePath => System.IO.Path.GetFullPath(Path, "/");

		public bool Exists() => System.IO.File.Exists(Path) || System.IO.Directory.Exists(Path);

		public override string ToString() => Path;
	}
}
