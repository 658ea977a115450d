using System;

namespace IAX.Client
{
    /// <summary>
    /// Each handler follows the (sender, args) event pattern with its own argument type.
    /// </summary>
    public delegate void TextEventHandler(object sender, IAXTextEventArgs e);
    public delegate void UrlEventHandler(object sender, IAXUrlEventArgs e);
    public delegate void LevelsEventHandler(object sender, IAXLevelsEventArgs e);
    public delegate void VideoEventHandler(object sender, IAXVideoEventArgs e);
    public delegate void StateEventHandler(object sender, IAXStateEventArgs e);
    public delegate void NetStatsEventHandler(object sender, IAXNetStatsEventArgs e);
    public delegate void RegistrationEventHandler(object sender, IAXRegistrationEventArgs e);

    /// <summary>
    /// Used for MESSAGE events - indicates the type of the event.
    /// 
    /// @ingroup textinfo
    /// @ingroup client
    /// </summary>
    public enum IAXUrlEventType
    {
        /// <summary>
        /// Contains a URL for display.
        /// </summary>
        Url = 1,
        /// <summary>
        /// Page load complete. Upload your MOH frame data now if you haven't already.
        /// </summary>
        LoadComplete = 2,
        /// <summary>
        /// Page unlink request. End the call now.
        /// </summary>
        LunkUrl = 3,
        /// <summary>
        /// Page unlink request. End the call now.
        /// </summary>
        LinkReject = 4,
        /// <summary>
        /// Inform the client that the URL has ben unlinked/disconnected.
        /// </summary>
        Unlink = 5,		
    }

    /// <summary>
    /// Registration reply event contents
    /// </summary>
    public enum IAXRegistrationReply:int
    {
        /// <summary>
        /// Explicit int values that are not sequential, so a raw registration reply int casts
        /// straight to a member, e.g. 18 to Ack.
        /// </summary>
        Ack = 18,
        Reject = 30,
        Timeout = 6,		
    }
    #region Event Classes

    /// <summary>
    /// Indicates the text placed on a line (this line is not
    /// necessarily the one you are currently speaking with).
    /// </summary>
    public class IAXTextEventArgs : IAXEventArgs
    {
        /// <summary>
        /// Fully qualified because this type lives in RALMERIO.TelephonyEx.Voip.IAX, which this
        /// file does not import.
        /// </summary>
        public RALMERIO.TelephonyEx.Voip.IAX.IAXTTextEventType Type;
        public int CallNo;
        public String Message;
    }
    public class IAXUrlEventArgs : IAXEventArgs
    {
        public int CallNo;
        public IAXUrlEventType Type;
        public String Url;
    }
    public class IAXStateEventArgs : IAXEventArgs
    {
        /// <summary>
        /// State, Format and VFormat are masks, so one event can report several states or codecs at
        /// once.
        /// </summary>
        public int CallNo;
        /// <summary>
        /// Is the bitmask of states representing a call
        /// </summary>
        public IAXCallState State;
        /// <summary>
        /// Is the bitmask of audio formats used
        /// </summary>
        public IAXFormat Format;
        /// <summary>
        /// Bitmask formats of the video
        /// </summary>
        public IAXFormat VFormat;
        /// <summary>
        /// The party we have a connection with. 
        /// </summary>
        public String Remote;
        /// <summary>
        /// The name of the remote party (can be a phone number etc)
        /// </summary>
        public String RemoteName;
        /// <summary>
        /// Our local callerid
        /// </summary>
        public String Local;
        public String LocalContext;
    }
    #endregion
    #region Enum Classes
    #region Enum class IAXAudioType
    /// <summary>
    /// External sits at 99, apart from the internal values 0 to 3, so the values are not one
    /// contiguous range.
    /// </summary>
    public enum IAXAudioType
    {
        Internal = 0,
        InternalPA = 1,
        InternalFile = 2,
        InternalAlsa = 3,
        External = 99
    }
    #endregion
    #region enum IAXCallState
    /// <summary>
    /// A mask for call state
    /// </summary>
    [Flags]
    public enum IAXCallState
    {
        /// <summary>
        /// The call is waiting to be assigned a caller and an IAXCall object
        /// </summary>
        Free = 0,
        /// <summary>
        /// Bit value 1 is unused. Free is 0, so test it by equality; HasFlag(Free) is true for
        /// every state.
        /// </summary>
        Active = 2,
        Outgoing = 4,
        Ringing = 8,
        /// <summary>
        /// The line is completed, and can be reset to FREE after the
        /// application handled it
        /// </summary>
        Complete = 16,
        /// <summary>
        /// This line is selected for the next call
        /// </summary>
        Selected = 32,
        Busy = 64,
        Transfer = 128
    }
    #endregion
    #region enum IAXFormat
    /// <summary>
    /// A mask for audio formats
    /// </summary>
    [Flags]
    public enum IAXFormat
    {
        /// <summary>
        /// Audio codecs use bits 0 to 10, with room up to MAX_AUDIO at bit 15; video starts at bit
        /// 16, and bit 22 is unused. Example: GSM | ULAW is 6.
        /// </summary>
        G723_1 = (1 << 0), 
        GSM = (1 << 1), 
        ULAW = (1 << 2),
        ALAW = (1 << 3), 
        G726 = (1 << 4), 
        ADPCM = (1 << 5), 
        SLINEAR = (1 << 6), 
        LPC10 = (1 << 7), 
        G729A = (1 << 8), 
        SPEEX = (1 << 9),
        ILBC = (1 << 10),
        /* reserve some space for more audio */
        MAX_AUDIO = (1 << 15), 
        /** @ingroup supportedcodecs */
        JPEG = (1 << 16), 
        /** @ingroup supportedcodecs */
        PNG = (1 << 17), 
        /** @ingroup supportedcodecs */
        H261 = (1 << 18),
        /// <summary>
        /// Standard IAX H.263
        /// </summary>
        H263 = (1 << 19), 
        /// <summary>
        /// Asterisk style H.263+
        /// </summary>
        H263_PLUS = (1 << 20),
        ///<summary>
        /// Standard IAX MPEG4
        /// </summary>
        MPEG4 = (1 << 21),
        /** @ingroup supportedcodecs */
        H264 = (1 << 23), 
        /** @ingroup supportedcodecs */
        THEORA = (1 << 24),
    }
    #endregion
    #region enum IAXFilter
    /// <summary>
    /// A mask for aec filter features
    /// </summary>
    [Flags]
    public enum IAXFilter
    {
        /// <summary>
        /// Bit flags that combine, e.g. DENOISE | AGC is 3, and adding ECHO makes 7.
        /// </summary>
        IAXC_FILTER_DENOISE = (1 << 0),
        IAXC_FILTER_AGC = (1 << 1),
        IAXC_FILTER_ECHO = (1 << 2), /* requires WITH_IAXC_AEC */
        IAXC_FILTER_AAGC = (1 << 3),
        IAXC_FILTER_CN = (1 << 4),
    }
    #endregion
    #endregion
}
