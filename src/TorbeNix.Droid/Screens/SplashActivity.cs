using System;
using Android.App;
using Android.Content;
using Android.OS;

namespace TorbeNix.Droid
{
	[Activity(Label = "TorbeNix", MainLauncher = true, NoHistory = true, Theme = "@style/Theme.AppCompat.Light.NoActionBar")]
	public class SplashActivity : Activity
	{
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			// Set before any SharedPrefs read below.
			SharedPrefs.context = this;
			//A signed-in user stays connected while the app runs
			if (!string.IsNullOrEmpty(SharedPrefs.Password) && !BackgroundService.IsReady)
			{
				StartService(new Intent(Intent.ActionMain).SetClass(this, typeof(BackgroundService)));
			}
			// A PIN, when enabled, comes before every other route.
			if (SharedPrefs.IsPinEnabled)
			{
				var intent = new Intent(this, typeof(CheckPinActivity));
				intent.PutExtra("CalledFrom", "Splash");
				StartActivity(intent);
			}
			else if (!string.IsNullOrEmpty(SharedPrefs.Password))
			{
				StartActivity(typeof(DashboardActivity));
			}
			else if (!string.IsNullOrEmpty(SharedPrefs.Email))
			{
				//Signed out: sign in again, as after the PIN (CheckPinActivity)
				var signInIntent = new Intent(this, typeof(SignInViewActivity));
				signInIntent.PutExtra("CalledFrom", "Sign out");
				StartActivity(signInIntent);
			}
			else
			{
				// No stored e-mail and no password: a new user.
				StartActivity(typeof(WelcomeActivity));
			}
			// Together with NoHistory, the splash never stays on the back stack.
			Finish();
		}
	}
}
