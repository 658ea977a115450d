namespace RegistrationProcessModels.Models
{
    /// <summary>
    /// Final step for an invited user. It combines the invitation (Email, TeamName), the mobile
    /// number validated before, the chosen name and password, and the Token returned with the email
    /// OTP.
    /// </summary>
    public class ValidateUserRequest
    {
        /// <summary>
        /// Get or sets the email Id of the invited user.
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// Get or sets the team name of invitation request.
        /// </summary>
        public string TeamName { get; set; }

        /// <summary>
        /// Get or sets the validated mobile number.
        /// </summary>
        public string MobileNumber { get; set; }

        /// <summary>
        /// Get or sets the first name of user.
        /// </summary>
        public string FirstName { get; set; }

        /// <summary>
        /// Get or sets the last name of user.
        /// </summary>
        public string LastName { get; set; }

        /// <summary>
        /// Get or sets the password chosen by the user.
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Get or sets the token received with the email OTP.
        /// </summary>
        public string Token { get; set; }
    }
}
