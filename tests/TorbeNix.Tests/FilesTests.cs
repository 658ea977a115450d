/*
 * Tests sending files from a chat end to end: they drive the app's screens through Host, let the
 * app upload, then download again and compare bytes. Two lazy values hold state shared by every
 * test here. users registers a sender and a plain XMPP peer in one fresh team and waits until the
 * app has stored the peer's version. sent attaches one 300000-byte document and waits until its
 * upload completes. Every test that needs a sent file reuses that single message, so only the
 * first test to touch sent triggers the upload. Other tests cover sorting transfers, the 64 MB
 * limit, nested folder deletion and the drawer menu.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.App;
using Android.Widget;
using Matrix.Xmpp.Client;
using TorbeNix.Droid;
using Xunit;
using static TorbeNix.Droid.SMDatabase;

namespace TorbeNix.Tests
{
	/// <summary>Files sent from a chat travel through the team's blob container (azurite), encrypted for a peer with a newer app.</summary>
	[Collection("app")]
	public class FilesTests
	{
		const string Password = "File#pass1";

		/// <summary>The app's user (signed in) and a teammate who is a plain XMPP peer with app version 2.1.0.</summary>
		static readonly Lazy<Tuple<string, string>> users = new Lazy<Tuple<string, string>>(() =>
		{
			// Six Guid characters give each run its own team name.
			var team = "Files" + Guid.NewGuid().ToString("N").Substring(0, 6);
			var peer = new XmppClient { XmppDomain = "torbenix.local", Hostname = "127.0.0.1", Resource = "peer", Password = Password, Username = RegistrationTests.Register("fpeer", Password, team) };
			// The peer answers jabber:iq:version queries with 2.1.0 and marks them handled. Any
			// other IQ is left to the client. The wait below depends on this reply.
			peer.OnIq += (s, e) =>
			{
				if (e.Iq.Query?.Name.NamespaceName != "jabber:iq:version")
					return;
				var reply = XmppClient.Reply(e.Iq);
				reply.Add(new XElement(XName.Get("query", "jabber:iq:version"), new XElement(XName.Get("version", "jabber:iq:version"), "2.1.0")));
				peer.Send(reply);
				e.Handled = true;
			};
			peer.Open();
			var me = RegistrationTests.Register("fme", Password, team);
			Host.Broadcast("android.intent.action.BOOT_COMPLETED");
			// If the app's XMPP connection belongs to an earlier account, it is rebuilt and
			// reopened for the new user.
			if (Manager.xmppCon?.Username != me)
			{
				Manager.ResetXmppClient();
				Manager.XmppOpen();
			}
			// Setup returns only once the app has stored 2.1.0 as the peer's version.
			// Host.Screen() becomes the failure message.
			Assert.True(Host.WaitUntil(() => DataAccess.GetContact(peer.Username)?.Version == "2.1.0", 20000), Host.Screen());
			return Tuple.Create(me, peer.Username);
		});

		/// <summary>
		/// Shared by every test that sends a file. It only drives the attach flow and the picker,
		/// so callers wait for the upload or the refusal themselves.
		/// </summary>
		static void AttachFile(string peer, string path)
		{
			Host.Start("ConversationActivity", new[] { "ConversationContact=" + peer });
			Host.Menu("attachfile");
			Host.Item("fileoptions", 4);
			Host.Pick(path);
		}

		/// <summary>
		/// A repeating i*7 mod 251 pattern, e.g. i = 36 gives 252 mod 251 = 1. A plain copy is
		/// therefore easy to tell from bytes that were changed in storage.
		/// </summary>
		static readonly byte[] content = Enumerable.Range(0, 300000).Select(i => (byte)(i * 7 % 251)).ToArray();

		/// <summary>The document sent from the chat, once its upload is done.</summary>
		static readonly Lazy<Conversation> sent = new Lazy<Conversation>(() =>
		{
			var peer = users.Value.Item2;
			var path = Path.Combine(Directory.CreateTempSubdirectory("files").FullName, "report.pdf");
			File.WriteAllBytes(path, content);
			AttachFile(peer, path);
			Conversation msg = null;
			// Polls the peer's chat log for its last file message until that row reads Completed,
			// keeping the row in msg to return.
			Assert.True(Host.WaitUntil(() => (msg = DataAccess.GetSpecificContactChatLog(peer).LastOrDefault(c => c.MessageType == MsgFormat.File))?.FileDownloadStatus == FileDownloadStatus.Completed, 20000), Host.Screen());
			return msg;
		});

		[Fact]
		public async Task FileSentFromTheChatIsUploadedEncryptedAndTheDownloadDecryptsToTheSameBytes()
		{
			var me = users.Value.Item1;
			var msg = sent.Value;
			// the peer's device knows the sender's app version, as the app learns it over XMPP
			DataAccess.AddContact(new Contact { Username = me, ContactName = "Sender " + me, Version = "2.1.0", Platform = "0" });

			// The raw download goes to the temp directory, outside the app's own file location.
			var raw = Path.Combine(Path.GetTempPath(), "raw-" + msg.Message);
			// FileDownload writes what storage holds, which must differ from the plain content.
			// DownloadFile must then leave a file under LocalFileDirectory equal to content byte
			// for byte.
			Assert.True(await FileManager.FileDownload(msg.Id, me, msg.Message, raw));
			Assert.NotEqual(content, File.ReadAllBytes(raw));
			Assert.True(await FileManager.DownloadFile(msg.Message, me, msg.Id));
			Assert.Equal(content, File.ReadAllBytes(Util.LocalFileDirectory(me, msg.Message)));
			// The sender contact added for this test is removed again.
			DataAccess.DeleteContact(DataAccess.GetContact(me));
		}

		[Fact]
		public async Task TransferHistoryShowsTheUploadAndTheDownload()
		{
			var me = users.Value.Item1;
			var msg = sent.Value;
			// The download gives the Downloads list an entry. The Uploads entry comes from sent.
			Assert.True(await FileManager.DownloadFile(msg.Message, me, msg.Id));
			foreach (var mode in new[] { "Uploads", "Downloads" })
			{
				Host.Start("TransferActivity", new[] { "TransferMode=" + mode });
				// Each list must show the file name in quotes on screen. Back returns before the
				// other mode is opened.
				Assert.Contains("\"" + msg.Message + "\"", Host.Screen());
				Host.Back();
			}
		}

		[Fact]
		public void TransfersSortByName()
		{
			var peer = users.Value.Item2;
			var first = sent.Value.Message;
			var path = Path.Combine(Directory.CreateTempSubdirectory("files").FullName, "later.pdf");
			File.WriteAllBytes(path, content);
			AttachFile(peer, path);
			// The last row of the chat log, read right after attaching, is taken as the second
			// file's message.
			var second = DataAccess.GetSpecificContactChatLog(peer).Last().Message;
			// Waits until an upload entry points at a file item of that name, so both files are
			// listed before sorting.
			Assert.True(Host.WaitUntil(() => DataAccess.UploadsCache.Any(t => DataAccess.GetFileitems(t.FileId).Single().Name == second), 20000));
			Host.Start("TransferActivity", new[] { "TransferMode=Uploads" });
			// After each sort tick, the name paired with it must appear on screen before the other
			// file's name. The two ticks expect opposite orders.
			foreach (var (tick, earlier) in new[] { ("imgTickDSE_name", second), ("imgTickASE_name", first) })
			{
				Host.Menu("sort");
				Host.Tap(tick);
				var screen = Host.Screen();
				Assert.True(screen.IndexOf("\"" + earlier + "\"") < screen.IndexOf("\"" + (earlier == first ? second : first) + "\""), screen);
			}
		}

		[Fact]
		public void UserFolderWithFilesOnlyInASubfolderIsKeptListedAndDeletedWhole()
		{
			// A new user folder beside the one LocalFileDirectory gives for a random user, holding
			// a file only inside its inner subfolder.
			var deep = Path.Combine(Path.GetDirectoryName(Util.LocalFileDirectory("nested" + Guid.NewGuid().ToString("N"), "x")), "inner", "deep.txt");
			Directory.CreateDirectory(Path.GetDirectoryName(deep));
			File.WriteAllText(deep, "kept");
			Host.Start("DashboardActivity", new string[0]);
			Host.Tab("header_tabs", 1);
			// Opening the files tab must keep the nested file for at least a second and show no
			// FATAL text.
			Assert.False(Host.WaitUntil(() => !File.Exists(deep), 1000));
			Assert.DoesNotContain("FATAL", Host.Screen());
			// the user deletes the folder: its subfolder goes with it
			var folders = (FileManagerAdapter)((ListView)Host.Find("fileslistviewid")).Adapter;
			// Two levels up from deep.txt is the user folder itself.
			var folder = Path.GetDirectoryName(Path.GetDirectoryName(deep));
			// The folder's row is found in the adapter by FilePath before it is long-pressed.
			Host.LongItem("fileslistviewid", Enumerable.Range(0, folders.Count).First(i => folders[i].FilePath == folder));
			Host.Menu("selectAll");
			Assert.True(Host.WaitUntil(() => !Directory.Exists(folder)), Host.Screen());
		}

		[Fact]
		public void DrawerHoldsTheMenuOfTheTabLastChosen()
		{
			Host.Start("DashboardActivity", new string[0]);
			// Going to tab 2 and back to 1 must leave only tab 1's drawer menu: exactly one
			// btnuploads and no Notes text view.
			foreach (var tab in new[] { 1, 2, 1 })
				Host.Tab("header_tabs", tab);
			Host.Menu("home");
			var screen = Host.Screen();
			Assert.Single(System.Text.RegularExpressions.Regex.Matches(screen, "btnuploads"));
			Assert.DoesNotContain("TextView \"Notes\"", screen);
		}

		[Fact]
		public void FileOverThe64MbLimitIsRefused()
		{
			var peer = users.Value.Item2;
			var path = Path.Combine(Directory.CreateTempSubdirectory("files").FullName, "big.bin");
			// The size becomes 64·1024·1024 + 1 = 67108865 bytes, one byte over the limit, without
			// writing any content.
			using (var f = File.Create(path))
				f.SetLength(64L * 1024 * 1024 + 1);
			var before = DataAccess.GetSpecificContactChatLog(peer).Count();
			AttachFile(peer, path);
			// The refusal is shown as the last toast and adds no row to the chat log.
			Assert.Equal("File size exceeds the limitation of 64MB", Host.Toasts.Last());
			Assert.Equal(before, DataAccess.GetSpecificContactChatLog(peer).Count());
		}
	}
}
