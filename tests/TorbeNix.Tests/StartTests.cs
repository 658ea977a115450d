/*
 * Checks which screen a launch opens. With no stored password, PIN or e-mail, it opens
 * WelcomeActivity, whose new-user button leads to e-mail OTP validation. With only an e-mail kept,
 * it opens SignInViewActivity with a signed-out notice. The user's e-mail is saved first and put
 * back at the end.
 */
using Android.App;
using TorbeNix.Droid;
using Xunit;

namespace TorbeNix.Tests
{
	[Collection("app")]
	public class StartTests
	{
		[Fact]
		public void StartShowsWelcomeToANewUserAndSignInAfterSignOut()
		{
			var email = SharedPrefs.Email;
			SharedPrefs.IsPinEnabled = false;
			SharedPrefs.Password = null;
			SharedPrefs.Email = null;
			Host.Launch();
			Assert.IsType<WelcomeActivity>(Host.Current);
			Host.Tap("btnnewUser");
			Assert.IsType<ValidateEmailOTPActivity>(Host.Current);

			// signed out: the password is gone, the e-mail stays
			SharedPrefs.Email = email ?? "out@example.com";
			Host.Launch();
			Assert.IsType<SignInViewActivity>(Host.Current);
			Assert.Contains("You are signed out", Host.Screen());
			SharedPrefs.Email = email;
		}
	}
}
