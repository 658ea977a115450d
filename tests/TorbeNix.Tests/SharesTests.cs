using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Android.App;
using Android.Content;
using Android.Graphics;
using In.Co.Lanleria.PelneTra;
using TorbeNix.Droid;
using Xunit;

namespace TorbeNix.Tests
{
	[Collection("app")]
	public class SharesTests
	{
		static int[] Pixels(Bitmap b)
		{
			var p = new int[b.Width * b.Height];
			b.GetPixels(p, 0, b.Width, 0, 0, b.Width, b.Height);
			return p;
		}

		[Fact]
		public void JoinedSharesGiveBackThePictureAndATamperedShareIsRefused()
		{
			VCBinary._seed = 0x5a; // the seed CoreTests uses too: both tests may run at once
			var dir = Directory.CreateTempSubdirectory("shares").FullName;
			var picture = System.IO.Path.Combine(dir, "sharesPic.png");
			var colors = Enumerable.Range(0, 40 * 30).Select(i => unchecked((int)0xff000000) | (i * 2654435 & 0xffffff)).ToArray();
			Assert.True(Util.StoreImage(Bitmap.CreateBitmap(colors, 40, 30, Bitmap.Config.Argb8888), picture));
			Util.set_hash_filepath(dir);

			Assert.Equal(0, Util.createshares(dir, picture));
			Assert.Equal(0, Util.joinshares(dir));

			// as SharesCreationActivity reads them: f[0..2] are shares, f[5] the joined picture
			var f = Directory.GetFiles(dir, "*.bmp").OrderBy(p => p).ToArray();
			Assert.Equal(6, f.Length);
			Assert.NotEqual(colors, Pixels(BitmapFactory.DecodeFile(f[0])));
			Assert.Equal(Pixels(BitmapFactory.DecodeFile(picture)), Pixels(Util.GetProfileImage(f[5], 350, 350)));

			File.Copy(f[1], f[0], true);
			Assert.Equal(-3, Util.joinshares(dir));
			Directory.Delete(dir, true);
		}

		[Fact]
		public async System.Threading.Tasks.Task BackupQrRestoresTheKeyWithItsPasswordOnly()
		{
			var share = RandomNumberGenerator.GetBytes(300);
			Host.Start("WelcomeActivity", new string[0]);
			Host.OnMain(() => { Host.Current.StartActivity(new Intent(Host.Current, typeof(BackUpActivity)).PutExtra("sharedata", share)); return 0; });
			Host.Type("edpwd", "qr-pass1");
			Host.Type("edrepwd", "qr-pass1");
			Host.Tap("btnBackup");
			Assert.True(Host.WaitUntil(() => Host.Current is QRGenerationActivity && File.Exists(Android.OS.Environment.ExternalStorageDirectory.Path + "/BackupQR.png")), Host.Screen());
			var key = SharedPrefs.ShareKey;
			var qr = Path.Combine(Directory.CreateTempSubdirectory("qr").FullName, "BackupQR.png");
			File.Copy(Android.OS.Environment.ExternalStorageDirectory.Path + "/BackupQR.png", qr);

			SharedPrefs.ShareKey = null;
			SharedPrefs.IsPinEnabled = false;
			SharedPrefs.Password = null;
			Host.Launch();
			Host.Tap("btnrestoreAccount");
			Host.Type("edpassword", "qr-pass2");
			Host.Tap("btnscan");
			ZXing.Mobile.MobileBarcodeScanner.AnswerPick(qr);
			Assert.True(Host.WaitUntil(() => Host.Toasts.LastOrDefault() == "Invalid Password.Backup Data Can't be retrived"), Host.Screen());
			Assert.Null(SharedPrefs.ShareKey);

			Host.Type("edpassword", "qr-pass1");
			Host.Tap("btnbrowse");
			Host.Pick(qr);
			Assert.True(Host.WaitUntil(() => Host.Current is SignInViewActivity), Host.Screen());
			Assert.Equal(key, SharedPrefs.ShareKey);
			Assert.Equal(SHA256.HashData(share), await Crypto.GetDecryptedKey(SharedPrefs.ShareKey, "qr-pass1"));
		}
	}
}
