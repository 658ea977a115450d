using System;
using System.Linq;
using TorbeNix.Droid;
using Xunit;

namespace TorbeNix.Tests
{
	[Collection("app")]
	public class DataTests
	{
		// the "app" collection's fixture has started the app
		static SMDatabase db => SMDatabase.DataAccess;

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
			Assert.True(db.IsDuplicateMessage(new Conversation { OpponentName = "duppeer", SenderId = msg.SenderId }));
			Assert.False(db.IsDuplicateMessage(new Conversation { OpponentName = "duppeer", SenderId = Util.GetMessageSenderId() }));
		}

		[Fact]
		public void MessageStatusMovesButDeliveredStays()
		{
			var msg = AddMessage("statuspeer", MsgFormat.Text);
			MessageStatus raised = MessageStatus.Unsent;
			OnMessageStatusChanged handler = (id, status) => { if (id == msg.SenderId) raised = status; };
			db.MessageStatusChanged += handler;
			db.ChangeMessageStatus(msg.SenderId, MessageStatus.Delivered);
			Assert.Equal(MessageStatus.Delivered, raised);
			//a late "sent" acknowledgement does not move a delivered message back
			db.ChangeMessageStatus(msg.SenderId, MessageStatus.Sent, true);
			db.MessageStatusChanged -= handler;
			Assert.Equal(MessageStatus.Delivered, raised);
			Assert.Equal(MessageStatus.Delivered, db.GetSpecificContactChatLog("statuspeer").Single(m => m.SenderId == msg.SenderId).MessageStatus);
		}

		[Fact]
		public void MessageBodyOpensOnlyForItsReceiver()
		{
			var me = SharedPrefs.UserName;
			SharedPrefs.UserName = "alice";
			var body = Util.FormMessageBody("hi, alice", "alice", MsgFormat.Text | MsgFormat.Evaporate);
			var comma = body.LastIndexOf(',');
			Assert.Equal("5", body.Substring(comma + 1));
			Assert.Equal("hi, alice", Util.DecryptMessage(body.Substring(0, comma)));
			var other = Util.FormMessageBody("hi, bob", "bob", MsgFormat.Text);
			Assert.NotEqual("hi, bob", Util.DecryptMessage(other.Substring(0, other.LastIndexOf(','))));
			SharedPrefs.UserName = me;
		}
	}
}
