/*
 * Sets a new account password in one of two modes, chosen by the ViewCalledFrom extra. In reset
 * mode, reached from the forgot-password flow, the old-password field is hidden. In change mode,
 * reached from settings, the typed old password is first checked against the stored one. Both
 * modes run the same input checks, build a ResetPassword request, send it through a Refit client's
 * ResetPasswordAsync and move to another screen on success. Failures and exceptions are reported
 * through toasts or AndHUD error overlays, and the same mode string decides where the back button
 * leads.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Provider;
using Android.Widget;
using Android.Text;
using Android.Graphics;
using Android.Views;
using Java.IO;
using Android.Support.V7.App;
using AndroidHUD;
using RegistrationProcessModels.Models;
using TorbeNix.Interfaces;

namespace TorbeNix.Droid
{
    [Activity(Label = "ChangePasswordActivity", Theme = "@style/MyHomeTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ChangePasswordActivity : PinProtectedActivity
    {
        private EditText edoldpwd;
        private EditText ednewpwd;
        private EditText edrenewpwd;
        private Button btnchange;
        private string oldpassword;
        private string newpassword;
        private string renewpassword;
        private Android.Support.V7.App.ActionBar _actionbar;
        /// <summary>
        /// Mode string read once in OnCreate; the click and back handlers call Equals on it, so it
        /// must not be null.
        /// </summary>
        private string viewCalledFrom;
        private ImageView ivPassword;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The Secure flag keeps this window out of screenshots and shows it blank in the
            // recent-apps list while passwords are typed.
            Window.SetFlags(WindowManagerFlags.Secure, WindowManagerFlags.Secure);
            SetContentView(Resource.Layout.Password2);
            edoldpwd = FindViewById<EditText>(Resource.Id.oldpassword);
            ednewpwd = FindViewById<EditText>(Resource.Id.newpassword);
            edrenewpwd = FindViewById<EditText>(Resource.Id.retypenewpassword);
            btnchange = FindViewById<Button>(Resource.Id.btnchange);
            ivPassword = FindViewById<ImageView>(Resource.Id.ivPassword);
            btnchange.Click += BtnChange_Click;

            _actionbar = SupportActionBar;
            _actionbar.SetDisplayShowHomeEnabled(false);
            _actionbar.SetDisplayShowTitleEnabled(true);
            _actionbar.SetBackgroundDrawable(new ColorDrawable(Color.ParseColor("#0E4F6E")));
            _actionbar.Title = "Change Password";

            // Falling back to an empty string means a missing extra selects change mode instead of
            // throwing later in Equals.
            viewCalledFrom = Intent.GetStringExtra("ViewCalledFrom") ?? string.Empty;
            if (viewCalledFrom.Equals("ForgotPassword"))
            {
                _actionbar.Title = "Reset Password";
                ivPassword.Visibility = ViewStates.Gone;
                edoldpwd.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Reads all three fields on every click, then validates and sends according to the mode;
        /// async void lets the request be awaited without blocking the UI thread.
        /// </summary>
        async void BtnChange_Click(object sender, EventArgs e)
        {
            oldpassword = edoldpwd.Text;
            newpassword = ednewpwd.Text;
            renewpassword = edrenewpwd.Text;

            if (viewCalledFrom.Equals("ForgotPassword"))
            {
                if (string.IsNullOrEmpty(newpassword))
                {
                    Toast.MakeText(this, "Enter password", ToastLength.Short).Show();
                    return;
                }
                if (string.IsNullOrEmpty(renewpassword))
                {
                    Toast.MakeText(this, "Re-Enter Password", ToastLength.Short).Show();
                    return;
                }
                // Only a leading space is rejected, and both new-password fields are cleared so
                // the user starts again; for example " abc" fails while "abc " passes.
                if (newpassword.StartsWith(" "))
                {
                    Toast.MakeText(this, "Plese Enter a valid Password", ToastLength.Short).Show();
                    ednewpwd.Text = string.Empty;
                    edrenewpwd.Text = string.Empty;
                    return;
                }
                // string.Equals is an ordinal, case-sensitive comparison, so "Pass" and "pass"
                // count as a mismatch.
                if (!newpassword.Equals(renewpassword))
                {
                    Toast.MakeText(this, "New Password And Re-Typed New Password Didn't Match", ToastLength.Short).Show();
                    return;
                }

                //confirm forgot pwd.
                var resetPassword = new ResetPassword
                {
                    ForgotPassword = Constants.VerificationCode,
                    Password = newpassword,
                    Mobile = Constants.ForgotPasswordMobileNumber
                };
                // A new Refit client for Constants.BaseProvAddress is built on each click; reset
                // mode identifies the user by the verification code and mobile number held in
                // Constants, not by a service token.
                IRestServices RestService = Refit.RestService.For<IRestServices>(Constants.BaseProvAddress);
                try
                {
                    // The service answers with a bool; false shows an AndHUD error and leaves the
                    // screen open for another try.
                    var success = await RestService.ResetPasswordAsync(resetPassword);

                    if (success)
                    {
                        Toast.MakeText(this, "Successfully changed the password.", ToastLength.Short).Show();
                        // After a reset the user is sent to login with the extra set to Signup,
                        // and this screen is finished so back does not return to it.
                        Intent intent = new Intent(this, typeof(LoginActivity));
                        intent.PutExtra("ViewCalledFrom", "Signup");
                        intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearWhenTaskReset);
                        StartActivity(intent);
                        Finish();
                    }
                    else
                    {
                        AndroidHUD.AndHUD.Shared.ShowErrorWithStatus(this, "Error Reseting Password,Please Try Again",
                            MaskType.Clear, null, () =>
                            {
                                AndroidHUD.AndHUD.Shared.Dismiss();
                            });
                    }
                }
                catch (TimeoutException ex)
                {
                    // TimeoutException is caught before the general handler so a timeout gets its
                    // own message; any other exception shows the server-error overlay.
                    ShowRequestTimeoutErrorMsg();
                    return;
                }
                catch (Exception ex)
                {
                    ShowInternalServerErrorMsg();
                }
            }
            else
            {
                // In change mode the typed old password must equal the stored one before anything
                // else is checked.
                if (Preferences.GetString(Constants.PreferencesConstants.Password) != oldpassword)
                {
                    Toast.MakeText(this, "Incorrect Password", ToastLength.Short).Show();
                    return;
                }

                if (oldpassword.Equals(string.Empty))
                {
                    Toast.MakeText(this, "Empty Password", ToastLength.Short).Show();
                }



                if (string.IsNullOrEmpty(newpassword))
                {
                    Toast.MakeText(this, "Enter password", ToastLength.Short).Show();
                    return;
                }
                if (string.IsNullOrEmpty(renewpassword))
                {
                    Toast.MakeText(this, "Re-Enter Password", ToastLength.Short).Show();
                    return;
                }
                if (newpassword.StartsWith(" "))
                {
                    Toast.MakeText(this, "Plese Enter a valid Password", ToastLength.Short).Show();
                    ednewpwd.Text = string.Empty;
                    edrenewpwd.Text = string.Empty;
                    return;
                }
                if (!newpassword.Equals(renewpassword))
                {
                    Toast.MakeText(this, "New Password And Re-Typed New Password Didn't Match", ToastLength.Short).Show();
                    return;
                }
                // Change mode sends the stored service token and mobile number in place of a
                // verification code, and leaves ForgotPassword null.
                var resetPassword = new ResetPassword
                {
                    ForgotPassword = null,
                    Token = SharedPrefs.ServiceToken,
                    Password = newpassword,
                    Mobile = Preferences.GetString(PreferencesConstants.MobileNumber)
                };
                IRestServices RestService = Refit.RestService.For<IRestServices>(Constants.BaseProvAddress);
                try
                {
                    var result = await RestService.ResetPasswordAsync(resetPassword);

                    if (result)
                    {
                        // The stored password is updated only after the server accepts the change,
                        // so the next old-password check compares against the new value.
                        Preferences.AddorUpdateString(PreferencesConstants.Password, newpassword);
                        var myIntent = new Intent(this, typeof(SettingsActivity));
                        myIntent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearWhenTaskReset);
                        StartActivity(myIntent);
                        Finish();
                    }
                    else
                    {
                        Toast.MakeText(this, "Unable to change password.Please try again", ToastLength.Short).Show();
                        return;
                    }
                }
                catch (TimeoutException ex)
                {
                    ShowRequestTimeoutErrorMsg();
                    return;
                }
                catch (Exception ex)
                {
                    ShowInternalServerErrorMsg();
                }

            }
        }
        /// <summary>
        /// In change mode, back starts SettingsActivity with new-task flags before finishing; in
        /// reset mode it only finishes.
        /// </summary>
        public override void OnBackPressed()
        {
            if (!viewCalledFrom.Equals("ForgotPassword"))
            {
                Intent nextIntent = new Intent(this, typeof(SettingsActivity));
                nextIntent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearWhenTaskReset);
                StartActivity(nextIntent);
                Finish();
            }
            else
            {
                Finish();
            }

        }
        #region Snackbar
        /// <summary>
        /// Shows an AndHUD error overlay with the given text; the callback passed after the null
        /// timeout dismisses it when tapped.
        /// </summary>
        void ShowRequestTimeoutErrorMsg()
        {

            AndroidHUD.AndHUD.Shared.ShowErrorWithStatus(this, "Request Timedout!!Error:Unable to connect to server,Please try again", MaskType.Clear, null, () =>
            {
                AndroidHUD.AndHUD.Shared.Dismiss();
            });
        }
        void ShowInternalServerErrorMsg()
        {
            AndroidHUD.AndHUD.Shared.ShowErrorWithStatus(this, "Internal Server Error", MaskType.Clear, null, () =>
            {
                AndroidHUD.AndHUD.Shared.Dismiss();
            });
        }
        #endregion
    }
}
