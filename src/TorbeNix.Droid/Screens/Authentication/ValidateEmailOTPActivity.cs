/*
 * Checks an email and one-time code against the backend and routes the user on from the result.
 * OnCreate reads the ViewCalledFrom and Email extras to lock fields on the forgot-password route.
 * The submit handler validates the input, sends either the forgot-password request or the login
 * request, and parses the reply into an EmailOTPResult. ValidateEmailOTPComplete writes the
 * session into SharedPrefs and starts the mobile-number, OTP or completion step. The static
 * SignInComplete stores the rest of the session, seeds default statuses, brings up messaging and
 * voice when shares exist, and opens the dashboard or the shares screen.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Support.V7.App;
using Android.Widget;
using Android.OS;
using Android.Util;
using Android.Content.PM;
using Android.Views;
using System.Net;
using TorbeNix.Droid.Custom.Dialogs;
using AndroidHUD;
using System.Net.Http;
using RegistrationProcessModels.Models;
using System.Collections.Generic;
using RegistrationProcessModels;
using SimpleModels = RegistrationProcessModels.Models;

namespace TorbeNix.Droid
{
    [Activity(Label = "ValidateEmailOTPActivity", Theme = "@style/Theme.AppCompat.Light.NoActionBar", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class ValidateEmailOTPActivity : AppCompatActivity
    {
        /// <summary>
        /// Filled from the fields on each submit and read again by ValidateEmailOTPComplete, so
        /// they hold the values of the latest attempt.
        /// </summary>
        string emailId, otp,teamname;
        Button btnvalidate;
        EditText edemail, edotp,edteamname;
        string viewCalledFrom;
        Button btnforgotpassword;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.validate_email_otp);
            edemail = FindViewById<EditText>(Resource.Id.txtEmail);
            edotp = FindViewById<EditText>(Resource.Id.txtOTP);
            edteamname = FindViewById<EditText>(Resource.Id.txtTeamName);
            btnvalidate = FindViewById<Button>(Resource.Id.btnSubmit);
            btnvalidate.Click += Btnvalidate_Click;
            // Only the exact value "ForgotPassword" changes behaviour; a missing extra becomes
            // "default" and takes the normal login route.
            viewCalledFrom = Intent.GetStringExtra("ViewCalledFrom") ?? "default";
            emailId = Intent.GetStringExtra("Email") ?? string.Empty;
            btnforgotpassword = FindViewById<Button>(Resource.Id.btnForgotPass);
            btnforgotpassword.Click += Btnforgotpassword_Click;
            // The team field is prefilled and hidden, so the team name sent with the request is
            // this value unless the forgot-password branch below replaces it with the stored team
            // name.
            edteamname.Text = "exampleteam";
            edteamname.Visibility = ViewStates.Gone;
            // Forgot-password route: the email comes from the intent and is locked, the stored
            // team name is used, and the forgot-password link is hidden.
            if (viewCalledFrom.Equals("ForgotPassword"))
            {
                edemail.Text = emailId;
                edemail.Enabled = false;
                edteamname.Text = SharedPrefs.TeamName; ;
                edteamname.Enabled = false;
                btnforgotpassword.Visibility = ViewStates.Gone;
                edotp.RequestFocus();
                edteamname.Visibility = ViewStates.Gone;
            }
            // Runs after the forgot-password block, so on either route a stored email replaces
            // whatever the intent supplied and the field stays locked.
            if (!string.IsNullOrEmpty(SharedPrefs.Email))
            {
                edemail.Text = SharedPrefs.Email;
                edemail.Enabled = false;
                edotp.RequestFocus();
            }
        }

        void Btnforgotpassword_Click(object sender, EventArgs e)
        {
            var intent = new Intent(this, typeof(ForgotPasswordActivity));
            // Uses the same ViewCalledFrom key this screen reads, with the value ForgotPassword.
            intent.PutExtra("ViewCalledFrom", "ForgotPassword");
            StartActivity(intent);
        }

        /// <summary>
        /// Declared async void so it can await inside a click handler, and every exception is
        /// caught below because none can reach a caller. Nothing is sent when
        /// Utils.ValidateOTPRules rejects the input.
        /// </summary>
        async void Btnvalidate_Click(object sender, EventArgs e)
        {
            emailId = edemail.Text;
            otp = edotp.Text;
            teamname = edteamname.Text;
            if (Utils.ValidateOTPRules(emailId, otp, viewCalledFrom, this,teamname))
            {
                    try
                    {
                        // Progress overlay with no timeout (-1); each path below closes it,
                        // whether the outcome is a reply, a missing connection or an exception.
                        AndHUD.Shared.Show(this, "Loading...", -1, MaskType.Black);
                        IRestServices serv = new RestServices();
                    // IsForgotPassword starts false and is switched on only in the forgot-password
                    // branch.
                    var req = new SimpleModels.ValidateEmailOTPRequest()
                        {
                            Email = emailId,
                            OTP = otp,
                            IsForgotPassword = false,
                            TeamName=teamname,
                        };
                        // The forgot-password route goes through ValidateOTPAsync. The other route
                        // first checks connectivity and then calls Login on the thread pool.
                        if (viewCalledFrom.Equals("ForgotPassword"))
                        {
                            req.IsForgotPassword = true;
                            var response = await serv.ValidateOTPAsync(req);
                            AndHUD.Shared.Dismiss();
                            // Only OK and InternalServerError are acted on; for any other status
                            // the overlay is closed and nothing more happens here.
                            if (response.StatusCode == HttpStatusCode.OK)
                            {
                                var responseString = response.Response;
                            var result = Utils.ParseJsonToObject<SimpleModels.EmailOTPResult>(responseString);
                                ValidateEmailOTPComplete(result);
                            }
                            else if (response.StatusCode == HttpStatusCode.InternalServerError)
                            {
                                RunOnUiThread(ShowInternalServerErrorMsg);
                            }
                        }
                        else
                        {
                            // With no connection the overlay is closed and the handler returns
                            // before any request is made.
                            if (!await Utils.CheckNetworkConnection())
                            {
                                AndHUD.Shared.Dismiss();
                                return;
                            }
                            // Task.Run keeps the Login call off the UI thread while it is awaited.
                            var response = await Task.Run(() => serv.Login(req));
                            AndHUD.Shared.Dismiss();
                            if (response.StatusCode == HttpStatusCode.OK)
                            {
                                var responseString = response.Response;
                                // Each two-character sequence of backslash plus double quote in
                                // the body is turned into a single quote before parsing, so an
                                // escaped \"hi\" inside a JSON string comes out as 'hi'.
                                responseString = responseString.Replace("\\\"", "\'");
                            var result = Utils.ParseJsonToObject<SimpleModels.EmailOTPResult>(responseString);
                                ValidateEmailOTPComplete(result);
                            }
                            else if (response.StatusCode == HttpStatusCode.InternalServerError)
                            {
                                RunOnUiThread(ShowInternalServerErrorMsg);
                            }
                        }
                    }
                    catch (HttpRequestException)
                    {
                        // HttpRequestException and TaskCanceledException, which HttpClient raises
                        // on a timeout, both show the timeout message.
                        AndHUD.Shared.Dismiss();
                        RunOnUiThread(ShowRequestTimeoutErrorMsg);
                    }
                    catch (TaskCanceledException)
                    {
                        AndHUD.Shared.Dismiss();
                        RunOnUiThread(ShowRequestTimeoutErrorMsg);
                    }
                    catch (System.Exception ex)
                    {
                        // Any other exception, including a failure while parsing the reply, shows
                        // the server error message.
                        AndHUD.Shared.Dismiss();
                        RunOnUiThread(ShowInternalServerErrorMsg);
                    }
            }
            
        }

        /// <summary>
        /// Stores the user identity and routes on resp.ValidateUser. A result that is neither Valid
        /// nor Invalid, or a Valid result whose RequestFrom is neither ForgotPassword nor SignIn,
        /// leaves the user on this screen.
        /// </summary>
        void ValidateEmailOTPComplete(EmailOTPResult resp)
        {
            // A user name that is already stored is kept; the typed email fills it only when it is
            // empty.
            if (string.IsNullOrEmpty(SharedPrefs.UserName))
            {
                SharedPrefs.UserName = emailId;
            }
            SharedPrefs.TeamName = teamname;
            if (resp.ValidateUser == UserOTPValidate.Valid)
            {
                // The token, and the role read from its claims, are replaced only when the reply
                // carries a token.
                if (!string.IsNullOrEmpty(resp.Token))
                {
                    SharedPrefs.ServiceToken = resp.Token;
                    SharedPrefs.Role = SharedPrefs.ServiceToken.GetClaimValue().Role;

                }
                var mobilenumber = resp.Mobile;
                // Stored after VerifyExtensionNumber; the branches below test this stored value
                // rather than resp.Mobile.
                SharedPrefs.MobileNumber = mobilenumber.VerifyExtensionNumber();

                switch (resp.RequestFrom)
                {
                    // An accepted forgot-password code completes sign-in directly, and
                    // SignInComplete keeps the code as the password.
                    case OTPRequestFrom.ForgotPassword:
                        SignInComplete(this, resp, emailId, otp);
                        break;
                    case OTPRequestFrom.SignIn:
                        SharedPrefs.RequestFrom = (int)resp.RequestFrom;
                        // When ValidateMobileNumberException returns true, the user must first
                        // confirm a mobile number. Otherwise the number counts as validated and
                        // the OTP screen opens with the ForgotPassword route.
                        if (Utils.ValidateMobileNumberException(SharedPrefs.MobileNumber))
                        {
                            var intentMob = new Intent(this, typeof(ValidateMobileNumberActivity));
                            // ClearTop with NewTask, followed by Finish, removes this screen so
                            // Back does not return to the email check.
                            intentMob.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
                            StartActivity(intentMob);
                            Finish();
                        }
                        else
                        {
                            SharedPrefs.IsMobilenoValidated = true;
                            Intent intent = new Intent(this, typeof(ValidateOTPActivity));
                            intent.PutExtra("ViewCalledFrom", "ForgotPassword");
                            intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
                            StartActivity(intent);
                            Finish();
                        }
                        break;
                }
            }
            else if (resp.ValidateUser == UserOTPValidate.Invalid)
            {
                if (string.IsNullOrEmpty(SharedPrefs.UserName))
                {
                    SharedPrefs.UserName = emailId;
                }
                // Unlike the Valid branch, the token is written whatever the reply holds,
                // including an empty value.
                SharedPrefs.ServiceToken = resp.Token;
                var mobilenumber = resp.Mobile;
                SharedPrefs.MobileNumber = mobilenumber.VerifyExtensionNumber();
                SharedPrefs.TeamName = teamname;

                if (Utils.ValidateMobileNumberException(SharedPrefs.MobileNumber))
                {
                    var intentMob = new Intent(this, typeof(ValidateMobileNumberActivity));
                    intentMob.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
                    StartActivity(intentMob);
                    Finish();
                }
                else
                {
                  SharedPrefs.IsMobilenoValidated = true;
                    Intent intent = new Intent(this, typeof(ValidateOTPActivity));
                    // Here the next screen receives the name of the reply's RequestFrom instead of
                    // a fixed route.
                    intent.PutExtra("ViewCalledFrom", resp.RequestFrom.ToString());
                    intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
                    StartActivity(intent);
                    Finish();
                }
            }
        }
        void ShowRequestTimeoutErrorMsg()
        {
            // Error overlay whose callback dismisses it again.
            AndHUD.Shared.ShowErrorWithStatus(this, "Request Timedout!!Error:Unable to connect to server,Please try again", MaskType.Clear, null, () =>
            {
                AndHUD.Shared.Dismiss();
            });
        }

        //The user is signed in: stores the session the backend answered and goes on to the dashboard, or to the shares screen until shares exist (also the end of the sign-in screen)
        internal static void SignInComplete(Activity activity, EmailOTPResult resp, string emailId, string otp)
        {
                        // Both verification flags are set, since reaching this point means the
                        // code was accepted.
                        SharedPrefs.IsMobilenoValidated = true;
                        SharedPrefs.IsMobileOtpValidated = true;
                        // Host and team domain come from the configured XMPP endpoint, while
                        // SharedPrefs.Domain takes the address returned in the reply.
                        Util.Hostname = EndPointMapper.XmppDomain.ToString();
                        Util.Domain = Util.Hostname;
                        // The accepted one-time code is kept as the stored password.
                        SharedPrefs.Password = otp;
                    SharedPrefs.Domain = resp.XmppIPAddress;
                    SharedPrefs.TeamToken = resp.TeamToken;
                    SharedPrefs.DisplayName = emailId;
                        SharedPrefs.TeamDomain = Util.Domain;
                        SharedPrefs.Email = emailId;
                        SharedPrefs.VoiceUserName = resp.VoiceUserName;
                        SharedPrefs.VoicePassword = resp.VoicePassword;
                        SharedPrefs.VoiceDomain = resp.VoiceDomain;
                                              

                    // The five default status messages are saved only when the local database has
                    // none, so repeated sign-ins do not add them again.
                    List<UserStatus> statuslist = SMDatabase.DataAccess.GetStatusList();
                        if (statuslist.Count == 0)
                        {
                            statuslist.Add(new UserStatus() { StatusMsg = "At Work", ModifiedDate = DateTime.Now });
                            statuslist.Add(new UserStatus() { StatusMsg = "Available", ModifiedDate = DateTime.Now });
                            statuslist.Add(new UserStatus() { StatusMsg = "Sleeping", ModifiedDate = DateTime.Now });
                            statuslist.Add(new UserStatus() { StatusMsg = "Busy", ModifiedDate = DateTime.Now });
                            statuslist.Add(new UserStatus() { StatusMsg = "Travelling", ModifiedDate = DateTime.Now });
                            SMDatabase.DataAccess.SaveUserStatus(statuslist);
                        }
                    if (SharedPrefs.SharesGenerated)
                    {
                        // If the background service is not ready, it is started. Otherwise the
                        // voice client is created if missing and registered when its
                        // RegisterationId is 0 and an email is stored, and the XMPP client is
                        // reset and reopened.
                        if (!BackgroundService.IsReady)
                        {
                            activity.StartService(new Intent("android.intent.action.MAIN").SetClass(activity, typeof(BackgroundService)));
                        }
                        else
                        {
                            if (Manager.iaxc == null)
                            {
                                Manager.Initilize(activity);
                            }
                            if (Manager.iaxc!=null && Manager.iaxc.RegisterationId == 0 && SharedPrefs.Email != null)
                            {
                                Manager.iaxc.CallerIdName = SharedPrefs.Email;
                                Manager.iaxc.Register(Manager.iaxc.GetExtensionNumber(), SharedPrefs.VoicePassword, SharedPrefs.VoiceDomain);
                            }
                            Manager.ResetXmppClient();
                            Manager.XmppOpen();
                        }
                        // The dashboard opens after either service branch. Without generated
                        // shares, the shares creation screen opens instead with the task cleared.
                        activity.StartActivity(typeof(DashboardActivity));
                    }
                    else
                    {
                        var intentStatus = new Intent(activity, typeof(SharesCreationActivity));
                        intentStatus.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
                        activity.StartActivity(intentStatus);
                    }
                        // Finishes whichever activity was passed in, on both the dashboard and the
                        // shares route.
                        activity.Finish();
        }

        void ShowInternalServerErrorMsg()
        {
            // Same overlay pattern as the timeout message, with its own dismiss callback.
            AndHUD.Shared.ShowErrorWithStatus(this, "Internal Server Error", MaskType.Clear, null, () =>
            {
                AndHUD.Shared.Dismiss();
            });
        }
    }
}
