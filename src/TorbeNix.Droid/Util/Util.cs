/*
 * Holds app-wide static state and turns shared-preference values into an encrypted text form and
 * back. A value is encrypted with AES-CBC under a key made once from a SHA-256 hash of a fixed
 * prefix and the package name. It is stored as Base64 of a random 16-byte IV followed by the
 * ciphertext. The bool and int helpers pass their values through ToString and Parse around the
 * string pair.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Android.Content;

namespace TorbeNix.Droid
{
	public static partial class Util
	{
		#region State
		public static Context context { get; set; }

		//Set when the app went to the background; the next PIN protected screen asks for the PIN
		public static bool AskPin { get; set; }

		public static string Domain { get; set; }

		public static string Hostname { get; set; }
		#endregion

		#region Shared preference encryption
		static byte[] _prefKey;
		static byte[] PrefKey
		{
			get
			{
				// The key is hashed on first use and then cached. The Android application context
				// must exist by then. The 32-byte SHA-256 output makes an AES-256 key.
				if (_prefKey == null)
				{
					_prefKey = SHA256.HashData(Encoding.UTF8.GetBytes("encpref:" + Android.App.Application.Context.PackageName));
				}
				return _prefKey;
			}
		}

		public static string EncryptSharedPref(string value)
		{
			if (value == null)
				return null;
			using (var aes = Aes.Create())
			{
				aes.Key = PrefKey;
				// A fresh IV on each call makes equal values encrypt differently. The IV is stored
				// first so that decryption can recover it.
				aes.GenerateIV();
				var plain = Encoding.UTF8.GetBytes(value);
				// PKCS7 padding is the default. For example, "True" (4 bytes) pads to one 16-byte
				// block, which gives 32 stored bytes and 44 Base64 characters.
				var cipher = aes.EncryptCbc(plain, aes.IV);
				var data = new byte[aes.IV.Length + cipher.Length];
				aes.IV.CopyTo(data, 0);
				cipher.CopyTo(data, aes.IV.Length);
				return Convert.ToBase64String(data);
			}
		}

		public static string DecryptSharedPref(string value)
		{
			// Null and empty pass through unchanged, so a null written by EncryptSharedPref reads
			// back as null.
			if (string.IsNullOrEmpty(value))
				return value;
			var data = Convert.FromBase64String(value);
			using (var aes = Aes.Create())
			{
				aes.Key = PrefKey;
				var iv = new byte[16];
				// The first 16 bytes are the IV (one AES block), in the layout EncryptSharedPref
				// writes.
				Array.Copy(data, iv, 16);
				var plain = aes.DecryptCbc(new ReadOnlySpan<byte>(data, 16, data.Length - 16), iv);
				return Encoding.UTF8.GetString(plain);
			}
		}

		public static string EncryptBoolSharedPref(bool value)
		{
			return EncryptSharedPref(value.ToString());
		}

		public static bool DecryptBoolSharedPref(string value)
		{
			var plain = DecryptSharedPref(value);
			// A null pref reads as false. Otherwise the text is "True" or "False" as written by
			// bool.ToString.
			return plain != null && bool.Parse(plain);
		}

		public static string EncryptIntSharedPref(int value)
		{
			return EncryptSharedPref(value.ToString());
		}

		public static int DecryptIntSharedPref(string value)
		{
			var plain = DecryptSharedPref(value);
			// A null or empty pref reads as 0.
			return string.IsNullOrEmpty(plain) ? 0 : int.Parse(plain);
		}
		#endregion
	}
}
