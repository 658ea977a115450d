/*
 * Shows a chat file full screen. OnCreate reads filename, contact and Type from the intent and
 * resolves the file in the contact's local folder. If the file is missing, it shows a toast and
 * closes. Otherwise it loads the file as an image when Type is present, or plays it in the
 * VideoView with media controls. The window is flagged secure. OnPause pauses a showing video, and
 * Up finishes the activity.
 */
using System;
using System.IO;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Square.Picasso;

namespace TorbeNix.Droid
{
    /// <summary>
    /// An image or video of a chat, full screen: image when "Type" is given, video otherwise.
    /// </summary>
    [Activity(Label = "File", Theme = "@style/ConversationTheme", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class FileFullViewActivity : PinProtectedActivity
    {
        ImageView ivimage;
        VideoView vvvideo;
        TextView tvfilename;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Window.SetFlags(WindowManagerFlags.Secure, WindowManagerFlags.Secure);
            SetContentView(Resource.Layout.FileView);
            ivimage = FindViewById<ImageView>(Resource.Id.ivFullImage);
            vvvideo = FindViewById<VideoView>(Resource.Id.vvFullVideo);
            tvfilename = FindViewById<TextView>(Resource.Id.tvFullFileName);

            // Missing extras become empty strings, so a path is still built and an absent file
            // ends at the not-found check.
            var filename = Intent.GetStringExtra("filename") ?? string.Empty;
            var contact = Intent.GetStringExtra("selcontactname") ?? string.Empty;
            // Only presence matters: any value, even an empty one, selects the image branch.
            var type = Intent.GetStringExtra("Type");
            // own and received files of a chat are both kept in the contact's media folder
            var path = Util.LocalFileDirectory(contact, filename);
            tvfilename.Text = filename;
            if (SupportActionBar != null)
            {
                SupportActionBar.Title = filename;
                SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            }

            if (!File.Exists(path))
            {
                Toast.MakeText(this, "File not found", ToastLength.Short).Show();
                Finish();
                return;
            }
            if (type != null)
            {
                vvvideo.Visibility = ViewStates.Gone;
                ivimage.Visibility = ViewStates.Visible;
                // If the image cannot be loaded, the no-photos drawable is shown instead.
                Picasso.With(this).Load(new Java.IO.File(path)).Error(Resource.Drawable.ic_nophotos_tb).Into(ivimage);
            }
            else
            {
                ivimage.Visibility = ViewStates.Gone;
                vvvideo.Visibility = ViewStates.Visible;
                vvvideo.SetMediaController(new MediaController(this));
                vvvideo.SetVideoPath(path);
                vvvideo.RequestFocus();
                vvvideo.Start();
            }
        }

        protected override void OnPause()
        {
            // Only the video mode has anything to pause; in image mode the video view is gone and
            // this is skipped.
            if (vvvideo != null && vvvideo.Visibility == ViewStates.Visible)
                vvvideo.Pause();
            base.OnPause();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                Finish();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }
    }
}
