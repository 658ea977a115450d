using System;
using System.IO;
using System.Linq;
using Android.Graphics;
using In.Co.Lanleria.PelneTra;
using TorbeNix.Droid;
using Xunit;

namespace TorbeNix.Tests
{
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
	}
}
