namespace RegistrationProcessModels.Models
{
    public class MobileOTPResult
    {
        /// <summary>
        ///Get or sets the first name of user.
        /// </summary>
        public string FirstName { get; set; }

        /// <summary>
        ///Get or sets the last name of user.
        /// </summary>
        public string LastName { get; set; }

        /// <summary>
        ///Get or sets the enum to indicate the action of OTP request.
        /// </summary>
        public OTPRequestFrom RequestFrom { get; set; }

        /// <summary>
        ///Get or sets the response message of mobile OTP.
        /// </summary>
        public string MobileOTPResponse { get; set; }
    }

    /// <summary>
    /// Mobile OTP Status.
    /// </summary>
    public enum MobileOTPstatus
    {
        /// <summary>
        /// Values are set explicitly so a stored or serialized status keeps its meaning if members
        /// are reordered; zero, the default, is Sent.
        /// </summary>
        Sent = 0,
        Verified = 1
    }
}
