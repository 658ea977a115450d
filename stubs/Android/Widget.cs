// Stand-in for Android.Widget: text, buttons, images, check boxes, lists with adapters, and toasts.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Views;

namespace Android.Widget
{
	public partial class TextView : View
	{
		string text = "";

		public TextView(Context context) : base(context)
		{
		}

		public virtual string Text
		{
			get { return text; }
			set
			{
				var before = text;
				text = value ?? "";
				if (before != text)
					TextChanged?.Invoke(this, new Android.Text.TextChangedEventArgs(text));
			}
		}

		public string Hint { get; set; }

		public event EventHandler<Android.Text.TextChangedEventArgs> TextChanged;

		internal override string Describe() => "\"" + Text + "\"" + (Text.Length == 0 && Hint != null ? " (hint \"" + Hint + "\")" : "") + (Error != null ? " (error \"" + Error + "\")" : "");

		internal override void Apply(XElement e, Resources res)
		{
			base.Apply(e, res);
			text = res.Text((string)e.Attribute(Resources.AndroidNs + "text")) ?? "";
			Hint = res.Text((string)e.Attribute(Resources.AndroidNs + "hint"));
		}
	}

	public partial class EditText : TextView
	{
		public EditText(Context context) : base(context)
		{
		}

		int selection;

		/// <summary>The cursor: at the start after the code sets the text, at the end after the user typed (Host.Type).</summary>
		public int SelectionStart => Math.Min(selection, Text.Length);

		/// <summary>
		/// Keeps any index without a check, and SelectionStart clamps it to the text length;
		/// Android throws when the index lies outside the text.
		/// </summary>
		public void SetSelection(int index) => selection = index;
	}

	public partial class Button : TextView
	{
		public Button(Context context) : base(context)
		{
		}
	}

	public partial class ImageView : View
	{
		public ImageView(Context context) : base(context)
		{
		}

		/// <summary>What the view shows: a drawable resource id, or a bitmap.</summary>
		public int ImageResource { get; private set; }

		public Android.Graphics.Bitmap ImageBitmap { get; private set; }

		public void SetImageResource(int resId)
		{
			ImageResource = resId;
			ImageBitmap = null;
		}

		public void SetImageBitmap(Android.Graphics.Bitmap bm)
		{
			ImageBitmap = bm;
			ImageResource = 0;
		}

		internal override string Describe() => ImageBitmap != null ? "(image " + ImageBitmap.Width + "x" + ImageBitmap.Height + ")" : ImageResource != 0 ? "(" + Android.Content.Res.Resources.App.NameOf("Drawable", ImageResource) + ")" : null;
	}

	public partial class ImageButton : ImageView
	{
		public ImageButton(Context context) : base(context)
		{
		}
	}

	public partial class LinearLayout : ViewGroup
	{
		public LinearLayout(Context context) : base(context)
		{
		}
	}

	public partial class RelativeLayout : ViewGroup
	{
		public RelativeLayout(Context context) : base(context)
		{
		}
	}

	public partial class FrameLayout : ViewGroup
	{
		public FrameLayout(Context context) : base(context)
		{
		}
	}

	public enum ToastLength
	{
		Short = 0,
		Long = 1
	}

	public partial class Toast : Java.Lang.Object
	{
		Toast(string text)
		{
			Text = text;
		}

		public string Text { get; }

		/// <summary>
		/// The duration is ignored: Show only hands the text to Host.Toast, where Android shows the
		/// toast for a short or long time.
		/// </summary>
		public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

		public static Toast MakeText(Context context, int resId, ToastLength duration) => new Toast(context.GetString(resId));

		public void Show() => Host.Toast(Text);
	}
}

namespace Android.Text
{
	public partial class TextChangedEventArgs : EventArgs
	{
		public TextChangedEventArgs(string text)
		{
			Text = text;
		}

		public IEnumerable<char> Text { get; }
	}
}
