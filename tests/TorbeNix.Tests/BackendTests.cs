using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using RegistrationProcessModels.Models;
using TorbeNix.Droid;
using Xunit;

namespace TorbeNix.Tests
{
	/// <summary>The REST backend stand-in (stubs/Backend) on a free port, with its data in a temp folder.</summary>
	public sealed class BackendFixture : IDisposable
	{
		readonly Process server;
		readonly string dll, run;
		public readonly string Url;

		public BackendFixture()
		{
			var bin = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd('/'));
			var root = bin;
			while (!File.Exists(Path.Combine(root.FullName, "TorbeNix.Droid.csproj")))
				root = root.Parent;
			dll = Path.Combine(root.FullName, "stubs", "Backend", "bin", bin.Parent.Name, bin.Name, "Backend.dll");
			run = Directory.CreateTempSubdirectory("torbenix-run").FullName;
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			server = Dotnet();
			for (var i = 0; i < 200; i++)
				try
				{
					using (new TcpClient("127.0.0.1", new Uri(Url).Port))
						return;
				}
				catch (SocketException)
				{
					Thread.Sleep(100);
				}
			throw new TimeoutException("backend did not start");
		}

		Process Dotnet(params string[] args)
		{
			var psi = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
			psi.ArgumentList.Add(dll);
			foreach (var a in args)
				psi.ArgumentList.Add(a);
			psi.Environment["TORBENIX_RUN"] = run;
			psi.Environment["TORBENIX_BACKEND_URL"] = Url;
			var p = Process.Start(psi);
			p.OutputDataReceived += (s, e) => { };
			p.BeginOutputReadLine();
			return p;
		}

		public void Invite(string email, string team, string mobile)
		{
			using (var p = Dotnet("invite", email, team, mobile))
				p.WaitForExit();
		}

		/// <summary>The last OTP "sent" to the address.</summary>
		public string Otp(string address) =>
			File.ReadLines(Path.Combine(run, "backend", "outbox.txt")).Last(l => l.Split(' ')[2] == address).Split(' ')[4];

		public void Dispose()
		{
			server.Kill();
			server.WaitForExit();
			Directory.Delete(run, true);
		}
	}

	public class BackendTests : IClassFixture<BackendFixture>
	{
		readonly BackendFixture backend;
		readonly RestServices rest;

		public BackendTests(BackendFixture backend)
		{
			this.backend = backend;
			rest = new RestServices(backend.Url);
		}

		EmailOTPResult Login(string email, string otp, HttpStatusCode expected)
		{
			var response = rest.Login(new ValidateEmailOTPRequest { Email = email, OTP = otp, TeamName = "exampleteam" });
			Assert.Equal(expected, response.StatusCode);
			return JsonConvert.DeserializeObject<EmailOTPResult>(response.Response);
		}

		/// <summary>Invite, e-mail OTP, mobile OTP, sign-up with a password; returns the token.</summary>
		async Task<string> Register(string email, string mobile, string password)
		{
			backend.Invite(email, "team1", "00 49 151-" + mobile);
			var invited = Login(email, backend.Otp(email), HttpStatusCode.OK);
			Assert.Equal(UserOTPValidate.Invalid, invited.ValidateUser);
			Assert.Equal(OTPRequestFrom.Invitation, invited.RequestFrom);
			Assert.Equal("+49151" + mobile, invited.Mobile.VerifyExtensionNumber());
			var sms = new ValidateMobileOTPRequest { MobileNumber = invited.Mobile, Token = invited.Token, OTP = backend.Otp(invited.Mobile) };
			var validated = await rest.ValidateMobielOTP(sms);
			Assert.Equal(("Success", OTPRequestFrom.FromSignupPage), (validated.MobileOTPResponse, validated.RequestFrom));
			Assert.True(await rest.CreateAccount(new ValidateUserRequest { Email = email, Token = invited.Token, Password = password, FirstName = "A", LastName = "B" }));
			return invited.Token;
		}

		[Fact]
		public async Task InvitedUserRegistersAndSignsIn()
		{
			await Register("ann@example.com", "1000001", "Secret#1");
			var signedIn = Login("ann@example.com", "Secret#1", HttpStatusCode.OK);
			Assert.Equal((UserOTPValidate.Valid, OTPRequestFrom.ForgotPassword), (signedIn.ValidateUser, signedIn.RequestFrom));
			Assert.Equal("127.0.0.1", signedIn.XmppIPAddress);
			Assert.Equal("User", signedIn.Token.GetClaimValue().Role);
		}

		[Fact]
		public async Task WrongOrUsedOtpIsRefused()
		{
			backend.Invite("bob@example.com", "team1", "+491511000002");
			var otp = backend.Otp("bob@example.com");
			Assert.Equal(UserOTPValidate.Failed, Login("bob@example.com", otp == "000000" ? "000001" : "000000", HttpStatusCode.Unauthorized).ValidateUser);
			var invited = Login("bob@example.com", otp, HttpStatusCode.OK);
			Assert.Equal(UserOTPValidate.Failed, Login("bob@example.com", otp, HttpStatusCode.Unauthorized).ValidateUser);
			var sms = new ValidateMobileOTPRequest { MobileNumber = invited.Mobile, Token = invited.Token, OTP = "x" + backend.Otp(invited.Mobile) };
			Assert.Equal("Invalid OTP", (await rest.ValidateMobielOTP(sms)).MobileOTPResponse);
			Assert.False(await rest.CreateAccount(new ValidateUserRequest { Token = invited.Token, Password = "Secret#2" }));
		}

		[Fact]
		public async Task ForgotPasswordResetsThePassword()
		{
			await Register("cy@example.com", "1000003", "Old#pass1");
			Assert.True(await rest.ForgotPassword(new ForgotPassword { Email = "cy@example.com", TeamName = "exampleteam" }));
			var request = new ValidateEmailOTPRequest { Email = "cy@example.com", OTP = backend.Otp("cy@example.com"), IsForgotPassword = true };
			var forgot = JsonConvert.DeserializeObject<EmailOTPResult>((await rest.ValidateOTPAsync(request)).Response);
			Assert.Equal((UserOTPValidate.Valid, OTPRequestFrom.SignIn), (forgot.ValidateUser, forgot.RequestFrom));
			var code = backend.Otp(forgot.Mobile);
			var validated = await rest.ValidateMobielOTP(new ValidateMobileOTPRequest { MobileNumber = forgot.Mobile, Token = forgot.Token, OTP = code });
			Assert.Equal(("Reset Password", OTPRequestFrom.FromForgotPasswordPage), (validated.MobileOTPResponse, validated.RequestFrom));
			// as ChangePasswordActivity sends it, through Refit
			var reset = new ResetPassword { ForgotPassword = code, Password = "New#pass1", Mobile = forgot.Mobile };
			Assert.True(await Refit.RestService.For<IRestServices>(backend.Url).ResetPasswordAsync(reset));
			Assert.False(await rest.ResetPasswordAsync(reset));
			Login("cy@example.com", "Old#pass1", HttpStatusCode.Unauthorized);
			Assert.Equal(UserOTPValidate.Valid, Login("cy@example.com", "New#pass1", HttpStatusCode.OK).ValidateUser);
		}
	}
}
