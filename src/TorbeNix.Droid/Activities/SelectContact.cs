/*
 * Picks contacts in two modes fixed in OnCreate. In forward mode a tap copies each forwarded
 * non-text file into the picked contact's folder and opens ConversationActivity with the
 * serialized messages. In broadcast mode, taps toggle names in ContactsAdapter's static
 * _broadcastselectednames, and Done, Back or Up return to BroadcastActivity. The broadcast title
 * and conversation contact are passed back unchanged. The adapter is disposed when the activity is
 * destroyed.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;

namespace TorbeNix.Droid
{
    /// <summary>
    /// Picks contacts: the target of forwarded messages or files ("ForwardMsgList"), or the members of a broadcast list (from BroadcastActivity).
    /// </summary>
    [Activity(Label = "Select contact", Theme = "@style/ConversationTheme", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class SelectContact : PinProtectedActivity
    {
        ListView contactslist;
        TextView tvtitle;
        Button btndone;
        ContactsAdapter adapter;
        /// <summary>
        /// Missing extras default to "default", except _forwardMsgList, which stays null.
        /// </summary>
        string _viewOpenedFrom, _broadcastTilte, _conversationContact, _forwardMsgList;
        bool _forBroadcast;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Window.SetFlags(WindowManagerFlags.Secure, WindowManagerFlags.Secure);
            SetContentView(Resource.Layout.SelectContactView);
            contactslist = FindViewById<ListView>(Resource.Id.lvSelectContacts);
            tvtitle = FindViewById<TextView>(Resource.Id.tvSelectTitle);
            btndone = FindViewById<Button>(Resource.Id.btnSelectDone);

            _forwardMsgList = Intent.GetStringExtra("ForwardMsgList");
            _viewOpenedFrom = Intent.GetStringExtra("ViewOpenedFrom") ?? "default";
            _broadcastTilte = Intent.GetStringExtra("BroadcastTilte") ?? "default";
            _conversationContact = Intent.GetStringExtra("ConversationContact") ?? "default";
            // Broadcast mode needs both no forward list and the BroadcastActivity origin; every
            // other combination is forward mode.
            _forBroadcast = _forwardMsgList == null && _viewOpenedFrom.Equals("BroadcastActivity");

            // the broadcast mode shows check boxes preset with the list's members
            adapter = new ContactsAdapter(this, false, false, _forBroadcast);
            contactslist.Adapter = adapter;
            tvtitle.Text = _forBroadcast ? "Add broadcast members" : "Forward to";
            btndone.Visibility = _forBroadcast ? ViewStates.Visible : ViewStates.Gone;
            if (SupportActionBar != null)
            {
                SupportActionBar.Title = tvtitle.Text;
                SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            }

            contactslist.ItemClick += Contactslist_ItemClick;
            btndone.Click += Btndone_Click;
        }

        void Contactslist_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            var username = adapter[e.Position].Username;
            if (!_forBroadcast)
            {
                Forward(username);
                return;
            }
            // In broadcast mode a contact that fails IsAppVersionUpdatedByUser cannot be added,
            // and the selection is left as it was.
            if (!Util.IsAppVersionUpdatedByUser(username))
            {
                Toast.MakeText(this, "On unsupported version.", ToastLength.Short).Show();
                return;
            }
            // The selection lives in a static list on ContactsAdapter, created here on first use,
            // so it outlasts this activity.
            var names = ContactsAdapter._broadcastselectednames ?? (ContactsAdapter._broadcastselectednames = new List<string>());
            // Tapping a picked contact removes it and tapping again adds it back, so a name
            // appears at most once.
            if (names.Contains(username))
                names.Remove(username);
            else
                names.Add(username);
            // Redraws the rows so the check boxes follow the changed list.
            adapter.NotifyDataSetChanged();
        }

        /// <summary>Opens the chat with the picked contact, which sends the forwarded messages.</summary>
        void Forward(string username)
        {
            // the chat sends each file from the picked contact's folder: a forwarded file is put there
            foreach (var msg in JsonConvert.DeserializeObject<List<Conversation>>(_forwardMsgList))
            {
                // The source is the file's name under the folder of the chat it came from.
                var from = Util.LocalFileDirectory(msg.OpponentName, msg.Message);
                // Text messages, files already in the picked contact's chat and missing files are
                // skipped; an existing copy in the target folder is overwritten.
                if (!msg.MessageType.HasFlag(MsgFormat.Text) && msg.OpponentName != username && System.IO.File.Exists(from))
                    System.IO.File.Copy(from, Util.LocalFileDirectory(username, msg.Message), true);
            }
            var intent = new Intent(this, typeof(ConversationActivity));
            // ClearTop removes the activities above an existing ConversationActivity, so the chat
            // is started again with these extras.
            intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
            intent.PutExtra("ViewOpenedFrom", "SelectContact");
            intent.PutExtra("ConversationContact", username);
            // The same JSON the picker received is passed on unchanged.
            intent.PutExtra("ForwardMsgsSelectedList", _forwardMsgList);
            StartActivity(intent);
            Finish();
        }

        void Btndone_Click(object sender, EventArgs e)
        {
            BackToBroadcast();
        }

        void BackToBroadcast()
        {
            // ClearTop without SingleTop: the member editor below is created again and reads the picked names
            var intent = new Intent(this, typeof(BroadcastActivity));
            intent.SetFlags(ActivityFlags.ClearTop);
            intent.PutExtra("ViewOpenedFrom", "SelectContact");
            intent.PutExtra("BroadcastTilte", _broadcastTilte);
            intent.PutExtra("ConversationContact", _conversationContact);
            StartActivity(intent);
            Finish();
        }

        protected override void OnDestroy()
        {
            adapter.Dispose();
            base.OnDestroy();
        }

        public override void OnBackPressed()
        {
            // Back in broadcast mode returns to the member editor; in forward mode it just closes
            // the picker.
            if (_forBroadcast)
                BackToBroadcast();
            else
                base.OnBackPressed();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                // Up goes through OnBackPressed, so both modes leave the same way as Back.
                OnBackPressed();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }
    }
}
