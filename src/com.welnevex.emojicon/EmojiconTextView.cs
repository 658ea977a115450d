using Android.Content;
using Android.Widget;

namespace com.welnevex.emojicon
{
	/// <summary>
	/// A TextView that shows emoji (the emoji are plain Unicode text here).
	/// </summary>
	public class EmojiconTextView : TextView
	{
		/// <summary>
		/// With only this constructor, XML layouts cannot inflate this view.
		/// </summary>
		public EmojiconTextView(Context context) : base(context)
		{
		}
	}
}
