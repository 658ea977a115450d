namespace RegistrationProcessModels.Models
{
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
    }
}
