using System.Linq;
using Android.App;
using TorbeNix.Droid;
using Xunit;

namespace TorbeNix.Tests
{
	[Collection("app")]
	public class StartTests
	{
		static void SignedOutWithoutPin()
		{
			SharedPrefs.IsPinEnabled = false;
			SharedPrefs.Password = null;
		}

		[Fact]
		public void NewUserGoesFromWelcomeToTheEmailOtpScreen()
		{
			SignedOutWithoutPin();
			Host.Launch();
			Assert.IsType<WelcomeActivity>(Host.Current);
			Host.Tap("btnnewUser");
			Assert.IsType<ValidateEmailOTPActivity>(Host.Current);
		}

		[Fact]
		public void PinIsAskedAtStartAndAWrongOneIsRefused()
		{
			SignedOutWithoutPin();
			SharedPrefs.AppPin = "1234";
			SharedPrefs.IsPinEnabled = true;
			Host.Launch();
			Assert.IsType<CheckPinActivity>(Host.Current);
			foreach (var d in "9999")
				Host.Tap("txtView" + d);
			Assert.Equal("Invalid Pin", Host.Toasts.Last());
			Assert.IsType<CheckPinActivity>(Host.Current);
			foreach (var d in "1234")
				Host.Tap("txtView" + d);
			Assert.IsType<SignInViewActivity>(Host.Current);
			SharedPrefs.IsPinEnabled = false;
		}
	}
}
