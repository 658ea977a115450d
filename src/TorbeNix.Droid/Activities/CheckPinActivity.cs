/*
 * A keypad screen that builds a PIN one digit at a time in an edit box and checks it against
 * SharedPrefs.AppPin once the entry reaches the stored PIN's length. All ten digit views and the
 * backspace button share one OnClick handler. A long press on backspace clears the whole entry.
 * The "CalledFrom" extra read in OnCreate decides what a correct PIN does: from "Splash" it opens
 * the dashboard or sign-in, from "Settings" it turns PIN protection off, and otherwise it just
 * closes. Back opens the home screen instead of returning to the activity underneath.
 */
namespace TorbeNix.Droid
{
	using System;

	using Android.App;
	using Android.Content;
	using Android.Content.PM;
	using Android.OS;
	using Android.Provider;
	using Android.Runtime;
	using Android.Views;
	using Android.Widget;

	[Activity(Label = "CheckPinActivity",
		ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize,
		ScreenOrientation = ScreenOrientation.Portrait,
		LaunchMode =
			Android.Content.PM.LaunchMode.SingleTop)]
	public class CheckPinActivity : Activity, View.IOnClickListener
	{
		EditText editPin;
		TextView txtView1, txtView2, txtView3, txtView4, txtView5, txtView6, txtView7, txtView8, txtView9, txtView0;
		ImageButton imageButtonBack;
		/// <summary>
		/// Caller tag from the "CalledFrom" extra, or "default" when it is missing; it picks the
		/// branch taken after a correct PIN.
		/// </summary>
		string viewFrom;

		public void OnClick(View v)
		{
			// Each digit view appends its own displayed text, so the digit entered is whatever the
			// layout shows on that view.
			switch (v.Id)
			{
				case Resource.Id.txtView1:
					editPin.Text = editPin.Text + txtView1.Text;
					break;
				case Resource.Id.txtView2:
					editPin.Text = editPin.Text + txtView2.Text;
					break;
				case Resource.Id.txtView3:
					editPin.Text = editPin.Text + txtView3.Text;
					break;
				case Resource.Id.txtView4:
					editPin.Text = editPin.Text + txtView4.Text;
					break;
				case Resource.Id.txtView5:
					editPin.Text = editPin.Text + txtView5.Text;
					break;
				case Resource.Id.txtView6:
					editPin.Text = editPin.Text + txtView6.Text;
					break;
				case Resource.Id.txtView7:
					editPin.Text = editPin.Text + txtView7.Text;
					break;
				case Resource.Id.txtView8:
					editPin.Text = editPin.Text + txtView8.Text;
					break;
				case Resource.Id.txtView9:
					editPin.Text = editPin.Text + txtView9.Text;
					break;
				case Resource.Id.txtView0:
					editPin.Text = editPin.Text + txtView0.Text;
					break;
				case Resource.Id.imgButton:
					// Backspace drops only the last character, and only when the trimmed entry is
					// not empty; for example "123" becomes "12".
					if (editPin.Text.ToString().Trim().Length > 0)
					{
						editPin.Text = editPin.Text.ToString().Substring(0, editPin.Text.ToString().Length - 1);
					}
					break;
			}

			// Nothing is checked until the entry is exactly as long as the stored PIN. With a
			// 4-digit PIN the fourth digit triggers the comparison, and a mismatch clears the box
			// so entry restarts from nothing.
			if (editPin.Text.Length == SharedPrefs.AppPin.Length)
			{
				if (SharedPrefs.AppPin == editPin.Text)
				{
					switch (this.viewFrom)
					{
						case "Splash":
							// A saved password sends the user straight to the dashboard. Without
							// one, sign-in opens with "Sign out" as its caller tag, and
							// ClearTop|SingleTop reuses any sign-in instance already on the stack.
							if (!string.IsNullOrEmpty(SharedPrefs.Password))
							{
								this.StartActivity(typeof(DashboardActivity));
								this.Finish();
							}
							else
							{
								var signInIntent = new Intent(this, typeof(SignInViewActivity));
								signInIntent.PutExtra("CalledFrom", "Sign out");
								signInIntent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop);
								this.StartActivity(signInIntent);
								this.Finish();
							}

							break;
						case "Settings":
							// Coming from Settings, a correct PIN confirms turning protection off,
							// so the flag is cleared and the stored PIN erased before closing.
							SharedPrefs.IsPinEnabled = false;
							SharedPrefs.AppPin = string.Empty;
							this.Finish();
							break;
						default:
							this.Finish();
							break;
					}

				}
				else
				{
					Toast.MakeText(this, "Invalid Pin", ToastLength.Short).Show();
					editPin.Text = string.Empty;
				}
			}
		}

		public override void OnBackPressed()
		{
			// Back starts the launcher home screen in a new task and finishes this screen, so the
			// user cannot fall through to the screen the PIN guards.
			Intent intent = new Intent(Intent.ActionMain);
			intent.AddCategory(Intent.CategoryHome);
			intent.SetFlags(ActivityFlags.NewTask);
			this.StartActivity(intent);
			this.Finish();
		}

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			this.RequestWindowFeature(WindowFeatures.NoTitle);

			SetContentView(Resource.Layout.CheckPinActivity);
			this.viewFrom = this.Intent.GetStringExtra("CalledFrom") ?? "default";

			editPin = FindViewById<EditText>(Resource.Id.pinedit);

			txtView1 = FindViewById<TextView>(Resource.Id.txtView1);
			txtView1.SetOnClickListener(this);
			txtView2 = FindViewById<TextView>(Resource.Id.txtView2);
			txtView2.SetOnClickListener(this);
			txtView3 = FindViewById<TextView>(Resource.Id.txtView3);
			txtView3.SetOnClickListener(this);
			txtView4 = FindViewById<TextView>(Resource.Id.txtView4);
			txtView4.SetOnClickListener(this);
			txtView5 = FindViewById<TextView>(Resource.Id.txtView5);
			txtView5.SetOnClickListener(this);
			txtView6 = FindViewById<TextView>(Resource.Id.txtView6);
			txtView6.SetOnClickListener(this);
			txtView7 = FindViewById<TextView>(Resource.Id.txtView7);
			txtView7.SetOnClickListener(this);
			txtView8 = FindViewById<TextView>(Resource.Id.txtView8);
			txtView8.SetOnClickListener(this);
			txtView9 = FindViewById<TextView>(Resource.Id.txtView9);
			txtView9.SetOnClickListener(this);
			txtView0 = FindViewById<TextView>(Resource.Id.txtView0);
			txtView0.SetOnClickListener(this);

			imageButtonBack = FindViewById<ImageButton>(Resource.Id.imgButton);
			imageButtonBack.SetOnClickListener(this);

		// A long press empties the entry, while a normal click on the same button removes one
		// character.
		imageButtonBack.LongClick += (s, e) =>
				{
					editPin.Text = String.Empty;
				};
		}
	}
}
