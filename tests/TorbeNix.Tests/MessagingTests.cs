/*
 * Drives the app's chat features against two teammates who are plain XMPP clients, so both sides
 * of an exchange can be checked: what the app stores and shows, and what a peer receives. The lazy
 * users triple holds the app user's e-mail and two Peers and is shared by every test in the class,
 * so registration and the wait for both peers' versions happen once. Each Peer queues incoming
 * messages, and Next takes from that queue until one matches. Non-matching messages are dropped on
 * the way, so tests reading the same peer consume each other's leftovers.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Widget;
using Matrix;
using Matrix.Xmpp;
using Matrix.Xmpp.Client;
using TorbeNix.Droid;
using Xunit;
using static TorbeNix.Droid.SMDatabase;

namespace TorbeNix.Tests
{
	/// <summary>Chat between the app's user and two teammates who are plain XMPP peers.</summary>
	[Collection("app")]
	public class MessagingTests
	{
		const string Password = "Chat#pass1";

		/// <summary>
		/// A test-side XMPP account that connects when constructed and queues every message it
		/// receives.
		/// </summary>
		sealed class Peer
		{
			public readonly string Email;
			public readonly XmppClient Client = new XmppClient { XmppDomain = "torbenix.local", Hostname = "127.0.0.1", Resource = "peer", Password = Password };
			/// <summary>
			/// The OnMessage handler fills it on the client's side, and Next drains it on the test
			/// thread.
			/// </summary>
			readonly BlockingCollection<Message> inbox = new BlockingCollection<Message>();

			public Peer(string email)
			{
				// Username is set before Open, so the client logs in as the registered account.
				Email = Client.Username = email;
				Client.OnMessage += (s, e) => inbox.Add(e.Message);
				// answers the app's XEP-0092 question as the app does: a version with broadcasts
				Client.OnIq += (s, e) =>
				{
					if (e.Iq.Query?.Name.NamespaceName != "jabber:iq:version")
						return;
					var reply = XmppClient.Reply(e.Iq);
					reply.Add(new XElement(XName.Get("query", "jabber:iq:version"), new XElement(XName.Get("version", "jabber:iq:version"), "2.1.0")));
					Client.Send(reply);
					e.Handled = true;
				};
				Client.Open();
			}

			/// <summary>
			/// Each TryTake waits up to 15000 ms, so a match arriving behind other messages still
			/// counts. Fifteen seconds with no message ends the wait with TimeoutException. Skipped
			/// messages are gone for later calls.
			/// </summary>
			public Message Next(Func<Message, bool> match)
			{
				Message m;
				while (inbox.TryTake(out m, 15000))
					if (match(m))
						return m;
				throw new TimeoutException("no such message for " + Email);
			}

			/// <summary>
			/// Only chat-type messages with a body match, so body-less chat-state messages are
			/// skipped.
			/// </summary>
			public Message NextChat() => Next(m => m.Type == MessageType.Chat && m.Body != null);

			/// <summary>The next chat message of this format (a flag of the body's ",format" end).</summary>
			public Message NextOf(MsgFormat flag) => Next(m => m.Type == MessageType.Chat && m.Body != null && ((MsgFormat)int.Parse(m.Body.Split(',').Last())).HasFlag(flag));
		}

		/// <summary>
		/// The app user registers last because each Register leaves the app signed in as the
		/// account it just created.
		/// </summary>
		static readonly Lazy<Tuple<string, Peer, Peer>> users = new Lazy<Tuple<string, Peer, Peer>>(() =>
		{
			var team = "Chat" + Guid.NewGuid().ToString("N").Substring(0, 6);
			var p1 = new Peer(RegistrationTests.Register("pia", Password, team));
			var p2 = new Peer(RegistrationTests.Register("pit", Password, team));
			var me = RegistrationTests.Register("meg", Password, team);
			Host.Broadcast("android.intent.action.BOOT_COMPLETED");
			// If the app's XMPP connection belongs to an earlier account, it is rebuilt and
			// reopened for this one.
			if (Manager.xmppCon?.Username != me)
			{
				Manager.ResetXmppClient();
				Manager.XmppOpen();
			}
			Host.Start("DashboardActivity", new string[0]);
			// Waits until the app has stored version 2.1.0 for both peers, taken from their
			// version replies.
			Assert.True(Host.WaitUntil(() => new[] { p1, p2 }.All(p => DataAccess.GetContact(p.Email)?.Version == "2.1.0"), 20000), Host.Screen());
			return Tuple.Create(me, p1, p2);
		});

		static void Open(string contact)
		{
			Host.Start("ConversationActivity", new[] { "ConversationContact=" + contact });
			// Fails straight away if the start did not land on the conversation screen.
			Assert.IsType<ConversationActivity>(Host.Current);
		}

		static string Input => ((EditText)Host.Find("edmessage")).Text;

		[Fact]
		public void TeamIsListedAndAPeersMessageLandsInTheChatAndIsAcknowledged()
		{
			var me = users.Value.Item1;
			var peer = users.Value.Item2;
			Host.Start("DashboardActivity", new string[0]);
			Host.Item("homeTabs", 1);
			// The contacts tab must show both teammates' contact names in quotes.
			Assert.True(Host.WaitUntil(() => new[] { users.Value.Item2, users.Value.Item3 }.All(p => Host.Screen().Contains("\"" + DataAccess.GetContact(p.Email).ContactName + "\""))), Host.Screen());

			// The peer forms its body with the same Util.FormMessageBody the app uses. The sent
			// message's Id is what the app stores as SenderId.
			var sent = peer.Client.SendMessage(new Jid(me + "@torbenix.local"), Util.FormMessageBody("hi from the peer", me, MsgFormat.Text));
			Assert.True(Host.WaitUntil(() => DataAccess.GetSpecificContactChatLog(peer.Email).Any(c => c.SenderId == sent.Id && c.Message == "hi from the peer" && !c.IsMine)));
			Assert.Contains(DataAccess.ChatHistory, h => h.UserName == peer.Email && h.LastMessage == "hi from the peer");
			// The app acknowledges receipt with a message whose ReceivedId is the peer's message
			// id.
			Assert.Equal(sent.Id, peer.Next(m => m.ReceivedId != null).ReceivedId);
		}

		[Fact]
		public void DeletedContactLeavesTheListThoughAnotherHasItsName()
		{
			var name = "Twin " + Guid.NewGuid().ToString("N").Substring(0, 6);
			// Each twin gets a unique username, while ContactName is the shared stem plus its own
			// suffix until the second AddContact renames it.
			var twins = new[] { "twin1", "twin2" }.Select(u => new Contact { Username = u + Guid.NewGuid().ToString("N") + "@torbenix.local", ContactName = name + u }).ToArray();
			Host.Start("DashboardActivity", new string[0]);
			Host.Tab("homeTabs", 1);
			var contacts = (ContactsAdapter)((ListView)Host.Find("ContactsList")).Adapter;
			// Counts adapter rows whose name equals the shared name exactly, so only the renamed
			// twins count.
			Func<int> shown = () => Enumerable.Range(0, contacts.Count).Count(i => contacts[i].ContactName == name);
			foreach (var twin in twins)
			{
				DataAccess.AddContact(twin);
				// the roster renames it: both contacts now have the same name
				DataAccess.AddContact(new Contact { Username = twin.Username, ContactName = name });
			}
			Assert.True(Host.WaitUntil(() => shown() == 2));
			// Deleting one twin must leave exactly one row with the name. The other twin is
			// deleted afterwards to restore the list.
			DataAccess.DeleteContact(twins[0]);
			Assert.True(Host.WaitUntil(() => shown() == 1), Host.Screen());
			DataAccess.DeleteContact(twins[1]);
		}

		[Fact]
		public void TextSentFromTheScreenReachesThePeerIsDeliveredAndCopiesIntoTheInput()
		{
			var me = users.Value.Item1;
			var peer = users.Value.Item2;
			Open(peer.Email);
			Host.Type("edmessage", "hello peer");
			Host.Tap("ivsend");
			var got = peer.NextChat();
			// The message must reach the peer from the app user's account.
			Assert.Equal(me, got.From.User);
			// The stored row is matched by the id the peer saw and must reach Delivered.
			Assert.True(Host.WaitUntil(() => DataAccess.GetSpecificContactChatLog(peer.Email).Single(c => c.SenderId == got.Id).MessageStatus == MessageStatus.Delivered));

			var rows = DataAccess.GetSpecificContactChatLog(peer.Email).Count();
			// The last list row is the message just sent. After menu_copy and fwdmessage, its text
			// must be in the input.
			Host.LongItem("msglistview", rows - 1);
			Host.Menu("menu_copy");
			Host.Menu("fwdmessage");
			Assert.Equal("hello peer", Input);
		}

		[Fact]
		public void TypingIsToldToThePeerAsComposing()
		{
			var peer = users.Value.Item2;
			Open(peer.Email);
			Host.Type("edmessage", "typ");
			// The chat state arrives as a Normal-type message with the body "Composing". The input
			// is cleared afterwards for later tests.
			Assert.Equal(Matrix.Xmpp.Chatstates.Chatstate.Composing, peer.Next(m => m.Type == MessageType.Normal && m.Body == "Composing").Chatstate);
			Host.Type("edmessage", "");
		}

		[Fact]
		public void ForwardedFileReachesTheOtherPeer()
		{
			var from = users.Value.Item2;
			var to = users.Value.Item3;
			var path = System.IO.Path.Combine(System.IO.Directory.CreateTempSubdirectory("forward").FullName, "plan.pdf");
			// A four-byte file keeps the upload short.
			System.IO.File.WriteAllBytes(path, new byte[] { 1, 2, 3, 4 });
			Open(from.Email);
			Host.Menu("attachfile");
			Host.Item("fileoptions", 4);
			Host.Pick(path);
			Assert.True(Host.WaitUntil(() => DataAccess.GetSpecificContactChatLog(from.Email).LastOrDefault()?.FileDownloadStatus == FileDownloadStatus.Completed, 20000), Host.Screen());
			// Takes the file message out of the first peer's inbox so it is not left for later
			// reads.
			from.NextOf(MsgFormat.File);

			Host.LongItem("msglistview", DataAccess.GetSpecificContactChatLog(from.Email).Count() - 1);
			Host.Menu("menu_forward");
			var picker = (ContactsAdapter)((ListView)Host.Find("lvSelectContacts")).Adapter;
			// The picker row is chosen by Username, not by position.
			Host.Item("lvSelectContacts", Enumerable.Range(0, picker.Count).First(i => picker[i].Username == to.Email));
			// Forwarding must create a completed file row in the second peer's chat and send that
			// peer a File-flagged message.
			Assert.True(Host.WaitUntil(() => DataAccess.GetSpecificContactChatLog(to.Email).LastOrDefault()?.FileDownloadStatus == FileDownloadStatus.Completed, 20000), Host.Screen());
			to.NextOf(MsgFormat.File);
		}

		[Fact]
		public void SentLocationOpensTheMapAtItsCoordinates()
		{
			var peer = users.Value.Item3;
			// The position reported to the app; the message link must carry these coordinates.
			Host.Location = (52.52, 13.405);
			Host.Start("LocationActivity", new[] { "ConversationContact=" + peer.Email });
			Host.Tap("btnSendLocation");
			Host.Tap("sendImgButton");
			Assert.True(Host.WaitUntil(() => Host.Current is ConversationActivity), Host.Screen());
			Host.Item("msglistview", DataAccess.GetSpecificContactChatLog(peer.Email).Count() - 1);
			// The opened message must show a maps link of the form loc:lat,lng followed by a
			// parenthesis.
			Assert.Contains("maps?q=loc:52.52,13.405(", Host.Screen());
		}

		[Fact]
		public void SpotPickedOnTheMapIsSentWhenThePhoneKnowsNoPosition()
		{
			var peer = users.Value.Item3;
			// No known position. AwaitingFix is on only while LocationActivity starts.
			Host.Location = null;
			Host.AwaitingFix = true;
			Host.Start("LocationActivity", new[] { "ConversationContact=" + peer.Email });
			Host.AwaitingFix = false;
			// the user taps a place on the map
			var map = (GoogleMap)typeof(LocationActivity).GetField("map", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Host.Current);
			map.PerformClick(new LatLng(48.1, 11.5));
			Host.WaitIdle();
			Host.Tap("btnSendLocation");
			Host.Tap("sendImgButton");
			Assert.True(Host.WaitUntil(() => Host.Current is ConversationActivity), Host.Screen());
			Host.Item("msglistview", DataAccess.GetSpecificContactChatLog(peer.Email).Count() - 1);
			Assert.Contains("maps?q=loc:48.1,11.5(", Host.Screen());
		}

		[Fact]
		public void EvaporatingMessageGoesAfterItsTime()
		{
			var peer = users.Value.Item2;
			Open(peer.Email);
			Host.Type("edmessage", "gone soon");
			// A long tap on send marks the message as evaporating. The peer's body must end with
			// exactly Text | Evaporate.
			Host.LongTap("ivsend");
			Assert.Equal(MsgFormat.Text | MsgFormat.Evaporate, (MsgFormat)int.Parse(peer.NextOf(MsgFormat.Evaporate).Body.Split(',').Last()));
			Assert.Contains(DataAccess.GetSpecificContactChatLog(peer.Email), c => c.Message == "gone soon");
			// The row must leave the store within 75 seconds, and then the text must leave the
			// screen.
			Assert.True(Host.WaitUntil(() => !DataAccess.GetSpecificContactChatLog(peer.Email).Any(c => c.Message == "gone soon"), 75000));
			Assert.True(Host.WaitUntil(() => !Host.Screen().Contains("gone soon")));
		}

		[Fact]
		public void DraftIsRestoredWhenTheChatIsOpenedAgain()
		{
			var peer = users.Value.Item3;
			Open(peer.Email);
			// Leaving with Back and reopening must bring the typed text back. The input is cleared
			// afterwards so later tests start empty.
			Host.Type("edmessage", "half written");
			Host.Back();
			Open(peer.Email);
			Assert.Equal("half written", Input);
			Host.Type("edmessage", "");
			Host.Back();
		}

		[Fact]
		public void EmojiPickedFromThePanelGoesIntoTheInput()
		{
			Open(users.Value.Item3.Email);
			Host.Tap("emoji");
			// Grid cell 18 must insert U+1F44D, a surrogate pair in UTF-16, and one backspace must
			// remove both halves.
			Host.Item("Emoji_GridView", 18);
			Assert.Equal("\U0001F44D", Input);
			Host.Tap("emojis_backspace");
			Assert.Equal("", Input);
			Host.Back();
		}

		[Fact]
		public void BroadcastListOfTwoReachesBoth()
		{
			var peers = new[] { users.Value.Item2, users.Value.Item3 };
			Host.Start("DashboardActivity", new string[0]);
			Host.Menu("4");
			var title = "News " + Guid.NewGuid().ToString("N").Substring(0, 6);
			// The unique title is how the list's chat history row is found afterwards.
			Host.Type("Broadcasttitle", title);
			Host.Tap("btn_next");
			Host.Tap("button_add_contacts");
			var picker = (ContactsAdapter)((ListView)Host.Find("lvSelectContacts")).Adapter;
			// The first member is picked from the contacts picker by Username.
			Host.Item("lvSelectContacts", Enumerable.Range(0, picker.Count).First(i => picker[i].Username == peers[0].Email));
			Host.Tap("btnSelectDone");
			// the second member is found by the search box
			var search = (ContactsAdapter)((AutoCompleteTextView)Host.Find("search_dialer")).Adapter;
			// Typing the full contact name must narrow the suggestions to exactly that peer before
			// its row is chosen.
			Host.Type("search_dialer", DataAccess.GetContact(peers[1].Email).ContactName);
			Assert.True(Host.WaitUntil(() => search.Count == 1 && search[0].Username == peers[1].Email), Host.Screen());
			Host.Item("search_dialer", 0);
			Host.Tap("btn_save");
			Assert.IsType<ConversationActivity>(Host.Current);

			// The history row carries the title as DisplayName. Its UserName names the list for
			// member lookups and for opening its chat.
			var list = DataAccess.ChatHistory.Single(h => h.DisplayName == title).UserName;
			// Both sides are sorted, so the stored member order does not matter.
			Assert.Equal(peers.Select(p => p.Email).OrderBy(e => e), DataAccess.GetDistributionMembers(list).Select(m => m.UserName).OrderBy(e => e));
			Host.Type("edmessage", "to everyone");
			Host.Tap("ivsend");
			foreach (var p in peers)
				p.NextOf(MsgFormat.Broadcast);

			// broadcast info → Edit → a tap removes the second member → SAVE: the next message reaches only the first
			Host.Tap("broadcastinfolayout");
			Host.Tap("btn_bcEdit");
			// The member row is found by UserName, so the tap hits the second peer whatever the
			// list order.
			var members = (BaseAdapter<DistributionMember>)((ListView)Host.Find("broadcast_list")).Adapter;
			Host.Item("broadcast_list", Enumerable.Range(0, members.Count).First(i => members[i].UserName == peers[1].Email));
			Host.Tap("btn_save");
			Assert.Equal(new[] { peers[0].Email }, DataAccess.GetDistributionMembers(list).Select(m => m.UserName));
			Open(list);
			Host.Type("edmessage", "only one now");
			Host.Tap("ivsend");
			peers[0].NextOf(MsgFormat.Broadcast);
			// The removed peer must get nothing within Next's 15-second wait, which surfaces as a
			// TimeoutException.
			Assert.Throws<TimeoutException>(() => peers[1].NextOf(MsgFormat.Broadcast));
		}
	}
}
