namespace RegistrationProcessModels.Models
{
    /// <summary>
    /// Filled in stages: the voice and team fields are for a signed-in user, as their own comments
    /// say, so they may be null in other replies.
    /// </summary>
    public class EmailOTPResult
    {
        /// <summary>
        ///Get or sets the response message of email OTP.
        /// </summary>
        public string EmailOTPResponse { get; set; }

        /// <summary>
        ///Get or sets the token for validating OTP.
        /// </summary>
        public string Token { get; set; }

        /// <summary>
        ///Get or sets the enum to indicate the action of OTP request.
        /// </summary>
        public OTPRequestFrom RequestFrom { get; set; }

        /// <summary>
        /// Get or sets the state of validating user with sent OTP.
        /// </summary>
        public UserOTPValidate ValidateUser { get; set; }

        /// <summary>
        /// Get or sets the mobile number the user was invited with.
        /// </summary>
        public string Mobile { get; set; }

        /// <summary>
        /// Get or sets the SAS URL of the team's blob container, where the chat files travel; given to a signed-in user.
        /// </summary>
        public string TeamToken { get; set; }

        /// <summary>
        /// Get or sets the address of the XMPP server.
        /// </summary>
        public string XmppIPAddress { get; set; }

        /// <summary>
        /// Get or sets the user's name on the voice (IAX) server; given to a signed-in user.
        /// </summary>
        public string VoiceUserName { get; set; }

        /// <summary>
        /// Get or sets the user's password on the voice (IAX) server.
        /// </summary>
        public string VoicePassword { get; set; }

        /// <summary>
        /// Get or sets the address of the voice (IAX) server.
        /// </summary>
        public string VoiceDomain { get; set; }
    }

    /// <summary>
    /// OTP Request source from.
    /// </summary>
    public enum OTPRequestFrom
    {
        /// <summary>
        /// Numbered explicitly; Invitation (0) is also what an unset RequestFrom holds.
        /// </summary>
        Invitation = 0,
        ForgotPassword = 1,
        SignIn = 2,
        FromSignupPage = 3,
        FromForgotPasswordPage = 4
    }

    /// <summary>
    /// Email OTP Status.
    /// </summary>
    public enum EmailOTPstatusAPI
    {
        /// <summary>
        /// Sent is 0, the default of an unset value.
        /// </summary>
        Sent = 0,
        Verified = 1
    }

    /// <summary>
    /// OTP User validation status.
    /// </summary>
    public enum UserOTPValidate
    {
        /// <summary>
        /// Valid and Invalid below are aliases sharing the values 2 and 1, so turning 1 or 2 back
        /// into a name may give either alias.
        /// </summary>
        Failed = 0,
        SuccessNewUser = 1,
        SccessExistingUser = 2,
        /// <summary>
        /// A registered user: the sign-in succeeded.
        /// </summary>
        Valid = SccessExistingUser,
        /// <summary>
        /// Not yet a registered user: the mobile number is to be validated next.
        /// </summary>
        Invalid = SuccessNewUser
    }
}
