namespace RegistrationProcessModels.Models
{
    /// <summary>
    /// OTP is a string, so a code with leading zeros stays intact.
    /// </summary>
    public class VerifyValidateEmailOTP
    {
        /// <summary>
        /// Gets or sets the email Id of user for which OTP sent received.
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// Gets or sets the received OTP.
        /// </summary>
        public string OTP { get; set; }
    }
}
