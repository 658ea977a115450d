// Stand-in for Android.Support.V7.App (appcompat v7): the activity's ActionBar (SupportActionBar, SetSupportActionBar) and AlertDialog with its Builder, shown through the host's dialogs.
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

	/// <summary>appcompat's AlertDialog: a Dialog of the host (Host.OpenDialog shows and answers it); items are answered by their index ("0", "1"...).</summary>
	public partial class AlertDialog : Android.App.Dialog
	{
		readonly Dictionary<string, (string text, EventHandler<DialogClickEventArgs> handler)> buttons = new Dictionary<string, (string, EventHandler<DialogClickEventArgs>)>();
		string message;
		string[] items;
		EventHandler<DialogClickEventArgs> itemClicked;

		protected internal AlertDialog(Context context) : base(context)
		{
		}

		public void SetMessage(string message) => this.message = message;

		public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler) => buttons[whichButton == -1 ? "positive" : whichButton == -2 ? "negative" : "neutral"] = (text, handler);

		internal override string Describe() => base.Describe() + (message != null ? " \"" + message + "\"" : "")
			+ (items != null ? " items [" + string.Join(", ", items) + "]" : "") + string.Concat(buttons.Select(b => " [" + b.Key + ": " + b.Value.text + "]"));

		internal override bool Answer(string which)
		{
			int item;
			if (items != null && int.TryParse(which, out item) && item >= 0 && item < items.Length)
			{
				Dismiss();
				itemClicked?.Invoke(this, new DialogClickEventArgs(item));
				return true;
			}
			(string text, EventHandler<DialogClickEventArgs> handler) button;
			if (!buttons.TryGetValue(which, out button))
				return false;
			Dismiss();
			button.handler?.Invoke(this, new DialogClickEventArgs(which == "positive" ? -1 : which == "negative" ? -2 : -3));
			return true;
		}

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

			public Builder SetTitle(string title)
			{
				dialog.SetTitle(title);
				return this;
			}

			public Builder SetMessage(string message)
			{
				dialog.message = message;
				return this;
			}

			public Builder SetCancelable(bool cancelable)
			{
				dialog.SetCancelable(cancelable);
				return this;
			}

			public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(-1, text, handler);

			public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(-2, text, handler);

			public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(-3, text, handler);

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
