/*
 * A group row with an auto id and a unique GuidName. IsMember and Delete pass the row's own
 * GuidName to SMDatabase, while AddMember takes the group's GuidName as an argument.
 */
using System;
using SQLite;

namespace TorbeNix.Droid
{
	[Table ("Distribution")]
	public class Distribution
	{
		public Distribution ()
		{
		}

		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }

		public string Name { get; set; }

		[Unique]
		public string GuidName { get; set; }

		public string RoomId { get; set; }

		public DateTime CreateTime { get; set; }

		public bool IsMember (string username)
		{
			return SMDatabase.DataAccess.IsMember (GuidName, username);
		}

		public void AddMember (string guidName, string username, bool isAdmin)
		{
			SMDatabase.DataAccess.AddMember (guidName, username, isAdmin);
		}

		public void Delete ()
		{
			SMDatabase.DataAccess.DeleteDistribution (GuidName);
		}
	}
}
