using System.Runtime.InteropServices;

namespace RALMERIO.TelephonyEx.Voip.IAX
{
    /**
	 * Data structure for stream statistics. Associated with 
	 * @ref iaxc_ev_netstats.
	 *
	 * @ingroup structs
	 */
    public struct iaxc_netstat
    {
        /// <summary>
        /// Plain ints, so a copied netstat keeps its own snapshot of the counters.
        /// </summary>
        public int jitter; /**< Jitter. */
        /// <summary>
        /// A percentage, not a count; the number of lost items is in losscnt.
        /// </summary>
        public int losspct; /**< Lost data percentage. */
        public int losscnt; /**< Lost data. */
        public int packets; /**< Number of data packets sent or received. */
        public int delay; /**< Delay. */
        public int dropped; /**< Number of packets dropped by receiver. */
        public int ooo; /**< Number of Out-of-order packets */		
    };
}
