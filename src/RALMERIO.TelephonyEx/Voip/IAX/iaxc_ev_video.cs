namespace RALMERIO.TelephonyEx.Voip.IAX
{
    /**
	 * Data structure for video events.  Returned as part of
	 * @ref iaxc_event.
	 *
	 * @ingroup structs
	 */
    public struct iaxc_ev_video 
	    {
		public int callNo;     /**< Associated call. */
		public int format;     /**< Format of the video data pointed to by data.
					*   One of #iaxc_video_format. */
		public int width;      /**< Width, in pixels, of the video image. */
		public int height;     /**< Height, in pixels, of the video image. */
            /// <summary>
            /// For a 320x240 frame, width * height * 3/2 gives 115200 bytes. The struct holds only
            /// the pointer, and reading it needs an unsafe context.
            /// </summary>
            unsafe public void* data;       /**< Pointer to the raw video image data.
					*   The length of this buffer is 
					*   width * height * 3/2. It is in the YV12 format.
					*   (See: fourcc.org for details about YV12)
					*   \warning This data comes from IAX/IAXC and
					*   may disappear at any time, so programs
					*   receiving this event should make a copy
					*   if necessary.  If the application needs
					*   to do quality processing that may cause
					*   video frames to be dropped, it should
					*   implement a "SwitchRecv" event callback.
					*/
	    }
}
