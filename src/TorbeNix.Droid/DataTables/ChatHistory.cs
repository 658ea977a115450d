/*
 * Maps a per-partner chat summary row to a SQLite-net table, with the latest message and its
 * status.
 */
using System;
using SQLite;

namespace TorbeNix.Droid
{
	[Table ("ChatHistory")]
	public class ChatHistory
	{
		public ChatHistory ()
		{
		}

		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }

		[Unique]
		public string UserName { get; set; }

		/// <summary>
		/// Stored in a column named OpponentName, not DisplayName.
		/// </summary>
		[Column("OpponentName")]
		public string DisplayName { get; set; }

		public string LastMessage { get; set; }

		public DateTime LastSentTime { get; set; }

		public bool MsgSeen{ get; set; }

		public string MessageId { get; set; }

		public MessageStatus MessageStatus { get; set; }

		public MsgFormat MessageType { get; set; }

	}
}
