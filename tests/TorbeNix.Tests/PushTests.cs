/*
 * Feeds GCM-style payloads straight into GcmListenerService.Push and checks what the app stores
 * and shows. Push builds a chat message addressed on SharedPrefs.TeamDomain with a fresh sender id
 * and passes its XML as base64. The message tests first sign in and add the sending contact
 * through CallsTests helpers. The last test checks that the PIN is asked again after the app has
 * been in the background.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.Gms.Gcm;
using Matrix;
using Matrix.Xmpp;
using Matrix.Xmpp.Client;
using TorbeNix.Droid;
using Xunit;

namespace TorbeNix.Tests
{
	[Collection("app")]
	public class PushTests
	{
		// A GCM push as the server sends it while the app is not connected: the XMPP message, base64, under "XMLMessage".
		static void Push(string from, string to, string body)
		{
			var msg = new Message(new Jid(to, SharedPrefs.TeamDomain, null), MessageType.Chat, body)
			{
				From = new Jid(from, SharedPrefs.TeamDomain, "PelneTra"),
				Id = Util.GetMessageSenderId()
			};
			// Push must report the payload as handled.
			Assert.True(GcmListenerService.Push(new Dictionary<string, string> { ["XMLMessage"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(msg.ToString())) }));
		}

		[Fact]
		public void PushedTextFromAContactIsStoredAndNotified()
		{
			var me = CallsTests.SignedIn();
			var peer = CallsTests.Contact("pushpeer" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@calls.test");
			Push(peer, me, Util.FormMessageBody("Hello by push", me, MsgFormat.Text));
			// The text must be stored in the sender's chat as received and shown as a
			// notification.
			Assert.Contains(SMDatabase.DataAccess.GetSpecificContactChatLog(peer), c => c.Message == "Hello by push" && !c.IsMine);
			Assert.Contains(Host.Notifications, n => n.Notification.ContentText == "Hello by push");
		}

		[Fact]
		public void PushedMissedCallAddsAMissedCallRow()
		{
			var me = CallsTests.SignedIn();
			var peer = CallsTests.Contact("pushcaller" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@calls.test");
			Push(peer, me, "MissedCall");
			// A body of just "MissedCall" must appear in call history with CallType MissedCall.
			Assert.Equal("MissedCall", SMDatabase.DataAccess.CallHistory.First(c => c.UserName == peer).CallType);
		}

		[Fact]
		public void PinIsAskedAfterTheAppWasInTheBackground()
		{
			AppFixture.Start();
			SharedPrefs.AppPin = "1234";
			SharedPrefs.IsPinEnabled = true;
			// AskPin is cleared first, so the wait proves that going Home set it. Return then
			// brings up CheckPinActivity.
			Util.AskPin = false;
			Host.Start("UserStatusActivity", new string[0]);
			Host.Home();
			Assert.True(Host.WaitUntil(() => Util.AskPin));
			Host.Return();
			Assert.IsType<CheckPinActivity>(Host.Current);
			// The PIN is switched off again so later tests open without it.
			SharedPrefs.IsPinEnabled = false;
		}
	}
}
