/*
 * Runs the outgoing-call screen. OnCreate looks up the dialled user and logs an Outgoing
 * call-history entry. It then starts the call on the selected IAX line or as a Jingle session,
 * depending on whether the user is the chat bot and on the contact's Platform value. Call state
 * shared with the rest of the app lives in Manager (CallStatus, DialerUserName,
 * JingleSessionInitiated); the hang-up, timeout, network-loss and Jingle-termination paths reset
 * it before calling Finish. CallInprogressCommonMethod instead hands over to
 * CallinProgressActivity with the mute and speaker state. Handlers attached to Manager and
 * BroadcastReceivers in OnCreate are detached in OnDestroy, and the proximity sensor runs only
 * between OnResume and OnPause.
 */
using System;
using System.IO;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System.Threading;
using System.Timers;
using Android.Util;
using Android.Graphics.Drawables;
using Android.Net;
using RALMERIO.TelephonyEx.Voip.IAX;
using Android.Media;
using Android.Graphics;
using Java.IO;
using Square.Picasso;
using Matrix;
using Matrix.Xmpp.Client;
using Matrix.Xmpp.Jingle;

namespace TorbeNix.Droid
{
    [Activity(Label = "DiallingActivity", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Theme = "@style/AppTheme")]
    public partial class DiallingActivity : Activity, Android.Hardware.ISensorEventListener
    {
        /// <summary>
        /// Cause values passed to DropCall: CauseNormalUnspecified when the user hangs up,
        /// CauseNetworkOutOfOrder on loss of connectivity, and CauseTemporaryFailure when the dial
        /// timer expires.
        /// </summary>
        const int CauseNormalUnspecified = 31;
        const int CauseNetworkOutOfOrder = 38;
        const int CauseTemporaryFailure = 41;

        /// <summary>
        /// Display name looked up for userName. An empty string aborts the screen in OnCreate; it
        /// is also reused for the in-call icon and the caller text after a layout rebuild.
        /// </summary>
        string _selectedName;
        string userName;
        Button endCall;
        TextView speakertxt;
        TextView mutetxt;
        ActionBar _actionbar;
        AudioManager amanager;
        TextView dialstatus;
        TextView tileview;
        /// <summary>
        /// Interval is 60 s. DialTimer_Elapsed stops it on the first tick, so it acts as a one-shot
        /// no-answer timeout even though AutoReset is left at its default.
        /// </summary>
        System.Timers.Timer dialTimer;
        View _customview;
        ImageView caller;
        /// <summary>
        /// Mirrors the mute toggle so CallInprogressCommonMethod can pass it on as the MuteStatus
        /// extra.
        /// </summary>
        bool isMuted;
        /// <summary>
        /// Assigned only when IAX registration is complete, so it can stay null. EndCall_Click
        /// checks for null before sending the reject IQ.
        /// </summary>
        Contact _contact;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // FLAG_SECURE keeps the call screen out of screenshots and non-secure displays.
            Window.SetFlags(WindowManagerFlags.Secure, WindowManagerFlags.Secure);
            Window.SetFlags(WindowManagerFlags.Fullscreen, WindowManagerFlags.Fullscreen);
            SetContentView(Resource.Layout.DialingLayout);

            // A missing DialContact extra becomes the literal "default", which is then looked up
            // like any other user name.
            userName = Intent.GetStringExtra("DialContact") ?? "default";

            caller = FindViewById<ImageView>(Resource.Id.imgDialingUserPhoto);
            endCall = FindViewById<Button>(Resource.Id.btnendCall);
            ToggleButton speaker = FindViewById<ToggleButton>(Resource.Id.tbSpeaker);
            ToggleButton mute = FindViewById<ToggleButton>(Resource.Id.tbMute);
            speakertxt = FindViewById<TextView>(Resource.Id.tvSpeaker);
            mutetxt = FindViewById<TextView>(Resource.Id.tvMute);
            dialstatus = FindViewById<TextView>(Resource.Id.txtdialstatus);
            dialstatus.Text = "Dialling..";
            TextView textcaller = FindViewById<TextView>(Resource.Id.txtCaller);

            mute.CheckedChange += mute_CheckedChange;
            speaker.CheckedChange += speaker_CheckedChange;

            _actionbar = ActionBar;
            _actionbar.SetDisplayShowTitleEnabled(false);
            _actionbar.SetDisplayShowHomeEnabled(false);
            LayoutInflater inflater = LayoutInflater.From(this);
            _customview = inflater.Inflate(Resource.Layout.CustomActionbarLayout, null);
            tileview = _customview.FindViewById<TextView>(Resource.Id.textTitle);
            _actionbar.CustomView = _customview;
            _actionbar.SetDisplayShowCustomEnabled(true);
            tileview.Text = "Dialling..";
            amanager = (AudioManager)GetSystemService(AudioService);
            _selectedName = SMDatabase.DataAccess.GetContactName(userName);
            textcaller.Text = _selectedName;

            // Any result other than an empty string proceeds. The call is logged as Outgoing here,
            // before it is known whether dialling succeeds.
            if (_selectedName != string.Empty)
            {
                Manager.CallStatus = CallState.Dial;
                Manager.DialerUserName = userName;
                var _callHistory = new CallHistory();
                _callHistory.UserName = userName;
                _callHistory.DisplayName = _selectedName;
                _callHistory.CallType = "Outgoing";
                _callHistory.CallTime = DateTime.Now;

                SMDatabase.DataAccess.AddNewCallHistoryLog(_callHistory);
                // With a profile file, Picasso loads it resized and centre-cropped to 150x150,
                // using the default picture as placeholder and on error. Without a file, the
                // default picture is set directly.
                if (System.IO.File.Exists(Util.ProfileDirectory(userName)))
                {
                    Picasso.With (this).Load (new Java.IO.File (Util.ProfileDirectory (userName))).Resize (150, 150).CenterCrop ().Placeholder (Resource.Drawable.defaultProfilePic).Error (Resource.Drawable.defaultProfilePic).Into (caller);
                }
                else
                {
                    caller.SetImageResource(Resource.Drawable.defaultProfilePic);
                }
            }
            else
            {
                // Abort path: shared state is cleared and the return skips timer creation and all
                // subscriptions. As a result dialTimer is still null when OnDestroy runs, which is
                // why it uses ?.Dispose.
                Toast.MakeText(this, "Unable to get Selected User Details", ToastLength.Short).Show();
                Manager.CallStatus = CallState.None;
                Manager.DialerUserName = string.Empty;
                Finish();
                return;
            }

            // Created here but started only after the call has been placed without an exception.
            dialTimer = new System.Timers.Timer();
            dialTimer.Interval = 60000;
            dialTimer.Elapsed += new ElapsedEventHandler(DialTimer_Elapsed);

            try
            {
                // If registration is not complete, nothing is dialled but the timer still starts.
                // The screen then stays until the 60 s timeout, a hang-up or another event closes
                // it.
                if (Manager.iaxc.RegistrationStatus == RegistrationStatus.rsCompleted)
                {
                    _contact = SMDatabase.DataAccess.GetContact(userName);

                    // The chat bot is always dialled over the IAX line, with no tone and
                    // regardless of Platform.
                    if (userName == Manager.chatBotuserId)
                    {
                        Manager.iaxc.Lines[Manager.iaxc.Lines.SelectedLine].MakeCall(userName);
                    }
                    else
                    {
                        // Platform "0" plays connecting.wav and dials over IAX. "1" plays
                        // ringtone.wav and starts a Jingle session to userName@TeamDomain with the
                        // fixed resource suffix. Any other value, including null, starts the same
                        // Jingle session with no tone. If GetContact returns null, reading
                        // Platform throws and the catch below aborts.
                        switch (_contact.Platform)
                        {
                            case "0":
                                Manager.iaxc.PlayTone("connecting.wav");
                                Manager.iaxc.Lines[Manager.iaxc.Lines.SelectedLine].MakeCall(userName);
                                break;
                            case "1":
                                Manager.iaxc.PlayTone("ringtone.wav");
                                Manager.InitiateJingleSession(userName + "@"+SharedPrefs.TeamDomain+"/PelneTra");
                                Manager.JingleSessionInitiated = true;
                                Manager.CallStatus = CallState.Dial;
                                break;
                            default:
                                Manager.InitiateJingleSession(userName + "@"+SharedPrefs.TeamDomain+"/PelneTra");
                                Manager.JingleSessionInitiated = true;
                                Manager.CallStatus = CallState.Dial;
                                break;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any exception while placing the call takes the same abort path as an unknown
                // name, before the timer starts.
                Toast.MakeText(this, "Unable to get Selected User Details", ToastLength.Short).Show();
                Manager.CallStatus = CallState.None;
                Manager.DialerUserName = string.Empty;
                Finish();
                return;
            }

            dialTimer.Start();

            // Each handler is removed before it is added, so it is attached at most once for this
            // instance.
            Manager.TextChanged -= Iax_TextChnaged;
            Manager.TextChanged += Iax_TextChnaged;
            Manager.ConnectivityChanged -= Manager_ConnectivityChanged;
            Manager.ConnectivityChanged += Manager_ConnectivityChanged;
            endCall.Click += EndCall_Click;
            BroadcastReceivers.GSMCallStateChanged -= GSMState_Changed;
            BroadcastReceivers.GSMCallStateChanged += GSMState_Changed;
            Manager.JingleSessionTerminate -= Manager_JingleSessionTerminate;
            Manager.JingleSessionTerminate += Manager_JingleSessionTerminate;
        }

        /// <summary>
        /// Reacts only when the terminated JID's user equals the dialled user. The text is shown
        /// through DisplayCauseCodes, then the timer, ringing and shared state are reset and the
        /// screen closes.
        /// </summary>
        void Manager_JingleSessionTerminate(Matrix.Jid jid, Matrix.Xmpp.Jingle.Condition condition, string text)
        {
            if(jid.User.Equals(userName))
            {
                DisplayCauseCodes(text);
                if (dialTimer.Enabled)
                {
                    dialTimer.Stop();
                }

                Manager.CallStatus = CallState.None;
                Manager.DialerUserName = string.Empty;
                Manager.iaxc.StopRing();

                Finish();
            }
        }

        /// <summary>
        /// A GSM call-state change only closes the screen. It neither drops the IAX line nor resets
        /// Manager state.
        /// </summary>
        void GSMState_Changed()
        {
            Finish();
        }

        void Manager_ConnectivityChanged(Context context, NetworkInfo ninfo, ConnectivityManager cm)
        {
            // Only a null NetworkInfo or the Disconnected state counts as loss; every other state
            // is ignored.
            if (ninfo == null || ninfo.GetState() == NetworkInfo.State.Disconnected)
            {
                Log.Info("Connection", "Connection in Dialling");

                if (dialTimer.Enabled)
                {
                    dialTimer.Stop();
                }
                // The Lines.Count check avoids indexing an empty line list.
                if (Manager.iaxc.Lines.Count > 0)
                { Manager.iaxc.Lines[Manager.iaxc.Lines.SelectedLine].DropCall(CauseNetworkOutOfOrder); }
                Manager.JingleSessionInitiated = false;
                Manager.iaxc.StopRing();

                // Speakerphone is switched off on the way out, so the setting chosen during the
                // dial does not carry over.
                if (amanager != null && amanager.SpeakerphoneOn)
                {
                    amanager.Mode = Mode.Current;
                    amanager.SpeakerphoneOn = false;
                }

                Manager.CallStatus = CallState.None;
                Manager.DialerUserName = string.Empty;
                Toast.MakeText(this, "Connection failed", ToastLength.Short).Show();
                Finish();
            }

        }

        /// <summary>
        /// User hang-up. Drops the IAX line with CauseNormalUnspecified, stops ringing, restores
        /// the speaker, clears shared state and resets the in-call icon to Idle, then finishes.
        /// Exceptions are swallowed, so a failure before Finish leaves the screen open.
        /// </summary>
        private void EndCall_Click(object sender, EventArgs e)
        {
            try
            {
                if (dialTimer.Enabled)
                {
                    dialTimer.Stop();
                }

                if (Manager.iaxc != null && Manager.iaxc.Lines.Count > 0)
                { Manager.iaxc.Lines[Manager.iaxc.Lines.SelectedLine].DropCall(CauseNormalUnspecified); }
                Manager.JingleSessionInitiated = false;
                if (Manager.iaxc != null)
                { Manager.iaxc.StopRing(); }

                if (amanager != null && amanager.SpeakerphoneOn)
                {
                    amanager.Mode = Mode.Current;
                    amanager.SpeakerphoneOn = false;
                }
                
                Manager.CallStatus = CallState.None;
                Manager.DialerUserName = string.Empty;
                if (BackgroundService.Instance != null)
                {
                    BackgroundService.Instance.RefreshIncallIcon(IncallIconState.Idle, _selectedName);
                }
                if (_contact != null)
                {
                    // Case "1" and default share one branch, so every Platform value, "0"
                    // included, gets the reject IQ, sent to the same JID form used to start the
                    // Jingle session.
                    switch (_contact.Platform)
                    {
                        case "1":
                        default:
                            Manager.SendCallRejectIq(userName + "@"+SharedPrefs.TeamDomain+"/PelneTra", "call disconnected...");
                            break;
                    }
                }
                Finish();
            }
            catch (Exception)
            {
            }
        }

        void mute_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // Mute_mode receives 1 to mute and 0 to unmute. isMuted records the result for the
            // hand-off to the in-progress screen.
            if (e.IsChecked)
            {
                MyApplication.IaxFunctions.Mute_mode(1);
                isMuted = true;
                mutetxt.Text = "Mute";

            }
            else
            {
                MyApplication.IaxFunctions.Mute_mode(0);
                isMuted = false;
                mutetxt.Text = "Mute";
            }

        }

        void speaker_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // Switches speakerphone on the shared AudioManager. CallInprogressCommonMethod later
            // reads SpeakerphoneOn to pass the choice on.
            if (e.IsChecked)
            {
                speakertxt.Text = "Speaker";
                amanager.Mode = Mode.Current;
                amanager.SpeakerphoneOn = true;
            }
            else
            {
                speakertxt.Text = "Speaker";
                amanager.Mode = Mode.Current;
                amanager.SpeakerphoneOn = false;
            }
        }

        /// <summary>
        /// Moves to the in-progress screen. It stops the timeout and ringing, stores
        /// Environment.TickCount (milliseconds since system start) in Manager.callTime and sets the
        /// icon to Incall. It then starts CallinProgressActivity with the contact, mute and speaker
        /// state and finishes.
        /// </summary>
        void CallInprogressCommonMethod()
        {
            if (dialTimer.Enabled)
            {
                dialTimer.Stop();
            }
            Manager.iaxc.StopRing();
            Manager.JingleSessionInitiated = false;
            Manager.callTime = System.Environment.TickCount;
            if (BackgroundService.Instance != null)
            {
                BackgroundService.Instance.RefreshIncallIcon(IncallIconState.Incall, _selectedName);
            }
            Android.Content.Intent intent = new Intent(this, typeof(CallinProgressActivity));
            // ClearTop removes any activities above an existing CallinProgressActivity in its task
            // instead of stacking a second one.
            intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
            intent.PutExtra("DialContact", userName);

            intent.PutExtra("MuteStatus", isMuted);
            intent.PutExtra("SpeakerStatus", amanager.SpeakerphoneOn);
            this.StartActivity(intent);
            Finish();

        }

        /// <summary>
        /// No-answer timeout. Stop comes first so the timer does not tick again. The line is then
        /// dropped with CauseTemporaryFailure, the speaker is restored and shared state is cleared.
        /// </summary>
        void DialTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            dialTimer.Stop();
            if (Manager.iaxc.Lines.Count > 0)
            { Manager.iaxc.Lines[Manager.iaxc.Lines.SelectedLine].DropCall(CauseTemporaryFailure); }
            Manager.iaxc.StopRing();

            if (amanager != null && amanager.SpeakerphoneOn)
            {
                amanager.Mode = Mode.Current;
                amanager.SpeakerphoneOn = false;
            }

            Manager.JingleSessionInitiated = false;
            Manager.CallStatus = CallState.None;
            Manager.DialerUserName = string.Empty;

            Finish();
        }

        /// <summary>
        /// Detaches the Manager and broadcast handlers from OnCreate and clears
        /// JingleSessionInitiated whichever path closed the screen.
        /// </summary>
        protected override void OnDestroy()
        {
            Log.Debug("Dailing","OnDestroy");
            dialTimer?.Dispose();
            Manager.JingleSessionInitiated = false;
            Manager.TextChanged -= Iax_TextChnaged;
            Manager.ConnectivityChanged -= Manager_ConnectivityChanged;
            BroadcastReceivers.GSMCallStateChanged -= GSMState_Changed;
            Manager.JingleSessionTerminate -= Manager_JingleSessionTerminate;

            base.OnDestroy();
        }

        /// <summary>
        /// Back is swallowed, so the screen can only be left through the call paths above.
        /// </summary>
        public override void OnBackPressed()
        {
        }

        protected override void OnResume()
        {
            // The proximity sensor is tied to visibility: it is started on resume with this
            // activity as listener and stopped on pause.
            Manager.StartProximitySensor(this, this);
            base.OnResume();
        }

        protected override void OnPause()
        {
            Manager.StopProximitySensor(this, this);
            base.OnPause();
        }

        public void OnAccuracyChanged(Android.Hardware.Sensor sensor, [GeneratedEnum] Android.Hardware.SensorStatus accuracy)
        {
        }

        public void OnSensorChanged(Android.Hardware.SensorEvent e)
        {
            // Each reading updates Manager's stored near/far flag and then calls
            // ProximityNearByChanged.
            Manager.lastproximitySensorValueNearby = Manager.IsProximitySensorNearby(e);
            Manager.ProximityNearByChanged();
        }

        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            // Landscape hides the action bar and portrait shows it. Both rebuild the content view
            // through InitilalizeUIValues.
            if (newConfig.Orientation == Android.Content.Res.Orientation.Landscape)
            {
                this.ActionBar.Hide();
                InitilalizeUIValues();
            }
            else
            {
                this.ActionBar.Show();
                InitilalizeUIValues();
            }
        }
        /// <summary>
        /// Shows the text as a short toast posted through RunOnUiThread, so it can be called from
        /// event handlers off the UI thread.
        /// </summary>
        public void DisplayCauseCodes(string causecode)
        {
            this.RunOnUiThread(
               () =>
               {
                   Android.Widget.Toast.MakeText(this, causecode, Android.Widget.ToastLength.Short).Show();
               });
        }
        /// <summary>
        /// Re-inflates DialingLayout and rewires the caller name, the picture (decoded by
        /// Util.GetProfileImage at 150x150), the end-call button and both toggles. The new toggles
        /// start from their layout defaults.
        /// </summary>
        private void InitilalizeUIValues()
        {
            SetContentView(Resource.Layout.DialingLayout);

            ImageView imgBackGrnd = FindViewById<ImageView>(Resource.Id.imgDialingUserPhoto);
            TextView txtCustomerName = FindViewById<TextView>(Resource.Id.txtCaller);
            txtCustomerName.Text = _selectedName;

            imgBackGrnd.SetImageBitmap(Util.GetProfileImage(Util.ProfileDirectory(userName),150,150));
            endCall = FindViewById<Button>(Resource.Id.btnendCall);
            ToggleButton tbSpeakerPhone = FindViewById<ToggleButton>(Resource.Id.tbSpeaker);
            ToggleButton tbMute = FindViewById<ToggleButton>(Resource.Id.tbMute);
            tbMute.CheckedChange += mute_CheckedChange;
            tbSpeakerPhone.CheckedChange += speaker_CheckedChange;
            endCall.Click += EndCall_Click;
        }

        /// <summary>
        /// Builds an outgoing Conversation of type CallNotifications addressed to userName, stamped
        /// with the current time and the sender id from Util.GetMessageSenderId, and hands it to
        /// Manager to send.
        /// </summary>
        private void SendMissedCallMessage(string message)
        {
            var vm = new Conversation { OpponentName = userName, MessageType = MsgFormat.CallNotifications, Message = message, IsMine = true, MessageTime = DateTime.Now, SenderId = Util.GetMessageSenderId() };
            Manager.SendMissedCallNotificationMessage(vm);
            
        }

        /// <summary>
        /// Changes both the action-bar title and the status line to "Ringing...". It touches views,
        /// so it must run on the UI thread.
        /// </summary>
        void ShowRinging()
        {
            tileview.Text = "Ringing...";
            dialstatus.Text = "Ringing...";
        }
    }
}
