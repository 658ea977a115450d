/*
 * Refit interface for the registration and account HTTP API. Each method is bound to a POST path,
 * and Refit builds the client implementation from these attributes.
 */
using System.Threading.Tasks;
using Refit;
using RegistrationProcessModels.Models;

namespace TorbeNix.Droid
{
    /// <summary>
    /// Every request sends this static Authorization header with the Basic scheme.
    /// </summary>
    [Headers("Authorization: Basic")]
    public interface IRestServices
    {
        [Post("/email/verifyotp")]
        Task<EmailOTPResult> ValidateEmailOTP(ValidateEmailOTPRequest emailOTPReqArgs);
        [Post("/mobile/sendotp")]
        Task<bool> SendOTPTOValidateMobileNo([Body] ValidateMobileOTPRequest mobileOTPReqArgs);
        [Post("/mobile/validateotp")]
        Task<MobileOTPResult> ValidateMobielOTP([Body] ValidateMobileOTPRequest mobileOTPReqArgs);
        [Post("/user/register")]
        Task<bool> CreateAccount(ValidateUserRequest userReqArgs);
        /// <summary>
        /// Posts to the same path as ResetPasswordAsync below.
        /// </summary>
        [Post("/user/resetpassword")]
        Task<bool> SetPassword(ResetPassword pwdReqArgs);
        [Post("/user/forgotpwd")]
        Task<bool> ForgotPassword(ForgotPassword pwdReqArgs);
        [Post("/user/login")]
        ServiceResponse Login([Body] ValidateEmailOTPRequest emailOTPReqArgs);
        [Post("/email/validateotp")]
        Task<ServiceResponse> ValidateOTPAsync([Body] ValidateEmailOTPRequest emailOTPReqArgs);
        [Post("/user/resetpassword")]
        Task<bool> ResetPasswordAsync([Body] ResetPassword pwdReqArgs);
    }
}
