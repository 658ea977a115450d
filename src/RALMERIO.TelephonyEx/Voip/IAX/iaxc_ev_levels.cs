namespace RALMERIO.TelephonyEx.Voip.IAX
{
    /**
	 * Data structure for audio/video level events.  Returned as part
	 * of @ref iaxc_event.
	 *
	 * @ingroup structs
	 */
    public struct iaxc_ev_levels 
	    {
		    /// <summary>
		    /// Floats in dB, while OnAudioLevelChanged passes int levels, so a conversion is needed
		    /// between them.
		    /// </summary>
		    public float input;  /**< Audio input level, in dB */
		    public float output; /**< Audio output level, in dB */
	    }
}
