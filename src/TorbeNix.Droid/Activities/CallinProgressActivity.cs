/*
 * Shows the screen for a call that is already in progress and keeps the shared call state in
 * Manager in step with it. OnCreate reads the dialled contact and the mute and speaker flags from
 * the Intent, fills the UI and starts a one-second timer that redraws the elapsed time. It also
 * subscribes to static events on Manager and BroadcastReceivers. Call-progress text, Jingle
 * termination, the end button, a GSM call or a lost network each end the call by resetting
 * Manager.CallStatus and Manager.DialerUserName, turning off the speakerphone and calling Finish.
 * A changed IP address after reconnection re-registers and redials. OnDestroy undoes the wake
 * lock, the timer and the event subscriptions.
 */
#region Using Directives

using System;
using System.Linq;
using System.Text;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System.Timers;
using Android.Graphics.Drawables;
using TorbeNix.Droid;
using TorbeNix;
using Android.Net;
using Android.Media;
using Android.Hardware;

using System.Net;
using System.Threading.Tasks;
using System.Runtime.ExceptionServices;
using Java.Net;
using System.Diagnostics;
using Activity = Android.App.Activity;
using Android.Graphics;
using Android.Util;
using System.IO;
using RALMERIO.TelephonyEx.Voip.IAX;
using Square.Picasso;
using System.Runtime.CompilerServices;
using System.Runtime;
using System.Net.NetworkInformation;

#endregion



namespace TorbeNix.Droid
{
    /// <summary>
    /// The screen is fixed to portrait, and the class also receives proximity sensor events through
    /// ISensorEventListener.
    /// </summary>
    [Activity(Label = "CallinProgressActivity", Theme = "@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class CallinProgressActivity : Activity,ISensorEventListener
    {

        #region Private Variables
        private Button endCall;
        private TextView speakertxt;
        private TextView mutetxt;
        private TextView calldurationName;

        string _selectedName;
        string userName;
        /// <summary>
        /// System.Timers.Timer fires on a thread-pool thread, so its handler must post UI changes
        /// with RunOnUiThread.
        /// </summary>
        Timer callTimer;
        
        TextView callduration;
        
        private AudioManager amanager;
        /// <summary>
        /// Acquired in OnCreate and released in OnDestroy, so it is held for the whole life of the
        /// screen.
        /// </summary>
        private Android.OS.PowerManager.WakeLock mWakeLock;

        TextView name;
        ActionBar _actionbar;
        /// <summary>
        /// Initial mute and speaker states, taken from the Intent extras.
        /// </summary>
        Boolean ismuted,isspeakeron;
        
        /// <summary>
        /// Shared between Manager_ConnectivityChanged, which sets it, and the polling task in
        /// ReconnectionTimeStatus, which reads it from another thread.
        /// </summary>
        bool isNetworkConnected=false;
        #endregion


        #region base methods
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            Window.SetFlags(WindowManagerFlags.Fullscreen, WindowManagerFlags.Fullscreen);
            PowerManager manager = (PowerManager)GetSystemService(Context.PowerService);
            // Full together with AcquireCausesWakeup keeps the screen on and turns it on at the
            // moment the lock is acquired, so the call screen shows even if the device was asleep.
            mWakeLock = manager.NewWakeLock(WakeLockFlags.Full | WakeLockFlags.AcquireCausesWakeup, this.Resources.GetString(Resource.String.AppName));
            mWakeLock.Acquire();

            // FLAG_SECURE stops screenshots of this window and stops it showing on non-secure
            // displays.
            Window.SetFlags(WindowManagerFlags.Secure, WindowManagerFlags.Secure);


            SetContentView(Resource.Layout.CallInProgress);
            amanager = (AudioManager)GetSystemService(Context.AudioService);

            //declare control elements;

            ImageView profile = FindViewById<ImageView>(Resource.Id.profileimg);
            profile.SetImageResource(Resource.Drawable.ProfilePlaceholder);

           


            endCall = FindViewById<Button>(Resource.Id.EndCallincall);
            ToggleButton speaker = FindViewById<ToggleButton>(Resource.Id.SpeakerBtn);
            ToggleButton mute = FindViewById<ToggleButton>(Resource.Id.MuteBtn);

            speakertxt = FindViewById<TextView>(Resource.Id.txtspeaker);
            mutetxt = FindViewById<TextView>(Resource.Id.txtmute);

          
            callduration = FindViewById<TextView>(Resource.Id.callduration);
            calldurationName = FindViewById<TextView>(Resource.Id.calldurationName);

             name = FindViewById<TextView>(Resource.Id.txtname);

            // Replaces the title and home icon with the custom actionbar_layout view.
            _actionbar = ActionBar;
            _actionbar.SetDisplayShowTitleEnabled(false);
            _actionbar.SetDisplayShowHomeEnabled(false);
            var inflator = LayoutInflater.From(this);
            var v = inflator.Inflate(Resource.Layout.actionbar_layout, null);
            _actionbar.CustomView = v;
            _actionbar.SetDisplayShowCustomEnabled(true);




            
            // DialContact is the remote user name. It is used for the contact lookup, for the
            // profile image path, for matching incoming events and for redialling.
            userName = Intent.GetStringExtra("DialContact");
            ismuted= Intent.GetBooleanExtra("MuteStatus", false);
            isspeakeron = Intent.GetBooleanExtra("SpeakerStatus", false);

            // The toggles are set here, before their CheckedChange handlers are attached further
            // down, so this does not fire mute_CheckedChange or speaker_CheckedChange.
            if (ismuted)
            {
                mute.Checked = true;
                mutetxt.Text = "Mute";
            }
            else
            {
                mute.Checked = false;
                mutetxt.Text = "Mute";
            }

            if (isspeakeron)
            {
                speaker.Checked = true;
                amanager.Mode = Mode.Current;
                speakertxt.Text = "Speaker";
            }
            else
            {
                speaker.Checked = false;
                amanager.Mode = Mode.Current;
                speakertxt.Text = "Speaker";
            }

            // If the speakerphone is already on, the toggle shows that state even when the
            // SpeakerStatus extra was false.
            if (amanager != null && amanager.SpeakerphoneOn)
            {
                speaker.Checked = true;
            }


            // An empty name means the contact lookup failed, and the screen closes straight away.
            _selectedName = SMDatabase.DataAccess.GetContactName(userName);
            if (_selectedName != string.Empty)
            {
                name.Text = _selectedName;
                if (File.Exists(Util.ProfileDirectory(userName)))
                {
                    // Loads the saved profile file scaled and centre-cropped to 150x150. The
                    // placeholder is shown while it loads and if loading fails.
                    Picasso.With(this).Load(new Java.IO.File(Util.ProfileDirectory(userName))).Resize(150, 150).CenterCrop().Placeholder(Resource.Drawable.ProfilePlaceholder).Error(Resource.Drawable.ProfilePlaceholder).Into(profile);
                }
                else
                {
                    profile.SetImageResource(Resource.Drawable.ProfilePlaceholder);
                }
               
            }
            else
            {
                // This early return skips the timer and every event subscription. OnDestroy copes
                // with that: callTimer is null, and removing handlers that were never added has no
                // effect.
                Toast.MakeText(this, "Unable to get Selected User Details", ToastLength.Short).Show();
                Manager.CallStatus = CallState.None;
                Manager.DialerUserName = string.Empty;
                Finish();
                return;
            }

            // event handler //

            mute.CheckedChange += mute_CheckedChange;
            // These are attached only after the initial Checked values are set, so only user
            // changes reach the handlers.
            speaker.CheckedChange += speaker_CheckedChange;

            // Ticks every 1000 ms. DisplayTimeEvent works the time out from Manager.callTime, not
            // by counting ticks.
            callTimer = new Timer();
            callTimer.Elapsed += DisplayTimeEvent;
            callTimer.Interval = 1000;
            callTimer.Start();

            //declare event handlers

            BroadcastReceivers.GSMCallStateChanged -= GSMState_Changed;
            // These events are static. Removing the handler before adding it keeps a second
            // subscription from this instance from piling up.
            BroadcastReceivers.GSMCallStateChanged += GSMState_Changed;
            Manager.CallStatus = CallState.Incall;
            Manager.DialerUserName = userName;

            //event handlers
            endCall.Click += EndCall_Click;

            // Handle_Text_Changed receives the call-progress text lines. It is the main way a
            // remote hang-up or timeout reaches this screen.
            Manager.TextChanged += Handle_Text_Changed;
            Manager.ConnectivityChanged -= Manager_ConnectivityChanged;
            Manager.ConnectivityChanged += Manager_ConnectivityChanged;
            Manager.JingleSessionTerminate -= Manager_JingleSessionTerminate;
            Manager.JingleSessionTerminate += Manager_JingleSessionTerminate;

            // Stores the current address so Manager_ConnectivityChanged can later tell whether
            // reconnection brought a different IP.
            Util.IPAddress = Util.GetIPAddress;

        }

        /// <summary>
        /// Closes the screen when a Jingle session ends for this call's user.
        /// </summary>
        void Manager_JingleSessionTerminate(Matrix.Jid jid, Matrix.Xmpp.Jingle.Condition condition, string text)
        {
            // Terminations for other users are ignored.
            if (jid.User.Equals(userName))
            {
                Manager.CallStatus = CallState.None;
                Manager.DialerUserName = string.Empty;

                if (BackgroundService.Instance != null)
                {
                    BackgroundService.Instance.RefreshIncallIcon(IncallIconState.Idle, "default");
                }

                if (amanager != null && amanager.SpeakerphoneOn)
                {
                    amanager.Mode = Mode.Current;
                    amanager.SpeakerphoneOn = false;
                }
                Finish();
            }
        }

        void EndCall_Click(object sender, EventArgs e)
        {
            Manager.CallStatus = CallState.None;
            Manager.DialerUserName = string.Empty;
            // Drops the call on the selected line with cause 34 before the screen closes.
            Manager.iaxc.Lines[Manager.iaxc.Lines.SelectedLine].DropCall(34);

            if (BackgroundService.Instance != null)
            {
                BackgroundService.Instance.RefreshIncallIcon(IncallIconState.Idle, "default");
            }
            if (amanager != null && amanager.SpeakerphoneOn)
            {
                amanager.Mode = Mode.Current;
                amanager.SpeakerphoneOn = false;
            }
            Finish();
        }

        /// <summary>
        /// Reacts to call-progress text by matching exact strings or prefixes.
        /// </summary>
        void Handle_Text_Changed(int lineNumber, IAXTTextEventType texttype, string text)
        {
            if (text.Equals("Call 0 transfer released"))
            {

            }
            if (text.StartsWith("Call from"))
            {
                // "Call from " is 10 characters long, so for "Call from alice" the caller is
                // "alice". The incoming call is answered only when that caller is the user of this
                // call.
                string caller = text.Substring(10);

                switch (caller)
                {
                    case string s when s.Equals(userName):
                        Manager.iaxc.Lines[Manager.iaxc.Lines.SelectedLine].AnswerCall();

                        break;

                }
            }

            if (text.Equals("Call 0 answered"))
            {
                Manager.iaxc.StopBusy();
                // This handler can run off the UI thread, so the label change is posted to the UI
                // thread.
                RunOnUiThread(() => changeEstablishedCallState());

            }
            //Call 0 timed out
            if (text.StartsWith("Call disconnected by remote") || text.StartsWith("Call 0 timed out"))
            {

                // The cause code is the text after the first comma. For "Call disconnected by
                // remote,16", split[1] is "16". A text with no comma skips the switch and goes
                // straight to the teardown below.
                if (text.Contains(','))
                {
                    var split = text.Split(',');
                    string cause = split[1];
                    //Pass the cause code to DisplayCauseCode
                    switch (cause)
                    {
                        //GSM call comes
                        case string s when s.Equals("9"):
                            Manager.iaxc.StopRing();
                            Manager.iaxc.PlayTone("endcall.wav");
                            // Each case with a tone pauses the handler's thread for 3 seconds
                            // before the toast and teardown that follow.
                            System.Threading.Thread.Sleep(3000);
                            DisplayCauseCodes("Disconnected due to GSM call");
                            break;
                        //GSM answer
                        case string s when s.Equals("11"):
                            Manager.iaxc.StopRing();
                            Manager.iaxc.PlayTone("endcall.wav");
                            System.Threading.Thread.Sleep(3000);
                            DisplayCauseCodes("Disconnected due to GSM call");
                            break;
                        //Normal clearing
                        case string s when s.Equals("16"):
                            Manager.iaxc.StopRing();
                            Manager.iaxc.PlayTone("endcall.wav");
                            System.Threading.Thread.Sleep(3000);
                            DisplayCauseCodes("Call disconnected");
                            break;
                        //User Busy
                        case string s when s.Equals("17"):
                            Manager.iaxc.StopRing();
                            Manager.iaxc.PlayTone("waitingcall.wav");
                            System.Threading.Thread.Sleep(3000);
                            DisplayCauseCodes("Call waiting");
                            break;
                        //Numberunreachable
                        case string s when s.Equals("20"):
                            // Unlike the other cases, this one neither stops the ring nor plays a
                            // tone.
                            DisplayCauseCodes("Unreachable");
                            break;
                        //Reject
                        case string s when s.Equals("21"):
                            Manager.iaxc.StopRing();
                            Manager.iaxc.PlayTone("rejectcall.wav");
                            System.Threading.Thread.Sleep(3000);
                            DisplayCauseCodes("User busy");
                            break;
                        // Cause 34 is the one EndCall_Click sends. It plays the end tone but shows
                        // no toast.
                        case string s when s.Equals("34"):
                            Manager.iaxc.StopRing();
                            Manager.iaxc.PlayTone("endcall.wav");
                            System.Threading.Thread.Sleep(3000);
                            break;
                        case string s when s.Equals("38"):
                            {
                                break;
                            }
                        default:

                            break;
                    }
                }

                // The teardown runs for every disconnect or timeout text, whatever the cause code.
                Manager.iaxc.StopRing();
                Manager.CallStatus = CallState.None;
                Manager.DialerUserName = string.Empty;

                if (amanager != null && amanager.SpeakerphoneOn)
                {
                    amanager.Mode = Mode.Current;
                    amanager.SpeakerphoneOn = false;
                }

                Finish();
            }
        }

        /// <summary>
        /// Handles network changes while the call is up. A connected network either triggers a
        /// re-register and redial or restores the label. A lost network starts the wait in
        /// ReconnectCall.
        /// </summary>
        async void Manager_ConnectivityChanged(Context context, NetworkInfo ninfo, ConnectivityManager cm)
        {
            if ((ninfo != null) && (ninfo.GetState() == NetworkInfo.State.Connected))

            {
                isNetworkConnected = true;

                // An address that differs from the stored one means the old call leg can no longer
                // be used.
                var netIpAddress = Util.GetIPAddress;
                if (Util.IPAddress != netIpAddress)
                {
                    Util.IPAddress = netIpAddress;

                    // Unregisters, then drops the current line with the network-out-of-order
                    // cause, before registering again.
                    Manager.iaxc.UnRegister();
                    Manager.iaxc.Lines[Manager.iaxc.Lines.SelectedLine].DropCall((int)CauseCodeType.ctCAUSE_NETWORK_OUT_OF_ORDER);

                    calldurationName.Text = "Reconnecting";
                    calldurationName.SetTextColor(Android.Graphics.Color.ParseColor("#0E4F6E"));
                    
                    // Registration runs on a background thread. Once it finishes, the handler
                    // checks the result and redials only if registration completed.
                    await RegisterIAX();

                    if (Manager.iaxc.RegistrationStatus == RegistrationStatus.rsCompleted)
                    {
                        Manager.iaxc.Lines[Manager.iaxc.Lines.SelectedLine].MakeCall(userName);
                    }
                }
                else
                {
                    // Same IP as before: the ring is stopped and the label restored on the UI
                    // thread, with no redial.
                    Manager.iaxc.StopRing();
                    RunOnUiThread(() => changeOnErrorCallState());
                }
        }
        else
        {
            // States other than Connected and Disconnected, such as Connecting, change nothing
            // here.
            if ((ninfo == null) || (ninfo.GetState() == NetworkInfo.State.Disconnected))
            {
                Log.Info("Connection", "Connection in CallInProgress");
                // Network is not connected

                isNetworkConnected = false;

                // The duration is hidden while the connection is lost and shown again by
                // changeEstablishedCallState or changeOnErrorCallState.
                callduration.Visibility = ViewStates.Gone;

                Manager.iaxc.PlayTone("connecting.wav");
                calldurationName.Text = "Network Lost,Waiting for connection";
                calldurationName.SetTextColor(Android.Graphics.Color.ParseColor("#0E4F6E"));
                ReconnectCall();
            }
        }

    }

    /// <summary>
    /// Waits for connectivity to return. If it does not return in time, it drops the call with the
    /// network-out-of-order cause and closes the screen.
    /// </summary>
    async void ReconnectCall()
    {
        bool reconnected = await ReconnectionTimeStatus();
        if(reconnected==false)//True if connectivity resumed before the wait ran out
        {
            // Cleans up the same way EndCall_Click does, but with cause 38 instead of 34.
            Manager.iaxc.StopRing();
            Manager.CallStatus = CallState.None;
            Manager.DialerUserName = string.Empty;
            //Call Disconect with cause code 38-Network out of order
            Manager.iaxc.Lines[Manager.iaxc.Lines.SelectedLine].DropCall((int)CauseCodeType.ctCAUSE_NETWORK_OUT_OF_ORDER);

            if (BackgroundService.Instance != null)
            {
                BackgroundService.Instance.RefreshIncallIcon(IncallIconState.Idle, "default");
            }

            if (amanager != null && amanager.SpeakerphoneOn)
            {
                amanager.Mode = Mode.Current;
                amanager.SpeakerphoneOn = false;
            }

            Finish();
            }
        }

        /// <summary>
        /// Wraps the blocking Register call in Task.Run so it can be awaited off the UI thread.
        /// </summary>
        Task RegisterIAX()
        {
            return Task.Run(() =>
            {
                Manager.iaxc.Register(SharedPrefs.VoiceUserName, SharedPrefs.VoicePassword, SharedPrefs.VoiceDomain);
            });
        }
        /// <summary>
        /// Waits for the network connectivity to resume so the call can continue
        /// </summary>
        /// <returns>Task<bool>.</returns>

        Task<bool> ReconnectionTimeStatus()
        {
            return Task.Run(async () =>
            {
                // Each pass waits 100 ms and subtracts 200. From 500000 the loop reaches 0 after
                // at most 2500 passes, about 250 seconds of waiting.
                int countdown = 500000;

                while (isNetworkConnected == false)
                {
                    if (countdown == 0)
                        break;
                    else
                    {
                        await Task.Delay(100);
                        countdown = countdown - 200;
                    }
                }
                // Returns true as soon as the connectivity handler sets isNetworkConnected, and
                // false if the countdown ran out first.
                return isNetworkConnected;
            });
        }

        /// <summary>
        /// A GSM call state change closes the screen after the speakerphone is switched off.
        /// Manager state is not reset here.
        /// </summary>
        void GSMState_Changed()
        {
            if (amanager != null && amanager.SpeakerphoneOn)
            {
                amanager.Mode = Mode.Current;
                amanager.SpeakerphoneOn = false;
            }
            Finish();

        }


        /// <summary>
        /// Required by ISensorEventListener. Accuracy changes are ignored.
        /// </summary>
        public void OnAccuracyChanged(Android.Hardware.Sensor sensor, Android.Hardware.SensorStatus accuracy)
        {
        }

        /// <summary>
        /// Called when [sensor changed].
        /// </summary>
        /// <param name="e">The e.</param>
        public void OnSensorChanged(Android.Hardware.SensorEvent e)
        {
            //Checks whether the e.Timestamp==0
          
          if(e.Timestamp==0)
            {
                // Events with a zero timestamp are dropped before they can change the proximity
                // state.
                return;
            }

            //Check whether the proximity sensor is nearby or not
            Manager.lastproximitySensorValueNearby=Manager.IsProximitySensorNearby(e);
            // Stores the new proximity reading in Manager and then tells Manager that it changed.
            Manager.ProximityNearByChanged();
        }

        /// <summary>
        /// Redraws the elapsed call time as mm:ss once a second, while the client has at least one
        /// line.
        /// </summary>
        private void DisplayTimeEvent(Object sender, ElapsedEventArgs e)
        {
            
            if (Manager.iaxc != null&&Manager.iaxc.Lines.Count>0)
            {
                // The time comes from Environment.TickCount minus Manager.callTime. For example,
                // 125000 ms gives 125 s, which is 2 minutes and 5 seconds, shown as "02:05".
                int millisElapsed = System.Environment.TickCount - Manager.callTime;
                int callcount = millisElapsed / 1000;

                int minutes = (callcount / 60);
                int seconds = callcount % 60;

                string time = minutes.ToString("00") + ":" + seconds.ToString("00"); //Made into a string to send to the UIThread

                RunOnUiThread(() => callduration.Text = time);
            }
        }



        /// <summary>
        /// Mute_mode is passed 1 to mute and 0 to unmute.
        /// </summary>
        private void mute_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            if (e.IsChecked)
            {

                MyApplication.IaxFunctions.Mute_mode(1);
                mutetxt.Text = "Mute";
            }
            else
            {
                MyApplication.IaxFunctions.Mute_mode(0);


                mutetxt.Text = "Mute";
            }

        }

        /// <summary>
        /// Sets the AudioManager mode to Current each time, then switches the speakerphone to match
        /// the toggle.
        /// </summary>
        private void speaker_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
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
        /// The proximity sensor is listened to only while the screen is in the foreground. It is
        /// started here and stopped in OnPause.
        /// </summary>
        protected override void OnResume()
        {
            Android.Util.Log.Debug("Incall", "OnResume");
            Manager.StartProximitySensor(this,this);
            base.OnResume();
        }

        protected override void OnPause()
        {
            Android.Util.Log.Debug("Incall", "OnPause");
            Manager.StopProximitySensor(this,this);
            base.OnPause();
        }

        /// <summary>
        /// Undoes what OnCreate set up, so the finished activity gets no more static event calls
        /// and does not keep the screen awake.
        /// </summary>
        protected override void OnDestroy()
        {
            Android.Util.Log.Debug("Incall", "OnDestroy");

            // The null-conditional covers the early return in OnCreate, which happens before
            // callTimer is created.
            callTimer?.Stop();
            mWakeLock.Release();
            if (amanager != null && amanager.SpeakerphoneOn)
            {
                amanager.Mode = Mode.Current;
                amanager.SpeakerphoneOn = false;
            }

            // Unsubscribing matters because Manager and BroadcastReceivers are static and would
            // otherwise keep calling into this destroyed activity.
            Manager.TextChanged -= Handle_Text_Changed;
            Manager.JingleSessionTerminate -= Manager_JingleSessionTerminate;
            Manager.ConnectivityChanged -= Manager_ConnectivityChanged;
            BroadcastReceivers.GSMCallStateChanged -= GSMState_Changed;

            base.OnDestroy();
        }




        /// <summary>
        /// Shows the given message as a short toast. It can be called from any thread because the
        /// toast is posted to the UI thread.
        /// </summary>
        public void DisplayCauseCodes(string causecode)
        {
            RunOnUiThread(() => Toast.MakeText(this, causecode, ToastLength.Short).Show());
        }

        /// <summary>
        /// Back is disabled so the call screen can only be left through the end-call button or a
        /// call event.
        /// </summary>
        public override void OnBackPressed()
        {
            // Back button is disabled during a call
        }
        #endregion


        #region overridded methods

        /// <summary>
        /// Both orientations hide or show the action bar and then rebuild the views through
        /// InitilalizeUIValues.
        /// </summary>
        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            if (newConfig.Orientation == Android.Content.Res.Orientation.Landscape)
            {

                ActionBar.Hide();
                InitilalizeUIValues();
            }
            else
            {
                ActionBar.Show();
                InitilalizeUIValues();
            }

        }


        #endregion


        #region private methods

        /// <summary>
        /// Re-inflates the call layout and looks up the views again, because SetContentView
        /// replaces the whole view tree. Handlers must be re-attached to the new buttons.
        /// </summary>
        void InitilalizeUIValues()
        {
            SetContentView(Resource.Layout.CallInProgress);
            ImageView profile = FindViewById<ImageView>(Resource.Id.profileimg);
            TextView name = FindViewById<TextView>(Resource.Id.txtname);
            callduration = FindViewById<TextView>(Resource.Id.callduration);
            callduration.Text = callduration.Text;

            endCall = FindViewById<Button>(Resource.Id.EndCallincall);
            ToggleButton speaker = FindViewById<ToggleButton>(Resource.Id.SpeakerBtn);
            ToggleButton mute = FindViewById<ToggleButton>(Resource.Id.MuteBtn);

             name.Text = _selectedName;
            profile.SetImageBitmap(Util.GetProfileImage(Util.ProfileDirectory(userName), 150, 150));

            // The new toggles start unchecked, and their handlers are attached without first
            // restoring the earlier mute and speaker states.
            mute.CheckedChange += mute_CheckedChange;
            speaker.CheckedChange += speaker_CheckedChange;
            endCall.Click += EndCall_Click;

        }

        /// <summary>
        /// Shows the duration again and sets the label to the pa string resource once the call is
        /// answered.
        /// </summary>
        void changeEstablishedCallState()
        {
            callduration.Visibility = ViewStates.Visible;
            calldurationName.Text = Resources.GetString(Resource.String.pa);
            
        }

        /// <summary>
        /// Restores the same label and duration as changeEstablishedCallState, after a reconnect
        /// that kept the same IP address.
        /// </summary>
        void changeOnErrorCallState()
        {
            callduration.Visibility = ViewStates.Visible;
            calldurationName.Text = Resources.GetString(Resource.String.pa);
           
        }
        #endregion
    }


}
