/*
 * Runs the incoming-call screen. It wakes and unlocks the display, forces speakerphone on for
 * ringing, shows the caller named by the Username extra, and records a MissedCall history entry
 * straight away. Lifting a finger on accept or reject, a 40-second one-shot timeout, network loss,
 * a remote-disconnect text from Manager, a GSM call-state change, or a "Finish" broadcast each
 * close the screen. Accept and reject add an Incoming history entry and overwrite callStatus, so
 * OnDestroy shows the missed-call icon only when neither was pressed. Accept answers the selected
 * IAX line and opens CallinProgressActivity; reject, timeout and network loss drop the line, each
 * with its own cause code.
 */
using System;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System.Threading;
using System.Timers;
using Android.Util;
using Android.Media;
using Android.Graphics;
using RALMERIO.TelephonyEx.Voip.IAX;
using Android.Net;
using Java.IO;
using Square.Picasso;


namespace TorbeNix.Droid
{
    /// <summary>
    /// ExcludeFromRecents keeps the screen out of the recents list, and the separate TaskAffinity
    /// lets it sit in its own task rather than the app's default one.
    /// </summary>
    [Activity(Label = "IncomingcallActivity",ExcludeFromRecents=true,TaskAffinity=".IncomingcallActivity", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Theme = "@style/AppTheme")]
    public class IncomingcallActivity : Activity, View.IOnTouchListener
    {
        /// <summary>
        /// Cause values passed to DropCall on reject, on ring timeout, on network loss and when no
        /// caller name was supplied.
        /// </summary>
        const int CauseCallRejected = 21;
        const int CauseNoChannelAvailable = 34;
        const int CauseNetworkOutOfOrder = 38;
        const int CauseInvalidCallReference = 81;

        AudioManager amanager;
        /// <summary>
        /// Full wake lock acquired in OnCreate before any early return and released unconditionally
        /// in OnDestroy.
        /// </summary>
        PowerManager.WakeLock mWakeLock;

        ImageView accept;
        ImageView reject;
        /// <summary>
        /// Static fields, so their values are shared across instances and persist after this screen
        /// closes. contactName is also public, so other classes can read it.
        /// </summary>
        public static string contactName;
        static string ringusername;
        ActionBar _actionbar;
        System.Timers.Timer _incomingCallTimer;
        CloseActivityReceiver _receiver;
        /// <summary>
        /// Type of the last history entry written: "MissedCall" from OnCreate, replaced by
        /// "Incoming" on accept or reject. It stays null when OnCreate aborts.
        /// </summary>
        string callStatus;

        
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // Together these turn the screen on, show it over the lock screen, dismiss a
            // non-secure keyguard and keep the display lit while ringing.
            Window.AddFlags(WindowManagerFlags.KeepScreenOn | WindowManagerFlags.ShowWhenLocked | WindowManagerFlags.TurnScreenOn | WindowManagerFlags.DismissKeyguard);
            PowerManager pm = (PowerManager)GetSystemService(PowerService);
            // AcquireCausesWakeup turns the screen on at Acquire. The tag comes from the
            // app_service_name string resource.
            mWakeLock = pm.NewWakeLock(WakeLockFlags.Full | WakeLockFlags.AcquireCausesWakeup, Resources.GetString(Resource.String.app_service_name));
            mWakeLock.Acquire();

            Window.SetFlags(WindowManagerFlags.Secure, WindowManagerFlags.Secure);
            SetContentView(Resource.Layout.IncomingcallLayout);

            ImageView imgBackGrnd = FindViewById<ImageView>(Resource.Id.imgIncomingUserPhoto);
            imgBackGrnd.SetImageResource(Resource.Drawable.defaultProfilePic);

            _actionbar = ActionBar;
            _actionbar.SetDisplayShowTitleEnabled(false);
            _actionbar.SetDisplayShowHomeEnabled(false);
            LayoutInflater inflater = LayoutInflater.From(this);
            View customView = inflater.Inflate(Resource.Layout.CustomActionbarLayout, null);
             _actionbar.CustomView = customView;
             _actionbar.SetDisplayShowCustomEnabled(true);

             // Lets other code close this screen by broadcasting the "Finish" action. It is
             // registered before the early return, so OnDestroy's unregister always has a matching
             // registration.
             _receiver = new CloseActivityReceiver();
             this.RegisterReceiver(_receiver, new IntentFilter("Finish"));

            amanager = (AudioManager)GetSystemService(AudioService);
            // Speakerphone is forced on so the ring is audible. The timeout, network-loss,
            // remote-disconnect, accept and reject paths turn it off again.
            if (!amanager.SpeakerphoneOn)
            {
                amanager.Mode = Mode.Current;
                amanager.SpeakerphoneOn = true;
            }


            Log.Debug("STM", "IncomingCallActivity");
            accept = FindViewById<ImageView>(Resource.Id.imgIncomingCallAccept);
            reject = FindViewById<ImageView>(Resource.Id.imgIncomingCallReject);
            TextView callername = FindViewById<TextView>(Resource.Id.txtIncomingCaller);
            // A missing extra becomes "default", which is treated as having no caller.
            ringusername = Intent.GetStringExtra("Username") ?? "default";

            if (!ringusername.Equals("default"))
            {
                contactName = SMDatabase.DataAccess.GetContactName(ringusername);
                callername.Text = contactName;
                Manager.CallStatus = CallState.Incoming;
                Manager.DialerUserName = ringusername;
                // 40000 ms with AutoReset false fires once. Elapsed is posted through
                // RunOnUiThread, so the handler runs on the UI thread.
                _incomingCallTimer = new System.Timers.Timer(40000);
                _incomingCallTimer.AutoReset = false;
                _incomingCallTimer.Elapsed += (sender, e) => RunOnUiThread(() => _incomingCallTimer_Elapsed(sender, e));
                if (!_incomingCallTimer.Enabled)
                {
                    _incomingCallTimer.Start();
                }
                // The call is logged as missed up front. Accept or reject adds a second entry of
                // type Incoming rather than changing this one.
                var _callHistory = new CallHistory();
                _callHistory.UserName = ringusername;
                _callHistory.DisplayName = contactName;
                _callHistory.CallType = "MissedCall";
                _callHistory.CallTime = DateTime.Now;
                SMDatabase.DataAccess.AddNewCallHistoryLog(_callHistory);
                callStatus = _callHistory.CallType;
                if (System.IO.File.Exists(Util.ProfileDirectory(ringusername)))
                {
					Picasso.With (this).Load (new Java.IO.File (Util.ProfileDirectory (ringusername))).Resize (150, 150).CenterCrop ().Placeholder (Resource.Drawable.defaultProfilePic).Error (Resource.Drawable.defaultProfilePic).Into (imgBackGrnd);
                }
                else
                {
                    imgBackGrnd.SetImageResource(Resource.Drawable.defaultProfilePic);
                }
            }
            else
            {
                // No caller: the line is dropped with CauseInvalidCallReference, ringing stops and
                // shared state is cleared. The return skips the touch and event subscriptions.
                Toast.MakeText(this, "Unable to get Selected User Details", ToastLength.Short).Show();
                Manager.iaxc.Lines[Manager.iaxc.Lines.SelectedLine].DropCall(CauseInvalidCallReference);
                Manager.CallStatus = CallState.None;
                Manager.DialerUserName = string.Empty;
                Manager.StopRingTone();
                Finish();
                return;
            }
            accept.SetOnTouchListener(this);
            reject.SetOnTouchListener(this);
            Manager.TextChanged += Text_Changed;
            // Remove-then-add keeps each of these two handlers attached at most once for this
            // instance.
            Manager.ConnectivityChanged -= Manager_ConnectivityChanged;
            Manager.ConnectivityChanged += Manager_ConnectivityChanged;
            BroadcastReceivers.GSMCallStateChanged -= GSMState_Changed;
            BroadcastReceivers.GSMCallStateChanged += GSMState_Changed; ;
           

        }

        /// <summary>
        /// Ring timeout. The IsFinishing check skips the work when another path has already closed
        /// the screen, because the posted callback can still run after Finish. callStatus stays
        /// "MissedCall", so OnDestroy then shows the missed-call icon.
        /// </summary>
        void _incomingCallTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (IsFinishing)
                return;
            if (_incomingCallTimer.Enabled)
            {
                _incomingCallTimer.Stop();
            }
            Manager.CallStatus = CallState.None;
            Manager.DialerUserName = string.Empty;
            Manager.iaxc.Lines[Manager.iaxc.Lines.SelectedLine].DropCall(CauseNoChannelAvailable);

            if (amanager.SpeakerphoneOn)
            {
                amanager.Mode = Mode.Current;
                amanager.SpeakerphoneOn = false;
            }
            Manager.StopRingTone();
            if (BackgroundService.Instance != null)
            {
                BackgroundService.Instance.RefreshIncallIcon(IncallIconState.Idle, contactName);
            }
            Finish();
        }

        void GSMState_Changed()
        {
            // Stops the ring timeout and closes without dropping the line or resetting Manager
            // state. callStatus is still "MissedCall" at this point.
            if (_incomingCallTimer.Enabled)
            {
                _incomingCallTimer.Stop();
            }
            Finish();
        }

        void Manager_ConnectivityChanged(Context context, NetworkInfo ninfo, ConnectivityManager cm)
        {

            // Only a null NetworkInfo or the Disconnected state counts as loss. The line is then
            // dropped with CauseNetworkOutOfOrder, the speaker restored, the icon reset to Idle
            // and a toast shown.
            if (ninfo == null || ninfo.GetState() == NetworkInfo.State.Disconnected)
            {
                Log.Info("Connection", "Connection in Incoming");

                if (_incomingCallTimer.Enabled)
                {
                    _incomingCallTimer.Stop();
                }
                Manager.CallStatus = CallState.None;
                Manager.DialerUserName = string.Empty;
                Manager.iaxc.Lines[Manager.iaxc.Lines.SelectedLine].DropCall(CauseNetworkOutOfOrder);
                if (amanager.SpeakerphoneOn)
                {
                    amanager.Mode = Mode.Current;
                    amanager.SpeakerphoneOn = false;
                }
                Manager.StopRingTone();
                if (BackgroundService.Instance != null)
                {
                    BackgroundService.Instance.RefreshIncallIcon(IncallIconState.Idle, contactName);
                }
                Toast.MakeText(this, "Connection failed", ToastLength.Short).Show();
                Finish();
            }

        }

        private void Text_Changed(int lineNumber, IAXTTextEventType texttype, string text)
        {
            // The caller has gone when the text starts with "Call disconnected by remote" or
            // equals "Call 0 timed out." exactly. CallStatus becomes MissedCall instead of None,
            // and the line is not dropped here; lineNumber and texttype are not consulted.
            if (text.StartsWith("Call disconnected by remote") || text.Equals("Call 0 timed out."))
            {
                
                if (_incomingCallTimer.Enabled)
                {
                    _incomingCallTimer.Stop();
                }
                if (amanager != null && amanager.SpeakerphoneOn)
                {
                    amanager.Mode = Mode.Current;
                    amanager.SpeakerphoneOn = false;
                }
                Manager.CallStatus = CallState.MissedCall;
                Manager.StopRingTone();
                Finish();
            }
        }

        protected override void OnResume()
        {
            Log.Debug("Incoming", "OnResume");
            base.OnResume();
        }

        protected override void OnPause()
        {
            Log.Debug("Incoming", "OnPause");
            base.OnPause();
        }


        #region OnDestroy

        protected override void OnDestroy()
        {
            Log.Debug("Incoming", "OnDestroy");
            if (_incomingCallTimer != null && _incomingCallTimer.Enabled)
            {
                _incomingCallTimer.Stop();
            }

            // The icon goes to Idle and then to MissedCall only when callStatus is still
            // "MissedCall" and a name is known. After an early abort callStatus is null, so no
            // icon is shown.
            if ("MissedCall".Equals(callStatus) && BackgroundService.Instance != null && !string.IsNullOrEmpty(contactName))
            {
                BackgroundService.Instance.RefreshIncallIcon(IncallIconState.Idle, contactName);

                BackgroundService.Instance.RefreshIncallIcon(IncallIconState.MissedCall, contactName);
            }
            // Release and unregister run on every destroy, including after the early abort in
            // OnCreate.
            mWakeLock.Release();

            this.UnregisterReceiver(_receiver);

            Manager.TextChanged -= Text_Changed;
            Manager.ConnectivityChanged -= Manager_ConnectivityChanged;
            BroadcastReceivers.GSMCallStateChanged -= GSMState_Changed;
            base.OnDestroy();
        }

        #endregion



        /// <summary>
        /// One listener serves both images and acts only on Up, so each press-and-release triggers
        /// its action once. Returning true consumes every touch event on both views.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {
            switch (v.Id)
            {
                case Resource.Id.imgIncomingCallAccept:
                    MotionEventActions action = e.Action;
                    if (action == MotionEventActions.Up)
                    {
                        if (_incomingCallTimer.Enabled)
                        {
                            _incomingCallTimer.Stop();
                        }
                        // Accept: the Incoming entry and callStatus are updated and shared state
                        // cleared before AnswerCall. The speaker is then switched off, and
                        // callTime is set from Environment.TickCount before the in-progress screen
                        // starts. Only DialContact is passed; there are no mute or speaker extras.
                        accept.SetImageResource(Resource.Drawable.call);
                        var _callHistory = new CallHistory();
                        _callHistory.UserName = ringusername;
                        _callHistory.DisplayName = contactName;
                        _callHistory.CallType = "Incoming";
                        _callHistory.CallTime = DateTime.Now;
                        SMDatabase.DataAccess.AddNewCallHistoryLog(_callHistory);
                        callStatus = _callHistory.CallType;

                        Manager.CallStatus = CallState.None;
                        Manager.DialerUserName = string.Empty;
                        Manager.iaxc.Lines[Manager.iaxc.Lines.SelectedLine].AnswerCall();
                        if (amanager.SpeakerphoneOn)
                        {
                            amanager.Mode = Mode.Current;
                            amanager.SpeakerphoneOn = false;
                        }
                        Manager.StopRingTone();
                        Manager.callTime = System.Environment.TickCount;
                        if (BackgroundService.Instance != null)
                        {
                            BackgroundService.Instance.RefreshIncallIcon(IncallIconState.Incall, contactName);
                        }

                        Android.Content.Intent intent = new Intent(this, typeof(CallinProgressActivity));
                        // ClearTop, NewTask and ExcludeFromRecents start the in-progress screen in
                        // a new task, kept out of recents, without stacking a duplicate.
                        intent.SetAction("android.intent.action.MAIN");
                        intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask | ActivityFlags.ExcludeFromRecents);
                        intent.PutExtra("DialContact", ringusername);
                        this.StartActivity(intent);
                        Finish();
                    }
                    break;
                case Resource.Id.imgIncomingCallReject:
                   MotionEventActions action1 = e.Action;
                    if (action1 == MotionEventActions.Up)
                    {
                        if (_incomingCallTimer.Enabled)
                        {
                            _incomingCallTimer.Stop();
                        }
                        // Reject: same bookkeeping as accept, but the line is dropped with
                        // CauseCallRejected and the icon returns to Idle.
                        reject.SetImageResource(Resource.Drawable.reject);
                        var _callHistory1 = new CallHistory();
                        _callHistory1.UserName = ringusername;
                        _callHistory1.DisplayName = contactName;
                        _callHistory1.CallType = "Incoming";
                        _callHistory1.CallTime = DateTime.Now;
                        SMDatabase.DataAccess.AddNewCallHistoryLog(_callHistory1);
                        callStatus = _callHistory1.CallType;

                        Manager.CallStatus = CallState.None;
                        Manager.DialerUserName = string.Empty;
                        Manager.iaxc.Lines[Manager.iaxc.Lines.SelectedLine].DropCall(CauseCallRejected);
                        if (amanager.SpeakerphoneOn)
                        {
                            amanager.Mode = Mode.Current;
                            amanager.SpeakerphoneOn = false;
                        }
                        Manager.StopRingTone();
                        if (BackgroundService.Instance != null)
                        {
                            BackgroundService.Instance.RefreshIncallIcon(IncallIconState.Idle, contactName);
                        }
                        Finish();
                    }
                    break; 
            }
            return true;
        }

        #region Hardware Keys

        public override bool OnKeyDown(Keycode keycode, KeyEvent e)
        {
            // Volume and Power only silence the ringtone. Returning true consumes them, so the
            // volume does not change; other keys return false.
            if (keycode == Keycode.VolumeDown)
            {
                Manager.StopRingTone();
                return true;

            }
            else if (keycode == Keycode.VolumeUp)
            {
                Manager.StopRingTone();
                return true;

            }
            else if (keycode == Keycode.Power)
            {
                Manager.StopRingTone();

                return true;
            }

            return false;
        }

        public override bool OnKeyUp(Keycode keycode, KeyEvent e)
        {
            // Mirrors OnKeyDown for the volume keys so their up events are consumed too.
            if (keycode == Keycode.VolumeDown)
            {
                Manager.StopRingTone();
                return true;
            }
            else if (keycode == Keycode.VolumeUp)
            {
                Manager.StopRingTone();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Back is swallowed; the screen closes only through the call paths.
        /// </summary>
        public override void OnBackPressed()
        {
        }

        #endregion

        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            // Only toggles action-bar visibility; unlike the dialling screen, the layout is not
            // rebuilt.
            if (newConfig.Orientation == Android.Content.Res.Orientation.Landscape)
            {
                this.ActionBar.Hide();
            }
            else
            {
                this.ActionBar.Show();
            }
        }

        #region Receivers

        /// <summary>
        /// Closes the activity on a "Finish" broadcast. The cast requires the context to be an
        /// IncomingcallActivity, which holds because OnCreate registers the receiver on that
        /// activity.
        /// </summary>
        [Android.Content.BroadcastReceiver]
        public class CloseActivityReceiver : BroadcastReceiver
        {
            public override void OnReceive(Android.Content.Context context, Android.Content.Intent intent)
            {
                if (intent.Action.Equals("Finish"))
                {
                    ((IncomingcallActivity)context).Finish();
                }
            }
        }

        #endregion
    }
}
