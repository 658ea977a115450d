/*
 * Maps each individual chat message to a SQLite-net table row, with direction, delivery and
 * download status, and evaporation settings.
 */
using System;

namespace TorbeNix.Droid
{
	using SQLite;
	[Table ("Conversation")]
	public class Conversation
	{
		public Conversation ()
		{
		}

		[PrimaryKey,AutoIncrement]
		public int Id { get; set; }

		/// <summary>
		/// No unique constraint, unlike ChatHistory, so many rows share one opponent name.
		/// </summary>
		public string OpponentName { get; set; }

		public string Message { get; set; }

		[MaxLength (5)]
		public MsgFormat MessageType { get; set; }

		public DateTime MessageTime { get; set; }

		public bool IsMine{ get; set; }

		public MessageStatus MessageStatus { get; set; }

		public bool IsEvaporate { get; set; }

		public int EvaporateTime { get; set; }

		public FileDownloadStatus FileDownloadStatus { get; set; }

		public string SenderId { get; set; }

		public bool IsBroadcast { get; set; }
	}
}
