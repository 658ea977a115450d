// Stand-in for ZXing.Net.Mobile (ZXing.Mobile.MobileBarcodeScanner): the camera scan is answered by an image file (the launcher's `pick PATH`), decoded with ZXing.Net on SkiaSharp pixels.
using System;
using System.Threading.Tasks;
using SkiaSharp;

namespace ZXing.Mobile
{
	public partial class MobileBarcodeScanner
	{
		static readonly object gate = new object();
		static MobileBarcodeScanner scanning;
		TaskCompletionSource<Result> pending;

		public MobileBarcodeScanner()
		{
		}

		public bool UseCustomOverlay { get; set; }

		public string TopText { get; set; }

		public string BottomText { get; set; }

		/// <summary>The scanner open on the screen (waiting for a picture), or null.</summary>
		public static MobileBarcodeScanner Scanning
		{
			get
			{
				lock (gate)
					return scanning;
			}
		}

		/// <summary>Opens the camera; the task ends with the barcode read from the picture, or null if the scan was cancelled.</summary>
		public Task<Result> Scan()
		{
			var tcs = new TaskCompletionSource<Result>(TaskCreationOptions.RunContinuationsAsynchronously);
			lock (gate)
			{
				scanning?.Finish(null);
				pending = tcs;
				scanning = this;
			}
			return tcs.Task;
		}

		/// <summary>Closes the camera: the scan ends with null (the back key).</summary>
		public void Cancel() => Finish(null);

		/// <summary>The camera sees the picture in the file: returns the text read, or null if it holds no barcode (the scanner then keeps looking).</summary>
		public static string AnswerPick(string path)
		{
			var scanner = Scanning ?? throw new InvalidOperationException("no scan is waiting");
			var result = Decode(path);
			if (result != null)
				scanner.Finish(result);
			return result?.Text;
		}

		void Finish(Result result)
		{
			TaskCompletionSource<Result> tcs;
			lock (gate)
			{
				tcs = pending;
				pending = null;
				if (scanning == this)
					scanning = null;
			}
			tcs?.TrySetResult(result);
		}

		/// <summary>Reads the barcode in an image file with ZXing, or null.</summary>
		public static Result Decode(string path)
		{
			using (var decoded = SKBitmap.Decode(path))
			{
				if (decoded == null)
					return null;
				using (var bgra = decoded.Copy(SKColorType.Bgra8888))
				{
					var source = new RGBLuminanceSource(bgra.Bytes, bgra.Width, bgra.Height, RGBLuminanceSource.BitmapFormat.BGRA32);
					var reader = new BarcodeReaderGeneric();
					reader.Options.TryHarder = true;
					return reader.Decode(source);
				}
			}
		}
	}
}
