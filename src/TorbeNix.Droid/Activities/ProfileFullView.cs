/*
 * Shows a contact's profile picture full screen with a secure window. The title is the saved
 * contact name for UserName, or UserName itself when none is saved. The picture comes from the
 * profilefilepath extra when that file exists, otherwise from the contact's profile directory
 * path, otherwise it is the default contact drawable.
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
    /// A contact's profile picture, full size (from the contacts list and the conversation title).
    /// </summary>
    [Activity(Label = "Profile", Theme = "@style/ConversationTheme", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class ProfileFullView : PinProtectedActivity
    {
        ImageView ivprofile;
        TextView tvname;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Window.SetFlags(WindowManagerFlags.Secure, WindowManagerFlags.Secure);
            SetContentView(Resource.Layout.ProfileFullView);
            ivprofile = FindViewById<ImageView>(Resource.Id.ivProfileFull);
            tvname = FindViewById<TextView>(Resource.Id.tvProfileFullName);

            var userName = Intent.GetStringExtra("UserName") ?? string.Empty;
            var filepath = Intent.GetStringExtra("profilefilepath");
            var name = SMDatabase.DataAccess.GetContactName(userName);
            // Falls back to the raw user name when the contact has no saved name.
            tvname.Text = string.IsNullOrEmpty(name) ? userName : name;
            if (SupportActionBar != null)
            {
                SupportActionBar.Title = tvname.Text;
                SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            }

            // A missing or stale extra path falls back to the stored profile location for that
            // user.
            if (string.IsNullOrEmpty(filepath) || !File.Exists(filepath))
                filepath = Util.ProfileDirectory(userName);
            // If the file exists but cannot be loaded, Picasso shows defaultContact too.
            if (File.Exists(filepath))
                Picasso.With(this).Load(new Java.IO.File(filepath)).Error(Resource.Drawable.defaultContact).Into(ivprofile);
            else
                ivprofile.SetImageResource(Resource.Drawable.defaultContact);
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
