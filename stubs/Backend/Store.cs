// Stand-in for TorbeNix's REST backend: its user store, OTPs, outbox, tokens, the prosody accounts and the team blob containers it keeps.
using System.Diagnostics;
using System.Security.Cryptography;
using System.Text;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TorbeNix.Backend;

public enum UserState { Invited, EmailVerified, MobileVerified, Registered }

public class Otp
{
	public string Code;
	public string Purpose;   // e-mail: Invitation, ForgotPassword; SMS: Signup, Reset
	public bool Verified;    // a Reset SMS OTP checked by /mobile/validateotp, spent by /user/resetpassword
}

public class User
{
	public string Email, Team, Mobile, Role = "User", FirstName, LastName;
	public UserState State;
	public string PasswordHash, Salt;
	public Otp EmailOtp, SmsOtp;
}

/// <summary>Users and OTPs in $TORBENIX_RUN/backend/users.json, shared by the server and the invite command.</summary>
public class Store
{
	public readonly string Dir, RepoRoot;
	public string Outbox => Path.Combine(Dir, "outbox.txt");

	public Store()
	{
		RepoRoot = FindRepoRoot();
		var run = Environment.GetEnvironmentVariable("TORBENIX_RUN");
		if (string.IsNullOrEmpty(run))
			run = Path.Combine(RepoRoot, ".data", "run");
		Dir = Path.Combine(run, "backend");
		Directory.CreateDirectory(Dir);
	}

	static string FindRepoRoot()
	{
		foreach (var start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
			for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
				if (File.Exists(Path.Combine(d.FullName, "TorbeNix.Droid.csproj")))
					return d.FullName;
		return Directory.GetCurrentDirectory();
	}

	public static string Key(string email) => (email ?? "").Trim().ToLowerInvariant();

	/// <summary>Runs a change on the users file under an exclusive lock (the invite command is another process).</summary>
	public T Update<T>(Func<Dictionary<string, User>, T> change)
	{
		using var lk = Lock();
		var file = Path.Combine(Dir, "users.json");
		var users = File.Exists(file)
			? JsonConvert.DeserializeObject<Dictionary<string, User>>(File.ReadAllText(file))
			: new Dictionary<string, User>();
		var result = change(users);
		File.WriteAllText(file + ".tmp", JsonConvert.SerializeObject(users, Formatting.Indented));
		File.Move(file + ".tmp", file, true);
		return result;
	}

	FileStream Lock()
	{
		for (var i = 0; ; i++)
		{
			try { return new FileStream(Path.Combine(Dir, "store.lock"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None); }
			catch (IOException) when (i < 200) { Thread.Sleep(25); }
		}
	}

	#region OTPs and outbox
	public static string NewCode() => RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6");

	/// <summary>"Sends" an OTP: one line in the outbox with the address and the code.</summary>
	public Otp Send(string kind, string address, string purpose)
	{
		var otp = new Otp { Code = NewCode(), Purpose = purpose };
		File.AppendAllText(Outbox, $"{DateTime.UtcNow:yyyy-MM-ddTHH:mm:ssZ} {kind} {address} OTP {otp.Code} ({purpose})\n");
		return otp;
	}

	public static bool Matches(Otp otp, string code) =>
		otp != null && !string.IsNullOrEmpty(code) &&
		CryptographicOperations.FixedTimeEquals(Encoding.UTF8.GetBytes(otp.Code), Encoding.UTF8.GetBytes(code.Trim()));

	/// <summary>Digits with a leading '+' kept; "00" as the international prefix becomes '+'.</summary>
	public static string NormalizeMobile(string mobile)
	{
		if (string.IsNullOrWhiteSpace(mobile)) return mobile;
		var t = mobile.Trim();
		var digits = new string(t.Where(char.IsDigit).ToArray());
		if (t.StartsWith("+")) return "+" + digits;
		return digits.StartsWith("00") ? "+" + digits.Substring(2) : digits;
	}
	#endregion

	#region Passwords and tokens
	public static void SetPassword(User u, string password)
	{
		var salt = RandomNumberGenerator.GetBytes(16);
		u.Salt = Convert.ToBase64String(salt);
		u.PasswordHash = Hash(password, salt);
	}

	public static bool CheckPassword(User u, string password) =>
		u.PasswordHash != null && !string.IsNullOrEmpty(password) &&
		CryptographicOperations.FixedTimeEquals(Convert.FromBase64String(u.PasswordHash),
			Convert.FromBase64String(Hash(password, Convert.FromBase64String(u.Salt))));

	static string Hash(string password, byte[] salt) =>
		Convert.ToBase64String(Rfc2898DeriveBytes.Pbkdf2(password, salt, 10000, HashAlgorithmName.SHA256, 32));

	byte[] TokenKey()
	{
		var file = Path.Combine(Dir, "token.key");
		if (!File.Exists(file))
			File.WriteAllBytes(file, RandomNumberGenerator.GetBytes(32));
		return File.ReadAllBytes(file);
	}

	static string B64(byte[] b) => Convert.ToBase64String(b).TrimEnd('=').Replace('+', '-').Replace('/', '_');

	/// <summary>A JWT (HS256) whose claims name the user, the team and the role.</summary>
	public string Token(User u)
	{
		var head = B64(Encoding.UTF8.GetBytes("{\"alg\":\"HS256\",\"typ\":\"JWT\"}"));
		var claims = new JObject { ["unique_name"] = u.Email, ["Team"] = u.Team, ["Role"] = u.Role,
			["iat"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() };
		var body = B64(Encoding.UTF8.GetBytes(claims.ToString(Formatting.None)));
		return head + "." + body + "." + B64(HMACSHA256.HashData(TokenKey(), Encoding.ASCII.GetBytes(head + "." + body)));
	}

	/// <summary>The user's password on the PBX: derived from the server key, so it needs no storing.</summary>
	public string VoicePassword(User u) => B64(HMACSHA256.HashData(TokenKey(), Encoding.UTF8.GetBytes("voice:" + u.Email)));

	/// <summary>The e-mail a token was issued to, or null when its signature does not hold.</summary>
	public string TokenEmail(string token)
	{
		var parts = (token ?? "").Split('.');
		if (parts.Length != 3) return null;
		var sig = B64(HMACSHA256.HashData(TokenKey(), Encoding.ASCII.GetBytes(parts[0] + "." + parts[1])));
		if (!CryptographicOperations.FixedTimeEquals(Encoding.ASCII.GetBytes(sig), Encoding.ASCII.GetBytes(parts[2])))
			return null;
		var p = parts[1].Replace('-', '+').Replace('_', '/');
		p = p.PadRight(p.Length + (4 - p.Length % 4) % 4, '=');
		return (string)JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(p)))["unique_name"];
	}
	#endregion

	#region Blob storage
	/// <summary>The storage account from the setting TORBENIX_BLOB (a connection string); azurite's development account by default.</summary>
	static CloudStorageAccount BlobAccount => CloudStorageAccount.Parse(
		Environment.GetEnvironmentVariable("TORBENIX_BLOB") is { Length: > 0 } s ? s : "UseDevelopmentStorage=true");

	/// <summary>Creates the team's container where missing and returns its URL with a SAS (read, write, delete, list) for a year.</summary>
	public string TeamContainer(string team)
	{
		var name = "team-" + Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(Key(team)))).Substring(0, 16).ToLowerInvariant();
		var container = BlobAccount.CreateCloudBlobClient().GetContainerReference(name);
		container.CreateIfNotExistsAsync().GetAwaiter().GetResult();
		var sas = container.GetSharedAccessSignature(new SharedAccessBlobPolicy
		{
			Permissions = SharedAccessBlobPermissions.Read | SharedAccessBlobPermissions.Write | SharedAccessBlobPermissions.Delete | SharedAccessBlobPermissions.List,
			SharedAccessStartTime = DateTimeOffset.UtcNow.AddMinutes(-5),
			SharedAccessExpiryTime = DateTimeOffset.UtcNow.AddYears(1)
		});
		return container.Uri + sas;
	}
	#endregion

	#region Prosody
	public const string XmppDomain = "torbenix.local";

	/// <summary>XEP-0106 escaping of a user name into a JID node.</summary>
	public static string Node(string email)
	{
		var sb = new StringBuilder();
		foreach (var c in email.ToLowerInvariant())
			sb.Append(c switch
			{
				' ' => @"\20", '"' => @"\22", '&' => @"\26", '\'' => @"\27", '/' => @"\2f",
				':' => @"\3a", '<' => @"\3c", '>' => @"\3e", '@' => @"\40", '\\' => @"\5c", _ => c.ToString()
			});
		return sb.ToString();
	}

	/// <summary>Creates or updates the user's XMPP account and rewrites the team roster (mod_groups' file).</summary>
	public void SyncXmpp(User user, string password, IEnumerable<User> all)
	{
		var config = Path.Combine(RepoRoot, "stubs", "prosody", "prosody.cfg.lua");
		if (!File.Exists(config))
		{
			Console.WriteLine($"backend: {config} is missing; XMPP account of {user.Email} not created");
			return;
		}
		var run = Path.GetDirectoryName(Dir);
		var psi = new ProcessStartInfo("prosodyctl") { RedirectStandardOutput = true, RedirectStandardError = true };
		foreach (var a in new[] { "--config", config, "register", Node(user.Email), XmppDomain, password })
			psi.ArgumentList.Add(a);
		psi.Environment["TORBENIX_RUN"] = run;
		using (var p = Process.Start(psi))
		{
			var output = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
			p.WaitForExit();
			Console.WriteLine($"backend: prosodyctl register {Node(user.Email)} -> {p.ExitCode} {output.Trim()}");
		}
		var groups = new StringBuilder();
		foreach (var team in all.Where(u => u.State == UserState.Registered).GroupBy(u => u.Team))
		{
			groups.Append('[').Append(team.Key).Append("]\n");
			foreach (var u in team)
			{
				var name = string.IsNullOrWhiteSpace(u.FirstName + u.LastName) ? u.Email : (u.FirstName + " " + u.LastName).Trim();
				groups.Append(Node(u.Email)).Append('@').Append(XmppDomain).Append('=').Append(name).Append('\n');
			}
		}
		Directory.CreateDirectory(Path.Combine(run, "prosody"));
		File.WriteAllText(Path.Combine(run, "prosody", "groups.txt"), groups.ToString());
	}
	#endregion
}
