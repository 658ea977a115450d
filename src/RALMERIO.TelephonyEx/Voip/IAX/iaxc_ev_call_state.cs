using System.Runtime.InteropServices;
using System;

namespace RALMERIO.TelephonyEx.Voip.IAX
{
    /**
	 * Data structure for call state change events.  Returned as
	 * part of @ref iaxc_event.
	 *
	 * @ingroup structs
	 */
    public struct iaxc_ev_call_state 
	    {
		    /// <summary>
		    /// No StructLayout is given, so the default sequential layout applies. Field order must
		    /// stay as the native structure declares it, or every later field is read at the wrong
		    /// offset.
		    /// </summary>
		    public int callNo;     /**< Call number of the associated call */
		    /** \brief Call state
		     *
		     * Bitmask indicating the call's new active state.  The possible 
		     * states of a call are described in the #ev_call_state 
		     * enumeration.
		     */
		    public int state;
		    /** \brief Audio format
		     *
		     * Bitmask indicating the audio format of the call.  This will
		     * be one of the formats supported by the other side of the call.
		     * Prior to the audio format being determined (i.e., during 
		     * call registration, etc.) this member will be set to zero.
		     *
		     * The audio format used is negotiated between the two peers during
		     * call registration.
		     *
		     * Supported audio formats are enumerated in the #iaxc_audio_format
		     * enumeration.
		     */
		    public int format;

		    /** Identity of the remote peer.  This could be an email address,
		     * SIP URL, Skype ID, or other unique identifier.
		     */
		    [MarshalAs(UnmanagedType.Struct)] 
		    public RemoteBuffer remote;
		    /** Name of the remote peer.  This could be a phone number or
		     * other alias for the peer.
		     */
		    [MarshalAs(UnmanagedType.Struct)] 
		    public RemoteNameBuffer remote_name;
		    /** Local identifier.
		     */
		    [MarshalAs(UnmanagedType.Struct)] 
		    public LocalBuffer local;
		    /** Local context.
		     */
		    [MarshalAs(UnmanagedType.Struct)] 
		    public LocalContextBuffer local_context;
            /// <summary>
            /// Matches a 256-byte native character array. Size = 256 makes the marshaled struct 256
            /// bytes, and FixedElementField is only its first byte, so the rest is reached through
            /// its address.
            /// </summary>
            [System.Runtime.CompilerServices.UnsafeValueType] 
            [StructLayout(LayoutKind.Sequential, Size = 256)] 
		    public struct RemoteBuffer {
			    public Byte FixedElementField;}
            /// <summary>
            /// Same 256-byte rule as RemoteBuffer. Changing any Size shifts every field after it.
            /// </summary>
            [System.Runtime.CompilerServices.UnsafeValueType] 
            [StructLayout(LayoutKind.Sequential, Size = 256)] 
		    public struct RemoteNameBuffer {
			    public Byte FixedElementField;}
            [System.Runtime.CompilerServices.UnsafeValueType] 
            [StructLayout(LayoutKind.Sequential, Size = 256)] 
		    public struct LocalBuffer {
			    public Byte FixedElementField;}
            [System.Runtime.CompilerServices.UnsafeValueType] 
            [StructLayout(LayoutKind.Sequential, Size = 256)] 
		    public struct LocalContextBuffer {
			    public Byte FixedElementField;}
	    }
}
