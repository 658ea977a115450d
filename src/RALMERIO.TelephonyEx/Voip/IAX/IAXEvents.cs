/*
 * Defines call and registration statuses, the delegate signatures used to report IAX events, line
 * state, text, registration and audio levels. It also defines two enums that re-expose TextType
 * and AudioType values under shorter names.
 */
using RALMERIO.SystemEx;

namespace RALMERIO.TelephonyEx.Voip.IAX
{
    /// <summary>
    /// Implicitly numbered from 0, so csRinging is 0 and csTransfer is 5.
    /// </summary>
    public enum CallStatus
    {
        csRinging,
        csBusy,
        csComplete, //Indicates call has ended
        csCalling,
        csNone,
        csTransfer
    }

    public enum RegistrationStatus
    {
        rsNotRequired = 0,
        rsCompleted = 1,
        rsRejected = 2,
        rsTimeOut = 3
    }

    public delegate void OnIAXEventDelegate(iaxc_event e);
    public delegate void OnLineStateDelegate(int lineNumber);
    public delegate void OnTextStateDelegate(int lineNumber, IAXTTextEventType textType, string text);
    public delegate void OnRegistrationDelegate();
    public delegate void OnAudioLevelDelegate(int input, int output);


    /// <summary>
    /// Each member is cast from the matching TextType member, so
    /// (IAXTTextEventType)(int)TextType.ttIAXC_TEXT_TYPE_ERROR gives Error with value 3.
    /// </summary>
    public enum IAXTTextEventType
    {
        Status = (int)TextType.ttIAXC_TEXT_TYPE_STATUS, 
        Notice = (int)TextType.ttIAXC_TEXT_TYPE_NOTICE, 
        Error = (int)TextType.ttIAXC_TEXT_TYPE_ERROR, 
        FatalError  = (int)TextType.ttIAXC_TEXT_TYPE_FATALERROR, 
        IAX  = (int)TextType.ttIAXC_TEXT_TYPE_IAX 
    }

    public enum IAXAudioType
    {
        Internal = (int)AudioType.atAUDIO_INTERNAL,
        InternalPA = (int)AudioType.atAUDIO_INTERNAL_PA,
        InternalFile = (int)AudioType.atAUDIO_INTERNAL_FILE,
        InternalAlsa =  (int)AudioType.atAUDIO_INTERNAL_ALSA,
        External =  (int)AudioType.atAUDIO_EXTERNAL
    }
}
