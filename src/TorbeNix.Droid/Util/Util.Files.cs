using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Android.App;
using Android.Content;
using Android.Webkit;
using Android.Widget;

namespace TorbeNix.Droid
{
	public static partial class Util
	{
		#region State
		//Set when Back in the file manager is at its top folder: the next Back leaves the Files page
		public static bool Isparents { get; set; }

		//The folder the file manager showed before the last refresh
		public static string PastePath { get; set; }

		/// <summary>
		/// Created on first use and kept for the life of the process.
		/// </summary>
		static AzureManager _azureManager;
		public static AzureManager AzureManager
		{
			get
			{
				if (_azureManager == null)
					_azureManager = new AzureManager();
				return _azureManager;
			}
		}
		#endregion

		#region Paths
		static string PersonalFolder
		{
			get { return System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal); }
		}

		//Files of a chat live in Personal/Media/<opponent>/
		static string MediaFolder
		{
			get { return Path.Combine(PersonalFolder, "Media"); }
		}

		static string InFolder(string folder, string fileName)
		{
			// Creating the folder here means the returned path always has an existing parent.
			Directory.CreateDirectory(folder);
			return Path.Combine(folder, fileName);
		}

		public static string ProfileDirectory(string username)
		{
			return InFolder(Path.Combine(PersonalFolder, "Profile"), username + ".jpg");
		}

		public static string LocalFileDirectory(string opponent, string fileName)
		{
			return InFolder(Path.Combine(MediaFolder, opponent), fileName);
		}

		public static string LocalThumbnailsDirectory(string fileName)
		{
			return InFolder(Path.Combine(PersonalFolder, "Thumbnails"), fileName);
		}

		//Time stamp for the names of new files
		public static string GetDateFileFormat
		{
			// Seventeen digits, year down to milliseconds, so names sort by time; two calls in the
			// same millisecond give the same name.
			get { return DateTime.Now.ToString("yyyyMMddHHmmssfff"); }
		}
		#endregion

		#region Files
		//Deletes a chat file and its thumbnail
		public static void DeleteSelectedFile(string fileName, string folder)
		{
			if (string.IsNullOrEmpty(fileName) || string.IsNullOrEmpty(folder))
				return;
			// Both names are cut to their last part, so only a file directly in Media/<folder> can
			// be deleted.
			fileName = Path.GetFileName(fileName);
			var path = Path.Combine(MediaFolder, Path.GetFileName(folder), fileName);
			if (File.Exists(path))
				File.Delete(path);
			// The thumbnail keeps the file's name with a .png extension.
			var thumbnail = Path.Combine(PersonalFolder, "Thumbnails", Path.GetFileNameWithoutExtension(fileName) + ".png");
			if (File.Exists(thumbnail))
				File.Delete(thumbnail);
		}

		//The chat folders of the file manager
		public static IEnumerable<FileItem> GetDeviceFiles()
		{
			Directory.CreateDirectory(MediaFolder);
			return DeviceFileManager.GetDirectoryContents(MediaFolder + "/");
		}

		public static void FileOpen(Activity ctx, string path, string fileName, string folder)
		{
			var type = GetMimeTypeFromPath(path);
			try
			{
				var intent = new Intent(Intent.ActionView);
				intent.SetDataAndType(Android.Net.Uri.FromFile(new Java.IO.File(path)), type ?? "*/*");
				ctx.StartActivity(intent);
			}
			catch (ActivityNotFoundException)
			{
				Toast.MakeText(ctx, "No application found to open " + fileName, ToastLength.Short).Show();
			}
		}

		public static string CalculateFileSize(long size)
		{
			string[] units = { "B", "KB", "MB", "GB" };
			double value = size;
			int unit = 0;
			// 1536 gives "1.5 KB" and 500 gives "500 B"; GB is the top unit, so 5 TB shows as
			// "5120 GB".
			while (value >= 1024 && unit < units.Length - 1)
			{
				value /= 1024;
				unit++;
			}
			return string.Format("{0:0.#} {1}", value, units[unit]);
		}

		public static string GetMimeTypeFromPath(string path)
		{
			var extension = Path.GetExtension(path);
			if (string.IsNullOrEmpty(extension))
				return null;
			// MimeTypeMap takes the extension lowercase and without its dot; null when the
			// extension is unknown.
			return MimeTypeMap.Singleton.GetMimeTypeFromExtension(extension.Substring(1).ToLowerInvariant());
		}

		public static string GetMimeType(Android.Net.Uri uri)
		{
			string type = null;
			if (uri.Scheme == ContentResolver.SchemeContent)
				type = Application.Context.ContentResolver.GetType(uri);
			// The extension is the fallback when the provider gives no type or the uri is not a
			// content uri.
			return type ?? GetMimeTypeFromPath(uri.Path);
		}
		#endregion

		#region File encryption
		//Files sent to a newer app are encrypted with the team's file key
		static byte[] FileKey
		{
			// Derived again on every use; every device with the same TeamDomain gets the same
			// 32-byte key, and a different domain cannot decrypt these files.
			get { return SHA256.HashData(Encoding.UTF8.GetBytes("TorbeNix file:" + SharedPrefs.TeamDomain)); }
		}

		//Writes src encrypted to dst: 1 when done, 0 when not
		public static int EncryptFile(string src, string dst)
		{
			try
			{
				// .Result blocks this thread until the encryption is done; the cipher arrives as
				// Base64 and is stored as raw bytes.
				var cipher = Crypto.EncryptData(File.ReadAllBytes(src), FileKey).Result;
				if (string.IsNullOrEmpty(cipher))
					return 0;
				File.WriteAllBytes(dst, Convert.FromBase64String(cipher));
				return 1;
			}
			catch (Exception)
			{
				return 0;
			}
		}

		//Writes the encrypted src decrypted to dst: 1 when done, 0 when not
		public static int DecryptFile(string src, string dst)
		{
			try
			{
				// Any failure, a null result included, gives 0.
				var plain = Crypto.DecryptedData(File.ReadAllBytes(src), FileKey).Result;
				if (plain == null)
					return 0;
				File.WriteAllBytes(dst, plain);
				return 1;
			}
			catch (Exception)
			{
				return 0;
			}
		}
		#endregion
	}
}
