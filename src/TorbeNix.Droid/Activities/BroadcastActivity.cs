/*
 * Builds or edits the member list of a broadcast (a distribution) on Android and persists it
 * through SMDatabase. OnCreate reads the "ViewOpenedFrom", "ConversationContact" and
 * "BroadcastTilte" extras. It seeds the member list either from the database, for an already saved
 * distribution whose key arrives in ConversationContact, or from the shared
 * ContactsAdapter._broadcastselectednames selection. Members are added through the autocomplete
 * search and removed by tapping rows. The action-bar button then creates a new distribution or
 * updates a saved one, and opens ConversationActivity. The static lists _distributionmemberlist
 * and removeusers are kept aligned by position and outlive the activity, so ClearUserList empties
 * them before leaving.
 */
using System;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using static Android.Views.View;

using Android.Support.V7.App;
using System.Collections.Generic;
using Android.Content.PM;
using TorbeNix.Droid.Resources.Layout;
using System.Linq;
using Android.Graphics.Drawables;
using Android.Telephony;
using Java.Util;

namespace TorbeNix.Droid
{
    [Activity(Label = "BroadcastActivity", Theme = "@style/ConversationTheme")]
    public class BroadcastActivity : PinProtectedActivity
    {
        /// <summary>
        /// Members currently shown in the list. Because it is public static, it is reachable from
        /// other classes and survives between instances until ClearUserList empties it.
        /// </summary>
        public static List<DistributionMember> _distributionmemberlist;
        ListView bccontactslist;
        BroadcastcontactsAdapter _bcadapter;
        TextView tv_broadcastmembers;
        Button btn_create;
        /// <summary>
        /// Set only once in OnCreate from the adapter count; later adds and removes in this class
        /// do not update it.
        /// </summary>
        public static int Broadcastcontactscount;
        ContactsAdapter cadapter;
        public static AutoCompleteTextView _searchuser;
        DistributionMember distributionmember;
        /// <summary>
        /// Compared against "BroadcastDetailedActivity", "BroadcastTitle" and "SelectContact"; any
        /// other value, including the "default" fallback, takes the final else branches.
        /// </summary>
        string _viewopenedfrom;
        string _broadcastTilte;
        /// <summary>
        /// Holds the ConversationContact extra. For a saved broadcast it is the distribution key
        /// passed to GetDistributionMembers, AddMember and DeleteDistribution; "default" marks an
        /// unsaved broadcast.
        /// </summary>
        public static string userName;
        /// <summary>
        /// In OnCreate it may briefly point at the shared selection list, but it is replaced by a
        /// new list before setup ends, so afterwards it only collects names removed through
        /// DeleteBroadcast.
        /// </summary>
        public List<string> memberslist;
        Distribution distribution;
        string distributionGuid;
        DistributionMember selectedMember;
        bool contactexist;
        Button _addcontacts;
        /// <summary>
        /// Contact entries with the same usernames, in the same order as _distributionmemberlist;
        /// row taps index both lists with one position, so every add and remove touches both.
        /// </summary>
        public static List<Contact> removeusers;
        Contact contact;
        Contact selectedContact;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // FLAG_SECURE keeps the window contents out of screenshots and the recent-apps
            // preview.
            Window.SetFlags(WindowManagerFlags.Secure, WindowManagerFlags.Secure);
            SetContentView(Resource.Layout.Broadcast);
            // Each missing extra falls back to "default", which later checks use to tell saved
            // broadcasts from unsaved ones.
            _viewopenedfrom = Intent.GetStringExtra("ViewOpenedFrom") ?? "default";
            userName = Intent.GetStringExtra("ConversationContact") ?? "default";
            _broadcastTilte = Intent.GetStringExtra("BroadcastTilte") ?? "default";
            bccontactslist = FindViewById<ListView>(Resource.Id.broadcast_list);
            _searchuser = FindViewById<AutoCompleteTextView>(Resource.Id.search_dialer);
            _addcontacts = FindViewById<Button>(Resource.Id.button_add_contacts);
            // Editing a saved broadcast: members are loaded from the database by the key in
            // userName, and a matching Contact is built for each.
            if (!string.IsNullOrEmpty(userName) && _viewopenedfrom.Equals("BroadcastDetailedActivity"))
            {
                _distributionmemberlist = SMDatabase.DataAccess.GetDistributionMembers(userName).ToList();
                removeusers = new List<Contact>();
                foreach (DistributionMember users in _distributionmemberlist)
                {
                    contact = new Contact();
                    contact.Username = users.UserName;
                    removeusers.Add(contact);
                }
            }
            else if (_viewopenedfrom.Equals("BroadcastTitle"))
            {
                memberslist = new List<string>();
                try
                {
                    _distributionmemberlist = new List<DistributionMember>();
                    removeusers = new List<Contact>();
                    // When the shared selection is null, the empty memberslist is used, so both
                    // lists start empty.
                    if (ContactsAdapter._broadcastselectednames != null)
                    {
                        memberslist = ContactsAdapter._broadcastselectednames;
                    }
                    foreach (var name in memberslist)
                    {
                        distributionmember = new DistributionMember();
                        distributionmember.UserName = name;
                        _distributionmemberlist.Add(distributionmember);
                        contact = new Contact();
                        contact.Username = name;
                        removeusers.Add(contact);
                    }
                }
                catch (Exception)
                {

                }
            }
            else if (_viewopenedfrom.Equals("SelectContact"))
            {
                try
                {
                    _distributionmemberlist = new List<DistributionMember>();
                    removeusers = new List<Contact>();
                    // There is no null check here; a null selection throws inside the try and
                    // leaves both freshly created lists empty.
                    memberslist = ContactsAdapter._broadcastselectednames;
                    foreach (var name in memberslist)
                    {
                        distributionmember = new DistributionMember();
                        distributionmember.UserName = name;
                        _distributionmemberlist.Add(distributionmember);
                        contact = new Contact();
                        contact.Username = name;
                        removeusers.Add(contact);
                    }
                }
                catch (Exception)
                {
                   
                }
            }
            else
            {
                // removeusers is not reassigned on this path, so it keeps whatever static value it
                // already had.
                _distributionmemberlist = new List<DistributionMember>();
            }
            _bcadapter = new BroadcastcontactsAdapter(this, _distributionmemberlist, true);
            bccontactslist.Adapter = _bcadapter;
            _bcadapter.NotifyDataSetChanged();
            Broadcastcontactscount = _bcadapter.Count;
            cadapter = new ContactsAdapter(this, false, true, false);
            _searchuser.Adapter = cadapter;
            cadapter.NotifyDataSetChanged();
            // Replacing the reference means ClearUserList later clears this private list, not
            // ContactsAdapter._broadcastselectednames, which memberslist may have pointed to
            // above.
            memberslist = new List<string>();
            bccontactslist.ItemClick += Bccontactslist_ItemClick;
            _searchuser.ItemClick += _searchuser_ItemClick;

            Android.Support.V7.App.ActionBar actionbar = SupportActionBar;
            actionbar.SetDisplayHomeAsUpEnabled(true);
            LayoutInflater inflater = LayoutInflater.From(this);
            View customView = inflater.Inflate(Resource.Layout.CustomActionBar, null);
            btn_create = customView.FindViewById<Button>(Resource.Id.btn_save);
            tv_broadcastmembers = customView.FindViewById<TextView>(Resource.Id.text_headername);
            tv_broadcastmembers.Text = "BROADCAST MEMBERS";
            // A saved broadcast (opened from its detail screen, or returning from SelectContact
            // with a real key) gets "SAVE" and a distributionGuid for OpenConversationView.
            // Anything else gets "CREATE", and the guid is filled in when the distribution is
            // created.
            if (_viewopenedfrom.Equals("BroadcastDetailedActivity"))
            {
                distributionGuid = userName;
                btn_create.Text = "SAVE";
            }
            else if (_viewopenedfrom.Equals("SelectContact") && userName != "default")
            {
                distributionGuid = userName;
                btn_create.Text = "SAVE";
            }
            else
            {
                btn_create.Text = "CREATE";
            }
            actionbar.CustomView = customView;
            actionbar.SetDisplayShowCustomEnabled(true);
            btn_create.Click += Btn_create_Click;
            _addcontacts.Click += _addcontacts_Click;
            // Unsubscribing first means a repeated OnCreate does not attach the handler twice.
            SMDatabase.DataAccess.DistributionMemberChanged -= SMDatabase_DataAccess_BroadCastContactsChanged;
            SMDatabase.DataAccess.DistributionMemberChanged += SMDatabase_DataAccess_BroadCastContactsChanged;
            
        }

        /// <summary>
        /// Data-layer change notification; the adapter refresh is posted with RunOnUiThread because
        /// list views must be updated on the UI thread.
        /// </summary>
        public void SMDatabase_DataAccess_BroadCastContactsChanged()
        {
            if (this != null)
            {
                RunOnUiThread(() =>
                {
                    _bcadapter.RefreshBroadcastContactsList();
                    _bcadapter.NotifyDataSetChanged();

                });
            }
        }


        /// <summary>
        /// Opens the contact picker and hands on the current title and key so that screen knows
        /// which broadcast it is adding to.
        /// </summary>
        private void _addcontacts_Click(object sender, EventArgs e)
        {
            Intent i = new Intent(this, typeof(SelectContact));
            i.PutExtra("ViewOpenedFrom", "BroadcastActivity");
            i.PutExtra("BroadcastTilte", _broadcastTilte);
            i.PutExtra("ConversationContact", userName);
            StartActivity(i);
        }

        /// <summary>
        /// Shows the picked contact's database display name, then, if the adapter is in add mode,
        /// appends the member. The append happens only when Util.IsAppVersionUpdatedByUser accepts
        /// the username and no member with that name exists. For example, with members [a, b],
        /// picking b changes nothing, while picking c gives [a, b, c] and adds c to removeusers.
        /// The box is cleared afterwards.
        /// </summary>
        private void _searchuser_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            string Username = cadapter[e.Position].Username;
            var contactName = cadapter[e.Position].ContactName;
            var con = SMDatabase.DataAccess.GetContactName(Username);
            _searchuser.Text = con;
            // Moves the caret to the end of the inserted name.
            _searchuser.SetSelection(_searchuser.Text.Length);
            {
                try
                {
                    if (cadapter._addContact)
                    {
                        distributionmember = new DistributionMember();
                        distributionmember.UserName = Username;
                        contact = new Contact();
                        contact.Username = distributionmember.UserName;
                        if (Util.IsAppVersionUpdatedByUser(Username))
                        {
                            // SingleOrDefault throws if the name is already listed twice; the
                            // catch below swallows that and nothing is added.
                            var IsAlreadyExist = _distributionmemberlist.Where(r => r.UserName == Username).SingleOrDefault();
                            if (IsAlreadyExist == null)
                            {
                                _distributionmemberlist.Add(distributionmember);
                                _bcadapter.RefreshBroadcastContactsList();
                                removeusers.Add(contact);
                                RefreshContacts();
                            }
                        }
                        _searchuser.Text = string.Empty;
                    }
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// Tapping a row removes that member; the same position indexes _distributionmemberlist and
        /// removeusers, which relies on them staying aligned. No database write happens here for
        /// ordinary removals; saved broadcasts are only changed on SAVE.
        /// </summary>
        private void Bccontactslist_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            try
            {
                    int countval = _distributionmemberlist.Count;
                    var contactname = _bcadapter[e.Position].UserName;
                    selectedMember = _distributionmemberlist[e.Position];
                    selectedContact = removeusers[e.Position];
                    
                    // Example: a saved broadcast with one member left; tapping it asks to delete
                    // the whole broadcast instead of leaving it empty.
                    if (_viewopenedfrom.Equals("BroadcastDetailedActivity") && _distributionmemberlist.Count==1)
                    {
                        if(userName != "default")
                        {
                          ShowDialogPrompt();
                        }
                    }
                    else if (_viewopenedfrom.Equals("SelectContact") && _distributionmemberlist.Count == 1)
                    {
                        if (userName != "default")
                        {
                            ShowDialogPrompt();
                        }
                        else
                        {
                            // Unsaved broadcast coming back from SelectContact: the last member is
                            // simply dropped locally.
                            _distributionmemberlist.Remove(selectedMember);
                            _bcadapter.RefreshBroadcastContactsList();
                            removeusers.Remove(selectedContact);
                            RefreshContacts();
                        }
                    }
                    else if (_viewopenedfrom.Equals("BroadcastTitle") || _viewopenedfrom.Equals("SelectContact"))
                    {
                        // Unsaved broadcasts drop the member locally; saved ones go through
                        // DeleteBroadcast, which also records the name in memberslist.
                        if (userName == "default")
                        {
                            _distributionmemberlist.Remove(selectedMember);
                            _bcadapter.RefreshBroadcastContactsList();
                            removeusers.Remove(selectedContact);
                            RefreshContacts();
                        }
                        else
                        {
                            DeleteBroadcast();
                        }
                    }
                    else
                    {
                        {
                            DeleteBroadcast();
                        }
                    }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// New broadcast (userName "default"): at least two members are required. Buttons are
        /// disabled against a second tap, a distribution is created under a fresh key, members are
        /// added, and a chat history entry is written. Saved broadcast: stored and current member
        /// lists are diffed; for example, stored [a, b, c] and current [b, d] adds d and deletes a
        /// and c. Opened from the detail screen with userName "default", neither branch runs.
        /// </summary>
        private void Btn_create_Click(object sender, EventArgs e)
        {
            try
            {
                if (!_viewopenedfrom.Equals("BroadcastDetailedActivity") && userName=="default")
                {
                    if (_distributionmemberlist.Count >= 2)
                    {
                        btn_create.Enabled = false;
                        _addcontacts.Enabled = false;
                        // Format "N" gives 32 hex digits with no hyphens.
                        string guid = System.Guid.NewGuid().ToString("N");
                        distribution = SMDatabase.DataAccess.AddDistribution(_broadcastTilte, guid);
                        foreach (DistributionMember members in _distributionmemberlist)
                        {
                            if (distribution != null)
                            {
                                // Skips users the new distribution already reports as members, so
                                // duplicate names in the list are added once.
                                contactexist = distribution.IsMember(members.UserName);
                                if (!contactexist)
                                {
                                    distribution.AddMember(guid, members.UserName, false);
                                    // distributionGuid is assigned only when at least one member
                                    // is added; OpenConversationView and AddChatHistoryLog read
                                    // it.
                                    distributionGuid = distribution.GuidName;
                                }
                            }
                        }
                        // Must run after the loop, because it uses distributionGuid and
                        // distribution.CreateTime.
                        AddChatHistoryLog();

                        OpenConversationView();
                    }
                    else
                    {
                        Toast.MakeText(this, "Add atleast two users.", ToastLength.Short).Show();
                    }
                }
                else if(userName != "default")
                {
                    if (_distributionmemberlist.Count != 0)
                    {
                        var currentmembers = _distributionmemberlist;
                        var dblist = SMDatabase.DataAccess.GetDistributionMembers(userName);
                        foreach (DistributionMember members in _distributionmemberlist)
                        {
                            var contains = dblist.Any(p => p.UserName == members.UserName);
                            if (!contains)
                            {
                                SMDatabase.DataAccess.AddMember(userName, members.UserName, false);
                            }
                        }
                        foreach (DistributionMember users in dblist)
                        {
                            var contains = _distributionmemberlist.Any(p => p.UserName == users.UserName);
                            if (!contains)
                            {
                                SMDatabase.DataAccess.DeleteMember(userName, users.UserName);
                            }
                        }

                        // Clears the shared static lists before navigating so the next broadcast
                        // screen starts empty.
                        ClearUserList();
                        OpenConversationView();
                    }
                    else
                    {
                        Toast.MakeText(this, "Broadcast should have atleast one user", ToastLength.Short).Show();
                    }
                }
            }
            catch (Exception)
            {
                // Re-enables the buttons disabled at the start of the create path so the user can
                // retry.
                btn_create.Enabled = true;
                _addcontacts.Enabled = true;
                Toast.MakeText(this, "Unable to save the broadcast", ToastLength.Short).Show();
            }
        }
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    //The App icon was clicked.
                    //We will go back to the Activity issuing this intent.
                    BackPressedEvent();
                     // Runs after BackPressedEvent, which has already copied unsaved members into
                     // the shared selection when needed.
                     ClearUserList();
                    return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// base.OnBackPressed is called only from the unsaved-broadcast branch of BackPressedEvent;
        /// saved broadcasts navigate forward instead.
        /// </summary>
        public override void OnBackPressed()
        {
            BackPressedEvent();
        }

        protected override void OnDestroy()
        {
            // The autocomplete adapter may have been replaced by RefreshContacts, so this disposes
            // the current instance.
            cadapter?.Dispose();
            base.OnDestroy();
        }

        /// <summary>
        /// ClearTop with NewTask finishes activities above an existing ConversationActivity in the
        /// task. The distribution key goes in ConversationContact.
        /// </summary>
        private void OpenConversationView()
        {
            Intent i = new Intent(this, typeof(ConversationActivity));
            i.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
            i.PutExtra("ViewOpenedFrom", "BroadcastActivity");
            i.PutExtra("BroadcastTilte", _broadcastTilte);
            i.PutExtra("ConversationContact", distributionGuid);
            StartActivity(i);
        }

        /// <summary>
        /// Saved broadcast: if members remain, lists are cleared and the conversation opens without
        /// writing membership changes; if none remain, a delete prompt appears. Unsaved broadcast:
        /// current members are merged into the shared selection so BroadcastTitle still has them,
        /// then BroadcastTitle opens and this activity finishes.
        /// </summary>
        private void BackPressedEvent()
        {
            if (_viewopenedfrom.Equals("BroadcastDetailedActivity"))
            {
                if (_distributionmemberlist.Count != 0)
                {
                    try
                    {
                        ClearUserList();
                        OpenConversationView();
                    }
                    catch (Exception e)
                    {

                    }
                }
                else
                {
                    ShowDialogPrompt();
                }
            }
            else if (_viewopenedfrom.Equals("SelectContact") && userName != "default")
            {
                if (_distributionmemberlist.Count != 0)
                {
                    try
                    {
                        ClearUserList();
                        OpenConversationView();
                    }
                    catch (Exception e)
                    {
                    }
                }
                else
                {
                    ShowDialogPrompt();
                }
            }
            else
            {
                foreach (DistributionMember member in _distributionmemberlist)
                {
                    // When the shared selection is null, no names are carried back.
                    if (ContactsAdapter._broadcastselectednames != null)
                    {
                        var result = ContactsAdapter._broadcastselectednames.Any(p => p == member.UserName);
                        if (!result)
                        {
                            ContactsAdapter._broadcastselectednames.Add(member.UserName);
                        }
                    }
                }
                Intent i = new Intent(this, typeof(BroadcastTitle));
                i.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
                i.PutExtra("ViewOpenedFrom", "BroadcastActivity");
                i.PutExtra("BroadcastTilte", _broadcastTilte);
                StartActivity(i);
                base.OnBackPressed();
            }
        }

        /// <summary>
        /// Removes the tapped member from both local lists and records the name in memberslist; the
        /// database is not changed here.
        /// </summary>
        private void DeleteBroadcast()
        {
            memberslist.Add(selectedMember.UserName);
            _distributionmemberlist.Remove(selectedMember);
            _bcadapter.RefreshBroadcastContactsList();
            removeusers.Remove(selectedContact);
            RefreshContacts();
        }
      
        /// <summary>
        /// Asks to delete the whole broadcast keyed by userName. On Yes, its chat thread and then
        /// the distribution are deleted, and the app returns to DashboardActivity with the stack
        /// cleared. KitKat and older use a custom layout; newer versions use the device default
        /// dialog theme stretched to full width.
        /// </summary>
        private void ShowDialogPrompt()
        {
            try
            {
                if (Android.OS.Build.VERSION.SdkInt <= BuildVersionCodes.Kitkat)
                {
                    View customView = LayoutInflater.From(this).Inflate(Resource.Layout.DistributionDialog, null);
                    var messagedeletetext = customView.FindViewById<TextView>(Resource.Id.deleteMessage_text);
                    messagedeletetext.Text = "Confirm deletion of " + _broadcastTilte + " Broadcast?";
                    Android.App.AlertDialog alertdialog = new Android.App.AlertDialog.Builder(this)
                  .SetView(customView)
                  .SetPositiveButton("Yes", delegate {})
                  .SetNegativeButton("No", delegate {})
                  .Create();
                    alertdialog.SetCancelable(false);
                    alertdialog.Show();


                    // Dialog buttons can only be fetched after Show, which is why styling and the
                    // Yes handler are attached here.
                    Android.Widget.Button yesbutton = alertdialog.GetButton((int)DialogButtonType.Positive);
                    Android.Widget.Button nobutton = alertdialog.GetButton((int)DialogButtonType.Negative);
                    if (yesbutton != null && nobutton != null)
                    {
                        yesbutton.SetBackgroundColor(Android.Graphics.Color.White);
                        yesbutton.SetTextColor(Android.Graphics.Color.Black);
                        nobutton.SetBackgroundColor(Android.Graphics.Color.White);
                        nobutton.SetTextColor(Android.Graphics.Color.Black);
                    }
                    yesbutton.Click += delegate
                    {
                        // This handler is attached directly to the button, and it dismisses the
                        // dialog itself before navigating.
                        SMDatabase.DataAccess.DeleteChatThread(userName);
                        SMDatabase.DataAccess.DeleteDistribution(userName);
                        alertdialog.Dismiss();
                        Intent intent = new Intent(this, typeof(DashboardActivity));
                        intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
                        this.StartActivity(intent);
                    };
                }
                else
                {
                    string message = "Confirm deletion of " + _broadcastTilte + " Broadcast?";
                    Android.App.AlertDialog.Builder dialog = new Android.App.AlertDialog.Builder(this, Android.Resource.Style.ThemeDeviceDefaultDialog);
                    dialog.SetMessage(message);
                    dialog.SetPositiveButton("Yes", (s, ex) =>
                    {
                        // selectedMember is null when the prompt comes from the back path without
                        // any row tapped; otherwise that member is removed locally first.
                        if (selectedMember != null)
                            DeleteBroadcast();
                        SMDatabase.DataAccess.DeleteChatThread(userName);
                        SMDatabase.DataAccess.DeleteDistribution(userName);
                        dialog.Dispose();
                        Intent intent = new Intent(this, typeof(DashboardActivity));
                        intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
                        this.StartActivity(intent);
                    });
                    dialog.SetNegativeButton("No", delegate
                    {

                    });
                    dialog.SetCancelable(false);
                    Android.App.AlertDialog alert = dialog.Create();
                    alert.Show();

                    DisplayMetrics displaymetrics = this.Resources.DisplayMetrics;
                    int width = displaymetrics.WidthPixels;
                    // Applied after Show, so the dialog uses the full screen width with height
                    // fitted to its content.
                    alert.Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

                }
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Adds the new broadcast to the chat list under distributionGuid, showing the title, an
        /// empty last message and the distribution's creation time. If distribution is null, the
        /// exception is caught and no entry is written.
        /// </summary>
        private void AddChatHistoryLog()
        {
            try
            {
                ChatHistory chathistory = new ChatHistory();
                chathistory.UserName = distributionGuid;
                chathistory.DisplayName = _broadcastTilte;
                chathistory.LastMessage = string.Empty;
                chathistory.LastSentTime = distribution.CreateTime;
                SMDatabase.DataAccess.AddNewChatHistoryLog(chathistory, false);
            }
            catch (Exception e)
            {
            }
        }

        private void RefreshContacts()
        {
                // The old adapter is disposed before a new one is built and attached, so
                // suggestions are rebuilt after the member list changes.
                cadapter.Dispose();
                cadapter = new ContactsAdapter(this, false, true, false);
            _searchuser.Adapter = cadapter;
           
            cadapter.NotifyDataSetChanged();
        }

        /// <summary>
        /// Empties the two shared static lists and the private removal list. Other classes reading
        /// the static lists see them empty afterwards.
        /// </summary>
        private void ClearUserList()
        {
            _distributionmemberlist.Clear();
            removeusers.Clear();
            memberslist.Clear();
        }
    }
}
