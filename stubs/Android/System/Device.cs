// Stand-in for the device parts of Android: Android.OS extras (storage, power, build, clock), Configuration, sensors, location, media store and cursors, default preferences.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;

namespace Android.OS
{
	public interface IParcelable
	{
	}

	public interface IBinder
	{
	}

	/// <summary>External storage is the folder "sdcard" inside the host's data directory.</summary>
	public static partial class Environment
	{
		public static string DirectoryPictures => "Pictures";
		public static string DirectoryDownloads => "Download";

		public static Java.IO.File ExternalStorageDirectory
		{
			get
			{
				var dir = Path.Combine(Host.DataDir ?? Path.GetTempPath(), "sdcard");
				Directory.CreateDirectory(dir);
				return new Java.IO.File(dir);
			}
		}

		public static Java.IO.File GetExternalStoragePublicDirectory(string type) => new Java.IO.File(ExternalStorageDirectory, type);
	}

	public static partial class SystemClock
	{
		/// <summary>Milliseconds since the device booted (here: since the machine did).</summary>
		public static long ElapsedRealtime() => System.Environment.TickCount64;
	}

	public enum BuildVersionCodes
	{
		Kitkat = 19,
		Lollipop = 21,
		M = 23
	}

	public static partial class Build
	{
		public static partial class VERSION
		{
			/// <summary>The Android version the app runs on: Marshmallow.</summary>
			public static BuildVersionCodes SdkInt => BuildVersionCodes.M;
		}
	}

	[Flags]
	public enum WakeLockFlags
	{
		Partial = 1,
		ScreenDim = 6,
		ScreenBright = 10,
		Full = 26,
		ProximityScreenOff = 32,
		AcquireCausesWakeup = 268435456,
		OnAfterRelease = 536870912
	}

	public partial class PowerManager : Java.Lang.Object
	{
		public bool IsScreenOn { get; internal set; } = true;

		public WakeLock NewWakeLock(WakeLockFlags levelAndFlags, string tag) => new WakeLock(this, levelAndFlags, tag);

		public partial class WakeLock : Java.Lang.Object
		{
			readonly PowerManager pm;
			readonly WakeLockFlags flags;
			readonly string tag;
			int count;

			/// <summary>
			/// In this stub the wake-lock level flags have no effect and only AcquireCausesWakeup
			/// is read, unlike Android, where a held lock keeps the CPU or screen awake.
			/// </summary>
			internal WakeLock(PowerManager pm, WakeLockFlags flags, string tag)
			{
				this.pm = pm;
				this.flags = flags;
				this.tag = tag;
			}

			public bool IsHeld => count > 0;

			public void Acquire()
			{
				count++;
				if ((flags & WakeLockFlags.AcquireCausesWakeup) != 0)
					pm.IsScreenOn = true;
			}

			public void Release()
			{
				if (count == 0)
					throw new Java.Lang.RuntimeException("WakeLock under-locked " + tag);
				count--;
			}
		}
	}
}

namespace Android.Content.Res
{
	public enum Orientation
	{
		Undefined = 0,
		Portrait = 1,
		Landscape = 2
	}

	public partial class Configuration : Java.Lang.Object
	{
		public Orientation Orientation { get; set; } = Orientation.Portrait;
	}
}

namespace Android.Hardware
{
	public enum SensorType
	{
		Accelerometer = 1,
		Proximity = 8
	}

	public enum SensorStatus
	{
		Unreliable = 0,
		AccuracyLow = 1,
		AccuracyMedium = 2,
		AccuracyHigh = 3
	}

	public enum SensorDelay
	{
		Fastest = 0,
		Game = 1,
		Ui = 2,
		Normal = 3
	}

	public partial class Sensor : Java.Lang.Object
	{
		internal Sensor(SensorType type, float maximumRange)
		{
			Type = type;
			MaximumRange = maximumRange;
		}

		public SensorType Type { get; }

		public float MaximumRange { get; }
	}

	public partial class SensorEvent : Java.Lang.Object
	{
		internal SensorEvent(Sensor sensor, float[] values)
		{
			Sensor = sensor;
			Values = values;
			Timestamp = System.Environment.TickCount64 * 1000000;
		}

		/// <summary>When the value was measured, in nanoseconds since boot.</summary>
		public long Timestamp { get; }

		public Sensor Sensor { get; }

		public IList<float> Values { get; }
	}

	public interface ISensorEventListener
	{
		void OnAccuracyChanged(Sensor sensor, SensorStatus accuracy);
		void OnSensorChanged(SensorEvent e);
	}

	/// <summary>The device's sensors: a proximity sensor that stays "far" (nothing near the screen).</summary>
	public partial class SensorManager : Java.Lang.Object
	{
		readonly Sensor proximity = new Sensor(SensorType.Proximity, 5f);
		readonly List<ISensorEventListener> listeners = new List<ISensorEventListener>();

		/// <summary>
		/// Only the proximity sensor exists in this stub; any other type, the accelerometer too,
		/// gives null, whereas Android returns the device's sensor of that type when it has one.
		/// </summary>
		public Sensor GetDefaultSensor(SensorType type) => type == SensorType.Proximity ? proximity : null;

		/// <summary>
		/// The rate is ignored, and each registration gets just the one event posted below, always
		/// at MaximumRange, and no later ones; Android keeps delivering events at about the
		/// requested rate.
		/// </summary>
		public bool RegisterListener(ISensorEventListener listener, Sensor sensor, SensorDelay rate)
		{
			if (sensor == null)
				return false;
			listeners.Add(listener);
			// Android reports the current value right after registering
			new Android.OS.Handler().Post(() => listener.OnSensorChanged(new SensorEvent(sensor, new[] { sensor.MaximumRange })));
			return true;
		}

		public void UnregisterListener(ISensorEventListener listener) => listeners.Remove(listener);

		/// <summary>
		/// The sensor argument is ignored here and the listener is removed entirely, unlike
		/// Android, where it stays registered for its other sensors.
		/// </summary>
		public void UnregisterListener(ISensorEventListener listener, Sensor sensor) => listeners.Remove(listener);
	}
}

namespace Android.Locations
{
	public partial class Location : Java.Lang.Object
	{
		public Location(string provider)
		{
			Provider = provider;
		}

		public string Provider { get; }
		public double Latitude { get; set; }
		public double Longitude { get; set; }
	}

	/// <summary>Position from the setting "lat,lon" in the environment variable TORBENIX_LOCATION (or Host.Location); no setting, no position.</summary>
	public partial class LocationManager : Java.Lang.Object
	{
		public const string NetworkProvider = "network";

		/// <summary>
		/// The provider name is ignored, so every provider is on or off together, unlike Android,
		/// which checks the named provider.
		/// </summary>
		public bool IsProviderEnabled(string provider) => Host.Location != null || Host.AwaitingFix;

		public Location GetLastKnownLocation(string provider)
		{
			var at = Host.Location;
			return at == null ? null : new Location(provider) { Latitude = at.Value.lat, Longitude = at.Value.lon };
		}
	}

	public partial class Address : Java.Lang.Object
	{
		internal readonly List<string> lines = new List<string>();

		public int MaxAddressLineIndex => lines.Count - 1;

		public string GetAddressLine(int index) => index >= 0 && index < lines.Count ? lines[index] : null;
	}

	/// <summary>No geocoding service is reachable here: no address is found for any position.</summary>
	public partial class Geocoder : Java.Lang.Object
	{
		public Geocoder(Context context)
		{
		}

		public IList<Address> GetFromLocation(double latitude, double longitude, int maxResults) => new List<Address>();
	}
}

namespace Android.App
{
	public static partial class Host
	{
		static (double lat, double lon)? location = ParseLocation(System.Environment.GetEnvironmentVariable("TORBENIX_LOCATION"));

		/// <summary>The device's position (from TORBENIX_LOCATION="lat,lon" at start), or null when location is off.</summary>
		public static (double lat, double lon)? Location
		{
			get { return location; }
			set { location = value; }
		}

		/// <summary>Location is on, but the device has no position yet (TORBENIX_LOCATION=on at start).</summary>
		public static bool AwaitingFix { get; set; } = System.Environment.GetEnvironmentVariable("TORBENIX_LOCATION") == "on";

		static (double, double)? ParseLocation(string s)
		{
			var parts = s?.Split(',');
			double lat, lon;
			if (parts == null || parts.Length != 2 || !double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out lat) || !double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out lon))
				return null;
			return (lat, lon);
		}
	}
}

namespace Android.Database
{
	public interface ICursor : IDisposable
	{
		int Count { get; }
		bool MoveToFirst();
		bool MoveToNext();
		int GetColumnIndex(string columnName);
		int GetColumnIndexOrThrow(string columnName);
		string GetString(int columnIndex);
		void Close();
	}

	/// <summary>A cursor over rows held in memory.</summary>
	public partial class MatrixCursor : Java.Lang.Object, ICursor
	{
		readonly string[] columns;
		readonly List<object[]> rows = new List<object[]>();
		int position = -1;

		public MatrixCursor(string[] columnNames)
		{
			columns = columnNames;
		}

		public void AddRow(object[] columnValues) => rows.Add(columnValues);

		public int Count => rows.Count;

		public bool MoveToFirst()
		{
			position = 0;
			return rows.Count > 0;
		}

		public bool MoveToNext() => ++position < rows.Count;

		public int GetColumnIndex(string columnName) => Array.IndexOf(columns, columnName);

		public int GetColumnIndexOrThrow(string columnName)
		{
			var i = GetColumnIndex(columnName);
			if (i < 0)
				throw new Java.Lang.IllegalArgumentException("column '" + columnName + "' does not exist");
			return i;
		}

		public string GetString(int columnIndex)
		{
			// Off a row this stub throws IllegalStateException, unlike Android's cursors, which
			// throw CursorIndexOutOfBoundsException.
			if (position < 0 || position >= rows.Count)
				throw new Java.Lang.IllegalStateException("cursor is not on a row");
			return rows[position][columnIndex]?.ToString();
		}

		public void Close()
		{
		}
	}
}

namespace Java.Lang
{
	public partial class IllegalArgumentException : RuntimeException
	{
		public IllegalArgumentException(string message) : base(message)
		{
		}
	}
}

namespace Android.Provider
{
	public enum ThumbnailKind
	{
		MiniKind = 1,
		FullScreenKind = 2,
		MicroKind = 3
	}

	/// <summary>The media store: pictures, videos and sounds the host put on the device (Host.AddMedia), each with a content:// address.</summary>
	public static partial class MediaStore
	{
		public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
		public const string ActionVideoCapture = "android.media.action.VIDEO_CAPTURE";
		public const string ExtraOutput = "output";

		static readonly List<string> files = new List<string>();

		internal static Android.Net.Uri Add(string kind, string path)
		{
			lock (files)
			{
				files.Add(Path.GetFullPath(path));
				return Android.Net.Uri.Parse("content://media/external/" + kind + "/media/" + files.Count);
			}
		}

		/// <summary>The rows (_id, _data) of the media store for a content uri, the table uri with a selection "_id =? " or one item's uri.</summary>
		internal static Database.ICursor Query(Android.Net.Uri uri, string selection, string[] selectionArgs)
		{
			var s = uri.ToString();
			if (!s.StartsWith("content://media/"))
				return null;
			var cursor = new Database.MatrixCursor(new[] { Images.Media.InterfaceConsts.Id, Images.Media.InterfaceConsts.Data, "document_id" });
			lock (files)
			{
				int id;
				// The selection text is never parsed: any selection with exactly one argument that
				// reads as a number is taken as the id, unlike Android, which applies the
				// selection as written.
				if (int.TryParse(uri.LastPathSegment, out id) || (selection != null && selectionArgs?.Length == 1 && int.TryParse(selectionArgs[0], out id)))
				{
					if (id >= 1 && id <= files.Count)
						cursor.AddRow(new object[] { id, files[id - 1], "media:" + id });
				}
				else
					for (int i = 0; i < files.Count; i++)
						cursor.AddRow(new object[] { i + 1, files[i], "media:" + (i + 1) });
			}
			return cursor;
		}

		public static partial class Images
		{
			public static partial class Media
			{
				public static Android.Net.Uri ExternalContentUri => Android.Net.Uri.Parse("content://media/external/images/media");

				public static partial class InterfaceConsts
				{
					public const string Id = "_id";
					public const string Data = "_data";
				}
			}
		}

		public static partial class Audio
		{
			public static partial class Media
			{
				public static Android.Net.Uri ExternalContentUri => Android.Net.Uri.Parse("content://media/external/audio/media");
			}
		}
	}

	public static partial class Settings
	{
		public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";
	}
}

namespace Android.Content
{
	public partial class ContentResolver : Java.Lang.Object
	{
		/// <summary>
		/// Projection and sortOrder are ignored, so every result has the _id, _data and document_id
		/// columns in the order items were added, unlike Android, which returns only the projected
		/// columns.
		/// </summary>
		public Database.ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder) => Android.Provider.MediaStore.Query(uri, selection, selectionArgs);

		/// <summary>The MIME type of a media-store item, from its file.</summary>
		public string GetType(Android.Net.Uri uri)
		{
			using (var c = Android.Provider.MediaStore.Query(uri, null, null))
				return c != null && c.MoveToFirst() ? Android.Webkit.MimeTypeMap.Singleton.GetMimeTypeFromExtension(System.IO.Path.GetExtension(c.GetString(1)).TrimStart('.').ToLowerInvariant()) : null;
		}
	}

	public abstract partial class Context
	{
		public virtual ContentResolver ContentResolver => new ContentResolver();
	}
}

namespace Android.App
{
	public partial class Activity
	{
		public Database.ICursor ManagedQuery(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder) => ContentResolver.Query(uri, projection, selection, selectionArgs, sortOrder);

		public virtual void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
		{
		}
	}

	public static partial class Host
	{
		/// <summary>Puts a picture, video or sound file into the media store and gives its content:// address, as a gallery pick would (kind: images, video, audio).</summary>
		public static Android.Net.Uri AddMedia(string kind, string path) => Android.Provider.MediaStore.Add(kind, path);
	}
}

namespace Android.Preferences
{
	public static partial class PreferenceManager
	{
		/// <summary>The app's default preferences file, "&lt;package&gt;_preferences", in the host's data directory.</summary>
		public static ISharedPreferences GetDefaultSharedPreferences(Context context) => context.GetSharedPreferences(Host.PackageName + "_preferences", FileCreationMode.Private);
	}
}
