namespace RegistrationProcessModels.Models
{
    /// <summary>
    /// Both values are plain strings with no validation here, so either may be null.
    /// </summary>
    public class ForgotPassword
    {
        /// <summary>
        /// Get or sets the team name.
        /// </summary>
        public string TeamName { get; set; }

        /// <summary>
        /// Get or sets the email Id.
        /// </summary>
        public string Email { get; set; }
    }
}
