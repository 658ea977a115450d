// Stand-in for the Xamarin component libraries: Xamarin.Insights (crash reports, written to the log) and Xamarin.Media (MediaPicker: the host's camera is there).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;

namespace Xamarin
{
	public static partial class Insights
	{
		public enum Severity
		{
			Warning,
			Error,
			Critical
		}

		/// <summary>True once Initialize ran; the app reports only then.</summary>
		public static bool IsInitialized { get; private set; }

		public static void Initialize(string apiKey, Context context) => IsInitialized = true;

		public static void Report(Exception exception, IDictionary<string, string> extraData = null, Severity warningLevel = Severity.Warning)
		{
			var data = extraData == null ? "" : " {" + string.Join(", ", extraData.Select(kv => kv.Key + "=" + kv.Value)) + "}";
			Android.Util.Log.Warn("Insights", warningLevel + ": " + exception + data);
		}
	}
}

namespace Xamarin.Media
{
	public partial class MediaPicker
	{
		public MediaPicker(Context context)
		{
		}

		/// <summary>The host answers camera requests with a file (the launcher's `pick PATH`), so a camera is always there.</summary>
		public bool IsCameraAvailable => true;
	}
}
