using System;
using System.Collections.Concurrent;
using System.Threading;
using RALMERIO.TelephonyEx.Voip.IAX;
using TorbeNix.Droid;
using Xunit;

namespace TorbeNix.Tests
{
	// Needs the PBX stand-in (stubs/Pbx/start.sh) on TORBENIX_PBX or 127.0.0.1:4569.
	public class IaxTests
	{
		class Phone
		{
			public readonly string User = "u" + Guid.NewGuid().ToString("N").Substring(0, 8);
			readonly IIAXFunctions lib = new IaxcLibrary();
			readonly BlockingCollection<string> texts = new BlockingCollection<string>();
			public readonly IAXClient Client;

			public Phone(string password = "pw")
			{
				MyApplication.IaxFunctions = lib;
				Client = new IAXClient(1);
				Client.TextChanged += (line, type, text) => texts.Add(text);
				Client.Register(User, password, "torbenix.local");
			}

			// IAXLine calls the library through MyApplication.IaxFunctions: point it at this phone.
			public IAXLine Line
			{
				get { MyApplication.IaxFunctions = lib; return Client.Lines[Client.Lines.SelectedLine]; }
			}

			public void Expect(string text)
			{
				while (texts.TryTake(out var got, 5000))
					if (got == text) return;
				Assert.Fail("no text " + text);
			}

			public Phone Wait(RegistrationStatus status)
			{
				for (int i = 0; i < 250 && Client.RegistrationStatus != status; i++) Thread.Sleep(20);
				Assert.Equal(status, Client.RegistrationStatus);
				return this;
			}
		}

		[Fact]
		public void CallIsAnsweredAndHungUpWithItsCause()
		{
			var a = new Phone().Wait(RegistrationStatus.rsCompleted);
			var b = new Phone().Wait(RegistrationStatus.rsCompleted);
			a.Line.MakeCall(b.User);
			b.Expect("Call from " + a.User);
			Assert.Equal(CallDirection.cdIncoming, b.Client.Lines[0].CallDirection);
			b.Line.AnswerCall();
			a.Expect("Call 0 answered");
			a.Line.DropCall(34);
			b.Expect("Call disconnected by remote,34");
			Assert.False(b.Client.Lines[0].Active);
		}

		[Fact]
		public void RejectedCallAndWrongPasswordAreReported()
		{
			var a = new Phone().Wait(RegistrationStatus.rsCompleted);
			var b = new Phone().Wait(RegistrationStatus.rsCompleted);
			a.Line.MakeCall(b.User);
			b.Expect("Call from " + a.User);
			b.Line.DropCall(21);
			a.Expect("Call disconnected by remote,21");

			MyApplication.IaxFunctions = new IaxcLibrary();
			var again = new IAXClient(1);
			again.Register(a.User, "wrong", "torbenix.local");
			for (int i = 0; i < 250 && again.RegistrationStatus == RegistrationStatus.rsNotRequired; i++) Thread.Sleep(20);
			Assert.Equal(RegistrationStatus.rsRejected, again.RegistrationStatus);
			Assert.Equal(0, again.RegisterationId);
		}
	}
}
