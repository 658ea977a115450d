using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Widget;
using AndroidHUD;
using Newtonsoft.Json;

namespace TorbeNix.Droid
{
    //Checks and helpers of the registration screens
    public static class Utils
    {
        /// <summary>
        /// One '@', no whitespace, and at least one dot after the '@'.
        /// </summary>
        static readonly Regex EmailPattern = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        /// <summary>
        /// '+' and 8 to 15 digits, nothing else; numbers without '+' from VerifyExtensionNumber
        /// never match.
        /// </summary>
        static readonly Regex MobilePattern = new Regex(@"^\+[0-9]{8,15}$");

        /// <summary>
        /// Checks the e-mail, the one-time password and the team typed on the e-mail OTP screen; tells the user what is wrong.
        /// </summary>
        public static bool ValidateOTPRules(string email, string otp, string viewCalledFrom, Context context, string teamName)
        {
            // Only the first failing check is reported.
            string error = null;
            if (string.IsNullOrWhiteSpace(email))
                error = "Please enter your email";
            else if (!EmailPattern.IsMatch(email.Trim()))
                error = "Please enter a valid email";
            else if (string.IsNullOrWhiteSpace(otp))
                error = "Please enter the OTP";
            else if (string.IsNullOrWhiteSpace(teamName))
                error = "Please enter the team name";
            if (error != null)
            {
                Toast.MakeText(context, error, ToastLength.Short).Show();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Whether the device has a network connection.
        /// </summary>
        public static Task<bool> CheckNetworkConnection()
        {
            // The flag is read on a worker thread; callers await the result.
            return Task.Run(() => Util.IsNetworkAvailable);
        }

        /// <summary>
        /// Shows an error of a registration screen until the user taps it away.
        /// </summary>
        public static void ShowError(Activity activity, string message)
        {
            // Marshalled to the UI thread because callers may reach this after an await.
            activity.RunOnUiThread(() =>
            {
                // The error stays until tapped; the tap dismisses the HUD.
                AndHUD.Shared.ShowErrorWithStatus(activity, message, MaskType.Clear, null, () =>
                {
                    AndHUD.Shared.Dismiss();
                });
            });
        }

        public static T ParseJsonToObject<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        /// <summary>
        /// True when the mobile number is missing or not a full international number, so the user must enter it.
        /// </summary>
        public static bool ValidateMobileNumberException(string mobile)
        {
            // Inverted: true means the number is unusable and the user must enter it.
            return string.IsNullOrEmpty(mobile) || !MobilePattern.IsMatch(mobile);
        }
    }
}
