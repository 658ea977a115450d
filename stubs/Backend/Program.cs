// Stand-in for TorbeNix's REST backend (IRestServices): routes for e-mail/SMS OTPs, registration and passwords; `invite` admin command.
using Newtonsoft.Json;
using RegistrationProcessModels.Models;
using TorbeNix.Backend;

var store = new Store();

if (args.Length > 0 && args[0] == "invite")
{
	if (args.Length != 4 || !args[1].Contains('@'))
	{
		Console.Error.WriteLine("usage: invite EMAIL TEAM MOBILE");
		return 2;
	}
	var error = store.Update(users =>
	{
		var key = Store.Key(args[1]);
		if (users.TryGetValue(key, out var old) && old.State == UserState.Registered)
			return $"{args[1]} is already registered";
		var u = users[key] = new User { Email = key, Team = args[2], Mobile = Store.NormalizeMobile(args[3]), State = UserState.Invited };
		// No e-mail is sent here: Store.Send only appends the address and a fresh code as a line
		// to the outbox file, so the invited user's e-mail OTP has to be read from that file, as
		// the printed message says.
		u.EmailOtp = store.Send("e-mail", u.Email, "Invitation");
		return null;
	});
	Console.WriteLine(error ?? $"invited {args[1]} to team {args[2]}; e-mail OTP in {store.Outbox}");
	return error == null ? 0 : 1;
}

var url = Environment.GetEnvironmentVariable("TORBENIX_BACKEND_URL");
if (string.IsNullOrEmpty(url)) url = "http://127.0.0.1:5080";
var xmppHost = new Uri(url).Host;
var pbxHost = (Environment.GetEnvironmentVariable("TORBENIX_PBX") ?? "127.0.0.1:4569").Split(':')[0];

var builder = WebApplication.CreateSlimBuilder();
builder.Logging.ClearProviders();
var app = builder.Build();

// Each route reads the JSON body into the app's model and answers (HTTP status, JSON).
void Route<TReq>(string path, Func<TReq, (int, object)> handle) =>
	app.MapPost(path, async (HttpContext ctx) =>
	{
		int code; object body;
		try
		{
			var req = JsonConvert.DeserializeObject<TReq>(await new StreamReader(ctx.Request.Body).ReadToEndAsync());
			(code, body) = req == null ? (400, "empty request") : handle(req);
		}
		catch (JsonException e) { (code, body) = (400, e.Message); }
		catch (Exception e) { Console.WriteLine($"backend: {path}: {e}"); (code, body) = (500, e.Message); }
		Console.WriteLine($"backend: {path} -> {code}");
		return Results.Content(JsonConvert.SerializeObject(body), "application/json", null, code);
	});

// Login and ValidateOTPAsync answer {StatusCode, Response}: the status and the EmailOTPResult as JSON text.
void Envelope(string path) =>
	Route<ValidateEmailOTPRequest>(path, req =>
	{
		var (code, result) = VerifyEmail(req);
		return (200, new { StatusCode = code, Response = JsonConvert.SerializeObject(result) });
	});

Route<ValidateEmailOTPRequest>("/email/verifyotp", req => VerifyEmail(req));
Envelope("/user/login");
Envelope("/email/validateotp");
Route<ValidateMobileOTPRequest>("/mobile/sendotp", SendMobileOtp);
Route<ValidateMobileOTPRequest>("/mobile/validateotp", ValidateMobileOtp);
Route<ValidateUserRequest>("/user/register", Register);
Route<ResetPassword>("/user/resetpassword", Reset);
Route<ForgotPassword>("/user/forgotpwd", Forgot);

Console.WriteLine($"backend: listening on {url}; data in {store.Dir}");
app.Run(url);
return 0;

EmailOTPResult Result(User u, UserOTPValidate validate, OTPRequestFrom from) => new EmailOTPResult
{
	EmailOTPResponse = "Success", Token = store.Token(u), RequestFrom = from, ValidateUser = validate,
	Mobile = u.Mobile, XmppIPAddress = xmppHost,
	// a signed-in user gets the voice account: the PBX routes calls by this name
	VoiceUserName = validate == UserOTPValidate.Valid ? u.Email : null,
	VoicePassword = validate == UserOTPValidate.Valid ? store.VoicePassword(u) : null,
	VoiceDomain = validate == UserOTPValidate.Valid ? pbxHost : null
};

// The secret on the e-mail screen: the invitation OTP (new user), the forgot-password OTP, or the password (registered user).
(int, object) VerifyEmail(ValidateEmailOTPRequest req) => store.Update<(int, object)>(users =>
{
	var failed = new EmailOTPResult { EmailOTPResponse = "Invalid OTP", ValidateUser = UserOTPValidate.Failed };
	if (!users.TryGetValue(Store.Key(req.Email), out var u))
		return (401, failed);
	if (Store.Matches(u.EmailOtp, req.OTP) && u.EmailOtp.Purpose == "Invitation")
	{
		u.EmailOtp = null;
		u.State = UserState.EmailVerified;
		// Like the e-mail codes, this SMS OTP is not texted to the phone; it is only written as a
		// line to the outbox file, and the next step must read it from there.
		u.SmsOtp = store.Send("sms", u.Mobile, "Signup");
		return (200, Result(u, UserOTPValidate.Invalid, OTPRequestFrom.Invitation));
	}
	if (Store.Matches(u.EmailOtp, req.OTP) && u.EmailOtp.Purpose == "ForgotPassword" && req.IsForgotPassword)
	{
		u.EmailOtp = null;
		u.SmsOtp = store.Send("sms", u.Mobile, "Reset");
		return (200, Result(u, UserOTPValidate.Valid, OTPRequestFrom.SignIn));
	}
	if (u.State == UserState.Registered && !req.IsForgotPassword && Store.CheckPassword(u, req.OTP))
	{
		// signed in: with the SAS URL of the team's blob container, where the chat files travel
		var signedIn = Result(u, UserOTPValidate.Valid, OTPRequestFrom.ForgotPassword);
		signedIn.TeamToken = store.TeamContainer(u.Team);
		return (200, signedIn);
	}
	return (401, failed);
});

User ByToken(Dictionary<string, User> users, string token, string mobile)
{
	var email = store.TokenEmail(token);
	return email != null && users.TryGetValue(email, out var u) && u.Mobile == Store.NormalizeMobile(mobile) ? u : null;
}

// Resend: a new SMS OTP for the step the user is at.
(int, object) SendMobileOtp(ValidateMobileOTPRequest req) => store.Update<(int, object)>(users =>
{
	var u = ByToken(users, req.Token, req.MobileNumber);
	if (u?.SmsOtp == null)
		return (200, false);
	u.SmsOtp = store.Send("sms", u.Mobile, u.SmsOtp.Purpose);
	return (200, true);
});

(int, object) ValidateMobileOtp(ValidateMobileOTPRequest req) => store.Update<(int, object)>(users =>
{
	var u = ByToken(users, req.Token, req.MobileNumber);
	if (u?.SmsOtp == null)
		return (200, new MobileOTPResult { MobileOTPResponse = "Mobile not found", RequestFrom = OTPRequestFrom.FromSignupPage });
	var reset = u.SmsOtp.Purpose == "Reset";
	var result = new MobileOTPResult
	{
		RequestFrom = reset ? OTPRequestFrom.FromForgotPasswordPage : OTPRequestFrom.FromSignupPage,
		FirstName = u.FirstName, LastName = u.LastName, MobileOTPResponse = "Invalid OTP"
	};
	if (u.SmsOtp.Verified || !Store.Matches(u.SmsOtp, req.OTP))
		return (200, result);
	if (reset)
	{
		u.SmsOtp.Verified = true;
		result.MobileOTPResponse = "Reset Password";
	}
	else
	{
		u.SmsOtp = null;
		u.State = UserState.MobileVerified;
		result.MobileOTPResponse = "Success";
	}
	return (200, result);
});

(int, object) Register(ValidateUserRequest req) => store.Update<(int, object)>(users =>
{
	var email = store.TokenEmail(req.Token);
	if (email == null || !users.TryGetValue(email, out var u) || u.State != UserState.MobileVerified || string.IsNullOrEmpty(req.Password))
		return (200, false);
	u.FirstName = req.FirstName ?? u.FirstName;
	u.LastName = req.LastName ?? u.LastName;
	Store.SetPassword(u, req.Password);
	u.State = UserState.Registered;
	store.SyncXmpp(u, req.Password, users.Values);
	return (200, true);
});

// Forgot path: the verification code is the SMS OTP checked before; change path: the user's token.
(int, object) Reset(ResetPassword req) => store.Update<(int, object)>(users =>
{
	if (string.IsNullOrEmpty(req.Password))
		return (200, false);
	var mobile = Store.NormalizeMobile(req.Mobile);
	User u;
	if (!string.IsNullOrEmpty(req.ForgotPassword))
	{
		u = users.Values.FirstOrDefault(x => x.Mobile == mobile && x.SmsOtp is { Purpose: "Reset", Verified: true } && Store.Matches(x.SmsOtp, req.ForgotPassword));
		if (u != null) u.SmsOtp = null;
	}
	else
		u = ByToken(users, req.Token, req.Mobile);
	if (u == null || u.State != UserState.Registered)
		return (200, false);
	Store.SetPassword(u, req.Password);
	store.SyncXmpp(u, req.Password, users.Values);
	return (200, true);
});

// Sends the e-mail OTP again: an invitation to a user not yet registered, a forgot-password OTP to a registered one.
(int, object) Forgot(ForgotPassword req) => store.Update<(int, object)>(users =>
{
	if (!users.TryGetValue(Store.Key(req.Email), out var u))
		return (200, false);
	u.EmailOtp = store.Send("e-mail", u.Email, u.State == UserState.Registered ? "ForgotPassword" : "Invitation");
	return (200, true);
});
