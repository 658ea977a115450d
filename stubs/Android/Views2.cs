// Stand-in for more of Android.Views and Android.Widget: colours and backgrounds, focus, layout parameters and rules, dialogs' custom views, toggle buttons, and display metrics.
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;

namespace Android.Views
{
	public enum FocusSearchDirection
	{
		Up = 33,
		Down = 130
	}

	public partial class View
	{
		public Android.Content.Res.Resources Resources => Context.Resources;

		public int Width { get; internal set; }

		public int Height { get; internal set; }

		public bool Focusable { get; set; } = true;

		public bool IsFocused { get; private set; }

		public ViewGroup.LayoutParams LayoutParameters { get; set; }

		/// <summary>The background: a colour or a drawable resource.</summary>
		public Color BackgroundColor { get; private set; }

		public int BackgroundResource { get; private set; }

		public void SetBackgroundColor(Color color) => BackgroundColor = color;

		public void SetBackgroundResource(int resid) => BackgroundResource = resid;

		/// <summary>
		/// Always succeeds and marks only this view focused; Android returns false when the view
		/// cannot take focus and takes focus away from the view that had it.
		/// </summary>
		public bool RequestFocus()
		{
			IsFocused = true;
			return true;
		}

		public void ClearFocus() => IsFocused = false;

		/// <summary>
		/// Writes (0,0) wherever the view is; Android gives the view's position on the screen.
		/// </summary>
		public void GetLocationOnScreen(int[] location)
		{
			location[0] = 0;
			location[1] = 0;
		}
	}

	public partial class ViewGroup
	{
		public partial class LayoutParams
		{
		}

		public partial class MarginLayoutParams : LayoutParams
		{
			public MarginLayoutParams(int width, int height) : base(width, height)
			{
			}

			public int LeftMargin { get; set; }
			public int TopMargin { get; set; }
			public int RightMargin { get; set; }
		}
	}

	public partial class Window
	{
		public SoftInput SoftInputMode { get; private set; }

		public void SetSoftInputMode(SoftInput mode) => SoftInputMode = mode;
	}

	public enum SoftInput
	{
		StateHidden = 2,
		StateVisible = 4,
		AdjustResize = 16,
		AdjustPan = 32
	}

	public partial class MotionEvent
	{
		public float X { get; set; }

		public float Y { get; set; }

		public float GetX() => X;

		public float GetY() => Y;
	}
}

namespace Android.Widget
{
	public enum LayoutRules
	{
		AlignParentLeft = 9,
		AlignParentRight = 11
	}

	public partial class RelativeLayout
	{
		public partial class LayoutParams : ViewGroup.MarginLayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height)
			{
			}

			public System.Collections.Generic.List<LayoutRules> Rules { get; } = new System.Collections.Generic.List<LayoutRules>();

			public void AddRule(LayoutRules verb) => Rules.Add(verb);
		}
	}

	public partial class TextView
	{
		public Color TextColor { get; private set; }

		public void SetTextColor(Color color) => TextColor = color;

		public void SetLinkTextColor(Color color)
		{
		}

		public Android.Text.Util.MatchOptions AutoLinkMask { get; set; }

		public bool LinksClickable { get; set; }

		/// <summary>Styled text, kept as its plain characters.</summary>
		public Java.Lang.ICharSequence TextFormatted
		{
			get { return new Java.Lang.String(Text); }
			set { Text = value?.ToString(); }
		}

		/// <summary>The error the field shows, or null.</summary>
		public string Error { get; set; }

		public int Length() => Text.Length;
	}

	public partial class ImageView
	{
		/// <summary>Shows the drawable in place of the earlier picture: its drawable resource, as SetImageResource does.</summary>
		public void SetImageDrawable(Drawable drawable) => SetImageResource(drawable?.ResourceId ?? 0);

		public void SetImageURI(Android.Net.Uri uri) => SetImageBitmap(BitmapFactory.DecodeFile(uri.Path));
	}

	public partial class ToggleButton : CompoundButton
	{
		public ToggleButton(Context context) : base(context)
		{
		}
	}

	public abstract partial class AbsListView
	{
		public int HeaderViewsCount => 0;
	}

	public partial class ListView
	{
		public Drawable Divider { get; set; }

		public int DividerHeight { get; set; }
	}

	public partial class ScrollView
	{
		public void ScrollTo(int x, int y)
		{
		}

		/// <summary>
		/// Does not scroll and always gives true; Android scrolls to the top or bottom and returns
		/// whether the scroll moved.
		/// </summary>
		public bool FullScroll(FocusSearchDirection direction) => true;
	}

	public partial class PopupWindow
	{
		public PopupWindow(Context context)
		{
		}

		public int Width { get; set; }

		public int Height { get; set; }

		public bool Touchable { get; set; }

		public int AnimationStyle { get; set; }
	}

	public partial class VideoView
	{
		public event EventHandler Prepared;
	}
}

namespace Android.App
{
	public enum DialogButtonType
	{
		Positive = -1,
		Negative = -2,
		Neutral = -3
	}

	public partial class Dialog
	{
		internal View content;

		public void SetContentView(int layoutResID) => content = LayoutInflater.From(Context).Inflate(layoutResID, null);

		public void SetContentView(View view) => content = view;

		public T FindViewById<T>(int id) where T : View => content?.FindViewById(id) as T;
	}

	public partial class AlertDialog
	{
		readonly System.Collections.Generic.Dictionary<int, Android.Widget.Button> buttonViews = new System.Collections.Generic.Dictionary<int, Android.Widget.Button>();

		/// <summary>The view of a dialog button, once the dialog shows.</summary>
		public Android.Widget.Button GetButton(int whichButton)
		{
			var which = whichButton == (int)DialogButtonType.Positive ? "positive" : whichButton == (int)DialogButtonType.Negative ? "negative" : "neutral";
			if (!IsShowing || !Buttons.ContainsKey(which))
				return null;
			Android.Widget.Button b;
			if (!buttonViews.TryGetValue(whichButton, out b))
				buttonViews[whichButton] = b = new Android.Widget.Button(Context) { Text = Buttons[which].text };
			return b;
		}

		public void SetButton(string text, EventHandler<DialogClickEventArgs> handler) => Buttons["positive"] = (text, handler);

		public void SetButton2(string text, EventHandler<DialogClickEventArgs> handler) => Buttons["negative"] = (text, handler);

		public partial class Builder
		{
			public Builder SetView(View view)
			{
				dialog.content = view;
				return this;
			}
		}
	}
}

namespace Android.Content
{
	public partial class ActivityNotFoundException : Java.Lang.RuntimeException
	{
		public ActivityNotFoundException(string message) : base(message)
		{
		}
	}
}

namespace Android.Util
{
	public partial class DisplayMetrics : Java.Lang.Object
	{
		/// <summary>
		/// Fixed defaults, 720 pixels wide at density 2, where Android reads them from the device's
		/// screen.
		/// </summary>
		public int WidthPixels { get; set; } = 720;
		public float Density { get; set; } = 2f;
	}

	public enum ComplexUnitType
	{
		Px = 0,
		Dip = 1,
		Sp = 2
	}

	public static partial class TypedValue
	{
		/// <summary>
		/// Sp scales by Density here, where Android uses the scaled density that follows the user's
		/// font size; e.g. 10 sp at density 2 gives 20.
		/// </summary>
		public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics) => unit == ComplexUnitType.Px ? value : value * metrics.Density;
	}
}

namespace Android.Content.Res
{
	public partial class Resources
	{
		public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();
	}
}
