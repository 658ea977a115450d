/*
 * Loads the picture named by the "image-path" extra, first turning content: and file: URIs into a
 * file path. It crops the centered square at 400×400 and shows it. Save runs SaveProfile as a
 * background job, which writes the cropped bitmap, records its path, waits for the upload and
 * reopens ProfilePageActivity; Cancel only finishes.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace TorbeNix.Droid
{
    /// <summary>
    /// Crops the picked picture (ProfilePageActivity, "image-path") to the centered square and stores it as the user's profile picture.
    /// </summary>
    [Activity(Label = "Crop image", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class CropImage : MonitoredActivity
    {
        const int ProfileSize = 400;
        ImageView ivcrop;
        Button btnsave, btncancel;
        Bitmap cropped;
        string viewFrom;
        readonly Handler mHandler = new Handler();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The Secure flag keeps the picture out of screenshots and the recent-apps thumbnail.
            Window.SetFlags(WindowManagerFlags.Secure, WindowManagerFlags.Secure);
            SetContentView(Resource.Layout.CropImage);
            ivcrop = FindViewById<ImageView>(Resource.Id.ivCropImage);
            btnsave = FindViewById<Button>(Resource.Id.btnCropSave);
            btncancel = FindViewById<Button>(Resource.Id.btnCropCancel);
            // The value is only handed on to ProfilePageActivity after saving; "default" is used
            // when the extra is missing.
            viewFrom = Intent.GetStringExtra("ViewFrom") ?? "default";

            var imagePath = Intent.GetStringExtra("image-path");
            if (imagePath != null && (imagePath.StartsWith("content:") || imagePath.StartsWith("file:")))
                imagePath = Util.GetRealPath(this, Android.Net.Uri.Parse(imagePath));
            Bitmap source = string.IsNullOrEmpty(imagePath) ? null : BitmapFactory.DecodeFile(imagePath);
            // A missing path or an unreadable file leaves source null, so the activity closes with
            // a toast instead of cropping.
            if (source == null)
            {
                Toast.MakeText(this, "Unable to open the picture", ToastLength.Short).Show();
                Finish();
                return;
            }
            cropped = CropSquare(source, ProfileSize);
            ivcrop.SetImageBitmap(cropped);

            btncancel.Click += (sender, e) => Finish();
            btnsave.Click += (sender, e) =>
            {
                // Disabling the button stops a second tap from starting a second save; SaveProfile
                // turns it back on only when the file was not written.
                btnsave.Enabled = false;
                BackgroundJob.StartBackgroundJob(this, null, "Saving image...", SaveProfile, mHandler);
            };
        }

        /// <summary>The centered square of the bitmap, scaled to size×size.</summary>
        public static Bitmap CropSquare(Bitmap source, int size)
        {
            // For a 1200×800 picture, side is 800 and the square starts at x=200, y=0, then is
            // scaled to 400×400; scaling is skipped when side already equals size.
            int side = Math.Min(source.Width, source.Height);
            var square = Bitmap.CreateBitmap(source, (source.Width - side) / 2, (source.Height - side) / 2, side, side, null, false);
            return side == size ? square : Bitmap.CreateScaledBitmap(square, size, size, true);
        }

        /// <summary>Runs on the background job: stores the profile file, uploads it for the peers, then returns to the profile page.</summary>
        void SaveProfile()
        {
            // VoiceUserName names the profile file when it is set, otherwise the login name does.
            var user = SharedPrefs.VoiceUserName ?? SharedPrefs.UserName;
            var path = Util.ProfileDirectory(user);
            Util.StoreImage(cropped, path);
            // The existence of the file is the only success check after StoreImage; on failure the
            // UI thread re-enables Save.
            if (!System.IO.File.Exists(path))
            {
                RunOnUiThread(() =>
                {
                    btnsave.Enabled = true;
                    Toast.MakeText(this, "Unable to save the picture", ToastLength.Short).Show();
                });
                return;
            }
            SharedPrefs.MyProfilePath = path;
            // Wait blocks this background thread until the upload task ends, so the profile page
            // opens only afterwards.
            FileManager.UploadProfile(path, user).Wait();
            RunOnUiThread(() =>
            {
                var intent = new Intent(this, typeof(ProfilePageActivity));
                intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
                intent.PutExtra("imagebitmap", path);
                intent.PutExtra("ViewFrom", viewFrom);
                StartActivity(intent);
                Finish();
            });
        }
    }
}
