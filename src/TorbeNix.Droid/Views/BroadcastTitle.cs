/*
 * This is the first step of creating a broadcast list: the user types a title of at most 25
 * characters while a counter shows how many remain. NEXT checks that the title is non-blank and
 * not already used, then opens BroadcastActivity with it. The title is kept in a static field and
 * restored when this screen is reopened from BroadcastActivity. Leaving by Back or Up clears the
 * static selected-name lists held by ContactsFragment and ContactsAdapter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Views.Animations;
using Android.Net;
using Android.Content.PM;
using TorbeNix;
using System.Net.Http;
using Android.Graphics;
using Android.Support.V7.App;
using Java.IO;
using Android.Provider;
using Object = Java.Lang.Object;
using com.welnevex.emojicon;
using Android.Text;

namespace TorbeNix.Droid
{
    [Activity(Label = "BroadcastTitle" ,Theme="@style/ConversationTheme")]
    public class BroadcastTitle:PinProtectedActivity
    {
        EmojiconEditText _edbroadcasttitle;
        /// <summary>
        /// Static, so the last submitted title outlives this activity instance.
        /// </summary>
        private static string broadcasttitle = string.Empty;
        /// <summary>
        /// Public and static; BroadcastDetailedActivity deletes through it whenever it is not null.
        /// </summary>
        public static  Distribution distribution;
        private View _customview;
        private Button btn_next;
        private TextView tv_maxlength;
        public ImageView _imgback;
        private string _broadcastTilte;
        private string _viewopenedfrom;
        public bool IsSoftKeyboardDisplayed;
        public int titlelimit = 25;
        /// <summary>
        /// Set after a duplicate-title error turns the text red, so that the next edit restores
        /// black.
        /// </summary>
        bool textcolorchanged;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            this.Window.SetFlags(WindowManagerFlags.Secure, WindowManagerFlags.Secure);// to dismiss screenshot of an activity
            _viewopenedfrom = Intent.GetStringExtra("ViewOpenedFrom") ?? "default";
            _broadcastTilte = Intent.GetStringExtra("BroadcastTilte") ?? "default";
            SetContentView(Resource.Layout.broadcast_title);
            _edbroadcasttitle = FindViewById<EmojiconEditText>(Resource.Id.Broadcasttitle);
            tv_maxlength = FindViewById<TextView>(Resource.Id.tv_maxlength2);
            Window.SetSoftInputMode(SoftInput.StateVisible);
            _edbroadcasttitle.TextChanged += (object sender, Android.Text.TextChangedEventArgs e) =>
            {
                if (textcolorchanged)
                {
                    _edbroadcasttitle.SetTextColor(Color.Black);
                    textcolorchanged = false;
                }
                // Up to 25 characters the counter shows what remains; for example, 20 typed leaves
                // "5". Past the limit the last character is cut, and setting Text fires this
                // handler again with the shorter text.
                if (_edbroadcasttitle.Text.Length <= titlelimit)
                {
                    tv_maxlength.Text = (titlelimit - (_edbroadcasttitle.Text.Length)).ToString();
                }
                else
                {
                    _edbroadcasttitle.Text = _edbroadcasttitle.Text.Remove(_edbroadcasttitle.Text.Length - 1);
                }
                
                // When the event reports more than 25 characters, the counter is blanked, the
                // caret moves to the end and the field shakes to signal the overflow.
                int characters = e.Text.Count();
                if (characters > 25)
                {
                    tv_maxlength.Text = string.Empty;
                    _edbroadcasttitle.SetSelection(_edbroadcasttitle.Text.Length);
                    Animation anim = AnimationUtils.LoadAnimation(this, Resource.Animation.shake_error);
                    _edbroadcasttitle.StartAnimation(anim);
                }

            };
           
            Android.Support.V7.App.ActionBar _actionbar = SupportActionBar;
            _actionbar.SetDisplayHomeAsUpEnabled(true);
            LayoutInflater inflator = LayoutInflater.From(this);
            _customview = inflator.Inflate(Resource.Layout.custonActionbar_BroadcastDetailsView, null);
            btn_next = _customview.FindViewById<Button>(Resource.Id.btn_next);
            btn_next.Text = "NEXT";
            _actionbar.CustomView = _customview;
            _actionbar.SetDisplayShowCustomEnabled(true);
            // The earlier title is put back, with the caret after it, only when the screen is
            // reopened from BroadcastActivity.
            if (_viewopenedfrom.Equals("BroadcastActivity"))
            {
                _edbroadcasttitle.Text = broadcasttitle;
                _edbroadcasttitle.SetSelection(_edbroadcasttitle.Text.Length);
            }

            btn_next.Click += (object sender, EventArgs e) =>
            {
                try
                {
                    broadcasttitle = _edbroadcasttitle.Text.Trim();
                    // An empty or whitespace-only title gets the "Please enter title" error and no
                    // navigation.
                    if (!(string.IsNullOrEmpty(broadcasttitle) || string.IsNullOrWhiteSpace(broadcasttitle)))
                    {
                        // A trimmed title of 26 or more characters falls through with no message
                        // and no navigation.
                        if (broadcasttitle.Length < 26)
                        {
                            // Only a title not already stored as a distribution moves on. A
                            // duplicate is turned red and flagged, and the counter is blanked.
                            bool titleExists = SMDatabase.DataAccess.IsDistributionExist(broadcasttitle);
                            if (titleExists == false)
                            {
                                Intent chatwindow = new Intent(this, typeof(BroadcastActivity));
                                chatwindow.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop);
                                chatwindow.PutExtra("BroadcastTilte", broadcasttitle);
                                chatwindow.PutExtra("ViewOpenedFrom", "BroadcastTitle");
                                StartActivity(chatwindow);
                            }
                            else
                            {
                                tv_maxlength.Text = string.Empty;
                                textcolorchanged = true;
                                _edbroadcasttitle.SetTextColor(Color.Red);
                                _edbroadcasttitle.Error = "Title already exists";
                            }
                        }
                    }
                    else
                    {
                        tv_maxlength.Text = string.Empty;
                        _edbroadcasttitle.Error = "Please enter title";
                    }

                }
                catch (Exception ex)
                {
                }

            };

        }
      
        /// <summary>
        /// Up goes straight to the dashboard and drops the statically held contact selections, so a
        /// later broadcast starts with none selected.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int id = item.ItemId;
            if (id == global::Android.Resource.Id.Home)
            {
                Intent chatwindow = new Intent(this, typeof(DashboardActivity));
                chatwindow.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop);
                StartActivity(chatwindow);
                ContactsFragment.broadcastselectednames = null;
                ContactsAdapter._broadcastselectednames = null;
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        public override void OnBackPressed()
        {
            // Clears the same static selections before the default back navigation.
            ContactsFragment.broadcastselectednames = null;
            ContactsAdapter._broadcastselectednames = null;
            base.OnBackPressed();
        }


    }
}
