using System;
using GalaSoft.MvvmLight;
using SQLite;

namespace TorbeNix.Droid
{
	/// <summary>
	/// Set only raises PropertyChanged when the value really changes. SMDatabase turns some of
	/// those notifications into ContactsChanged.
	/// </summary>
	[Table ("Contact")]
	public class Contact : ObservableObject
	{
		public Contact ()
		{
		}

		string _username;
		/// <summary>
		/// The primary key, so there is one row per user name.
		/// </summary>
		[PrimaryKey]
		public string Username {
			get { return _username; }
			set { Set (ref _username, value); }
		}

		string _contactName;
		public string ContactName {
			get { return _contactName; }
			set { Set (ref _contactName, value); }
		}

		string _profilePath;
		public string ProfilePath {
			get { return _profilePath; }
			set { Set (ref _profilePath, value); }
		}

		string _statusMessage;
		public string StatusMessage {
			get { return _statusMessage; }
			set { Set (ref _statusMessage, value); }
		}

		//"0" Android, "1" iOS
		string _platform;
		public string Platform {
			get { return _platform; }
			set { Set (ref _platform, value); }
		}

		//App version of the contact, e.g. "2.0.3"
		string _version;
		public string Version {
			get { return _version; }
			set { Set (ref _version, value); }
		}

		DateTime _lastModifiedTime;
		public DateTime LastModifiedTime {
			get { return _lastModifiedTime; }
			set { Set (ref _lastModifiedTime, value); }
		}

		//Presence, live only: not stored
		Matrix.Xmpp.PresenceType _type = Matrix.Xmpp.PresenceType.Unavailable;
		/// <summary>
		/// Rows loaded from the database start as Unavailable and None.
		/// </summary>
		[Ignore]
		public Matrix.Xmpp.PresenceType Type {
			get { return _type; }
			set { Set (ref _type, value); }
		}

		Matrix.Xmpp.Show _show = Matrix.Xmpp.Show.None;
		[Ignore]
		public Matrix.Xmpp.Show Show {
			get { return _show; }
			set { Set (ref _show, value); }
		}

		//A contact is the same contact as another one with its user name (the lists remove contacts made from a user name only)
		public override bool Equals (object obj)
		{
			var other = obj as Contact;
			return other != null && other.Username == Username;
		}

		public override int GetHashCode ()
		{
			// A null user name hashes to 0. Changing Username on a contact already in a hashed
			// collection breaks its lookup.
			return Username == null ? 0 : Username.GetHashCode ();
		}
	}
}
