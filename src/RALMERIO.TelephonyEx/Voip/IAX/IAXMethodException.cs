using System;

namespace RALMERIO.TelephonyEx.Voip.IAX
{
    /// <summary>
    /// Carries the message text only; there is no inner exception or error code.
    /// </summary>
    public class IAXMethodException : Exception
    {
        public IAXMethodException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// Cause codes the app gives when it turns an incoming call away (IAXLine.DropCall).
    /// </summary>
    public static class RejReasons
    {
        /// <summary>
        /// Each constant is the native cause code cast to int, so it can be handed on wherever an
        /// int cause is expected.
        /// </summary>
        public const int Busy = (int)CauseCodeType.ctCAUSE_USER_BUSY;

        public const int MissedCall = (int)CauseCodeType.ctCAUSE_NO_ANSWER;
    }
}
