// Stand-in for Android.Support.V7.App (appcompat v7): the activity's ActionBar (SupportActionBar, SetSupportActionBar) and the AlertDialog type.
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

		/// <summary>Back first pops the fragment back stack, as FragmentActivity does; with nothing to pop, the activity finishes.</summary>
		public override void OnBackPressed()
		{
			if (!SupportFragmentManager.PopBackStackImmediate())
				base.OnBackPressed();
		}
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

		/// <summary>
		/// Ignored in this stub; Android sets the background of the stacked bar.
		/// </summary>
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

	/// <summary>The support library's alert dialog; the app only declares a field of it.</summary>
	public partial class AlertDialog : Android.App.Dialog
	{
		public AlertDialog(Context context) : base(context)
		{
		}
	}
}
