/*
 * Extension methods that hide blob-listing paging and casting: both ListBlobsAsync overloads pass
 * each returned continuation token into the next segmented request and gather every segment's
 * items into one list, while GetBlockBlobReferenceFromServerAsync asks the server for a blob
 * reference and narrows it to a block blob.
 */
using Microsoft.WindowsAzure.Storage.Blob;

namespace TorbeNix.Droid
{
    using System.Collections.Generic;
    using System.Threading.Tasks;

    internal static class AzureBlobExtentions
    {
        public static async Task<List<IListBlobItem>> ListBlobsAsync(this CloudBlobDirectory dir)
        {
            BlobContinuationToken continuationToken = null;
            List<IListBlobItem> results = new List<IListBlobItem>();
            // A null token starts the listing, and the loop stops only when the service returns no
            // token, so the list is complete only after every segment is read.
            do
            {
                BlobResultSegment response =
                    await dir.ListBlobsSegmentedAsync(continuationToken);
                continuationToken = response.ContinuationToken;
                results.AddRange(response.Results);
            } while (continuationToken != null);
            return results;
        }

        public static async Task<CloudBlockBlob> GetBlockBlobReferenceFromServerAsync(this CloudBlobContainer container, string blockBlobPath)
        {
            var result = await container.GetBlobReferenceFromServerAsync(blockBlobPath);
            // The as cast gives null, rather than throwing, when the blob exists but is not a
            // block blob.
            return result as CloudBlockBlob;
        }

        public static async Task<List<IListBlobItem>> ListBlobsAsync(this CloudBlobContainer container, string dirPath)
        {
            BlobContinuationToken continuationToken = null;
            // Builds the directory reference from dirPath, then pages through it the same way as
            // the directory overload.
            CloudBlobDirectory dir = container.GetDirectoryReference(dirPath);
            List<IListBlobItem> results = new List<IListBlobItem>();
            do
            {
                BlobResultSegment response =
                    await dir.ListBlobsSegmentedAsync(continuationToken);
                continuationToken = response.ContinuationToken;
                results.AddRange(response.Results);
            } while (continuationToken != null);
            return results;
        }
    }
}
