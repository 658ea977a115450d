namespace RALMERIO.TelephonyEx.Voip.IAX
{
    /**
	 * Data structure for network statistics events.  Returned as
	 * part of @ref iaxc_event.
	 *
	 * @ingroup structs
	 */
    public struct iaxc_ev_netstats
	    {
		    /// <summary>
		    /// local and remote are embedded structs, not references, so copying this event copies
		    /// both sets of statistics.
		    /// </summary>
		    public int           callNo; /**< Call number of the associated call. */
		    public int           rtt; /**< Round trip time on the call, in ms */
		    /** Statistics associated with the local side of the call. */
		    public iaxc_netstat local;
		    /** Statistics associated with the remote side of the call. */
		    public iaxc_netstat remote;
	    }
}
