/*
 * Runs a sticky Android foreground service that hosts the app's messaging (XMPP) and voice (IAX)
 * connections and turns their events into status-bar notifications. OnCreate points static helpers
 * at this context, creates the Manager and schedules a repeating keep-alive broadcast. It then
 * subscribes to Manager's message, connectivity, registration and text events, and opens XMPP and
 * voice registration when credentials and network allow. Connectivity events close or reopen those
 * connections, and IAX text events drive the incoming, missed and idle call states and their
 * notifications. The static _instance is set at the end of OnCreate and cleared first in
 * OnDestroy, and NotifyWrapper drops notifications while it is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Matrix.Xmpp.Roster;
using Matrix;
using Matrix.Xmpp;
using Matrix.Xmpp.Client;
using System.IO;
using Java.IO;
using Android.Net;
using System.Threading.Tasks;

using RALMERIO.TelephonyEx.Voip.IAX;
using Android.Graphics;
using Android.Media;
using Android.Support.V4.App;

using TorbeNix.Services;
using TorbeNix.Helpers;
using TorbeNix.Services.MessageService;

namespace TorbeNix.Droid
{
    [Service]
    public class BackgroundService : Service
    {
        /// <summary>
        /// Set at the very end of OnCreate and cleared first in OnDestroy. While it is null,
        /// NotifyWrapper discards notifications and Manager_TextChanged ignores events.
        /// </summary>
        static BackgroundService _instance = null;
        public NotificationManager notificationManager;
        public Notification mNotif;
        private string mNotificationTitle;
        private PendingIntent mNotifContentIntent;
        /// <summary>
        /// Kept so OnDestroy can cancel the repeating keep-alive alarm with the same PendingIntent
        /// it was scheduled with.
        /// </summary>
        private PendingIntent mkeepAlivePendingIntent;
        private Notification mMsgNotif;
        public AudioManager amanager;

        /// <summary>
        /// Starts true, so OnCreate skips its ten-second wait. When false, IsReady stays false
        /// until that wait ends.
        /// </summary>
        bool mTestDelayElapsed = true;

        /// <summary>
        /// Number of messages counted in the current message notification;
        /// DisplayMessageNotification increments it and ResetMessageNotifCount zeroes it.
        /// </summary>
        int mMsgNotifCount;
        Intent notifIntent;
        private Notification mIncallNotif;
        /// <summary>
        /// Records the last state passed to SetIncallIcon.
        /// </summary>
        IncallIconState mCurrentIncallIconState = IncallIconState.Idle;
        public static bool isAppinBackground = false;
        /// <summary>
        /// True only once _instance is set, which happens after OnCreate's setup and any startup
        /// delay.
        /// </summary>
        public static bool IsReady
        {
            get
            {
                return _instance != null && _instance.mTestDelayElapsed;
            }
        }

        public static BackgroundService Instance
        {
            get
            {
                if (IsReady)
                    return _instance;

                return _instance;
            }
        }

        /// <summary>
        /// Promotes the service to the foreground with notification id 1. Tapping it opens
        /// SplashActivity with ClearTop; the OneShot PendingIntent can be sent only once.
        /// </summary>
        void SetUpAsForeground(string text)
        {
            var intent = new Intent(this, typeof(SplashActivity));
            intent.AddFlags(ActivityFlags.ClearTop);
            var pendingIntent = PendingIntent.GetActivity(this, 0, intent, PendingIntentFlags.OneShot);


            var builder = new NotificationCompat.Builder(this)
                .SetSmallIcon(Resource.Drawable.new_logo)
                .SetContentTitle(Resources.GetString(Resource.String.app_name))
                .SetContentText(string.Empty)
                .SetAutoCancel(true)
                .SetContentIntent(pendingIntent);
            StartForeground(1, builder.Build());
        }

        /// <summary>
        /// Because the method is async void, code after the optional await runs later, so _instance
        /// is set only once the whole setup, including any delay, has finished.
        /// </summary>
        public override async void OnCreate()
        {
            base.OnCreate();


            mNotificationTitle = Resources.GetString(Resource.String.app_name);
            notificationManager = (NotificationManager)GetSystemService(NotificationService);
            amanager = (AudioManager)GetSystemService(AudioService);

            // Removes any status notification left from an earlier run of the service.
            notificationManager.Cancel((int)NotifyId.Notify);
            notifIntent = new Intent(this, typeof(DashboardActivity));
            notifIntent.SetFlags(
                ActivityFlags.ClearTop |
                ActivityFlags.SingleTop);

            // Shared by every status notification built in SendNotification; UpdateCurrent
            // refreshes the extras of an existing PendingIntent with the same request code.
            mNotifContentIntent = PendingIntent.GetActivity(this, 0, notifIntent, PendingIntentFlags.UpdateCurrent);
            Bitmap intentNotifLargeIcon = null;
            try
            {
                intentNotifLargeIcon = BitmapFactory.DecodeResource(Resources, Resource.Drawable.new_logo);
            }
            catch (Exception)
            {
            }

            if (!mTestDelayElapsed)
            {
                await Task.Delay(10000);
                mTestDelayElapsed = true;
            }

            

            // Static helpers receive this context before any SharedPrefs value is read below.
            SharedPrefs.context = this;
            Util.context = this;
            DeviceFileManager.context = this;

            if (SharedPrefs.Domain != null)
            {
                Util.Domain = SharedPrefs.Domain;
                Util.Hostname = "203.0.113.10";
            }


            // Manager is created before its BasePath, IAX client and events are used in the rest
            // of this method.
            Manager.CreateInstance(this);
            Util.set_hash_filepath(Manager.BasePath);


            // The IAX voice client is initialized only when a voice user name is stored.
            if (SharedPrefs.VoiceUserName != null)
            {
                Manager.InitializeIAX();
            }

            var intent = new Intent(this, typeof(BroadcastReceivers.KeepAliveHandler));
            mkeepAlivePendingIntent = PendingIntent.GetBroadcast(this, 0, intent, PendingIntentFlags.UpdateCurrent);
            AlarmManager alarm = GetSystemService(Context.AlarmService) as AlarmManager;
            // Wakes the device to send the keep-alive broadcast every 60000 ms (one minute), the
            // first one 60 seconds from now.
            alarm.SetRepeating(AlarmType.ElapsedRealtimeWakeup, SystemClock.ElapsedRealtime() + 60000L,
                60000L, mkeepAlivePendingIntent);
            // Each of these three handlers is removed before it is added, so a re-created service
            // does not subscribe twice.
            Manager.MessageReceived -= Manager_MessageReceived;
            Manager.MessageReceived += Manager_MessageReceived;

            Manager.ConnectivityChanged -= Manager_ConnectivityChanged;
            Manager.ConnectivityChanged += Manager_ConnectivityChanged;

            Manager.RegistrationStateChanged -= Manager_RegistrationStateChanged;
            Manager.RegistrationStateChanged += Manager_RegistrationStateChanged;
            Manager.TextChanged += Manager_TextChanged;



            // Connects only with a stored user name and password. With a network, it opens XMPP,
            // starts GCM registration if no id is saved, and registers the voice line if it is
            // still unregistered (id 0). Without a network, it unregisters the voice line.
            if (SharedPrefs.UserName != null && !string.IsNullOrEmpty(SharedPrefs.Password))
            {
                if (Util.IsNetworkAvailable)
                {
                    Manager.XmppOpen();
                    if (string.IsNullOrEmpty(SharedPrefs.GCMRegisterationId))
                    {
                        StartService(new Intent(this, typeof(RegistrationIntentService)));
                    }
                    if (Manager.iaxc != null && Manager.iaxc.RegisterationId == 0 && SharedPrefs.VoiceUserName != null && !string.IsNullOrEmpty(SharedPrefs.Password))
                    {
                        Manager.iaxc.CallerIdName = SharedPrefs.VoiceUserName;
                        Manager.iaxc.Register(SharedPrefs.VoiceUserName, SharedPrefs.VoicePassword, SharedPrefs.VoiceDomain);
                    }
                }
                else
                {
                    if (Manager.iaxc != null)
                        Manager.iaxc.UnRegister();
                }
            }


            // Set last so IsReady and NotifyWrapper treat the service as ready only after setup
            // completes.
            _instance = this;
        }

        /// <summary>
        /// On loss of network, closes the connections but keeps the IAX registration while a call
        /// is active. On reconnect, registers the voice line if it is unregistered and reopens XMPP
        /// unless it is already connected or connecting.
        /// </summary>
        void Manager_ConnectivityChanged(Context context, NetworkInfo ninfo, ConnectivityManager cm)
        {
            if (ninfo == null || ninfo.GetState() == NetworkInfo.State.Disconnected)
            {
                Android.Util.Log.Info("Connection", "No connectivity: setting network unreachable");
                Manager.Close();
                if (Manager.iaxc != null && Manager.CallStatus != CallState.Incall)
                {
                    Manager.iaxc.UnRegister();
                }
            }
            else if (ninfo.GetState() == NetworkInfo.State.Connected)
            {
                Android.Util.Log.Info("Connection", "Connection in Service");
                if (Manager.iaxc != null && Manager.iaxc.RegisterationId == 0 && SharedPrefs.VoiceUserName != null && !string.IsNullOrEmpty(SharedPrefs.Password))
                {
                    Manager.iaxc.Register(SharedPrefs.VoiceUserName, SharedPrefs.VoicePassword, SharedPrefs.VoiceDomain);
                }

                if (Manager.ConnectionStatus != XmppConnectionStatus.Connected && Manager.ConnectionStatus != XmppConnectionStatus.Connecting && !string.IsNullOrEmpty(SharedPrefs.Password))
                {
                    Manager.XmppOpen();
                }
            }
        }

        void Manager_RegistrationStateChanged(RegistrationStatus status)
        {
            if (status == RegistrationStatus.rsCompleted)
            {

            }
            if (status == RegistrationStatus.rsRejected)
            {
            }
            if (status == RegistrationStatus.rsTimeOut)
            {

            }

        }


        /// <summary>
        /// Drives the call state from IAX status text, checking each known prefix in turn. For
        /// example, "Call from alice" yields user name alice, because Substring(10) skips the ten
        /// characters of "Call from ".
        /// </summary>
        async void Manager_TextChanged(int lineNumber, IAXTTextEventType texttype, string text)
        {
            // Events that arrive before OnCreate completes or after OnDestroy are ignored.
            if (_instance == null) return;


            if (text.StartsWith("Call from"))
            {
                string userName = text.Substring(10);
                // Callers not in the contact database are dropped at once with the MissedCall
                // reason, without ringing or a history entry.
                if (!SMDatabase.DataAccess.IsContactExists(userName))
                {
                    Manager.StopRingTone();
                    Manager.iaxc.Lines[Manager.iaxc.Lines.SelectedLine].DropCall(RejReasons.MissedCall);
                    return;
                }
                string displayName = SMDatabase.DataAccess.GetContactName(userName);
                Manager.DialerUserName = userName;
                {
                    // When GsmIdle is false, the call is rejected as Busy and logged as missed.
                    // Otherwise it rings only if JingleSessionInitiated is unset and no call is in
                    // progress.
                    if (Manager.GsmIdle)
                    {
                        if (!Manager.JingleSessionInitiated && Manager.CallStatus != CallState.Incall)
                        {
                            Manager.PlayRingTone();
                            Manager.CallStatus = CallState.Incoming;
                            RefreshIncallIcon(IncallIconState.InComing, displayName);
                            // NewTask is needed to start an activity from a service; the other
                            // flags reuse one incoming-call screen and keep it out of recents.
                            Intent inCommingCallIntent = new Intent(this, typeof(IncomingcallActivity));
                            inCommingCallIntent.SetFlags(
                                    ActivityFlags.NewTask |
                                    ActivityFlags.SingleTop |
                                    ActivityFlags.ClearTop |
                                    ActivityFlags.ExcludeFromRecents);
                            inCommingCallIntent.PutExtra("Username", userName);
                            StartActivity(inCommingCallIntent);
                        }
                    }
                    else
                    {
                        Manager.iaxc.Lines[Manager.iaxc.Lines.SelectedLine].DropCall(RejReasons.Busy);
                        Manager.StopRingTone();


                        Manager.CallStatus = CallState.None;
                        Manager.DialerUserName = string.Empty;

                        // The rejected call is logged as missed with the current time, then shown
                        // as a missed-call notification.
                        CallHistory callHistory = new CallHistory();
                        callHistory.UserName = userName;
                        callHistory.DisplayName = displayName;
                        callHistory.CallType = "MissedCall";
                        callHistory.CallTime = DateTime.Now;

                        SMDatabase.DataAccess.AddNewCallHistoryLog(callHistory);
                        RefreshIncallIcon(IncallIconState.MissedCall, displayName);
                    }
                }
            }

            // Reports an unanswered call. Substring(22) skips "-1 Incoming Call from " in the
            // first comma-separated field, so "-1 Incoming Call from bob,..." logs bob as a missed
            // call.
            if (text.StartsWith("-1 Incoming Call from") && text.Contains(","))
            {
                string[] calllog = text.Split(',');

                var userName = calllog[0].Substring(22);
                var displayName = SMDatabase.DataAccess.GetContactName(userName);
                CallHistory callHistory = new CallHistory();
                callHistory.UserName = userName;
                callHistory.DisplayName = displayName;
                callHistory.CallType = "MissedCall";
                callHistory.CallTime = DateTime.Now;

                SMDatabase.DataAccess.AddNewCallHistoryLog(callHistory);
                RefreshIncallIcon(IncallIconState.MissedCall, displayName);
            }
            // A remote hang-up or timeout while the state is still Incoming means the call was
            // never answered, so it becomes a missed call. In any other state, the call state and
            // notification are reset to idle.
            if (text.StartsWith("Call disconnected by remote") || text.Equals("Call 0 timed out."))
            {
                if (Manager.CallStatus == CallState.Incoming)
                {
                    // Speakerphone is switched off so it does not stay on after the unanswered
                    // call ends.
                    if (amanager != null && amanager.SpeakerphoneOn)
                    {
                        amanager.Mode = Mode.Current;
                        amanager.SpeakerphoneOn = false;
                    }
                    // After a 500 ms pause, a broadcast with action "Finish" is sent to any
                    // receivers registered for it.
                    await Task.Delay(500);
                    var finishIntent = new Intent("Finish");
                    SendBroadcast(finishIntent);
                    Manager.CallStatus = CallState.MissedCall;
                    Manager.StopRingTone();
                    var displayName = SMDatabase.DataAccess.GetContactName(Manager.DialerUserName);
                    // Falls back to the raw user name when the contact lookup returns an empty
                    // display name.
                    if (displayName != string.Empty)
                        RefreshIncallIcon(IncallIconState.MissedCall, displayName);
                    else
                        RefreshIncallIcon(IncallIconState.MissedCall, Manager.DialerUserName);
                }
                else
                {
                    RefreshIncallIcon(IncallIconState.Idle, "name");
                    Manager.CallStatus = CallState.None;
                    Manager.DialerUserName = string.Empty;
                }
            }
            // A local hang-up clears the call notification unless a call is in progress.
            if (text.Equals("Hanging up call 0") && Manager.CallStatus != CallState.Incall)
            {
                RefreshIncallIcon(IncallIconState.Idle, "name");
            }

            // A busy reply stops the ringing and clears the dialing state.
            if (text.Equals("Call 0 busy"))
            {
                Manager.iaxc.StopRing();
                Manager.CallStatus = CallState.None;
                Manager.DialerUserName = string.Empty;
            }
        }

        /// <summary>
        /// Returning null means clients cannot bind; the service is used only as a started service.
        /// </summary>
        public override IBinder OnBind(Intent intent)
        {
            return null;
        }
        /// <summary>
        /// Each start request re-posts the foreground notification; Sticky asks Android to recreate
        /// the service if it is killed.
        /// </summary>
        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {

            SetUpAsForeground(Resources.GetString(Resource.String.app_name));

            return StartCommandResult.Sticky;
        }



        public void Manager_MessageReceived(MessageEventArgs xmsg, Conversation msg)
        {
        }

        public void RemoveMessageNotification()
        {
            notificationManager.Cancel((int)NotifyId.Message);
        }

        /// <summary>
        /// Zeroes the counter and clears Manager's sender and collected message list.
        /// </summary>
        public void ResetMessageNotifCount()
        {
            mMsgNotifCount = 0;
            Manager.mSender = string.Empty;
            Manager.messagelist = new List<string>();
        }

        public void PlayNotificationSound()
        {
            try
            {
                Android.Net.Uri notificationUri = RingtoneManager.GetDefaultUri(RingtoneType.Notification);
                if (notificationUri != null)
                {
                    Ringtone notificationSnd = RingtoneManager.GetRingtone(this, notificationUri);
                    notificationSnd.Play();
                }

            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Builds or replaces the message notification (NotifyId.Message). Tapping it opens the
        /// conversation with the user name looked up from displayName.
        /// </summary>
        public void DisplayMessageNotification(string displayName, string msg, MsgFormat msgFormat)
        {
            string username = SMDatabase.DataAccess.GetUsername(displayName);
            var contentIntent = new Intent(this, typeof(ConversationActivity));
            contentIntent.PutExtra("ConversationContact", username);
            contentIntent.PutExtra("ViewOpenedFrom", "Notification");
            contentIntent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
            PendingIntent contentPendingIntent = PendingIntent.GetActivity(this, 0, contentIntent, PendingIntentFlags.UpdateCurrent);


            // The first notification since the service started counts as 1, and later ones
            // increment. Because mMsgNotif is not cleared, the next message after
            // ResetMessageNotifCount sets 0 shows 1.
            if (mMsgNotif == null)
                mMsgNotifCount = 1;
            else
                ++mMsgNotifCount;

            Bitmap notifImage = null;
            // An empty user name means no contact matched, so the default avatar is used.
            if (username != string.Empty)
            {
                notifImage = GetUserProfileBitmap(username);
            }
            else
            {
                notifImage = BitmapFactory.DecodeResource(Resources, Resource.Drawable.SUAAA0);
            }
            // Evaporate combined with a type is handled like the plain type. Media messages show
            // their type label instead of the body, and unlisted formats show the body.
            switch (msgFormat)
            {
                case MsgFormat.Text:
                case MsgFormat.Evaporate | MsgFormat.Text:

                    mMsgNotif = NotificationCompatability.CreateMessageNotification(ApplicationContext, mMsgNotifCount, displayName, msg, notifImage, contentPendingIntent);
                    break;
                case MsgFormat.Image:
                case MsgFormat.Evaporate | MsgFormat.Image:

                    mMsgNotif = NotificationCompatability.CreateMessageNotification(ApplicationContext, mMsgNotifCount, displayName, "Image", notifImage, contentPendingIntent);
                    break;
                case MsgFormat.Video:
                case MsgFormat.Evaporate | MsgFormat.Video:

                    mMsgNotif = NotificationCompatability.CreateMessageNotification(ApplicationContext, mMsgNotifCount, displayName, "Video", notifImage, contentPendingIntent);
                    break;
                case MsgFormat.Audio:
                case MsgFormat.Evaporate | MsgFormat.Audio:

                    mMsgNotif = NotificationCompatability.CreateMessageNotification(ApplicationContext, mMsgNotifCount, displayName, "Audio", notifImage, contentPendingIntent);
                    break;
                case MsgFormat.File:
                case MsgFormat.Evaporate | MsgFormat.File:

                    mMsgNotif = NotificationCompatability.CreateMessageNotification(ApplicationContext, mMsgNotifCount, displayName, "File", notifImage, contentPendingIntent);
                    break;
                default:
                    mMsgNotif = NotificationCompatability.CreateMessageNotification(ApplicationContext, mMsgNotifCount, displayName, msg, notifImage, contentPendingIntent);
                    break;
            }
            NotifyWrapper(NotifyId.Message, mMsgNotif);
        }

        /// <summary>
        /// Forwards each known state to SetIncallIcon; other values are ignored.
        /// </summary>
        public void RefreshIncallIcon(IncallIconState state, string contactName)
        {
            switch (state)
            {
                case IncallIconState.Idle:
                    SetIncallIcon(IncallIconState.Idle, contactName);
                    break;
                case IncallIconState.Dial:
                    SetIncallIcon(IncallIconState.Dial, contactName);
                    break;
                case IncallIconState.InComing:
                    SetIncallIcon(IncallIconState.InComing, contactName);
                    break;
                case IncallIconState.Incall:
                    SetIncallIcon(IncallIconState.Incall, contactName);
                    break;
                case IncallIconState.MissedCall:
                    SetIncallIcon(IncallIconState.MissedCall, contactName);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Posts the status notification (NotifyId.Notify) with string resource textId, filling a
        /// {0} placeholder with SharedPrefs.DisplayName. Any failure, including a bad format
        /// string, is swallowed and nothing is posted.
        /// </summary>
        public void SendNotification(int level, int textId)
        {
            try
            {
                string contentString = GetString(textId);

                if (contentString.Contains("{0}"))
                {
                    contentString = string.Format(contentString, SharedPrefs.DisplayName);
                }

                Bitmap intentNotifLargeIcon = null;
                try
                {
                    intentNotifLargeIcon = BitmapFactory.DecodeResource(Resources, Resource.Drawable.new_logo);
                }
                catch (Exception)
                {
                }
                mNotif = NotificationCompatability.CreateNotification(this, mNotificationTitle, contentString, Resource.Drawable.update_status, level, intentNotifLargeIcon, mNotifContentIntent);

                NotifyWrapper(NotifyId.Notify, mNotif);
            }
            catch (FormatException)
            {
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Clears _instance first so late events and notifications are ignored. It then
        /// unsubscribes, removes all notifications, shuts down IAX, cancels the keep-alive alarm
        /// and closes XMPP.
        /// </summary>
        public override void OnDestroy()
        {
            Android.Util.Log.Debug("Service", "OnDestroy");
            _instance = null;
            Manager.MessageReceived -= Manager_MessageReceived;
            Manager.ConnectivityChanged -= Manager_ConnectivityChanged;
            Manager.RegistrationStateChanged -= Manager_RegistrationStateChanged;
            Manager.TextChanged -= Manager_TextChanged;
            notificationManager.CancelAll();
            if (Manager.iaxc != null)
                Manager.iaxc.ShutDown();
            AlarmManager alarm = GetSystemService(Context.AlarmService) as AlarmManager;
            alarm.Cancel(mkeepAlivePendingIntent);
            if (Manager.xmppCon != null)
                Manager.xmppCon.Close();
            base.OnDestroy();
        }




        /// <summary>
        /// Posts only while the service instance exists and the notification was built; otherwise
        /// it logs and drops the notification.
        /// </summary>
        void NotifyWrapper(NotifyId id, Notification notification)
        {
            if (_instance != null && notification != null)
                notificationManager.Notify((int)id, notification);
            else
                Android.Util.Log.Info("Service", "Service not ready, discarding notification");
        }

        /// <summary>
        /// Loads the contact's profile picture scaled to 200 by 200; a missing file or failed load
        /// falls back to the default avatar drawable.
        /// </summary>
        public Bitmap GetUserProfileBitmap(string username)
        {
            Bitmap image = null;
            if (System.IO.File.Exists(Util.ProfileDirectory(username)))
            {
                var fileToView = Util.ProfileDirectory(username);
                image = Util.LoadAndResizeBitmap(fileToView, 200, 200);
                if (image == null)
                {
                    image = BitmapFactory.DecodeResource(Resources, Resource.Drawable.SUAAA0);
                }

                return image;
            }
            else
            {
                image = BitmapFactory.DecodeResource(Resources, Resource.Drawable.SUAAA0);
            }

            return image;
        }
        /// <summary>
        /// Idle cancels the ongoing-call notification and returns early. Every other state posts a
        /// notification with the contact's picture that opens DashboardActivity.
        /// </summary>
        void SetIncallIcon(IncallIconState state, string contactName)
        {
            Intent intent = new Intent(this, typeof(DashboardActivity));

            intent.SetFlags(
                ActivityFlags.ClearTop |
                ActivityFlags.SingleTop);

            mCurrentIncallIconState = state;
            int textResourceId = 0;
            int drawable = 0;

            switch (state)
            {
                case IncallIconState.Idle:
                    notificationManager.Cancel((int)NotifyId.Incall);
                    return;
                case IncallIconState.Dial:
                    drawable = Resource.Drawable.slider_draw;
                    textResourceId = Resource.String.notif_incall_dial;
                    break;
                case IncallIconState.InComing:
                    drawable = Resource.Drawable.slider_draw;
                    textResourceId = Resource.String.notif_incall_incoming;
                    break;
                case IncallIconState.Incall:
                    drawable = Resource.Drawable.slider_draw;
                    textResourceId = Resource.String.notif_incall_incall;
                    break;
                case IncallIconState.MissedCall:
                    drawable = Resource.Drawable.Slider;
                    textResourceId = Resource.String.notif_incall_missedcall;
                    // Only missed-call notifications carry the ViewFrom extra.
                    intent.PutExtra("ViewFrom", "MissedCall");
                    break;
            }
            Android.Graphics.Bitmap icon;
            var displayName = contactName;
            // contactName is treated as a display name; if no user name matches it, the default
            // avatar is used.
            var username = SMDatabase.DataAccess.GetUsername(displayName);
            if (username != string.Empty)
            {
                icon = GetUserProfileBitmap(username);
            }
            else
            {
                icon = BitmapFactory.DecodeResource(Resources, Resource.Drawable.SUAAA0);
            }
            PendingIntent contentIntent = PendingIntent.GetActivity(this, 0, intent, PendingIntentFlags.UpdateCurrent);
            mIncallNotif = NotificationCompatability.CreateInCallNotification(this, mNotificationTitle, GetString(textResourceId), drawable, icon, displayName, contentIntent);
            // Missed calls, detected by the resolved string text, post under their own id, so
            // cancelling the Incall id on Idle leaves them visible.
            if (GetString(textResourceId).Equals("Missed Call"))
            {
                NotifyWrapper(NotifyId.MissedCall, mIncallNotif);
            }
            else
            {
                NotifyWrapper(NotifyId.Incall, mIncallNotif);
            }
        }
    }





}
