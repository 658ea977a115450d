/*
 * Handles the OTP screen's validate and resend buttons. Both check the network first, then show a
 * blocking HUD while the server call runs. They dismiss the HUD after the call or when an
 * HttpRequestException is thrown. On success, validation stores the OTP and number for the
 * forgot-password flow when needed, then passes the result on to ValidateMobileOTPComplete. Resend
 * asks the server to send a new code to the stored number.
 */
using System;
using System.Net.Http;
using Android.Widget;
using AndroidHUD;
using RegistrationProcessModels.Models;

namespace TorbeNix.Droid
{
	public partial class ValidateOTPActivity
	{
		async void Btn_validate_Click(object sender, EventArgs e)
		{
			// Trimming makes whitespace-only input count as empty, and it drops stray spaces from
			// a pasted code.
			otp = edotp.Text.Trim();
			if (string.IsNullOrEmpty(otp))
			{
				ShowError("Please enter the OTP sent to your mobile");
				return;
			}
			// No request is made and no HUD is shown when the check fails.
			if (!await Utils.CheckNetworkConnection())
				return;
			try
			{
				AndHUD.Shared.Show(this, "Validating...", -1, MaskType.Black);
				IRestServices serv = new RestServices();
				var result = await serv.ValidateMobielOTP(new ValidateMobileOTPRequest
				{
					MobileNumber = SharedPrefs.MobileNumber,
					Token = SharedPrefs.ServiceToken,
					OTP = otp,
				});
				// The HUD is dismissed before branching, so neither the error nor the next screen
				// sits under it.
				AndHUD.Shared.Dismiss();
				// Only a null result or this exact response text counts as failure. Any other
				// response proceeds.
				if (result == null || result.MobileOTPResponse == "Invalid OTP")
				{
					ShowError("Invalid OTP");
					return;
				}
				// The values are set before ValidateMobileOTPComplete runs, so they are already in
				// place for whatever that call starts.
				if (result.RequestFrom == OTPRequestFrom.FromForgotPasswordPage)
				{
					// the validated OTP authorizes the new password (ChangePasswordActivity)
					Constants.VerificationCode = otp;
					Constants.ForgotPasswordMobileNumber = SharedPrefs.MobileNumber;
				}
				ValidateMobileOTPComplete(result);
			}
			catch (HttpRequestException)
			{
				AndHUD.Shared.Dismiss();
				ShowError("Request Timedout!!Error:Unable to connect to server,Please try again");
			}
		}

		async void Btn_resend_Click(object sender, EventArgs e)
		{
			if (!await Utils.CheckNetworkConnection())
				return;
			try
			{
				AndHUD.Shared.Show(this, "Sending OTP...", -1, MaskType.Black);
				IRestServices serv = new RestServices();
				// This reuses the validation request type with the OTP left unset.
				var sent = await serv.SendOTPTOValidateMobileNo(new ValidateMobileOTPRequest
				{
					MobileNumber = SharedPrefs.MobileNumber,
					Token = SharedPrefs.ServiceToken,
				});
				AndHUD.Shared.Dismiss();
				// False means the server did not send a code. The screen stays open either way.
				if (sent)
					Toast.MakeText(this, "A new OTP was sent to " + SharedPrefs.MobileNumber, ToastLength.Long).Show();
				else
					ShowError("Could not send the OTP, please start again");
			}
			catch (HttpRequestException)
			{
				AndHUD.Shared.Dismiss();
				ShowError("Request Timedout!!Error:Unable to connect to server,Please try again");
			}
		}

		void ShowError(string message) => Utils.ShowError(this, message);
	}
}
