using System.Net;
using System.Threading.Tasks;
using RegistrationProcessModels.Models;

namespace TorbeNix.Droid
{
    /// <summary>
    /// The app's client of the REST backend: IRestServices through Refit, at the configured address.
    /// </summary>
    public class RestServices : IRestServices
    {
        /// <summary>
        /// The Refit-generated proxy. Every member of this class forwards to it unchanged.
        /// </summary>
        readonly IRestServices api;

        /// <summary>
        /// Uses the rest_base_address string resource. The other constructor accepts any base
        /// address.
        /// </summary>
        public RestServices() : this(Constants.BaseProvAddress)
        {
        }

        public RestServices(string baseAddress)
        {
            // Refit builds the implementation at runtime from the interface attributes. Route
            // paths such as "/user/login" are appended to baseAddress, which must be an absolute
            // URI.
            api = Refit.RestService.For<IRestServices>(baseAddress);
        }

        public Task<EmailOTPResult> ValidateEmailOTP(ValidateEmailOTPRequest emailOTPReqArgs)
        {
            return api.ValidateEmailOTP(emailOTPReqArgs);
        }

        public Task<bool> SendOTPTOValidateMobileNo(ValidateMobileOTPRequest mobileOTPReqArgs)
        {
            return api.SendOTPTOValidateMobileNo(mobileOTPReqArgs);
        }

        public Task<MobileOTPResult> ValidateMobielOTP(ValidateMobileOTPRequest mobileOTPReqArgs)
        {
            return api.ValidateMobielOTP(mobileOTPReqArgs);
        }

        public Task<bool> CreateAccount(ValidateUserRequest userReqArgs)
        {
            return api.CreateAccount(userReqArgs);
        }

        public Task<bool> SetPassword(ResetPassword pwdReqArgs)
        {
            return api.SetPassword(pwdReqArgs);
        }

        public Task<bool> ForgotPassword(ForgotPassword pwdReqArgs)
        {
            return api.ForgotPassword(pwdReqArgs);
        }

        /// <summary>
        /// Signs in with the email OTP of an invitation, or with the password of a registered user.
        /// </summary>
        public ServiceResponse Login(ValidateEmailOTPRequest emailOTPReqArgs)
        {
            // Unlike the other members this returns no Task, so the caller receives the
            // ServiceResponse directly from the proxy.
            return api.Login(emailOTPReqArgs);
        }

        /// <summary>
        /// Checks the email OTP sent for a forgotten password.
        /// </summary>
        public Task<ServiceResponse> ValidateOTPAsync(ValidateEmailOTPRequest emailOTPReqArgs)
        {
            return api.ValidateOTPAsync(emailOTPReqArgs);
        }

        public Task<bool> ResetPasswordAsync(ResetPassword pwdReqArgs)
        {
            // Posts to the same /user/resetpassword route as SetPassword.
            return api.ResetPasswordAsync(pwdReqArgs);
        }
    }

    /// <summary>
    /// The answer of a call that returns a status with its response: the JSON of the result.
    /// </summary>
    public class ServiceResponse
    {
        public HttpStatusCode StatusCode { get; set; }

        public string Response { get; set; }
    }
}
