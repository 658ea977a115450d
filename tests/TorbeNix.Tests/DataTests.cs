/*
 * Exercises the chat database through the shared SMDatabase instance that the "app" collection
 * fixture has started, so every test writes into the same store. AddMessage stores a conversation
 * with a fresh sender id and hands back the row with its database id. The tests use it, or direct
 * calls, to check duplicate detection, status changes and their event, chat summaries after a file
 * is deleted, re-adding a file item, and the ",format" end of a message body. Tests that could
 * collide use Guid-based names.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using TorbeNix.Droid;
using Xunit;

namespace TorbeNix.Tests
{
	[Collection("app")]
	public class DataTests
	{
		// the "app" collection's fixture has started the app
		static SMDatabase db => SMDatabase.DataAccess;

		/// <summary>
		/// IsEvaporate follows the Evaporate flag, so the stored row matches its format. The id
		/// returned by AddNewChatConversation is copied onto the message that is returned.
		/// </summary>
		static Conversation AddMessage(string opponent, MsgFormat format)
		{
			var msg = new Conversation { OpponentName = opponent, Message = "hello", MessageType = format, IsEvaporate = format.HasFlag(MsgFormat.Evaporate), IsMine = true, MessageTime = DateTime.Now, SenderId = Util.GetMessageSenderId() };
			msg.Id = db.AddNewChatConversation(msg);
			return msg;
		}

		[Fact]
		public void DuplicateMessageIsRecognised()
		{
			var msg = AddMessage("duppeer", MsgFormat.Text);
			// Peer name and SenderId decide a duplicate together: the same peer with a newly
			// generated sender id is not one.
			Assert.True(db.IsDuplicateMessage(new Conversation { OpponentName = "duppeer", SenderId = msg.SenderId }));
			Assert.False(db.IsDuplicateMessage(new Conversation { OpponentName = "duppeer", SenderId = Util.GetMessageSenderId() }));
		}

		[Fact]
		public void MessageStatusMovesButDeliveredStays()
		{
			var msg = AddMessage("statuspeer", MsgFormat.Text);
			MessageStatus raised = MessageStatus.Unsent;
			// The handler filters on SenderId, so status events for other rows in the shared
			// database are ignored.
			OnMessageStatusChanged handler = (id, status) => { if (id == msg.SenderId) raised = status; };
			db.MessageStatusChanged += handler;
			db.ChangeMessageStatus(msg.SenderId, MessageStatus.Delivered);
			Assert.Equal(MessageStatus.Delivered, raised);
			//a late "sent" acknowledgement does not move a delivered message back
			db.ChangeMessageStatus(msg.SenderId, MessageStatus.Sent, true);
			db.MessageStatusChanged -= handler;
			// The last raised status and the stored row must both still read Delivered.
			Assert.Equal(MessageStatus.Delivered, raised);
			Assert.Equal(MessageStatus.Delivered, db.GetSpecificContactChatLog("statuspeer").Single(m => m.SenderId == msg.SenderId).MessageStatus);
		}

		[Fact]
		public async Task DeletedLastFileOfAChatUpdatesItsSummaryThoughAnotherChatIsNewer()
		{
			// Guid-based peer and file names keep this test's rows apart from other rows in the
			// shared database.
			var peer = "summary" + Guid.NewGuid().ToString("N");
			var file = "doc" + Guid.NewGuid().ToString("N") + ".txt";
			AddMessage(peer, MsgFormat.Text);
			db.AddNewChatConversation(new Conversation { OpponentName = peer, Message = file, MessageType = MsgFormat.File, IsMine = true, MessageTime = DateTime.Now, SenderId = Util.GetMessageSenderId() });
			db.AddNewChatHistoryLog(new ChatHistory { UserName = peer, LastMessage = file, LastSentTime = DateTime.Now }, false);
			// A message to a second peer makes another chat the newest one, so the deletion has to
			// update this peer's summary and not just the latest chat.
			AddMessage("newer" + peer, MsgFormat.Text);
			await db.DeleteChatRecordFile(file);
			// Once the file row is gone, the peer's summary falls back to its earlier "hello" text
			// message.
			Assert.Equal("hello", db.ChatHistory.Single(h => h.UserName == peer).LastMessage);
		}

		[Fact]
		public void FileItemAddedAgainUpdatesItsStoredRow()
		{
			var parent = "/items/" + Guid.NewGuid().ToString("N");
			// A second item with the same Name and Parent returns the first id and overwrites the
			// stored FileSize, so 1 becomes 2.
			var id = db.AddFileItem(new FileItem { Name = "a.txt", Parent = parent, FileSize = 1 });
			Assert.Equal(id, db.AddFileItem(new FileItem { Name = "a.txt", Parent = parent, FileSize = 2 }));
			Assert.Equal(2, db.GetFileitems(id).Single().FileSize);
		}

		[Fact]
		public void MessageBodyOpensOnlyForItsReceiver()
		{
			// UserName is global preference state, so it is saved here and put back at the end.
			var me = SharedPrefs.UserName;
			SharedPrefs.UserName = "alice";
			var body = Util.FormMessageBody("hi, alice", "alice", MsgFormat.Text | MsgFormat.Evaporate);
			// The body ends in ",format". LastIndexOf is used because the message text itself
			// contains a comma.
			var comma = body.LastIndexOf(',');
			// Text combined with Evaporate must be written as "5".
			Assert.Equal("5", body.Substring(comma + 1));
			Assert.Equal("hi, alice", Util.DecryptMessage(body.Substring(0, comma)));
			var other = Util.FormMessageBody("hi, bob", "bob", MsgFormat.Text);
			// A body formed for a different receiver must not decrypt to its plaintext for the
			// current user.
			Assert.NotEqual("hi, bob", Util.DecryptMessage(other.Substring(0, other.LastIndexOf(','))));
			SharedPrefs.UserName = me;
		}
	}
}
