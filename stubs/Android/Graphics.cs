// Stand-in for Android.Graphics: colours and bitmaps; pixel work goes to SkiaSharp.
namespace Android.Graphics
{
	public struct Color
	{
		public byte A, R, G, B;

		public Color(int r, int g, int b, int a = 255)
		{
			R = (byte)r; G = (byte)g; B = (byte)b; A = (byte)a;
		}

		public static Color Black => new Color(0, 0, 0);
		public static Color White => new Color(255, 255, 255);
		public static Color Transparent => new Color(0, 0, 0, 0);

		public int ToArgb() => (A << 24) | (R << 16) | (G << 8) | B;
	}

	public partial class Bitmap : Java.Lang.Object
	{
	}
}
