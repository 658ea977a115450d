namespace RegistrationProcessModels.Models
{
    /// <summary>
    /// All three values are strings that may be null; OTP stays text, so leading zeros survive.
    /// </summary>
    public class ValidateMobileOTPRequest
    {
        /// <summary>
        /// Gets or sets the mobile number of user for which OTP sent received.
        /// </summary>
        public string MobileNumber { get; set; }

        /// <summary>
        /// Gets or sets the token sent OTP.
        /// </summary>
        public string Token { get; set; }

        /// <summary>
        /// Gets or sets the received OTP.
        /// </summary>
        public string OTP { get; set; }
    }
}
