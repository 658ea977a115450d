using Android.Content;
using Android.Widget;

namespace com.welnevex.emojicon
{
	/// <summary>
	/// An EditText that takes emoji (the emoji are plain Unicode text here).
	/// </summary>
	public class EmojiconEditText : EditText
	{
		/// <summary>
		/// With only this constructor, XML layouts cannot inflate this view.
		/// </summary>
		public EmojiconEditText(Context context) : base(context)
		{
		}
	}
}
