// Stand-in for Android.Text (AfterTextChanged, Html, link matching), Android.Views.Animations and Android.Views.InputMethods (the soft keyboard).
using System;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.Text
{
	public interface IEditable : Java.Lang.ICharSequence
	{
	}

	public interface ISpanned : Java.Lang.ICharSequence
	{
	}

	sealed class SpannedString : Java.Lang.Object, ISpanned, IEditable
	{
		readonly string text;

		internal SpannedString(string text)
		{
			this.text = text ?? "";
		}

		public int Length() => text.Length;

		public char CharAt(int index) => text[index];

		public System.Collections.Generic.IEnumerator<char> GetEnumerator() => text.GetEnumerator();

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => text.GetEnumerator();

		public override string ToString() => text;
	}

	public partial class AfterTextChangedEventArgs : EventArgs
	{
		public AfterTextChangedEventArgs(IEditable editable)
		{
			Editable = editable;
		}

		public IEditable Editable { get; }
	}

	public static partial class Html
	{
		/// <summary>The text of an HTML fragment: line breaks for &lt;br&gt; and paragraphs, other tags dropped, entities decoded.</summary>
		public static ISpanned FromHtml(string source)
		{
			var s = Regex.Replace(source ?? "", @"<br\s*/?>|</p>", "\n", RegexOptions.IgnoreCase);
			s = Regex.Replace(s, "<[^>]*>", "");
			s = Regex.Replace(s, @"\s*\n\s*", "\n");
			return new SpannedString(WebUtility.HtmlDecode(s));
		}
	}
}

namespace Android.Text.Util
{
	[Flags]
	public enum MatchOptions
	{
		WebUrls = 1,
		EmailAddresses = 2,
		PhoneNumbers = 4,
		MapAddresses = 8,
		All = 15
	}
}

namespace Android.Widget
{
	public partial class TextView
	{
		readonly Dictionary<EventHandler<Android.Text.AfterTextChangedEventArgs>, EventHandler<Android.Text.TextChangedEventArgs>> afterTextChanged = new Dictionary<EventHandler<Android.Text.AfterTextChangedEventArgs>, EventHandler<Android.Text.TextChangedEventArgs>>();

		/// <summary>Paint flags of the text, e.g. PaintFlags.UnderlineText.</summary>
		public Android.Graphics.PaintFlags PaintFlags { get; set; }

		/// <summary>Raised after each change of the text, with the new text.</summary>
		public event EventHandler<Android.Text.AfterTextChangedEventArgs> AfterTextChanged
		{
			add
			{
				EventHandler<Android.Text.TextChangedEventArgs> relay = (s, e) => value(s, new Android.Text.AfterTextChangedEventArgs(new Android.Text.SpannedString(Text)));
				afterTextChanged[value] = relay;
				TextChanged += relay;
			}
			remove
			{
				EventHandler<Android.Text.TextChangedEventArgs> relay;
				if (afterTextChanged.TryGetValue(value, out relay))
				{
					TextChanged -= relay;
					afterTextChanged.Remove(value);
				}
			}
		}
	}
}

namespace Android.Views
{
	public partial class View
	{
		sealed class WindowBinder : Java.Lang.Object, IBinder
		{
		}

		static readonly IBinder windowToken = new WindowBinder();

		/// <summary>The token of the window the view is in (one window per app here).</summary>
		public IBinder WindowToken => windowToken;

		/// <summary>The animation last started on the view.</summary>
		public Animations.Animation Animation { get; private set; }

		public void StartAnimation(Animations.Animation animation)
		{
			Animation = animation;
			animation.Started = true;
		}
	}
}

namespace Android.Views.Animations
{
	public partial class Animation : Java.Lang.Object
	{
		internal Animation(int resourceId)
		{
			ResourceId = resourceId;
		}

		public int ResourceId { get; }

		internal bool Started { get; set; }

		public void Reset() => Started = false;
	}

	public static partial class AnimationUtils
	{
		/// <summary>The animation resource Resources/anim/&lt;name&gt;.xml (an animation named in Resource.Animation is enough).</summary>
		public static Animation LoadAnimation(Context context, int id)
		{
			if (Android.Content.Res.Resources.App?.NameOf("Animation", id) == null)
				throw new Android.Content.Res.Resources.NotFoundException("Resource ID #0x" + id.ToString("x"));
			return new Animation(id);
		}
	}
}

namespace Android.Views.InputMethods
{
	public enum ImeAction
	{
		ImeNull = 0,
		Unspecified = 0,
		None = 1,
		Go = 2,
		Search = 3,
		Send = 4,
		Next = 5,
		Done = 6
	}

	[Flags]
	public enum HideSoftInputFlags
	{
		None = 0,
		ImplicitOnly = 1,
		NotAlways = 2
	}

	[Flags]
	public enum ShowFlags
	{
		Implicit = 1,
		Forced = 2
	}

	/// <summary>The soft keyboard: shown or hidden (the launcher's typing does not need it).</summary>
	public partial class InputMethodManager : Java.Lang.Object
	{
		public bool IsAcceptingText { get; private set; }

		public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags)
		{
			var was = IsAcceptingText;
			IsAcceptingText = false;
			return was;
		}

		public bool ShowSoftInput(View view, ShowFlags flags)
		{
			IsAcceptingText = true;
			return true;
		}
	}
}

namespace Android.Animation
{
	/// <summary>A set of property animations played together (no frames are drawn here).</summary>
	public partial class AnimatorSet : Java.Lang.Object
	{
	}
}
