/*
 * Walks the sign-up and password-reset screens against the test servers, waiting for each activity
 * before typing into it. Register is also used by other test classes to create users. It invites a
 * fresh e-mail with a random mobile number into a team, wipes the device's saved credentials, and
 * finishes on SharesCreationActivity, so the app is left signed in as the new user.
 */
using System;
using Android.App;
using TorbeNix.Droid;
using Xunit;

namespace TorbeNix.Tests
{
	[Collection("app")]
	public class RegistrationTests
	{
		/// <summary>
		/// Waits up to 20 s for the current activity to be of type T, failing with the screen dump.
		/// </summary>
		static void Wait<T>() => Assert.True(Host.WaitUntil(() => Host.Current is T, 20000), Host.Screen());

		/// <summary>
		/// Clears stored credentials and the shares flag, then relaunches so the app starts as on a
		/// fresh device.
		/// </summary>
		static void NewDevice()
		{
			SharedPrefs.IsPinEnabled = false;
			SharedPrefs.Password = null;
			SharedPrefs.UserName = null;
			SharedPrefs.Email = null;
			SharedPrefs.SharesGenerated = false;
			Host.Launch();
		}

		/// <summary>Welcome → e-mail OTP → mobile OTP → sign-up → sign-in, as a new user does it.</summary>
		internal static string Register(string name, string password, string team = "Team")
		{
			var email = Servers.NewEmail(name);
			// Eight random digits follow +4915, e.g. +491512345678. Random.Next's upper bound is
			// exclusive, so 99999999 itself never occurs.
			var mobile = "+4915" + new Random().Next(10000000, 99999999);
			Servers.Invite(email, team, mobile);
			NewDevice();
			Host.Tap("btnnewUser");
			Host.Type("txtEmail", email);
			// The e-mail OTP is fetched from Servers for that address.
			Host.Type("txtOTP", Servers.Otp(email));
			Host.Tap("btnSubmit");
			Wait<ValidateOTPActivity>();
			Host.Type("ValidateOTPEditText2", Servers.Otp(mobile));
			Host.Tap("btn_validateOTP");
			Wait<SignUpActivity>();
			Host.Type("txtFirstName", name);
			Host.Type("txtLastName", "Tester");
			Host.Type("txtSignUpPassword", password);
			Host.Type("txtSignUpRePassword", password);
			Host.Tap("btnSignUp");
			Wait<LoginActivity>();
			Host.Type("txtSignInPassword", password);
			Host.Tap("btnSignIn");
			Wait<SharesCreationActivity>();
			return email;
		}

		[Fact]
		public void InvitedUserRegistersAndLandsOnTheSharesScreen()
		{
			var email = Register("ann", "Secret#1");
			Assert.Equal(email, SharedPrefs.UserName);
			Assert.Equal("127.0.0.1", SharedPrefs.Domain);
			Assert.Equal("User", SharedPrefs.Role);
			Assert.False(string.IsNullOrEmpty(SharedPrefs.ServiceToken));
		}

		[Fact]
		public void ForgotPasswordResetsThePassword()
		{
			var email = Register("cy", "Old#pass1");
			NewDevice();
			Host.Start("SignInViewActivity", new string[0]);
			Host.Type("txtSignInEmail", email);
			Host.Tap("btnSignInForgotPass");
			Host.Tap("btnForgotSubmit");
			Wait<ValidateEmailOTPActivity>();
			Host.Type("txtOTP", Servers.Otp(email));
			Host.Tap("btnSubmit");
			Wait<ValidateOTPActivity>();
			// The mobile OTP goes to the number stored for the account during registration.
			Host.Type("ValidateOTPEditText2", Servers.Otp(SharedPrefs.MobileNumber));
			Host.Tap("btn_validateOTP");
			Wait<ChangePasswordActivity>();
			Host.Type("newpassword", "New#pass1");
			Host.Type("retypenewpassword", "New#pass1");
			Host.Tap("btnchange");
			Wait<LoginActivity>();
			Host.Type("txtSignInPassword", "Old#pass1");
			Host.Tap("btnSignIn");
			// With the old password, the shares screen must not appear within 3 s.
			Assert.False(Host.WaitUntil(() => Host.Current is SharesCreationActivity, 3000));
			Host.Type("txtSignInPassword", "New#pass1");
			Host.Tap("btnSignIn");
			Wait<SharesCreationActivity>();
		}
	}
}
