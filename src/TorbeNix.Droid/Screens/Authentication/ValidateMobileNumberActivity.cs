/*
 * Builds an international mobile number from a country code and a local number, normalises it with
 * VerifyExtensionNumber and checks it against Utils' pattern of '+' and 8 to 15 digits.
 * RestServices.SendOTPTOValidateMobileNo then asks the backend to send an SMS OTP to it, sending
 * the stored service token with the request. On success the code, country, number and a validated
 * flag are stored, and ValidateOTPActivity opens with the stored request origin as ViewCalledFrom;
 * this screen finishes.
 */
using System;
using System.Net.Http;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.App;
using Android.Widget;
using AndroidHUD;
using RegistrationProcessModels.Models;

namespace TorbeNix.Droid
{
    /// <summary>
    /// Entry of the mobile number when the backend has none for the user: the SMS OTP is sent to it, then checked on ValidateOTPActivity.
    /// </summary>
    [Activity(Label = "Mobile number", Theme = "@style/Theme.AppCompat.Light.NoActionBar", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class ValidateMobileNumberActivity : AppCompatActivity
    {
        EditText edcountrycode, edmobilenumber;
        Button btnsendotp;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.ValidateMobileNumberView);
            edcountrycode = FindViewById<EditText>(Resource.Id.txtCountryCode);
            edmobilenumber = FindViewById<EditText>(Resource.Id.txtMobileNumber);
            btnsendotp = FindViewById<Button>(Resource.Id.btnSendOTP);
            btnsendotp.Click += Btnsendotp_Click;
            // A CountryCode extra wins over the stored code; the SelectedCountry extra is read
            // only after a successful send.
            edcountrycode.Text = Intent.GetStringExtra("CountryCode") ?? SharedPrefs.CountryCode;
            edmobilenumber.RequestFocus();
        }

        async void Btnsendotp_Click(object sender, EventArgs e)
        {
            var code = (edcountrycode.Text ?? string.Empty).Trim();
            var number = (edmobilenumber.Text ?? string.Empty).Trim();
            // Adds a missing '+', so "44" and "+44" both give "+44"; an empty code stays empty.
            if (!string.IsNullOrEmpty(code) && !code.StartsWith("+"))
                code = "+" + code;
            // Example: "+44" and "20 7946 0000" → "+4420 7946 0000" → "+442079460000", twelve
            // digits, which passes.
            var mobile = (code + number).VerifyExtensionNumber();
            // With an empty code, "0044 20..." still becomes "+44..." through the "00" rule; a
            // number with no '+' or "00" prefix fails the pattern.
            if (string.IsNullOrEmpty(number) || Utils.ValidateMobileNumberException(mobile))
            {
                ShowError("Please enter a valid mobile number");
                return;
            }
            if (!await Utils.CheckNetworkConnection())
                return;
            try
            {
                AndHUD.Shared.Show(this, "Sending OTP...", -1, MaskType.Black);
                IRestServices serv = new RestServices();
                var sent = await serv.SendOTPTOValidateMobileNo(new ValidateMobileOTPRequest
                {
                    MobileNumber = mobile,
                    Token = SharedPrefs.ServiceToken,
                });
                AndHUD.Shared.Dismiss();
                // A false answer is reported as a number that does not match the invitation.
                if (!sent)
                {
                    ShowError("This mobile number is not the one of your invitation");
                    return;
                }
                // These values are stored only after the backend accepted the number.
                SharedPrefs.CountryCode = code;
                // Keeps the previous SelectedCountry when no extra was passed.
                SharedPrefs.SelectedCountry = Intent.GetStringExtra("SelectedCountry") ?? SharedPrefs.SelectedCountry;
                SharedPrefs.MobileNumber = mobile;
                SharedPrefs.IsMobilenoValidated = true;
                var intent = new Intent(this, typeof(ValidateOTPActivity));
                // The stored number is cast to OTPRequestFrom, so ViewCalledFrom gets the member's
                // name, or the number itself if no member has that value.
                intent.PutExtra("ViewCalledFrom", ((OTPRequestFrom)SharedPrefs.RequestFrom).ToString());
                intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
                StartActivity(intent);
                Finish();
            }
            catch (HttpRequestException)
            {
                // Dismissing first lets the error HUD replace the progress one.
                AndHUD.Shared.Dismiss();
                ShowError("Request Timedout!!Error:Unable to connect to server,Please try again");
            }
        }

        void ShowError(string message) => Utils.ShowError(this, message);
    }
}
