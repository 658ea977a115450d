/*
 * SQLite table row holding one status message, its auto-incremented key and modification time.
 */
using System;
using SQLite;

namespace TorbeNix.Droid
{
	[Table("UserStatus")]
	public class UserStatus
	{
		public UserStatus() { }
		[PrimaryKey, AutoIncrement]
		public int ID { get; set; }
		public string StatusMsg { get; set; }

		public DateTime ModifiedDate { get; set; }
	}
}
