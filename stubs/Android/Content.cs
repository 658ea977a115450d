// Stand-in for Android.Content and Android.OS.Bundle: contexts, intents with extras, and shared preferences kept in a file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.OS;
using Newtonsoft.Json;

namespace Android.OS
{
	public partial class Bundle : Java.Lang.Object
	{
		internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();

		public Bundle()
		{
		}

		public Bundle(Bundle other)
		{
			if (other != null)
				foreach (var kv in other.Values)
					Values[kv.Key] = kv.Value;
		}

		public bool ContainsKey(string key) => Values.ContainsKey(key);

		internal T Get<T>(string key, T defaultValue)
		{
			object v;
			return key != null && Values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
		}

		public void PutString(string key, string value) => Values[key] = value;

		public string GetString(string key) => Get<string>(key, null);

		public string GetString(string key, string defaultValue) => Get(key, defaultValue);
	}
}

namespace Android.Content
{
	public enum FileCreationMode
	{
		Private = 0,
		Append = 32768
	}

	[Flags]
	public enum ActivityFlags
	{
		NewTask = 0x10000000,
		ClearTop = 0x04000000,
		SingleTop = 0x20000000,
		ClearTask = 0x00008000,
		NoHistory = 0x40000000,
		ReorderToFront = 0x00020000,
		ExcludeFromRecents = 0x00800000,
		ClearWhenTaskReset = 0x00080000
	}

	public abstract partial class Context : Java.Lang.Object
	{
		public abstract ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode);

		public abstract void StartActivity(Intent intent);

		public virtual void StartActivity(Type type) => StartActivity(new Intent(this, type));

		public abstract Res.Resources Resources { get; }

		public string GetString(int resId) => Resources.GetString(resId);

		public virtual Context ApplicationContext => Application.Context;

		public virtual string PackageName => Host.PackageName;
	}

	public partial class ContextWrapper : Context
	{
		public override ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => SharedPreferences.Open(name);

		public override void StartActivity(Intent intent) => Host.StartActivity(this, intent, -1);

		public override Res.Resources Resources => Res.Resources.App;
	}

	public partial class Intent : Java.Lang.Object
	{
		public const string ActionMain = "android.intent.action.MAIN";
		public const string CategoryHome = "android.intent.category.HOME";

		internal readonly Bundle extras = new Bundle();
		internal readonly List<string> categories = new List<string>();

		public Intent()
		{
		}

		public Intent(string action)
		{
			Action = action;
		}

		public Intent(Context context, Type type)
		{
			// The context is ignored in this stub, unlike Android, which builds the component name
			// from the context's package and the class.
			ComponentType = type;
		}

		public Intent(Intent other)
		{
			Action = other.Action;
			ComponentType = other.ComponentType;
			Data = other.Data;
			Type = other.Type;
			Flags = other.Flags;
			extras = new Bundle(other.extras);
			categories.AddRange(other.categories);
		}

		/// <summary>The class the intent names (the component).</summary>
		public Type ComponentType { get; set; }

		public string Action { get; set; }

		public ActivityFlags Flags { get; set; }

		public Bundle Extras => extras.Values.Count == 0 ? null : extras;

		public Intent SetClass(Context context, Type type)
		{
			ComponentType = type;
			return this;
		}

		public Intent SetAction(string action)
		{
			Action = action;
			return this;
		}

		public Intent SetFlags(ActivityFlags flags)
		{
			Flags = flags;
			return this;
		}

		public Intent AddFlags(ActivityFlags flags)
		{
			Flags |= flags;
			return this;
		}

		public Intent AddCategory(string category)
		{
			categories.Add(category);
			return this;
		}

		public bool HasCategory(string category) => categories.Contains(category);

		public Intent PutExtra(string name, string value) => Put(name, value);
		public Intent PutExtra(string name, bool value) => Put(name, value);
		public Intent PutExtra(string name, int value) => Put(name, value);
		public Intent PutExtra(string name, long value) => Put(name, value);
		public Intent PutExtra(string name, byte[] value) => Put(name, value);
		public Intent PutExtra(string name, string[] value) => Put(name, value);

		Intent Put(string name, object value)
		{
			extras.Values[name] = value;
			return this;
		}

		public string GetStringExtra(string name) => extras.Get<string>(name, null);
		public bool GetBooleanExtra(string name, bool defaultValue) => extras.Get(name, defaultValue);
		public int GetIntExtra(string name, int defaultValue) => extras.Get(name, defaultValue);
		public byte[] GetByteArrayExtra(string name) => extras.Get<byte[]>(name, null);

		public override string ToString() => "Intent { " + (Action != null ? "act=" + Action + " " : "") + (ComponentType != null ? "cmp=" + ComponentType.Name + " " : "") + string.Join(" ", extras.Values.Select(kv => kv.Key + "=" + kv.Value)) + " }";
	}

	public interface ISharedPreferences
	{
		string GetString(string key, string defValue);
		int GetInt(string key, int defValue);
		bool GetBoolean(string key, bool defValue);
		bool Contains(string key);
		ISharedPreferencesEditor Edit();
	}

	public interface ISharedPreferencesEditor
	{
		ISharedPreferencesEditor PutString(string key, string value);
		ISharedPreferencesEditor PutInt(string key, int value);
		ISharedPreferencesEditor PutBoolean(string key, bool value);
		ISharedPreferencesEditor Remove(string key);
		ISharedPreferencesEditor Clear();
		bool Commit();
		void Apply();
	}

	/// <summary>A preference file: &lt;data&gt;/shared_prefs/&lt;name&gt;.json, written on Commit.</summary>
	sealed class SharedPreferences : ISharedPreferences, ISharedPreferencesEditor
	{
		static readonly Dictionary<string, SharedPreferences> open = new Dictionary<string, SharedPreferences>();
		readonly string path;
		readonly Dictionary<string, object> values;
		readonly object gate = new object();

		SharedPreferences(string path)
		{
			this.path = path;
			values = File.Exists(path) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(path)) : new Dictionary<string, object>();
		}

		internal static SharedPreferences Open(string name)
		{
			var path = Path.Combine(Host.DataDir, "shared_prefs", name + ".json");
			lock (open)
			{
				SharedPreferences sp;
				if (!open.TryGetValue(path, out sp))
					open[path] = sp = new SharedPreferences(path);
				return sp;
			}
		}

		object Get(string key)
		{
			lock (gate)
			{
				object v;
				return values.TryGetValue(key, out v) ? v : null;
			}
		}

		public string GetString(string key, string defValue) => Get(key) as string ?? defValue;
		/// <summary>
		/// A stored value of another type gives the default here, unlike Android, which throws
		/// ClassCastException; an int also comes back when the JSON file reloads it as a long.
		/// </summary>
		public int GetInt(string key, int defValue) => Get(key) is long l ? (int)l : Get(key) is int i ? i : defValue;
		public bool GetBoolean(string key, bool defValue) => Get(key) is bool b ? b : defValue;
		public bool Contains(string key) => Get(key) != null;
		/// <summary>
		/// The editor is the preferences object itself, so each Put, Remove or Clear is seen by
		/// readers at once, unlike Android, where edits stay buffered until Commit or Apply.
		/// </summary>
		public ISharedPreferencesEditor Edit() => this;

		ISharedPreferencesEditor Set(string key, object value)
		{
			lock (gate)
				values[key] = value;
			return this;
		}

		public ISharedPreferencesEditor PutString(string key, string value) => Set(key, value);
		public ISharedPreferencesEditor PutInt(string key, int value) => Set(key, (long)value);
		public ISharedPreferencesEditor PutBoolean(string key, bool value) => Set(key, value);

		public ISharedPreferencesEditor Remove(string key)
		{
			lock (gate)
				values.Remove(key);
			return this;
		}

		public ISharedPreferencesEditor Clear()
		{
			lock (gate)
				values.Clear();
			return this;
		}

		public bool Commit()
		{
			lock (gate)
			{
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				File.WriteAllText(path, JsonConvert.SerializeObject(values, Formatting.Indented));
			}
			// True comes back whenever the write returns; a failed write throws here, unlike
			// Android, where Commit returns false.
			return true;
		}

		/// <summary>
		/// The write to disk happens at once on the calling thread, unlike Android, whose Apply
		/// updates memory at once and writes in the background.
		/// </summary>
		public void Apply() => Commit();
	}
}

namespace Android.Content
{
	public partial class Intent
	{
		public const string ActionView = "android.intent.action.VIEW";
		public const string ActionSend = "android.intent.action.SEND";
		public const string ActionPick = "android.intent.action.PICK";
		public const string ActionGetContent = "android.intent.action.GET_CONTENT";
		public const string ExtraStream = "android.intent.extra.STREAM";
		public const string ExtraEmail = "android.intent.extra.EMAIL";
		public const string ExtraSubject = "android.intent.extra.SUBJECT";

		/// <summary>The system's "open with" picker for an intent: here the intent itself, as if the user picked the one app.</summary>
		public static Intent CreateChooser(Intent target, string title) => target;
	}

	public partial class ContentResolver
	{
		public const string SchemeContent = "content";
	}

	public abstract partial class Context
	{
		public virtual Android.Content.PM.PackageManager PackageManager => new Android.Content.PM.PackageManager();
	}
}

namespace Android.Content.PM
{
	public partial class PackageManager : Java.Lang.Object
	{
		/// <summary>The app's version from its manifest.</summary>
		public PackageInfo GetPackageInfo(string packageName, int flags) => new PackageInfo { PackageName = packageName, VersionName = Android.App.Host.VersionName };
	}

	public partial class PackageInfo : Java.Lang.Object
	{
		public string PackageName { get; set; }

		public string VersionName { get; set; }
	}
}

namespace Android
{
	/// <summary>The Android framework's own resource ids (android.R).</summary>
	public static partial class Resource
	{
		public static partial class Id
		{
			public const int Home = 16908332;
		}

		public static partial class Drawable
		{
			public const int IcMenuGallery = 17301567;
		}

		public static partial class Style
		{
			public const int ThemeDeviceDefaultDialog = 16974126;
		}
	}
}
