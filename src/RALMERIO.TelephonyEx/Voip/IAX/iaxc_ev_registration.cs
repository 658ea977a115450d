namespace RALMERIO.TelephonyEx.Voip.IAX
{
    /**
	 * Data structure for registration events.  Returned as part
	 * of @ref iaxc_event.
	 *
	 * @ingroup structs
	 */
    public struct iaxc_ev_registration
	    {
		    public int id; /**< Registration ID */
		    /// <summary>
		    /// Raw int; IAXRegistrationReply defines the values, e.g. 18 for Ack.
		    /// </summary>
		    public int reply; /**< One of the #iaxc_registration_reply enumeration */
		    public int msgcount; /**< Message count */
	    }
}
