/*
 * Shows a fixed set of emoji in a grid next to a backspace key. Taps are raised through static
 * events, so each subscriber hears taps from every panel instance until it unsubscribes. A
 * subscriber typically calls Input or Backspace on an EditText. Those two methods edit the whole
 * text and move the cursor, and they treat a surrogate pair as one emoji.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace com.welnevex.emojicon
{
	/// <summary>
	/// One emoji of the panel.
	/// </summary>
	public class Emojicon
	{
		public Emojicon(string emoji)
		{
			Emoji = emoji;
		}

		public string Emoji { get; }

		/// <summary>
		/// For code points above 0xFFFF the result is a two-char surrogate pair. For example,
		/// 0x1F600 gives 2 chars while 0x2764 gives 1.
		/// </summary>
		public static Emojicon FromCodePoint(int codePoint) => new Emojicon(char.ConvertFromUtf32(codePoint));
	}

	/// <summary>
	/// The emoji panel: a grid of emoji and a backspace key. A tap raises the static events; Input and Backspace edit the text field.
	/// </summary>
	public class EmojiconsFragment : Android.Support.V4.App.Fragment
	{
		public static event Action<Emojicon> EmojiClicked;
		public static event Action<View> EmojiconBackspaceClicked;

		/// <summary>
		/// The array order is the grid order.
		/// </summary>
		static readonly int[] People =
		{
			0x1F600, 0x1F601, 0x1F602, 0x1F603, 0x1F604, 0x1F605, 0x1F606, 0x1F609, 0x1F60A, 0x1F60B,
			0x1F60D, 0x1F618, 0x1F61C, 0x1F61E, 0x1F620, 0x1F622, 0x1F62D, 0x1F631, 0x1F44D, 0x1F44E,
			0x1F44F, 0x1F64F, 0x2764, 0x1F494, 0x1F389, 0x1F525, 0x2B50, 0x2600, 0x2601, 0x1F697,
		};

		/// <summary>
		/// Each read builds a new list of new Emojicon objects.
		/// </summary>
		public static List<Emojicon> Emojicons
		{
			get
			{
				var list = new List<Emojicon>();
				foreach (var codePoint in People)
					list.Add(Emojicon.FromCodePoint(codePoint));
				return list;
			}
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var panel = new LinearLayout(Activity);
			var grid = new GridView(Activity) { Id = Resource.Id.Emoji_GridView };
			// The list is read once, so the click handler indexes the same list the adapter shows,
			// and grid position equals list index.
			var emojicons = Emojicons;
			grid.Adapter = new EmojiAdapter(Activity, emojicons);
			// With no subscriber, the tap is ignored.
			grid.ItemClick += (sender, e) => EmojiClicked?.Invoke(emojicons[e.Position]);
			var backspace = new ImageButton(Activity) { Id = Resource.Id.emojis_backspace };
			// The button itself is passed as the event's view.
			backspace.Click += (sender, e) => EmojiconBackspaceClicked?.Invoke(backspace);
			panel.AddView(grid);
			panel.AddView(backspace);
			return panel;
		}

		/// <summary>Puts the emoji at the field's cursor.</summary>
		public static void Input(EditText editText, Emojicon emojicon)
		{
			if (editText == null || emojicon == null)
				return;
			var text = editText.Text ?? string.Empty;
			// Clamps the cursor into [0, text length], so a negative SelectionStart becomes 0.
			int start = Math.Max(0, Math.Min(editText.SelectionStart, text.Length));
			// Example: with text "ab", cursor 1 and 😀 (2 chars), the text becomes "a😀b" and the
			// cursor moves to 3, after the emoji.
			editText.Text = text.Insert(start, emojicon.Emoji);
			editText.SetSelection(start + emojicon.Emoji.Length);
		}

		/// <summary>Deletes the character (a whole emoji) before the cursor, as the backspace key does.</summary>
		public static void Backspace(EditText editText)
		{
			if (editText == null)
				return;
			var text = editText.Text ?? string.Empty;
			int cursor = Math.Max(0, Math.Min(editText.SelectionStart, text.Length));
			if (cursor == 0)
				return;
			// Removes both halves of a surrogate pair so that no lone surrogate is left. Example:
			// with "a😀" and cursor 3, chars 1 and 2 form a pair, so 2 chars are removed, leaving
			// "a" with the cursor at 1.
			int length = cursor >= 2 && char.IsSurrogatePair(text[cursor - 2], text[cursor - 1]) ? 2 : 1;
			editText.Text = text.Remove(cursor - length, length);
			editText.SetSelection(cursor - length);
		}

		class EmojiAdapter : BaseAdapter<Emojicon>
		{
			readonly Android.Content.Context context;
			readonly List<Emojicon> items;

			public EmojiAdapter(Android.Content.Context context, List<Emojicon> items)
			{
				this.context = context;
				this.items = items;
			}

			public override Emojicon this[int position] => items[position];

			public override int Count => items.Count;

			/// <summary>
			/// The position doubles as the item id.
			/// </summary>
			public override long GetItemId(int position) => position;

			public override View GetView(int position, View convertView, ViewGroup parent)
			{
				// A recycled TextView is reused and only its text is replaced.
				var view = convertView as TextView ?? new TextView(context);
				view.Text = items[position].Emoji;
				return view;
			}
		}
	}
}
