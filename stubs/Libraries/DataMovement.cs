// Stand-in for Microsoft.WindowsAzure.Storage.DataMovement (TransferManager): hands each transfer on to the real blob client of WindowsAzure.Storage.
using System.Threading.Tasks;
using Microsoft.WindowsAzure.Storage.Blob;

namespace Microsoft.WindowsAzure.Storage.DataMovement
{
	public static class TransferManager
	{
		public static Task DownloadAsync(CloudBlob sourceBlob, string destPath) => sourceBlob.DownloadToFileAsync(destPath, System.IO.FileMode.Create);
	}
}
