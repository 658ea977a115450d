/*
 * SQLite table row holding one saved draft message text per OpponentUser, keyed by an
 * auto-increment ID.
 */
using SQLite;

namespace TorbeNix.Droid
{
	[Table("DraftMessage")]
	public class DraftMessage
	{
		public DraftMessage()
		{ }

		[PrimaryKey, AutoIncrement]
		public int ID { get; set; }

		public string OpponentUser { get; set; }

		public string DraftMsg { get; set; }
	}
}
