using System.Runtime.InteropServices;
using System;

namespace RALMERIO.TelephonyEx.Voip.IAX
{
    /**
	 * Data structure for URL events.  Returned as part
	 * of @ref iaxc_event.
	 *
	 * @ingroup structs
	 */
    public struct iaxc_ev_url
    {
        /// <summary>
        /// callNo comes before type here, the reverse of iaxc_ev_text. The order must follow the
        /// native struct, not the other events.
        /// </summary>
        public int callNo; /**< Associated call */
        public int type; /**< One of the #iaxc_url_event_type values */
        [MarshalAs(UnmanagedType.Struct)]
        public UrlBuffer url; /**< Text of the URL associated with the event. */

        /// <summary>
        /// Fixed 256-byte buffer; only the first byte is a named field.
        /// </summary>
        [System.Runtime.CompilerServices.UnsafeValueType]
        [StructLayout(LayoutKind.Sequential, Size = 256)]
        public struct UrlBuffer
        {
            public Byte FixedElementField;
        }
    }
}
