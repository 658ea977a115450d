/*
 * Runs the chat screen for one contact or one broadcast distribution list. OnCreate reads the
 * intent extras, loads the stored chat log into selectedUserChat, binds that list to a
 * ConversationAdapter, and subscribes to events from Manager, DataAccess, FileManager, the emoji
 * fragment and the call-state receiver; OnDestroy removes those same handlers. SendMessage is the
 * single outgoing path for typed text, recorded audio, picked attachments and forwarded messages:
 * it stores the message, uploads any file, sends over XMPP when connected and then updates the
 * chat history row. Voice notes are recorded to a WAV file on a background thread, with a
 * one-second timer driving the on-screen clock. A contextual action mode over the list handles
 * multi-select delete, copy and forward.
 */
using System;
using System.Linq;
using System.IO;
using System.Collections.Generic;
using System.Timers;
using System.Threading;
using System.Threading.Tasks;

using Android.App;
using Android.Widget;
using Android.OS;
using Android.Content;
using Android.Views;
using Android.Net;

using Android.Provider;
using Android.Database;
using Android.Database.Sqlite;

using Matrix.Xmpp.Roster;
using Matrix;
using Matrix.Xmpp;
using Matrix.Xmpp.Base;

using Android.Views.InputMethods;
using Android.Graphics;
using Android.Support.V7.App;
using Android.Media;
using Android.Graphics.Drawables;
using Android.Support.V4.View;
using Android.Hardware;
using Xamarin.Geolocation;
using Android.Locations;
using Android.Runtime;
using static TorbeNix.Droid.SMDatabase;
using com.lanleria.controls;
using Square.Picasso;
using com.welnevex.emojicon;
using Xamarin;
using Newtonsoft.Json;

namespace TorbeNix.Droid
{
    /// <summary>
    /// Orientation and ScreenSize are handled by the activity itself, so rotating the device does
    /// not recreate it and in-memory state such as an ongoing recording or the selection survives.
    /// </summary>
    [Activity(Label = "ConversationActivity", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize, Theme = "@style/ConversationTheme")]
    public class ConversationActivity : PinProtectedActivity, TextView.IOnEditorActionListener, View.IOnTouchListener, ActionMode.ICallback
    {
        ListView msglistView = null;
        EmojiconEditText edmessage;
        ImageView _emojiView;
        ImageView ivsend, _ivcam, ivrecord;
        CircleImageView _auserIconView;
        TextView _ausernametv, _astatustv;
        /// <summary>
        /// In-memory copy of the chat log that backs the adapter. List positions from the adapter
        /// index straight into it, and the event handlers add, update and remove items here before
        /// asking the adapter to redraw.
        /// </summary>
        public List<Conversation> selectedUserChat = new List<Conversation>();
        /// <summary>
        /// These hold the intent extras read in OnCreate. Each one is "default" when the extra is
        /// absent.
        /// </summary>
        private string _selectedName, _forwardmsgType, _fileType, _fileformat,_fileName;
        string _viewOpenedFrom;
        string _broadcastTitle;
        /// <summary>
        /// Set to true in OnTouch when the keyboard is shown. _emoji_Click and Ivrecord_Click read
        /// it to decide whether to hide the keyboard before opening their panel.
        /// </summary>
        public bool IsSoftKeyboardDisplayed;
        string imgfilepath = string.Empty, videofilepath = string.Empty;
        ConversationAdapter conversationadapter;
        ActionMode _actionMode;
        /// <summary>
        /// One entry per selected list row, with its message type. OnPrepareActionMode reads these
        /// to decide whether Copy is offered.
        /// </summary>
        List<SelectionItem> sel_item = new List<SelectionItem>();
        Handler mHandler;
        string userName;
        RelativeLayout emojilayout, recordlayout;
        LinearLayout _broadcastcontactsinfo;
        string _forwardMsg;
        string _filePath;
        string _Userlaststatus;
        /// <summary>
        /// The three static copy fields and msg_text are shared by every instance of the activity;
        /// OnListItemSelect resets selected_text and msg_text whenever the selection changes.
        /// </summary>
        static string selected_text;
        static string msg_time;
        IMenu menu;
        static string opponent_name = string.Empty;
        static string msg_text = string.Empty;
        /// <summary>
        /// Minimum peer app versions per platform. SendMessage compares the contact's reported
        /// version against these to choose how the message SenderId is generated.
        /// </summary>
        public static string androidAppVersion = "2.0.3";
        public static string iOSAppVersion = "1.2.3";        
        PopupWindow windowPopup;
        GridView fileoptionsgridview;        
        List<FileOptionsGridItem> griditems;
        FileOptionsGridAdapter adapter;
        public List<Conversation> draftlist = new List<Conversation>();
        List<Conversation> forwardMsgsList = new List<Conversation>();
        /// <summary>
        /// Request codes passed to StartActivityForResult; OnActivityResult dispatches on them.
        /// </summary>
        public const int PickImageId = 1;
        public const int EditImageId = 4;
        private const int PICK_FROM_CAMERA = 2;
        private const int Pick_VIDEO_File = 3;
        private const int PICKFILE_RESULT_CODE = 5;
        private const int AUDIO_GALLERY_REQUEST_CODE = 6;
        public string broadcastuniqueId=string.Empty;
        /// <summary>
        /// Recomputed by OnPrepareActionMode from sel_item and reset after it hides Copy.
        /// </summary>
        bool is_filetype;        
        /// <summary>
        /// The base file names and output URIs given to the camera and video capture intents.
        /// OnActivityResult rebuilds the capture paths from these names.
        /// </summary>
        string camFileName = string.Empty, camViedoFileName = string.Empty;
        private Android.Net.Uri uri_cam,uri_cam_video;
        
        Chronometer chronometer;
        ImageView iv_audRecord, iv_recording, iv_play, iv_pause, iv_recordSend, iv_cancel;
        AudioRecord audRecorder;
        MediaPlayer player;
        /// <summary>
        /// Written on the UI thread and polled by the RecordAudio loop on its own thread. Volatile
        /// makes the loop see the change to false promptly.
        /// </summary>
        private volatile bool _isRecording;
        /// <summary>
        /// Ticks once a second into DisplayTimeEvent, both while recording and while playing the
        /// recording back.
        /// </summary>
        System.Timers.Timer _recordTimer;
        /// <summary>
        /// Seconds shown on the chronometer. Starting playback resets it to 0, so the clock shows
        /// playback time.
        /// </summary>
        int duration;
        string audioFileName;
        Java.IO.File audFile;
        /// <summary>
        /// Zero means no MediaPlayer has been prepared for the current recording yet.
        /// CloseAudioView and the cancel dialog reset it.
        /// </summary>
        int count;
        int playDuratin;
        /// <summary>
        /// Last list scroll state. UpdateProgressView only touches row views while this is Idle.
        /// </summary>
        ScrollState mScrollState;
        int recordDuration;
        IParcelable mListViewState;
        /// <summary>
        /// Result of the last file upload in SendMessage. Only a true value lets a non-text message
        /// be sent over XMPP.
        /// </summary>
        bool IsFileUploaded;
        /// <summary>
        /// Handlers created as lambdas are kept in these fields because an anonymous lambda can
        /// only be unsubscribed through the same delegate reference, which OnDestroy does.
        /// </summary>
        OnContactsChanged contactsChanged;
        OnMessageEvaporated messageEvaporated;
        OnFileDownloadStatusChanged fileDownloadStatusChanged;
        Action<Emojicon> emojiClicked;
        Action<View> emojiconBackspaceClicked;
        /// <summary>
        /// Set by a long press on the Audio or Files attach options. It is consumed by
        /// OnActivityResult, which adds the Evaporate flag to the sent file.
        /// </summary>
        bool IsFileEvaporateEnabled;
        /// <summary>
        /// Static, so when a contact's platform is neither "0" nor "1" the comparison in
        /// SendMessage uses whatever value an earlier send left here.
        /// </summary>
        static System.Version TargetVersion;
        /// <summary>
        /// Clock text in mm:ss written by DisplayTimeEvent. Empty means no tick happened, which the
        /// send handlers treat as an empty recording.
        /// </summary>
        string _fileDuration = string.Empty;
        /// <summary>
        /// Counts kept by OnListItemSelect: all selected rows, and the selected rows that are not
        /// plain or broadcast text.
        /// </summary>
        int forwardFilesCount = 0, copyMsgsCount = 0;
        int forwardSelectedItemPosition;
        /// <summary>
        /// False means userName names a broadcast distribution list rather than a contact. Much of
        /// the UI and sending logic branches on this.
        /// </summary>
        bool _isContactExist;

        /// <summary>
        /// Row views looked up by UpdateProgressView and then used inside the UI-thread callbacks
        /// it posts.
        /// </summary>
        ImageView fileimageview;
        ImageView ivAudCancel, ivPlay;
        ProgressBar filelayoutpgBar, videolayoutpgbr, audioLayoutpgbar, audPBar;
        Button btnretry;
        ImageButton btncancel, btnplay;         

        protected override void OnCreate(Bundle bundle)
        {
            // The base class runs first, so the window and the support action bar exist before the
            // flags and the content view are set.
            base.OnCreate(bundle);

            // Any exception below is reported with the message text and ends setup at that point,
            // leaving the screen only partly wired.
            try
            {


                // FLAG_SECURE keeps the chat out of screenshots and off non-secure displays.
                Window.SetFlags(WindowManagerFlags.Secure, WindowManagerFlags.Secure);

                SetContentView(Resource.Layout.conversationview);

                // Every missing extra becomes the "default" sentinel string. Later checks compare
                // against "default" rather than null.
                userName = Intent.GetStringExtra("ConversationContact") ?? "default";
                _forwardmsgType = Intent.GetStringExtra("ForwardMsgType") ?? "default";
                _fileName = Intent.GetStringExtra("FileName") ?? "default";
                _fileType = Intent.GetStringExtra("FileType") ?? "default";
                _fileformat = Intent.GetStringExtra("MsgFormat") ?? "default";
                _filePath = Intent.GetStringExtra("FilePath") ?? "default";
                _forwardMsg = Intent.GetStringExtra("ForwardMsg") ?? "default";
                _viewOpenedFrom = Intent.GetStringExtra("ViewOpenedFrom") ?? "default";

                // Messages forwarded from another chat arrive as a JSON list of Conversation
                // objects and are resent further down in OnCreate.
                if (Intent.GetStringExtra("ForwardMsgsSelectedList") != null)
                {
                    forwardMsgsList = JsonConvert.DeserializeObject<List<Conversation>>(Intent.GetStringExtra("ForwardMsgsSelectedList"));
                }

                // A name that is not a known contact is treated as a broadcast distribution, and
                // that list's name becomes the title.
                _isContactExist = DataAccess.IsContactExists(userName);
                
                if (!_isContactExist)
                {
                    var distribution = DataAccess.GetDistributionDetails(userName);
                    _selectedName = distribution.Name;
                    _broadcastTitle = distribution.Name;
                }
                else
                {
                    _selectedName = DataAccess.GetContactName(userName);
                }

                // When opened from a notification with network available, the XMPP connection is
                // reopened unless it is already connected or connecting.
                if (_viewOpenedFrom.Equals("Notification") && Util.IsNetworkAvailable)
                {
                    try
                    {
                        if ((Manager.ConnectionStatus != XmppConnectionStatus.Connected) && (Manager.ConnectionStatus != XmppConnectionStatus.Connecting))
                        {
                            // The status is set to Connecting before XmppOpen, so other callers
                            // checking the same status do not start a second open.
                            Manager.ConnectionStatus = XmppConnectionStatus.Connecting;
                            Manager.XmppOpen();
                        }
                    }
                    catch (System.Exception ex)
                    {
                        if (Insights.IsInitialized)
                        {
                            Insights.Report(ex, new Dictionary<string, string>
                             {
                             { "source file", "ConversationActivity.cs" },
                             { "method name", "ViewOpened From Notification" },
                             { "Issue", "While opening xmpp xonnection From Notification" }
                             }, Xamarin.Insights.Severity.Warning);
                        }
                    }
                }

                // Coming from broadcast creation, the static selected-name lists in the contacts
                // screens are cleared so the next broadcast starts empty.
                if (_viewOpenedFrom.Equals("BroadcastActivity"))
                {
                    ContactsAdapter._broadcastselectednames = null;
                    ContactsFragment.broadcastselectednames = null;
                }

                edmessage = FindViewById<EmojiconEditText>(Resource.Id.edmessage);
                msglistView = FindViewById<ListView>(Resource.Id.msglistview);
                _emojiView = FindViewById<ImageView>(Resource.Id.emoji);
                ivsend = FindViewById<ImageView>(Resource.Id.ivsend);
                ivrecord = FindViewById<ImageView>(Resource.Id.ivmic);

                chronometer = FindViewById<Chronometer>(Resource.Id.chronometer1);
                iv_audRecord = FindViewById<ImageView>(Resource.Id.iv_audRecord);
                iv_recording = FindViewById<ImageView>(Resource.Id.iv_audio);
                iv_play = FindViewById<ImageView>(Resource.Id.iv_play);
                iv_pause = FindViewById<ImageView>(Resource.Id.iv_pause);
                iv_recordSend = FindViewById<ImageView>(Resource.Id.iv_recordSend);
                iv_cancel = FindViewById<ImageView>(Resource.Id.iv_cancel);

                // Contacts start with the mic button and switch to send once text is typed.
                // Broadcasts only get the send button.
                if (_isContactExist)
                {
                    ivsend.Visibility = ViewStates.Gone;
                    ivrecord.Visibility = ViewStates.Visible;
                    
                }
                else
                {
                    ivrecord.Visibility = ViewStates.Gone;
                    ivsend.Visibility = ViewStates.Visible;
                }

                // The recording panel starts with only the record button visible. The other
                // buttons are revealed as recording moves through record, stop, play and send.
                iv_recording.Visibility = ViewStates.Gone;
                iv_recordSend.Visibility = ViewStates.Gone; iv_cancel.Visibility = ViewStates.Gone;
                iv_play.Visibility = ViewStates.Gone; iv_pause.Visibility = ViewStates.Gone;
                
                iv_audRecord.Click += Iv_audRecord_Click;
                iv_recording.Click += Iv_recording_Click;
                iv_play.Click += Iv_play_Click;
                iv_pause.Click += Iv_pause_Click;
                iv_cancel.Click += Iv_cancel_Click;
                iv_recordSend.Click += iv_recordSend_Click;
                iv_recordSend.LongClick += iv_recordSend_LongClick;

                // The stock title is replaced by the custom view inflated below: avatar, name and
                // status line.
                var actionBar = SupportActionBar;
                actionBar.SetDisplayShowHomeEnabled(false);
                actionBar.SetDisplayShowTitleEnabled(false);

                LayoutInflater layoutinflater = LayoutInflater.From(this);
                View view = layoutinflater.Inflate(Resource.Layout.conversationtitleview, null);
                _auserIconView = view.FindViewById<CircleImageView>(Resource.Id.user_icon);
                _ausernametv = view.FindViewById<TextView>(Resource.Id.ausertxt);
                _astatustv = view.FindViewById<TextView>(Resource.Id.statustxt);
                _broadcastcontactsinfo = view.FindViewById<LinearLayout>(Resource.Id.broadcastinfolayout);

                // For broadcasts, tapping the title area opens the distribution details with the
                // list id and its title.
                if (_viewOpenedFrom.Equals("BroadcastActivity") || !_isContactExist)
                {
                    _broadcastcontactsinfo.Click += (object sender, EventArgs e) =>
                    {
                        Intent BroadcastDetail = new Intent(this, typeof(BroadcastDetailedActivity));
                        BroadcastDetail.SetFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop);
                        BroadcastDetail.PutExtra("ConversationContact", userName);
                        BroadcastDetail.PutExtra("BroadcastTilte", _broadcastTitle);
                        StartActivity(BroadcastDetail);
                    };
                }
                emojilayout = FindViewById<RelativeLayout>(Resource.Id.emojicons);
                // The emoji picker fragment is placed into the emojicons container. The
                // container's visibility is toggled by _emoji_Click.
                SupportFragmentManager.BeginTransaction().Replace(Resource.Id.emojicons, new EmojiconsFragment()).Commit();
                recordlayout = FindViewById<RelativeLayout>(Resource.Id.recorditems);               

                // Long names are cut to fit the action bar. A 25-character name shows its first 20
                // characters plus "...", 23 characters in all.
                if (_selectedName.Length > 20)
                {
                    _ausernametv.Text = _selectedName.Substring(0, 20) + "...";
                }
                else
                {
                    _ausernametv.Text = _selectedName;
                }

                // The chat bot conversation never offers voice recording.
                if (userName.Equals(Manager.chatBotuserId))
                {
                    ivrecord.Visibility = ViewStates.Gone;
                    ivsend.Visibility = ViewStates.Visible;
                }

                // Contacts show their stored profile picture when the file exists, and broadcasts
                // always show the broadcast icon.
                if (userName != null && _isContactExist)
                {
                    // Profile Image
                    if (System.IO.File.Exists(Util.ProfileDirectory(userName)))
                        UpdateProfile();
                    else
                        _auserIconView.SetImageResource(Resource.Drawable.DefaultProfileImg);

                }
                else if (!_isContactExist)
                {
                    //Broadcast
                    _auserIconView.SetImageResource(Resource.Drawable.broadcast_icon);
                }
                else
                {
                    _auserIconView.SetImageResource(Resource.Drawable.DefaultProfileImg);
                }

                // Removing before adding keeps a single subscription even if this method runs
                // again for the same instance.
                Manager.UserPresenceChanged -= Manager_UserPresenceChanged;
                Manager.UserPresenceChanged += Manager_UserPresenceChanged;

                // Asks Manager for the contact's last activity. Presence changes then arrive
                // through Manager_UserPresenceChanged.
                Manager.GetLastActivity(userName);

                UpdateUserStatus();
                // Contact updates can arrive off the UI thread, so status and avatar are refreshed
                // through RunOnUiThread.
                DataAccess.ContactsChanged += contactsChanged = delegate
                {
                    this.RunOnUiThread(() =>
                   {
                       UpdateUserStatus();
                       UpdateProfile();

                   });
                };

                _auserIconView.Click += _auserIconView_Click;

                actionBar.CustomView = view;
                actionBar.SetDisplayShowCustomEnabled(true);

                // These tell Manager that a chat screen is in front and which name it shows.
                // OnPause and OnBackPressed clear them.
                Manager.AppinChatView = true;
                Manager.ChatUserName = _selectedName;
                msglistView.Divider = null;
                msglistView.DividerHeight = 0;

                // The keyboard stays hidden until the user touches the message box; see OnTouch.
                Window.SetSoftInputMode(SoftInput.StateHidden);
                edmessage.SetOnTouchListener(this);
                edmessage.SetOnEditorActionListener(this);
                ivsend.Click += ivsend_Click;
                ivrecord.Click += Ivrecord_Click;
                ivsend.LongClick += Ivsend_LongClick;
                _emojiView.Click += _emoji_Click;

                // The stored lambdas route emoji taps and backspace from the shared fragment into
                // this screen's edit box.
                EmojiconsFragment.EmojiClicked += emojiClicked = (e) =>
                {
                    EmojiconsFragment.Input(edmessage, e);
                };

                EmojiconsFragment.EmojiconBackspaceClicked += emojiconBackspaceClicked = (v) =>
                {
                    EmojiconsFragment.Backspace(edmessage);
                };

                // ToList makes a private, mutable list that the adapter and the event handlers
                // share.
                selectedUserChat = DataAccess.GetSpecificContactChatLog(userName).ToList();
                conversationadapter = new ConversationAdapter(this, selectedUserChat, msglistView);
                msglistView.Adapter = conversationadapter;

                conversationadapter.NotifyDataSetChanged();

                // Jumps to the newest message, which is last in the list.
                if (selectedUserChat.Count > 0)
                {
                    msglistView.SetSelection(conversationadapter.Count - 1);
                }
                msglistView.ChoiceMode = ChoiceMode.Multiple;
                msglistView.ItemClick += Chat_ItemClick;
                msglistView.ItemLongClick += Chat_ItemLongClick;
                // Used only to delay the "Paused" command in Message_AfterTextChanged.
                mHandler = new Handler();
                edmessage.TextChanged += Message_TextChanged;
                edmessage.AfterTextChanged += Message_AfterTextChanged;
                Manager.MessageReceived -= Manager_MessageReceived;
                Manager.MessageReceived += Manager_MessageReceived;
                DataAccess.MessageStatusChanged -= DataAccess_MessageStatusChanged;
                DataAccess.MessageStatusChanged += DataAccess_MessageStatusChanged;
                // Removes an evaporated message by database id. An unknown id gives null, and
                // Remove(null) changes nothing; the adapter is told on the UI thread.
                DataAccess.MessageEvaporated += messageEvaporated = (int id) =>
               {
                   var msg = selectedUserChat.Where(v => v.Id == id).FirstOrDefault();
                   selectedUserChat.Remove(msg);

                   this.RunOnUiThread(() =>
                    {
                        conversationadapter.NotifyDataSetChanged();
                    });
               };
                // SingleOrDefault expects at most one loaded message per id and throws if two
                // share it. An unknown id is ignored.
                DataAccess.FileDownloadStatusChanged += fileDownloadStatusChanged = (int id, FileDownloadStatus fileStatus) =>
               {
                   var msg = selectedUserChat.Where(v => v.Id == id).SingleOrDefault();
                   if (msg != null)
                   {
                       msg.FileDownloadStatus = fileStatus;
                       this.RunOnUiThread(() =>
                       {
                           conversationadapter.NotifyDataSetChanged();
                       });
                   }

               };
                FileManager.FileProgressChanged -= FileManager_FileProgressChanged;
                FileManager.FileProgressChanged += FileManager_FileProgressChanged;

                // Each forwarded message is sent through SendMessage with its stored MessageType,
                // in list order, so evaporating and normal messages take the same path.
                if ((forwardMsgsList!=null) && forwardMsgsList.Count>0)
                {
                    foreach (var cmsg in forwardMsgsList)
                    {
                        if (cmsg.IsEvaporate)
                        {
                            SendMessage(cmsg.Message, cmsg.MessageType);
                        }
                        else
                        {
                            SendMessage(cmsg.Message, cmsg.MessageType);
                        }
                        
                    }
                }

                // Enum.Parse needs _forwardmsgType to name MsgFormat values. A missing extra
                // ("default") makes it throw, and the outer catch ends OnCreate.
                if (_forwardMsg != "default")
                {
                    if (_fileformat == "Normal" || _fileformat == "default")
                        SendMessage(_forwardMsg, (MsgFormat)Enum.Parse(typeof(MsgFormat), _forwardmsgType));
                    else
                        SendMessage(_forwardMsg, (MsgFormat)Enum.Parse(typeof(MsgFormat), _forwardmsgType));

                    // After the forwarded text, _fileName is sent as a separate message typed by
                    // _fileType. Any other _fileType value sends nothing extra.
                    switch (_fileType)
                    {
                        case "Image":
                            SendMessage(_fileName, MsgFormat.Image);
                            break;
                        case "Audio":
                            SendMessage(_fileName, MsgFormat.Audio);
                            break;
                        case "Video":
                            SendMessage(_fileName, MsgFormat.Video);
                            break;
                        case "File":
                            SendMessage(_fileName, MsgFormat.File);
                            break;
                        case "Location":
                            SendMessage(_fileName, MsgFormat.Location);
                            break;
                    }
                }
                else if (_fileType != "default" && _fileformat != "default")
                {

                    switch (_fileType)
                    {
                        case "Image":
                            if (_fileformat.Equals("Evaporate"))
                                SendMessage(_fileName, MsgFormat.Evaporate | MsgFormat.Image);
                            else
                                SendMessage(_fileName, MsgFormat.Image);
                            break;
                        case "Video":
                            if (_fileformat.Equals("Evaporate"))
                                SendMessage(_fileName, MsgFormat.Evaporate | MsgFormat.Video);
                            else
                                SendMessage(_fileName, MsgFormat.Video);
                            break;
                        case "Location":
                            if (_fileformat.Equals("Evaporate"))
                                SendMessage(_fileName, MsgFormat.Evaporate |MsgFormat.Location);
                            else
                                SendMessage(_fileName, MsgFormat.Location);
                            break;
                    }
                }

                // Mark all messages as seen

                DataAccess.UpdateMessageSeenStatus(userName, _selectedName);

                 // Only the first stored draft is restored into the box; OnDestroy and
                 // OnBackPressed write or delete it.
                 var draftmsg = DataAccess.GetDraftMessage(userName);
                 if ((draftmsg.Count) > 0)
                 {
                     string message = draftmsg[0].DraftMsg;
                     edmessage.Text = message;
                 }

                 msglistView.ScrollStateChanged += MsglistView_ScrollStateChanged;

                 // register for call state change events
                BroadcastReceivers.GSMCallStateChanged -= GSMState_Changed;
                BroadcastReceivers.GSMCallStateChanged += GSMState_Changed;

            }
            catch (System.Exception ex)
            {
                if (Insights.IsInitialized)
                {
                    Insights.Report(ex, new Dictionary<string, string>
                        {
                        { "source file", "ConversationActivity.cs" },
                        { "method name", "OnCreate" },
                        { "Issue",ex.Message }
                        }, Xamarin.Insights.Severity.Warning);
                }
            }
        }

        /// <summary>
        /// Presence events for every user arrive here, so events for anyone but this chat's user
        /// are dropped before touching the UI.
        /// </summary>
        private void Manager_UserPresenceChanged(string username)
        {
            if (username != userName)
                return;
            RunOnUiThread(() =>
            {
                UpdateUserStatus();
                // Marks the avatar border with a fixed color once a presence update for this user
                // arrives.
                _auserIconView.BorderColor = Convert.ToInt32(Color.ParseColor("#00C853"));
            });
        }

        /// <summary>
        /// Playback lives in the adapter's MediaPlayer. Pausing it and redrawing lets the row show
        /// its paused state.
        /// </summary>
        private void GSMState_Changed()
        {
            //Stop the MediaFiles(Audio/Video) playing if any incoming call while the user is in ConversationActivity
            if (conversationadapter.player != null && conversationadapter.player.IsPlaying)
            {
                conversationadapter.player.Pause();
                conversationadapter.NotifyDataSetChanged();
            }
        }
        /// <summary>
        /// Only real contacts have a profile to open. Taps on a broadcast avatar do nothing.
        /// </summary>
        private void _auserIconView_Click(object sender, EventArgs e)
        {
            if (_isContactExist)
            {
                Intent intentObj = new Intent(this, typeof(ProfileFullView));
                intentObj.PutExtra("profilefilepath", Util.ProfileDirectory(userName));
                intentObj.PutExtra("UserName", userName);
                StartActivity(intentObj);
            }           
        }

        private void MsglistView_ScrollStateChanged(object sender, AbsListView.ScrollStateChangedEventArgs e)
        {
            mScrollState = e.ScrollState;
        }

        /// <summary>
        /// Upload and download progress arrives from FileManager. Values over 100 are dropped
        /// before the row is updated.
        /// </summary>
        private void FileManager_FileProgressChanged(int id, int prog_value)
        {
            RunOnUiThread(async () =>
            {
                if (prog_value <= 100)
                {
                    await UpdateProgressView(prog_value, id);
                }
            });
        }

        /// <summary>
        /// Finds the visible row for msgid and updates its progress widgets. The lookup runs in
        /// Task.Run, and each widget change is posted back with RunOnUiThread.
        /// </summary>
        public Task UpdateProgressView(int progress, int msgid)
        {
            var message = selectedUserChat.Where(v => v.Id == msgid).SingleOrDefault();
            return Task.Run(() =>
            {
                // Rows are recycled while the list scrolls, so updates are skipped unless it is
                // idle. A later progress event updates the row once scrolling stops.
                if (mScrollState == ScrollState.Idle)
                {
                    int firstVisiblePosition = msglistView.FirstVisiblePosition;

                    // Walks only the visible adapter positions. GetChildAt needs the offset from
                    // the first visible one: with first 10 and j 12 the row is child 2.
                    for (int j = firstVisiblePosition, k = msglistView.LastVisiblePosition; j <= k; j++)
                    {
                        if (msgid == conversationadapter.GetConversationItem(j).Id)
                        {
                            var view = msglistView.GetChildAt(j - firstVisiblePosition);
                            if (view != null)
                            {

                                View retry = view.FindViewById(Resource.Id.filerecbtnRetry);
                                btncancel = view.FindViewById<ImageButton>(Resource.Id.fileBtnCancel);

                                // The switch matches exact MsgFormat values, so a type combined
                                // with Evaporate matches no case and its row is not updated here.
                                switch (message.MessageType)
                                {
                                    case MsgFormat.File:
                                        fileimageview = view.FindViewById<ImageView>(Resource.Id.fileotherview);
                                        filelayoutpgBar = view.FindViewById<ProgressBar>(Resource.Id.fileprogressbar);
                                        RunOnUiThread(() =>
                                        {
                                            // At 100 percent the progress bar, cancel and retry
                                            // controls are hidden and the file icon is shown.
                                            if (filelayoutpgBar.Progress <= 100)
                                            {
                                                filelayoutpgBar.Progress = progress;
                                                if (filelayoutpgBar.Progress == 100)
                                                {
                                                    filelayoutpgBar.Visibility = ViewStates.Gone;
                                                    btncancel.Visibility = ViewStates.Gone;
                                                    retry.Visibility = ViewStates.Gone;
                                                    fileimageview.Visibility = ViewStates.Visible;
                                                }
                                            }

                                        });
                                        break;

                                    // When a video transfer finishes, the progress bar gives way
                                    // to the play button.
                                    case MsgFormat.Video:
                                        videolayoutpgbr = view.FindViewById<ProgressBar>(Resource.Id.videoprogressbar);
                                        btnplay = view.FindViewById<ImageButton>(Resource.Id.btnplay);
                                        RunOnUiThread(() =>
                                        {
                                            if (videolayoutpgbr.Progress <= 100)
                                            {
                                                videolayoutpgbr.Progress = progress;
                                                if (videolayoutpgbr.Progress == 100)
                                                {
                                                    videolayoutpgbr.Visibility = ViewStates.Gone;
                                                    btncancel.Visibility = ViewStates.Gone;
                                                    retry.Visibility = ViewStates.Gone;
                                                    btnplay.Visibility = ViewStates.Visible;
                                                }
                                            }

                                        });
                                        break;
                                    // Audio rows swap their initial progress bar for the
                                    // determinate one, then show the play icon at 100.
                                    case MsgFormat.Audio:
                                        audPBar = view.FindViewById<ProgressBar>(Resource.Id.audiosndprogress);
                                        audioLayoutpgbar = view.FindViewById<ProgressBar>(Resource.Id.audrecprogress);
                                        ivAudCancel = view.FindViewById<ImageView>(Resource.Id.audcanceltext);
                                        ivPlay = view.FindViewById<ImageView>(Resource.Id.playaudioplay);
                                        RunOnUiThread(() =>
                                        {
                                            if (audioLayoutpgbar.Progress <= 100)
                                            {
                                                audPBar.Visibility = ViewStates.Gone;
                                                audioLayoutpgbar.Visibility = ViewStates.Visible;
                                                audioLayoutpgbar.Progress = progress;
                                                if (audioLayoutpgbar.Progress == 100)
                                                {
                                                    ivAudCancel.Visibility = ViewStates.Gone;
                                                    audioLayoutpgbar.Visibility = ViewStates.Gone;
                                                    ivPlay.Visibility = ViewStates.Visible;
                                                }
                                            }

                                        });
                                        break;

                                    // Image rows get no progress update here.
                                    case MsgFormat.Image:
                                        break;
                                }
                            }
                        }
                    }
                }
            });

        }
        /// <summary>
        /// Starts a voice recording. The flag is set before the worker thread starts so
        /// RecordAudio's loop sees true on its first check.
        /// </summary>
        private void Iv_audRecord_Click(object sender, EventArgs e)
        {
            // 1. Start Record Audio
            // 2. Start Record Timer

            try
            {
                _isRecording = true;

                _recordTimer = new System.Timers.Timer();
                _recordTimer.Elapsed += new ElapsedEventHandler(DisplayTimeEvent);
                // A one-second interval makes each DisplayTimeEvent add exactly one second to the
                // clock.
                _recordTimer.Interval = 1000; // Seconds
                duration = 0;
                _recordTimer.Start();

                // Recording Starts here

                new Thread(new ThreadStart(() =>
                {
                    // RecordAudio blocks in its read loop until _isRecording turns false, so it
                    // runs on its own thread.
                    RecordAudio();

                })).Start();

                iv_recording.Visibility = ViewStates.Visible; iv_audRecord.Visibility = ViewStates.Gone;
            }
            catch (System.Exception exUp)
            {
                if (Insights.IsInitialized)
                {
                    Insights.Report(exUp, new Dictionary<string, string>
                        {
                        { "source file", "ConversationActivity.cs" },
                        { "method name", "Iv AudioRecord" },
                        { "Issue",exUp.Message }
                        }, Xamarin.Insights.Severity.Warning);
                }
            }
        }
        /// <summary>
        /// Stops recording and reveals play, send and cancel. The flag is cleared before Stop so
        /// the worker loop exits and writes the final WAV header.
        /// </summary>
        private void Iv_recording_Click(object sender, EventArgs e)
        {

            try
            {
                if (_isRecording)
                {
                    _isRecording = false;
                    _recordTimer.Stop();
                    // If the worker thread is inside Read when the recorder is released, the read
                    // throws and the loop's catch ends the recording.
                    audRecorder.Stop(); audRecorder.Release();
                }
                iv_recording.Visibility = ViewStates.Gone;
                iv_play.Visibility = ViewStates.Visible; iv_recordSend.Visibility = ViewStates.Visible;
                iv_cancel.Visibility = ViewStates.Visible;
            }
            catch (System.Exception)
            {
            }
        }
        /// <summary>
        /// Plays the recorded file in the recording panel. The first press prepares a new
        /// MediaPlayer; later presses resume the same one.
        /// </summary>
        private void Iv_play_Click(object sender, EventArgs e)
        {

            if (recordlayout.Visibility == ViewStates.Visible)
            {
                // recordDuration keeps the recorded length before duration is reused as the
                // playback clock.
                recordDuration = duration;
                if (count == 0)
                {

                    player = new MediaPlayer();
                    player.Reset();
                    try
                    {

                        // Preparing from audFile needs a finished recording. On any failure the
                        // method returns before the play and pause buttons swap.
                        player.SetDataSource(audFile.Path);
                        player.Prepare();
                        duration = 0;
                        count++;
                    }
                    catch (System.IO.IOException)
                    {
                        return;
                    }
                    catch (System.Exception)
                    {
                        return;
                    }


                }
                else
                {

                    // On resume the clock is moved back by playDuratin before playback continues.
                    duration = duration - playDuratin;

                }
                player.Start();
                _recordTimer = new System.Timers.Timer();
                _recordTimer.Elapsed += new ElapsedEventHandler(DisplayTimeEvent);
                _recordTimer.Interval = 1000; // Seconds

                // The watcher thread keeps the timer enabled while the player is playing and stops
                // it when playback ends. Calling Start on a running timer leaves it running.
                new Thread(new ThreadStart(() =>
                {
                    try
                    {
                        while (player.IsPlaying)
                        {
                            _recordTimer.Start();
                        }

                        _recordTimer.Stop();
                    }
                    catch (System.Exception)
                    {
                        // An exception from the player, for example after it is released, closes
                        // the recording panel.
                        CloseAudioView();
                    }



                })).Start();
            }
            // The play/pause swap happens even when the recording panel is hidden.
            iv_play.Visibility = ViewStates.Gone;
            iv_pause.Visibility = ViewStates.Visible;
        }
        /// <summary>
        /// Pausing also pauses the clock, because the watcher thread stops the timer once IsPlaying
        /// turns false.
        /// </summary>
        private void Iv_pause_Click(object sender, EventArgs e)
        {
            try
            {
                if (recordlayout.Visibility == ViewStates.Visible)
                {
                    player.Pause();
                    iv_play.Visibility = ViewStates.Visible; iv_pause.Visibility = ViewStates.Gone;
                }
            }
            catch (System.Exception)
            {
                CloseAudioView();
            }

        }
        /// <summary>
        /// Sends the recorded voice note. A non-empty _fileDuration shows at least one timer tick
        /// happened; otherwise the file is deleted and the user is told it is empty.
        /// </summary>
        private void iv_recordSend_Click(object sender, EventArgs e)
        {
            try
            {
                if (recordlayout.Visibility == ViewStates.Visible)
                {
                    if (player != null && player.IsPlaying)
                    {
                        player.Stop();
                        player.Release();
                    }

                    if (!(string.IsNullOrEmpty(_fileDuration)))
                    {
                        // SendMessage uploads the WAV from the chat folder by the name RecordAudio
                        // chose.
                        SendMessage(audioFileName, MsgFormat.Audio);
                        CloseAudioView();

                        _fileDuration = string.Empty;
                    }
                    else
                    {
                        CloseAudioView();
                        if (audFile.Exists())
                        {
                            audFile.Delete();

                        }
                        _fileDuration = string.Empty;
                        Android.Widget.Toast.MakeText(this, "Audio file is Empty", ToastLength.Short).Show();
                    }
                }
            }
            catch (System.Exception)
            {
                CloseAudioView();
            }
        }
        /// <summary>
        /// A long press sends the same recording as an evaporating audio message. Unlike the tap
        /// handler, it does not check whether the panel is visible.
        /// </summary>
        private void iv_recordSend_LongClick(object sender, View.LongClickEventArgs e)
        {
            if (player != null && player.IsPlaying)
            {
                player.Stop();
                player.Release();
            }

            if (!(string.IsNullOrEmpty(_fileDuration)))
            {
                SendMessage(audioFileName, MsgFormat.Evaporate | MsgFormat.Audio);
                CloseAudioView();

                _fileDuration = string.Empty;
            }
            else
            {
                CloseAudioView();
                if (audFile.Exists())
                {
                    audFile.Delete();

                }
                _fileDuration = string.Empty;
                Android.Widget.Toast.MakeText(this, "Audio file is Empty", ToastLength.Short).Show();
            }
        }
        /// <summary>
        /// Puts the recording panel back in its idle state and hides it. If no timer was ever
        /// created, the Stop call throws and the empty catch absorbs it after all the resets above
        /// have run.
        /// </summary>
        private void CloseAudioView()
        {
            try
            {
                iv_audRecord.Visibility = ViewStates.Visible; iv_recording.Visibility = ViewStates.Gone;
                iv_play.Visibility = ViewStates.Gone; iv_pause.Visibility = ViewStates.Gone;
                iv_recordSend.Visibility = ViewStates.Gone; iv_cancel.Visibility = ViewStates.Gone;
                chronometer.Text = "00:00"; recordlayout.Visibility = ViewStates.Gone;
                _fileDuration = string.Empty; count = 0;
                _recordTimer.Stop();
            }
            catch (System.Exception)
            {
                
            }
        }
        /// <summary>
        /// Discards the recording. The toast is shown only when a file actually existed and was
        /// deleted.
        /// </summary>
        private void Iv_cancel_Click(object sender, EventArgs e)
        {
            try
            {
                if (recordlayout.Visibility == ViewStates.Visible)
                {
                    CloseAudioView();

                    if (audFile.Exists())
                    {
                        audFile.Delete();
                        Android.Widget.Toast.MakeText(this, "Record Deleted Successfully", ToastLength.Short).Show();
                    }
                }
            }
            catch (System.Exception)
            {
                CloseAudioView();
            }
        }

        /// <summary>
        /// Captures microphone audio into a WAV file in the chat's local folder. It writes a zeroed
        /// 44-byte header, appends raw PCM until _isRecording turns false, then rewrites the header
        /// with the real sizes.
        /// </summary>
        public void RecordAudio()
        {

            try
            {

                // The file name is built from a date-based stamp plus ".wav". The send handlers
                // later pass this name to SendMessage.
                audioFileName = string.Format("AUD_SM{0}{1}", Util.GetDateFileFormat, ".wav");

                audFile = new Java.IO.File(Util.LocalFileDirectory(userName, audioFileName));
                System.IO.Stream outputStream = System.IO.File.Open(audFile.Path, FileMode.Create);
                BinaryWriter bWriter = new BinaryWriter(outputStream);

                Byte[] audioData = new Byte[100000];
                // Mono 16-bit PCM at 11025 Hz, with the 100000-byte read array doubling as the
                // recorder's buffer size.
                audRecorder = new AudioRecord(AudioSource.Mic, 11025, ChannelIn.Mono, Encoding.Pcm16bit, audioData.Length);

                long totalAudioLen = 0;
                long totalDataLen = totalAudioLen + 36;
                long longSampleRate = 11025;
                int channels = 1;
                // Bytes per second of PCM: 11025 × 1 channel × 16 bits / 8 = 22050.
                long byteRate = longSampleRate * channels * 16 / 8;


                audRecorder.StartRecording();

                // Only reserves header space. The true lengths are unknown until recording stops.
                WriteWaveFileHeader(bWriter, totalAudioLen, totalDataLen,
                        longSampleRate, channels, byteRate);

                while (_isRecording)
                {
                    try
                    {
                        // Read blocks until data arrives. A negative error code makes the Write
                        // below throw, which ends the loop like any other failure.
                        int numberOfBytes = audRecorder.Read(audioData, 0, audioData.Length);

                        totalAudioLen += numberOfBytes;

                        bWriter.Write(audioData, 0, numberOfBytes);

                    }
                    catch (System.Exception)
                    {
                        break;
                    }
                }

                // Sizes come from the stream position rather than the running count. The RIFF size
                // excludes its first 8 bytes, and the data size excludes all 44 header bytes: one
                // second of audio gives position 22094, RIFF size 22086 and data size 22050.
                totalDataLen = bWriter.BaseStream.Position - 8L;
                totalAudioLen = totalDataLen - 36L;
                UpdateWaveFileHeader(bWriter, totalAudioLen, totalDataLen,
                            longSampleRate, channels, byteRate);

                bWriter.Close();
                outputStream.Close();
            }
            catch (System.Exception)
            {
            }

        }

        /// <summary>
        /// Writes 44 zero bytes so the PCM data starts at the offset the final header expects.
        /// </summary>
        private void WriteWaveFileHeader(BinaryWriter bWriter, long totalAudioLen,
                long totalDataLen, long longSampleRate, int channels, long byteRate)
        {

            Byte[] b0 = new Byte[44];
            bWriter.Write(b0, 0, 44);

        }

        /// <summary>
        /// Overwrites the placeholder with a standard PCM WAV header. Each 32-bit field is split
        /// into four little-endian bytes by shifting and masking.
        /// </summary>
        private void UpdateWaveFileHeader(BinaryWriter bWriter, long totalAudioLen,
                  long totalDataLen, long longSampleRate, int channels, long byteRate)
        {

            // Seeking back to 0 makes this write replace the placeholder instead of appending
            // after the audio.
            bWriter.Seek(0, SeekOrigin.Begin);
            Byte[] header = new Byte[44];
            header[0] = (byte)'R';
            header[1] = (byte)'I';
            header[2] = (byte)'F';
            header[3] = (byte)'F';
            // RIFF chunk size, low byte first. A value of 22086 (0x5646) is stored as 0x46, 0x56,
            // 0, 0.
            header[4] = (byte)(totalDataLen & 0xff);
            header[5] = (byte)((totalDataLen >> 8) & 0xff);
            header[6] = (byte)((totalDataLen >> 16) & 0xff);
            header[7] = (byte)((totalDataLen >> 24) & 0xff);
            header[8] = (byte)'W';
            header[9] = (byte)'A';
            header[10] = (byte)'V';
            header[11] = (byte)'E';
            header[12] = (byte)'f';
            header[13] = (byte)'m';
            header[14] = (byte)'t';
            header[15] = (byte)' ';
            header[16] = 16; // Size of 'fmt ' chunk
            header[17] = 0;
            header[18] = 0;
            header[19] = 0;
            // Format 1 is uncompressed PCM, matching the Pcm16bit encoding used by the recorder.
            header[20] = 1; // Format = 1
            header[21] = 0;
            header[22] = (byte)channels;
            header[23] = 0;
            header[24] = (byte)(longSampleRate & 0xff);
            header[25] = (byte)((longSampleRate >> 8) & 0xff);
            header[26] = (byte)((longSampleRate >> 16) & 0xff);
            header[27] = (byte)((longSampleRate >> 24) & 0xff);
            // The byte rate split the same way: 22050 (0x5622) becomes 0x22, 0x56, 0, 0.
            header[28] = (byte)(byteRate & 0xff);
            header[29] = (byte)((byteRate >> 8) & 0xff);
            header[30] = (byte)((byteRate >> 16) & 0xff);
            header[31] = (byte)((byteRate >> 24) & 0xff);
            // Block align is 2 bytes, one 16-bit sample per frame for mono.
            header[32] = (byte)(2 * 8 / 8); // block align
            header[33] = 0;
            header[34] = 16; // Bits per sample
            header[35] = 0;
            header[36] = (byte)'d';
            header[37] = (byte)'a';
            header[38] = (byte)'t';
            header[39] = (byte)'a';
            // The data chunk length, i.e. the number of PCM bytes after the header.
            header[40] = (byte)(totalAudioLen & 0xff);
            header[41] = (byte)((totalAudioLen >> 8) & 0xff);
            header[42] = (byte)((totalAudioLen >> 16) & 0xff);
            header[43] = (byte)((totalAudioLen >> 24) & 0xff);

            bWriter.Write(header);

        }

        /// <summary>
        /// Runs on a timer thread once a second. It only counts while the recording panel is
        /// visible, and the chronometer text is set on the UI thread.
        /// </summary>
        private void DisplayTimeEvent(object sender, ElapsedEventArgs e)
        {
            if (recordlayout.Visibility == ViewStates.Visible)
            {
                // The counter is formatted as mm:ss: 125 seconds gives minutes 2 and seconds 5,
                // shown as "02:05".
                duration += 1; int minutes = duration / 60;
                int seconds = duration % 60;
                _fileDuration = minutes.ToString("00") + ":" + seconds.ToString("00");

                
                    this.RunOnUiThread(() =>
                    {
                        chronometer.Text = _fileDuration;
                    });                
            }
        }

        /// <summary>
        /// A long press on send makes the typed text evaporating. Broadcasts also carry the
        /// Broadcast flag.
        /// </summary>
        private void Ivsend_LongClick(object sender, View.LongClickEventArgs e)
        {
            if (_isContactExist)
            {
                SendMessage((edmessage.Text), (MsgFormat.Text | MsgFormat.Evaporate));
            }
            else
            {
                SendMessage((edmessage.Text), (MsgFormat.Broadcast | MsgFormat.Evaporate | MsgFormat.Text));
            }
            // The shared clipboard is cleared together with the box, so the paste menu item will
            // be hidden when the menu is next built.
            Util.Clipboard = string.Empty;
            edmessage.Text = string.Empty;
        }

        /// <summary>
        /// Loads the saved profile picture through Picasso, resized and center-cropped to 48×48,
        /// falling back to the default image. Without the file, contacts get the default image and
        /// broadcasts the broadcast icon.
        /// </summary>
        private void UpdateProfile()
        {
            if (System.IO.File.Exists(Util.ProfileDirectory(userName)))
            {
                Picasso.With(this)
                       .Load(new Java.IO.File(Util.ProfileDirectory(userName)))
                       .Resize(48, 48)
                       .CenterCrop()
                       .Placeholder(Resource.Drawable.DefaultProfileImg)
                       .Error(Resource.Drawable.DefaultProfileImg)
                       .Into(_auserIconView);
            }
            else
            {
                if (_isContactExist)
                {
                    _auserIconView.SetImageResource(Resource.Drawable.DefaultProfileImg);
                }
                else
                {
                    _auserIconView.SetImageResource(Resource.Drawable.broadcast_icon);
                }
            }
        }

        /// <summary>
        /// Maps the contact's stored presence to the status text and keeps a copy in
        /// _Userlaststatus. The typing indicator uses that copy to restore the line afterwards.
        /// </summary>
        private void UpdateUserStatus()
        {

            if (_isContactExist)
            {
                var userdetails = DataAccess.GetContact(userName);
                if (userdetails != null)
                {
                    switch (userdetails.Show)
                    {
                        case Matrix.Xmpp.Show.Away:
                        case Matrix.Xmpp.Show.XA:
                            _astatustv.Text = _Userlaststatus = "Away";                            
                            break;
                        case Matrix.Xmpp.Show.Chat:
                            _astatustv.Text = _Userlaststatus = "Online";                            
                            break;
                        case Matrix.Xmpp.Show.Dnd:
                            _astatustv.Text = _Userlaststatus = "DND";                            
                            break;

                        // No show value means plain availability: "Online" when the presence type
                        // is Available, otherwise blank.
                        case Matrix.Xmpp.Show.None:
                            if (userdetails.Type == Matrix.Xmpp.PresenceType.Available)
                            {                                
                                _astatustv.Text= _Userlaststatus = "Online";
                            }
                            else
                            {                               
                                _astatustv.Text=_Userlaststatus = string.Empty;
                            }
                            break;
                    }
                }

            }
            else
            {
                // Broadcasts have no presence, so their status line is a fixed hint.
                _astatustv.Text= _Userlaststatus= "tap for broadcast info";                
            }
        }

        /// <summary>
        /// Matches the update to a loaded message by SenderId. More than one match makes
        /// SingleOrDefault throw, and the empty catch drops the update.
        /// </summary>
        private void DataAccess_MessageStatusChanged(string senderid, MessageStatus status)
        {
            try
            {
                var conversation = selectedUserChat.Where(v => (v.SenderId == senderid)).SingleOrDefault();
                if (conversation != null)
                {
                    conversation.MessageStatus = status;

                    RunOnUiThread(() =>
                    {
                        conversationadapter.NotifyDataSetChanged();
                    });
                }
            }
            catch (System.Exception)
            {

            }
        }

        /// <summary>
        /// Any non-blank text sends a "Composing" command to the peer on every change and turns the
        /// mic button into send.
        /// </summary>
        private void Message_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            if (e.Text.ToString().Trim().Length > 0)
            {
                Manager.SendCommands((userName + "@" + SharedPrefs.TeamDomain), "Composing");
                if (!userName.Equals(Manager.chatBotuserId))
                {
                    ivsend.Visibility = ViewStates.Visible; ivrecord.Visibility = ViewStates.Gone;
                }
            }
            else
            {
                // Clearing the box brings back the mic for normal contacts. Broadcasts and the
                // chat bot keep the send button.
                if(_isContactExist && !userName.Equals(Manager.chatBotuserId))
                {
                    ivsend.Visibility = ViewStates.Gone; ivrecord.Visibility = ViewStates.Visible;
                }
                else
                {
                    ivrecord.Visibility = ViewStates.Gone; ivsend.Visibility = ViewStates.Visible;
                }
            }
        }

        /// <summary>
        /// Handles two kinds of events. A non-null cmsg is a stored chat message; a null cmsg
        /// carries a raw XMPP message used for typing notifications.
        /// </summary>
        void Manager_MessageReceived(Matrix.Xmpp.Client.MessageEventArgs msg, Conversation cmsg)
        {
            try
            {
                if (cmsg != null)
                {

                    if (cmsg.OpponentName.Equals(userName))
                    {
                        // SenderId guards against adding the same message twice. An added message
                        // is marked Seen right away because the chat is open.
                        if (!selectedUserChat.Exists(v => (v.SenderId == cmsg.SenderId)))
                        {
                            selectedUserChat.Add(cmsg);

                            DataAccess.ChangeMessageStatus(cmsg.SenderId, MessageStatus.Seen, false);
                        }

                    }
                }
                else
                {

                    // Typing state comes as Normal-type messages whose body is "Composing" or
                    // "Paused", matched against this chat by display name.
                    if (msg.Message.Body != null && msg.Message.Type == MessageType.Normal)
                    {
                        string displayName = DataAccess.GetContactName(msg.Message.From.User);
                        if (displayName != string.Empty)
                        {
                            if (msg.Message.Body == "Composing" && displayName.Equals(_selectedName))
                            {
                                RunOnUiThread(() =>
                                {
                                    if (_isContactExist)
                                    {
                                        _astatustv.Text = "typing..";
                                    }
                                    else
                                    {
                                        _astatustv.Text = _Userlaststatus;
                                    }
                                });
                            }
                            else if (msg.Message.Body == "Paused" && displayName.Equals(_selectedName))
                            {
                                RunOnUiThread(() =>
                                {
                                    _astatustv.Text = _Userlaststatus;
                                });
                            }
                        }
                    }


                }
            }
            catch (System.Exception)
            {

            }
        }

        /// <summary>
        /// The single send path for all message kinds. It stores the message, shows it, uploads any
        /// file, sends over XMPP when connected and records the chat history. It is async void, so
        /// callers continue as soon as the first await is reached.
        /// </summary>
        public async void SendMessage(string message, MsgFormat format)
        {            
            // Whitespace-only input is refused with a toast, so nothing is stored or sent.
            if (message.Trim().Length == 0)
            {
                Android.Widget.Toast.MakeText(this, "Please enter text to send", ToastLength.Short).Show();
                return;
            }
            else
            {
                var cmsg = new Conversation();
                cmsg.Message = message.Trim();
                cmsg.OpponentName = userName;
                cmsg.IsMine = true;
                cmsg.MessageType = format;
                cmsg.MessageTime = DateTime.Now;
                // Every message starts Unsent. Status changes arrive later through
                // DataAccess_MessageStatusChanged.
                cmsg.MessageStatus = MessageStatus.Unsent;
                cmsg.IsBroadcast = format.HasFlag(MsgFormat.Broadcast);
                cmsg.IsEvaporate = format.HasFlag(MsgFormat.Evaporate);
                var contact = DataAccess.GetContact(userName);

                if (contact != null)
                {
                    if (userName != Manager.chatBotuserId)
                    {
                        #region sendermessageiduser

                        // The SenderId scheme depends on the peer's app version. Newer peers get
                        // Util.GetMessageSenderId; peers at or below the threshold get a
                        // time-based id.
                        if (contact.Version != null && contact.Platform != null)
                        {
                            var inputVersion = new System.Version(contact.Version);
                            switch (contact.Platform)
                            {
                                case "0":
                                    TargetVersion = new System.Version(androidAppVersion);
                                    break;
                                case "1":
                                    TargetVersion = new System.Version(iOSAppVersion);
                                    break;
                            }
                            // A contact on platform "0" reporting "2.1.0" is above 2.0.3 and gets
                            // the Util id; one reporting "2.0.3" is not greater and gets the
                            // time-based id.
                            if (inputVersion > TargetVersion)
                                cmsg.SenderId = Util.GetMessageSenderId();
                            else
                            {
                                // Counts quarter-second steps since a fixed UTC epoch. 1000
                                // seconds elapsed is 1,000,000 ms / 250 = 4000, stored as "4000".
                                var elapsed = (DateTime.Now.ToUniversalTime() - new DateTime(2016, 1, 1, 0, 0, 0, DateTimeKind.Utc));
                                cmsg.SenderId = Convert.ToInt32((elapsed.TotalMilliseconds / 250)).ToString();
                            }

                        }
                        else
                            cmsg.SenderId = Util.GetMessageSenderId();
                        #endregion
                    }
                    else
                    {
                        cmsg.SenderId = Util.GetMessageSenderId();
                    }
                }
                else
                {
                    // With no contact record, only a broadcast gets a SenderId here. A missing
                    // record for a contact leaves SenderId at the Conversation default.
                    if (!_isContactExist)
                    {
                        cmsg.SenderId = Util.GetMessageSenderId();
                    }
                }
                // The database id returned here is what later progress, evaporation and download
                // events use to find this message.
                cmsg.Id = DataAccess.AddNewChatConversation(cmsg);                
                selectedUserChat.Add(cmsg);

                conversationadapter.NotifyDataSetChanged();
                msglistView.SetSelection(conversationadapter.Count - 1);
                IsFileUploaded = false;
            // Upload branches match exact formats, so each file type is uploaded only as itself or
            // with Evaporate added. With no network, IsFileUploaded stays false and the file
            // message is not sent.
            if (format == MsgFormat.Image || format==(MsgFormat.Evaporate|MsgFormat.Image))                    
                {
                    cmsg.FileDownloadStatus = FileDownloadStatus.Started;

                    string imgname = message;
                    string imgpath = Util.LocalFileDirectory(userName,imgname);
                    if (Util.IsNetworkAvailable)
                    {
                        // The file is read from the chat's local folder, where the attach and
                        // recording paths copied or wrote it under this name.
                        IsFileUploaded = await FileManager.UploadFile(imgpath, imgname, SharedPrefs.VoiceUserName, cmsg.Id);

                    }
                    else
                    {
                        Android.Widget.Toast.MakeText(this, "Please check your network connection, and try again", ToastLength.Short).Show();
                    }
                }

                else if (format == MsgFormat.Audio || format == (MsgFormat.Evaporate | MsgFormat.Audio))                    
                {
                    cmsg.FileDownloadStatus = FileDownloadStatus.Started;
                     string audname = message;
                    string audpath = Util.LocalFileDirectory(userName,audname);
                    if (Util.IsNetworkAvailable)
                    {
                        IsFileUploaded = await FileManager.UploadFile(audpath, audname, SharedPrefs.VoiceUserName, cmsg.Id);
                    }
                    else
                    {
                        Android.Widget.Toast.MakeText(this, "Please check your network connection, and try again", ToastLength.Short).Show();
                    }
                }

                else if (format == MsgFormat.Video || format == (MsgFormat.Evaporate | MsgFormat.Video))                    
                {
                    cmsg.FileDownloadStatus = FileDownloadStatus.Started;
                    string vidname = message;
                    string vidpath = Util.LocalFileDirectory(userName,vidname);
                    if (Util.IsNetworkAvailable)
                    {
                        IsFileUploaded = await FileManager.UploadFile(vidpath, vidname, SharedPrefs.VoiceUserName, cmsg.Id);
                    }
                    else
                    {
                        Android.Widget.Toast.MakeText(this, "Please check your network connection, and try again", ToastLength.Short).Show();
                    }
                }
                else if (format == MsgFormat.File || format == (MsgFormat.Evaporate | MsgFormat.File))
                {
                    cmsg.FileDownloadStatus = FileDownloadStatus.Started;
                    string filename = message;
                    string filepath = Util.LocalFileDirectory(userName,filename);
                    if (Util.IsNetworkAvailable)
                    {
                        IsFileUploaded = await FileManager.UploadFile(filepath, filename, SharedPrefs.VoiceUserName,cmsg.Id);
                    }
                    else
                    {
                        Android.Widget.Toast.MakeText(this, "Please check your network connection, and try again", ToastLength.Short).Show();
                    }
                }
                else if (format == MsgFormat.Location || format == (MsgFormat.Evaporate | MsgFormat.Location))
                {
                    cmsg.FileDownloadStatus = FileDownloadStatus.Started;
                    string filename = message;
                    string filepath = Util.LocalFileDirectory(userName, filename);
                    if (Util.IsNetworkAvailable) {
                        IsFileUploaded = await FileManager.UploadFile(filepath, filename, SharedPrefs.VoiceUserName, cmsg.Id); }
                    else
                    {
                        Android.Widget.Toast.MakeText(this, "Please check your network connection, and try again", ToastLength.Short).Show();
                    }
                }

                // Broadcast text is fanned out to the distribution's members, so the member list
                // is loaded only when this is not a contact.
                List<DistributionMember> distributionMembers;
                if (!_isContactExist)
                {
                    distributionMembers = DataAccess.GetDistributionMembers(userName);
                }
                else
                {
                    distributionMembers = null;
                }

                // Combined text formats such as Broadcast|Text are not equal to Text, but
                // IsFileUploaded is false for them, so they fall through to the text branch. A
                // file message goes only to userName, never to distribution members.
                if (cmsg.MessageType != MsgFormat.Text && IsFileUploaded)
                {
                    string messagebody = Util.FormMessageBody(message.Trim(), userName, format);
                    if (Manager.ConnectionStatus == XmppConnectionStatus.Connected)
                    {
                        Manager.SendChat(userName + "@" + SharedPrefs.TeamDomain, messagebody, cmsg.SenderId);
                    }
                }
                else if (cmsg.MessageType.HasFlag(MsgFormat.Text))
                {
                    if (distributionMembers != null)
                    {
                        // Each member gets its own stored message with a fresh GUID SenderId, its
                        // own XMPP send and its own broadcast history row.
                        for (int i = 0; i < distributionMembers.Count; i++)
                        {
                            var membermsg = new Conversation();
                            membermsg.Message = message.Trim();
                            membermsg.OpponentName = distributionMembers[i].UserName;
                            membermsg.IsMine = true;
                            membermsg.MessageType = format;
                            membermsg.MessageTime = DateTime.Now;
                            membermsg.IsBroadcast = format.HasFlag(MsgFormat.Broadcast);
                            membermsg.MessageStatus = MessageStatus.Unsent;
                            membermsg.IsEvaporate = format.HasFlag(MsgFormat.Evaporate);
                            membermsg.SenderId = Guid.NewGuid().ToString("N");
                            membermsg.Id = DataAccess.AddNewChatConversation(membermsg);

                            string memberbody = Util.FormMessageBody(message.Trim(), distributionMembers[i].UserName, format);
                            // When not connected, the member copy is still stored as Unsent;
                            // nothing here retries it.
                            if (Manager.ConnectionStatus == XmppConnectionStatus.Connected)
                            {
                                Manager.SendChat(distributionMembers[i].UserName + "@" + SharedPrefs.TeamDomain, memberbody, membermsg.SenderId);
                            }

                            var memberhistory = new ChatHistory();
                            memberhistory.UserName = distributionMembers[i].UserName;
                            memberhistory.DisplayName = DataAccess.GetContactName(distributionMembers[i].UserName);
                            memberhistory.LastMessage = membermsg.Message;
                            memberhistory.LastSentTime = DateTime.Now;
                            memberhistory.MessageId = membermsg.SenderId;
                            memberhistory.MessageType = format;
                            DataAccess.AddBroadcastChatHistory(memberhistory);
                        }
                    }
                    else
                    {
                        string messagebody = Util.FormMessageBody(message.Trim(), userName, format);
                        if (Manager.ConnectionStatus == XmppConnectionStatus.Connected)
                        {
                            Manager.SendChat(userName + "@" + SharedPrefs.TeamDomain, messagebody, cmsg.SenderId);
                        }
                    }
                }

                // Redraws again after the awaited upload so the row reflects any status change.
                RunOnUiThread(() =>
                {
                    conversationadapter.NotifyDataSetChanged();
                    msglistView.SetSelection(conversationadapter.Count - 1);
                });

                // The chat list entry for this conversation is rewritten with the message just
                // sent; its status is Sent only if the connection is up at this moment.
                var chathistory = new ChatHistory();
                chathistory.UserName = userName;
                if (!_isContactExist)
                {
                    var distribution = DataAccess.GetDistributionDetails(userName);
                    chathistory.DisplayName = distribution.Name;
                }
                else
                {
                    chathistory.DisplayName = _selectedName;
                }
                chathistory.LastMessage = cmsg.Message;
                chathistory.LastSentTime = DateTime.Now;
                chathistory.MessageId = cmsg.SenderId;
                chathistory.MessageType = format;
                if (Manager.ConnectionStatus == XmppConnectionStatus.Connected)
                {
                    chathistory.MessageStatus = MessageStatus.Sent;
                }
                else
                {
                    chathistory.MessageStatus = MessageStatus.Unsent;
                }
                DataAccess.AddNewChatHistoryLog(chathistory, false);
            }
        }

        /// <summary>
        /// The text is passed as a value before the box is cleared, so clearing right after the
        /// call does not affect what is sent.
        /// </summary>
        private void ivsend_Click(object sender, EventArgs e)
        {
            if (_isContactExist)
            {
                SendMessage(edmessage.Text, MsgFormat.Text);
            }
            else
            {
                SendMessage(edmessage.Text, MsgFormat.Broadcast | MsgFormat.Text);
            }
            edmessage.Text = string.Empty;
        }

        /// <summary>
        /// Debounces the "Paused" command: each edit cancels the pending one and schedules another
        /// for one second later. Typing three characters 200 ms apart sends "Paused" once, one
        /// second after the last.
        /// </summary>
        private void Message_AfterTextChanged(object sender, Android.Text.AfterTextChangedEventArgs e)
        {
            mHandler.RemoveCallbacksAndMessages(null);
            mHandler.PostDelayed(() =>
            {
                Manager.SendCommands((userName + "@" + SharedPrefs.TeamDomain), "Paused");
            }, TimeSpan.FromSeconds(1));
        }

        /// <summary>
        /// Toggles the emoji panel. Opening it hides the keyboard and the recording panel so only
        /// one input surface shows.
        /// </summary>
        private void _emoji_Click(object sender, EventArgs e)
        {
            if (emojilayout.Visibility != ViewStates.Visible)
            {
                if (IsSoftKeyboardDisplayed || recordlayout.Visibility != ViewStates.Gone)
                {
                    HideSoftKeyboard();
                    recordlayout.Visibility = ViewStates.Gone;
                    
                }
                emojilayout.Visibility = ViewStates.Visible;
            }
            else
                emojilayout.Visibility = ViewStates.Gone;
        }
        /// <summary>
        /// Toggles the recording panel. Closing it during a recording asks for confirmation first
        /// through CloseAudioRecord.
        /// </summary>
        private void Ivrecord_Click(object sender, EventArgs e)
        {
            if (recordlayout.Visibility != ViewStates.Visible)
            {
                if (IsSoftKeyboardDisplayed || emojilayout.Visibility != ViewStates.Gone)
                {
                    HideSoftKeyboard();
                    emojilayout.Visibility = ViewStates.Gone;
                    
                }
                recordlayout.Visibility = ViewStates.Visible;               
            }
            else if (_isRecording)
            {
                CloseAudioRecord();
            }
            else
            {
                recordlayout.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Asks before discarding an active recording. "Yes" stops the recorder, deletes the file
        /// and resets the panel; "No" keeps the panel open and closes the emoji panel.
        /// </summary>
        private void CloseAudioRecord()
        {
            Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(this);
            Android.App.AlertDialog alertDialog = builder.Create();
            alertDialog.SetTitle("Recording Voice");
            alertDialog.SetIcon(Resource.Drawable.Icon);
            alertDialog.SetMessage("Do you want to cancel recording...?");
            alertDialog.SetButton("Yes", (s, args) =>
            {
                // Clearing the flag first lets the RecordAudio loop end its read loop before the
                // recorder is released.
                _isRecording = false;
                _recordTimer.Stop();
                audRecorder.Stop(); audRecorder.Release();
                if (audFile.Exists())
                {
                    audFile.Delete();
                       
                }
                chronometer.Text = "00:00";
                count = 0; 
                iv_recording.Visibility = ViewStates.Gone;
                iv_play.Visibility = ViewStates.Gone; iv_pause.Visibility = ViewStates.Gone;
                iv_audRecord.Visibility = ViewStates.Visible;
                iv_recordSend.Visibility = ViewStates.Gone; iv_cancel.Visibility = ViewStates.Gone;
                recordlayout.Visibility = ViewStates.Gone;
               
                alertDialog.Dismiss();

            });
            alertDialog.SetButton2("No", (s, args) =>
            {
                HideSoftKeyboard();
                recordlayout.Visibility = ViewStates.Visible;
                if (emojilayout.Visibility == ViewStates.Visible)
                {
                    emojilayout.Visibility = ViewStates.Gone;
                   
                }
            });
            alertDialog.Show();
        }

        public void HideSoftKeyboard()
        {
            InputMethodManager inputMethodManager = (InputMethodManager)GetSystemService(Activity.InputMethodService);
            inputMethodManager.HideSoftInputFromWindow(edmessage.WindowToken, 0);
        }

        /// <summary>
        /// Closes any attach popup left open before the picker launched. Being in the chat also
        /// resets and removes the message notifications.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            global::Android.Util.Log.Debug("ConversationView", "OnResume");
            if (windowPopup != null)
            {
                windowPopup.Dismiss();
            }
            Manager.AppinChatView = true;
            if (BackgroundService.Instance != null)
            {
                BackgroundService.Instance.ResetMessageNotifCount();
                BackgroundService.Instance.RemoveMessageNotification();
            }

        }

        /// <summary>
        /// Leaving the screen clears the in-chat flag, pauses message audio when no phone call is
        /// active, and stops an active recording.
        /// </summary>
        protected override void OnPause()
        {
            try
            {
                Manager.AppinChatView = false;

                if (Manager.GsmIdle)
                {
                    if ((conversationadapter != null) && (conversationadapter.player != null) && conversationadapter.player.IsPlaying)
                    {
                        conversationadapter.player.Pause();
                        conversationadapter.NotifyDataSetChanged();
                    }
                }

                // A recording in progress is stopped but kept, and the panel is switched to play,
                // send and cancel so the user can decide on return.
                if (_isRecording)
                {
                    _isRecording = false;
                    _recordTimer.Stop();
                    audRecorder.Stop(); audRecorder.Release();
                    iv_recording.Visibility = ViewStates.Gone;
                    iv_play.Visibility = ViewStates.Visible; iv_recordSend.Visibility = ViewStates.Visible;
                    iv_cancel.Visibility = ViewStates.Visible;
                }

                System.GC.Collect();

            }
            catch (System.Exception)
            {

            }
            base.OnPause();
            global::Android.Util.Log.Debug("ConversationView", "OnPause");
        }

        /// <summary>
        /// The camera URI is saved because the activity can be recreated while the camera app is in
        /// front. PICK_FROM_CAMERA then checks it in OnActivityResult.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            if (uri_cam != null)
            {
                outState.PutString("CameraImageUri", uri_cam.ToString());             
            }
        }

        protected override void OnRestoreInstanceState(Bundle savedInstanceState)
        {
            base.OnRestoreInstanceState(savedInstanceState);
            if (savedInstanceState.ContainsKey("CameraImageUri"))
            {
                uri_cam = Android.Net.Uri.Parse(savedInstanceState.GetString("CameraImageUri"));               
            }
        }

        /// <summary>
        /// Saves or deletes the draft, stops adapter playback, marks messages seen and removes
        /// every handler added in OnCreate, so the event sources stop calling into this destroyed
        /// activity.
        /// </summary>
        protected override void OnDestroy()
        {

            if (edmessage.Text != string.Empty)
            {
                var insertdraftmessage = new DraftMessage();
                insertdraftmessage.OpponentUser = userName;
                insertdraftmessage.DraftMsg = edmessage.Text;
                DataAccess.SaveDraftMessage(insertdraftmessage);
            }
            else if (edmessage != null && edmessage.Text == string.Empty)
            {
                DataAccess.DeleteDraftMessage(userName);
            }

            if (conversationadapter != null && conversationadapter.player != null && conversationadapter.player.IsPlaying)
            {
                conversationadapter.player.Reset();
                conversationadapter.player.Release();
            }
            // Removes the adapter's pending seek-bar callbacks so they do not run against released
            // playback.
            if (conversationadapter != null)
                conversationadapter.seekHandler.RemoveCallbacks(conversationadapter.run);

            // Mark all messages as seen
            DataAccess.UpdateMessageSeenStatus(userName, _selectedName);
            DataAccess.ContactsChanged -= contactsChanged;
            DataAccess.MessageEvaporated -= messageEvaporated;
            DataAccess.FileDownloadStatusChanged -= fileDownloadStatusChanged;
            DataAccess.MessageStatusChanged -= DataAccess_MessageStatusChanged;
            EmojiconsFragment.EmojiClicked -= emojiClicked;
            EmojiconsFragment.EmojiconBackspaceClicked -= emojiconBackspaceClicked;
            Manager.UserPresenceChanged -= Manager_UserPresenceChanged;
            Manager.MessageReceived -= Manager_MessageReceived;
            FileManager.FileProgressChanged -= FileManager_FileProgressChanged;
            BroadcastReceivers.GSMCallStateChanged -= GSMState_Changed;

            global::Android.Util.Log.Debug("ConversationView", "OnDestroy");
            base.OnDestroy();
        }

        /// <summary>
        /// The menu reference is kept so copy and paste can show or hide the paste item later.
        /// Broadcasts lose call and attach, the chat bot loses attach.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            this.menu = menu;
            base.OnCreateOptionsMenu(menu);

            MenuInflater.Inflate(Resource.Menu.chat_menu, menu);
            if (_viewOpenedFrom.Equals("BroadcastActivity") || !_isContactExist)
            {
                    menu.FindItem(Resource.Id.callchat).SetVisible(false);
                    menu.FindItem(Resource.Id.attachfile).SetVisible(false);
            }
            if (userName.Equals(Manager.chatBotuserId)) {
                    menu.FindItem(Resource.Id.attachfile).SetVisible(false);
                }
            // The paste item is visible only while the app's own clipboard holds text.
            if (Util.Clipboard == null || Util.Clipboard == string.Empty)
            {
                menu.FindItem(Resource.Id.fwdmessage).SetVisible(false);
            }
            else
            {
                menu.FindItem(Resource.Id.fwdmessage).SetVisible(true);
            }
            return true;
        }

        /// <summary>
        /// Outside selection mode a tap opens the message's content. While the action mode is open,
        /// a tap toggles the row's selection instead.
        /// </summary>
        void Chat_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            if (_actionMode == null)
            {
                switch (selectedUserChat[e.Position].MessageType)
                {
                    case MsgFormat.Image:
                    case MsgFormat.Evaporate|MsgFormat.Image:

                        Intent objImageDisplay = new Intent(this, typeof(FileFullViewActivity));
                    objImageDisplay.PutExtra("filename", selectedUserChat[e.Position].Message);
                    objImageDisplay.PutExtra("selcontactname", userName);
                    objImageDisplay.PutExtra("msgfrom", selectedUserChat[e.Position].IsMine);
                    objImageDisplay.PutExtra("Type","User");
                    StartActivity(objImageDisplay);                        
                        break;

                    case MsgFormat.Video:
                    case MsgFormat.Evaporate | MsgFormat.Video:

                        Intent objVideoPlayer = new Intent(this, typeof(FileFullViewActivity));
                    objVideoPlayer.PutExtra("filename", selectedUserChat[e.Position].Message);
                    objVideoPlayer.PutExtra("selcontactname", userName);
                    objVideoPlayer.PutExtra("msgfrom", selectedUserChat[e.Position].IsMine);
                    StartActivity(objVideoPlayer);

                        break;

                    case MsgFormat.Location:
                    case MsgFormat.Evaporate | MsgFormat.Location:

                        string locname = selectedUserChat[e.Position].Message;
                        char[] loc1Sep = { '@', '_'};
                        string[] loc1Array = locname.Split(loc1Sep);
                        string latitude = loc1Array[2];   string longitude=loc1Array[3];
                    string latlong=latitude+","+longitude;
                         
                    // The coordinates are handed to whatever app handles a maps web URL.
                    Intent intent = new Intent(Intent.ActionView);
                    intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop);
                        intent.SetData(Android.Net.Uri.Parse("http://maps.google.com/maps?q=loc:" + latitude + "," + longitude + "(" + latlong + ")"));

                    StartActivity(intent);                       
                        break;

                }


            }
            else if (!conversationadapter.GetConversationItem(e.Position).IsEvaporate && conversationadapter.GetConversationItem(e.Position).MessageType != MsgFormat.Event)
            {
                OnListItemSelect(e.Position);
            }
        }

        /// <summary>
        /// A long press starts selection under the same rules as a tap in selection mode.
        /// </summary>
        void Chat_ItemLongClick(object sender, AdapterView.ItemLongClickEventArgs e)
        {
            if (!conversationadapter.GetConversationItem(e.Position).IsEvaporate && conversationadapter.GetConversationItem(e.Position).MessageType != MsgFormat.Event)
            {
                OnListItemSelect(e.Position);
            }
        }

        /// <summary>
        /// Touch Up on the message box closes an open emoji or recording panel, or shows the
        /// keyboard when none is open. Returning false lets the EditText still handle the touch
        /// itself.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {
            var act = e.Action;
            switch (act)
            {
                case MotionEventActions.Down:
                    break;
                case MotionEventActions.Up:
                    {
                        if (emojilayout.Visibility == ViewStates.Visible || recordlayout.Visibility == ViewStates.Visible)
                        {
                            // An active recording is never dropped by a touch; it goes through the
                            // confirmation dialog.
                            if (_isRecording)
                            {
                                CloseAudioRecord();
                            }
                            else
                            {
                                recordlayout.Visibility = ViewStates.Gone;

                            }

                            emojilayout.Visibility = ViewStates.Gone;

                        }
                        else
                        {
                            IsSoftKeyboardDisplayed = true;
                            ShowSoftKeyboard(edmessage);
                        }
                    }
                    break;

            }
            return false;
        }

        public void ShowSoftKeyboard(View view)
        {
            InputMethodManager manager = (InputMethodManager)GetSystemService(Activity.InputMethodService);
            view.RequestFocus();
            manager.ShowSoftInput(view, 0);
        }

        /// <summary>
        /// Back always saves or clears the draft first. It then closes an open panel if there is
        /// one, and only otherwise leaves the chat.
        /// </summary>
        public override void OnBackPressed()
        {
            copyMsgsCount = 0;
            if (edmessage != null && edmessage.Text != string.Empty)
            {
                var insertdraftmessage = new DraftMessage();
                insertdraftmessage.OpponentUser = userName;
                insertdraftmessage.DraftMsg = edmessage.Text;
                DataAccess.SaveDraftMessage(insertdraftmessage);
            }
            else if (edmessage != null && edmessage.Text == string.Empty)
            {
                DataAccess.DeleteDraftMessage(userName);
            }

            if ((emojilayout != null && emojilayout.Visibility == ViewStates.Visible)||(recordlayout!=null && recordlayout.Visibility==ViewStates.Visible))
            {
                if (_isRecording)
                {
                    CloseAudioRecord();
                }
                else
                {
                        if (emojilayout.Visibility == ViewStates.Visible)
                            emojilayout.Visibility = ViewStates.Gone;
                        else
                            recordlayout.Visibility = ViewStates.Gone;
                }
            }
            else
            {
                Manager.MessageReceived -= Manager_MessageReceived;
                DataAccess.UpdateMessageSeenStatus(userName, _selectedName);
                Manager.AppinChatView = false;
                Manager.ChatUserName = string.Empty;
                // Chats opened from a notification or from a broadcast return to the dashboard,
                // because there may be no screen beneath them; other chats simply finish.
                if (_viewOpenedFrom.Equals("Notification") || !_isContactExist)
                {
                    Intent dashboard = new Intent(this, typeof(DashboardActivity));
                    dashboard.SetFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop);
                    dashboard.PutExtra("Notification", "CoversationView");
                    StartActivity(dashboard);
                    Finish();
                }
                else
                {
                    Finish();
                    base.OnBackPressed();
                }
            }
        }

        public bool OnEditorAction(TextView v, ImeAction actionId, KeyEvent e)
        {
            return false;
        }

        #region ActionMode


        /// <summary>
        /// Runs the action picked in the selection menu. The adapter's selected ids are a sparse
        /// boolean array keyed by list position.
        /// </summary>
        bool ActionMode.ICallback.OnActionItemClicked(ActionMode mode, IMenuItem item)
        {
            try
            {
                switch (item.ItemId)
                {
                    case Resource.Id.menu_delete:
                        var selected = conversationadapter.GetSelectedIds();
                        // Deleting walks selections from last to first so removing from
                        // selectedUserChat does not shift positions still to be processed. With
                        // rows 3 and 7 selected, 7 goes first and row 3 stays valid.
                        for (int i = selected.Size() - 1; i >= 0; --i)
                            if (selected.ValueAt(i))
                            {
                                int position = (int)conversationadapter.GetItem(selected.KeyAt(i));
                                string opponentId = selectedUserChat[position].OpponentName;
                                DateTime msgdate = selectedUserChat[position].MessageTime;
                                string coverfilename = selectedUserChat[position].Message;
                                string coverfilenamewithoutext = System.IO.Path.GetFileNameWithoutExtension(coverfilename);
                                string coverfilepath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "/thumbnails/" + coverfilenamewithoutext + ".png";
                                string thumbimgpath1 = "Encpt-" + coverfilename;

                                int totalMessageCount = selectedUserChat.Count;
                                if (totalMessageCount > 1 || !_isContactExist)
                                {
                                    // When the deleted message has the same time as the newest
                                    // one, or the newest is an Event, the chat list entry is
                                    // rewritten from the second-to-last message.
                                    if ((selectedUserChat[totalMessageCount - 1].MessageTime == selectedUserChat[position].MessageTime) || (selectedUserChat[totalMessageCount - 1].MessageType == MsgFormat.Event))
                                    {
                                        ChatHistory item1 = new ChatHistory();
                                        item1.UserName = opponentId;
                                        if (!_isContactExist)
                                        {
                                            var broadcastDistribution = DataAccess.GetDistributionDetails(opponentId);
                                            // A broadcast whose only message is deleted keeps its
                                            // chat list entry with an empty last message and the
                                            // distribution's creation time.
                                            if (totalMessageCount == 1)
                                            {
                                                item1.DisplayName = broadcastDistribution.Name;
                                                item1.LastMessage = string.Empty;
                                                item1.LastSentTime = broadcastDistribution.CreateTime;
                                            }
                                            else
                                            {

                                                item1.DisplayName = broadcastDistribution.Name;
                                                item1.LastMessage = selectedUserChat[totalMessageCount - 2].Message;
                                                item1.LastSentTime = selectedUserChat[totalMessageCount - 2].MessageTime;
                                                item1.MessageType = selectedUserChat[totalMessageCount - 2].MessageType;
                                            }
                                        }
                                        else
                                        {
                                            string onedisplayName = DataAccess.GetContactName(opponentId);
                                            item1.DisplayName = onedisplayName;
                                            item1.LastMessage = selectedUserChat[totalMessageCount - 2].Message;
                                            item1.LastSentTime = selectedUserChat[totalMessageCount - 2].MessageTime;
                                            item1.MessageType = selectedUserChat[totalMessageCount - 2].MessageType;
                                        }

                                        DataAccess.AddNewChatHistoryLog(item1,false);



                                    }
                                    // Rows are deleted by opponent and message time, not by
                                    // database id.
                                    DataAccess.DeleteSelectedChats(opponentId, msgdate);

                                    // Any thumbnail stored for this file name under the personal
                                    // folder's thumbnails directory is deleted too.
                                    if (coverfilepath != null)
                                    {
                                        Java.IO.File fileDelete = new Java.IO.File(coverfilepath);
                                        fileDelete.Delete();
                                    }
                                    if (selectedUserChat[position].MessageType == MsgFormat.Image)
                                    {

                                        if (System.IO.File.Exists(thumbimgpath1))
                                        {
                                            System.IO.File.Delete(thumbimgpath1);
                                        }
                                        if (selectedUserChat[position].IsMine)
                                        {
                                            Util.DeleteSelectedFile(selectedUserChat[position].Message,selectedUserChat[position].OpponentName);
                                        }
                                        else
                                        {
                                            Util.DeleteSelectedFile(selectedUserChat[position].Message, selectedUserChat[position].OpponentName);
                                        }

                                    }
                                }
                                else if (totalMessageCount == 1 && _isContactExist)
                                {
                                    DataAccess.DeleteChatThread(userName);
                                    if (selectedUserChat[position].MessageType == MsgFormat.Image)
                                    {

                                        if (selectedUserChat[position].IsMine)
                                        {

                                            Util.DeleteSelectedFile(selectedUserChat[position].Message, selectedUserChat[position].OpponentName);

                                        }
                                        else
                                        {
                                            Util.DeleteSelectedFile(selectedUserChat[position].Message, selectedUserChat[position].OpponentName);

                                        }

                                    }

                                }
                                // The in-memory row is removed after its storage is cleaned up,
                                // and the list is redrawn at the bottom.
                                selectedUserChat.Remove(selectedUserChat[position]);
                                RunOnUiThread(() =>
                                {
                                    conversationadapter.NotifyDataSetChanged();
                                    //Set Selction to bottom one
                                    msglistView.SetSelection(conversationadapter.Count - 1);
                                });

                            }
                        mode.Finish();
                        return true;

                    case Resource.Id.menu_copy:
                        var selected1 = conversationadapter.GetSelectedIds();

                        // Copy walks selections in ascending order so multi-message text reads in
                        // chat order.
                        for (int i = 0; i <= selected1.Size() - 1; ++i)
                        {
                            if (selected1.ValueAt(i))
                            {
                                int position = (int)conversationadapter.GetItem(selected1.KeyAt(i));
                                selected_text = selectedUserChat[position].Message;
                                msg_time = selectedUserChat[position].MessageTime.ToString();
                                if (selectedUserChat[position].IsMine)
                                    opponent_name = SharedPrefs.DisplayName;
                                else
                                {
                                    if (!_isContactExist)
                                        opponent_name = SharedPrefs.DisplayName;
                                    else
                                        opponent_name = DataAccess.GetContactName(selectedUserChat[position].OpponentName);
                                }
                                // With several rows each becomes "\t[time] name: text\n" appended
                                // to msg_text. A single row copies just its text.
                                if (selected1.Size() > 1)
                                {
                                    msg_text = msg_text + "\t[" + msg_time + "] " + opponent_name + ": " + selected_text + "\n";
                                }
                                else
                                {
                                    msg_text = selected_text;
                                }
                                // The app-level clipboard fills the paste item in this and other
                                // chats; showing the menu item makes it usable here at once.
                                Util.Clipboard = msg_text;

                                if (!string.IsNullOrEmpty(Util.Clipboard))
                                {
                                    menu.FindItem(Resource.Id.fwdmessage).SetVisible(true);
                                }
                            }

                        }
                        mode.Finish();
                        return true;

                    case Resource.Id.menu_forward:

                        try
                        {
                            List<Conversation> forwardMsgList = new List<Conversation>();
                            var selectedMsgToForward = conversationadapter.GetSelectedIds();
                            // Collected newest first, then reversed, so the forward list keeps
                            // chat order. It is serialized to JSON for the contact picker and this
                            // screen closes.
                            for (int i = selectedMsgToForward.Size() - 1; i >= 0; --i)
                            if (selectedMsgToForward.ValueAt(i))
                            {
                                int position = (int)conversationadapter.GetItem(selectedMsgToForward.KeyAt(i));
                                Conversation msgforward = selectedUserChat[position];
                                forwardMsgList.Add(msgforward);
                            }
                            forwardMsgList.Reverse();
                            
                            Intent Broadcast_Contacts = new Intent(this, typeof(SelectContact));
                            Broadcast_Contacts.SetFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop);
                            Broadcast_Contacts.PutExtra("ForwardMsgList", JsonConvert.SerializeObject(forwardMsgList));
                            StartActivity(Broadcast_Contacts);
                            this.Finish();
                        }
                        catch (System.Exception)
                        {

                        }
                        return true;

                    default:
                        return false;
                }
        }
        catch (ArgumentOutOfRangeException)
        {
                
        }
        catch (System.Exception)
        {

        }                         
        // Exceptions in any action are swallowed, and the click still counts as handled.
        return true;
    }

    bool ActionMode.ICallback.OnCreateActionMode(ActionMode mode, IMenu menu)
    {
        mode.MenuInflater.Inflate(Resource.Menu.context_menu, menu);
        return true;
    }

    /// <summary>
    /// Ending the action mode clears every piece of selection state, so the next selection starts
    /// counting from zero.
    /// </summary>
    void ActionMode.ICallback.OnDestroyActionMode(ActionMode mode)
    {
        sel_item.Clear();
        conversationadapter.RemoveSelection();
            forwardFilesCount = 0;
            copyMsgsCount = 0;
            _actionMode = null;
        }

    public override bool OnOptionsItemSelected(IMenuItem item)
    {
        switch (item.ItemId)
        {
            // Pastes the app clipboard at the cursor, then empties it and hides the item. Text
            // "hello world" with the cursor at 5 and clipboard "X" becomes "helloX world" with the
            // cursor at 6.
            case Resource.Id.fwdmessage:
                if (!string.IsNullOrEmpty(Util.Clipboard))
                    {
                    int cursorPosition = edmessage.SelectionStart;
                    string textBeforeCursor = edmessage.Text.Substring(0, cursorPosition);
                    string textAfterCursor = edmessage.Text.Substring(cursorPosition);
                    edmessage.Text = textBeforeCursor + Util.Clipboard + textAfterCursor;
                    edmessage.SetSelection(textBeforeCursor.Length + Util.Clipboard.Length);
                    Util.Clipboard = string.Empty;
                    menu.FindItem(Resource.Id.fwdmessage).SetVisible(false);


                }
                else
                {
                    menu.FindItem(Resource.Id.fwdmessage).SetVisible(true);
                    }
                    
                return true;
            // Starting a call pauses message audio, opens the dialler for this user and closes the
            // chat. Without network only a toast is shown.
            case Resource.Id.callchat:
                if (Util.IsNetworkAvailable)
                {
                    if ((conversationadapter != null) && (conversationadapter.player != null) && conversationadapter.player.IsPlaying)
                    {
                        conversationadapter.player.Pause();
                        conversationadapter.NotifyDataSetChanged();
                    }
                    Intent diallingIntent = new Intent(this, typeof(DiallingActivity));
                    diallingIntent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop);
                    diallingIntent.PutExtra("DialContact", userName);
                    StartActivity(diallingIntent);
                    Finish();
                }
                else
                {
                    Toast.MakeText(this, "Please check your network connection", ToastLength.Short).Show();
                }

                return true;
            case Resource.Id.attachfile:

                View v = FindViewById<View>(Resource.Id.attachfile);
                ShowFileAttachPopUp(v);

                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Builds the attach popup: full width and 220 dp tall, converted to pixels (440 px at density
    /// 2.0). Grid positions 0 to 5 are what the click handlers switch on, so this order must match
    /// them.
    /// </summary>
    private void ShowFileAttachPopUp(View view)
    {
        LayoutInflater inflater = (LayoutInflater)GetSystemService(LayoutInflaterService);

        var popupview = inflater.Inflate(Resource.Layout.activity_file_options, null);
        windowPopup = new PopupWindow(this.ApplicationContext);
        windowPopup.Width = ViewGroup.LayoutParams.MatchParent;
        windowPopup.Height = (int)Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, 220,
                    this.Resources.DisplayMetrics);
        windowPopup.AnimationStyle = Resource.Style.PopupAnimation;
        windowPopup.Touchable = true;
        windowPopup.Focusable = true;
        windowPopup.OutsideTouchable = true;
        windowPopup.ContentView = popupview;

        fileoptionsgridview = popupview.FindViewById<GridView>(Resource.Id.fileoptions);

        griditems = new List<FileOptionsGridItem>();
        griditems.Add(new FileOptionsGridItem("Gallery", Resource.Drawable.image_gallery));
        griditems.Add(new FileOptionsGridItem("Camera", Resource.Drawable.image_camera));
        griditems.Add(new FileOptionsGridItem("Audio", Resource.Drawable.musicIcon));
        griditems.Add(new FileOptionsGridItem("Video", Resource.Drawable.videofile));
        griditems.Add(new FileOptionsGridItem("Files", Resource.Drawable.filesIcon));
        griditems.Add(new FileOptionsGridItem("Location", Resource.Drawable.locationIcon));

        adapter = new FileOptionsGridAdapter(this, griditems);
        fileoptionsgridview.Adapter = adapter;

        // The grid is created fresh for each popup, so these handlers are attached once per grid.
        fileoptionsgridview.ItemClick += fileoptionsgridview_ItemClick;
        fileoptionsgridview.ItemLongClick += Fileoptionsgridview_ItemLongClick;

        windowPopup.ShowAsDropDown(view);
    }

    /// <summary>
    /// A long press on Audio (2) or Files (4) picks a file to send as evaporating. The flag stays
    /// set until OnActivityResult uses it.
    /// </summary>
    private void Fileoptionsgridview_ItemLongClick(object sender, AdapterView.ItemLongClickEventArgs e)
    {
        switch (e.Position)
        {
            case 2:
                IsFileEvaporateEnabled = true;
                Intent audioIntent = new Intent(Android.Content.Intent.ActionPick, MediaStore.Audio.Media.ExternalContentUri);
                StartActivityForResult(audioIntent, AUDIO_GALLERY_REQUEST_CODE);
                break;
            case 4:
                IsFileEvaporateEnabled = true;
                try
                {
                    Intent chooseFile = new Intent(Intent.ActionGetContent);
                            chooseFile.SetType("*/*");
                    StartActivityForResult(chooseFile, PICKFILE_RESULT_CODE);
                }
                catch (ActivityNotFoundException)
                {
                    Toast.MakeText(this, "Your phone has any file picker apps", ToastLength.Short).Show();
                }
                catch (System.Exception)
                {

                }
                break; 
        }
    }
    /// <summary>
    /// A tap on an option starts the matching picker or capture. Audio and Files clear the
    /// evaporate flag first.
    /// </summary>
    private void fileoptionsgridview_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
    {
        switch (e.Position)
        {
            case 0:
                // The gallery picker allows several items, but OnActivityResult only reads
                // data.Data.
                Intent objImgintent = new Intent();
                objImgintent.SetType("image/*,video/*");
                objImgintent.PutExtra("android.intent.extra.ALLOW_MULTIPLE", true);
                objImgintent.SetAction(Android.Content.Intent.ActionGetContent);
                StartActivityForResult(objImgintent, PickImageId);

                break;
            case 1:
                try
                {
                    Intent objCamIntent = new Intent(MediaStore.ActionImageCapture);
                    // The capture file name and URI are stored before launching so the result
                    // handler can find the photo the camera wrote.
                    camFileName = string.Format("IMG_SM{0}", Util.GetDateFileFormat);
                    uri_cam = Android.Net.Uri.FromFile(new Java.IO.File(Util.GetCameraPath(camFileName)));
                    objCamIntent.PutExtra(MediaStore.ExtraOutput, uri_cam);
                    StartActivityForResult(objCamIntent, PICK_FROM_CAMERA);
                }
                catch (System.Exception)
                {
                    Toast.MakeText(this, "Your phone doesn't have camera support", ToastLength.Short).Show();
                }
                break;
            case 2:
                IsFileEvaporateEnabled = false;
                try
                {
                    Intent audioIntent = new Intent(Android.Content.Intent.ActionPick, MediaStore.Audio.Media.ExternalContentUri);
                    StartActivityForResult(audioIntent, AUDIO_GALLERY_REQUEST_CODE);
                }
                catch (System.Exception)
                {
                    Toast.MakeText(this, "Your phone doesn't have any file explorer related to audio", ToastLength.Short).Show();
                }
                break;
            case 3:

                try
                {
                    Intent objvidintent = new Intent(MediaStore.ActionVideoCapture);
                    // Video capture stores its name and URI the same way. This request uses the
                    // Pick_VIDEO_File code.
                    camViedoFileName = string.Format("VID_SM{0}", Util.GetDateFileFormat);
                    uri_cam_video = Android.Net.Uri.FromFile(new Java.IO.File(Util.GetVideoPath(camViedoFileName)));
                    objvidintent.PutExtra(MediaStore.ExtraOutput, uri_cam_video);
                    StartActivityForResult(objvidintent, Pick_VIDEO_File);
                }
                catch (ActivityNotFoundException)
                {

                    Toast.MakeText(this, "Your phone doesn't have video support", ToastLength.Short).Show();
                }


                break;
            case 4:
                try
                {
                    IsFileEvaporateEnabled = false;
                    Intent chooseFile = new Intent(Intent.ActionGetContent);
                    chooseFile.SetType("*/*");
                    StartActivityForResult(chooseFile, PICKFILE_RESULT_CODE);
                }
                catch (ActivityNotFoundException)
                {
                    Toast.MakeText(this, "Your phone doesn't have any file picker apps", ToastLength.Short).Show();
                }
                catch (System.Exception)
                {

                }
                break;
            case 5:
                // The location option has no action yet beyond a toast.
                Toast.MakeText(this, "Coming soon", ToastLength.Short).Show();
                break;
        }

    }


    /// <summary>
    /// Called after each selection change through Invalidate. Copy is hidden when files are
    /// involved or more than one row is selected, and file selections are capped at five.
    /// </summary>
    bool ActionMode.ICallback.OnPrepareActionMode(ActionMode mode, IMenu menu)
    {
        // The loop overwrites is_filetype for each item, so after it the flag reflects only the
        // last entry in sel_item.
        foreach (var forwardmessages in sel_item)
        {
            if (forwardmessages.item_type == MsgFormat.Text || forwardmessages.item_type == (MsgFormat.Broadcast | MsgFormat.Text))
            {
                is_filetype = false;

            }
            else
            {

                is_filetype = true;
            }
        }

        if (is_filetype || copyMsgsCount>1 )
        {
            menu.FindItem(Resource.Id.menu_copy).SetVisible(false);
            is_filetype = false;
        }
        else
        {
            menu.FindItem(Resource.Id.menu_copy).SetVisible(true);
        }


        // Selecting a sixth file brings forwardFilesCount to 6, and toggling that last file off
        // again brings it back to 5.
        if (forwardFilesCount > 5)
        {
            RunOnUiThread(() =>
            {
                OnListItemSelect(forwardSelectedItemPosition);

            });
        }
        

        return true;
    }

    /// <summary>
    /// Handles results from the pickers and capture intents. Each branch clears Util.AskPin, checks
    /// the size, copies the file into the chat's local folder under a new name, then either opens
    /// the send-confirmation screen or sends directly.
    /// </summary>
    protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
    {
        base.OnActivityResult(requestCode, resultCode, data);
        if (resultCode == Result.Canceled)
        {
            Util.AskPin = false;
            return;
        }
        //image selected
        else if (requestCode == PickImageId && resultCode == Result.Ok && data != null && data.Data != null)
        {
            Util.AskPin = false;
            string dtaext = string.Empty;
            string mimeType = string.Empty;
            Android.Net.Uri selectedUri = data.Data;
            mimeType = Util.GetMimeType(selectedUri);
            // The MIME type decides whether a gallery pick is handled as an image or a video;
            // other types fall through with nothing done.
            if (mimeType != null && mimeType.StartsWith("image"))
            {
                imgfilepath = data.Data.Path;
                if (!System.IO.File.Exists(imgfilepath))
                {
                    // When the URI path is not a real file, Util.GetRealPath resolves it. An empty
                    // result is reported as an unreadable path.
                    imgfilepath = Util.GetRealPath(this, data.Data);
                }
                if (imgfilepath != string.Empty)
                {
                    try
                    {
                        // A true result from Util.FileSizeCal is treated as over the size limit.
                        bool fileSizeCheck = Util.FileSizeCal(imgfilepath);
                        if (!fileSizeCheck)
                        {
                            // The extension is everything from the last dot: "/x/pic.jpeg" gives
                            // ".jpeg". A path without a dot makes Substring throw, and the empty
                            // catch drops the pick.
                            dtaext = imgfilepath.Substring(imgfilepath.LastIndexOf("."));
                            string imgName = string.Format("IMG_SM{0}{1}", Util.GetDateFileFormat, dtaext);

                            Java.IO.File destinationFile = new Java.IO.File(Util.LocalFileDirectory(userName, imgName));
                            System.IO.File.Copy(imgfilepath, destinationFile.AbsolutePath);

                            // Images and videos go through a confirmation screen, not straight to
                            // SendMessage.
                            Intent confirmationIntent = new Intent(this, typeof(FileSendConfirmationActivity));
                            confirmationIntent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop);
                            confirmationIntent.PutExtra("ChatSelectedName", _selectedName);
                            confirmationIntent.PutExtra("ConversationContact", userName);
                            confirmationIntent.PutExtra("FilePath", destinationFile.AbsolutePath);
                            confirmationIntent.PutExtra("MessageType", "Image");
                            StartActivity(confirmationIntent);
                        }
                        else
                        {
                            Android.Widget.Toast.MakeText(this, "File size exceeds the limitation of 64MB", ToastLength.Short).Show();
                        }
                    }
                    catch (FileNotFoundException)
                    {
                        Toast.MakeText(this, "Unable to found the file", ToastLength.Short).Show();
                    }
                    catch (System.Exception)
                    {

                    }
                }
                else
                {
                    Toast.MakeText(this, "Unable to get the file path.", ToastLength.Short).Show();
                    return;
                }
            }
            else if (mimeType != null && mimeType.StartsWith("video"))
            {
                videofilepath = data.Data.Path;
                if (!System.IO.File.Exists(videofilepath))
                {
                    videofilepath = Util.GetRealPath(this, data.Data);
                }
                if (videofilepath != string.Empty)
                {
                    try
                    {
                        bool fileSizeCheck = Util.FileSizeCal(videofilepath);
                        if (!fileSizeCheck)
                        {
                            dtaext = videofilepath.Substring(videofilepath.LastIndexOf("."));
                            string videoName = string.Format("VID_SM{0}{1}", Util.GetDateFileFormat, dtaext);

                            Java.IO.File destinationFile = new Java.IO.File(Util.LocalFileDirectory(userName, videoName));
                            System.IO.File.Copy(videofilepath, destinationFile.AbsolutePath);

                            Intent confirmationIntent = new Intent(this, typeof(FileSendConfirmationActivity));
                            confirmationIntent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop);
                            confirmationIntent.PutExtra("ChatSelectedName", _selectedName);
                            confirmationIntent.PutExtra("ConversationContact", userName);
                            confirmationIntent.PutExtra("FilePath", destinationFile.AbsolutePath);
                            confirmationIntent.PutExtra("MessageType", "Video");
                            StartActivity(confirmationIntent);
                        }
                        else
                        {
                            Android.Widget.Toast.MakeText(this, "File size exceeds the limitation of 64MB", ToastLength.Short).Show();
                        }
                    }
                    catch (FileNotFoundException)
                    {
                        Toast.MakeText(this, "Unable to found the file", ToastLength.Short).Show();
                    }
                    catch (System.Exception)
                    {

                    }
                }
                else
                {
                    Toast.MakeText(this, "Unable to get selected file path", ToastLength.Short).Show();
                }
            }
        }
        else if (requestCode == PICK_FROM_CAMERA && resultCode == Result.Ok)
        {
                Util.AskPin = false;
                // The restored or stored camera URI must be present. The photo is read back from
                // the camera path rebuilt from camFileName.
                if (uri_cam != null && uri_cam.Path != null)
            {
                try
                {

                     string imgPath = Util.GetCameraPath(camFileName);
                    bool fileSizeCheck = Util.FileSizeCal(imgPath);

                    if (!fileSizeCheck)
                    {
                        // The copy gets ".jpg" appended, and the camera's own file is removed once
                        // copied.
                        Java.IO.File destinationFile = new Java.IO.File(Util.LocalFileDirectory(userName, camFileName+".jpg"));
                        System.IO.File.Copy(imgPath, destinationFile.AbsolutePath);
                        if(System.IO.File.Exists(imgPath))
                        {
                            System.IO.File.Delete(imgPath);

                        }
                        Util.DeleteLocalDirectory();
                        Intent confirmationIntent = new Intent(this, typeof(FileSendConfirmationActivity));
                        confirmationIntent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop);
                        confirmationIntent.PutExtra("ChatSelectedName", _selectedName);
                        confirmationIntent.PutExtra("ConversationContact", userName);
                        confirmationIntent.PutExtra("FilePath", destinationFile.AbsolutePath);
                        confirmationIntent.PutExtra("FileFrom", "Camera");
                        confirmationIntent.PutExtra("MessageType", "Image");
                        StartActivity(confirmationIntent);
                    }
                    else
                    {
                        Android.Widget.Toast.MakeText(this, "File size exceeds the limitation of 64MB", ToastLength.Short).Show();
                        // An oversized capture is deleted so it does not stay in the camera
                        // folder.
                        if(System.IO.File.Exists(imgPath))
                        {
                            System.IO.File.Delete(imgPath);
                        }

                        }
                }
                catch (FileNotFoundException)
                {
                    Toast.MakeText(this, "Unable to found the file", ToastLength.Short).Show();
                }
                catch (System.Exception)
                {
                    Toast.MakeText(this, "Unable to found the file", ToastLength.Short).Show();
                }
            }
            else
            {
                Toast.MakeText(this, "Unable to get filePath", ToastLength.Short).Show(); return;
            }


        }
        else if (requestCode == Pick_VIDEO_File && resultCode == Result.Ok)
            {
                Util.AskPin = false;
                if (uri_cam_video!= null && uri_cam_video.Path != null)
                {
                    try
                    {

                        // Captured video follows the same path as photos, with ".mp4" appended to
                        // the copy.
                        string vdoPath = Util.GetVideoPath(camViedoFileName);
                        bool fileSizeCheck = Util.FileSizeCal(vdoPath);

                        if (!fileSizeCheck)
                        {
                            Java.IO.File destinationFile = new Java.IO.File(Util.LocalFileDirectory(userName, camViedoFileName + ".mp4"));
                            System.IO.File.Copy(vdoPath, destinationFile.AbsolutePath);
                            if (System.IO.File.Exists(vdoPath))
                            {
                                System.IO.File.Delete(vdoPath);

                            }
                            Util.DeleteLocalDirectory();
                            Intent confirmationIntent = new Intent(this, typeof(FileSendConfirmationActivity));
                            confirmationIntent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop);
                            confirmationIntent.PutExtra("ChatSelectedName", _selectedName);
                            confirmationIntent.PutExtra("ConversationContact", userName);
                            confirmationIntent.PutExtra("FilePath", destinationFile.AbsolutePath);
                            confirmationIntent.PutExtra("MessageType", "Video");
                            StartActivity(confirmationIntent);
                        }
                        else
                        {
                            Android.Widget.Toast.MakeText(this, "File size exceeds the limitation of 64MB", ToastLength.Short).Show();
                            if (System.IO.File.Exists(vdoPath))
                            {
                                System.IO.File.Delete(vdoPath);
                            }
                        }
                    }
                    catch (FileNotFoundException)
                    {
                        Toast.MakeText(this, "Unable to found the file", ToastLength.Short).Show();
                    }
                    catch (System.Exception)
                    {
                        Toast.MakeText(this, "Unable to found the file", ToastLength.Short).Show();
                    }
                }
                else
                {
                    Toast.MakeText(this, "Unable to get filePath", ToastLength.Short).Show(); return;
                }
            }
            else if (requestCode == PICKFILE_RESULT_CODE && resultCode == Result.Ok)
            {
                Util.AskPin = false;
                // Files from the generic picker are sent straight away, with or without the
                // evaporate flag chosen by how the option was pressed.
                if (data != null && data.Data != null)
            {
                string actualpath = data.Data.Path;
                bool ifexists = System.IO.File.Exists(actualpath);
                if (ifexists)
                {
                    // Path.GetExtension returns an empty string when there is none, so the copy
                    // then gets no extension.
                    string extn = System.IO.Path.GetExtension(actualpath);

                    if (actualpath != string.Empty)
                    {
                        try
                        {
                            bool fileSizeCheck = Util.FileSizeCal(actualpath);

                            if (!fileSizeCheck)
                            {
                                string filename = string.Format("FIL_SM{0}{1}", Util.GetDateFileFormat, extn);

                                Java.IO.File destinationFile = new Java.IO.File(Util.LocalFileDirectory(userName, filename));
                                System.IO.File.Copy(actualpath, destinationFile.AbsolutePath);

                                    if (IsFileEvaporateEnabled)
                                    {
                                        SendMessage(filename, MsgFormat.Evaporate | MsgFormat.File);
                                        IsFileEvaporateEnabled = false;
                                    }
                                    else
                                    {
                                        SendMessage(filename, MsgFormat.File);
                                    }
                                }
                            else
                            {
                                Android.Widget.Toast.MakeText(this, "File size exceeds the limitation of 64MB", ToastLength.Short).Show();
                            }
                          
                        }
                        catch (FileNotFoundException)
                        {
                            Toast.MakeText(this, "Unable to found the file", ToastLength.Short).Show();
                        }
                        catch (System.Exception)
                        {

                        }

                    }
                }
                else if (!ifexists)
                {
                    // For content URIs without a direct file path, the real path is resolved first
                    // and the same size-check, copy and send steps follow.
                    string filePath = Util.GetRealPath(this, data.Data);

                    if (filePath != string.Empty)
                    {
                        string extn = System.IO.Path.GetExtension(filePath);

                        if (extn != null)
                        {

                            try
                            {

                                bool fileSizeCheck = Util.FileSizeCal(filePath);

                                if (!fileSizeCheck)
                                {
                                    string filename = string.Format("FIL_SM{0}{1}", Util.GetDateFileFormat, extn);

                                    Java.IO.File destinationFile = new Java.IO.File(Util.LocalFileDirectory(userName, filename));
                                    System.IO.File.Copy(filePath, destinationFile.AbsolutePath);

                                    if (IsFileEvaporateEnabled)
                                    {
                                        SendMessage(filename, MsgFormat.Evaporate | MsgFormat.File);
                                        IsFileEvaporateEnabled = false;
                                    }
                                    else
                                    {
                                        SendMessage(filename, MsgFormat.File);
                                    }
                                }
                                else
                                {
                                    Android.Widget.Toast.MakeText(this, "File size exceeds the limitation of 64MB", ToastLength.Short).Show();
                                }
                            }
                            catch (FileNotFoundException)
                            {
                                Toast.MakeText(this, "Unable to found the file", ToastLength.Short).Show();
                            }

                        }
                        else
                        {
                            Toast.MakeText(this, "File Cannot be Load", ToastLength.Short).Show();
                            return;
                        }

                    }
                    else
                    {
                        Toast.MakeText(this, "File Cannot be Load", ToastLength.Short).Show();
                        return;
                    }
                }
                }
                else
                {
                    Toast.MakeText(this, "Unable to get selected file path", ToastLength.Short).Show();
                }
            }
            else if (requestCode == AUDIO_GALLERY_REQUEST_CODE && resultCode == Result.Ok)
                {
                    Util.AskPin = false;
                    if (data != null && data.Data != null)
                    {
                        try
                        {
                            // A picked audio file keeps its original extension and is sent
                            // immediately, using the evaporate flag from the long press.
                            string soundpath = data.Data.Path;
                            bool file_exists = System.IO.File.Exists(soundpath);
                            if (!file_exists)
                            {
                                soundpath = Util.GetRealPath(this, data.Data);
                            }
                            if (soundpath != string.Empty)
                            {

                                try
                                {
                                    bool fileSizeCheck = Util.FileSizeCal(soundpath);

                                    if (!fileSizeCheck)
                                    {
                                        string audExt = soundpath.Substring(soundpath.LastIndexOf("."));
                                        string audioName = string.Format("AUD_SM{0}{1}", Util.GetDateFileFormat, audExt);

                                        Java.IO.File destinationFile = new Java.IO.File(Util.LocalFileDirectory(userName, audioName));

                                        System.IO.File.Copy(soundpath, destinationFile.AbsolutePath);

                                        if (IsFileEvaporateEnabled)
                                        {

                                            // audioName comes from string.Format and is never
                                            // null, so the send branch is always taken.
                                            if (audioName != null)
                                            {
                                                SendMessage(audioName, MsgFormat.Evaporate | MsgFormat.Audio);
                                            }
                                            else
                                            {
                                                Toast.MakeText(this, "File not Found, Please select another One", ToastLength.Short).Show();
                                            }
                                            IsFileEvaporateEnabled = false;
                                        }
                                        else
                                        {
                                            if (audioName != null)
                                            {
                                                SendMessage(audioName, MsgFormat.Audio);
                                            }
                                            else
                                            {
                                                Toast.MakeText(this, "File not Found, Please select another One", ToastLength.Short).Show();
                                            }
                                        }
                                    }
                                    else
                                    {
                                        Android.Widget.Toast.MakeText(this, "File size exceeds the limitation of 64MB", ToastLength.Short).Show();
                                    }
                                }
                                catch (FileNotFoundException)
                                {
                                    Toast.MakeText(this, "Unable to found the file", ToastLength.Short).Show();
                                    return;
                                }
                                catch (System.Exception)
                                {
                                    return;
                                }
                            }
                        }
                        catch (System.Exception)
                        {

                        }
                    }
                }
            else
            {
                Toast.MakeText(this, "Unable to get selected file path", ToastLength.Short).Show();
            }

        }

        /// <summary>
        /// Toggles one row's selection and keeps the counters, the stored selection list and the
        /// action mode in step. The mode opens on the first selection and closes when none remain.
        /// </summary>
        private void OnListItemSelect(int position)
        {
            selected_text = string.Empty;
            msg_text = string.Empty;
            bool isSelected = conversationadapter.ToggleSelection(position);
            MsgFormat messageType = selectedUserChat[position].MessageType;
            var selectionItem = new SelectionItem { item_pos = position, item_type = messageType };

            if (isSelected)
            {
                sel_item.Add(selectionItem);
                copyMsgsCount++;
                // Only rows that are not plain or broadcast text count toward the five-file
                // forward limit checked in OnPrepareActionMode.
                if (messageType != MsgFormat.Text && messageType != (MsgFormat.Broadcast | MsgFormat.Text))
                {
                    forwardFilesCount++;
                    forwardSelectedItemPosition = position;
                }
            }
            else
            {
                sel_item.RemoveAll(s => s.item_pos == position);
                copyMsgsCount--;
                if (messageType != MsgFormat.Text && messageType != (MsgFormat.Broadcast | MsgFormat.Text))
                {
                    forwardFilesCount--;
                    forwardSelectedItemPosition = position;
                }
            }

            bool hasSelection = conversationadapter.GetSelectedCount() > 0;
            if (hasSelection && _actionMode == null)
            {
                _actionMode = StartActionMode(this);
            }
            else if (!hasSelection && _actionMode != null)
            {
                _actionMode.Finish();
            }

            if (_actionMode != null)
            {
                _actionMode.Title = conversationadapter.GetSelectedCount().ToString();
                // Invalidate re-runs OnPrepareActionMode, which re-evaluates Copy and the file
                // limit after every toggle.
                _actionMode.Invalidate();
            }
        }

        /// <summary>
        /// Supplies the six attach options to the popup grid, one icon and label per position.
        /// </summary>
        public class FileOptionsGridAdapter : BaseAdapter<FileOptionsGridItem>
    {
        List<FileOptionsGridItem> griditems;
        Context context;
        Android.Views.Animations.Animation attach_anim;
        public FileOptionsGridAdapter(Context context, List<FileOptionsGridItem> items)
        {
            this.context = context;
            griditems = items;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            // Recycled views are reused, and only their icon and label are replaced.
            if (view == null)
            {
                view = ((Activity)context).LayoutInflater.Inflate(Resource.Layout.fileoptions, null);
            }

            var imageview = view.FindViewById<ImageView>(Resource.Id.fileicon);
            var textview = view.FindViewById<TextView>(Resource.Id.filetext);

            var currentItem = griditems[position];

            imageview.SetImageDrawable(view.Resources.GetDrawable(currentItem.imageResourceId));
            textview.Text = currentItem.itemName;

            // The entry animation is restarted on every GetView call, including when views are
            // recycled.
            attach_anim = Android.Views.Animations.AnimationUtils.LoadAnimation(context, Resource.Animation.abc_popup_enter);
            attach_anim.Reset();
            view.StartAnimation(attach_anim);

            return view;
        }
        public override int Count
        {
            get
            {
                return griditems.Count;
            }
        }

        public override FileOptionsGridItem this[int index]
        {
            get
            {
                return griditems[index];
            }
        }
    }

    #endregion

    /// <summary>
    /// One selected row: its list position and message type. OnPrepareActionMode reads the type,
    /// and OnListItemSelect matches on the position when removing.
    /// </summary>
    public class SelectionItem
    {
        public int item_pos { get; set; }
        public MsgFormat item_type { get; set; }
    }
}
}
