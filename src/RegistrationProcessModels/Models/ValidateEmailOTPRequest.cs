namespace RegistrationProcessModels.Models
{
    /// <summary>
    /// Request to check an emailed OTP. When IsForgotPassword is omitted it is false, its default.
    /// </summary>
    public class ValidateEmailOTPRequest
    {
        /// <summary>
        /// Get or sets the email Id of user for which OTP sent received.
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// Get or sets the received OTP.
        /// </summary>
        public string OTP { get; set; }

        /// <summary>
        /// Get or sets the team name of invitation request.
        /// </summary>
        public string TeamName { get; set; }

        /// <summary>
        /// Get or sets whether the OTP was sent for a forgotten password.
        /// </summary>
        public bool IsForgotPassword { get; set; }
    }
}
