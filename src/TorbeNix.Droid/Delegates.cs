/*
 * Event signatures for the Android app's telephony, chat, file-transfer, presence, connectivity
 * and foreground/background notifications. Each delegate fixes only the parameter list that a
 * handler must accept, and nothing here raises any of them. XmppConnectionStatus is the value that
 * OnChatRegistereChanged carries.
 */
using RALMERIO.TelephonyEx.Voip.IAX;
using Matrix;
using Matrix.Xmpp.Client;
using Matrix.Xmpp.Jingle;
using Newtonsoft.Json;
using System;

namespace TorbeNix.Droid
{
    public enum XmppConnectionStatus
    {
        Failed,
        Connecting,
        Connected,
        Closing
    }
    public delegate void OnLineStateChanged(int lineNumber, CallStatus callStatus, CallDirection direction);
    /// <summary>
    /// texttype uses the IAX text-event enumeration from the RALMERIO.TelephonyEx.Voip.IAX
    /// namespace imported above.
    /// </summary>
    public delegate void OnTextChanged(int lineNumber, IAXTTextEventType texttype,string text);
    public delegate void OnNoteItemChanged();
    public delegate void OnRegisterationStateChanged(RegistrationStatus status);
    public delegate void OnGSMCallStateChanged();
    public delegate void OnChatHistoryChanged();
    public delegate void OnCallHistoryChanged();
    public delegate void OnChatRegistereChanged(XmppConnectionStatus chatStatus);
    public delegate void OnMessageReceived(MessageEventArgs xmsg, Conversation msg);
    /// <summary>
    /// Jid and Condition come from the Matrix XMPP and Jingle namespaces imported above.
    /// </summary>
    public delegate void OnJingleSessionTerminate(Jid jid, Condition condition, String text);
    /// <summary>
    /// Passes the Android Context along with the NetworkInfo and ConnectivityManager that a handler
    /// can query for the new network state.
    /// </summary>
    public delegate void OnConnectivityChanged(Android.Content.Context context, Android.Net.NetworkInfo ninfo, Android.Net.ConnectivityManager cm);
    /// <summary>
    /// id identifies the transfer, and prog_value is the new progress value.
    /// </summary>
    public delegate void OnFileProgressChanged(int id, int prog_value);
    public delegate void OnFileDownloadStatusChanged(int id, FileDownloadStatus fileStatus);
    public delegate void OnMessageEvaporated(int id);
    public delegate void OnBecameForeground();
    public delegate void OnBecameBackground();
    public delegate void OnContactsChanged();
    public delegate void OnDistributionMembersChanged();
    public delegate void OnUserPresenceChanged(String username);
    /// <summary>
    /// Levels are ints here, but the IAX levels event reports floats in dB, so a caller has to
    /// convert them.
    /// </summary>
    public delegate void OnAudioLevelChanged(int input, int output);
    /// <summary>
    /// Message ids are strings here, while the file and evaporation events use int ids.
    /// </summary>
    public delegate void OnMessageStatusChanged(String id, MessageStatus status);
    public delegate void OnStatusChanged();
    public delegate void OnPasswordChanged(bool pwdstatus);
}
