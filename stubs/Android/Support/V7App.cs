// Stand-in for Android.Support.V7.App (appcompat v7): the activity's ActionBar (SupportActionBar, SetSupportActionBar) and AlertDialog with its Builder; shown dialogs are kept in DialogRecord.Open.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Android.App;
using Android.Content;
using Android.Views;

namespace Android.Support.V7.App
{
	public partial class AppCompatActivity
	{
		static readonly ConditionalWeakTable<AppCompatActivity, ActionBar> bars = new ConditionalWeakTable<AppCompatActivity, ActionBar>();

		/// <summary>The activity's action bar; its title starts as the [Activity] Label.</summary>
		public ActionBar SupportActionBar => bars.GetValue(this, a => new ActionBar(a.GetType().GetCustomAttribute<ActivityAttribute>()?.Label));

		/// <summary>Makes the toolbar (a view of the layout) the action bar: the title shows on it.</summary>
		public void SetSupportActionBar(Android.Support.V7.Widget.Toolbar toolbar) => SupportActionBar.toolbar = toolbar;
	}

	public partial class ActionBar : Java.Lang.Object
	{
		internal Android.Support.V7.Widget.Toolbar toolbar;
		string title;

		internal ActionBar(string title)
		{
			this.title = title;
		}

		public string Title
		{
			get { return toolbar != null ? toolbar.Title : title; }
			set
			{
				title = value;
				if (toolbar != null)
					toolbar.Title = value;
			}
		}

		public bool IsShowing { get; private set; } = true;

		public View CustomView { get; set; }

		/// <summary>Which parts the bar shows (ActionBarDisplayOptions-like: home, home-as-up, title, custom view).</summary>
		public bool ShowHome { get; private set; } = true;
		public bool HomeAsUp { get; private set; }
		public bool ShowTitle { get; private set; } = true;
		public bool ShowCustom { get; private set; }
		public int HomeAsUpIndicator { get; private set; }

		public void SetDisplayShowHomeEnabled(bool showHome) => ShowHome = showHome;

		public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) => HomeAsUp = showHomeAsUp;

		public void SetDisplayShowTitleEnabled(bool showTitle) => ShowTitle = showTitle;

		public void SetDisplayShowCustomEnabled(bool showCustom) => ShowCustom = showCustom;

		public void SetHomeAsUpIndicator(int resId) => HomeAsUpIndicator = resId;

		public void SetBackgroundDrawable(Android.Graphics.Drawables.Drawable d) => Background = d;

		public void SetStackedBackgroundDrawable(Android.Graphics.Drawables.Drawable d)
		{
		}

		public Android.Graphics.Drawables.Drawable Background { get; private set; }

		public void Hide() => IsShowing = false;

		public void Show() => IsShowing = true;

		/// <summary>The custom view while the bar shows it: part of the window, so the screen and FindViewById should see it.</summary>
		public View ShownCustomView => IsShowing && ShowCustom ? CustomView : null;

		/// <summary>The bar in a few words for the screen dump, or null when hidden.</summary>
		public string Describe() => !IsShowing ? null : (HomeAsUp ? "[up] " : "") + (ShowTitle && toolbar == null ? "\"" + title + "\"" : "");
	}

	/// <summary>appcompat's AlertDialog: built by its Builder, shown dialogs are listed in DialogRecord.Open until dismissed.</summary>
	public partial class AlertDialog : Java.Lang.Object
	{
		internal readonly DialogRecord record = new DialogRecord();
		internal readonly Context context;

		protected internal AlertDialog(Context context)
		{
			this.context = context;
			record.Dismiss = Dismiss;
		}

		public void SetTitle(string title) => record.Title = title;

		public void SetMessage(string message) => record.Message = message;

		public void SetCancelable(bool cancelable) => record.Cancelable = cancelable;

		public void SetView(View view) => record.View = view;

		public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler) => record.Buttons[whichButton] = (text, handler == null ? null : (Action<int>)(w => handler(this, new DialogClickEventArgs(w))));

		public bool IsShowing => DialogRecord.Open.Contains(record);

		public void Show() => DialogRecord.Add(record);

		public void Dismiss() => DialogRecord.Remove(record);

		public void Cancel() => Dismiss();

		public partial class Builder : Java.Lang.Object
		{
			readonly AlertDialog dialog;

			public Builder(Context context)
			{
				dialog = new AlertDialog(context);
			}

			public Builder(Context context, int themeResId) : this(context)
			{
			}

			DialogRecord R => dialog.record;

			public Builder SetTitle(string title)
			{
				R.Title = title;
				return this;
			}

			public Builder SetTitle(int resId) => SetTitle(dialog.context.GetString(resId));

			public Builder SetMessage(string message)
			{
				R.Message = message;
				return this;
			}

			public Builder SetMessage(int resId) => SetMessage(dialog.context.GetString(resId));

			public Builder SetCancelable(bool cancelable)
			{
				R.Cancelable = cancelable;
				return this;
			}

			public Builder SetView(View view)
			{
				R.View = view;
				return this;
			}

			public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(DialogRecord.Positive, text, handler);

			public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(DialogRecord.Negative, text, handler);

			public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(DialogRecord.Neutral, text, handler);

			public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler)
			{
				R.Items = items;
				R.ItemClicked = handler == null ? null : (Action<int>)(w => handler(dialog, new DialogClickEventArgs(w)));
				return this;
			}

			Builder Button(int which, string text, EventHandler<DialogClickEventArgs> handler)
			{
				dialog.SetButton(which, text, handler);
				return this;
			}

			public AlertDialog Create() => dialog;

			public AlertDialog Show()
			{
				dialog.Show();
				return dialog;
			}
		}
	}
}

namespace Android.App
{
	/// <summary>A dialog on the screen: what it shows and how to answer it. The launcher reads DialogRecord.Open (the top one is last).</summary>
	public sealed partial class DialogRecord
	{
		public const int Positive = -1;
		public const int Negative = -2;
		public const int Neutral = -3;

		static readonly List<DialogRecord> open = new List<DialogRecord>();

		/// <summary>The dialogs shown and not dismissed, oldest first.</summary>
		public static IReadOnlyList<DialogRecord> Open
		{
			get
			{
				lock (open)
					return open.ToList();
			}
		}

		public static DialogRecord Top => Open.LastOrDefault();

		internal static void Add(DialogRecord r)
		{
			lock (open)
				if (!open.Contains(r))
					open.Add(r);
		}

		internal static void Remove(DialogRecord r)
		{
			lock (open)
				open.Remove(r);
		}

		public string Title { get; set; }

		public string Message { get; set; }

		public string[] Items { get; set; }

		public bool Cancelable { get; set; } = true;

		public View View { get; set; }

		/// <summary>Button texts and handlers by DialogRecord.Positive / Negative / Neutral.</summary>
		public Dictionary<int, (string Text, Action<int> Handler)> Buttons { get; } = new Dictionary<int, (string, Action<int>)>();

		public Action<int> ItemClicked { get; set; }

		/// <summary>Closes the dialog (null for one that only its own callbacks close, like the HUD).</summary>
		public Action Dismiss { get; set; }

		/// <summary>What the back key runs on a cancelable dialog (else Dismiss).</summary>
		public Action Canceled { get; set; }

		/// <summary>A tap on a button (Positive, Negative, Neutral) or, for 0 and up, on an item; the dialog closes as Android closes it. Call on the main thread.</summary>
		public void Answer(int which)
		{
			if (which >= 0)
			{
				if (Items == null || which >= Items.Length)
					throw new ArgumentException("the dialog has no item " + which);
				ItemClicked?.Invoke(which);
			}
			else
			{
				(string Text, Action<int> Handler) b;
				if (!Buttons.TryGetValue(which, out b))
					throw new ArgumentException("the dialog has no such button");
				b.Handler?.Invoke(which);
			}
			Dismiss?.Invoke();
		}

		/// <summary>The back key: closes a cancelable dialog.</summary>
		public bool Cancel()
		{
			if (!Cancelable)
				return false;
			if (Canceled != null)
				Canceled();
			else
				Dismiss?.Invoke();
			return true;
		}

		public override string ToString()
		{
			var parts = new List<string>();
			if (Title != null) parts.Add("\"" + Title + "\"");
			if (Message != null) parts.Add("\"" + Message + "\"");
			if (Items != null) parts.Add("items [" + string.Join(", ", Items) + "]");
			foreach (var kv in Buttons.OrderBy(kv => -kv.Key))
				parts.Add((kv.Key == Positive ? "positive" : kv.Key == Negative ? "negative" : "neutral") + " \"" + kv.Value.Text + "\"");
			return "dialog: " + string.Join(" ", parts);
		}
	}
}
