/*
 * Takes an e-mail and asks the backend, through RestServices.ForgotPassword, to send a one-time
 * password for that address and the stored team. On success it stores the team, opens
 * ValidateEmailOTPActivity with ViewCalledFrom "ForgotPassword" and the e-mail, and finishes
 * itself. Once the progress HUD is shown, each exit path dismisses it before any error is shown
 * through Utils.ShowError.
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
    /// Forgotten password: asks the backend to e-mail a one-time password, then checks it on the e-mail OTP screen.
    /// </summary>
    [Activity(Label = "Forgot password", Theme = "@style/Theme.AppCompat.Light.NoActionBar", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class ForgotPasswordActivity : AppCompatActivity
    {
        EditText edemail;
        Button btnsubmit;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.ForgotPasswordView);
            edemail = FindViewById<EditText>(Resource.Id.txtForgotEmail);
            btnsubmit = FindViewById<Button>(Resource.Id.btnForgotSubmit);
            btnsubmit.Click += Btnsubmit_Click;
            var email = Intent.GetStringExtra("Email");
            // An e-mail passed in the intent wins (SignInViewActivity passes whatever was typed);
            // a null or empty extra falls back to the stored e-mail.
            edemail.Text = string.IsNullOrEmpty(email) ? SharedPrefs.Email : email;
        }

        async void Btnsubmit_Click(object sender, EventArgs e)
        {
            var emailId = edemail.Text.Trim();
            // Only checks for an '@': "a@" passes, "user.example.com" is rejected.
            if (string.IsNullOrEmpty(emailId) || !emailId.Contains("@"))
            {
                ShowError("Please enter a valid e-mail");
                return;
            }
            // Without a network the click just returns; nothing here tells the user.
            if (!await Utils.CheckNetworkConnection())
                return;
            // An empty stored team falls back to "exampleteam", the same default
            // SignInViewActivity uses.
            var teamname = string.IsNullOrEmpty(SharedPrefs.TeamName) ? "exampleteam" : SharedPrefs.TeamName;
            try
            {
                AndHUD.Shared.Show(this, "Loading...", -1, MaskType.Black);
                IRestServices serv = new RestServices();
                var sent = await serv.ForgotPassword(new ForgotPassword { Email = emailId, TeamName = teamname });
                AndHUD.Shared.Dismiss();
                // A false answer is shown as no matching account; the HUD is already dismissed, so
                // the error replaces it.
                if (!sent)
                {
                    ShowError("No account found for this e-mail");
                    return;
                }
                // The team is stored only after the backend accepted the request, so a failed
                // attempt leaves the stored team unchanged.
                SharedPrefs.TeamName = teamname;
                Toast.MakeText(this, "A one-time password was sent to " + emailId, ToastLength.Long).Show();
                var intent = new Intent(this, typeof(ValidateEmailOTPActivity));
                intent.PutExtra("ViewCalledFrom", "ForgotPassword");
                intent.PutExtra("Email", emailId);
                StartActivity(intent);
                // Finishing removes this screen, so Back from the OTP screen skips it.
                Finish();
            }
            catch (HttpRequestException)
            {
                AndHUD.Shared.Dismiss();
                ShowError("Request Timedout!!Error:Unable to connect to server,Please try again");
            }
            catch (Exception)
            {
                AndHUD.Shared.Dismiss();
                ShowError("Internal Server Error");
            }
        }

        void ShowError(string message) => Utils.ShowError(this, message);
    }
}
