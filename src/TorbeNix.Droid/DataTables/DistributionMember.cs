/*
 * One membership row linking a user name to a Distribution by GuidName, with an admin flag.
 */
using System;
using SQLite;

namespace TorbeNix.Droid
{
	[Table ("DistributionMember")]
	public class DistributionMember
	{
		public DistributionMember ()
		{
		}

		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }

		public string UserName { get; set; }

		public string GuidName { get; set; }

		public bool IsAdmin { get; set; }
	}
}
