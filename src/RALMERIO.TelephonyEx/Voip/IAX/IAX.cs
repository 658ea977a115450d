/*
 * Declares the integer enumerations shared by the IAX telephony code. They cover text, event and
 * registration kinds, call states and direction, audio and video format bits, audio device
 * capability bits, audio back-end types, call clearing cause codes and DTMF keys. Several are
 * [Flags] sets whose members are single bits, so values are combined with | and tested with &. The
 * others map names to specific integers, and those integers must stay as written.
 */
using System;
using RALMERIO.SystemEx;


namespace RALMERIO.TelephonyEx.Voip.IAX
{
    /// <summary>
    /// Text kinds are numbered 1 to 5. IAXTTextEventType in IAXEvents.cs takes these exact numbers,
    /// so changing one changes both.
    /// </summary>
    public enum TextType
    {
        ttIAXC_TEXT_TYPE_STATUS = 1, 
        ttIAXC_TEXT_TYPE_NOTICE = 2,
        ttIAXC_TEXT_TYPE_ERROR = 3,
        ttIAXC_TEXT_TYPE_FATALERROR = 4,
        ttIAXC_TEXT_TYPE_IAX = 5
    };

    /// <summary>
    /// The numbering skips 7 and jumps from 6 to 8 for registration, so the values are not
    /// contiguous and must not be renumbered.
    /// </summary>
    public enum EventType
    {
     etIAXC_EVENT_TEXT = 1,
     etIAXC_EVENT_LEVELS = 2,
     etIAXC_EVENT_STATE = 3,
     etIAXC_EVENT_NETSTAT = 4,
     etIAXC_EVENT_URL = 5,
     etIAXC_EVENT_VIDEO = 6,
     etIAXC_EVENT_REGISTRATION = 8
    };

    /// <summary>
    /// FREE is 0, meaning no bits are set, and bit 0 is unused, so ACTIVE starts at 2. An active
    /// outgoing call is ACTIVE | OUTGOING = 2 + 4 = 6. Test a state with (state &amp; flag) != 0;
    /// FREE cannot be tested that way.
    /// </summary>
    [Flags]
    public enum CallState
    {
     csIAXC_CALL_STATE_FREE = 0,
     csIAXC_CALL_STATE_ACTIVE =(1 << 1),
     csIAXC_CALL_STATE_OUTGOING =(1 << 2),
     csIAXC_CALL_STATE_RINGING =(1 << 3),
     csIAXC_CALL_STATE_COMPLETE =(1 << 4),
     csIAXC_CALL_STATE_SELECTED =(1 << 5),
     csIAXC_CALL_STATE_BUSY =(1 << 6),
     csIAXC_CALL_STATE_TRANSFER = (1 << 7)
    };

    /// <summary>
    /// These are implicitly numbered: cdIncoming is 0 and cdOutgoing is 1.
    /// </summary>
    public enum CallDirection
    {
      cdIncoming,
      cdOutgoing
    
    };

    /// <summary>
    /// Audio codecs take bits 0 to 10 and MAX_AUDIO sits at bit 15, while image and video formats
    /// start at bit 16. Bit 22 and bits 25 to 29 are not assigned. GSM | ULAW gives 2 + 4 = 6. OPUS
    /// at bit 30 is 1073741824, which is still a positive int.
    /// </summary>
    [Flags]
    public enum AudioFormat
    {
      afIAXC_FORMAT_G723_1 = (1 << 0),
      afIAXC_FORMAT_GSM = (1 << 1),
      afIAXC_FORMAT_ULAW = (1 << 2),
      afIAXC_FORMAT_ALAW = (1 << 3),
      afIAXC_FORMAT_G726 = (1 << 4),
      afIAXC_FORMAT_ADPCM = (1 << 5),
      afIAXC_FORMAT_SLINEAR = (1 << 6),
      afIAXC_FORMAT_LPC10 = (1 << 7),
      afIAXC_FORMAT_G729A = (1 << 8),
      afIAXC_FORMAT_SPEEX = (1 << 9),
      afIAXC_FORMAT_ILBC = (1 << 10),
      afIAXC_FORMAT_MAX_AUDIO = (1 << 15),
      afIAXC_FORMAT_JPEG = (1 << 16),
      afIAXC_FORMAT_PNG = (1 << 17),
      afIAXC_FORMAT_H261 = (1 << 18),
      afIAXC_FORMAT_H263 = (1 << 19),
      afIAXC_FORMAT_H263_PLUS = (1 << 20),
      afIAXC_FORMAT_MPEG4 = (1 << 21),
      afIAXC_FORMAT_H264 = (1 << 23),
      afIAXC_FORMAT_THEORA = (1 << 24),
      afIAXC_FORMAT_OPUS = (1 << 30)
    };

    /// <summary>
    /// These are combinable device capability bits; INPUT | OUTPUT is 3.
    /// </summary>
    [Flags]
    public enum AudioCapability
    {
        acIAXC_AD_INPUT = (1 << 0),
        acIAXC_AD_OUTPUT = (1 << 1),
        axIAXC_AD_RING = (1 << 2),
        acIAXC_AD_INPUT_DEFAULT = (1 << 3),
        acIAXC_AD_OUTPUT_DEFAULT = (1 << 4),
        acIAXC_AD_RING_DEFAULT = (1 << 5)

    };

    /// <summary>
    /// The back-end selector has explicit values, and EXTERNAL is 99, well outside the internal
    /// range of 0 to 3.
    /// </summary>
    public enum AudioType
    {
        atAUDIO_INTERNAL = 0, /* default - internal portaudio support */
        atAUDIO_INTERNAL_PA = 1, /* portaudio support in internal mode - same as above. */
        atAUDIO_INTERNAL_FILE = 2, /* file support in internal mode */
        atAUDIO_INTERNAL_ALSA = 3, /* alsa support in internal mode */
        atAUDIO_EXTERNAL = 99
    };

    /// <summary>
    /// Cause codes have explicit, non-contiguous values, with gaps such as 2, 4 and 12 to 13. A
    /// cast from an arbitrary int can therefore yield a value with no name.
    /// </summary>
    public enum CauseCodeType
    {
      ctCAUSE_UNALLOCATED = 0 ,
      ctCAUSE_NO_ROUTE_TRANSIT_NET    = 1 ,
      ctCAUSE_NO_ROUTE_DESTINATION    = 3 ,
      ctCAUSE_MISDIALLED_TRUNK_PREFIX = 5 ,
      ctCAUSE_CHANNEL_UNACCEPTABLE    = 6 ,
      ctCAUSE_CALL_AWARDED_DELIVERED  = 7 ,
      ctCAUSE_PRE_EMPTED              = 8 ,
      ctCAUSE_GSM_CALLACCEPTED		  = 9 ,
      ctCAUSE_CALL_WAITING            = 0xa,
      ctCause_IN_GSMCALL			  = 0xb,
      ctCAUSE_NUMBER_PORTED_NOT_HERE  = 14 ,
      ctCAUSE_NORMAL_CLEARING         = 16 ,
      ctCAUSE_USER_BUSY               = 17 ,
      ctCAUSE_NO_USER_RESPONSE        = 18 ,
      ctCAUSE_NO_ANSWER               = 19 ,
      ctCAUSE_SUBSCRIBER_ABSENT       = 20 ,
      ctCAUSE_CALL_REJECTED           = 21 ,
      ctCAUSE_NUMBER_CHANGED          = 22 ,
      ctCAUSE_REDIRECTED_TO_NEW_DESTINATION = 23 ,
      ctCAUSE_ANSWERED_ELSEWHERE		  = 26 ,
      ctCAUSE_DESTINATION_OUT_OF_ORDER = 27 ,
      ctCAUSE_INVALID_NUMBER_FORMAT   = 28 ,
      ctCAUSE_FACILITY_REJECTED       = 29 ,
      ctCAUSE_RESPONSE_TO_STATUS_ENQUIRY = 30 ,
      ctCAUSE_NORMAL_UNSPECIFIED      = 31 ,
      ctCAUSE_NORMAL_CIRCUIT_CONGESTION = 34 ,
      ctCAUSE_NETWORK_OUT_OF_ORDER      = 38 ,
      ctCAUSE_NORMAL_TEMPORARY_FAILURE  = 41 ,
      ctCAUSE_SWITCH_CONGESTION         = 42 ,
      ctCAUSE_ACCESS_INFO_DISCARDED     = 43 ,
      ctCAUSE_REQUESTED_CHAN_UNAVAIL    = 44 ,
      ctCAUSE_FACILITY_NOT_SUBSCRIBED   = 50 ,
      ctCAUSE_OUTGOING_CALL_BARRED      = 52 ,
      ctCAUSE_INCOMING_CALL_BARRED      = 54 ,
      ctCAUSE_BEARERCAPABILITY_NOTAUTH  = 57 ,
      ctCAUSE_BEARERCAPABILITY_NOTAVAIL = 58 ,
      ctCAUSE_BEARERCAPABILITY_NOTIMPL  = 65 ,
      ctCAUSE_CHAN_NOT_IMPLEMENTED      = 66 ,
      ctCAUSE_FACILITY_NOT_IMPLEMENTED  = 69 ,
      ctCAUSE_INVALID_CALL_REFERENCE    = 81 ,
      ctCAUSE_INCOMPATIBLE_DESTINATION  = 88 ,
      ctCAUSE_INVALID_MSG_UNSPECIFIED   = 95 ,
      ctCAUSE_MANDATORY_IE_MISSING      = 96 ,
      ctCAUSE_MESSAGE_TYPE_NONEXIST     = 97 ,
      ctCAUSE_WRONG_MESSAGE             = 98 ,
      ctCAUSE_IE_NONEXIST               = 99 ,
      ctCAUSE_INVALID_IE_CONTENTS       = 100,
      ctCAUSE_WRONG_CALL_STATE          = 101,
      ctCAUSE_RECOVERY_ON_TIMER_EXPIRE  = 102,
      ctCAUSE_MANDATORY_IE_LENGTH_ERROR = 103,
      cctCAUSE_PROTOCOL_ERROR           =111,
      ctCAUSE_INTERWORKING              = 127

    };

    /// <summary>
    /// Keys are numbered 0 to 11. Each digit maps to its own value, then dsAsterisk is 10 and
    /// dsSharp is 11.
    /// </summary>
    public enum DTMFSounds
    {
        dsZero = 0,
		dsOne,
		dsTwo,
		dsThree,
		dsFour,
		dsFive,
		dsSix,
		dsSeven,
		dsEight,
		dsNine,
		dsAsterisk,
		dsSharp
    };

    /// <summary>
    /// The values are explicit and unordered (6, 18, 30), so compare by member, not by range.
    /// </summary>
    public enum RegistrationEvent
    {
        reIAXC_REGISTRATION_REPLY_ACK = 18,
        reIAXC_REGISTRATION_REPLY_REJ = 30,
        reIAXC_REGISTRATION_REPLY_TIMEOUT = 6 
    };


}
