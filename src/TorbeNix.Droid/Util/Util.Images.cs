using System;
using System.IO;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using In.Co.Lanleria.PelneTra;

namespace TorbeNix.Droid
{
	public static partial class Util
	{
		#region SecureShares
		//Number of SecureShares a picture is split into; all of them are needed to join it again
		const int ShareCount = 5;
		const string ShareFilePrefix = "share";
		const string JoinedShareFile = "shares_joined.bmp";

		//The native shares library kept a hash of the picture in this folder; no caller checks a join against it, so no hash is kept
		public static void set_hash_filepath(string basePath)
		{
		}

		/// <summary>
		/// Index is zero-based: 0 gives share1.bmp and 4 gives share5.bmp.
		/// </summary>
		static string ShareFile(string dir, int index)
		{
			return System.IO.Path.Combine(dir, ShareFilePrefix + (index + 1) + ".bmp");
		}

		/// <summary>
		/// Splits the picture at imagePath into ShareCount XOR shares (VCBinary) of its RGB pixels, written as
		/// share1.bmp .. share5.bmp into destDir (old .bmp files there are removed first). 0 = OK, -1 = no picture, -2 = not written.
		/// </summary>
		public static int createshares(string destDir, string imagePath)
		{
			Bitmap picture = string.IsNullOrEmpty(imagePath) ? null : BitmapFactory.DecodeFile(imagePath);
			if (picture == null)
				return -1;
			try
			{
				Directory.CreateDirectory(destDir);
				// Stale shares and an old shares_joined.bmp are removed so they cannot mix with
				// the new set.
				foreach (string old in Directory.GetFiles(destDir, "*.bmp"))
					System.IO.File.Delete(old);

				int width = picture.Width, height = picture.Height;
				byte[] rgb = BitmapToRgb(picture);
				// The result is ShareCount blocks of rgb.Length bytes each, one after another; a
				// 600 x 300 picture gives 540,000 RGB bytes and 2,700,000 share bytes.
				byte[] shares = VCBinary.Encrypt(rgb, ShareCount);
				for (int i = 0; i < ShareCount; i++)
				{
					byte[] share = new byte[rgb.Length];
					Array.Copy(shares, i * rgb.Length, share, 0, rgb.Length);
					Bitmap shareBitmap = RgbToBitmap(share, width, height);
					// Shares are stored as uncompressed BMP because the join needs every byte back
					// exactly; JPEG would change them.
					bool stored = StoreImage(shareBitmap, ShareFile(destDir, i));
					shareBitmap.Recycle();
					// Shares written before a failure stay in destDir.
					if (!stored)
						return -2;
				}
				return 0;
			}
			catch (IOException)
			{
				// Only I/O and permission errors become -2; any other exception reaches the
				// caller.
				return -2;
			}
			catch (UnauthorizedAccessException)
			{
				return -2;
			}
			finally
			{
				picture.Recycle();
			}
		}

		/// <summary>
		/// Joins the shares in dir back into the picture, written as shares_joined.bmp (after the shares, in name order).
		/// 0 = OK, -1 = a share is missing or of another size, -2 = not written.
		/// </summary>
		public static int joinshares(string dir)
		{
			// DecodeFile gives null for a missing share, which the check below turns into -1.
			Bitmap[] shares = Enumerable.Range(0, ShareCount).Select(i => BitmapFactory.DecodeFile(ShareFile(dir, i))).ToArray();
			try
			{
				if (shares.Any(s => s == null) || shares.Any(s => s.Width != shares[0].Width || s.Height != shares[0].Height))
					return -1;
				int width = shares[0].Width, height = shares[0].Height, length = width * height * 3;
				byte[] all = new byte[length * ShareCount];
				for (int i = 0; i < ShareCount; i++)
					Array.Copy(BitmapToRgb(shares[i]), 0, all, i * length, length);
				byte[] rgb = VCBinary.Decrypt(all, ShareCount);
				Bitmap joined = RgbToBitmap(rgb, width, height);
				bool stored = StoreImage(joined, System.IO.Path.Combine(dir, JoinedShareFile));
				joined.Recycle();
				return stored ? 0 : -2;
			}
			finally
			{
				foreach (Bitmap s in shares)
					s?.Recycle();
			}
		}

		//R, G, B bytes of every pixel, row by row
		static byte[] BitmapToRgb(Bitmap bitmap)
		{
			int width = bitmap.Width, height = bitmap.Height;
			int[] pixels = new int[width * height];
			bitmap.GetPixels(pixels, 0, width, 0, 0, width, height);
			byte[] rgb = new byte[pixels.Length * 3];
			for (int i = 0; i < pixels.Length; i++)
			{
				// Pixels are ARGB ints; the byte cast keeps the low 8 bits, so alpha is dropped.
				rgb[i * 3] = (byte)(pixels[i] >> 16);
				rgb[i * 3 + 1] = (byte)(pixels[i] >> 8);
				rgb[i * 3 + 2] = (byte)pixels[i];
			}
			return rgb;
		}

		static Bitmap RgbToBitmap(byte[] rgb, int width, int height)
		{
			int[] pixels = new int[width * height];
			for (int i = 0; i < pixels.Length; i++)
				pixels[i] = unchecked((int)0xff000000) | (rgb[i * 3] << 16) | (rgb[i * 3 + 1] << 8) | rgb[i * 3 + 2];
			return Bitmap.CreateBitmap(pixels, width, height, Bitmap.Config.Argb8888);
		}
		#endregion

		#region Images
		/// <summary>Writes the bitmap to path: PNG for .png, an uncompressed 24-bit BMP for .bmp, JPEG otherwise.</summary>
		public static bool StoreImage(Bitmap bitmap, string path)
		{
			if (bitmap == null || string.IsNullOrEmpty(path))
				return false;
			try
			{
				string dir = System.IO.Path.GetDirectoryName(path);
				if (!string.IsNullOrEmpty(dir))
					Directory.CreateDirectory(dir);
				// Compared lowercase so ".BMP" counts; a path with no extension is written as
				// JPEG.
				string extension = System.IO.Path.GetExtension(path).ToLowerInvariant();
				using (var stream = new FileStream(path, FileMode.Create))
				{
					if (extension == ".bmp")
					{
						WriteBmp(bitmap, stream);
						return true;
					}
					// PNG is lossless, so the quality of 100 matters only for JPEG.
					return bitmap.Compress(extension == ".png" ? Bitmap.CompressFormat.Png : Bitmap.CompressFormat.Jpeg, 100, stream);
				}
			}
			catch (IOException)
			{
				return false;
			}
			catch (UnauthorizedAccessException)
			{
				return false;
			}
		}

		//24 bits per pixel, bottom-up rows padded to 4 bytes
		static void WriteBmp(Bitmap bitmap, Stream stream)
		{
			int width = bitmap.Width, height = bitmap.Height;
			// Rows are padded to a multiple of 4 bytes: width 5 needs 15 bytes, padded to 16;
			// width 600 needs exactly 1800.
			int rowSize = (width * 3 + 3) & ~3;
			int[] pixels = new int[width * height];
			bitmap.GetPixels(pixels, 0, width, 0, 0, width, height);
			var writer = new BinaryWriter(stream);
			writer.Write((byte)'B');
			writer.Write((byte)'M');
			// File size: the 14-byte file header plus the 40-byte info header is 54, then the
			// pixel rows.
			writer.Write(54 + rowSize * height);
			writer.Write(0);
			writer.Write(54);
			writer.Write(40);
			writer.Write(width);
			// A positive height means rows are stored bottom-up, hence the loop from the last row.
			writer.Write(height);
			writer.Write((short)1);
			writer.Write((short)24);
			writer.Write(0);
			writer.Write(rowSize * height);
			// Horizontal and vertical resolution in pixels per metre.
			writer.Write(2835);
			writer.Write(2835);
			writer.Write(0);
			writer.Write(0);
			// One buffer is reused; its padding bytes are never written, so they stay zero.
			byte[] row = new byte[rowSize];
			for (int y = height - 1; y >= 0; y--)
			{
				for (int x = 0; x < width; x++)
				{
					int p = pixels[y * width + x];
					// BMP stores each pixel as blue, green, red.
					row[x * 3] = (byte)p;
					row[x * 3 + 1] = (byte)(p >> 8);
					row[x * 3 + 2] = (byte)(p >> 16);
				}
				writer.Write(row);
			}
			// The writer is flushed, not disposed, so the caller's stream stays open.
			writer.Flush();
		}

		/// <summary>Size of the picture at path without decoding its pixels (OutWidth, OutHeight, OutMimeType).</summary>
		public static BitmapFactory.Options GetBitmapOptionsOfImage(string path)
		{
			var options = new BitmapFactory.Options { InJustDecodeBounds = true };
			BitmapFactory.DecodeFile(path, options);
			return options;
		}

		static int InSampleSize(BitmapFactory.Options options, int reqWidth, int reqHeight)
		{
			int inSampleSize = 1;
			if (options.OutHeight > reqHeight || options.OutWidth > reqWidth)
			{
				int halfHeight = options.OutHeight / 2;
				int halfWidth = options.OutWidth / 2;
				// Doubling stops before either side would fall below the request: 4000 x 3000 for
				// 1000 x 750 gives 4, decoding to 1000 x 750.
				while ((halfHeight / inSampleSize) >= reqHeight && (halfWidth / inSampleSize) >= reqWidth)
					inSampleSize *= 2;
			}
			return inSampleSize;
		}

		/// <summary>The picture decoded at the largest power-of-two reduction that still covers reqWidth x reqHeight.</summary>
		public static Bitmap LoadScaledDownBitmapForDisplay(string path, BitmapFactory.Options options, int reqWidth, int reqHeight)
		{
			// options must come from GetBitmapOptionsOfImage, which fills OutWidth and OutHeight.
			options.InSampleSize = InSampleSize(options, reqWidth, reqHeight);
			// Left true, DecodeFile would return only the bounds and no bitmap.
			options.InJustDecodeBounds = false;
			return BitmapFactory.DecodeFile(path, options);
		}

		/// <summary>The picture at path, reduced for a view of width x height; null when there is no picture.</summary>
		public static Bitmap LoadAndResizeBitmap(string fileName, int width, int height)
		{
			if (string.IsNullOrEmpty(fileName) || !System.IO.File.Exists(fileName))
				return null;
			var options = GetBitmapOptionsOfImage(fileName);
			// Sizes of 0 or less mean the file is not a picture BitmapFactory can decode.
			if (options.OutWidth <= 0 || options.OutHeight <= 0)
				return null;
			return LoadScaledDownBitmapForDisplay(fileName, options, width, height);
		}

		/// <summary>A profile (or any) picture reduced for a width x height view; null when there is none.</summary>
		public static Bitmap GetProfileImage(string path, int width, int height)
		{
			return LoadAndResizeBitmap(path, width, height);
		}

		/// <summary>The file_extension_&lt;ext&gt; drawable for a file extension ("pdf" or ".pdf"), the folder icon for "dir", else the plain file icon.</summary>
		public static Drawable GetFileExtensionDrawable(string extension)
		{
			var resources = Android.App.Application.Context.Resources;
			string ext = (extension ?? string.Empty).TrimStart('.').ToLowerInvariant();
			string package = Android.App.Application.Context.PackageName;
			int id = ext == "dir" ? resources.GetIdentifier("folder", "drawable", package) : resources.GetIdentifier("file_extension_" + ext, "drawable", package);
			// GetIdentifier gives 0 when no drawable has that name; null when even the plain file
			// icon is absent.
			if (id == 0)
				id = resources.GetIdentifier("file", "drawable", package);
			return id == 0 ? null : resources.GetDrawable(id);
		}
		#endregion

		#region Picked files
		//Camera and video captures land here before they are copied into the app's own folders
		static string CaptureDirectory
		{
			get
			{
				string dir = System.IO.Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, "StealthMSTR");
				// Created on every access so a capture always has a folder to land in.
				Directory.CreateDirectory(dir);
				return dir;
			}
		}

		public static string GetCameraPath(string name)
		{
			return System.IO.Path.Combine(CaptureDirectory, name + ".jpg");
		}

		public static string GetVideoPath(string name)
		{
			return System.IO.Path.Combine(CaptureDirectory, name + ".mp4");
		}

		//Removes the captures (and the copies of picked pictures) once they are in the app's folders
		public static void DeleteLocalDirectory()
		{
			string dir = System.IO.Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, "StealthMSTR");
			if (Directory.Exists(dir))
				Directory.Delete(dir, true);
		}

		/// <summary>The file path behind a picked item: the path of a file:// uri, or the _data column of a media store item.</summary>
		public static string GetRealPath(Context context, Android.Net.Uri uri)
		{
			if (uri == null)
				return null;
			if (uri.Scheme == "content")
			{
				string column = Android.Provider.MediaStore.Images.Media.InterfaceConsts.Data;
				using (var cursor = context.ContentResolver.Query(uri, new[] { column }, null, null, null))
				{
					if (cursor != null && cursor.MoveToFirst())
						return cursor.GetString(cursor.GetColumnIndexOrThrow(column));
				}
				return null;
			}
			return uri.Path;
		}

		//Files larger than 64 MB are not sent
		const long MaxFileSize = 64L * 1024 * 1024;

		public static bool FileSizeCal(string path)
		{
			// True means too large; exactly 64 MB (67,108,864 bytes) is still allowed.
			return new FileInfo(path).Length > MaxFileSize;
		}
		#endregion
	}
}
