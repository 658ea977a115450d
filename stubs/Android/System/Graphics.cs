// Stand-in for Android.Graphics (Bitmap, BitmapFactory, Canvas, Paint, Matrix, Color, ColorMatrix): the pixel work is done by SkiaSharp.
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using SkiaSharp;

namespace Android.Graphics
{
	public struct Color
	{
		public byte A, R, G, B;

		public Color(int r, int g, int b, int a = 255)
		{
			R = (byte)r; G = (byte)g; B = (byte)b; A = (byte)a;
		}

		public Color(int argb) : this((argb >> 16) & 0xff, (argb >> 8) & 0xff, argb & 0xff, (argb >> 24) & 0xff)
		{
		}

		public static Color Black => new Color(0, 0, 0);
		public static Color White => new Color(255, 255, 255);
		public static Color Transparent => new Color(0, 0, 0, 0);
		public static Color Red => new Color(255, 0, 0);
		public static Color Blue => new Color(0, 0, 255);
		public static Color Coral => new Color(255, 127, 80);

		public int ToArgb() => (A << 24) | (R << 16) | (G << 8) | B;

		public static implicit operator int(Color c) => c.ToArgb();

		/// <summary>"#RRGGBB" or "#AARRGGBB", as Android parses it.</summary>
		public static Color ParseColor(string colorString)
		{
			// Only the hex forms are read in this stub; a colour name such as "red" throws, unlike
			// Android, which also accepts a set of colour names.
			if (colorString == null || !colorString.StartsWith("#") || (colorString.Length != 7 && colorString.Length != 9))
				throw new ArgumentException("Unknown color");
			var v = uint.Parse(colorString.Substring(1), NumberStyles.HexNumber);
			if (colorString.Length == 7)
				v |= 0xff000000;
			return new Color((int)v);
		}

		public override string ToString() => "#" + ((uint)ToArgb()).ToString("X8");
	}

	[Flags]
	public enum PaintFlags
	{
		AntiAlias = 1,
		FilterBitmap = 2,
		UnderlineText = 8,
		StrikeThruText = 16
	}

	public partial class Bitmap : Java.Lang.Object, Android.OS.IParcelable
	{
		internal SKBitmap Sk;

		internal Bitmap(SKBitmap sk)
		{
			Sk = sk;
		}

		internal static SKImageInfo Info(int width, int height) => new SKImageInfo(width, height, SKColorType.Bgra8888, SKAlphaType.Unpremul);

		public int Width => Sk.Width;

		public int Height => Sk.Height;

		public void Recycle()
		{
			Sk?.Dispose();
			Sk = null;
		}

		protected override void Dispose(bool disposing) => Recycle();

		public int GetPixel(int x, int y) => (int)(uint)Sk.GetPixel(x, y);

		public void SetPixel(int x, int y, int color) => Sk.SetPixel(x, y, new SKColor((uint)color));

		/// <summary>Copies ARGB colours of the rectangle (x, y, width, height) into pixels, rows stride apart.</summary>
		public void GetPixels(int[] pixels, int offset, int stride, int x, int y, int width, int height)
		{
			for (int r = 0; r < height; r++)
				for (int c = 0; c < width; c++)
					pixels[offset + r * stride + c] = (int)(uint)Sk.GetPixel(x + c, y + r);
		}

		public void SetPixels(int[] pixels, int offset, int stride, int x, int y, int width, int height)
		{
			for (int r = 0; r < height; r++)
				for (int c = 0; c < width; c++)
					Sk.SetPixel(x + c, y + r, new SKColor((uint)pixels[offset + r * stride + c]));
		}

		/// <summary>
		/// The config argument is ignored: every bitmap is 32-bit BGRA with unpremultiplied alpha,
		/// whatever config is asked for.
		/// </summary>
		public static Bitmap CreateBitmap(int width, int height, Config config)
		{
			var sk = new SKBitmap(Info(width, height));
			sk.Erase(SKColors.Transparent);
			return new Bitmap(sk);
		}

		public static Bitmap CreateBitmap(int[] colors, int width, int height, Config config)
		{
			var b = CreateBitmap(width, height, config);
			b.SetPixels(colors, 0, width, 0, 0, width, height);
			return b;
		}

		public static Bitmap CreateBitmap(Bitmap source) => CreateBitmap(source, 0, 0, source.Width, source.Height);

		public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height) => CreateBitmap(source, x, y, width, height, null, false);

		/// <summary>The (x, y, width, height) part of source, transformed by m (the result is as large as the transformed part).</summary>
		public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
		{
			var sk = m?.Sk ?? SKMatrix.Identity;
			var bounds = sk.MapRect(new SKRect(0, 0, width, height));
			int w = Math.Max(1, (int)Math.Round(bounds.Width)), h = Math.Max(1, (int)Math.Round(bounds.Height));
			var result = new SKBitmap(Info(w, h));
			using (var canvas = new SKCanvas(result))
			using (var paint = new SKPaint())
			{
				canvas.Clear(SKColors.Transparent);
				var place = SKMatrix.CreateTranslation(-bounds.Left, -bounds.Top).PreConcat(sk);
				canvas.SetMatrix(in place);
				using (var image = SKImage.FromBitmap(source.Sk))
					canvas.DrawImage(image, new SKRect(x, y, x + width, y + height), new SKRect(0, 0, width, height), Sampling(filter), paint);
			}
			return new Bitmap(result);
		}

		public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
		{
			var result = new SKBitmap(Info(dstWidth, dstHeight));
			src.Sk.ScalePixels(result, Sampling(filter));
			return new Bitmap(result);
		}

		internal static SKSamplingOptions Sampling(bool filter) => filter ? new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.Linear) : new SKSamplingOptions(SKFilterMode.Nearest);

		/// <summary>Writes the bitmap to the stream as PNG, JPEG or WEBP; quality 0-100 (ignored by PNG).</summary>
		public bool Compress(CompressFormat format, int quality, Stream stream)
		{
			if (Sk == null)
				return false;
			using (var image = SKImage.FromBitmap(Sk))
			using (var data = image.Encode(format.Sk, Math.Max(0, Math.Min(100, quality))))
			{
				if (data == null)
					return false;
				data.SaveTo(stream);
				return true;
			}
		}

		public sealed partial class Config : Java.Lang.Object
		{
			Config()
			{
			}

			public static readonly Config Argb8888 = new Config();
		}

		public sealed partial class CompressFormat : Java.Lang.Object
		{
			internal readonly SKEncodedImageFormat Sk;

			CompressFormat(SKEncodedImageFormat sk)
			{
				Sk = sk;
			}

			public static readonly CompressFormat Png = new CompressFormat(SKEncodedImageFormat.Png);
			public static readonly CompressFormat Jpeg = new CompressFormat(SKEncodedImageFormat.Jpeg);
			public static readonly CompressFormat Webp = new CompressFormat(SKEncodedImageFormat.Webp);
		}
	}

	public static partial class BitmapFactory
	{
		public partial class Options : Java.Lang.Object
		{
			public bool InJustDecodeBounds { get; set; }
			public int InSampleSize { get; set; }
			public int OutWidth { get; set; }
			public int OutHeight { get; set; }
			public string OutMimeType { get; set; }
		}

		public static Bitmap DecodeFile(string pathName, Options opts = null)
		{
			try
			{
				return Decode(File.ReadAllBytes(pathName), opts);
			}
			catch (IOException)
			{
				return null;
			}
			catch (UnauthorizedAccessException)
			{
				return null;
			}
		}

		public static Task<Bitmap> DecodeFileAsync(string pathName) => Task.Run(() => DecodeFile(pathName));

		public static Task<Bitmap> DecodeFileAsync(string pathName, Options opts) => Task.Run(() => DecodeFile(pathName, opts));

		/// <summary>Decodes Resources/drawable/&lt;name&gt;.png (or .jpg) of the drawable id; null when there is no such picture.</summary>
		public static Bitmap DecodeResource(Android.Content.Res.Resources res, int id, Options opts = null)
		{
			var path = res.DrawableFile(id);
			return path == null ? null : DecodeFile(path, opts);
		}

		static Bitmap Decode(byte[] bytes, Options opts)
		{
			using (var codec = SKCodec.Create(new MemoryStream(bytes)))
			{
				if (codec == null)
					return null;
				var size = codec.Info;
				if (opts != null)
				{
					// Any sample size is used as given here, so 3 makes a 1000-pixel-wide picture
					// 333 wide, whereas Android rounds it down to a power of two (2, giving 500).
					var sample = Math.Max(1, opts.InSampleSize);
					opts.OutWidth = size.Width / sample;
					opts.OutHeight = size.Height / sample;
					opts.OutMimeType = "image/" + codec.EncodedFormat.ToString().ToLowerInvariant();
					if (opts.InJustDecodeBounds)
						return null;
				}
				var full = new SKBitmap(Bitmap.Info(size.Width, size.Height));
				var result = codec.GetPixels(full.Info, full.GetPixels());
				if (result != SKCodecResult.Success && result != SKCodecResult.IncompleteInput)
				{
					full.Dispose();
					return null;
				}
				var bitmap = new Bitmap(full);
				if (opts != null && opts.InSampleSize > 1)
				{
					var scaled = Bitmap.CreateScaledBitmap(bitmap, Math.Max(1, opts.OutWidth), Math.Max(1, opts.OutHeight), true);
					bitmap.Recycle();
					bitmap = scaled;
				}
				return bitmap;
			}
		}
	}

	public partial class Matrix : Java.Lang.Object
	{
		internal SKMatrix Sk = SKMatrix.Identity;

		public bool PostRotate(float degrees)
		{
			Sk = Sk.PostConcat(SKMatrix.CreateRotationDegrees(degrees));
			return true;
		}

		public bool PostRotate(float degrees, float px, float py)
		{
			Sk = Sk.PostConcat(SKMatrix.CreateRotationDegrees(degrees, px, py));
			return true;
		}

		public void Reset() => Sk = SKMatrix.Identity;
	}

	public partial class ColorMatrix : Java.Lang.Object
	{
		/// <summary>The 4x5 row-major matrix applied to [R G B A 1] (offsets in 0-255).</summary>
		internal readonly float[] Values = { 1, 0, 0, 0, 0, 0, 1, 0, 0, 0, 0, 0, 1, 0, 0, 0, 0, 0, 1, 0 };

		public void SetSaturation(float sat)
		{
			// luminance weights as Android uses them
			float lr = 0.213f * (1 - sat), lg = 0.715f * (1 - sat), lb = 0.072f * (1 - sat);
			float[] v = { lr + sat, lg, lb, 0, 0, lr, lg + sat, lb, 0, 0, lr, lg, lb + sat, 0, 0, 0, 0, 0, 1, 0 };
			Array.Copy(v, Values, v.Length);
		}
	}

	public partial class ColorFilter : Java.Lang.Object
	{
		internal virtual SKColorFilter Create() => null;
	}

	public partial class ColorMatrixColorFilter : ColorFilter
	{
		readonly float[] values;

		public ColorMatrixColorFilter(ColorMatrix matrix)
		{
			values = (float[])matrix.Values.Clone();
		}

		internal override SKColorFilter Create()
		{
			// Skia takes the offsets in 0-1
			var v = (float[])values.Clone();
			for (int i = 4; i < 20; i += 5)
				v[i] /= 255f;
			return SKColorFilter.CreateColorMatrix(v);
		}
	}

	public partial class Paint : Java.Lang.Object
	{
		public Paint()
		{
		}

		public Paint(PaintFlags flags)
		{
			Flags = flags;
		}

		public PaintFlags Flags { get; set; }

		public Color Color { get; set; } = Color.Black;

		public float StrokeWidth { get; set; }

		public bool AntiAlias
		{
			get { return (Flags & PaintFlags.AntiAlias) != 0; }
			set { Flags = value ? Flags | PaintFlags.AntiAlias : Flags & ~PaintFlags.AntiAlias; }
		}

		public ColorFilter ColorFilter { get; private set; }

		public ColorFilter SetColorFilter(ColorFilter filter) => ColorFilter = filter;

		internal SKPaint ToSk()
		{
			return new SKPaint
			{
				IsAntialias = AntiAlias,
				StrokeWidth = StrokeWidth,
				Color = new SKColor((uint)Color.ToArgb()),
				ColorFilter = ColorFilter?.Create()
			};
		}
	}

	public partial class Canvas : Java.Lang.Object
	{
		readonly Bitmap bitmap;

		public Canvas(Bitmap bitmap)
		{
			this.bitmap = bitmap;
		}

		void Draw(Action<SKCanvas> draw)
		{
			using (var canvas = new SKCanvas(bitmap.Sk))
				draw(canvas);
		}

		public void DrawBitmap(Bitmap source, float left, float top, Paint paint)
		{
			Draw(c =>
			{
				using (var p = paint?.ToSk() ?? new SKPaint())
				using (var image = SKImage.FromBitmap(source.Sk))
					c.DrawImage(image, left, top, Bitmap.Sampling((paint?.Flags & PaintFlags.FilterBitmap) != 0), p);
			});
		}

		public void DrawBitmap(Bitmap source, Matrix matrix, Paint paint)
		{
			Draw(c =>
			{
				var m = matrix?.Sk ?? SKMatrix.Identity;
				c.SetMatrix(in m);
				using (var p = paint?.ToSk() ?? new SKPaint())
				using (var image = SKImage.FromBitmap(source.Sk))
					c.DrawImage(image, 0, 0, Bitmap.Sampling(true), p);
			});
		}

		/// <summary>
		/// Clear replaces every pixel, so a translucent colour is not blended with what is already
		/// there, unlike Android's DrawColor, which draws with source-over.
		/// </summary>
		public void DrawColor(Color color) => Draw(c => c.Clear(new SKColor((uint)color.ToArgb())));

		public void DrawLine(float startX, float startY, float stopX, float stopY, Paint paint) => Draw(c =>
		{
			using (var p = paint.ToSk())
				c.DrawLine(startX, startY, stopX, stopY, p);
		});

		public void DrawCircle(float cx, float cy, float radius, Paint paint) => Draw(c =>
		{
			using (var p = paint.ToSk())
				c.DrawCircle(cx, cy, radius, p);
		});
	}
}
