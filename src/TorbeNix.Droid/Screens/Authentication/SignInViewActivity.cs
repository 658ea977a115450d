/*
 * Signs a registered user in by sending e-mail and password to RestServices.Login, which takes the
 * same request type as the e-mail OTP check, with the password in the OTP field. A 200 answer
 * whose parsed EmailOTPResult is Valid stores user, team, token, role and mobile, then hands over
 * to ValidateEmailOTPActivity.SignInComplete; any other answer shows an error. The edit fields and
 * message view are protected so LoginActivity can reuse the layout and change them after this
 * OnCreate. The screen also links to forgot password and to sign up.
 */
using System;
using System.Threading.Tasks;
using System.Net;
using System.Net.Http;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using AndroidHUD;
using RegistrationProcessModels.Models;
using SimpleModels = RegistrationProcessModels.Models;

namespace TorbeNix.Droid
{
    /// <summary>
    /// Sign in of a registered user with e-mail and password (after sign out, restore, or from the start screen).
    /// </summary>
    [Activity(Label = "Sign in", Theme = "@style/Theme.AppCompat.Light.NoActionBar", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class SignInViewActivity : AppCompatActivity
    {
        /// <summary>
        /// Protected for LoginActivity, which changes them after base.OnCreate.
        /// </summary>
        protected EditText edemail, edpassword;
        protected TextView tvmessage;
        Button btnsignin, btnforgotpassword, btnsignup;
        /// <summary>
        /// Fields, not locals, because SignInComplete, reached after the awaited login, needs both.
        /// </summary>
        string emailId, password;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.NewSignInView);
            edemail = FindViewById<EditText>(Resource.Id.txtSignInEmail);
            edpassword = FindViewById<EditText>(Resource.Id.txtSignInPassword);
            tvmessage = FindViewById<TextView>(Resource.Id.tvSignInMessage);
            btnsignin = FindViewById<Button>(Resource.Id.btnSignIn);
            btnforgotpassword = FindViewById<Button>(Resource.Id.btnSignInForgotPass);
            btnsignup = FindViewById<Button>(Resource.Id.btnSignInSignUp);
            btnsignin.Click += Btnsignin_Click;
            btnforgotpassword.Click += Btnforgotpassword_Click;
            btnsignup.Click += Btnsignup_Click;

            // Two different extra keys; "Sign out" takes precedence over "Restore View", and with
            // neither the layout's own message stays.
            var calledFrom = Intent.GetStringExtra("CalledFrom") ?? "default";
            var navigateFrom = Intent.GetStringExtra("Navigate From") ?? "default";
            if (calledFrom.Equals("Sign out"))
                tvmessage.Text = "You are signed out. Sign in to continue.";
            else if (navigateFrom.Equals("Restore View"))
                tvmessage.Text = "Backup restored. Sign in to continue.";

            // Prefills the stored e-mail and moves focus to the password; LoginActivity may then
            // replace the e-mail.
            if (!string.IsNullOrEmpty(SharedPrefs.Email))
            {
                edemail.Text = SharedPrefs.Email;
                edpassword.RequestFocus();
            }
        }

        void Btnforgotpassword_Click(object sender, EventArgs e)
        {
            var intent = new Intent(this, typeof(ForgotPasswordActivity));
            intent.PutExtra("ViewCalledFrom", "ForgotPassword");
            // Passes what was typed, even if empty; ForgotPasswordActivity then falls back to the
            // stored e-mail.
            intent.PutExtra("Email", edemail.Text);
            StartActivity(intent);
        }

        void Btnsignup_Click(object sender, EventArgs e)
        {
            // Sign up starts on the e-mail OTP screen, with no extras.
            StartActivity(typeof(ValidateEmailOTPActivity));
        }

        async void Btnsignin_Click(object sender, EventArgs e)
        {
            emailId = edemail.Text.Trim();
            // The password is not trimmed, so spaces count and an all-space password passes the
            // empty check.
            password = edpassword.Text;
            if (string.IsNullOrEmpty(emailId) || !emailId.Contains("@"))
            {
                ShowError("Please enter a valid e-mail");
                return;
            }
            if (string.IsNullOrEmpty(password))
            {
                ShowError("Please enter your password");
                return;
            }
            if (!await Utils.CheckNetworkConnection())
                return;
            try
            {
                AndHUD.Shared.Show(this, "Signing in...", -1, MaskType.Black);
                IRestServices serv = new RestServices();
                // The login reuses the e-mail OTP request: the password goes in OTP, with
                // IsForgotPassword false.
                var req = new SimpleModels.ValidateEmailOTPRequest()
                {
                    Email = emailId,
                    OTP = password,
                    IsForgotPassword = false,
                    TeamName = string.IsNullOrEmpty(SharedPrefs.TeamName) ? "exampleteam" : SharedPrefs.TeamName,
                };
                // Login returns synchronously in RestServices, so it runs on a worker thread to
                // keep the UI thread free while the HUD shows.
                var response = await Task.Run(() => serv.Login(req));
                AndHUD.Shared.Dismiss();
                // Sign-in succeeds only with status 200 and a Valid result; a 200 with any other
                // ValidateUser value falls through to the credentials message.
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var result = Utils.ParseJsonToObject<SimpleModels.EmailOTPResult>(response.Response);
                    if (result.ValidateUser == UserOTPValidate.Valid)
                    {
                        SignInComplete(result, req.TeamName);
                        return;
                    }
                }
                // Example: 500 shows the server error; 401, or a 200 that is not Valid, shows
                // "Invalid e-mail or password".
                if (response.StatusCode == HttpStatusCode.InternalServerError)
                    ShowError("Internal Server Error");
                else
                    ShowError("Invalid e-mail or password");
            }
            catch (HttpRequestException)
            {
                AndHUD.Shared.Dismiss();
                ShowError("Request Timedout!!Error:Unable to connect to server,Please try again");
            }
            catch (Exception)
            {
                AndHUD.Shared.Dismiss();
                // Any other failure, such as a response that does not parse, gets the same
                // connection message as a network failure.
                ShowError("Request Timedout!!Error:Unable to connect to server,Please try again");
            }
        }

        /// <summary>
        /// Stores who signed in and hands on to the end of the e-mail OTP sign-in: the session, then the shares screen or the dashboard.
        /// </summary>
        protected void SignInComplete(EmailOTPResult resp, string teamname)
        {
            // The e-mail is stored as UserName, which SignUpActivity sends as the account e-mail
            // and LoginActivity uses as a fallback.
            SharedPrefs.UserName = emailId;
            SharedPrefs.TeamName = teamname;
            // Without a token in the result, the previous token and role stay stored.
            if (!string.IsNullOrEmpty(resp.Token))
            {
                SharedPrefs.ServiceToken = resp.Token;
                SharedPrefs.Role = SharedPrefs.ServiceToken.GetClaimValue().Role;
            }
            // Normalises the mobile, e.g. "0044 20 7946" → digits "0044207946" → "+44207946"; a
            // null or blank mobile is stored unchanged.
            SharedPrefs.MobileNumber = resp.Mobile.VerifyExtensionNumber();
            // Passes on the untrimmed password; the rest of sign-in is done in
            // ValidateEmailOTPActivity.
            ValidateEmailOTPActivity.SignInComplete(this, resp, emailId, password);
        }

        protected void ShowError(string message) => Utils.ShowError(this, message);
    }
}
