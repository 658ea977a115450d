/*
 * SQLite row for one note, keyed by an auto-increment Id, with a Name column declared with
 * MaxLength 10 plus created and modified times.
 */
using System;
using SQLite;

namespace TorbeNix.Droid
{
	[Table("NoteItem")]
	public class NoteItem
	{
		public NoteItem()
		{ }

		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }

		[MaxLength(10)]
		public string Name { get; set; }

		public string Notes { get; set; }

		public DateTime CreatedDate { get; set; }

		public DateTime ModifiedDate { get; set; }
	}
}
