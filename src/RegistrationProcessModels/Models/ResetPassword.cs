namespace RegistrationProcessModels.Models
{
    /// <summary>
    /// New password request. Token and ForgotPassword carry the results of the earlier OTP steps,
    /// and Mobile identifies the user.
    /// </summary>
    public class ResetPassword
    {
        /// <summary>
        /// Get or sets the new password
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Get or sets the token for forgot password.
        /// </summary>
        public string Token { get; set; }

        /// <summary>
        /// Get or sets the verification code (the validated mobile OTP) of a forgotten password.
        /// </summary>
        public string ForgotPassword { get; set; }

        /// <summary>
        /// Get or sets the mobile number of the user.
        /// </summary>
        public string Mobile { get; set; }
    }
}
