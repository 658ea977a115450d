// Stand-in for Microsoft.WindowsAzure.Storage.DataMovement (TransferManager): hands each transfer on to the real blob client of WindowsAzure.Storage.
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.Storage.Core.Util;

namespace Microsoft.WindowsAzure.Storage.DataMovement
{
	public static class TransferManager
	{
		public static Task DownloadAsync(CloudBlob sourceBlob, string destPath) => DownloadAsync(sourceBlob, destPath, null, null);

		/// <summary>
		/// Ignores options, which in DataMovement set checks such as MD5 validation; progress
		/// passes on only BytesTransferred.
		/// </summary>
		public static Task DownloadAsync(CloudBlob sourceBlob, string destPath, DownloadOptions options, SingleTransferContext context)
		{
			var progress = context?.ProgressHandler == null ? null : new Progress<StorageProgress>(p => context.ProgressHandler.Report(new TransferStatus { BytesTransferred = p.BytesTransferred }));
			return sourceBlob.DownloadToFileAsync(destPath, System.IO.FileMode.Create, null, null, null, progress, CancellationToken.None);
		}
	}

	public class DownloadOptions
	{
	}

	public class SingleTransferContext
	{
		public IProgress<TransferStatus> ProgressHandler { get; set; }
	}

	public class TransferStatus
	{
		public long BytesTransferred { get; set; }
	}
}
