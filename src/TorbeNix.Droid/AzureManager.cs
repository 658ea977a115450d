/*
 * Pages through the non-recursive listing of one virtual directory in the container whose URI is
 * stored in SharedPrefs.TeamToken. Each folder prefix or blob becomes a FileItem row marked Cloud
 * through SMDatabase, with names taken relative to dir.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.Storage.Blob;

namespace TorbeNix.Droid
{
	//The user's files in the team's blob container (the "enbox" drive of the file manager)
	public class AzureManager
	{
		public string RootDirectory
		{
			get { return SharedPrefs.UserName + "/"; }
		}

		//Lists the blobs and folders under dir into the FileItem table
		public async Task GetEnboxFiles(string dir)
		{
			var container = new CloudBlobContainer(new Uri(SharedPrefs.TeamToken));
			BlobContinuationToken token = null;
			// The loop runs again while the service returns a continuation token, so a large
			// directory arrives in several segments; a null token ends it.
			do
			{
				var segment = await container.ListBlobsSegmentedAsync(dir, false, BlobListingDetails.None, null, token, null, null);
				foreach (var item in segment.Results)
				{
					var file = new FileItem { Parent = dir, Status = FileStatus.Cloud };
					var folder = item as CloudBlobDirectory;
					if (folder != null)
					{
						// A folder prefix holds dir plus a trailing slash: for dir "bob/" and
						// prefix "bob/docs/", Name becomes "docs".
						file.Name = folder.Prefix.Substring(dir.Length).TrimEnd('/');
						file.FilePath = folder.Prefix;
						file.IsDirectory = true;
						file.Extension = "dir";
					}
					else
					{
						var blob = (CloudBlob)item;
						file.Name = blob.Name.Substring(dir.Length);
						file.FilePath = blob.Name;
						file.FileSize = blob.Properties.Length;
						file.LastModifiedTime = blob.Properties.LastModified.HasValue ? blob.Properties.LastModified.Value.LocalDateTime : DateTime.Now;
						file.Extension = Path.GetExtension(file.Name);
					}
					SMDatabase.DataAccess.AddFileItem(file);
				}
				token = segment.ContinuationToken;
			} while (token != null);
		}
	}
}
