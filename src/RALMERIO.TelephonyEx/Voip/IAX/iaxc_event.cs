using System.Runtime.InteropServices;
using System;

namespace RALMERIO.TelephonyEx.Voip.IAX
{
    /**
	 * Data structure for events generated within the IAXC core.  This
	 * structure is passed as a parameter to the iaxc_event_callback_t
	 * function.
	 *
	 * \note This structure is a linked list of associated events
	 * within the IAXC library.  If next is non-nil, it points to 
	 * the next event that occured.  Programs should handle all such
	 * events.  In the future, this is likely to be used for reporting
	 * multi-call events.
	 *
	 * @ingroup structs
	 */
    [StructLayout(LayoutKind.Explicit)]
    public struct iaxc_event
    {
        /// <summary>
        /// Offsets are set by hand. next takes 8 bytes, so type starts at 8; this holds only where
        /// native pointers are 8 bytes wide.
        /// </summary>
        [FieldOffset(0)]
        unsafe public iaxc_event* next; /**< Pointer to next event, if any. */
        [FieldOffset(8)]
        public EventType type;  /**< One of @ref iaxc_event_types */

        /// <summary>
        /// Every payload starts at offset 16, so they overlap as a union. Read only the member that
        /// matches type, because the others are the same bytes viewed another way.
        /// </summary>
        [FieldOffset(16)]
        public iaxc_ev_levels levels; /**< Structure associated with AUDIO_LEVEL events.*/
        [FieldOffset(16)]
        public iaxc_ev_text text; /**< Structure associated with TEXT events. */
        [FieldOffset(16)]
        public iaxc_ev_call_state call; /**< Structure associated with call state events. */
        [FieldOffset(16)]
        public iaxc_ev_netstats netstats; /**< Structure associated with network status events. */
        [FieldOffset(16)]
        public iaxc_ev_url url; /**< Structure associated with URL events. */
        [FieldOffset(16)]
        public iaxc_ev_video video; /**< Structure associated with video events. */
        [FieldOffset(16)]
        public iaxc_ev_registration reg; /**< Structure associated with registration events. */
    }

    /// <summary>
    /// Application callback function that handles IAXC events.  
    /// 
    /// \param e Pointer to a iaxc_event_internal structure.  
    /// See. 
    /// \returns 1 if the event was handled, 0 otherwise. If the event
    /// is ignored, or if any other return value is given,
    /// it will be dealt with by the default behavior of IAXClient.  
    /// This only applies when using the Channel API.
    /// 
    /// @ingroup reg
    /// </summary>
    /// <param name="e"></param>
    /// <returns></returns>
    public delegate int iaxc_event_callback_t(iaxc_event e);
    /// <summary>
    /// Receives log text from the library as a managed string.
    /// </summary>
    public delegate int iaxc_log_callback_t(String log);
}
