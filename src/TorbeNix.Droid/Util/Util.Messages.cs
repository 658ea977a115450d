using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using Android.Content;
using Android.Net;

namespace TorbeNix.Droid
{
	public static partial class Util
	{
		#region State
		//The in-app clipboard (copy in the chat, paste in the notes)
		public static string Clipboard { get; set; }

		//The IP address the call screen saw last
		public static string IPAddress { get; set; }

		//The device's current IPv4 address, null when there is none
		public static string GetIPAddress
		{
			get
			{
				// The first interface that is up and not loopback wins, and within it the first
				// IPv4 address. Interfaces are taken in the order GetAllNetworkInterfaces returns
				// them, and IPv6-only interfaces are passed over.
				foreach (var ni in NetworkInterface.GetAllNetworkInterfaces())
				{
					if (ni.OperationalStatus != OperationalStatus.Up || ni.NetworkInterfaceType == NetworkInterfaceType.Loopback)
						continue;
					foreach (var address in ni.GetIPProperties().UnicastAddresses)
					{
						if (address.Address.AddressFamily == AddressFamily.InterNetwork)
							return address.Address.ToString();
					}
				}
				return null;
			}
		}

		public static bool IsNetworkAvailable
		{
			get
			{
				var cm = (ConnectivityManager)Android.App.Application.Context.GetSystemService(Context.ConnectivityService);
				// Both a missing ConnectivityManager and no active network count as unavailable.
				var info = cm == null ? null : cm.ActiveNetworkInfo;
				return info != null && info.IsConnected;
			}
		}
		#endregion

		#region Events
		public static event Action MyProfileChanged;

		public static event Action MyDisplayNameChanged;

		public static event Action UnikIdGenerated;

		public static void ProfileChanged()
		{
			var handler = MyProfileChanged;
			if (handler != null)
				handler();
		}
		#endregion

		#region Messages
		//Key of the messages sent to a user of the team
		static byte[] MessageKey(string username)
		{
			// Sender and receiver must build the same string. The username is lower-cased, so
			// "Bob" and "bob" get one key, and the team domain is part of it.
			return SHA256.HashData(Encoding.UTF8.GetBytes("TorbeNix message:" + username.ToLowerInvariant() + "@" + SharedPrefs.TeamDomain));
		}

		//The chat body sent to toUser: "<encrypted text>,<format>"; the receiver splits it at the last ','
		public static string FormMessageBody(string text, string toUser, MsgFormat format)
		{
			// The base64 alphabet has no ',', so the last ',' always separates the cipher text
			// from the format number.
			return Crypto.EncryptData(Encoding.UTF8.GetBytes(text), MessageKey(toUser)).Result + "," + (int)format;
		}

		//The text of an encrypted body sent to this user, null when it does not open
		public static string DecryptMessage(string body)
		{
			try
			{
				// Bad base64, a wrong key or any other failure gives null instead of an exception.
				var plain = Crypto.DecryptedData(Convert.FromBase64String(body), MessageKey(SharedPrefs.UserName)).Result;
				return plain == null ? null : Encoding.UTF8.GetString(plain);
			}
			catch (Exception)
			{
				return null;
			}
		}

		public static string GetMessageSenderId()
		{
			return Guid.NewGuid().ToString("N");
		}

		//When a message was sent: the server's delay stamp of a stored message, else now
		public static DateTime UpdateReceivedMsgTime(Matrix.Xmpp.Delay.Delay delay)
		{
			if (delay == null)
				return DateTime.Now;
			// The stamp is taken as UTC whatever its Kind says, then shown in local time.
			return DateTime.SpecifyKind(delay.Stamp, DateTimeKind.Utc).ToLocalTime();
		}

		public static string DateTimeToString(DateTime datetime)
		{
			// A message from today shows only the time; an older one shows date and time, both in
			// the current culture's short patterns.
			return datetime.Date == DateTime.Today ? datetime.ToString("t") : datetime.ToString("g");
		}
		#endregion

		#region Contacts
		//Broadcasts and encrypted messages need a contact on a newer app than these versions
		const string AndroidVersionName = "2.0.3";
		const string IosVersionName = "1.2.3";

		public static bool IsAppVersionUpdatedByUser(string username)
		{
			var contact = SMDatabase.DataAccess.GetContact(username);
			Version version;
			// An unknown contact or an unparsable version counts as not updated.
			if (contact == null || !Version.TryParse(contact.Version, out version))
				return false;
			// Platform "0" is compared with the Android threshold and any other value with the iOS
			// one. The test is strictly greater: "2.0.3" gives false and "2.0.10" gives true,
			// because Version compares each part as a number.
			return version > new Version(contact.Platform == "0" ? AndroidVersionName : IosVersionName);
		}

		//Sorts an observable collection in place, so that its observers see moves
		public static void Sort<T, TKey>(ObservableCollection<T> collection, Func<T, TKey> keySelector)
		{
			// OrderBy is stable, so equal keys keep their order. The search for each item starts
			// at i, because every slot before i already holds its sorted item.
			var sorted = collection.OrderBy(keySelector).ToList();
			for (int i = 0; i < sorted.Count; i++)
			{
				int from = i;
				while (!ReferenceEquals(collection[from], sorted[i]))
					from++;
				if (from != i)
					collection.Move(from, i);
			}
		}

		//Signs the user out: closes chat and calls and forgets the session; the next start asks to sign in
		public static void AccountSignout()
		{
			Manager.Close();
			var ctx = Android.App.Application.Context;
			ctx.StopService(new Intent(ctx, typeof(BackgroundService)));
			SharedPrefs.Password = null;
			SharedPrefs.ServiceToken = null;
			SharedPrefs.UserToken = null;
			SharedPrefs.TeamToken = null;
		}
		#endregion
	}
}
