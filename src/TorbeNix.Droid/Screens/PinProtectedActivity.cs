using System;
using Android.Content;
using Android.Support.V7.App;

namespace TorbeNix.Droid
{
	//Base of the screens that ask for the PIN when the app comes back from the background
	public class PinProtectedActivity : AppCompatActivity
	{
		protected override void OnResume()
		{
			// The PIN screen opens on top of this one; it is not finished.
			if (Util.AskPin && SharedPrefs.IsPinEnabled)
			{
				var intent = new Intent(this, typeof(CheckPinActivity));
				intent.PutExtra("CalledFrom", "PinProtected");
				StartActivity(intent);
			}
			// Android requires base.OnResume in every branch.
			base.OnResume();
		}
	}
}
