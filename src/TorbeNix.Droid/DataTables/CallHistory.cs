/*
 * Maps a call record to a SQLite-net table row.
 */
using System;
using SQLite;

namespace TorbeNix.Droid
{
	[Table ("CallHistory")]
	public class CallHistory
	{
		public CallHistory ()
		{
		}

		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }

		/// <summary>
		/// Unique, so the table keeps at most one row per user name.
		/// </summary>
		[Unique]
		public string UserName { get; set; }

		[Column("CalleeName")]
		public string DisplayName { get; set; }

		[MaxLength (15)]
		public string CallType { get; set; }

		[Unique]
		public DateTime CallTime { get; set; }

	}

}
