/*
 * Moves chat files and profile pictures between local storage and an Azure blob container, keeping
 * the local database's file status and transfer history in step. UploadFile and DownloadFile pick
 * a path by comparing the contact's stored version with the constant for that contact's platform.
 * Both hand the actual transfer to FileUpload or FileDownload, which report percent progress
 * through FileProgressChanged and record each attempt with AddTransfer. Every blob call builds its
 * container from SharedPrefs.TeamToken. GenerateSasToken lazily opens the shared AzureBlobStorage
 * instance before it sets a container access policy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using static TorbeNix.Droid.SMDatabase;
using Android.Util;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Auth;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.Storage.DataMovement;
using Microsoft.WindowsAzure.Storage.Core.Util;

using Android.App;

using AlleNia.Azure;
using AlleNia.Azure.Blob;

namespace TorbeNix.Droid
{
	public static class FileManager
	{
		#region Fields

		const string ShareName = "landatro";
		const string Container = "landatro";
		const string AccountKey = "<storage-account-key>";
		/// <summary>
		/// Set by Open, and GenerateSasToken calls Open only while this is still null.
		/// </summary>
		static AzureBlobStorage mystorage;
		static CancellationTokenSource cts;

		/// <summary>
		/// Compared with a contact's stored version when that contact's platform is "0";
		/// iosVersionName is used for every other platform value.
		/// </summary>
		static string andVersionName = "2.0.3";
		static string iosVersionName = "1.2.3";

		#endregion

		#region Events

		/// <summary>
		/// Receives the transfer id and an integer percent, raised only from RaiseProgress.
		/// </summary>
		public static event OnFileProgressChanged FileProgressChanged;

		#endregion

		public static void Open()
		{
			mystorage = LandatroStorage;
		}

		/// <summary>
		/// Builds a new AzureBlobStorage on every read, so only the instance Open stores is shared.
		/// </summary>
		public static AzureBlobStorage LandatroStorage
		{
			get
			{
				return new AzureBlobStorage(Container, AccountKey);
			}
		}

		/// <summary>
		/// Stores the picture as the blob "Profile/{profileName}.jpg" whatever the source file's
		/// extension. Any exception yields false, including a UriFormatException from a malformed
		/// TeamToken, which the FormatException clause catches.
		/// </summary>
		public static async Task<bool> UploadProfile(string filepath, string profileName)
		{
			try
			{
				using Stream stream = File.OpenRead(filepath);

				CloudBlobContainer container = new CloudBlobContainer(new Uri(SharedPrefs.TeamToken));
				CloudBlockBlob blob = container.GetBlockBlobReference("Profile/" + profileName + ".jpg");
				await blob.UploadFromStreamAsync(stream);

				return true;
			}
			catch (FormatException e){
				return false;
			}
			catch (OperationCanceledException e) {
				return false;
			}
			catch (Exception e){
				return false;
			}
		}

		/// <summary>
		/// Returns false when the blob is absent, and true when it exists even if it held zero
		/// bytes, in which case no local file is written.
		/// </summary>
		public static Task<bool> DownloadProfile(string filename)
		{
			return Task.Run(async() =>
			{
				try
				{
					MemoryStream stream = new MemoryStream();

					CloudBlobContainer container = new CloudBlobContainer(new Uri(SharedPrefs.TeamToken));
					CloudBlockBlob blob = container.GetBlockBlobReference("Profile/" + filename + ".jpg");

					if (await blob.ExistsAsync())
					{
						await blob.DownloadToStreamAsync(stream);

						if (stream != null && stream.Length > 0)
						{
							string path = Util.ProfileDirectory(filename);

							// The old picture is deleted first so that FileMode.Create writes a
							// fresh file at Util.ProfileDirectory(filename).
							if (File.Exists(path))
							{
								File.Delete(path);
							}

							using (FileStream fileStream = new FileStream(path, FileMode.Create, FileAccess.ReadWrite))
							{
								stream.WriteTo(fileStream);

								fileStream.Close();
								stream.Close();
							}
						}

						return true;
					}
					else
						return false;
				}
				catch (AlleNia.Azure.AzureException)
				{
					return false;
				}
				catch (Exception ex)
				{
					return false;
				}
			});
		}

		public static async Task<bool> UploadFile(string filepath, string filename, string username, int id)
		{
			string version, platform;
			Version userVersion, appVersion;
			try
			{
				// The contact key is the name of the folder holding the file, so
				// ".../alice/pic.png" looks up the contact "alice".
				string dir = Path.GetFileName(Path.GetDirectoryName(filepath));

				Contact contact = SMDatabase.DataAccess.GetContact(dir);
				if (contact != null)
				{
					version = contact.Version;
					platform = contact.Platform;
				}
				else
				{
					Log.Debug("FileUpload", "Contact is null to get user version, downloading as Non-encrypted file...");

					// Without a contact there is no version to compare, so the file goes up
					// unencrypted.
					bool uploadStatus = await FileUpload(id, filepath, username, filename);
					if (!uploadStatus)
                    {
						await DataAccess.UpdateFileStatus(id, FileDownloadStatus.Failed);

						return false;
					}
					else
						return true;
				}

				// Example: a contact on platform "0" with version "2.1.0" is above "2.0.3" and
				// gets the encrypted branch, while "2.0.3" itself is not greater and is sent
				// plain.
				userVersion = new Version(version);
				if (platform == "0")
				{
					appVersion = new Version(andVersionName);
				}
				else
				{
					appVersion = new Version(iosVersionName);
				}

				if (userVersion > appVersion)
				{
					string directory = Path.GetDirectoryName(filepath);
					// The encrypted copy sits beside the source as "Encpt-{filename}". It is
					// uploaded under the plain filename, so the receiver fetches the same blob
					// name.
					Java.IO.File encryptionfile = new Java.IO.File(directory, "Encpt-" + filename);

					// Util.EncryptFile reports success with 1, and any other value takes the
					// failure branch.
					var encstatus = Util.EncryptFile(filepath, encryptionfile.AbsolutePath);

					if (encstatus == 1)
					{
						Log.Debug("FileEncryption", "File Encrypted Successfully...");

						bool uploadStatus = await FileUpload(id, encryptionfile.AbsolutePath, username, filename);
						if (!uploadStatus)
						{
							await DataAccess.UpdateFileStatus(id, FileDownloadStatus.Failed);

							return false;
						}
						else
						{
							// The temporary encrypted copy is removed only after FileUpload has
							// recorded its size in the history.
							if (encryptionfile.Exists())
								encryptionfile.Delete();

							return true;
						}
					}
					else
					{
						Log.Debug("FileEncryption", "File Encryption is Failed...");

						await DataAccess.UpdateFileStatus(id, FileDownloadStatus.Failed);

						if (encryptionfile.Exists())
							encryptionfile.Delete();

						return false;
					}				
				}
				else
				{
					Log.Debug("FileUpload", "Lower version, Uploading as Non-encrypted file...");

					bool uploadStatus = await FileUpload(id, filepath, username, filename);
					if (!uploadStatus)
					{
						await DataAccess.UpdateFileStatus(id, FileDownloadStatus.Failed);

						return false;
					}
					else
						return true;
				}	
			}
			catch (FormatException e)
			{
				return false;
			}
			catch (OperationCanceledException e)
			{
				return false;
			}
			catch (Exception e)
			{
				await DataAccess.UpdateFileStatus(id, FileDownloadStatus.Failed);

				return false;
			}
		}

		public static Task<bool> DownloadFile(string filename, string opponentUserName, int id)
		{
			return Task.Run(async () =>
			{
				string version, platform;
				Version userVersion, appVersion;
				try
				{
					CloudBlobContainer container = new CloudBlobContainer(new Uri(SharedPrefs.TeamToken));
					// Blobs live at "{user}/Sent/{filename}", the same layout FileUpload writes
					// under the sender's name.
					CloudBlockBlob blob = container.GetBlockBlobReference(opponentUserName + "/Sent/" + filename);
					string path = Util.LocalFileDirectory(opponentUserName, filename);

					Contact contact = SMDatabase.DataAccess.GetContact(opponentUserName);
					if (contact != null)
					{
						version = contact.Version;
						platform = contact.Platform;
					}
					else
					{
						Log.Debug("FileDownload", "Contact is null to get user version, downloading as Non-encrypted file...");

						bool downloadStatus = await FileDownload(id, opponentUserName, filename, path);
						if (!downloadStatus)
						{
							await DataAccess.UpdateFileStatus(id, FileDownloadStatus.Failed);

							return false;
						}
						else
							await DataAccess.UpdateFileStatus(id, FileDownloadStatus.Completed);

						return true;
					}

					userVersion = new Version(version);

					if (platform == "0")
					{
						appVersion = new Version(andVersionName);
					}
					else
					{
						appVersion = new Version(iosVersionName);
					}

					if (userVersion > appVersion)
					{
						// An encrypted blob is first saved as "Encpt-{filename}" and then
						// decrypted into the normal local path.
						string dpath = Util.LocalFileDirectory(opponentUserName, "Encpt-" + filename);

						bool downloadStatus = await FileDownload(id, opponentUserName, filename, dpath);
						if (!downloadStatus)
						{
							await DataAccess.UpdateFileStatus(id, FileDownloadStatus.Failed);

							Log.Debug("FileDownload", "Exception at File Downloading...");

							if (File.Exists(dpath))
								File.Delete(dpath);

							return false;
						}
						else
						{
							string decpath = Util.LocalFileDirectory(opponentUserName, filename);
							// Util.DecryptFile signals success with 1, after which the encrypted
							// download is deleted and the item is marked Completed.
							var decstatus = Util.DecryptFile(dpath, decpath);
							if (decstatus == 1)
							{
								await DataAccess.UpdateFileStatus(id, FileDownloadStatus.Completed);

								if (File.Exists(dpath))
									File.Delete(dpath);

								Log.Debug("FileDownload", "File Decrypted Successfully...");

								return true;
							}
							else
							{
								await DataAccess.UpdateFileStatus(id, FileDownloadStatus.Failed);

								// When decryption fails, the partial plain output is removed so it
								// is not taken for a valid file.
								if(File.Exists(decpath))
									File.Delete(decpath);

								Log.Debug("FileDownload", "File Decryption Failed...");

								return false;
							}
						}				
					}
					else
					{
						bool downloadStatus = await FileDownload(id, opponentUserName, filename, path);
						if (!downloadStatus)
						{
							await DataAccess.UpdateFileStatus(id, FileDownloadStatus.Failed);

							Log.Debug("FileDownload", "Exception at File Downloading...");

							return false;
						}
						else
						{
							await DataAccess.UpdateFileStatus(id, FileDownloadStatus.Completed);

							return true;
						}								
					}			
				}
				catch (AlleNia.Azure.AzureException)
				{
					return false;
				}
				catch (Exception ex)
				{
					await DataAccess.UpdateFileStatus(id, FileDownloadStatus.Failed);

					return false;
				}
			});
		}

		public static Task<string> GenerateSasToken()
		{
			return Task.Run(async () =>
			{
				if (mystorage == null)
					Open();

				cts = new CancellationTokenSource();
				// The policy window starts one minute in the past and runs ten years from now,
				// granting read, write, delete and list.
				await mystorage.SetAccessPolicyAsync(Container, "landatropolicy", DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow.AddYears(10),
													Access.Read | Access.Write | Access.Delete | Access.List);

				// The token is bound to the named policy rather than carrying its own expiry and
				// permissions.
				string token = mystorage.GetSharedAccessSignature(Container, "landatropolicy");

				return token;
			});
		}

		public static async Task<bool> FileUpload(int id, string filepath, string username, string filename)
		{
			DateTime startedOn = DateTime.Now;
			// The history entry uses the file's own name in the source folder. For an encrypted
			// upload of ".../Encpt-a.txt" with filename "a.txt", it records ".../a.txt".
			string localPath = Path.Combine(Path.GetDirectoryName(filepath), filename);
			try
			{
				CloudBlobContainer container = new CloudBlobContainer(new Uri(SharedPrefs.TeamToken));
				CloudBlockBlob blob = container.GetBlockBlobReference(username + "/Sent/" + filename);

				// Started is written before the stream opens, so a missing file still moves the
				// item to Failed in the catch.
				await DataAccess.UpdateFileStatus(id, FileDownloadStatus.Started);

				using (Stream stream = File.OpenRead(filepath))
				{
					long length = stream.Length;
					// The length is captured once because the progress callback needs a fixed
					// total. For example, 512 of 2048 bytes reports 25.
					await blob.UploadFromStreamAsync(stream, null, null, null, new Progress<StorageProgress>(p => RaiseProgress(id, p.BytesTransferred, length)), CancellationToken.None);
				}

				await DataAccess.UpdateFileStatus(id, FileDownloadStatus.Completed);
				// Forces a final 100 percent, since the last progress callback may not land
				// exactly on the total.
				RaiseProgress(id, 1, 1);

				Log.Debug("FileUpload", "File Uploaded Successfully...");
				AddTransfer(localPath, filepath, false, true, startedOn);

				return true;
			}
			catch (Exception e)
			{
				await DataAccess.UpdateFileStatus(id, FileDownloadStatus.Failed);
				AddTransfer(localPath, filepath, false, false, startedOn);

				return false;
			}		
		}

		public static async Task<bool> FileDownload(int id, string opponentUserName, string filename, string filePath)
		{
			DateTime startedOn = DateTime.Now;
			string localPath = Util.LocalFileDirectory(opponentUserName, filename);
			try
			{
				string blobName = opponentUserName + "/Sent/" + filename;
				var blob = GetCloudBlob(blobName, BlobType.BlockBlob);

				// Loads the blob properties so Properties.Length holds the real size when the
				// progress handler divides by it.
				await blob.FetchAttributesAsync();
				var context = new SingleTransferContext { ProgressHandler = new Progress<Microsoft.WindowsAzure.Storage.DataMovement.TransferStatus>(p => RaiseProgress(id, p.BytesTransferred, blob.Properties.Length)) };
				// The DataMovement library writes straight to filePath, which is the encrypted
				// temporary path when DownloadFile is decrypting.
				await TransferManager.DownloadAsync(blob, filePath, null, context);
				RaiseProgress(id, 1, 1);

				Log.Debug("FileDownload", "File Downloaded Successfully...");
				AddTransfer(localPath, filePath, true, true, startedOn);

				return true;
			}
			catch (Exception e)
			{
				await DataAccess.UpdateFileStatus(id, FileDownloadStatus.Failed);
				AddTransfer(localPath, filePath, true, false, startedOn);

				return false;
			}			
		}

		//Puts a transfer into the history of uploads or downloads: the file as the user knows it, the size of what travelled
		static void AddTransfer(string localPath, string transferredPath, bool isDownload, bool completed, DateTime startedOn)
		{
			// The size is taken from the file that travelled, such as the encrypted copy, and is 0
			// when that file does not exist, as after a failed download.
			long size = File.Exists(transferredPath) ? new FileInfo(transferredPath).Length : 0;
			// The history row is linked to the new file item through the id that AddFileItem
			// returns.
			int fileId = DataAccess.AddFileItem(new FileItem
			{
				Name = Path.GetFileName(localPath), FilePath = localPath, Parent = Path.GetDirectoryName(localPath),
				Extension = Path.GetExtension(localPath), FileSize = size, LastModifiedTime = DateTime.Now,
				Status = FileStatus.Local
			});
			DataAccess.AddTransferItems(new TransferHistory
			{
				FileId = fileId, IsDownload = isDownload, Status = completed ? TransferStatus.Completed : TransferStatus.Failed,
				StartedOn = startedOn, CompletedOn = DateTime.Now, CurrentSize = size
			});
		}

		//Tells the chat how far a transfer is, in percent
		static void RaiseProgress(int id, long done, long total)
		{
			// A zero or negative total raises nothing. Otherwise the integer division truncates,
			// so 999 of 1000 bytes reports 99.
			if (total > 0)
				FileProgressChanged?.Invoke(id, (int)(done * 100 / total));
		}

		public static CloudBlob GetCloudBlob(string blobName, BlobType blobType)
		{
			CloudBlobContainer container = new CloudBlobContainer(new Uri(SharedPrefs.TeamToken));

			switch (blobType)
			{
				case BlobType.BlockBlob:
					return container.GetBlockBlobReference(blobName);
				case BlobType.PageBlob:
					return container.GetPageBlobReference(blobName);
				case BlobType.AppendBlob:
					return container.GetAppendBlobReference(blobName);
				default:
					// Any BlobType outside the three handled cases is rejected with an
					// ArgumentException naming the blobType parameter.
					throw new ArgumentException(string.Format("Invalid blob type {0}", blobType.ToString()), "blobType");
			}
		}
	}
}
