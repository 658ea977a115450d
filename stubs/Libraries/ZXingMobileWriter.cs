// Stand-in for ZXing.Net.Mobile's Android writer (ZXing.Mobile.BarcodeWriter, BitmapRenderer): ZXing.Net encodes, the renderer paints an Android.Graphics.Bitmap.
using Android.Graphics;
using ZXing.Common;
using ZXing.Rendering;

namespace ZXing.Mobile
{
	public partial class BarcodeWriter : BarcodeWriter<Bitmap>
	{
	}

	public partial class BitmapRenderer : IBarcodeRenderer<Bitmap>
	{
		public Color Foreground { get; set; } = Color.Black;

		public Color Background { get; set; } = Color.White;

		public Bitmap Render(BitMatrix matrix, BarcodeFormat format, string content) => Render(matrix, format, content, null);

		public Bitmap Render(BitMatrix matrix, BarcodeFormat format, string content, EncodingOptions options)
		{
			var pixels = new int[matrix.Width * matrix.Height];
			for (int y = 0; y < matrix.Height; y++)
				for (int x = 0; x < matrix.Width; x++)
					pixels[y * matrix.Width + x] = matrix[x, y] ? Foreground.ToArgb() : Background.ToArgb();
			return Bitmap.CreateBitmap(pixels, matrix.Width, matrix.Height, Bitmap.Config.Argb8888);
		}
	}
}
