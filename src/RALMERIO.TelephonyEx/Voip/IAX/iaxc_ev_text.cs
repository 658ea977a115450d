using System.Runtime.InteropServices;
using System;

namespace RALMERIO.TelephonyEx.Voip.IAX
{
    /**
	 * Data structure for text events.  Returned as part of
	 * @ref iaxc_event.
	 *
	 * @ingroup structs
	 */
    public struct iaxc_ev_text
    {
        /**< One of #IAXC_TEXT_TYPE_* */
        public int type;
        /**< Associated call. */
        public int callNo;
        /**< Text message associated with the event. */
        [MarshalAs(UnmanagedType.Struct)]
        public MessageBuffer message;

        /// <summary>
        /// Inline 256-byte buffer for the message text. Size sets the length, and FixedElementField
        /// names only the first byte.
        /// </summary>
        [System.Runtime.CompilerServices.UnsafeValueType]
        [StructLayout(LayoutKind.Sequential, Size = 256)]
        public struct MessageBuffer
        {
            public Byte FixedElementField;
        }
    }
}
