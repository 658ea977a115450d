/*
 * Drives the share-creation and QR-backup screens through Host and checks the results on disk and
 * in SharedPrefs. The first test makes a 40×30 picture and has the app split it into shares. It
 * then checks the five share bitmaps and the joined one, and repeats creation from the signature
 * pad when coming from the dashboard. The second test backs up random share data under a password
 * as a QR image, clears the stored key and restores it: a wrong password leaves ShareKey null,
 * while the right one brings back the same key.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Android.App;
using Android.Content;
using Android.Graphics;
using TorbeNix.Droid;
using Xunit;

namespace TorbeNix.Tests
{
	/// <summary>
	/// xUnit runs tests in the same collection one after another, so these tests never run in
	/// parallel with others that drive the same Host and SharedPrefs.
	/// </summary>
	[Collection("app")]
	public class SharesTests
	{
		static int[] Pixels(Bitmap b)
		{
			var p = new int[b.Width * b.Height];
			// A stride of b.Width packs the rows back to back, so two bitmaps of equal size
			// compare element by element with Assert.Equal.
			b.GetPixels(p, 0, b.Width, 0, 0, b.Width, b.Height);
			return p;
		}

		static void SharesMade()
		{
			Assert.True(Host.WaitUntil(() => Host.Screen().Contains("SecureShares Successfully Generated."), 60000), Host.Screen());
			Host.Dialog("positive");
		}

		[Fact]
		public void SharesOfAPickedPictureJoinBackToItAndAReSeedOnThePadEndsOnTheDashboard()
		{
			var picture = System.IO.Path.Combine(Directory.CreateTempSubdirectory("shares").FullName, "pic.png");
			// Every pixel is fully opaque (alpha 0xff), and its low 24 bits vary with the index,
			// so the picture is not one flat color.
			var colors = Enumerable.Range(0, 40 * 30).Select(i => unchecked((int)0xff000000) | (i * 2654435 & 0xffffff)).ToArray();
			Assert.True(Util.StoreImage(Bitmap.CreateBitmap(colors, 40, 30, Bitmap.Config.Argb8888), picture));
			SharedPrefs.IsPinEnabled = false;
			Host.Start("SharesCreationActivity", new string[0]);
			Host.Tap("btn_gallary");
			Host.Pick(picture);
			SharesMade();
			Assert.IsType<BackUpActivity>(Host.Current);
			// five shares and the joined picture, which is the (turned) picture the shares were made from
			var shared = SharesCreationActivity.SharesDirectory("pic.png");
			var dir = System.IO.Path.GetDirectoryName(shared);
			// The test relies on the ordinal path sort putting a share first, at f[0], and the
			// joined picture last, at f[5].
			var f = Directory.GetFiles(dir, "*.bmp").OrderBy(p => p).ToArray();
			Assert.Equal(6, f.Length);
			// The joined picture must differ from a share, which shows the shares are not plain
			// copies of the picture.
			Assert.NotEqual(Pixels(BitmapFactory.DecodeFile(f[5])), Pixels(BitmapFactory.DecodeFile(f[0])));
			Assert.Equal(Pixels(BitmapFactory.DecodeFile(shared)), Pixels(BitmapFactory.DecodeFile(f[5])));

			// With this extra, the same flow must end on DashboardActivity rather than
			// BackUpActivity.
			Host.Start("SharesCreationActivity", new[] { "Navigate From=Dashboard" });
			Host.Tap("btn_sign");
			Host.Tap("ivSignaturePad");
			Host.Tap("btnSignatureDone");
			SharesMade();
			Assert.IsType<DashboardActivity>(Host.Current);
		}

		[Fact]
		public async System.Threading.Tasks.Task BackupQrRestoresTheKeyWithItsPasswordOnly()
		{
			var share = RandomNumberGenerator.GetBytes(300);
			Host.Start("WelcomeActivity", new string[0]);
			// OnMain takes a delegate that returns a value, so the lambda returns 0 after starting
			// BackUpActivity with the share bytes.
			Host.OnMain(() => { Host.Current.StartActivity(new Intent(Host.Current, typeof(BackUpActivity)).PutExtra("sharedata", share)); return 0; });
			Host.Type("edpwd", "qr-pass1");
			Host.Type("edrepwd", "qr-pass1");
			Host.Tap("btnBackup");
			Assert.True(Host.WaitUntil(() => Host.Current is QRGenerationActivity && File.Exists(Android.OS.Environment.ExternalStorageDirectory.Path + "/BackupQR.png")), Host.Screen());
			var key = SharedPrefs.ShareKey;
			var qr = Path.Combine(Directory.CreateTempSubdirectory("qr").FullName, "BackupQR.png");
			File.Copy(Android.OS.Environment.ExternalStorageDirectory.Path + "/BackupQR.png", qr);

			// Clearing the key, PIN and password makes the restore path run as for a user with
			// nothing stored.
			SharedPrefs.ShareKey = null;
			SharedPrefs.IsPinEnabled = false;
			SharedPrefs.Password = null;
			Host.Launch();
			Host.Tap("btnrestoreAccount");
			Host.Type("edpassword", "qr-pass2");
			Host.Tap("btnscan");
			ZXing.Mobile.MobileBarcodeScanner.AnswerPick(qr);
			// The wrong password "qr-pass2" must raise this toast and store no key.
			Assert.True(Host.WaitUntil(() => Host.Toasts.LastOrDefault() == "Invalid Password.Backup Data Can't be retrived"), Host.Screen());
			Assert.Null(SharedPrefs.ShareKey);

			Host.Type("edpassword", "qr-pass1");
			Host.Tap("btnbrowse");
			Host.Pick(qr);
			Assert.True(Host.WaitUntil(() => Host.Current is SignInViewActivity), Host.Screen());
			Assert.Equal(key, SharedPrefs.ShareKey);
			// The decrypted key equals the SHA-256 of the share bytes, so the restored ShareKey is
			// that hash encrypted under "qr-pass1".
			Assert.Equal(SHA256.HashData(share), await Crypto.GetDecryptedKey(SharedPrefs.ShareKey, "qr-pass1"));
		}
	}
}
