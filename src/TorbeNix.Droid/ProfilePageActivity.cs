/*
 * Shows the user's profile picture and lets them pick a new one from the gallery or the camera,
 * handing the chosen image to CropImage. The ViewFrom extra, read once in OnCreate, decides
 * whether back navigation returns to Settings or Dashboard or just finishes, and is passed on to
 * CropImage. The stored picture is found or downloaded on a background task and shown through
 * RunOnUiThread; an imagebitmap extra, when present, sets the image directly. Camera capture
 * writes to a file path kept in the uri field, which OnActivityResult reads back when the result
 * arrives.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Android.Views;
using Android.Widget;
using Java.IO;
using Android.Net;
using Android.Media;
using System;
using System.Threading.Tasks;
using System.IO;
using Android.Support.V7.App;
using Android.Content.PM;

namespace TorbeNix.Droid
{
    [Activity(ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize, Theme = "@style/ConversationTheme")]
    public class ProfilePageActivity : PinProtectedActivity
    {
        const int GALLERY = 0;
        const int CAMERA = 1;
        ImageView ivProfilePic ,ivBack, ivSelectPic, _emojiView, ivEdit, ivDone;
        Button btnSave;
        Android.Net.Uri uri;
        TextView tvtitle;
        string viewFrom;

        /// <summary>
        /// Settings and Dashboard are relaunched with ReorderToFront and ClearTop, so an existing
        /// instance is brought forward; any other ViewFrom value, including the "default" fallback,
        /// only finishes this activity. The ivBack click handler in OnCreate repeats the same three
        /// cases.
        /// </summary>
        public override void OnBackPressed()
        {
            if (viewFrom.Equals("Settings"))
            {
                Intent myIntent = new Intent(this, typeof(SettingsActivity));
                myIntent.SetFlags(ActivityFlags.ReorderToFront | ActivityFlags.NewTask | ActivityFlags.ClearTop);
                StartActivity(myIntent);
                Finish();
            }
            else if (viewFrom.Equals("Dashboard"))
            {
                Intent myIntent = new Intent(this, typeof(DashboardActivity));
                myIntent.SetFlags(ActivityFlags.ReorderToFront | ActivityFlags.NewTask | ActivityFlags.ClearTop);
                StartActivity(myIntent);
                Finish();
            }
            else
            {
                Finish();
            }
        }
        protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
            // The Secure window flag blocks screenshots and hides this screen's content in the
            // recent-apps preview.
            Window.SetFlags(WindowManagerFlags.Secure, WindowManagerFlags.Secure);
            SetContentView (Resource.Layout.activity_profile_page);

            SupportActionBar.Hide();
            // Falls back to "default" so the later Equals calls are never made on null.
            viewFrom = Intent.GetStringExtra("ViewFrom") ?? "default";

            ivBack = FindViewById<ImageView>(Resource.Id.ivHasBack);
            ivProfilePic = FindViewById<ImageView>(Resource.Id.ivProfileImg);
            ivSelectPic = FindViewById<ImageView>(Resource.Id.ivSelectPic);
            btnSave = FindViewById<Button>(Resource.Id.btnSaveProfile);
            tvtitle = FindViewById<TextView>(Resource.Id.tvTitle);
            tvtitle.Text = "Profile";
            tvtitle.SetTextColor(Color.White);
            btnSave.Visibility = ViewStates.Gone;

            // Starts the background lookup before the handlers are wired; it touches the views
            // only through RunOnUiThread.
            GetProfilePicture();
            ivBack.Click += ((sender, e) => {
                if (viewFrom.Equals("Settings"))
                {
                    Intent myIntent = new Intent(this, typeof(SettingsActivity));
                    myIntent.SetFlags(ActivityFlags.ReorderToFront | ActivityFlags.NewTask | ActivityFlags.ClearTop);
                    StartActivity(myIntent);
                    Finish();
                }
                else if (viewFrom.Equals("Dashboard"))
                {
                    Intent myIntent = new Intent(this, typeof(DashboardActivity));
                    myIntent.SetFlags(ActivityFlags.ReorderToFront | ActivityFlags.NewTask | ActivityFlags.ClearTop);
                    StartActivity(myIntent);
                    Finish();
                }
                else
                {
                    Finish();
                }
            });

            ivSelectPic.Click += ((s, e) => {
                SelectPictureAction();
            });

            // The imagebitmap extra carries a file path, not a bitmap. A loaded image is shown and
            // marks the profile as changed; a null result shows the platform gallery icon instead.
            if (Intent.Extras != null)
            {
                string imagePath  = Intent.GetStringExtra("imagebitmap");
                if (imagePath != null)
                {
                    Bitmap bmp = Util.GetProfileImage(imagePath, 200, 200);
                    if (bmp != null)
                    {
                        ivProfilePic.SetImageBitmap(bmp);
                        Util.ProfileChanged();
                    }
                    else
                    {
                        ivProfilePic.SetImageResource(Android.Resource.Drawable.IcMenuGallery);
                    }
                }
            }
        }


        /// <summary>
        /// Resolves the picture in order: the cached MyProfilePath, else the per-user file from
        /// ProfileDirectory if it exists on disk, else a download. Nothing is shown while
        /// VoiceUserName is null. Exceptions from the file or network work are caught and ignored,
        /// leaving the current image in place.
        /// </summary>
        void GetProfilePicture()
        {
            Task.Run(async () =>
            {
                try
                {
                    // The cached path is filled only when it is unset and the file already exists,
                    // so a missing file leads to the download branch below.
                    if (SharedPrefs.MyProfilePath == null)
                    {
                        if (SharedPrefs.VoiceUserName != null)
                        {
                            if (System.IO.File.Exists(Util.ProfileDirectory(SharedPrefs.VoiceUserName)))
                            {
                                SharedPrefs.MyProfilePath = Util.ProfileDirectory(SharedPrefs.VoiceUserName);
                            }
                        }
                    }

                    if (SharedPrefs.VoiceUserName != null)
                    {
                        if (SharedPrefs.MyProfilePath != null && System.IO.File.Exists(SharedPrefs.MyProfilePath))
                        {
                            RunOnUiThread(ShowStoredProfilePicture);
                        }
                        else
                        {
                            // The path is set before the UI callback is posted, because
                            // ShowDownloadedProfilePicture reads MyProfilePath when it runs.
                            if (await FileManager.DownloadProfile(SharedPrefs.VoiceUserName))
                            {
                                SharedPrefs.MyProfilePath = Util.ProfileDirectory(SharedPrefs.VoiceUserName);
                                RunOnUiThread(ShowDownloadedProfilePicture);
                                Util.ProfileChanged();
                            }
                        }
                    }
                }
                catch (System.OutOfMemoryException)
                {

                }
                catch (System.Exception)
                {

                }
            });
        }


        /// <summary>
        /// Gallery opens a GET_CONTENT chooser for any image type. Camera asks the capture app to
        /// write to the per-user camera path held in uri, so OnActivityResult reads the path from
        /// uri rather than from the result intent.
        /// </summary>
        void SelectPictureAction()
        {
            Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this);
            alert.SetTitle("Select picture");
            alert.SetMessage("Select Your Option to Choose Picture");
            alert.SetPositiveButton("Gallery", (senderAlert, args) =>
            {
                // Replaces the activity's own Intent property, so later GetStringExtra calls on
                // Intent no longer see the launch extras; viewFrom was already copied out in
                // OnCreate.
                Intent = new Intent();
                Intent.SetType("image/*");
                Intent.SetAction(Intent.ActionGetContent);
                StartActivityForResult(
                    Intent.CreateChooser(Intent, "Select Picture"), GALLERY);
            });
            alert.SetNegativeButton("Camera", (senderAlert, args) =>
            {
                Intent intent = new Intent(MediaStore.ActionImageCapture);
                uri = Android.Net.Uri.FromFile(new Java.IO.File(Util.GetCameraPath(SharedPrefs.VoiceUserName)));
                intent.PutExtra(MediaStore.ExtraOutput, uri);
                try
                {
                    StartActivityForResult(intent, CAMERA);
                }
                catch (Android.Content.ActivityNotFoundException ex)
                {
                    ex.PrintStackTrace();
                }
            });
            alert.SetCancelable(true);
            Dialog dialog = alert.Create();
            dialog.Show();
        }


        /// <summary>
        /// Returns a folder under the public Pictures directory, creating it and any missing parent
        /// folders first if it does not exist.
        /// </summary>
        public Java.IO.File createDirectoryForPictures() {
            Java.IO.File file = new Java.IO.File(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures), "PelneTra");
            if (!file.Exists())
            {
                file.Mkdirs();
            }
            return file;
        }

        /// <summary>
        /// Both branches set Util.AskPin to false. On success the request code picks the source:
        /// gallery passes the returned content URI as a string, camera passes the file path of uri
        /// set before launch. Either way CropImage gets the same ViewFrom value so navigation after
        /// cropping follows the same origin.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            if (resultCode == Result.Ok)
            {
                Util.AskPin = false;
                switch (requestCode)
                {
                    case GALLERY:
                        uri = data.Data;
                        Intent intent = new Intent(this, typeof(CropImage));
                        intent.PutExtra("image-path", uri.ToString());
                        intent.PutExtra("ViewFrom", viewFrom);
                        StartActivity(intent);
                        break;
                    case CAMERA:
                        Intent intent1 = new Intent(this, typeof(CropImage));
                        intent1.PutExtra("image-path", uri.Path);
                        intent1.PutExtra("ViewFrom", viewFrom);
                        StartActivity(intent1);
                        break;
                }
            }
            else
            {
                // On cancel or failure any partial camera file is deleted and
                // Util.DeleteLocalDirectory runs; exceptions here are ignored.
                Util.AskPin = false;
                try {
                    string tempCameraPath = Util.GetCameraPath(SharedPrefs.VoiceUserName);

                    if (System.IO.File.Exists(tempCameraPath))
                    {
                        System.IO.File.Delete(tempCameraPath);
                    }
                    Util.DeleteLocalDirectory();
                } catch (System.Exception) {           
                }
            }
        }

        /// <summary>
        /// Both display methods read MyProfilePath at the moment they run on the UI thread, so it
        /// must be set before they are posted.
        /// </summary>
        void ShowStoredProfilePicture() {
            ivProfilePic.SetImageURI(Android.Net.Uri.FromFile(new Java.IO.File(SharedPrefs.MyProfilePath)));
        }

        void ShowDownloadedProfilePicture() {
            ivProfilePic.SetImageURI(Android.Net.Uri.FromFile(new Java.IO.File(SharedPrefs.MyProfilePath)));
        }

        protected override void OnResume() {
            base.OnResume();
        }

    }
}
