/*
 * Keeps the app's local SQLite store in one shared object and mirrors parts of it in memory:
 * contacts, call and chat summaries, notes, drafts, status history, file-drive items, transfer
 * history and distribution lists. Callers reach it through the lazily created DataAccess instance.
 * Its constructor opens the connection, creates the tables, fills the caches and starts purging
 * self-destructing messages. Nearly every write takes `lock (db)`, writes to the database,
 * refreshes or patches the matching in-memory copy, and then raises the matching change event.
 * Timed message deletion runs on a one-second timer that starts when a message gets a deadline and
 * stops once no deadlines remain.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using Android.Provider;
using GalaSoft.MvvmLight;
using SQLite;
using System.Linq;
using System.Threading.Tasks;
using System.IO;
using Android.Util;
using System.Timers;
using Android.Views.Animations;

namespace TorbeNix.Droid
{
	public class SMDatabase:ObservableObject
	{
		//Static Instance of SMDatabase
		private static SMDatabase _instance;
		//Folder Name Handler
		string currentPath = string.Empty;
		/// <summary>
		/// Each event is raised after the store and any in-memory copy are updated, and it fires on
		/// the thread that made the change. For the evaporation timer and the Task.Run methods,
		/// that thread is a thread-pool thread.
		/// </summary>
		public event OnCallHistoryChanged CallHistoryChanged;
		public event OnChatHistoryChanged ChatHistoryChanged;
		public event OnContactsChanged ContactsChanged;
		public event OnMessageStatusChanged MessageStatusChanged;

		/// <summary>
		/// Raised with the deleted Conversation Id, both by timed evaporation and by
		/// DeleteShreddedMessage.
		/// </summary>
		public event OnMessageEvaporated MessageEvaporated;
		public event OnNoteItemChanged NoteItemChanged;
		public event OnStatusChanged StatusChanged;
		/// <summary>
		/// Raised only when a download ends as Completed or Failed, never for progress states.
		/// </summary>
		public event OnFileDownloadStatusChanged FileDownloadStatusChanged;

		public event OnDistributionMembersChanged DistributionMemberChanged;
		/// <summary>
		/// Static, yet a new lock object is assigned each time an instance is constructed.
		/// </summary>
		public static ReaderWriterLockSlim ContactsSync;


		/// <summary>
		/// Holds a stored FileItem query rather than a list, so each enumeration of CloudCache
		/// reads the table again for the current folder.
		/// </summary>
		private IEnumerable<FileItem> azureCache;

		/// <summary>
		/// These collection objects are replaced on each refresh, so a holder of an earlier
		/// reference does not see later rows.
		/// </summary>
		private ObservableCollection<TransferHistory> downloadsCache;
		private ObservableCollection<TransferHistory> uploadsCache;

		private List<DistributionMember> _DistributionMember;
		private List<DistributionMember> _distributionmemberlist = new List<DistributionMember>();

		/// <summary>
		/// Seconds from delivery or reading until an evaporating message is deleted. A message
		/// marked at Unix second T gets EvaporateTime T+60 and is removed by the first timer tick
		/// at or after T+60.
		/// </summary>
		const int EvaporationTime = 60;

		/// <summary>
		/// The order matters. The connection and tables must exist before any cache query, and the
		/// timer must exist before DeleteEvaporateMessages, which starts or stops it.
		/// </summary>
		public SMDatabase ()
		{
			ContactsSync = new ReaderWriterLockSlim ();
			CreateLocalDataBase ();
			UpdateSettings ();
			UpdateCallHistoryLog ();
			UpdateChatHistoryLog ();
			// Ticks every 1000 ms once started. Elapsed runs on a thread-pool thread, and the
			// handler relies on the db lock to serialise with other callers.
			evaporateTimer = new System.Timers.Timer (1000);
			evaporateTimer.AutoReset = true;
			evaporateTimer.Elapsed += (sender, args) => {
				DeleteEvaporateMessages ();
			};
			// Runs one purge at startup, so messages whose deadline passed while the app was
			// closed are removed and the timer starts if deadlines are still pending.
			DeleteEvaporateMessages ();
			UpdateNoteItems ();
			downloadsCache = new ObservableCollection<TransferHistory> ();
			uploadsCache = new ObservableCollection<TransferHistory> ();
			RefreshUploadsHistoryCache ();
			RefreshDownloadsHistoryCache ();
		}

		/// <summary>
		/// Builds the instance on first read. That first access therefore opens the database and
		/// loads every startup cache.
		/// </summary>
		public static SMDatabase DataAccess {
			get {
				if (_instance == null) {
					_instance = new SMDatabase ();
				}
				return _instance;
			}
		}

		/// <summary>
		/// Setting a different folder rebuilds the cloud query for items whose Parent equals the
		/// new path. Setting the same value leaves the cache untouched.
		/// </summary>
		public string CurrentPath {
			set {
				if (currentPath != value) {
					currentPath = value;
					azureCache = db.Table<FileItem> ().Where (v => v.Parent == currentPath);
				}
			}
			get {
				return currentPath;
			}
		}

		/// <summary>
		/// Besides being the connection, this object is the monitor for every `lock (db)`. Monitor
		/// locks are re-entrant, so locked methods may call other locked methods on the same
		/// thread.
		/// </summary>
		SQLiteConnection db;
		#region Settings

		/// <summary>
		/// Fixed labels for the settings screen. They are not read from the database.
		/// </summary>
		void UpdateSettings ()
		{
			_settings = new string[] {"About", "Re-Seed"};
		}

		string[] _settings;

		public string[] Settings {
			get {
				return _settings;
			}
		}

		#endregion

		#region Contacts

		#region  Database operations
		// This function will create the local tables if they do not exist
		public void CreateLocalDataBase ()
		{
			//Create the database with file name: torbenix.db
			string dbFile = Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.Personal), "torbenix.db");
			//Initialise Connection
			db = new SQLiteConnection (dbFile);
			//Create Tables
			db.CreateTable<Contact> ();
			// A table must exist before its first Query or Table call, so all are created here,
			// before any cache is loaded.
			db.CreateTable<CallHistory> ();
			db.CreateTable<ChatHistory> ();
			db.CreateTable<Conversation> ();
			db.CreateTable<FileItem> ();
			db.CreateTable<TransferHistory> ();
			db.CreateTable<NoteItem> ();
			db.CreateTable<DraftMessage> ();
			db.CreateTable<UserStatus> ();
			db.CreateTable<Distribution> ();
			db.CreateTable<DistributionMember> ();
		}

		/// <summary>
		/// Null until the Contacts getter or ReloadContacts first builds it from the Contact table.
		/// </summary>
		ObservableCollection<Contact> _Contacts;

		/// <summary>
		/// Loads on first access, sorts by ContactName with string.CompareTo (culture-aware, so
		/// "alice" sorts next to "Alice"), and hooks every item's PropertyChanged so edits to
		/// individual contacts raise ContactsChanged.
		/// </summary>
		public ObservableCollection<Contact> Contacts {
			get {
				if (_Contacts == null) {
					lock (db) {
						var list = db.Query<Contact> ("select * from Contact").ToList ();
                        list.Sort((Contact t1, Contact t2) => t1.ContactName.CompareTo(t2.ContactName));
                        foreach (var item in list)
                            item.PropertyChanged += Contact_PropertyChanged;
						_Contacts = new ObservableCollection<Contact> (list);
						_Contacts.CollectionChanged += _contacts_CollectionChanged;
						// Raised once when the collection is first built, so listeners that
						// subscribed earlier can bind to it.
						if (ContactsChanged != null) {
							ContactsChanged ();
						}
					}
				}
				return _Contacts;
			}
		}

		/// <summary>
		/// Replaces the collection object, not its contents. Anyone holding the previous collection
		/// keeps the old list and must read Contacts again after ContactsChanged.
		/// </summary>
		public void ReloadContacts ()
		{
			lock (db) {
				var list = db.Query<Contact> ("select * from Contact").ToList ();
				list.Sort ((Contact t1, Contact t2) => t1.ContactName.CompareTo (t2.ContactName));
				foreach (var item in list)
					item.PropertyChanged += Contact_PropertyChanged;
				_Contacts = new ObservableCollection<Contact> (list);
				_Contacts.CollectionChanged += _contacts_CollectionChanged;
				if (ContactsChanged != null) {
					ContactsChanged ();
				}
			}
		}

		/// <summary>
		/// Keeps the per-item subscriptions balanced: added contacts are hooked and removed ones
		/// unhooked. Any add or remove through the collection raises ContactsChanged.
		/// </summary>
		void _contacts_CollectionChanged (object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			if (e.NewItems != null) {
				foreach (Contact c in e.NewItems) {
					c.PropertyChanged += Contact_PropertyChanged;
				}
			}
			if (e.OldItems != null) {
				foreach (Contact c in e.OldItems) {
					c.PropertyChanged -= Contact_PropertyChanged;
				}
			}
			if (ContactsChanged != null) {
				ContactsChanged ();
			}
		}

		void Contact_PropertyChanged (object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Only these five property names count as list-visible changes. A change to
			// ContactName, for example, does not raise ContactsChanged through this path.
			if (e.PropertyName == "Type" || e.PropertyName == "Show" || e.PropertyName == "StatusMessage" || e.PropertyName == "ProfilePath" || e.PropertyName == "LastModifiedTime") {
				if (ContactsChanged != null) {
					ContactsChanged ();
				}
			}
		}

        /// <summary>
        /// The constructor fills this through UpdateCallHistoryLog. The getter's query branch runs
        /// only while the field is null.
        /// </summary>
        List<CallHistory> _callHistory = new List<CallHistory>();
        public List<CallHistory> CallHistory {
			get {
				if (_callHistory == null) {
					lock (db) {
						_callHistory = db.Query<CallHistory> ("select * from CallHistory");
					}
                    _callHistory.Sort((CallHistory t1, CallHistory t2) => t2.CallTime.CompareTo(t1.CallTime));
                }
				// Returns the live cached list, newest call first, and not a copy.
				return _callHistory;
			}
		}

		/// <summary>
		/// Repairs rows whose name fields are missing. UpdateCallHistoryLog calls it once, guarded
		/// by a SharedPrefs flag, and it changes both the passed list and the database.
		/// </summary>
		public void RefreshCallHistoryLog (List<CallHistory> _callHistory)
		{
			// Iterates a snapshot copy, so removing entries from the original list inside the loop
			// does not break enumeration.
			foreach (CallHistory callhistory in _callHistory.ToList ())
			{
				// Rows with neither a display name nor a username cannot be shown or repaired, so
				// they are removed from the list and deleted. An empty DisplayName with a non-null
				// UserName is kept but matches neither branch below.
				if (callhistory.DisplayName == null || callhistory.DisplayName == string.Empty)
				{
					if (callhistory.UserName == null)
					{
						_callHistory.Remove (callhistory);
						db.Delete (callhistory);
						continue;
					}
				}
				if (callhistory.DisplayName == null && callhistory.UserName != null)
				{
					var recepientName = callhistory.UserName;
					// Passing a null display name makes UpdateDBCallLog take its username branch,
					// which writes the capitalised name to the first stored row for this user.
					UpdateDBCallLog (callhistory.DisplayName, callhistory.UserName);
					// Capitalises only the first character. For example, "alice" becomes "A" +
					// "lice" = "Alice". It throws on an empty username.
					callhistory.DisplayName = recepientName [0].ToString ().ToUpper () + recepientName.Substring (1, recepientName.Length - 1);
					// Updates the first in-memory entry with the same username, which keeps
					// duplicate-user entries aligned with the stored fix.
					if (_callHistory.Exists (x => x.UserName == callhistory.UserName)) {
						var existdata = _callHistory.Find (x => x.UserName == callhistory.UserName);
						existdata.DisplayName = callhistory.DisplayName;
					}
				}
				else if (callhistory.UserName == null && callhistory.DisplayName != null)
				{
					// With a null username, UpdateDBCallLog looks the row up by CalleeName and
					// stores the lowercased display name. For example, "Alice" becomes "alice".
					UpdateDBCallLog (callhistory.DisplayName, callhistory.UserName);
					callhistory.UserName = callhistory.DisplayName.ToLower ();
					if (_callHistory.Exists (x => x.DisplayName == callhistory.DisplayName)) {
						var existdata = _callHistory.Find (x => x.DisplayName == callhistory.DisplayName);
						existdata.UserName = callhistory.UserName;
					}
				}
			}
		}

        /// <summary>
        /// Same repair as RefreshCallHistoryLog, applied to chat summaries. Here the database
        /// fallback in UpdateDBChatLog matches rows on OpponentName.
        /// </summary>
        public void RefreshChatHistoryLog (List<ChatHistory> _chatHistory)
        {
            foreach (ChatHistory chathistory in _chatHistory.ToList ())
            {
                if (chathistory.DisplayName == null || chathistory.DisplayName == string.Empty)
                {
                    if (chathistory.UserName == null)
                    {
                        _chatHistory.Remove (chathistory);
                        db.Delete (chathistory);
                        continue;
                    }
                }
                if (chathistory.DisplayName == null && chathistory.UserName != null)
                {
                    var recepientName = chathistory.UserName;
                    // Writes the capitalised username to the first stored chat summary for this
                    // user, matching the in-memory value set below.
                    UpdateDBChatLog (chathistory.DisplayName, chathistory.UserName);
                    chathistory.DisplayName = recepientName [0].ToString ().ToUpper () + recepientName.Substring (1, recepientName.Length - 1);
                    if (_chatHistory.Exists (x => x.UserName == chathistory.UserName)) {
                        var existdata = _chatHistory.Find (x => x.UserName == chathistory.UserName);
                        existdata.DisplayName = chathistory.DisplayName;
                    }
                }
                else if (chathistory.UserName == null && chathistory.DisplayName != null)
                {
                    UpdateDBChatLog (chathistory.DisplayName, chathistory.UserName);
                    // Lowercases the display name to rebuild the key. For example, "Bob" becomes
                    // "bob", and the first matching in-memory entry gets the same value.
                    chathistory.UserName = chathistory.DisplayName.ToLower ();
                    if (_chatHistory.Exists (x =>x.DisplayName == chathistory.DisplayName)) {
                        var existdata = _chatHistory.Find (x => x.DisplayName == chathistory.DisplayName);
                        existdata.UserName = chathistory.UserName;
                    }
                }
            }
        }


        /// <summary>
        /// Filled by UpdateChatHistoryLog in the constructor. The getter's query branch runs only
        /// while the field is null.
        /// </summary>
        List<ChatHistory> _chatHistory = new List<ChatHistory>();
        public List<ChatHistory> ChatHistory {
			get {
				if (_chatHistory == null) {
					lock (db) {
						_chatHistory = db.Query<ChatHistory> ("select * from ChatHistory");
					}
                    _chatHistory.Sort((ChatHistory t1, ChatHistory t2) => t2.LastSentTime.CompareTo(t1.LastSentTime));
                }
				return _chatHistory;
			}
		}

		/// <summary>
		/// Points the contact's profile path at the directory Util builds for the username and
		/// stamps the current time. Setting the in-memory contact's ProfilePath then raises
		/// ContactsChanged through Contact_PropertyChanged. Returns false when no stored contact
		/// has this username.
		/// </summary>
		public bool UpdateProfilepath (string username)
		{
			lock (db) {
				Contact contact = db.Table<Contact> ().Where (v => v.Username == username).FirstOrDefault ();
				if (contact != null) {
					contact.ProfilePath = Util.ProfileDirectory (username);
					contact.LastModifiedTime = DateTime.Now;
					db.Update (contact);
					// Reading Contacts inside the lock is allowed because its own lock on db is
					// re-entrant on this thread.
					Contact inMemcontact = Contacts.FirstOrDefault (i => i.Username == username);
					if (inMemcontact != null) {
						inMemcontact.ProfilePath = contact.ProfilePath;
					}
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Like UpdateProfilepath, but stores the caller's timestamp instead of now. Both
		/// LastModifiedTime and ProfilePath are watched properties, so the in-memory update raises
		/// ContactsChanged.
		/// </summary>
		public bool UpdateProfileModifiedTime (string username, DateTime modifiedTime)
		{
			lock (db) {
				Contact contact = db.Table<Contact> ().Where (v => v.Username == username).FirstOrDefault ();
				if (contact != null) {

					contact.LastModifiedTime = modifiedTime;
					contact.ProfilePath = Util.ProfileDirectory (username);
					db.Update (contact);
					Contact inMemcontact = Contacts.FirstOrDefault (i => i.Username == username);
					if (inMemcontact != null) {
						inMemcontact.LastModifiedTime = contact.LastModifiedTime;
						inMemcontact.ProfilePath = contact.ProfilePath;
					}
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Reloads the whole call log into the cache, runs the one-time name repair if it has not
		/// run yet, and sorts newest CallTime first. The sort happens outside the lock on the new
		/// list.
		/// </summary>
		public void UpdateCallHistoryLog ()
		{
			lock (db) {
				_callHistory = db.Query<CallHistory> ("select * from CallHistory");
				// The flag makes the repair run only once across app launches. After that, rows
				// load unchanged.
				if (!SharedPrefs.IsCallHistoryUpated) {
					RefreshCallHistoryLog (_callHistory);
					SharedPrefs.IsCallHistoryUpated = true;
				}
			}
            _callHistory.Sort((CallHistory t1, CallHistory t2) => t2.CallTime.CompareTo(t1.CallTime));
        }

		/// <summary>
		/// Chat counterpart of UpdateCallHistoryLog. It sorts summaries by LastSentTime, newest
		/// first.
		/// </summary>
		public void UpdateChatHistoryLog ()
		{
			lock (db) {
				_chatHistory = db.Query<ChatHistory> ("select * from ChatHistory");
				if (!SharedPrefs.IsChatHistoryUpated) {
					RefreshChatHistoryLog (_chatHistory);
					SharedPrefs.IsChatHistoryUpated = true;
				}
			}
            _chatHistory.Sort((ChatHistory t1, ChatHistory t2) => t2.LastSentTime.CompareTo(t1.LastSentTime));
        }


        /// <summary>
        /// Returns every message whose OpponentName equals the argument, copied into an array. It
        /// takes no lock.
        /// </summary>
        public IEnumerable<Conversation>GetSpecificContactChatLog(string opponentName)
        {

            var list = db.Query<Conversation>("select * from Conversation where OpponentName = ? ", opponentName);
            return list.ToArray();


        }

        /// <summary>
        /// Matches only the bare Image format value, so images combined with other flags such as
        /// Evaporate are not included.
        /// </summary>
        public IEnumerable<Conversation> GetAllFileTransferHistory()
        {
            var list = db.Query<Conversation>("select * from Conversation where MessageType = ? ", MsgFormat.Image);
            return list.ToArray();
        }
        /// <summary>
        /// Updates the status of all Conversation rows sharing a SenderId and schedules evaporation
        /// for delivered or seen self-destructing messages. It raises MessageStatusChanged with the
        /// status that actually applies. Exceptions are swallowed, and in that case no event is
        /// raised.
        /// </summary>
        public void ChangeMessageStatus (string msgsenderId, MessageStatus changeStatus, bool isalreadyDeliveredStatus = false)
		{
			lock (db) {
				try {
					// In this mode a stored Delivered status is never overwritten. If the first
					// matching row is already Delivered, the update is skipped and changeStatus
					// becomes Delivered, so the event reports Delivered rather than the requested
					// value.
					if (isalreadyDeliveredStatus) {
						var list = db.Query<Conversation> ("select * from Conversation where SenderId=?", msgsenderId);
						if (list != null && list.Count > 0) {
							var msg = list.ToArray () [0];
							if (msg.MessageStatus != MessageStatus.Delivered) {
								db.Query<Conversation> ("UPDATE Conversation SET MessageStatus = '" + ((int)(changeStatus)) + "' WHERE SenderId = ?",msgsenderId);
							} else if (msg.MessageStatus == MessageStatus.Delivered) {
								changeStatus = MessageStatus.Delivered;
							}
						}

					} else {
						db.Query<Conversation> ("UPDATE Conversation SET MessageStatus = '" + ((int)(changeStatus)) + "' WHERE SenderId = ?", msgsenderId);

					}
					// Re-reads the rows after the update, so the checks below use stored values.
					// Only the first row is inspected.
					var messages = db.Query<Conversation> ("select * from Conversation where SenderId=?", msgsenderId);
					if (messages != null && messages.Count != 0) {
						Conversation message = messages.ToArray () [0];
						// Deadlines are set only once the other side has the message (Delivered)
						// or has read it (Seen). Earlier states never start the countdown.
						if (changeStatus == MessageStatus.Delivered || changeStatus == MessageStatus.Seen) {
							if (message.IsEvaporate) {
								switch (message.MessageType) {
								// The switch needs an exact flag combination. Text with Evaporate,
								// with or without Broadcast, is matched, while media combined with
								// Broadcast matches no case and gets no deadline here.
								case MsgFormat.Text | MsgFormat.Evaporate:
								case MsgFormat.Text | MsgFormat.Evaporate | MsgFormat.Broadcast:
							
									// The timer must be running for the deadline written below to
									// be acted on. Starting an already-enabled timer is skipped.
									if (!evaporateTimer.Enabled) {
										evaporateTimer.Start ();
									}
									// Writes now + 60 seconds, as Unix seconds, into every row
									// with this SenderId.
									messages = db.Query<Conversation> ("UPDATE Conversation SET EvaporateTime = '" + DateTimeOffset.Now.AddSeconds (EvaporationTime).ToUnixTimeSeconds () + "' WHERE SenderId = ?", message.SenderId);

									break;
								case MsgFormat.Image | MsgFormat.Evaporate:
								case MsgFormat.Video | MsgFormat.Evaporate:
								case MsgFormat.Audio | MsgFormat.Evaporate:
								case MsgFormat.File | MsgFormat.Evaporate:
								case MsgFormat.Location | MsgFormat.Evaporate:
									{
										// Media messages start their countdown only after the file
										// download has completed, so the recipient is not left
										// with a deleted message whose file was never fetched.
										if (message.FileDownloadStatus == FileDownloadStatus.Completed) {
											
											if (!evaporateTimer.Enabled) {
												evaporateTimer.Start ();
											}
											
											messages = db.Query<Conversation> ("UPDATE Conversation SET EvaporateTime = '" + DateTimeOffset.Now.AddSeconds (EvaporationTime).ToUnixTimeSeconds () + "' WHERE SenderId = ?", message.SenderId);
										}

									}
									break;
								}
							}
						}
					}
					// Raised even when no row matched the SenderId, as long as no exception
					// occurred.
					if (MessageStatusChanged != null)
					{
						MessageStatusChanged (msgsenderId, changeStatus);
					}
				}
				catch (Exception)
				{
				}
			}
		}


		public bool IsDuplicateMessage (Conversation msg)
		{
			// Matches on the conversation and SenderId pair. SingleOrDefault throws if more than
			// one row matches, and that exception reaches the caller because nothing here catches
			// it.
			var item = db.Table<Conversation> ().Where (v => v.OpponentName == msg.OpponentName && v.SenderId == msg.SenderId).SingleOrDefault ();

			if (item != null)
				return true;
			return false;
		}


		/// <summary>
		/// Same duplicate test for chat summaries, keyed on UserName and MessageId. More than one
		/// match also throws to the caller.
		/// </summary>
		public bool IsChatHistoryDuplicateMessage (ChatHistory histmsg)
		{
			var item = db.Table<ChatHistory> ().Where (v => v.UserName == histmsg.UserName && v.MessageId == histmsg.MessageId).SingleOrDefault ();
			if (item != null)
				return true;
			return false;
		}

	


		/// <summary>
		/// Returns the largest Conversation Id, or 0 when the table is empty.
		/// </summary>
		public int GetLastposition ()
		{
			List<Conversation> lastelement = db.Query<Conversation> ("select Id from Conversation order by Id desc limit 1");
			if (lastelement.Count > 0) {
				return lastelement.ToArray () [0].Id;
			} else {
				return 0;
			}
		}

		/// <summary>
		/// Returns the string "true" on success, "DisplayName already exists" when another contact
		/// already uses the name, or "false" on any exception.
		/// </summary>
		public string AddContact (Contact contact)
		{
			try {
				lock (db) {
					// Existing contacts are found by username in the in-memory collection, which
					// loads it first if needed.
					var exists = Contacts.Where (x => x.Username == contact.Username).FirstOrDefault ();
					if (exists == null) {
						// A new contact is refused when any stored row already has the same
						// ContactName. Display names therefore stay unique across contacts.
						Contact res = db.Query<Contact> ("select * from Contact where ContactName = ?", contact.ContactName).SingleOrDefault ();
						if (res == null) {
							db.Insert (contact);
							Contacts.Add (contact);
						} else
							return "DisplayName already exists";
					} else {
						exists.ContactName = contact.ContactName;
						// Platform and Version are overwritten only by non-empty, different
						// values, so a sparse update does not blank them. ContactName is always
						// overwritten.
						if (!string.IsNullOrEmpty (contact.Platform) && exists.Platform != contact.Platform) {
							exists.Platform = contact.Platform;
						}
						if (!string.IsNullOrEmpty (contact.Version) && exists.Version != contact.Version) {
							exists.Version = contact.Version;
						}
						db.Update (exists);
						var inMemcontact = Contacts.FirstOrDefault (i => i.Username == contact.Username);
						if (inMemcontact != null) {
							inMemcontact.ContactName = contact.ContactName;
						}
						// Propagates the new display name to the call and chat summaries so the
						// lists show the renamed contact.
						UpdateDisplayNameInCallHistory (contact.Username, contact.ContactName);
						UpdateDisplayNameInChatHistory (contact.Username, contact.ContactName);
					}
					return "true";
				}
			} catch (Exception) {
				return "false";
			}

		}


		/// <summary>
		/// Renames the first stored call summary for the username and its first in-memory copy,
		/// then raises CallHistoryChanged. Returns false when no row exists or an error occurs.
		/// </summary>
		public bool UpdateDisplayNameInCallHistory (string username, string displayname)
		{
			try {
				lock (db) {
					CallHistory hist = db.Table<CallHistory> ().Where (v => v.UserName == username).FirstOrDefault ();
					if (hist != null) {
						hist.DisplayName = displayname;
						db.Update (hist);
						// Uses the CallHistory property, which returns the cached list filled by
						// UpdateCallHistoryLog.
						CallHistory inMemHist = CallHistory.FirstOrDefault (i => i.UserName == username);
						if (inMemHist != null) {
							inMemHist.DisplayName = displayname;
						}
						if (CallHistoryChanged != null) {
							CallHistoryChanged ();
						}
						return true;
					}
					return false;
				}
			} catch (Exception) {
				return false;
			}


		}

		/// <summary>
		/// Chat counterpart of UpdateDisplayNameInCallHistory. Only the first summary for the
		/// username is renamed.
		/// </summary>
		public bool UpdateDisplayNameInChatHistory (string username, string displayname)
		{
			try {
				lock (db) {
					ChatHistory chist = db.Table<ChatHistory> ().Where (v => v.UserName == username).FirstOrDefault ();
					if (chist != null) {
						chist.DisplayName = displayname;
						db.Update (chist);
						ChatHistory inMemChist = ChatHistory.FirstOrDefault (i => i.UserName == username);
						if (inMemChist != null) {
							inMemChist.DisplayName = displayname;
						}
						if (ChatHistoryChanged != null) {
							ChatHistoryChanged ();
						}
						return true;
					}
					return false;
				}
			} catch (Exception) {
				return false;
			}
		}

		/// <summary>
		/// A username that matches more than one stored contact makes SingleOrDefault throw, which
		/// is caught and reported as false.
		/// </summary>
		public bool IsContactExists (string username)
		{
			try {
				lock (db) {
					Contact contact = db.Query<Contact> ("select * from Contact where Username = ?", username).SingleOrDefault ();
					if (contact != null) {
						return true;
					} else
						return false;
				}
			} catch (Exception) {
				return false;
			}

		}

		/// <summary>
		/// Searches the in-memory Contacts collection only, without a database query. Returns null
		/// when the username is unknown.
		/// </summary>
		public Contact GetContact (string username)
		{
			return Contacts.Where (x => x.Username == username).FirstOrDefault ();
		}

		/// <summary>
		/// Looks the contact up again by username. Removing the freshly read row from the
		/// collection relies on Contact equality to find the in-memory item.
		/// </summary>
		public void DeleteContact (Contact contact)
		{
			try {
				lock (db) {
					Contact res = db.Query<Contact> ("select * from Contact where Username = ?", contact.Username).SingleOrDefault ();
					if (res != null) {
						db.Delete (res);
						Contacts.Remove (res);
					}
				}
			} catch (Exception) {
			}
		}
        #endregion

        #region Other Easy On Helper Functions

        /// <summary>
        /// Maps a display name to its username. When no contact matches, indexing the empty result
        /// throws and the catch falls back to the lowercased input. For example, "Alice" becomes
        /// "alice".
        /// </summary>
        public string GetUsername (string contactName)
		{
			try {
				List<Contact> contacts = db.Query<Contact> ("select Username from Contact where ContactName = ?", contactName);
				return contacts.ToArray () [0].Username;
			} catch (Exception) {
				return contactName.ToLower ();
			}

		}

		/// <summary>
		/// Reads MsgSeen from the first summary for the user. Returns true when there is none or
		/// the read fails.
		/// </summary>
		public bool GetMessageSeenStatus (string userName)
		{
			try {
				List<ChatHistory> msgseen = db.Query<ChatHistory> ("select MsgSeen from ChatHistory where UserName = ?", userName);
				return msgseen.ToArray () [0].MsgSeen;
			} catch (Exception) {
				return true;
			}
		}

		/// <summary>
		/// Marks a conversation as read. It clears MsgSeen on the user's summaries, moves received
		/// messages to Seen, gives self-destructing ones a 60-second deadline, reloads the chat
		/// cache and raises ChatHistoryChanged.
		/// </summary>
		public void UpdateMessageSeenStatus (string userName, string opponentName)
		{
			try {
				lock (db) {
					List<ChatHistory> chatHistories = db.Query<ChatHistory> ("select * from ChatHistory where UserName = ?", userName);
					foreach (var chathist in chatHistories) {
						// Only rows still flagged are written, which avoids needless updates.
						if (chathist.MsgSeen) {
							chathist.MsgSeen = false;
							db.Update (chathist);
						}
					}
					// The enum is compared as int inside the query expression so the comparison
					// can be written as SQL.
					var messages = db.Table<Conversation> ().Where (v => v.OpponentName == userName && (int)v.MessageStatus == (int)MessageStatus.Received);
					foreach (var message in messages) {
						message.MessageStatus = MessageStatus.Seen;
						db.Update (message);
						if (message.IsEvaporate) {
							if (!evaporateTimer.Enabled) {
								evaporateTimer.Start ();
							}
							// This deadline is keyed by the row Id, so only this message is
							// affected. ChangeMessageStatus sets deadlines for all rows sharing a
							// SenderId.
							db.Query<Conversation> ("UPDATE Conversation SET EvaporateTime = '" + DateTimeOffset.Now.AddSeconds (EvaporationTime).ToUnixTimeSeconds () + "' WHERE Id = ?", message.Id);
						}
					}
					UpdateChatHistoryLog ();
					if (ChatHistoryChanged != null) {
						ChatHistoryChanged ();
					}

				}
			} catch (Exception) {
			}
		}

		/// <summary>
		/// Returns the contact's display name. When none exists it capitalises the username
		/// instead, so "bob" gives "Bob".
		/// </summary>
		public string GetContactName (string Username)
		{
			try {
				List<Contact> contacts = db.Query<Contact> ("select ContactName from Contact where Username = ?", Username);
				return contacts.ToArray () [0].ContactName;
			} catch (Exception) {
				return Username [0].ToString ().ToUpper () + Username.Substring (1, Username.Length - 1);
			}

		}

		/// <summary>
		/// Keeps one call summary per username, updating the existing row in place with the newest
		/// call, then reloads the cache and raises CallHistoryChanged.
		/// </summary>
		public void AddNewCallHistoryLog (CallHistory newLog)
		{
			try {
				lock (db) {
					List<CallHistory> userexists = db.Query<CallHistory> ("select * from CallHistory where UserName = ?", newLog.UserName);
					if (userexists.Count == 0) {
						db.Insert (newLog);
					} else {
						userexists [0].CallType = newLog.CallType;
						userexists [0].CallTime = newLog.CallTime;
						userexists [0].DisplayName = newLog.DisplayName;
						userexists [0].UserName = newLog.UserName;
						db.Update (userexists [0]);
					}
					// Reloading, instead of patching the cached list, also re-sorts it by
					// CallTime.
					UpdateCallHistoryLog ();
					if (CallHistoryChanged != null) {
						CallHistoryChanged ();
					}
				}
			} catch (Exception) {
			}
		}

		/// <summary>
		/// Fills one missing name field on the first stored call summary. A non-null username wins
		/// and sets the capitalised name. Otherwise the display name is matched against CalleeName
		/// and lowercased into UserName. Errors are swallowed.
		/// </summary>
		public void UpdateDBCallLog (string DisplayName, string userName)
		{
			try {
				lock (db) {
					if (userName != null) {
						List<CallHistory> logexists = db.Query<CallHistory> ("select * from CallHistory where UserName = ?", userName);
						if (logexists != null) {
							// For example, username "alice" stores DisplayName "Alice". An empty
							// result makes the index throw, which the catch absorbs.
							logexists [0].DisplayName = userName [0].ToString ().ToUpper () + userName.Substring (1, userName.Length - 1);
							db.Update (logexists [0]);
						}
					} else if (DisplayName != null) {
						List<CallHistory> logexists = db.Query<CallHistory> ("select * from CallHistory where CalleeName = ?", DisplayName);
						if (logexists != null) {
							logexists [0].UserName = DisplayName.ToLower ();
							db.Update (logexists [0]);
						}
					}
				}
			} catch (Exception) {
			}

		}

		/// <summary>
		/// Keeps one chat summary per username. The seen argument overrides any MsgSeen on the
		/// incoming object before it is inserted or copied.
		/// </summary>
		public void AddNewChatHistoryLog (ChatHistory newlog, bool seen)
		{
			try {
				lock (db) {
					List<ChatHistory> userexists = db.Query<ChatHistory> ("select * from ChatHistory where UserName = ?", newlog.UserName);
					// Set before the branch, so the inserted row and the copied value both carry
					// the caller's flag.
					newlog.MsgSeen = seen;
					if (userexists.Count == 0) {
						db.Insert (newlog);
					} else {
						userexists [0].LastSentTime = newlog.LastSentTime;
						userexists [0].LastMessage = newlog.LastMessage;
						userexists [0].MessageId = newlog.MessageId;
						userexists [0].MessageType = newlog.MessageType;
						userexists [0].MsgSeen = newlog.MsgSeen;
						userexists [0].DisplayName = newlog.DisplayName;
						db.Update (userexists [0]);
					}
					// The cache reload and event happen only for known contacts. A summary for a
					// non-contact is stored but not shown until some later reload.
					if (IsContactExists (newlog.UserName)) {
						UpdateChatHistoryLog ();
						if (ChatHistoryChanged != null) {
							ChatHistoryChanged ();
						}
					}
				}
			} catch (Exception) {
			}
		}

		/// <summary>
		/// Updates an existing summary only. When the user has no summary, nothing is inserted, no
		/// cache is reloaded and no event is raised.
		/// </summary>
		public void AddBroadcastChatHistory (ChatHistory newlog)
		{
			try {
				lock (db) {
					List<ChatHistory> userexists = db.Query<ChatHistory> ("select * from ChatHistory where UserName = ?", newlog.UserName);
				
					if (userexists.Count != 0) {
						userexists [0].LastSentTime = newlog.LastSentTime;
						userexists [0].LastMessage = newlog.LastMessage;
						userexists [0].MessageId = newlog.MessageId;
						userexists [0].MessageType = newlog.MessageType;
						userexists [0].MsgSeen = newlog.MsgSeen;
						userexists [0].DisplayName = newlog.DisplayName;
						db.Update (userexists [0]);
					}
				}
			} catch (Exception) {
			}
		}

		/// <summary>
		/// Chat counterpart of UpdateDBCallLog. The display-name fallback matches rows on
		/// OpponentName.
		/// </summary>
		public void UpdateDBChatLog (string DisplayName, string userName)
		{
			try {
				lock (db) {
					if (userName != null) {
						List<ChatHistory> logexists = db.Query<ChatHistory> ("select * from ChatHistory where UserName = ?", userName);
						if (logexists != null) {
							logexists [0].DisplayName = userName [0].ToString ().ToUpper () + userName.Substring (1, userName.Length - 1);
							db.Update (logexists [0]);
						}
					} else if (DisplayName != null) {
						// For example, OpponentName "Bob" with a null username stores UserName
						// "bob" on the first matching summary.
						List<ChatHistory> logexists = db.Query<ChatHistory> ("select * from ChatHistory where OpponentName = ?", DisplayName);
						if (logexists != null) {
							logexists [0].UserName = DisplayName.ToLower ();
							db.Update (logexists [0]);
						}
					}
				}
			} catch (Exception) {
			}
		}

		/// <summary>
		/// Removes the user's chat summaries and every message in that conversation, deletes stored
		/// files for non-text messages, reloads the chat cache and raises ChatHistoryChanged.
		/// </summary>
		public void DeleteChatThread (string username)
		{
			try {
				lock (db) {
					List<ChatHistory> threadExist = db.Query<ChatHistory> ("select * from ChatHistory where UserName = ?", username);
					foreach (var currentchat in threadExist) {
						db.Delete (currentchat);
					}
					var allmsg = db.Query<Conversation>("select * from Conversation where OpponentName = ?",username);
					foreach (var m in allmsg) {
						db.Delete(m);
						// Only a bare Text value skips file deletion. Any other format, including
						// flag combinations, passes Message as the file name.
						if (m.MessageType != MsgFormat.Text) {
							if (m.IsMine)
								Util.DeleteSelectedFile(m.Message,m.OpponentName);
							else
								Util.DeleteSelectedFile(m.Message,m.OpponentName);
						}
					}
					UpdateChatHistoryLog ();
					if (ChatHistoryChanged != null) {
						ChatHistoryChanged ();
					}
				}
			} catch (Exception) {
			}
		}

		/// <summary>
		/// Deletes the first message of the conversation whose MessageTime equals msgTime exactly.
		/// No match makes the index throw to the caller, and the summary and events are left
		/// unchanged.
		/// </summary>
		public void DeleteSelectedChats(string username, DateTime msgTime)
		{
			lock (db) {
				var msglist = db.Query<Conversation>("select * from  Conversation where OpponentName = ? and MessageTime = ?", username,msgTime);
				db.Delete(msglist[0]);
            }
		}

		/// <summary>
		/// Runs on a thread-pool thread. It deletes the first message whose Message equals the file
		/// name and, if that was the newest in its conversation, rebuilds the chat summary.
		/// </summary>
		public Task DeleteChatRecordFile(string fileName)
		{
			return Task.Run(() =>
			{
				lock (db) { 

					var messages = db.Query<Conversation>("select * from Conversation where Message = ?", fileName);
					if (messages != null && messages.Count > 0)
					{
						// The newest Id is read before the delete, so the comparison below can
						// tell whether the summary was showing the deleted message.
						var lastid = db.Query<Conversation>("select * from Conversation where OpponentName = ? order by Id desc limit 1", messages[0].OpponentName)[0].Id;
						db.Delete(messages[0]);
						// When an older message is deleted, the summary still points at a
						// surviving message and is left as is.
						if (messages[0].Id == lastid)
						{
							ChatHistory hist = new ChatHistory();
							var opponentName = messages[0].OpponentName;
							hist.UserName = opponentName;
							hist.DisplayName = DataAccess.GetContactName(messages[0].OpponentName);
							var lastthread = db.Query<Conversation>("select * from Conversation where OpponentName = ? order by Id desc limit 1", messages[0].OpponentName);
							if (lastthread.Count > 0)
							{
								var m = lastthread.ToArray()[0];
								hist.LastMessage = m.Message;
								hist.LastSentTime = m.MessageTime;
								hist.MessageType = m.MessageType;
								// Rebuilds the summary from the new newest message with MsgSeen
								// false. It refreshes the chat cache only if the opponent is a
								// contact.
								DataAccess.AddNewChatHistoryLog(hist,false);
							}
							else
							{
								// No messages remain, so the whole thread, including its
								// summaries, is removed.
								DataAccess.DeleteChatThread(hist.UserName);
							}
							UpdateChatHistoryLog();
						}
					}
				}
			});
		}

		/// <summary>
		/// Removes every call summary for the username, then reloads the cache and raises
		/// CallHistoryChanged. Exceptions are not caught here.
		/// </summary>
		public void DeleteCallHistory (string username)
		{
			lock (db) {
				List<CallHistory> historyExist = db.Query<CallHistory> ("select * from CallHistory where UserName = ?", username);
				foreach (var curHist in historyExist) {
					db.Delete (curHist);
				}
				UpdateCallHistoryLog ();
				if (CallHistoryChanged != null) {
					CallHistoryChanged ();
				}
			}
		}

		/// <summary>
		/// Stores a message and returns the largest Id afterwards, or -1 if anything throws. All of
		/// this runs under one lock, so another insert through these methods cannot land in
		/// between.
		/// </summary>
		public int AddNewChatConversation (Conversation newchat)
		{
			try {
				lock (db) {
					db.Insert (newchat);
					// Evaporating broadcast messages from senders who are not contacts get their
					// 60-second deadline at once, instead of waiting for a delivered or seen
					// status.
					if (newchat.IsBroadcast && newchat.IsEvaporate) {
						var existingContact = GetContact (newchat.OpponentName);
						if (existingContact == null) {
							if (!evaporateTimer.Enabled) {
								evaporateTimer.Start ();
							}
							db.Query<Conversation> ("UPDATE Conversation SET EvaporateTime = '" + DateTimeOffset.Now.AddSeconds (EvaporationTime).ToUnixTimeSeconds () + "' WHERE SenderId = ?", newchat.SenderId);

						}
					}
					return GetLastposition ();
				}
			} catch (Exception) {
				return -1;
			}

		}

		/// <summary>
		/// Runs on the thread pool and rewrites the OpponentName of every message from a display
		/// name to a username. Returns false when the table is empty or an error occurs.
		/// </summary>
		public Task<bool> UpdateAllConversationMessages ()
		{
			return Task.Run (async () => {
				try {
					lock (db) {
						var list = db.Query<Conversation> ("select * from Conversation");
						if (list != null && list.Count () != 0) {
							foreach (var msg in list) {
								// Called once per message, so a conversation with n messages is
								// processed n times. After the first pass, its rows already carry
								// the new name.
								UpdateConversationTableNames (msg.OpponentName);
							}
							return true;
						} 
						return false;
					}
				} catch (Exception) {
					return false;
				}
			});
		}

		/// <summary>
		/// Replaces OpponentName on every message of the named conversation with the username that
		/// GetUsername finds. Without a matching contact, that result is the lowercased name, so
		/// "Alice" becomes "alice".
		/// </summary>
		public void UpdateConversationTableNames (string displayName)
		{
			try {
				lock (db) {
					var messages = db.Table<Conversation> ().Where (v => v.OpponentName == displayName);
					if (messages != null && messages.Count () != 0) {
						foreach (var message in messages) {
							// GetUsername runs its own query while the message query is being
							// enumerated, on the same connection and thread.
							string username = GetUsername (message.OpponentName);
							if (!string.IsNullOrEmpty (username)) {
								message.OpponentName = username;
								db.Update (message);
							}
						}
					}
				}
			} catch (Exception) {
			}
		}

		/// <summary>
		/// Started by any code path that writes an EvaporateTime, and stopped by
		/// DeleteEvaporateMessages once nothing is pending.
		/// </summary>
		private System.Timers.Timer evaporateTimer;

		/// <summary>
		/// Timer handler. It deletes every message whose deadline has passed along with its file,
		/// repairs the affected chat summaries, raises MessageEvaporated for each deleted message,
		/// and then starts or stops the timer. Returns false if an exception interrupted it.
		/// </summary>
		bool DeleteEvaporateMessages ()
		{
			try {
				lock (db) {
					// The Unix time is cast to int to match the type used in the query.
					// EvaporateTime 0 means no deadline, which is why the filter also requires a
					// value above 0.
					int now = (int)DateTimeOffset.Now.ToUnixTimeSeconds ();
					// For example, with now = 1000, rows holding 999 or 1000 are deleted, 1001
					// waits for a later tick, and 0 is ignored.
					var list = db.Table<Conversation> ().Where (v => v.EvaporateTime > 0 && v.EvaporateTime <= now);
					if (list != null && list.Count () != 0) {
						foreach (var msg in list) {
							db.Delete (msg);
							if (msg.MessageType != MsgFormat.Text) {
						     	if (msg.IsMine)
							    	Util.DeleteSelectedFile(msg.Message,msg.OpponentName);
					       		else
							    	Util.DeleteSelectedFile(msg.Message,msg.OpponentName);
				           	}
							// The summary whose MessageId equals the deleted message's SenderId
							// was showing that message, so it must point at the new newest message
							// or disappear.
							var conhistory = db.Table<ChatHistory>().Where (v => v.MessageId == msg.SenderId).FirstOrDefault ();
							if (conhistory != null) {
								ChatHistory hist = new ChatHistory ();
								hist.UserName = conhistory.UserName;
                                hist.DisplayName = conhistory.DisplayName;
								var lastthread = db.Query<Conversation> ("select * from Conversation where OpponentName = ? order by Id desc limit 1", conhistory.UserName);
								if (lastthread.Count > 0) {
									var m = lastthread.ToArray () [0];
									hist.LastMessage = m.Message;
									hist.LastSentTime = m.MessageTime;
									hist.MessageType = m.MessageType;
									// MsgSeen is stored as false here. The chat cache is reloaded
									// only when the user is a contact.
									AddNewChatHistoryLog (hist, false);
								} else {
									DeleteChatThread (hist.UserName);
								}
								UpdateChatHistoryLog ();
								if (ChatHistoryChanged != null) {
									ChatHistoryChanged ();
								}

							}
							// Raised for every deleted message, whether or not a summary was
							// repaired.
							if (MessageEvaporated != null)
							{
								MessageEvaporated(msg.Id);
							}
						}
					}
					// Any row with a future deadline keeps the timer running, and none left stops
					// it. This way the one-second ticks run only while needed.
					var remaining = db.Table<Conversation> ().Where (v => v.EvaporateTime > 0);
					if (remaining == null || remaining.Count () == 0) {
						if (evaporateTimer.Enabled) {
							evaporateTimer.Stop ();
						}
					} else {
						if (!evaporateTimer.Enabled) {
							evaporateTimer.Start ();
						}
					}
				}
				return true;
			} catch (Exception) {
				return false;
			}

		}

		/// <summary>
		/// Each get of the offline, failed-download and all-message lists below re-queries the
		/// table and overwrites the backing field, so a value assigned through a setter lasts only
		/// until the next get.
		/// </summary>
		List<Conversation> _OfflineMsgs=new List<Conversation>();

		/// <summary>
		/// Returns messages still in Unsent status, for example to resend them. On a query error
		/// the previous list is returned.
		/// </summary>
		public List<Conversation> OfflineMessages {
			get{
				GetOfflineMessages ();
				return _OfflineMsgs;
			}
			set{
				_OfflineMsgs = value;
			}
		}

		/// <summary>
		/// Matches by the status's int value, which is how the enum column is stored.
		/// </summary>
		void GetOfflineMessages(){
			try {
				lock (db) {
					_OfflineMsgs = db.Query<Conversation>("select * from Conversation where MessageStatus = ?", (int)MessageStatus.Unsent);
				}
			} catch (Exception) {
				
			}
		}




		List<Conversation> _downloadFailedMessages=new List<Conversation>();

		/// <summary>
		/// Returns messages whose file download is marked Failed, read fresh on each get.
		/// </summary>
		public List<Conversation> DownloadFailedMessages {
			get{
				GetDownloadFailedMessages ();
				return _downloadFailedMessages;
			}
			set{
				_downloadFailedMessages = value;
			}
		}

		void GetDownloadFailedMessages(){
			try {
				lock (db) {
					_downloadFailedMessages = db.Query<Conversation>("select * from Conversation where FileDownloadStatus = ?", (int)FileDownloadStatus.Failed);
				}
			} catch (Exception) {

			}
		}

		void GetConversationMessages(){
			try {
				lock (db) {
					_messages = db.Query<Conversation>("select * from Conversation");
				}
			} catch (Exception) {

			}
		}

		List<Conversation> _messages=new List<Conversation>();

		/// <summary>
		/// Returns every stored message, re-read on each get. The list is not cached between reads.
		/// </summary>
		public List<Conversation> Messages {
			get{
				GetConversationMessages ();
				return _messages;
			}
			set{
				_messages = value;
			}
		}

		/// <summary>
		/// Deletes every message sent at or before the given time, with the same summary repair and
		/// MessageEvaporated events as the evaporation timer. Returns false when an exception
		/// interrupted it.
		/// </summary>
		public bool DeleteShreddedMessage(DateTime dateTime)
		{
			try
			{
				lock (db)
				{
					var messages = db.Table<Conversation>().Where(v =>  v.MessageTime <= dateTime);
					if (messages != null && messages.Count() !=0)
					{
						foreach (var msg in messages)
						{
							db.Delete(msg);
							// Stored files are kept for non-text messages when the retain-files
							// setting is on. Only the database rows are removed.
							if (msg.MessageType != MsgFormat.Text && !SharedPrefs.RetainFilesEnabled) {
						     	if (msg.IsMine)
							    	Util.DeleteSelectedFile(msg.Message,msg.OpponentName);
					       		else
							    	Util.DeleteSelectedFile(msg.Message,msg.OpponentName);
				           	}
							// The same summary repair as DeleteEvaporateMessages. The summary is
							// rebuilt from the newest surviving message or the thread is removed.
							var conhistory = db.Table<ChatHistory>().Where(v => v.MessageId == msg.SenderId).FirstOrDefault();
							if (conhistory != null)
							{
								var hist = new ChatHistory();
								hist.UserName = conhistory.UserName;
								hist.DisplayName = conhistory.DisplayName;
								var lastthread = db.Query<Conversation>("select * from Conversation where OpponentName = ? order by Id desc limit 1", conhistory.UserName);
								if (lastthread.Count > 0)
								{
									var m = lastthread.ToArray()[0];
									hist.LastMessage = m.Message;
									hist.LastSentTime = m.MessageTime;
									hist.MessageType = m.MessageType;
									DataAccess.AddNewChatHistoryLog(hist, false);
								}
								else
								{
									DataAccess.DeleteChatThread(hist.UserName);
								}
								UpdateChatHistoryLog();
								if (ChatHistoryChanged != null)
								{
									ChatHistoryChanged();
								}

							}
							if (MessageEvaporated != null)
							{
								MessageEvaporated(msg.Id);
							}
						}
					}
				}
				return true;
			}
			catch (Exception)
			{
				return false;
			}

		}

		/// <summary>
		/// Runs on the thread pool. It stores the new download state for one message by Id and
		/// returns false when the Id is unknown or an error occurs.
		/// </summary>
		public Task<bool> UpdateFileStatus (int id, FileDownloadStatus status)
		{
			return Task.Run (() => {
				try {
					lock (db) {
						var messages = db.Table<Conversation> ().Where (v => v.Id == id);
						Conversation message = messages.FirstOrDefault ();
						if (message != null) {
							message.FileDownloadStatus = status;
							db.Update (message);
							// A completed download of an incoming file is marked Seen, which in
							// turn starts the countdown for evaporating media. The
							// already-delivered flag keeps a stored Delivered status from being
							// overwritten.
							if (status == FileDownloadStatus.Completed && !message.IsMine) {
								ChangeMessageStatus (message.SenderId, MessageStatus.Seen, true);
							}
							// Listeners hear only about final states. Progress updates pass
							// silently.
							if (status == FileDownloadStatus.Completed || status == FileDownloadStatus.Failed) {
								if (FileDownloadStatusChanged != null) {
									FileDownloadStatusChanged (id, status);
								}
							}
							return true;
						}
						return false;
					}
				} catch (Exception) {
					return false;
				}
			});
		}

		/// <summary>
		/// Returns Not_started both for an unknown Id and on a read error. Callers cannot tell
		/// those cases from a real Not_started row.
		/// </summary>
		public FileDownloadStatus GetFileDownlaodStatus (int id)
		{
			try {
				lock (db) {
					var item = db.Table<Conversation> ().Where (v => v.Id == id).SingleOrDefault ();
					if (item != null)
						return item.FileDownloadStatus;
					return FileDownloadStatus.Not_started;
				}
			} catch (Exception) {
				return FileDownloadStatus.Not_started;
			}
		}




		/// <summary>
		/// Stores a download state without raising any event or changing the message status. Both
		/// branches return true, while an unknown Id makes the null access throw and the method
		/// return false.
		/// </summary>
		public Task<bool> UpdateProgressStatus (int id, FileDownloadStatus status)
		{
			return Task.Run (() => {
				try {
					lock (db) {
						var message = db.Table<Conversation> ().Where (v => v.Id == id).FirstOrDefault ();
						message.FileDownloadStatus = status;
						db.Update (message);
						if (status == FileDownloadStatus.Completed)
							return true;
						return true;
					}
				} catch (Exception) {
					return false;
				}
			});
		}
        /// <summary>
        /// Filled at startup by UpdateNoteItems and refreshed after each note write.
        /// </summary>
        List<NoteItem> _noteItem = new List<NoteItem>();
        #endregion
        #endregion



        #region  NoteItem

        /// <summary>
        /// Returns the cached notes list, most recently modified first, without re-querying.
        /// </summary>
        public List<NoteItem> GetNoteItems {
            get {
                if (_noteItem == null) {
                    lock (db) {
                        _noteItem = db.Query<NoteItem> ("select * from NoteItem");
                    }
                    _noteItem.Sort((NoteItem t1, NoteItem t2) => t2.ModifiedDate.CompareTo(t1.CreatedDate));
                }
                return _noteItem;
            }
        }

        /// <summary>
        /// Selects only Name and Notes, so other fields on the returned items keep their default
        /// values.
        /// </summary>
        public List<NoteItem> GetItem (int id)
        {
            return db.Query<NoteItem> ("select Name,Notes from NoteItem where Id = ?", id);
        }

        /// <summary>
        /// Inserts the note when its Id is not stored, or copies Name, Notes and ModifiedDate into
        /// the stored row. It then reloads the cache and raises NoteItemChanged. Errors are
        /// swallowed.
        /// </summary>
        public void AddNoteItems (NoteItem item)
        {
            try {
                lock (db) {
                    List<NoteItem> itemexist = db.Query<NoteItem> ("select * from NoteItem where Id = ?", item.Id);
                    if (itemexist.Count == 0) {
                        db.Insert (item);
                    } else {
                        itemexist [0].Name = item.Name;
                        itemexist [0].Notes = item.Notes;
                        itemexist [0].ModifiedDate = item.ModifiedDate;
                        db.Update (itemexist [0]);
                    }
                    UpdateNoteItems ();
                    if (NoteItemChanged != null) {
                        NoteItemChanged ();
                    }
                }
            } catch (Exception) {
            }

        }
        /// <summary>
        /// Reloads all notes and sorts them by ModifiedDate, newest first. The sort runs outside
        /// the lock.
        /// </summary>
        public void UpdateNoteItems ()
        {
            lock (db) {
                _noteItem = db.Query<NoteItem> ("select * from NoteItem");
            }
            _noteItem.Sort((NoteItem t1, NoteItem t2) => t2.ModifiedDate.CompareTo(t1.ModifiedDate));
        }

        /// <summary>
        /// Deletes the note with this Id and refreshes the cache. An unknown Id makes the index
        /// throw to the caller, because this variant has no catch.
        /// </summary>
        public void DeleteItem (int id)
        {
            lock (db) {
                List<NoteItem> item = db.Query<NoteItem> ("select * from  NoteItem where Id = ?", id);
                db.Delete (item [0]);
                UpdateNoteItems ();
                if (NoteItemChanged != null) {
                    NoteItemChanged ();
                }
            }
        }

        /// <summary>
        /// Returns the Name and Notes of every note with exactly this name. An empty list means the
        /// name is free.
        /// </summary>
        public List<NoteItem> GetNoteName (string noteName)
        {
            lock (db) {
                return db.Query<NoteItem> ("select Name,Notes from NoteItem where Name= ?", noteName);
            }
        }
        #endregion

        /// <summary>
        /// Same as DeleteItem, except that errors, including an unknown Id, are swallowed.
        /// </summary>
        public void DeleteSelectedNotes (int id)
        {
            try {
                lock (db) {
                    List<NoteItem> item = db.Query<NoteItem> ("select * from  NoteItem where Id = ?", id);
                    db.Delete (item [0]);
                    UpdateNoteItems ();
                    if (NoteItemChanged != null) {
                        NoteItemChanged ();
                    }
                }
            } catch (Exception) {
            }
        }
        #region Secure Drive

        /// <summary>
        /// Upserts a drive item keyed by the Parent and Name pair and returns its stored Id. It
        /// takes no lock.
        /// </summary>
        public int AddFileItem(FileItem item)
        {
            FileItem isexists = db.Table<FileItem>().Where(x => x.Parent == item.Parent && x.Name == item.Name).FirstOrDefault();
            if (isexists == null)
            {
                db.Insert(item);
                // Re-reads the inserted row to get the Id the database assigned, because the
                // returned Id comes from this lookup.
                isexists = db.Table<FileItem>().Where(x => x.Parent == item.Parent && x.Name == item.Name).FirstOrDefault();
            }
            else
            {
                // Copies the existing Id onto the incoming item so Update overwrites that row
                // instead of missing it.
                item.Id = isexists.Id;
                db.Update(item);
            }
            return isexists.Id;
        }

        /// <summary>
        /// Rebuilds the cloud query for the current folder, for example after items were added
        /// under the same path.
        /// </summary>
        public void RefreshCloudCache()
        {
            azureCache = db.Table<FileItem>().Where(v => v.Parent == currentPath);
        }

        /// <summary>
        /// Uploads are stored with IsDownload = 0 and downloads with any other value, which splits
        /// the table between the two caches.
        /// </summary>
        public void RefreshUploadsHistoryCache()
        {
            var transfers = db.Query<TransferHistory> ("select * from TransferHistory where IsDownload=0");
            uploadsCache = new ObservableCollection<TransferHistory>(transfers.ToList ());
        }

        public void RefreshDownloadsHistoryCache()
        {
            var transfers = db.Query<TransferHistory> ("select * from TransferHistory where IsDownload!=0");
			downloadsCache = new ObservableCollection<TransferHistory>(transfers.ToList ());
        }


        /// <summary>
        /// Enumerating this runs the stored folder query, so it reflects table changes even without
        /// a refresh.
        /// </summary>
        public IEnumerable<FileItem> CloudCache
        {
            get
            {
                return azureCache;
            }
        }

        public ObservableCollection<TransferHistory> DownloadsCache
        {
            get
            {
				return downloadsCache;
            }
        }

        public ObservableCollection<TransferHistory> UploadsCache
        {
            get
            {
                return uploadsCache;
            }
        }

        public void AddTransferItems(TransferHistory transfer)
        {
            // Rows are deduplicated by FileId, and the filtering happens in memory after the whole
            // table is loaded. A repeated FileId is ignored, with no update and no cache refresh.
            var exists =
                db.Query<TransferHistory>("select * from TransferHistory").Where(v => v.FileId == transfer.FileId).FirstOrDefault();
            if (exists == null)
            {
                db.Insert(transfer);
                // Only the cache for the transfer's direction is rebuilt, which replaces that
                // collection object.
                if (transfer.IsDownload)
                {
                    RefreshDownloadsHistoryCache();
                }
                else
                {
                    RefreshUploadsHistoryCache();
                }
            }
        }

        public IEnumerable<TransferHistory> GetFileTransferitems()
        {
            return db.Query<TransferHistory>("select * from TransferHistory");
        }

        public List<FileItem> GetFileitems(int fileid)
        {
            return db.Query<FileItem>("select * from FileItem where Id=?", fileid);
        }

        #endregion

        #region Save DraftMsg

        /// <summary>
        /// Keeps one draft per opponent user. It inserts the first draft and afterwards overwrites
        /// only the DraftMsg text.
        /// </summary>
        public void SaveDraftMessage (DraftMessage draft)
        {
            try {
                lock (db) {
                    List<DraftMessage> msgexist = db.Query<DraftMessage> ("select * from DraftMessage where OpponentUser = ?", draft.OpponentUser);
                    if (msgexist.Count == 0) {
                        db.Insert (draft);
                    } else {
                        msgexist [0].DraftMsg = draft.DraftMsg;
                        db.Update (msgexist [0]);
                    }
                }
            } catch (Exception) {
            }

        }
        List<DraftMessage> _draftMsg = new List<DraftMessage>();
        /// <summary>
        /// Reloads only the DraftMsg column of every draft and sorts the texts in descending string
        /// order.
        /// </summary>
        public void UpdateDraftMsg ()
        {
            lock (db) {
                _draftMsg = db.Query<DraftMessage> ("select DraftMsg from DraftMessage");
            }
            _draftMsg.Sort((DraftMessage t1, DraftMessage t2) => t2.DraftMsg.CompareTo(t1.DraftMsg));
        }
       
        /// <summary>
        /// Returns the draft text for the user, or an empty list when there is none. Only DraftMsg
        /// is populated.
        /// </summary>
        public List<DraftMessage> GetDraftMessage (string oppuser)
        {
			return db.Query<DraftMessage> ("select DraftMsg from DraftMessage where OpponentUser = ?",oppuser);
        }

        /// <summary>
        /// Deletes the first draft stored for the user and does nothing when none exists.
        /// </summary>
        public void DeleteDraftMessage (string userName)
        {
            lock (db) {
                List<DraftMessage> msgexist = db.Query<DraftMessage> ("select * from  DraftMessage where OpponentUser = ?", userName);
                if (msgexist.Count > 0) {
                    db.Delete (msgexist [0]);
                }
            }
        }
        #endregion

        #region Save Status

        /// <summary>
        /// Inserts every status in the list and refreshes the status cache, first deleting one
        /// stored status when ten or more exist. For example, with 10 stored and 2 new, one is
        /// dropped and 11 remain.
        /// </summary>
        public void SaveUserStatus (List<UserStatus> status_list)
        {
            try {
                lock (db) {
                    var statuses = db.Query<UserStatus> ("select * from UserStatus").ToList ();
                    // statuses[0] is whichever row the unordered select returns first.
                    // DeleteSelectedStatus takes the db lock again, which is allowed because the
                    // lock is re-entrant, and it raises StatusChanged too.
                    if(statuses.Count>=10)
                    {
                        DeleteSelectedStatus(statuses[0].ID);
                    }
                        foreach (var item in status_list) {
                            db.Insert (item);

                        }
                            GetStatusList ();
                            if (StatusChanged != null) {
                                StatusChanged ();
                            }
                }
                } catch (Exception) {
            }
        }
        List<UserStatus> _statuslist = new List<UserStatus>();
        /// <summary>
        /// Takes at most ten rows, chosen by StatusMsg in descending text order, and then re-sorts
        /// them newest ModifiedDate first. With 12 stored rows, the two lowest by text are left out
        /// even if they are the newest.
        /// </summary>
        public List<UserStatus> GetStatusList ()
        {
            if(_statuslist!=null)
            {
                lock (db)
                {
                    _statuslist = db.Query<UserStatus>("select * from UserStatus ORDER BY StatusMsg DESC limit 10") ;
               }
            }
            _statuslist.Sort((UserStatus t1, UserStatus t2) => t2.ModifiedDate.CompareTo(t1.ModifiedDate));
            return _statuslist;
        }

        /// <summary>
        /// Selects only StatusMsg, so other fields on the returned items keep their default values.
        /// </summary>
        public List<UserStatus> GetList (int id)
        {
            return db.Query<UserStatus> ("select StatusMsg from UserStatus where Id = ?", id);
        }

        public void DeleteSelectedStatus (int id)
        {
            try {
                lock (db) {
                    List<UserStatus> statuslist = db.Query<UserStatus> ("select * from  UserStatus where Id = ?", id);
                    db.Delete (statuslist [0]);
                    GetStatusList ();
                    if (StatusChanged != null) {
                        StatusChanged ();
                    }
                }
            } catch (Exception) { }
        }

        /// <summary>
        /// Returns the stored rows with exactly this status text, with only StatusMsg filled.
        /// Returns null on error.
        /// </summary>
        public List<UserStatus> GetStatus (string status)
        {
            try {
                lock (db) {
                    return db.Query<UserStatus> ("select StatusMsg from UserStatus where StatusMsg= ?", status);
                }
            } catch (Exception) {
                return null;
            }

        }

        /// <summary>
        /// Stores the contact's status message and mirrors it on the in-memory contact.
        /// StatusMessage is a watched property, so this raises ContactsChanged. Returns false for
        /// an unknown username.
        /// </summary>
        public bool UpdateStatusMessage (string username, string Message)
        {
            try {
                lock (db) {
                    Contact contact = db.Table<Contact> ().Where (v => v.Username == username).FirstOrDefault ();
                    if (contact != null) {
                        contact.StatusMessage = Message;
                        db.Update (contact);
						Contact inMemcontact = Contacts.FirstOrDefault (i => i.Username == username);
						if (inMemcontact != null)
						{
							inMemcontact.StatusMessage = contact.StatusMessage;
						}
                        return true;
                    }
                    return false;
                }
            } catch (Exception) {
                return false;
            }
        }

        /// <summary>
        /// Returns the stored status message of the contact. An unknown username makes the index
        /// throw, which the catch turns into an empty string.
        /// </summary>
        public string SelectedUserStatus (string username)
        {
            try {
                lock (db) {
					var list = db.Query<Contact>("select StatusMessage from Contact where Username= ?",username);
					return list.ToArray()[0].StatusMessage;
                }
            } catch (Exception) {
                return string.Empty;
            }
        }
        #endregion

        #region Migrate

        /// <summary>
        /// Returns the send time of the first message whose Message equals the file name. The time
        /// is formatted with DateTime.ToString in the current culture, and an empty string is
        /// returned when no message matches.
        /// </summary>
        public string GetFileDateTime(string filename)
		{
			try
			{
				lock (db)
				{
					var file = db.Table<Conversation>().Where(c => c.Message == filename).FirstOrDefault();
					if (file != null)
					{
						DateTime time = file.MessageTime;
						return time.ToString();
					}
					return string.Empty;
				}
			}
			catch (Exception)
			{
				return string.Empty;
			}
		}



		/// <summary>
		/// Rewrites every message's stored format from the sequential codes 0 to 5 into MsgFormat
		/// values. It takes no lock.
		/// </summary>
		public void MigrateMessageFormats ()
		{
			var messages = db.Query<Conversation> ("select * from Conversation").ToList();
			foreach (var message in messages) {
				// Convert.ToInt32 reads the enum's underlying number. Values outside 0 to 5 fall
				// through unchanged but are still written back below.
				switch (Convert.ToInt32(message.MessageType)) {
				case 0:
					message.MessageType = MsgFormat.Text;
					break;
				case 1:
					message.MessageType = MsgFormat.Image;
					break;
				case 2:
					message.MessageType = MsgFormat.Audio;
					break;
				case 3:
					message.MessageType = MsgFormat.Video;
					break;
				case 4:
					message.MessageType = MsgFormat.File;
					break;
				case 5:
					message.MessageType = MsgFormat.Contact;
					break;
				}
				db.Update (message);
			}
		}

        /// <summary>
        /// Reports whether any distribution has this exact name. A query error is reported as
        /// false, the same as not found.
        /// </summary>
        public bool IsDistributionExist(string name)
        {
            try
            {
                lock (db)
                {
                    var uexist = db.Query<Distribution>("select * from Distribution where Name= ? ", name);
                    if (uexist != null && uexist.Count() == 0)
                        return false;
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Looks a distribution up by GuidName and returns null when it is missing or the read
        /// fails.
        /// </summary>
        public Distribution GetDistributionDetails(string guidName)
        {
            try
            {
                lock (db)
                {
                    var item = db.Table<Distribution>().Where(x => x.GuidName == guidName).FirstOrDefault();
                    if (item != null)
                    {
                        return item;
                    }
                    return null;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Creates a distribution stamped with the current local time and returns the inserted
        /// object. Names and GuidNames are not checked for duplicates, and null is returned on
        /// error.
        /// </summary>
        public Distribution AddDistribution(string titleName, string guidName)
        {
            try
            {
                lock (db)
                {
					Distribution member = new Distribution ();
					member.Name = titleName;
					member.GuidName = guidName;
					member.CreateTime = DateTime.Now;
                    db.Insert(member);
                    return member;
                }
            }
			catch (Exception)
            {
                return null;
            }
        }


        /// <summary>
        /// Inserts a membership row without checking for an existing one, then raises
        /// DistributionMemberChanged. Errors are swallowed.
        /// </summary>
        public void AddMember(string guidName, string username, bool IsAdmin = false)
        {
            try
            {
                lock (db)
                {
                    DistributionMember dm = new DistributionMember();
                    dm.UserName = username;
                    dm.GuidName = guidName;
                    dm.IsAdmin = IsAdmin;
                    db.Insert(dm);
                    if (DistributionMemberChanged != null)
                    {
                        DistributionMemberChanged();
                    }
                }
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Removes the first membership row matching the user and distribution. It raises no event,
        /// unlike AddMember.
        /// </summary>
        public void DeleteMember(string guidName, string username)
        {
            try
            {
                lock (db)
                {
                    var member = db.Query<DistributionMember>("select * from DistributionMember where UserName= ? AND GuidName=?", username, guidName).FirstOrDefault();
                    if (member != null)
                    {
                        db.Delete(member);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Returns every membership row of the distribution, or an empty list when it has none.
        /// </summary>
        public List<DistributionMember> GetDistributionMembers(string guidName)
        {
            return db.Query<DistributionMember>("select * from DistributionMember where GuidName= ?", guidName);

        }


        /// <summary>
        /// True when at least one membership row links the user to the distribution. False when
        /// none does or the query fails.
        /// </summary>
        public bool IsMember(string guidName, string username)
        {
            try
            {
                lock (db)
                {
                    var uexist = db.Query<DistributionMember>("select * from DistributionMember where UserName= ? AND GuidName=?", username, guidName).FirstOrDefault();
                    if (uexist == null)
                        return false;
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Deletes the members first and then the distribution row itself. A GuidName shared by
        /// several distributions makes SingleOrDefault throw, and the catch leaves the members
        /// already deleted.
        /// </summary>
        public void DeleteDistribution(string guidName)
        {
            try
            {
                lock (db)
                {
                    var list = db.Query<DistributionMember>("select * from DistributionMember where GuidName=?", guidName).ToList();
                    foreach (var member in list)
                    {
                        db.Delete(member);
                    }
                    var dis = db.Query<Distribution>("select * from Distribution where GuidName= ?", guidName).SingleOrDefault();
                    db.Delete(dis);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// A distribution counts as broadcast when its RoomId is set. An unknown GuidName, or a
        /// failed read, gives false.
        /// </summary>
        public bool IsBroadcast(string guidName)
        {
            try
            {
                lock (db)
                {
                    var dis = db.Query<Distribution>("select * from Distribution where GuidName=?", guidName).FirstOrDefault();
                    if (dis != null)
                    {
                        if (dis.RoomId != null)
                            return true;
                        return false;
                    }
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Sets the admin flag on the first membership row matching the user and distribution.
        /// Unknown pairs are ignored, and no event is raised.
        /// </summary>
        public void UpdateMembers(string guidName, string username, bool isAdmin)
        {

            try
            {
					var member = db.Query<DistributionMember> ("select * from DistributionMember where UserName= ? AND GuidName=?", username, guidName).FirstOrDefault ();
                if (member != null)
                {
                    member.IsAdmin = isAdmin;
                    db.Update(member);
                }
            }
            catch (Exception)
            {
            }
        }
		#endregion
	}
}
