/*
 * Turns share data and a master password into a Base64 AES (Rijndael) blob, and turns that blob
 * back into a 32-byte share hash. Encryption hashes the share data with SHA-256 and appends the
 * SHA-256 of that hash as a check value, giving 64 bytes. The AES key and IV come from PBKDF2 over
 * the SHA-256 of the password with a fixed salt. Decryption rebuilds the same key, splits the
 * plaintext and returns the first 32 bytes only when their hash matches the trailing 32 bytes;
 * otherwise it returns null.
 */
using System;
using System.Security.Cryptography;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Linq;

namespace TorbeNix.Droid
{
	public static class Crypto
	{
		/// <summary>
		/// Fixed so that GetEncryptedKey and GetDecryptedKey derive the same key and IV from the
		/// same password.
		/// </summary>
		static readonly byte[] Salt = Encoding.ASCII.GetBytes("SALT_PLACEHOLDER");

		public static Task<string> GetEncryptedKey(byte[] sharedata, string masterpassword)
		{
			return Task.Run(async () =>
			{
				var sha = SHA256.Create();
				var share_byte = sha.ComputeHash(sharedata);
				var auth_byte = sha.ComputeHash(share_byte);
				var data_byte = new byte[share_byte.Length + auth_byte.Length];
				share_byte.CopyTo(data_byte,0);
				// Plaintext layout: bytes 0–31 hold the share hash and bytes 32–63 hold the hash
				// of that hash.
				auth_byte.CopyTo(data_byte, 32);

				var passwordBytes = Encoding.UTF8.GetBytes(masterpassword);
				var shas256 = SHA256.Create();
				var keyHash = shas256.ComputeHash(passwordBytes);
				return await EncryptData(data_byte, keyHash);
			});
		}

		public static Task<byte[]> GetDecryptedKey(string encryptedkey, string masterpassword)
		{
			return Task.Run(async () =>
			{
				// Invalid Base64 throws here, outside the try in DecryptedData, so the exception
				// surfaces through the returned task.
				var key = Convert.FromBase64String(encryptedkey);
				var passwordBytes = Encoding.UTF8.GetBytes(masterpassword);
				var shas256 = SHA256.Create();
				var keyHash = shas256.ComputeHash(passwordBytes);
				var decrypted = await DecryptedData(key, keyHash);
				if(decrypted != null)
				{
					var auth_byte = new byte[32];
					for(int i =0;i<32;i++)
					{
						 // Copies the last 32 bytes in reverse order; the Array.Reverse below
						 // restores them, so auth_byte equals bytes 32–63 of a 64-byte plaintext.
						 auth_byte[i] = decrypted[decrypted.Length - 1 - i];
					}
					var shares = new byte[32];
					for (int i = 0;i<32;i++)
					{
						shares[i] = decrypted[i];
					}
					Array.Reverse(auth_byte, 0, auth_byte.Length);
					var sha = SHA256.Create();
					var cal = sha.ComputeHash(shares);
					var checker = cal.SequenceEqual(auth_byte);
					if(checker)
					{
						return shares;
					}
					else
					{
						return null;
					}
				}
				else
				{
					return null;
				}
			});
		}

		public static Task<string> EncryptData(byte[]bytesToBeEncrypted, byte[] passwordBytes)
		{
			return Task.Run(() =>
			{
				try
				{
					var aesAlg = GetAlgorithm(passwordBytes);
					byte[] encrypted;

					using (var transform = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV))
					{
						encrypted = InMemoryCrypt(bytesToBeEncrypted, transform);
					}

					return Convert.ToBase64String(encrypted);
				}
				catch (Exception)
				{
					// On failure, encryption yields an empty string and decryption yields null;
					// neither method rethrows.
					return string.Empty;
				}
			});
		}

		public static Task<byte[]> DecryptedData(byte[] bytesToBeDecrypted, byte[] passwordBytes)
		{
			return Task.Run(() =>
			{
				try
				{
					var aesAlg = GetAlgorithm(passwordBytes);
					byte[] decrypted;
					using (var transform = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV))
					{
						decrypted = InMemoryCrypt(bytesToBeDecrypted, transform);
					}
					return decrypted;
				}
				catch (Exception)
				{
					return null;
				}
			});
		}

		static byte[] InMemoryCrypt(byte[] data, ICryptoTransform transform)
		{
			var memory = new MemoryStream();
			// Disposing the CryptoStream writes the final padded block into memory, so ToArray
			// must be called after the using block.
			using (Stream stream = new CryptoStream(memory, transform, CryptoStreamMode.Write))
			{
				stream.Write(data, 0, data.Length);
			}
			return memory.ToArray();
		}

		static RijndaelManaged GetAlgorithm(byte[] encryptionPassword)
		{

			// Create an encryption key from the encryptionPassword and salt.
			var key = new Rfc2898DeriveBytes(encryptionPassword, Salt, 1000);

			// Declare that we are going to use the Rijndael algorithm with the key that we've just got.
			var algorithm = new RijndaelManaged();
			// With RijndaelManaged's defaults of a 256-bit key and a 128-bit block, this draws 32
			// key bytes and then the next 16 as IV from one PBKDF2 stream run with 1000
			// iterations.
			int bytesForKey = algorithm.KeySize / 8;
			int bytesForIV = algorithm.BlockSize / 8;
			algorithm.Key = key.GetBytes(bytesForKey);
			algorithm.IV = key.GetBytes(bytesForIV);
			return algorithm;
		}
	} 
}
