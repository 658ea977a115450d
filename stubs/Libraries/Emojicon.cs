// Stand-in for com.welnevex.emojicon (emojicon library): emoji-aware EditText/TextView and the emoji panel's static events and text helpers.
using System;
using Android.Content;
using Android.Widget;

namespace com.welnevex.emojicon
{
	public partial class EmojiconTextView : TextView
	{
		public EmojiconTextView(Context context) : base(context)
		{
		}
	}

	public partial class EmojiconEditText : EditText
	{
		public EmojiconEditText(Context context) : base(context)
		{
		}
	}

	public sealed partial class Emojicon : Java.Lang.Object
	{
		Emojicon(string emoji)
		{
			Emoji = emoji;
		}

		public string Emoji { get; }

		public static Emojicon FromCodePoint(int codePoint) => new Emojicon(char.ConvertFromUtf32(codePoint));

		public static Emojicon FromChars(string chars) => new Emojicon(chars);
	}

	/// <summary>The emoji panel: a tap on an emoji or on backspace raises the static events; Input and Backspace edit the text field.</summary>
	public partial class EmojiconsFragment : Android.Support.V4.App.Fragment
	{
		public static event Action<Emojicon> EmojiClicked;

		public static event Action<Android.Views.View> EmojiconBackspaceClicked;

		/// <summary>A tap on an emoji of the panel.</summary>
		public static void Click(Emojicon emojicon) => EmojiClicked?.Invoke(emojicon);

		/// <summary>A tap on the panel's backspace key.</summary>
		public static void ClickBackspace(Android.Views.View v) => EmojiconBackspaceClicked?.Invoke(v);

		/// <summary>Puts the emoji in place of the selection (at the end when there is none).</summary>
		public static void Input(EditText editText, Emojicon emojicon)
		{
			if (editText == null || emojicon == null)
				return;
			var text = editText.Text ?? "";
			var start = Math.Max(0, Math.Min(editText.SelectionStart, editText.SelectionEnd));
			var end = Math.Max(editText.SelectionStart, editText.SelectionEnd);
			if (editText.SelectionStart < 0)
				start = end = text.Length;
			editText.Text = text.Substring(0, start) + emojicon.Emoji + text.Substring(Math.Min(end, text.Length));
			editText.SetSelection(start + emojicon.Emoji.Length);
		}

		/// <summary>The backspace key: deletes the character (a whole surrogate pair) before the cursor.</summary>
		public static void Backspace(EditText editText)
		{
			var text = editText.Text ?? "";
			var at = editText.SelectionStart < 0 ? text.Length : Math.Min(editText.SelectionStart, text.Length);
			if (at == 0)
				return;
			var n = at >= 2 && char.IsSurrogatePair(text[at - 2], text[at - 1]) ? 2 : 1;
			editText.Text = text.Remove(at - n, n);
			editText.SetSelection(at - n);
		}
	}
}
