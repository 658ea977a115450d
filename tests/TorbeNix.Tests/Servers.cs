using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace TorbeNix.Tests
{
	/// <summary>The stand-in servers that stubs/servers.sh started (the README's test command runs it first): the backend's admin command and outbox.</summary>
	public static class Servers
	{
		static readonly string Root = FindRoot();

		/// <summary>
		/// Walks up from the test binary's folder to the one holding the app project. If no parent
		/// holds it, dir becomes null and the loop throws.
		/// </summary>
		static string FindRoot()
		{
			var dir = new DirectoryInfo(AppContext.BaseDirectory);
			while (!File.Exists(Path.Combine(dir.FullName, "TorbeNix.Droid.csproj")))
				dir = dir.Parent;
			return dir.FullName;
		}

		/// <summary>
		/// TORBENIX_RUN overrides the run folder; without it, .data/run under the project root is
		/// used.
		/// </summary>
		public static string Run => Environment.GetEnvironmentVariable("TORBENIX_RUN") ?? Path.Combine(Root, ".data", "run");

		/// <summary>A fresh address, so that runs of the tests do not meet each other's users.</summary>
		public static string NewEmail(string name) => name + "-" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";

		public static void Invite(string email, string team, string mobile)
		{
			// The trailing slash is trimmed so that Name is the last folder and not empty. That
			// folder and its parent pick the Backend build of the same configuration and
			// framework.
			var bin = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd('/'));
			var psi = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
			psi.ArgumentList.Add(Path.Combine(Root, "stubs", "Backend", "bin", bin.Parent.Name, bin.Name, "Backend.dll"));
			foreach (var a in new[] { "invite", email, team, mobile })
				psi.ArgumentList.Add(a);
			// The backend gets the same run folder, so it writes the outbox that Otp reads.
			psi.Environment["TORBENIX_RUN"] = Run;
			using (var p = Process.Start(psi))
			{
				// The output is read to the end before waiting, so a full pipe cannot block the
				// child process.
				p.StandardOutput.ReadToEnd();
				p.WaitForExit();
			}
		}

		/// <summary>The last one-time password the backend "sent" to the e-mail address or mobile number.</summary>
		public static string Otp(string address) =>
			File.ReadLines(Path.Combine(Run, "backend", "outbox.txt")).Last(l => l.Split(' ')[2] == address).Split(' ')[4];
	}
}
