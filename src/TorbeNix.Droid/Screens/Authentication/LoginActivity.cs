/*
 * Reuses the sign-in screen of SignInViewActivity and only changes its message and prefilled
 * e-mail according to the caller.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace TorbeNix.Droid
{
    /// <summary>
    /// Sign in with the password just chosen: after sign up, or after a forgotten password was reset.
    /// </summary>
    [Activity(Label = "Login", Theme = "@style/Theme.AppCompat.Light.NoActionBar", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class LoginActivity : SignInViewActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Only the extra "Signup" (sent by SignUpActivity) gets the new-password message; any
            // other value, or none, gets the plain one.
            var viewCalledFrom = Intent.GetStringExtra("ViewCalledFrom") ?? "default";
            tvmessage.Text = viewCalledFrom.Equals("Signup")
                ? "Your password is set. Sign in with your new password."
                : "Sign in with your password.";
            // Runs after the base prefill and overrides it; an empty "Email" extra is not null, so
            // the chain stops there, the check below skips, and the base's prefill stays.
            var email = Intent.GetStringExtra("Email") ?? SharedPrefs.Email ?? SharedPrefs.UserName;
            if (!string.IsNullOrEmpty(email))
            {
                edemail.Text = email;
                edpassword.RequestFocus();
            }
        }
    }
}
