/*
 * Collects and confirms a backup password, then uses it to encrypt the share data passed in by the
 * launching screen. The encrypted key is stored in SharedPrefs and handed on to the QR generation
 * screen. Skipping needs a confirmation; it starts the background service and opens the dashboard
 * without making a backup key. If no share data arrived, the user is sent back to create shares.
 */
using System;

using Android.Content;
using Android.Database.Sqlite;
using Android.OS;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;

using Java.Security;
using Org.Json;
using Refit;
using TorbeNix.Droid;
using static TorbeNix.Droid.SMDatabase;
using Android.App;
using Android.Preferences;
using Android.Content.PM;

namespace TorbeNix.Droid
{
	[Activity(Label = "BackUpActivity", Theme = "@style/Theme.AppCompat.Light.NoActionBar", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
	public class BackUpActivity : AppCompatActivity
	{
		//Defining widgets
		EditText edpwd;
		EditText edrepwd;
		Button btnbackup;
		Button btnskip;
		string password;
		string repassword;
		/// <summary>
		/// Read once in OnCreate from the "sharedata" extra; it stays null when the launching
		/// intent lacks that extra, which sends the backup button down its error branch.
		/// </summary>
		byte[] sharedata;
		string encryptedkey;
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			// Create your application here
			SetContentView(Resource.Layout.BackUpFrag);

			//init
			edpwd = FindViewById<EditText>(Resource.Id.edpwd);
			edrepwd = FindViewById<EditText>(Resource.Id.edrepwd);
			btnbackup = FindViewById<Button>(Resource.Id.btnBackup);
			btnskip = FindViewById<Button>(Resource.Id.btnskip);

			btnbackup.Click += Btnbackup_Click;
			btnskip.Click += Btnskip_Click;

			sharedata = Intent.GetByteArrayExtra("sharedata");

		}

		void Btnskip_Click(object sender, EventArgs e)
		{
			Android.App.AlertDialog.Builder dialog = new Android.App.AlertDialog.Builder(this);
			dialog.SetMessage("If you loose your device,you can not get backup files unless you enter Password.");
			// The service is started only when BackgroundService reports it is not ready. NewTask
			// plus ClearTask empties the back stack, so Back from the dashboard cannot return
			// here.
			dialog.SetPositiveButton("Ok", (s, ex) =>
			{
				if (!BackgroundService.IsReady)
				{
					this.StartService(new Intent("android.intent.action.MAIN").SetClass(this, typeof(BackgroundService)));
				}
				Intent intent = new Intent(this, typeof(DashboardActivity));
				intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
				this.StartActivity(intent);
				this.Finish();
			});
			dialog.SetNegativeButton("Cancel", (s, ex) =>
			{
				dialog.Dispose();
			});
			dialog.SetCancelable(false);
			dialog.Create().Show();
		}

		async void Btnbackup_Click(object sender, EventArgs e)
		{
			password = edpwd.Text.Trim();
			repassword = edrepwd.Text.Trim();

			// Checks run in this order: either field empty, then password shorter than 6, then
			// mismatch. Length is checked on the trimmed text, so "  abc12 " counts as 5
			// characters and is rejected.
			if(password == string.Empty || repassword == string.Empty)
			{
				Toast.MakeText(this, "Please enter both fields", ToastLength.Short).Show();
			}
			else if(password.Length < 6)
			{
				Toast.MakeText(this, "Password length must be minimum of 6 characters", ToastLength.Short).Show();
;			}
			else if(!password.Equals(repassword))
			{
				Toast.MakeText(this, "Both passwords are not match!Please check it", ToastLength.Short).Show();
			}
			else
			{
				if (sharedata!=null)
				{
					// Awaited on the UI thread's context, so the prefs write and the navigation
					// after it run once encryption finishes.
					encryptedkey = await Crypto.GetEncryptedKey(sharedata,password);
					SharedPrefs.ShareKey = encryptedkey;
					Intent intent = new Intent(this, typeof(QRGenerationActivity));
					intent.PutExtra("EncryptedKey", encryptedkey);
					StartActivity(intent);
					Finish();
				}
				else
				{
					Toast.MakeText(this, "Problem at generating Shares!! Pelase try again", ToastLength.Short).Show();
					// Clearing the flag makes the app treat shares as not yet created before
					// sending the user back to make them.
					SharedPrefs.SharesGenerated = false;
					StartActivity(typeof(SharesCreationActivity));
					Finish();
				}				
			}
		}
	}
}
