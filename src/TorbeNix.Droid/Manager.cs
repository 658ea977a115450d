/*
 * Static hub for the app's networking. It builds one XmppClient from SharedPrefs and turns its
 * roster, presence, message, jingle and iq callbacks into SMDatabase updates and its own static
 * events. It also owns one IAXClient for voice. Callbacks are posted to the main looper before
 * they touch the database or raise events, so handlers can update views directly. CreateInstance
 * or Initilize must run first, since _context serves the connectivity event and the wake lock.
 * XmppOpen needs stored credentials, and several sends check ConnectionStatus first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Hardware;
using Android.Net;
using Android.OS;
using Matrix;
using Matrix.Xmpp;
using Matrix.Xmpp.Client;
using Matrix.Xmpp.Jingle;
using Matrix.Xmpp.Roster;
using RALMERIO.TelephonyEx.Voip.IAX;

namespace TorbeNix.Droid
{
    //Keeps the app's XMPP connection (chat, presence, receipts, call signalling) and its IAX client (voice calls)
    public static class Manager
    {
        const string XmppResource = "PelneTra";
        //XEP-0092: the app version a contact runs decides what may be sent to it (broadcasts, file transfers)
        const string VersionNs = "jabber:iq:version";

        /// <summary>
        /// Set by CreateInstance and Initilize, and read by OnConnectivityChanged and
        /// ProximityNearByChanged.
        /// </summary>
        static Context _context;
        /// <summary>
        /// The id of the outgoing Jingle session, needed by SendCallRejectIq; a peer's terminate or
        /// a reject clears it.
        /// </summary>
        static string _jingleSid;

        #region Events
        public static event OnMessageReceived MessageReceived;
        public static event OnUserPresenceChanged UserPresenceChanged;
        public static event OnConnectivityChanged ConnectivityChanged;
        public static event OnRegisterationStateChanged RegistrationStateChanged;
        public static event OnTextChanged TextChanged;
        public static event OnJingleSessionTerminate JingleSessionTerminate;
        #endregion

        #region State
        public static string BasePath
        {
            get { return System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal); }
        }

        /// <summary>
        /// Created once by XmppOpen and kept across reopens; ResetXmppClient drops it, so the next
        /// XmppOpen builds one with fresh handlers.
        /// </summary>
        public static XmppClient xmppCon { get; private set; }

        /// <summary>
        /// XmppOpen sets Connecting; login, auth error, close and Close then set Connected, Failed,
        /// Failed and Closing.
        /// </summary>
        public static XmppConnectionStatus ConnectionStatus { get; set; }

        public static IAXClient iaxc { get; private set; }

        public static string chatBotuserId { get; } = "chatbot";

        //The chat screen that is open, so that its messages raise no notification
        public static bool AppinChatView { get; set; }
        public static string ChatUserName { get; set; } = string.Empty;

        //Message notification aggregation
        public static string mSender { get; set; } = string.Empty;
        public static List<string> messagelist { get; set; } = new List<string>();

        public static CallState CallStatus { get; set; }
        public static string DialerUserName { get; set; } = string.Empty;
        //Set by the phone state receiver; an incoming call while the phone is in a GSM call is rejected as busy
        public static bool GsmIdle { get; set; } = true;
        public static bool JingleSessionInitiated { get; set; }
        public static int callTime { get; set; }
        public static bool lastproximitySensorValueNearby { get; set; }
        #endregion

        #region Lifecycle
        public static void CreateInstance(Context ctx)
        {
            _context = ctx;
            System.IO.Directory.CreateDirectory(BasePath);
        }

        public static void Initilize(Context ctx)
        {
            _context = ctx;
            InitializeIAX();
        }

        public static void InitializeIAX()
        {
            // Only one IAXClient is made; later calls return at once.
            if (iaxc != null)
                return;
            // MyApplication.IaxFunctions is filled before the IAXClient is constructed.
            if (MyApplication.IaxFunctions == null)
                MyApplication.IaxFunctions = new IaxcLibrary();
            iaxc = new IAXClient(1);
            // The single codec from SharedPrefs is both the preferred format and the only allowed
            // one.
            iaxc.PreferredFormat = iaxc.AllowedFormats = (AudioFormat)SharedPrefs.CodecSelected;
            iaxc.TextChanged += (line, type, text) => Post(() => TextChanged?.Invoke(line, type, text));
            iaxc.RegistrationChanged += () => Post(() => RegistrationStateChanged?.Invoke(iaxc.RegistrationStatus));
        }

        //Library and network events are handled on the main thread, as the screens expect
        static void Post(Action action)
        {
            // Each call makes a Handler on the main looper, so posted actions run in order on the
            // UI thread.
            new Handler(Looper.MainLooper).Post(action);
        }
        #endregion

        #region XMPP
        public static void ResetXmppClient()
        {
            // Close runs first, so the old connection is shut before the reference is dropped.
            Close();
            xmppCon = null;
        }

        public static void XmppOpen()
        {
            // Without stored credentials nothing is opened and ConnectionStatus keeps its value.
            if (string.IsNullOrEmpty(SharedPrefs.UserName) || string.IsNullOrEmpty(SharedPrefs.Password))
                return;
            // Handlers are attached only when the client is created, so repeated XmppOpen calls do
            // not subscribe twice.
            if (xmppCon == null)
            {
                xmppCon = new XmppClient();
                xmppCon.OnLogin += (s, e) => { ConnectionStatus = XmppConnectionStatus.Connected; Android.Util.Log.Info("Xmpp", "Signed in as " + xmppCon.Jid); };
                xmppCon.OnAuthError += (s, e) => { ConnectionStatus = XmppConnectionStatus.Failed; Android.Util.Log.Info("Xmpp", "Sign-in refused"); };
                xmppCon.OnClose += (s, e) => { ConnectionStatus = XmppConnectionStatus.Failed; Android.Util.Log.Info("Xmpp", "Connection closed"); };
                xmppCon.OnRosterItem += XmppCon_OnRosterItem;
                xmppCon.OnPresence += XmppCon_OnPresence;
                xmppCon.OnMessage += XmppCon_OnMessage;
                xmppCon.OnJingle += XmppCon_OnJingle;
                xmppCon.OnIq += XmppCon_OnIq;
            }
            // Login and host are copied from SharedPrefs on every open, so a changed account takes
            // effect at the next XmppOpen.
            xmppCon.Username = SharedPrefs.UserName;
            xmppCon.Password = SharedPrefs.Password;
            xmppCon.XmppDomain = SharedPrefs.TeamDomain;
            xmppCon.Hostname = SharedPrefs.Domain;
            xmppCon.Resource = XmppResource;
            xmppCon.Status = SharedPrefs.UserStatus;
            ConnectionStatus = XmppConnectionStatus.Connecting;
            xmppCon.Open();
        }

        public static void Close()
        {
            // A Failed connection is not closed again, and its status stays Failed.
            if (xmppCon != null && ConnectionStatus != XmppConnectionStatus.Failed)
            {
                ConnectionStatus = XmppConnectionStatus.Closing;
                xmppCon.Close();
            }
        }

        static void XmppCon_OnRosterItem(object sender, RosterEventArgs e)
        {
            var username = e.RosterItem.Jid.User;
            // The user's own roster entry is skipped, compared without regard to case.
            if (string.Equals(username, SharedPrefs.UserName, StringComparison.OrdinalIgnoreCase))
                return;
            Post(() =>
            {
                // A Remove subscription deletes the stored contact. Any other state goes to
                // AddContact with the roster name, or the user name when that is empty, marked
                // Android and unavailable until presence arrives.
                if (e.RosterItem.Subscription == Subscription.Remove)
                {
                    var contact = SMDatabase.DataAccess.GetContact(username);
                    if (contact != null)
                        SMDatabase.DataAccess.DeleteContact(contact);
                }
                else
                {
                    SMDatabase.DataAccess.AddContact(new Contact
                    {
                        Username = username,
                        ContactName = string.IsNullOrEmpty(e.RosterItem.Name) ? username : e.RosterItem.Name,
                        Platform = ((int)Platform.Android).ToString(),
                        Type = PresenceType.Unavailable
                    });
                }
            });
        }

        static void XmppCon_OnPresence(object sender, PresenceEventArgs e)
        {
            var presence = e.Presence;
            // Presences without a sender or of type Error are dropped here; presences from users
            // with no Contact row are dropped inside the posted action.
            if (presence.From == null || presence.Type == PresenceType.Error)
                return;
            var username = presence.From.User;
            Post(() =>
            {
                var contact = SMDatabase.DataAccess.GetContact(username);
                if (contact == null)
                    return;
                contact.Type = presence.Type;
                contact.Show = presence.Show;
                // The version is requested only while Version is empty, so a contact whose answer
                // never arrives is asked again at its next Available presence.
                if (presence.Type == PresenceType.Available && string.IsNullOrEmpty(contact.Version))
                    RequestVersion(presence.From, contact);
                if (presence.Type == PresenceType.Available && presence.Status != null)
                    SMDatabase.DataAccess.UpdateStatusMessage(username, presence.Status);
                // Type and Show are not stored columns, so they are set only on the object
                // GetContact returned, not written to the table.
                UserPresenceChanged?.Invoke(username);
            });
        }

        static void RequestVersion(Jid from, Contact contact)
        {
            xmppCon.SendIq(new Iq(IqType.Get, from, new XElement(XName.Get("query", VersionNs))), answer =>
            {
                var query = answer.Query;
                if (answer.Type != IqType.Result || query == null)
                    return;
                // Any os value other than "iOS", including a missing one, records the contact as
                // Android.
                var platform = (string)query.Element(XName.Get("os", VersionNs)) == "iOS" ? Platform.iOS : Platform.Android;
                var version = (string)query.Element(XName.Get("version", VersionNs));
                // A new Contact carries only the name, platform and version; its Type and Show
                // take their defaults.
                Post(() => SMDatabase.DataAccess.AddContact(new Contact { Username = contact.Username, ContactName = contact.ContactName, Platform = ((int)platform).ToString(), Version = version }));
            });
        }

        static void XmppCon_OnIq(object sender, IqEventArgs e)
        {
            var query = e.Iq.Query;
            // Only get requests for the version query are answered; other iqs are left unhandled.
            if (e.Iq.Type != IqType.Get || query == null || query.Name != XName.Get("query", VersionNs))
                return;
            var context = Android.App.Application.Context;
            var reply = XmppClient.Reply(e.Iq);
            // The reply gives the app name, the installed package's VersionName and "Android" as
            // os, the same fields RequestVersion reads from peers.
            reply.Add(new XElement(XName.Get("query", VersionNs),
                new XElement(XName.Get("name", VersionNs), context.GetString(Resource.String.app_name)),
                new XElement(XName.Get("version", VersionNs), context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName),
                new XElement(XName.Get("os", VersionNs), "Android")));
            xmppCon.Send(reply);
            e.Handled = true;
        }

        static void XmppCon_OnMessage(object sender, MessageEventArgs e)
        {
            var msg = e.Message;
            Post(() =>
            {
                // The receipt is checked before the body test because a receipt message can carry
                // no body.
                if (msg.ReceivedId != null)
                {
                    //Delivery receipt of a message we sent
                    SMDatabase.DataAccess.ChangeMessageStatus(msg.ReceivedId, MessageStatus.Delivered, true);
                }
                if (msg.Body == null || msg.From == null)
                    return;
                // Normal-type messages are raised with a null conversation and are not stored.
                if (msg.Type == MessageType.Normal)
                {
                    //Commands such as the typing notices "Composing" and "Paused"
                    MessageReceived?.Invoke(e, null);
                    return;
                }
                var username = msg.From.User;
                // The message is stored first, so the chat log lookup below can find it by
                // matching msg.Id against SenderId; cmsg is null when nothing matches.
                TorbeNixGcmListenerService.AddMessageToDB(msg);
                var cmsg = SMDatabase.DataAccess.GetSpecificContactChatLog(username).LastOrDefault(c => c.SenderId == msg.Id);
                MessageReceived?.Invoke(e, cmsg);
            });
        }

        public static void SendChat(string toJid, string body, string senderId)
        {
            xmppCon.SendMessage(new Jid(toJid), body, senderId);
            // Marked Sent as soon as the message is handed to the client; Delivered comes later
            // from the receipt in XmppCon_OnMessage.
            SMDatabase.DataAccess.ChangeMessageStatus(senderId, MessageStatus.Sent, true);
        }

        public static void SendCommands(string toJid, string command)
        {
            // Any command other than "Composing" is sent with the Paused chat state.
            if (ConnectionStatus == XmppConnectionStatus.Connected)
                xmppCon.Send(new Message(new Jid(toJid), MessageType.Normal, command) { Chatstate = command == "Composing" ? Matrix.Xmpp.Chatstates.Chatstate.Composing : Matrix.Xmpp.Chatstates.Chatstate.Paused });
        }

        public static void SendMissedCallNotificationMessage(Conversation vm)
        {
            if (ConnectionStatus == XmppConnectionStatus.Connected)
                xmppCon.SendMessage(new Jid(vm.OpponentName + "@" + SharedPrefs.TeamDomain), "MissedCall", vm.SenderId);
        }

        public static void GetLastActivity(string username)
        {
            if (ConnectionStatus != XmppConnectionStatus.Connected)
                return;
            var contact = SMDatabase.DataAccess.GetContact(username);
            // An available contact is reported at once without a query. Otherwise last activity is
            // requested, and the event is raised only when the answer has no error and zero
            // seconds.
            if (contact != null && contact.Type == PresenceType.Available)
            {
                UserPresenceChanged?.Invoke(username);
                return;
            }
            xmppCon.RequestLastActivity(new Jid(username + "@" + SharedPrefs.TeamDomain), answer =>
            {
                if (answer.Error == null && answer.Seconds == 0)
                    Post(() => UserPresenceChanged?.Invoke(username));
            });
        }

        //A message body as it arrives: the decrypted text (or the file name of a media message) and its MsgFormat
        public static Conversation GetParseMessageBody(string body, int msgFormatInt, string oppUserId)
        {
            // The int is cast to MsgFormat flags, so a value with both Evaporate and Broadcast set
            // turns on both IsEvaporate and IsBroadcast.
            var format = (MsgFormat)msgFormatInt;
            return new Conversation
            {
                Message = body,
                OpponentName = oppUserId,
                MessageType = format,
                MessageTime = DateTime.Now,
                IsEvaporate = format.HasFlag(MsgFormat.Evaporate),
                IsBroadcast = format.HasFlag(MsgFormat.Broadcast),
                FileDownloadStatus = FileDownloadStatus.Not_started
            };
        }
        #endregion

        #region Calls
        public static void InitiateJingleSession(string fullJid)
        {
            if (ConnectionStatus != XmppConnectionStatus.Connected)
                return;
            // The returned session id is kept for SendCallRejectIq. An error answer is reported as
            // a termination with ConnectivityError and the error condition.
            _jingleSid = xmppCon.InitiateJingleSession(new Jid(fullJid), answer =>
            {
                if (answer.Type == IqType.Error)
                    Post(() => JingleSessionTerminate?.Invoke(answer.From, Condition.ConnectivityError, answer.ErrorCondition));
            });
        }

        public static void SendCallRejectIq(string fullJid, string text)
        {
            if (ConnectionStatus == XmppConnectionStatus.Connected && _jingleSid != null)
                xmppCon.TerminateJingleSession(new Jid(fullJid), _jingleSid, Condition.Decline, text);
            // The id is cleared even when nothing was sent, so a later reject sends nothing until
            // a new session starts.
            _jingleSid = null;
        }

        static void XmppCon_OnJingle(object sender, JingleEventArgs e)
        {
            if (e.Jingle.Action == JingleAction.SessionTerminate)
            {
                _jingleSid = null;
                // A terminate without a reason is reported as Success.
                Post(() => JingleSessionTerminate?.Invoke(e.From, e.Jingle.Reason ?? Condition.Success, e.Jingle.ReasonText));
            }
        }

        public static void PlayRingTone()
        {
            iaxc?.PlayTone("ringtone.wav");
        }

        public static void StopRingTone()
        {
            iaxc?.StopRing();
        }

        public static void OnConnectivityChanged(ConnectivityManager cm, bool noConnectivity)
        {
            // With no connectivity, subscribers receive a null NetworkInfo.
            var ninfo = noConnectivity ? null : cm.ActiveNetworkInfo;
            ConnectivityChanged?.Invoke(_context, ninfo, cm);
        }
        #endregion

        #region Proximity sensor
        public static void StartProximitySensor(Context ctx, ISensorEventListener listener)
        {
            var sensorManager = (SensorManager)ctx.GetSystemService(Context.SensorService);
            sensorManager.RegisterListener(listener, sensorManager.GetDefaultSensor(SensorType.Proximity), SensorDelay.Normal);
        }

        public static void StopProximitySensor(Context ctx, ISensorEventListener listener)
        {
            var sensorManager = (SensorManager)ctx.GetSystemService(Context.SensorService);
            sensorManager.UnregisterListener(listener);
        }

        public static bool IsProximitySensorNearby(SensorEvent e)
        {
            // A reading below the sensor's maximum range counts as near; a reading equal to the
            // maximum counts as far.
            return e.Values[0] < e.Sensor.MaximumRange;
        }

        /// <summary>
        /// Created on the first ProximityNearByChanged call and reused after that.
        /// </summary>
        static PowerManager.WakeLock _proximityLock;

        //Turns the screen off while the phone is at the ear, and on again
        public static void ProximityNearByChanged()
        {
            if (_proximityLock == null)
            {
                var powerManager = (PowerManager)_context.GetSystemService(Context.PowerService);
                _proximityLock = powerManager.NewWakeLock(WakeLockFlags.ProximityScreenOff, "TorbeNix:proximity");
            }
            // The IsHeld checks keep acquire and release paired, so repeated near or far readings
            // do not stack on the lock.
            if (lastproximitySensorValueNearby && !_proximityLock.IsHeld)
                _proximityLock.Acquire();
            else if (!lastproximitySensorValueNearby && _proximityLock.IsHeld)
                _proximityLock.Release();
        }
        #endregion
    }
}
