/*
 * Renders text as a coral 200×200 QR code bitmap with the highest error-correction level, saves it
 * as a PNG on external storage, and decodes QR images back into text. GenerateQR and
 * GenerateAccountQR both build the bitmap with GenerateCustomQR off the UI thread and pass it to
 * Util.StoreImage. They return the saved path, or an empty string when storing fails. GetFilePath
 * supplies the folder-based path used for account codes. ReadQRImage goes the other way, turning
 * an image file back into its text.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ZXing.Mobile;
using Android.Graphics;
using Android.Provider;
using Java.IO;
using Environment = Android.OS.Environment;
using Uri = Android.Net.Uri;

namespace TorbeNix.Droid
{
    public class QRGeneration
    {
        public static async Task<string> GenerateQR(string content)
        {
            var qrcode = await GenerateCustomQR(content);
            // The backup code is always written to the same file at the root of external storage,
            // so every call targets one fixed path.
            var filename = Environment.ExternalStorageDirectory.Path + "/BackupQR.png";

            if (Util.StoreImage(qrcode, filename))
            {
                return filename;
            }
            return string.Empty;
        }

        public static async Task<string> GenerateAccountQR(object obj, string Pwd, string name)
        {
            var Unikid = obj.ToString();
            // Builds a comma-separated payload that starts with "0,Acc,". For example, id "AB12"
            // and name "Ann" give "0,Acc,AB12,Ann,". PadRight then fills this with '%' up to 64
            // characters, and a payload that is already 64 or longer is left as it is.
            var AccConent = "0,Acc," + Unikid + "," + name + ",";
            AccConent = AccConent.PadRight(64, '%');
            var qrcode = await GenerateCustomQR(AccConent);
            var acFilename = "MyAccountQR";
            var filepath = GetFilePath(acFilename);
            if (Util.StoreImage(qrcode, filepath))
            {
                return filepath;
            }
            return string.Empty;
        }

        public static string GetFilePath(string fileName)
        {
            try
            {
                // Makes sure a StealthMSTR folder exists under external storage. Any exception
                // while creating the folder or building the path yields an empty string instead of
                // a path.
                var fpath = new Java.IO.File(Environment.ExternalStorageDirectory.AbsolutePath,
                 "/StealthMSTR/");
                if (!fpath.Exists())
                {
                    fpath.Mkdirs();
                }
                var extFilename = new Java.IO.File(fpath, fileName + ".png");
                return extFilename.AbsolutePath;
            }
            catch (Exception ex)
            {
                return string.Empty;
            }
        }

        private static Task<Bitmap> GenerateCustomQR(object content)
        {
            return Task.Run(() =>
            {
                // Only the size, margin and colour fields are set here, and they are then copied
                // onto the ZXing writer and renderer. A margin of 0 leaves no quiet zone around
                // the code.
                var encodingOptions = new EncodingOptions
                {
                    Height = 200,
                    Width = 200,
                    Margin = 0,
                    Color = Android.Graphics.Color.Coral
                };
                var ecodeText = content.ToString();
                var renderer = new BitmapRenderer();
                renderer.Foreground = encodingOptions.Color;
                var writer = new BarcodeWriter
                {
                    Format = ZXing.BarcodeFormat.QR_CODE,

                };
                writer.Options.Height = encodingOptions.Height;
                writer.Options.Width = encodingOptions.Width;
                writer.Options.Margin = encodingOptions.Margin;
                // Level H is the highest QR error-correction level, so the code can still be read
                // when part of it is damaged or covered.
                writer.Options.Hints.Add(ZXing.EncodeHintType.ERROR_CORRECTION, ZXing.QrCode.Internal.ErrorCorrectionLevel.H);
                writer.Renderer = renderer;
                return writer.Write(ecodeText);
            });

        }

        /// <summary>
        /// decode QR code images
        /// </summary>
        /// <returns>decoded text.</returns>
        /// <param name="filePath">Filepath.</param>
        public static Task<object> ReadQRImage(string filePath)
        {
            return Task.Run(async () =>
            {
                // DecodeFileAsync yields null for a file it cannot read. The exception on
                // bMap.Width is then caught below, so the method returns an empty string rather
                // than throwing.
                var bMap = await BitmapFactory.DecodeFileAsync(filePath);
                object strResult = null;
                try
                {
                    int[] intArray = new int[bMap.Width * bMap.Height];
                    //copy pixel data from the Bitmap into the 'intArray' array
                    bMap.GetPixels(intArray, 0, bMap.Width, 0, 0, bMap.Width, bMap.Height);

                    //Based on Lumenance
                    byte[] byteArray = new byte[intArray.Length * 4];
                    // Android stores each pixel as an int 0xAARRGGBB. Copied byte by byte on a
                    // little-endian device, it becomes B, G, R, A, which matches the BGRA32 format
                    // declared next. A 200×200 image gives 40,000 ints and 160,000 bytes.
                    System.Buffer.BlockCopy(intArray, 0, byteArray, 0, byteArray.Length);
                    //Convert Byte Array to LuminanceSource - BYTE ARRAY NEEDS TO BE CONVERTED TO BGRA32 FORMAT
                    ZXing.LuminanceSource source = new ZXing.RGBLuminanceSource(byteArray, bMap.Width, bMap.Height, ZXing.RGBLuminanceSource.BitmapFormat.BGRA32);

                    //Declare a Binary Bitmap that defines a 'hybrid binarizater'
                    ZXing.BinaryBitmap binarymap = new ZXing.BinaryBitmap(new ZXing.Common.HybridBinarizer(source));

                    //Declare a reader class and decode
                    ZXing.MultiFormatReader reader = new ZXing.MultiFormatReader();

                    //Finally, get the result by passing the Binary Bitmap to the reader
                    ZXing.Result result = reader.decode(binarymap);

                    //.Text property contains the decoded text
                    strResult = result.Text;

                }
                catch (Exception ex)
                {
                    // Any failure, including an image with no readable code, ends here, so callers
                    // get an empty string for "nothing decoded".
                    strResult = string.Empty;
                }
                return strResult;
            });
        }
    }
}
