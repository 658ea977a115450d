/*
 * Runs the main dashboard screen. A fragment container is switched by three header tabs (home,
 * files, notes), a navigation drawer's inner menu is swapped to match the tab, and a toolbar menu
 * opens settings, re-seed, sign-out and broadcast screens. OnCreate wires the views, events,
 * profile picture and status, then commits the first HomeFragment. Tab changes push the outgoing
 * fragment onto the back stack, and BackStackChanged maps whichever fragment is restored back to a
 * title and tab. OnResume sends the user to a call screen whenever Manager.CallStatus shows a call
 * in progress, and static Util events refresh the header's name and picture on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System.IO;
using com.welnevex.emojicon;
using Android.Graphics;
using Android.Provider;
using Android.Net;
using Android.Support.V4.View;
using Android.Support.V4.Content;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Support.V4.App;
using Android.Support.V4.Widget;
using Android.Support.Design.Widget;
using FragmentTransaction = Android.Support.V4.App.FragmentTransaction;
using AlertDialog = Android.App.AlertDialog;

namespace TorbeNix.Droid
{
    /// <summary>
    /// Handling orientation and screen-size changes here keeps rotation from recreating the
    /// activity and rerunning OnCreate; SingleTop routes a relaunch while on top to OnNewIntent
    /// instead of a new instance.
    /// </summary>
    [Activity(Theme = "@style/MyDashboardTheme", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize, LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]
    public class DashboardActivity : PinProtectedActivity
    {
        #region Fields
        DrawerLayout drawerLayout;
        Android.Support.Design.Widget.NavigationView navigationView;
        /// <summary>
        /// Parallel with headerTabIcons: index i pairs a label with an icon, four entries each.
        /// </summary>
        public static readonly String[] headertabContent = { "Chat", "Files", "Notes", "Contacts" };
        public static readonly int[] headerTabIcons = { Resource.Drawable.ic_chat, Resource.Drawable.ic_documents, Resource.Drawable.ic_documents, Resource.Drawable.ic_contacts };
        Android.Support.V7.Widget.Toolbar toolbar;
        /// <summary>
        /// Holds the launch intent's "Notification" extra, or "default" when it is absent.
        /// </summary>
        string _viewOpenedFrom;
        TextView tvUserName;
        /// <summary>
        /// Static, so it is shared across instances; each OnCreate points it at the newest
        /// instance's view, and UserStausChanged writes to whatever it last pointed at.
        /// </summary>
        static EmojiconTextView tvUserStatus;
        com.lanleria.controls.CircleImageView ivUserProfilePic;
        Android.Support.Design.Widget.TabLayout headerTabLayout;
        /// <summary>
        /// Drawer area whose content is replaced by a tab-specific menu layout when the Files or
        /// Notes tab is chosen.
        /// </summary>
        FrameLayout navigationMenuLayout;
        private EditText shreddedDateEditText;
        private LinearLayout userstatus_layout;
        private LayoutInflater layoutInflater;
        private View menuView;
        private SwitchCompat shreddedEnableSwitch, retainFilesSwitch;
        private RelativeLayout shreddedDayslayout;
        /// <summary>
        /// Assigned only once the Files tab has inflated its drawer menu.
        /// </summary>
        private Button btnuploads, btndownloads;
        #endregion

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.Dashboard);
            // The Secure flag stops screenshots and blanks the screen in the recent-apps preview.
            Window.SetFlags(WindowManagerFlags.Secure, WindowManagerFlags.Secure);
            
            toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);

            _viewOpenedFrom = Intent.GetStringExtra("Notification") ?? "default";

            // The drawer icon in the up position reports clicks as Android.Resource.Id.Home, which
            // OnOptionsItemSelected turns into opening the drawer.
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_drawer);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            
            drawerLayout = FindViewById<Android.Support.V4.Widget.DrawerLayout>(Resource.Id.drawer_layout);
            navigationView = FindViewById<Android.Support.Design.Widget.NavigationView>(Resource.Id.nav_view);
            if (navigationView != null)
            {
                SetupDrawerContent(navigationView);
            }

            navigationMenuLayout = FindViewById<FrameLayout>(Resource.Id.menuLayout);
            ivUserProfilePic = FindViewById<com.lanleria.controls.CircleImageView>(Resource.Id.ivUserProfilePic);
            headerTabLayout = FindViewById<Android.Support.Design.Widget.TabLayout>(Resource.Id.header_tabs);
            // Only three tabs are added, so positions 0 to 2 are the indices matched in
            // HeaderTabLayout_TabSelected and used with GetTabAt in
            // SupportFragmentManager_BackStackChanged.
            headerTabLayout.AddTab(headerTabLayout.NewTab().SetIcon(Resource.Drawable.ic_chat).SetTag("Chat"));
            headerTabLayout.AddTab(headerTabLayout.NewTab().SetIcon(Resource.Drawable.ic_documents).SetTag("File"));
            headerTabLayout.AddTab(headerTabLayout.NewTab().SetIcon(Resource.Drawable.ic_documents).SetTag("Notes"));

            // TabSelected fires only when the selection changes; reselecting the current tab only
            // closes the drawer.
            headerTabLayout.TabSelected += HeaderTabLayout_TabSelected;
            headerTabLayout.TabReselected += HeaderTabLayout_TabReselected;

            // Assigned before the SharedPrefs reads that follow.
            SharedPrefs.context = this;

            tvUserName = FindViewById<TextView>(Resource.Id.tvUserName);
            tvUserName.Text = SharedPrefs.DisplayName;
            tvUserStatus = FindViewById<EmojiconTextView>(Resource.Id.tvUserStatus);
            UserStausChanged();
            ivUserProfilePic.Click += IvUserProfilePic_Click;

            // Removing before adding keeps this instance's handler attached once even if this code
            // runs again on it.
            Util.MyProfileChanged -= Util_MyProfileChanged;
            Util.MyProfileChanged += Util_MyProfileChanged;

            Util.MyDisplayNameChanged -= Util_MyDisplayNameChanged;
            Util.MyDisplayNameChanged += Util_MyDisplayNameChanged;
            
            // Any exception from the file checks or image loading is swallowed, leaving whatever
            // image the view already shows.
            try
            {
                // Four cases: no stored path and a file found stores the path without loading an
                // image in this pass; no stored path and no file shows the default drawable;
                // stored path and file found loads the stored path; stored path and no file shows
                // the default resource.
                if (SharedPrefs.MyProfilePath == null)
                {
                    if (File.Exists(Util.ProfileDirectory(SharedPrefs.VoiceUserName)))
                    {
                        SharedPrefs.MyProfilePath = Util.ProfileDirectory(SharedPrefs.VoiceUserName);
                    }
                    else
                    {
                        ivUserProfilePic.SetImageDrawable(this.Resources.GetDrawable(Resource.Drawable.Default_Profile_Pic));
                    }
                }
                else
                {
                    if (File.Exists(Util.ProfileDirectory(SharedPrefs.VoiceUserName)))
                    {
                        // Picasso loads asynchronously, shows the default picture while loading
                        // and on error, and scales to 50x50 with a centre crop.
                        Square.Picasso.Picasso.With(this).Load(new Java.IO.File(SharedPrefs.MyProfilePath)).Resize(50, 50).CenterCrop().Placeholder(Resource.Drawable.Default_Profile_Pic).Error(Resource.Drawable.Default_Profile_Pic).Into(ivUserProfilePic);
                    }
                    else
                    {
                        ivUserProfilePic.SetImageResource(Resource.Drawable.Default_Profile_Pic);
                    }
                }
            }
            catch(Exception) {}

            userstatus_layout = FindViewById<LinearLayout>(Resource.Id.userstatus_layout);
            // Same view id as fetched earlier, so this yields the same view.
            tvUserStatus = FindViewById<EmojiconTextView>(Resource.Id.tvUserStatus);
            userstatus_layout.Click += (object sender, EventArgs e) => {
                Intent screenChange = new Intent(this, typeof(UserStatusActivity));
                screenChange.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
                this.StartActivity(screenChange);
            };
            
            // The first fragment is committed with Replace and no back-stack entry, so the back
            // stack starts empty and later entries come from ReplaceFragment.
            FragmentTransaction transaction = SupportFragmentManager.BeginTransaction();
            transaction.Replace(Resource.Id.fragment_container, new HomeFragment());
            transaction.Commit();
            SupportFragmentManager.BackStackChanged += SupportFragmentManager_BackStackChanged;
        }

        private void HeaderTabLayout_TabReselected(object sender, TabLayout.TabReselectedEventArgs e)
        {
            drawerLayout.CloseDrawers();
        }

        /// <summary>
        /// Called from OnCreate and OnResume on the UI thread. Statuses over 85 characters are cut
        /// and suffixed, e.g. a 100-character status becomes its first 85 characters plus "..." (88
        /// in all); exactly 85 shows unchanged; null or empty shows a placeholder.
        /// </summary>
        public void UserStausChanged()
        {
            var status = SharedPrefs.UserStatus;
            if (!String.IsNullOrEmpty(status))
            {
                if (status.Length > 85)
                {
                    tvUserStatus.Text = status.Substring(0, 85) + "...";
                }
                else
                {
                    tvUserStatus.Text = status;
                }
            }
            else
            {
                tvUserStatus.Text = "Status not set";
            }

        }

        /// <summary>
        /// Raised through Util's static event, so the view update is marshalled onto the UI thread;
        /// a null display name leaves the previous text in place.
        /// </summary>
        void Util_MyDisplayNameChanged()
        {
            RunOnUiThread(() =>
            {
                if (SharedPrefs.DisplayName != null)
                {
                    tvUserName.Text = SharedPrefs.DisplayName;
                }
            });
        }

        /// <summary>
        /// Replaces the drawer container's content with the messages side-menu layout and wires its
        /// upload and download buttons to TransferActivity.
        /// </summary>
        private void InitializeFileTabOptions()
        {
            layoutInflater = (LayoutInflater)GetSystemService(Context.LayoutInflaterService);
            menuView = layoutInflater.Inflate(Resource.Layout.SideMenulayoutformessages, null);
            navigationMenuLayout.RemoveAllViews();
            navigationMenuLayout.AddView(menuView);
            btnuploads = menuView.FindViewById<Button>(Resource.Id.btnuploads);
            btndownloads = menuView.FindViewById<Button>(Resource.Id.btndownloads);
            // The buttons come from a freshly inflated view, so each call wires new button
            // instances.
            btnuploads.Click -= Btnuploads_Click;
            btnuploads.Click += Btnuploads_Click;
            btndownloads.Click -= Btndownloads_Click;
            btndownloads.Click += Btndownloads_Click;
        }
        /// <summary>
        /// Replaces the drawer container's content with the notes side-menu layout, which has no
        /// handlers wired here.
        /// </summary>
        private void InitializeNotesTabOptions()
        {
            layoutInflater = (LayoutInflater)GetSystemService(Context.LayoutInflaterService);
            menuView = layoutInflater.Inflate(Resource.Layout.SideMenuLayoutForNotes, null);
            navigationMenuLayout.RemoveAllViews();
            navigationMenuLayout.AddView(menuView);
        }

        /// <summary>
        /// Replaces the drawer container's content with the SideMenuLayoutForFiles layout.
        /// </summary>
        private void InitializeContactsTabOptions()
        {
            layoutInflater = (LayoutInflater)GetSystemService(Context.LayoutInflaterService);
            menuView = layoutInflater.Inflate(Resource.Layout.SideMenuLayoutForFiles, null);
            navigationMenuLayout.RemoveAllViews();
            navigationMenuLayout.AddView(menuView);
        }

        /// <summary>
        /// The "TransferMode" extra is what tells TransferActivity to open in download mode rather
        /// than upload mode.
        /// </summary>
        private void Btndownloads_Click(object sender, EventArgs e)
        {
            Intent screenChange = new Intent(this, typeof(TransferActivity));
            screenChange.PutExtra("TransferMode", "Downloads");
            this.StartActivity(screenChange);
        }

        private void Btnuploads_Click(object sender, EventArgs e)
        {
            Intent screenChange = new Intent(this, typeof(TransferActivity));
            screenChange.PutExtra("TransferMode", "Uploads");
            this.StartActivity(screenChange);
        }
        
        /// <summary>
        /// The existence check uses the ProfileDirectory path while the image is loaded from
        /// MyProfilePath. Invalidate drops Picasso's cached bitmap for that file first, so a new
        /// picture saved under the same path is read again instead of served from cache.
        /// </summary>
        void Util_MyProfileChanged()
        {
            if(File.Exists(Util.ProfileDirectory(SharedPrefs.VoiceUserName)))
            {
                RunOnUiThread(() =>
                   {
                       Square.Picasso.Picasso.With(this).Invalidate(new Java.IO.File(SharedPrefs.MyProfilePath));
                       Square.Picasso.Picasso.With(this).Load(new Java.IO.File(SharedPrefs.MyProfilePath)).Resize(50, 50).CenterCrop().Placeholder(Resource.Drawable.Default_Profile_Pic).Error(Resource.Drawable.Default_Profile_Pic).Into(ivUserProfilePic);
                   });
            }
        }

        private void IvUserProfilePic_Click(object sender, EventArgs e)
        {
            Intent screenChange = new Intent(this, typeof(ProfilePageActivity));
            screenChange.PutExtra("ViewFrom", "Dashboard");
            this.StartActivity(screenChange);
        }

        /// <summary>
        /// Runs after every back-stack push or pop and maps the fragment now in the container to a
        /// title and tab. Popping back to FileHomeFragment, for example, sets the title "Files" and
        /// tab 1; class names other than the three listed leave title and tab unchanged.
        /// </summary>
        void SupportFragmentManager_BackStackChanged(object sender, EventArgs e)
        {
            var fragment = SupportFragmentManager.FindFragmentById(Resource.Id.fragment_container);
            // Matches on the Java simple class name, so the case strings must equal the fragment
            // class names.
            var fragName = fragment.Class.SimpleName;
            TabLayout.Tab tab = null;
            switch (fragName)
            {
                case "HomeFragment":
                    SupportActionBar.Title = this.Resources.GetString(Resource.String.app_name);
                    InvalidateOptionsMenu();
                    tab = headerTabLayout.GetTabAt(0);
                    break;
                case "FileHomeFragment":
                    fragName = "Files";
                    SupportActionBar.Title = fragName;
                    tab = headerTabLayout.GetTabAt(1);
                    InvalidateOptionsMenu();
                    break;
                case "NotesFragment":
                    fragName = "Notes";
                    SupportActionBar.Title = fragName;
                    tab = headerTabLayout.GetTabAt(2);
                    InvalidateOptionsMenu();
                    break;
            }

            // Selecting a tab that is not currently selected raises TabSelected, which runs
            // HeaderTabLayout_TabSelected.
            RunOnUiThread(() =>
            {
                if (tab != null)
                    tab.Select();
            });
        }

        /// <summary>
        /// Receives relaunches thanks to SingleTop. "ViewFrom" is checked before "Notification";
        /// either way a new HomeFragment receives the whole extras bundle as arguments and replaces
        /// the current fragment. Nothing is committed when the container is empty. The title is
        /// reset to the app name even when no extra matches.
        /// </summary>
        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);

            var extras = intent.Extras;
            SupportActionBar.Title = this.Resources.GetString(Resource.String.app_name);
            if (extras != null)
            {
                if (extras.ContainsKey("ViewFrom"))
                {
                    var viewFrom = extras.GetString("ViewFrom");
                    if (viewFrom != null)
                    {
                        var fragment = new HomeFragment();
                        fragment.Arguments = extras;

                        var count = SupportFragmentManager.BackStackEntryCount;
                        FragmentTransaction ft = SupportFragmentManager.BeginTransaction();
                        var oldFragment = SupportFragmentManager.FindFragmentById(Resource.Id.fragment_container);
                        if (oldFragment != null)
                        {
                            // This transaction is not added to the back stack, so BackStackChanged
                            // is not raised and the header tab keeps its current selection.
                            ft.Remove(oldFragment);
                            ft.Add(Resource.Id.fragment_container, fragment);
                            ft.Commit();
                        }
                    }
                }
                else if (extras.ContainsKey("Notification"))
                {
                    var extra = extras.GetString("Notification");
                    if (extra != null)
                    {
                        var fragment = new HomeFragment();
                        fragment.Arguments = extras;
                        FragmentTransaction ft = SupportFragmentManager.BeginTransaction();
                        var oldFragment = SupportFragmentManager.FindFragmentById(Resource.Id.fragment_container);
                        if (oldFragment != null)
                        {
                            ft.Remove(oldFragment);
                            ft.Add(Resource.Id.fragment_container, fragment);
                            ft.Commit();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Redirect checks run before base.OnResume, so the base class's resume sees Util.AskPin
        /// already cleared for an incoming call. The checks are separate ifs on the current
        /// Manager.CallStatus.
        /// </summary>
        protected override void OnResume()
        {
            Android.Util.Log.Debug("DashboardView", "OnResume");
            // Refreshes the status line, since it may have been edited in UserStatusActivity.
            UserStausChanged();
            if (Manager.CallStatus == CallState.None && BackgroundService.Instance != null)
            {
                BackgroundService.Instance.RefreshIncallIcon(IncallIconState.Idle, "name");
            }
            if (Manager.CallStatus == CallState.Dial)
            {
                Intent screenChange = new Intent(this, typeof(DiallingActivity));
                screenChange.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
                screenChange.PutExtra("DialContact", Manager.DialerUserName);
                this.StartActivity(screenChange);
            }
            if (Manager.CallStatus == CallState.Incoming)
            {
                Util.AskPin = false;
                Intent screenChange = new Intent(this, typeof(IncomingcallActivity));
                screenChange.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask | ActivityFlags.ExcludeFromRecents);
                screenChange.PutExtra("Username", Manager.DialerUserName);
                this.StartActivity(screenChange);
            }
            // With a call already active the dashboard finishes after opening the in-call screen,
            // so it is not left beneath it.
            if (Manager.CallStatus == CallState.Incall)
            {
                Intent screenChange = new Intent(this, typeof(CallinProgressActivity));
                screenChange.SetAction(Intent.ActionMain);
                screenChange.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask | ActivityFlags.ExcludeFromRecents);
                screenChange.PutExtra("DialContact", Manager.DialerUserName);
                this.StartActivity(screenChange);
                Finish();
            }
            base.OnResume();    
        }

        /// <summary>
        /// Position 0 sets the home fragment and app title without touching the drawer menu, so the
        /// drawer keeps the menu from the last Files or Notes selection.
        /// </summary>
        private void HeaderTabLayout_TabSelected(object sender, TabLayout.TabSelectedEventArgs e)
        {
            switch (e.Tab.Position)
            {
                case 0:
                    ReplaceFragment(new HomeFragment(), 0);
                    SupportActionBar.Title = this.Resources.GetString(Resource.String.app_name);
                    break;
                case 1:
                    ReplaceFragment(new FileHomeFragment(), 1);
                    SupportActionBar.Title = "Files";
                    InitializeFileTabOptions();
                    break;
                case 2:
                    ReplaceFragment(new NotesFragment(), 2);
                    SupportActionBar.Title = "Notes";
                    InitializeNotesTabOptions();
                    break;
            }
            drawerLayout.CloseDrawers();
        }

        /// <summary>
        /// Removes the current fragment, adds the new one, and records a back-stack entry named
        /// after the outgoing class, e.g. "HomeFragment" when leaving home. Popping that entry
        /// restores the removed fragment. When the container is empty nothing is committed and the
        /// passed fragment is dropped. The position argument is not read.
        /// </summary>
        private void ReplaceFragment(Android.Support.V4.App.Fragment fragment, int position)
        {
            FragmentTransaction ft = SupportFragmentManager.BeginTransaction();
            var currentFrag = SupportFragmentManager.FindFragmentById(Resource.Id.fragment_container);
            String backStateName = "NONE";
            if (currentFrag != null)
            {
                backStateName = currentFrag.Class.SimpleName;
                ft.Remove(currentFrag);
                ft.Add(Resource.Id.fragment_container, fragment);
                ft.AddToBackStack(backStateName);
                ft.Commit();
            }
        }

        /// <summary>
        /// Choosing any drawer item only closes the drawer.
        /// </summary>
        private void SetupDrawerContent(Android.Support.Design.Widget.NavigationView navigationView)
        {
            navigationView.NavigationItemSelected += delegate
            {
                drawerLayout.CloseDrawers();
            };
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // The item ids 1 to 4 are the values matched in OnOptionsItemSelected; the order
            // argument equals each id, so items appear in this sequence.
            IMenuItem group_item = menu.Add(0, 1, 1, new Java.Lang.String("Settings"));
            group_item = menu.Add(0, 2, 2, new Java.Lang.String("Re-Seed"));
            group_item = menu.Add(0, 3, 3, new Java.Lang.String("Sign out"));
            group_item = menu.Add(0, 4, 4, new Java.Lang.String("New Broadcast"));
            return true;
        }

        /// <summary>
        /// One Intent is built up front and configured per case; the sign-out dialog's Yes handler
        /// captures and uses this same instance later.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            Intent intent = new Intent();

            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    drawerLayout.OpenDrawer(Android.Support.V4.View.GravityCompat.Start);
                    return true;
                case 1:
                    intent.SetClass(this, typeof(SettingsActivity));
                    intent.AddFlags(ActivityFlags.ClearTop);
                    this.StartActivity(intent);
                    return true;
                case 2:
                    intent.SetClass(this, typeof(SharesCreationActivity));
                    intent.PutExtra("Navigate From", "Dashboard");
                    this.StartActivity(intent);
                    return true;
                case 3:
                    // The dialog cannot be dismissed by back or outside touch, so the user must
                    // choose. Yes signs out, starts the sign-in screen in a cleared new task, and
                    // finishes the dashboard.
                    AlertDialog.Builder dialog = new AlertDialog.Builder(this);
                    dialog.SetMessage("Do you want to Sign out?");
                    dialog.SetPositiveButton("Yes", delegate
                    {
                        Util.AccountSignout();

                        intent.SetClass(this, typeof(SignInViewActivity));
                        intent.PutExtra("CalledFrom", "Sign out");
                        intent.SetFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
                        this.StartActivity(intent);
                        Finish();
                    });
                    dialog.SetNegativeButton("No", delegate
                    {
                        // The button click itself dismisses the dialog; this only disposes the
                        // builder.
                        dialog.Dispose();
                    });
                    dialog.SetCancelable(false);
                    dialog.Create().Show();
                    return true;
                case 4:
                    intent.SetClass(this, typeof(BroadcastTitle));
                    intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
                    this.StartActivity(intent);
                    return true;
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }

        /// <summary>
        /// Chooses back behaviour from the fragment in the container; with an empty container the
        /// press does nothing.
        /// </summary>
        public override void OnBackPressed()
        {
            // A new instance, separate from any fragment shown in the container.
            FileTransferFragment fileTransferFragment = new FileTransferFragment();
            var currentFrag = SupportFragmentManager.FindFragmentById(Resource.Id.fragment_container);
            FragmentTransaction ft = SupportFragmentManager.BeginTransaction();
            if (currentFrag != null)
            {
                switch (currentFrag.Class.SimpleName)
                {
                    case "FileHomeFragment":
                        // Only when Util.Isparents is set afterwards does the press fall through
                        // to the default back handling, which pops the back stack, and the flag is
                        // then cleared.
                        fileTransferFragment.OnBackPressed();
                        if (Util.Isparents)
                        {
                            base.OnBackPressed();
                            Util.Isparents = false;
                        }
                        break;
                    case "NotesFragment":
                        // Adding this to the back stack raises BackStackChanged, which sees
                        // HomeFragment and sets the app title and tab 0.
                        ft.Replace(Resource.Id.fragment_container, new HomeFragment());
                        ft.AddToBackStack(null);
                        ft.Commit();
                        break;
                    default:
                        // Any other fragment, HomeFragment included, closes the dashboard rather
                        // than popping the back stack.
                        this.Finish();
                        break;
                }
            }
        }
    }
}
