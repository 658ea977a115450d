using System;

namespace RALMERIO.TelephonyEx.Voip.IAX
{
    /**
	 * Data structure for IAXC sound.  This structure is
	 * used to specify a ring sound.
	 *
	 * @ingroup structs
	 */
    public struct iaxc_sound
    {
        public IntPtr data;		/**< Sound data (16-bit SLINEAR PCM samples) */
        /// <summary>
        /// Counts 16-bit samples, so the byte size is twice len, e.g. 8000 samples take 16000
        /// bytes.
        /// </summary>
        public int len;			/**< length of the sound (in samples) */
        public int malloced;		/**< store whether we mallocd this block */
        public int channel;		/**< the audio channel to play through */
        public int repeat;		/**< how many times to repeat (-1 continual) */
        public int pos;			/**< position while playing */
        public int id;			/**< an identifier for tracking sounds */
        public IntPtr next;		/**< linked list pointer */
    };
}
