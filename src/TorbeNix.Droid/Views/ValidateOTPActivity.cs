/*
 * Screen where the user enters a one-time code for the mobile number held in SharedPrefs. OnCreate
 * wires the buttons, shows the number read-only and clears the validated flag.
 * ValidateMobileOTPComplete takes a server result and, depending on which page requested the code,
 * sets the flag and moves on to sign-up or password change. OnGlobalLayout keeps the scroll view
 * at its bottom on each layout pass.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.App;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidHUD;
using RegistrationProcessModels.Models;

namespace TorbeNix.Droid
{
	[Activity (Label = "ValidateOTPActivity",Theme = "@style/Theme.AppCompat.Light.NoActionBar", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
	public partial class ValidateOTPActivity : AppCompatActivity,ViewTreeObserver.IOnGlobalLayoutListener
	{
		ScrollView ValidateOTPScroll;
		Button btn_validate;
		Button btn_resend;
		Button btn_changemobilenumber;
		EditText edotp;
		EditText edmobilenumber;
		string otp;
		string viewCalledFrom;
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			// Create your application here
			SetContentView(Resource.Layout.ValidateOTPLayout);

			ValidateOTPScroll = FindViewById<ScrollView>(Resource.Id.validateOTPScroll);
			ValidateOTPScroll.ViewTreeObserver.AddOnGlobalLayoutListener(this);
			btn_validate = FindViewById<Button>(Resource.Id.btn_validateOTP);
			btn_resend = FindViewById<Button>(Resource.Id.btn_Resend);
			btn_changemobilenumber = FindViewById<Button>(Resource.Id.btn_changemobilenumber);
			edmobilenumber = FindViewById<EditText>(Resource.Id.ValidateOTPEditText1);
			edotp = FindViewById<EditText>(Resource.Id.ValidateOTPEditText2);

			// A missing extra becomes "default", so the switch never sees null; both branches hide
			// the change-number button, so it is hidden for every caller.
			viewCalledFrom = this.Intent.GetStringExtra("ViewCalledFrom") ?? "default";
			switch(viewCalledFrom)
			{
				case "ForgotPassword":
					btn_changemobilenumber.Visibility = ViewStates.Gone;
					break;
				default:
					btn_changemobilenumber.Visibility = ViewStates.Gone;
					break;
			}
			
			// Assignment replaces any existing paint flags rather than adding underline to them.
			btn_resend.PaintFlags = Android.Graphics.PaintFlags.UnderlineText;
			btn_changemobilenumber.PaintFlags = Android.Graphics.PaintFlags.UnderlineText;
			btn_validate.Click += Btn_validate_Click;
			btn_resend.Click += Btn_resend_Click;
			btn_changemobilenumber.Click += Btn_changemobilenumber_Click;
			edmobilenumber.Text = SharedPrefs.MobileNumber;
			edmobilenumber.Enabled = false;
			edotp.RequestFocus();
			// Reset on each creation so an earlier validation does not carry over; only
			// ValidateMobileOTPComplete sets it back to true.
			SharedPrefs.IsMobileOtpValidated = false;
		}

		void Btn_changemobilenumber_Click (object sender, EventArgs e)
		{
				Intent intent = new Intent(this, typeof(ValidateMobileNumberActivity));
				// ClearTop drops any activities above an existing ValidateMobileNumberActivity in
				// the task.
				intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop);
				intent.PutExtra("SelectedCountry", SharedPrefs.SelectedCountry);
				intent.PutExtra("CountryCode", SharedPrefs.CountryCode);
				StartActivity(intent);
				Finish();
		}

		void ValidateMobileOTPComplete(MobileOTPResult mobileOTPResult)
		{
			switch (mobileOTPResult.RequestFrom)
			{
				case OTPRequestFrom.FromSignupPage:
					// A result carrying both names stores them and opens sign-up with
					// ViewCalledFrom "Invitation". Otherwise the response text decides, and texts
					// other than the two cases below leave the screen unchanged.
					if (mobileOTPResult.FirstName != null && mobileOTPResult.LastName != null) {
						SharedPrefs.IsMobileOtpValidated = true;
						Intent signUpIntent = new Intent (this, typeof(SignUpActivity));
						SharedPrefs.FirstName = mobileOTPResult.FirstName;
						SharedPrefs.LastName = mobileOTPResult.LastName;
						signUpIntent.PutExtra ("ViewCalledFrom", "Invitation");
						StartActivity (signUpIntent);
						Finish ();
					} else {
						switch (mobileOTPResult.MobileOTPResponse) {
							case "Success":
								SharedPrefs.IsMobileOtpValidated = true;
								StartActivity (typeof(SignUpActivity));
								Finish ();
								break;
						case "Mobile not found":
							AndHUD.Shared.ShowErrorWithStatus (this, "Invalid details", MaskType.Clear,null,() => {
								AndHUD.Shared.Dismiss(null);
							},null);
							break;
						}
					}
				break;
				case OTPRequestFrom.FromForgotPasswordPage:
					// Only "Reset Password" acts here; any other response does nothing.
					if(mobileOTPResult.MobileOTPResponse.Equals("Reset Password"))
					{
						SharedPrefs.IsMobileOtpValidated = true;
						Intent resetPasswordIntent = new Intent(this,typeof(ChangePasswordActivity));
						resetPasswordIntent.PutExtra("ViewCalledFrom","ForgotPassword");
						// ClearTask empties the task, so Back cannot return to this screen.
						resetPasswordIntent.SetFlags(ActivityFlags.NewTask|ActivityFlags.ClearTask);
						StartActivity(resetPasswordIntent);
						Finish();
					}
				break;
			}
		}

		public void OnGlobalLayout()
		{
			// Focus is read before scrolling because FullScroll can move it. Afterward it is
			// restored, or, if nothing had focus, whatever the scroll focused is cleared.
			View view = this.Window.CurrentFocus;
			ValidateOTPScroll.FullScroll(FocusSearchDirection.Down);
			if (view != null)
				view.RequestFocus();
			else if(this.Window.CurrentFocus != null)
				this.Window.CurrentFocus.ClearFocus();
		}
	}
}
