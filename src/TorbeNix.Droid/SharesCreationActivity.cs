/*
 * Screen that takes an image from the camera, the gallery or a signature pad, normalizes it, runs
 * the native share routines on it and shows each stage in the image view. OnCreate wires the three
 * buttons and handles a signed bitmap passed in the intent. Camera results (request 1) and gallery
 * results (request 2) return through OnActivityResult. Every path ends in ImageProcess, which
 * rotates and stores the image, copies it into the Shares folder (setting the static DestPath),
 * calls createshares and joinshares there, displays the resulting .bmp files and finally navigates
 * on according to where the screen was opened from.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using AndroidHUD;
using Java.IO;
using Xamarin.Media;
using Path = System.IO.Path;
namespace TorbeNix.Droid
{
    /// <summary>
    /// Orientation and screen-size changes are handled by the activity itself, so a rotation does
    /// not recreate it or reset its fields.
    /// </summary>
    [Activity(Theme = "@style/Theme.AppCompat.Light.NoActionBar", ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation)]
    public class SharesCreationActivity : AppCompatActivity
    {
        ImageView camImageView, snapImageView;
        public LinearLayout camLayout, snapLayout;
        /// <summary>
        /// Set when a camera capture starts or a signed bitmap arrives; OnActivityResult needs it
        /// non-null to process request 1.
        /// </summary>
        private Android.Net.Uri mImageCaptureUri;
        private string navigationFrom;
        /// <summary>
        /// Static and written only by SharesDirectory. ImageProcess uses it as the folder for
        /// createshares, joinshares and the .bmp listings, so the copy step must run first.
        /// </summary>
        private static string DestPath;
        /// <summary>
        /// Destination of the copied image inside the Shares folder; it is passed to createshares.
        /// </summary>
        private string capImagePath;
        private ImageButton btnCamera, btnGallary, btnSign;
        private Android.Graphics.Bitmap singnedBitmap;

        /// <summary>
        /// Builds the Shares folder under the app's personal folder and creates it if absent. It
        /// then records that folder in DestPath and returns the full path for fileName. Any
        /// exception yields an empty string.
        /// </summary>
        public static string SharesDirectory(string fileName)
        {
            try
            {
                Java.IO.File dir;
                string sdPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "/Shares/";
                dir = new Java.IO.File(sdPath);
                if (!dir.Exists())
                {
                    dir.Mkdirs();
                }

                DestPath = sdPath;
                Java.IO.File file = new Java.IO.File(dir, fileName);
                return file.AbsolutePath;

            }
            catch (Exception ex)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Deletes the children depth-first, then the folder itself, and returns the result of that
        /// final Delete, so a missing path gives false. When ListFiles returns null, it returns
        /// true without deleting path. The results of the inner deletes are ignored.
        /// </summary>
        public static bool DeleteDirectory(Java.IO.File path)
        {
            if (path.Exists())
            {
                Java.IO.File[] files = path.ListFiles();
                if (files == null)
                {
                    return true;
                }
                for (int i = 0; i < files.Length; i++)
                {
                    if (files[i].IsDirectory)
                    {
                        DeleteDirectory(files[i]);
                    }
                    else
                    {
                        files[i].Delete();
                    }
                }
            }
            return (path.Delete());
        }

        public static int CalculateInSampleSize(BitmapFactory.Options options, int reqWidth, int reqHeight)
        {
            // Raw height and width of image
            float height = options.OutHeight;
            float width = options.OutWidth;
            double inSampleSize = 1D;

            // Starts from 1 and doubles while both halves stay above the request. For 4000x3000
            // with 350x350, the halves are 2000 and 1500. The loop passes at 1, 2 and 4 (500>350,
            // 375>350), then 250 fails at 8, so the result is 8.
            if (height > reqHeight || width > reqWidth)
            {
                int halfHeight = (int)(height / 2);
                int halfWidth = (int)(width / 2);

                // Calculate the largest inSampleSize value that is a power of 2 and keeps both
                // height and width larger than the requested height and width.
                while ((halfHeight / inSampleSize) > reqHeight
                        && (halfWidth / inSampleSize) > reqWidth)
                {
                    inSampleSize *= 2;
                }
            }

            return (int)inSampleSize;
        }

        /// <summary>
        /// Sleeps on a thread-pool thread, so awaiting it pauses the async UI code without blocking
        /// the UI thread.
        /// </summary>
        public System.Threading.Tasks.Task Wait(int time)
        {
            return System.Threading.Tasks.Task.Run(() => { System.Threading.Thread.Sleep(time); });
        }

        protected override async void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // The Secure flag keeps the window's content out of screenshots and non-secure
            // displays.
            this.Window.SetFlags(Android.Views.WindowManagerFlags.Secure, Android.Views.WindowManagerFlags.Secure);
            SetContentView(Resource.Layout.activity_share_create);

            // Bitmap sent by the signature screen; when present, it is saved to sharesPic.jpg and
            // processed at the end of this method.
            singnedBitmap = (Android.Graphics.Bitmap)Intent.GetParcelableExtra("signedBitmap");

            btnCamera = FindViewById<ImageButton>(Resource.Id.btn_camera);
            btnGallary = FindViewById<ImageButton>(Resource.Id.btn_gallary);
            btnSign = FindViewById<ImageButton>(Resource.Id.btn_sign);
            snapImageView = FindViewById<ImageView>(Resource.Id.snapImageView);
            camLayout = FindViewById<LinearLayout>(Resource.Id.camLayout);
            snapLayout = FindViewById<LinearLayout>(Resource.Id.snapLayout);

            // Falls back to "default" when the extra is missing. The value decides the final
            // navigation after the shares are generated.
            navigationFrom = Intent.GetStringExtra("Navigate From") ?? "default";

            TorbeNix.Droid.Util.set_hash_filepath(Manager.BasePath);

            btnCamera.Click += async (object sender, EventArgs e) =>
            {
                var mediaPicker = new MediaPicker(this);
                if (!mediaPicker.IsCameraAvailable)
                {
                    Toast.MakeText(this, "Camera is not available!", ToastLength.Short).Show();

                }
                else
                {
                    TakePhotoAction();
                }

            };

            btnGallary.Click += (object sender, EventArgs e) =>
            {
                Intent intent = new Intent();
                intent.SetType("image/*");
                intent.SetAction(Intent.ActionGetContent);
                // Request code 2 routes the picked image to the gallery branch of
                // OnActivityResult.
                StartActivityForResult(intent, 2);

            };

            btnSign.Click += (object sender, EventArgs e) =>
            {
                Intent myIntent = new Intent(this, typeof(SignaturePadActivity));
                // set the new task and clear flags
                myIntent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
                myIntent.PutExtra("Navigate From", navigationFrom);
                StartActivity(myIntent);

            };

            if (singnedBitmap != null)
            {
                // Uses the same fixed file name as the camera path, so each new image replaces the
                // previous one in that folder.
                mImageCaptureUri = Android.Net.Uri.FromFile(new Java.IO.File(CreateDirectoryForPictures(), String.Format("sharesPic.jpg", new object[0])));
                string uri = mImageCaptureUri.Path;
                TorbeNix.Droid.Util.StoreImage(singnedBitmap, uri);
                await ImageProcess(uri);
            }
        }

        /// <summary>
        /// Request 1 is the camera and request 2 the gallery; any other combination returns without
        /// action.
        /// </summary>
        protected override async void OnActivityResult(int requestCode, Android.App.Result resultCode, Intent data)
        {

            // A canceled pick or capture clears the local directory through the helper and stops.
            if (resultCode == Android.App.Result.Canceled)
            {
                TorbeNix.Droid.Util.DeleteLocalDirectory();
                return;
            }
            if (mImageCaptureUri != null && resultCode == Android.App.Result.Ok && requestCode == 1)
            {
                try
                {
                    Java.IO.File capturedFile = new Java.IO.File(mImageCaptureUri.ToString());
                    string capturedPath = capturedFile.AbsolutePath;
                    capturedPath = capturedPath.Substring(6);

                    await ImageProcess(capturedPath);
                }
                catch (Exception ex)
                {
                    ex.ToString();
                }
            }
            else
            {
                if (data != null && data.Data != null && requestCode == 2)
                {
                    var path = TorbeNix.Droid.Util.GetRealPath(this, data.Data);
                    try
                    {
                        // FileSizeCal returns true when the file is too large; in that case only a
                        // toast is shown.
                        bool fileSizeExceeds = TorbeNix.Droid.Util.FileSizeCal(path);
                        if (!fileSizeExceeds)
                        {
                            var extension = path.Substring(path.LastIndexOf("."));
                            var targetPath = Android.Net.Uri.FromFile(CreateDirectoryForPictures());
                            string fileName = System.IO.Path.GetFileName(path);
                            string destFile = System.IO.Path.Combine(targetPath.Path, fileName);
                            // File.Copy without overwrite throws when the name already exists in
                            // the folder. The catch below takes that exception, and no processing
                            // happens.
                            System.IO.File.Copy(path, destFile);
                            await ImageProcess(destFile);
                        }
                        else
                        {
                            Toast.MakeText(this, "File size exceeds the limitation of 64MB", ToastLength.Short).Show();
                        }
                    }
                    catch (Exception ex)
                    {
                        ex.ToString();
                    }
                }
                else
                {
                    return;
                }

            }
        }

        protected override void OnResume()
        {
            base.OnResume();
        }

        /// <summary>
        /// The work is posted to the UI thread from inside Task.Run, so the returned task finishes
        /// once the post is made, not when processing ends. The async lambda awaits Wait between
        /// stages, which keeps the UI responsive while the HUD messages change.
        /// </summary>
        private Task ImageProcess(string path)
        {
            return Task.Run(() =>
            {
                RunOnUiThread(async () =>
                {
                    AndroidHUD.AndHUD.Shared.Show(this, "Processing Image...", -1, MaskType.Clear);

                    // Loads the image at up to 350x350 before rotating it.
                    Android.Graphics.Bitmap bmp = TorbeNix.Droid.Util.GetProfileImage(path, 350, 350);

                    Android.Graphics.Matrix mtx = new Android.Graphics.Matrix();

                    int rotation = 0;
                    try
                    {
                        ExifInterface exif = new ExifInterface(path);
                        // The EXIF orientation maps to 90, 180 or 270 degrees; any other value, or
                        // EXIF that cannot be read, leaves rotation at 0.
                        int rotationAmount = exif.GetAttributeInt(ExifInterface.TagOrientation, (int)Android.Media.Orientation.Normal);

                        switch (rotationAmount)
                        {
                            case (int)Android.Media.Orientation.Rotate90:
                                rotation = 90;
                                break;
                            case (int)Android.Media.Orientation.Rotate180:
                                rotation = 180;
                                break;
                            case (int)Android.Media.Orientation.Rotate270:
                                rotation = 270;
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        ex.ToString();
                    }

                    // With no EXIF rotation, a landscape bitmap is turned 90 degrees, so a 350x262
                    // image becomes 262x350. Otherwise the EXIF angle is applied.
                    if (rotation == 0 && bmp.Width > bmp.Height)
                    {

                        mtx.PostRotate(90);
                    }
                    else
                    {

                        mtx.PostRotate(rotation);
                    }
                    bmp = Android.Graphics.Bitmap.CreateBitmap(bmp, 0, 0, bmp.Width, bmp.Height, mtx, true);

                    // The rotated image overwrites the source file, so the copy below carries the
                    // corrected orientation.
                    TorbeNix.Droid.Util.StoreImage(bmp, path);

                    // Preview only: the 250x250 version is shown, not stored.
                    bmp = Android.Graphics.Bitmap.CreateScaledBitmap(bmp, 250, 250, true);
                    camLayout.Visibility = ViewStates.Gone;
                    snapLayout.Visibility = ViewStates.Visible;
                    snapImageView.SetImageBitmap(bmp);

                    if (path != null && bmp != null)
                    {
                        try
                        {
                            string fileName = System.IO.Path.GetFileName(path);
                            // This call also sets DestPath, which every later step depends on.
                            string destFile = SharesCreationActivity.SharesDirectory(fileName);
                            capImagePath = destFile;
                            if (System.IO.File.Exists(destFile))
                            {
                                System.IO.File.Delete(destFile);
                            }
                            System.IO.File.Copy(path, destFile);
                            // The helper's local directory is cleared once the copy exists in
                            // Shares.
                            TorbeNix.Droid.Util.DeleteLocalDirectory();

                        }
                        catch (System.IO.FileNotFoundException ee)
                        {
                            Toast.MakeText(this, "Unable to found the file", ToastLength.Short).Show();
                            Finish();
                        }
                        catch (Exception ex)
                        {
                            ex.ToString();
                        }
                    }

                    await Wait(2000);
                    // createshares works on DestPath and the copied image. A nonzero result shows
                    // an error and returns the layouts to the capture view.
                    int shareRes = TorbeNix.Droid.Util.createshares(DestPath, capImagePath);
                    if (shareRes != 0)
                    {
                        AndroidHUD.AndHUD.Shared.ShowErrorWithStatus(this, "Unable to generate SecureShares", MaskType.Clear, TimeSpan.FromSeconds(2));
                        snapLayout.Visibility = ViewStates.Gone;
                        camLayout.Visibility = ViewStates.Visible;
                        return;
                    }

                    if (shareRes == 0)
                    {
                        // Files are sorted by full path, which orders them by name; the three
                        // displays below need at least three .bmp files there.
                        string[] shareFiles = Directory.GetFiles(DestPath, "*.bmp").OrderBy(p => p).ToArray();
                        Android.Graphics.Bitmap imgbmp1 = TorbeNix.Droid.Util.GetProfileImage(shareFiles[0], 350, 350);

                        RunOnUiThread(() =>
                        {
                            snapImageView.SetImageBitmap(imgbmp1);
                        });

                        AndroidHUD.AndHUD.Shared.Show(this, "Generating SecureShares®", -1, MaskType.Clear);
                        await Wait(2000);
                        Android.Graphics.Bitmap imgbmp2 = TorbeNix.Droid.Util.GetProfileImage(shareFiles[1], 350, 350);

                        RunOnUiThread(() =>
                        {
                            snapImageView.SetImageBitmap(imgbmp2);
                        });
                        AndroidHUD.AndHUD.Shared.Show(this, "SecureShare®1 Generated", -1, MaskType.Clear);
                        await Wait(2000);
                        Android.Graphics.Bitmap imgbmp3 = TorbeNix.Droid.Util.GetProfileImage(shareFiles[2], 350, 350);

                        RunOnUiThread(() =>
                        {
                            snapImageView.SetImageBitmap(imgbmp3);
                        });
                        AndroidHUD.AndHUD.Shared.Show(this, "SecureShare®2 Generated", -1, MaskType.Clear);
                        await Wait(2000);

                        AndroidHUD.AndHUD.Shared.Show(this, "Joining SecureShares®", -1, MaskType.Clear);

                    }
                    await Wait(2000);
                    // joinshares runs on the same folder. The display reads the sixth sorted .bmp,
                    // so a successful join must leave at least six.
                    int ret = TorbeNix.Droid.Util.joinshares(DestPath);
                    if (ret == 0)
                    {
                        string[] shareFiles = Directory.GetFiles(DestPath, "*.bmp").OrderBy(p => p).ToArray();
                        Android.Graphics.Bitmap imgbmp = TorbeNix.Droid.Util.GetProfileImage(shareFiles[5], 350, 350);
                        if (imgbmp != null)
                        {
                            RunOnUiThread(() =>
                            {
                                snapImageView.SetImageBitmap(imgbmp);
                                AndroidHUD.AndHUD.Shared.Dismiss(this);
                            });
                        };
                    }
                    else
                    {
                        AndroidHUD.AndHUD.Shared.ShowErrorWithStatus(this, "Unable to join SecureShares", MaskType.Clear, TimeSpan.FromSeconds(2));
                        snapLayout.Visibility = ViewStates.Gone;
                        camLayout.Visibility = ViewStates.Visible;
                        return;
                    }

                    // The callback runs after the success HUD. When the screen was opened from the
                    // dashboard, it returns there. Otherwise it marks the shares as generated,
                    // starts the background service if it is not ready, and opens the backup
                    // screen with the bytes of the first sorted .bmp in a fresh task.
                    AndroidHUD.AndHUD.Shared.ShowSuccessWithStatus(this, "SecureShares Successfully Generated.", MaskType.Clear, null, () =>
                    {
                        AndroidHUD.AndHUD.Shared.Dismiss(this);

                        if (navigationFrom.Equals("Dashboard"))
                        {
                            Intent intent = new Intent(this, typeof(DashboardActivity));
                            StartActivity(intent);
                            Finish();
                        }
                        else
                        {
                            SharedPrefs.SharesGenerated = true;
                            if (!BackgroundService.IsReady)
                            {
                                StartService(new Intent("android.intent.action.MAIN").SetClass(this, typeof(BackgroundService)));
                            }

                            Intent intent = new Intent(this, typeof(BackUpActivity));
                            intent.PutExtra("sharedata", System.IO.File.ReadAllBytes(Directory.GetFiles(DestPath, "*.bmp").OrderBy(p => p).First()));
                            intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
                            StartActivity(intent);
                            Finish();
                        }
                    });

                });
            });
        }


        /// <summary>
        /// Fixed folder under external storage shared by the camera, gallery and signature paths;
        /// on any exception, a File with an empty path is returned.
        /// </summary>
        private Java.IO.File CreateDirectoryForPictures()
        {
            try
            {
                Java.IO.File file = new Java.IO.File(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, "/StealthMSTR/Shares/");
                if (!file.Exists())
                {
                    file.Mkdirs();
                }
                return file;
            }
            catch (Exception ex)
            {
                ex.ToString();
                return new Java.IO.File(string.Empty);
            }
        }

        private void TakePhotoAction()
        {
            Intent intent = new Intent(Android.Provider.MediaStore.ActionImageCapture);
            mImageCaptureUri = Android.Net.Uri.FromFile(new Java.IO.File(CreateDirectoryForPictures(), String.Format("sharesPic.jpg", new object[0])));
            // The output extra tells the camera app to write the full image to mImageCaptureUri;
            // request code 1 selects the camera branch of OnActivityResult.
            intent.PutExtra("output", mImageCaptureUri);

            try
            {
                StartActivityForResult(intent, 1);
            }
            catch (Android.Content.ActivityNotFoundException e)
            {
                e.PrintStackTrace();
            }
        }

        /// <summary>
        /// Draws the bitmap through a zero-saturation color matrix onto a new ARGB_8888 bitmap of
        /// the same size, producing a grayscale copy on a pool thread.
        /// </summary>
        Task<Bitmap> ConvertToMonochrome(Bitmap img)
        {
            return Task.Run(() =>
            {
                Android.Graphics.Bitmap outputBitmap =
     Android.Graphics.Bitmap.CreateBitmap(img.Width, img.Height,
     Android.Graphics.Bitmap.Config.Argb8888);
                var canvas = new Android.Graphics.Canvas(outputBitmap);
                var colorMatrix = new Android.Graphics.ColorMatrix();
                colorMatrix.SetSaturation(0);
                var paint = new Android.Graphics.Paint();
                paint.SetColorFilter(new Android.Graphics.ColorMatrixColorFilter(colorMatrix));
                canvas.DrawBitmap(img, 0, 0, paint);

                return outputBitmap;
            });

        }



    }
}
