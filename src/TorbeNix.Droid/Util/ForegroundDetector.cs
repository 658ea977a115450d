/*
 * Tracks whether the app is in the foreground by registering for the Application's activity
 * lifecycle callbacks. A resume marks the app foreground at once. A pause posts a check that runs
 * CHECK_DELAY milliseconds later and marks it background only if no activity has resumed in
 * between, so moving between activities does not count as leaving. On each transition it raises
 * the matching static event and sets Util.AskPin: true on going to background, false on returning.
 * Instance holds the most recently constructed detector.
 */
using System;
using Android.App;
using Android.OS;
using Android.Util;
using Java.Lang;
using Application = Android.App.Application;

namespace TorbeNix.Droid
{
	public class ForegroundDetector : Java.Lang.Object, Application.IActivityLifecycleCallbacks
	{
		public static long CHECK_DELAY = 500;
		public static string TAG = "ForgroundDetector";

		public static event OnBecameForeground BecameForeground;
		public static event OnBecameBackground BecameBackground;

		static ForegroundDetector _instance;
		public static ForegroundDetector Instance
		{
			get {
				return _instance;
			}
		}

		bool foreground;
		public bool IsForeground
		{
			get {
				return foreground;
			}
		}
		public bool IsBackground
		{
			get { return !foreground; }
		}

		/// <summary>
		/// The app starts as not foreground, so the first resume is reported as "went foreground".
		/// </summary>
		bool paused = true;

		Handler handler = new Handler();
		Runnable check;

		public ForegroundDetector(Application application)
		{
			_instance = this;
			application.RegisterActivityLifecycleCallbacks(this);

		}

		public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
		{
		
		}

		public void OnActivityDestroyed(Activity activity)
		{
	
		}

		public void OnActivityPaused(Activity activity)
		{
			paused = true;

			if (check != null) handler.RemoveCallbacks(check);

			// The callback reads paused when it runs, not when it is posted. For example, if A
			// pauses at 0 ms and B resumes at 100 ms, paused is false at 500 ms and the app stays
			// foreground.
			handler.PostDelayed(() =>
				{
					if (foreground && paused)
					{
						foreground = false;
						Log.Info(TAG, "went background:");
						Util.AskPin = true;
						if (BecameBackground != null) BecameBackground();
					}
					else
						Log.Info(TAG, "still foreground");
				}, CHECK_DELAY);

		}

		public void OnActivityResumed(Activity activity)
		{
			paused = false;
			var wasBackground = !foreground;
			foreground = true;
			if (check != null) handler.RemoveCallbacks(check);
			if (wasBackground)
			{
				Log.Info(TAG, "went foreground");
				Util.AskPin = false;
				// Clears cached time-zone data so local-time conversions pick up any zone change
				// made while the app was in the background.
				TimeZoneInfo.ClearCachedData();
				if (BecameForeground != null) BecameForeground();
			}
			else
			{
				Log.Info(TAG, "still foreground");
			}

		}

		public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
		{
		
		}

		public void OnActivityStarted(Activity activity)
		{
			
		}

		public void OnActivityStopped(Activity activity)
		{

		}
	}
}
