using System;
using System.Collections.Concurrent;
using System.Linq;
using Android.App;
using Android.Content;
using RALMERIO.TelephonyEx.Voip.IAX;
using TorbeNix.Droid;
using Xunit;
using CallState = TorbeNix.Droid.CallState;

namespace TorbeNix.Tests
{
	// The app is one phone; the other is a plain iaxclient library with the app's IAX client, on the PBX stand-in (127.0.0.1:4569).
	[Collection("app")]
	public class CallsTests
	{
		const string Pbx = "127.0.0.1";
		/// <summary>
		/// Static, so every test in the class signs in as the same user; each Phone gets a fresh
		/// name.
		/// </summary>
		static readonly string me = "me" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@calls.test";

		internal sealed class Phone
		{
			public readonly string User = "peer" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@calls.test";
			public readonly IaxcLibrary Lib = new IaxcLibrary();
			public readonly IAXClient Client;
			readonly BlockingCollection<string> texts = new BlockingCollection<string>();

			public Phone()
			{
				// MyApplication.IaxFunctions points at this phone's Lib only while IAXClient is
				// constructed, then is set back, so the app's value is unchanged afterwards.
				var app = MyApplication.IaxFunctions;
				MyApplication.IaxFunctions = Lib;
				Client = new IAXClient(1);
				MyApplication.IaxFunctions = app;
				Client.TextChanged += (line, type, text) => texts.Add(text);
				Client.Register(User, "pw", Pbx);
				// Waits at most 250 × 20 ms = 5 s and stops at any status other than
				// rsNotRequired; a failed registration is not asserted here.
				for (int i = 0; i < 250 && Client.RegistrationStatus == RegistrationStatus.rsNotRequired; i++)
					System.Threading.Thread.Sleep(20);
			}

			public void Call(string to) => Lib.Call(string.Format(IAXLine.CALLFORMAT, User, "pw", Pbx, to));

			public void Expect(string text)
			{
				// Each take waits up to 10 s. Texts that don't match are dropped, so a later
				// Expect can't see them, and the whole wait can run past 10 s while other texts
				// keep arriving.
				while (texts.TryTake(out var got, 10000))
					if (got == text)
						return;
				Assert.Fail("no text " + text);
			}
		}

		// The app's user signed in: the background service runs and its IAX client is registered with the voice account.
		internal static string SignedIn()
		{
			// Starts the host itself when no fixture did yet; AppFixture.Start does this only
			// once.
			AppFixture.Start();
			SharedPrefs.TeamDomain = "torbenix.local";
			SharedPrefs.UserName = me;
			SharedPrefs.VoiceUserName = me;
			SharedPrefs.VoicePassword = "pw";
			SharedPrefs.VoiceDomain = Pbx;
			Application.Context.StartService(new Intent(Application.Context, typeof(BackgroundService)));
			Assert.True(Host.WaitUntil(() => BackgroundService.IsReady));
			Host.OnMain(() =>
			{
				Manager.InitializeIAX();
				// Registers again only when the extension or the status differs, so later tests
				// reuse the app's existing registration.
				if (Manager.iaxc.GetExtensionNumber() != me || Manager.iaxc.RegistrationStatus != RegistrationStatus.rsCompleted)
					Manager.iaxc.Register(me, "pw", Pbx);
				return 0;
			});
			Assert.True(Host.WaitUntil(() => Manager.iaxc.RegistrationStatus == RegistrationStatus.rsCompleted));
			return me;
		}

		internal static string Contact(string user)
		{
			SMDatabase.DataAccess.AddContact(new Contact { Username = user, ContactName = user.Split('@')[0], Platform = "0" });
			return user;
		}

		// A contact calls the signed-in user, who answers on the incoming call screen.
		static Phone AnsweredCall()
		{
			var user = SignedIn();
			var caller = new Phone();
			Contact(caller.User);
			caller.Call(user);
			Assert.True(Host.WaitUntil(() => Host.Current is IncomingcallActivity));
			Host.Tap("imgIncomingCallAccept");
			// The caller's library reports the answer as this text for its first call.
			caller.Expect("Call 0 answered");
			return caller;
		}

		[Fact]
		public void ContactsCallIsAnsweredAndHungUpByTheCaller()
		{
			var caller = AnsweredCall();
			Assert.IsType<CallinProgressActivity>(Host.Current);
			Assert.Equal(CallState.Incall, Manager.CallStatus);
			caller.Lib.Dump_call(16);
			Assert.True(Host.WaitUntil(() => !(Host.Current is CallinProgressActivity)));
			Assert.Equal(CallState.None, Manager.CallStatus);
		}

		[Fact]
		public void GsmCallTakenDuringACallDropsIt()
		{
			var caller = AnsweredCall();
			Host.Broadcast("android.intent.action.PHONE_STATE", new System.Collections.Generic.Dictionary<string, string> { ["state"] = "OFFHOOK" });
			caller.Expect("Call disconnected by remote,9");
			Assert.True(Host.WaitUntil(() => !(Host.Current is CallinProgressActivity)));
			Assert.Equal(CallState.None, Manager.CallStatus);
			Host.Broadcast("android.intent.action.PHONE_STATE", new System.Collections.Generic.Dictionary<string, string> { ["state"] = "IDLE" });
		}

		[Fact]
		public void DialledContactRejectsAndTheCallerIsTold()
		{
			var user = SignedIn();
			var callee = new Phone();
			Host.Start("DiallingActivity", new[] { "DialContact=" + Contact(callee.User) });
			callee.Expect("Call from " + user);
			callee.Lib.Dump_call(21);
			Assert.True(Host.WaitUntil(() => !(Host.Current is DiallingActivity)));
			Assert.Equal("Call rejected", Host.Toasts.Last());
			Assert.Equal("Outgoing", SMDatabase.DataAccess.CallHistory.First(c => c.UserName == callee.User).CallType);
		}

		[Fact]
		public void CallFromANonContactIsDroppedAndLoggedAsMissed()
		{
			var user = SignedIn();
			var stranger = new Phone();
			stranger.Call(user);
			stranger.Expect("Call disconnected by remote," + RejReasons.MissedCall);
			// The stranger was never added as a contact, so the call must end without
			// IncomingcallActivity and be logged as MissedCall.
			Assert.True(Host.WaitUntil(() => SMDatabase.DataAccess.CallHistory.Any(c => c.UserName == stranger.User && c.CallType == "MissedCall")));
			Assert.False(Host.Current is IncomingcallActivity);
		}
	}
}
