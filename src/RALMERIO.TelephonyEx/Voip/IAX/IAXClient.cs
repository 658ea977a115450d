/*
 * Drives the iaxclient function set for the app. The constructor initializes it with the line
 * count, 8000 Hz and a 1024 buffer, sets Opus as preferred and allowed format, installs
 * HandleEvent as the event callback and starts the processing thread, throwing IAXMethodException
 * on a nonzero result. Register and UnRegister keep a single registration id under FLock.
 * HandleEvent copies text, call-state and registration events out of the native event struct into
 * strings and routes them to TextChanged, UpdateLine or UpdateRegistration, which update IAXLines
 * and raise LineStateChanged or RegistrationChanged. Only one playing tone is tracked, in FTone.
 */
using System;
using System.Text;

namespace RALMERIO.TelephonyEx.Voip.IAX
{
    /// <summary>
    /// The app's IAX client (Manager.iaxc): registration, lines and tones over the iaxclient library
    /// (MyApplication.IaxFunctions), and the pump that turns the library's events into
    /// TextChanged, RegistrationChanged and LineStateChanged.
    /// </summary>
    public class IAXClient
    {
        /// <summary>
        /// Sample rate in Hz handed to Initialize together with the line count and BUFFERSIZE.
        /// </summary>
        public const int SAMPLERATE = 8000;

        public const int BUFFERSIZE = 1024;

        /// <summary>
        /// Guards FRegistrationId and FRegistrationStatus, which are written both by
        /// Register/UnRegister and by registration events arriving in UpdateRegistration.
        /// </summary>
        private readonly object FLock = new object();

        private readonly IIAXFunctions FFunctions;

        private readonly IAXLines FLines;

        /// <summary>
        /// Id returned by the library for the live registration; 0 means none, which Register,
        /// UnRegister and UpdateRegistration all test for.
        /// </summary>
        private int FRegistrationId;

        private RegistrationStatus FRegistrationStatus = RegistrationStatus.rsNotRequired;

        private string FCallerIdName;

        private AudioFormat FPreferredFormat = AudioFormat.afIAXC_FORMAT_OPUS;

        private AudioFormat FAllowedFormats = AudioFormat.afIAXC_FORMAT_OPUS;

        /// <summary>
        /// Path of the sound started by PlayTone, or null; StopTone calls Stop_sound only while
        /// this is set.
        /// </summary>
        private string FTone;

        public event OnTextStateDelegate TextChanged;

        public event OnRegistrationDelegate RegistrationChanged;

        public event OnLineStateDelegate LineStateChanged;

        #region Constructors
        public IAXClient(int lineCount)
        {
            FFunctions = TorbeNix.Droid.MyApplication.IaxFunctions;
            FLines = new IAXLines(lineCount);
            // A nonzero result from Initialize counts as failure and aborts construction before
            // any callback or thread is set up.
            if (Functions.Initialize(lineCount, SAMPLERATE, BUFFERSIZE) != 0)
            {
                throw new IAXMethodException("Initialize error!");
            }
            Functions.Set_formats((int)FPreferredFormat, (int)FAllowedFormats);
            // HandleEvent is in place before Start_processing_thread, so processing never begins
            // without a handler.
            Functions.Event_callback(HandleEvent);
            if (Functions.Start_processing_thread != 0)
            {
                throw new IAXMethodException("Start processing thread error!");
            }
        }
        #endregion

        #region Public and internal
        public void Register(string user, string pass, string host)
        {
            // An existing registration is dropped first, which also resets the status to
            // rsNotRequired and raises RegistrationChanged before the new request.
            if (FRegistrationId != 0)
            {
                UnRegister();
            }
            lock (FLock)
            {
                FLines.Host.User = user;
                FLines.Host.Password = pass;
                FLines.Host.Server = host;
                // Without a CallerIdName the user name serves as both caller id name and number.
                Functions.Callerid(FCallerIdName ?? user, user);
                // The new id replaces the old one; the server's answer arrives later through
                // UpdateRegistration, which ignores replies carrying any other id.
                FRegistrationId = Functions.Register(user, pass, host);
            }
        }

        public void UnRegister()
        {
            lock (FLock)
            {
                // With nothing registered this returns without raising RegistrationChanged.
                if (FRegistrationId == 0)
                {
                    return;
                }
                Functions.Unregister(FRegistrationId);
                FRegistrationId = 0;
                FRegistrationStatus = RegistrationStatus.rsNotRequired;
            }
            // Raised after FLock is released, so handlers do not run while the lock is held.
            RegistrationChanged?.Invoke();
        }

        public string GetExtensionNumber()
        {
            //Before the first registration, the voice user name the backend gave at sign-in
            return string.IsNullOrEmpty(FLines.Host.User) ? TorbeNix.Droid.SharedPrefs.VoiceUserName : FLines.Host.User;
        }

        public void PlayTone(string wav)
        {
            // Any earlier tone is stopped first, so at most one tone is tracked.
            StopTone();
            // A negative result means the sound did not start; FTone then stays null and a later
            // StopTone will not call Stop_sound for it.
            if (Functions.Play_sound(wav) >= 0)
            {
                FTone = wav;
            }
        }

        /// <summary>
        /// StopRing and StopBusy both stop whichever tone is playing, not a specific one.
        /// </summary>
        public void StopRing()
        {
            StopTone();
        }

        public void StopBusy()
        {
            StopTone();
        }

        public void ShutDown()
        {
            // Teardown order: drop the registration, hang up all calls, stop the tone, then stop
            // the processing thread; Shutdown runs only if that stop returned 0.
            UnRegister();
            Functions.Dump_all_calls();
            StopTone();
            if (Functions.Stop_processing_thread == 0)
            {
                Functions.Shutdown();
            }
        }

        private void StopTone()
        {
            if (FTone != null)
            {
                Functions.Stop_sound();
                FTone = null;
            }
        }

        private void SetFormats()
        {
            Functions.Set_formats((int)FPreferredFormat, (int)FAllowedFormats);
        }
        #endregion

        #region Event pump
        /// <summary>
        /// Returns 1 for the three handled event types and 0 for any other; e is a parameter, so
        /// the addresses of its fixed buffers can be taken without a fixed statement.
        /// </summary>
        private unsafe int HandleEvent(iaxc_event e)
        {
            switch (e.type)
            {
                case EventType.etIAXC_EVENT_TEXT:
                    // The message bytes are decoded by ReadString before TextChanged handlers see
                    // them.
                    TextChanged?.Invoke(e.text.callNo, (IAXTTextEventType)e.text.type, ReadString(&e.text.message.FixedElementField));
                    return 1;
                case EventType.etIAXC_EVENT_STATE:
                    // Four fixed buffers of the call event are turned into strings for the line's
                    // remote and local fields.
                    UpdateLine(e.call.callNo, (CallState)e.call.state, ReadString(&e.call.remote.FixedElementField),
                        ReadString(&e.call.remote_name.FixedElementField), ReadString(&e.call.local.FixedElementField),
                        ReadString(&e.call.local_context.FixedElementField));
                    return 1;
                case EventType.etIAXC_EVENT_REGISTRATION:
                    UpdateRegistration(e.reg.id, (RegistrationEvent)e.reg.reply);
                    return 1;
            }
            return 0;
        }

        /// <summary>
        /// Scans for a zero byte but reads at most 256 bytes, so a buffer without a terminator
        /// yields its first 256 bytes; for the bytes 'a', 'b', 0 the length is 2 and the result is
        /// "ab".
        /// </summary>
        private static unsafe string ReadString(byte* buffer)
        {
            int length = 0;
            while (length < 256 && buffer[length] != 0)
            {
                length++;
            }
            return Encoding.UTF8.GetString(buffer, length);
        }

        private void UpdateLine(int callNo, CallState state, string remote, string remoteName, string local, string localContext)
        {
            // Call numbers outside the line collection are ignored and raise no event.
            if (callNo < 0 || callNo >= FLines.Count)
            {
                return;
            }
            IAXLine line = FLines[callNo];
            // The state is a bit set; only the ACTIVE bit decides whether the line counts as in a
            // call.
            bool active = (state & CallState.csIAXC_CALL_STATE_ACTIVE) != 0;
            if (active)
            {
                // A line going from idle to active starts with cleared timers, so times from its
                // previous call don't carry over.
                if (!line.Active)
                {
                    line.CallStartTime = 0;
                    line.CallTime = 0;
                }
                // The start time is stamped once, on the first active state that has COMPLETE;
                // later COMPLETE updates keep it.
                if ((state & CallState.csIAXC_CALL_STATE_COMPLETE) != 0 && line.CallStartTime == 0)
                {
                    line.CallStartTime = Environment.TickCount;
                }
                line.CallDirection = (state & CallState.csIAXC_CALL_STATE_OUTGOING) != 0 ? CallDirection.cdOutgoing : CallDirection.cdIncoming;
                line.Remote = remote;
                line.RemoteName = remoteName;
                line.Local = local;
                line.LocalContext = localContext;
            }
            else if (line.Active && line.CallStartTime != 0)
            {
                // On the active-to-idle change the duration is stored in whole seconds: a start of
                // 10000 ms and a current 73500 ms give 63; a call that never reached COMPLETE
                // keeps CallTime 0.
                line.CallTime = (Environment.TickCount - line.CallStartTime) / 1000;
            }
            line.Active = active;
            line.CallStatus = GetCallStatus(state);
            // SELECTED moves the selection to this line; a state without the bit leaves the
            // selection where it is.
            if ((state & CallState.csIAXC_CALL_STATE_SELECTED) != 0)
            {
                FLines.SelectedLine = callNo;
            }
            LineStateChanged?.Invoke(callNo);
        }

        /// <summary>
        /// Checked in order: not active gives csComplete, then BUSY, TRANSFER and RINGING, else
        /// csCalling; ACTIVE|RINGING gives csRinging, while ACTIVE|BUSY|RINGING gives csBusy
        /// because BUSY is tested first.
        /// </summary>
        private static CallStatus GetCallStatus(CallState state)
        {
            if ((state & CallState.csIAXC_CALL_STATE_ACTIVE) == 0)
            {
                return CallStatus.csComplete;
            }
            if ((state & CallState.csIAXC_CALL_STATE_BUSY) != 0)
            {
                return CallStatus.csBusy;
            }
            if ((state & CallState.csIAXC_CALL_STATE_TRANSFER) != 0)
            {
                return CallStatus.csTransfer;
            }
            if ((state & CallState.csIAXC_CALL_STATE_RINGING) != 0)
            {
                return CallStatus.csRinging;
            }
            return CallStatus.csCalling;
        }

        private void UpdateRegistration(int id, RegistrationEvent reply)
        {
            lock (FLock)
            {
                // Replies whose id is not the current registration, such as one already dropped or
                // replaced, change nothing.
                if (id != FRegistrationId)
                {
                    return;
                }
                switch (reply)
                {
                    case RegistrationEvent.reIAXC_REGISTRATION_REPLY_ACK:
                        FRegistrationStatus = RegistrationStatus.rsCompleted;
                        break;
                    case RegistrationEvent.reIAXC_REGISTRATION_REPLY_REJ:
                        FRegistrationStatus = RegistrationStatus.rsRejected;
                        break;
                    case RegistrationEvent.reIAXC_REGISTRATION_REPLY_TIMEOUT:
                        FRegistrationStatus = RegistrationStatus.rsTimeOut;
                        break;
                    // Any other reply code returns without changing the status or raising
                    // RegistrationChanged.
                    default:
                        return;
                }
                // A rejected or timed-out registration is dropped, so RegisterationId == 0 asks for a new one.
                if (FRegistrationStatus != RegistrationStatus.rsCompleted)
                {
                    Functions.Unregister(FRegistrationId);
                    FRegistrationId = 0;
                }
            }
            RegistrationChanged?.Invoke();
        }
        #endregion

        #region Properties
        private IIAXFunctions Functions
        {
            get
            {
                return FFunctions;
            }
        }

        public int RegisterationId
        {
            get
            {
                return FRegistrationId;
            }
        }

        public RegistrationStatus RegistrationStatus
        {
            get
            {
                return FRegistrationStatus;
            }
        }

        /// <summary>
        /// Setting it sends the name to the library at once with the current host user; Register
        /// applies it again on each registration.
        /// </summary>
        public string CallerIdName
        {
            get
            {
                return FCallerIdName;
            }
            set
            {
                FCallerIdName = value;
                Functions.Callerid(value, FLines.Host.User);
            }
        }

        public IAXLines Lines
        {
            get
            {
                return FLines;
            }
        }

        /// <summary>
        /// Changing either format property resends both preferred and allowed formats to the
        /// library.
        /// </summary>
        public AudioFormat PreferredFormat
        {
            get
            {
                return FPreferredFormat;
            }
            set
            {
                FPreferredFormat = value;
                SetFormats();
            }
        }

        public AudioFormat AllowedFormats
        {
            get
            {
                return FAllowedFormats;
            }
            set
            {
                FAllowedFormats = value;
                SetFormats();
            }
        }
        #endregion
    }
}
