using System;

namespace RALMERIO.TelephonyEx.Voip.IAX
{
    /// <summary>
    /// A struct, so assignment and return copy all three fields together.
    /// </summary>
    public struct iaxc_audio_device
    {
        public String name;	/**< Human readable name. */
        public AudioCapability capabilities; /**< Device capabilities */
        public int devID;		 /**< Device ID for use with audio_set_devices */
    };
}
