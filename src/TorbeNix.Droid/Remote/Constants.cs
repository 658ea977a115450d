using Android.App;

namespace TorbeNix.Droid
{
    /// <summary>
    /// Configuration read from string resources on each access, plus static state shared across the
    /// forgot-password screens.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Address of the REST backend (string resource rest_base_address).
        /// </summary>
        public static string BaseProvAddress
        {
            // Read through Application.Context on every call and not cached, so a changed resource
            // takes effect without code changes.
            get { return Application.Context.GetString(Resource.String.rest_base_address); }
        }

        /// <summary>
        /// The mobile OTP validated on the forgot password path; it authorizes the new password.
        /// </summary>
        public static string VerificationCode { get; set; }

        /// <summary>
        /// The mobile number validated on the forgot password path.
        /// </summary>
        public static string ForgotPasswordMobileNumber { get; set; }

        /// <summary>
        /// Inherits the outer PreferencesConstants and adds nothing, so
        /// Constants.PreferencesConstants.Password resolves to the same key.
        /// </summary>
        public class PreferencesConstants : global::TorbeNix.Droid.PreferencesConstants
        {
        }
    }

    /// <summary>
    /// Keys of Preferences: the names of the SharedPrefs values.
    /// </summary>
    public class PreferencesConstants
    {
        public const string Password = "Password";
        public const string MobileNumber = "MobileNumber";
    }

    public static class EndPointMapper
    {
        /// <summary>
        /// Domain of the team's XMPP server (string resource xmpp_domain).
        /// </summary>
        public static string XmppDomain
        {
            get { return Application.Context.GetString(Resource.String.xmpp_domain); }
        }
    }
}
