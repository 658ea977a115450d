/*
 * Sets the app PIN. Submit accepts a 4 to 8 digit entry that matches its repeat, stores it in
 * SharedPrefs with the PIN flag on and returns to SettingsActivity. Back also returns there
 * without saving.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;

namespace TorbeNix.Droid
{
	/// <summary>
	/// Sets the app PIN (Settings, PIN switch on): entered twice; CheckPinActivity asks it afterwards.
	/// </summary>
	[Activity(Label = "Set PIN", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTop)]
	public class PinViewActivity : Activity
	{
		EditText pin, repin;
		Button submit;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			SetContentView(Resource.Layout.PinView);
			pin = FindViewById<EditText>(Resource.Id.pin);
			repin = FindViewById<EditText>(Resource.Id.repin);
			submit = FindViewById<Button>(Resource.Id.sumbitpins);
			submit.Click += Submit_Click;
		}

		void Submit_Click(object sender, EventArgs e)
		{
			var first = pin.Text;
			// "123" and "123456789" fail the length test, "12a4" fails IsDigits.
			if (first.Length < 4 || first.Length > 8 || !IsDigits(first))
			{
				Toast.MakeText(this, "The PIN must have 4 to 8 digits", ToastLength.Short).Show();
				return;
			}
			if (first != repin.Text)
			{
				Toast.MakeText(this, "The PINs do not match", ToastLength.Short).Show();
				// Only the repeat field is cleared; the first entry stays for another try.
				repin.Text = string.Empty;
				return;
			}
			SharedPrefs.AppPin = first;
			SharedPrefs.IsPinEnabled = true;
			Toast.MakeText(this, "PIN set", ToastLength.Short).Show();
			BackToSettings();
		}

		/// <summary>
		/// Accepts only '0' to '9', not other Unicode digits; an empty string returns true, but the
		/// length check has already excluded it.
		/// </summary>
		static bool IsDigits(string s)
		{
			foreach (var c in s)
				if (c < '0' || c > '9')
					return false;
			return true;
		}

		public override void OnBackPressed()
		{
			BackToSettings();
		}

		void BackToSettings()
		{
			var intent = new Intent(this, typeof(SettingsActivity));
			// ClearTop removes the activities above an existing SettingsActivity instead of
			// stacking a new one over this screen.
			intent.SetFlags(ActivityFlags.ClearTop);
			StartActivity(intent);
			Finish();
		}
	}
}
