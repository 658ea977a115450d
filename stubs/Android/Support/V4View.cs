// Stand-in for Android.Support.V4.View and .Widget (support library v4): ViewPager with its PagerAdapter, GravityCompat, DrawerLayout.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Views;

namespace Android.Support.V4.View
{
	public static partial class GravityCompat
	{
		public const int Start = 8388611;
		public const int End = 8388613;
	}

	public abstract partial class PagerAdapter : Java.Lang.Object
	{
		public abstract int Count { get; }

		public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position) => null;

		public string GetPageTitle(int position) => GetPageTitleFormatted(position)?.ToString();

		public abstract Java.Lang.Object InstantiateItem(ViewGroup container, int position);

		public abstract void DestroyItem(ViewGroup container, int position, Java.Lang.Object item);

		public abstract bool IsViewFromObject(Android.Views.View view, Java.Lang.Object @object);
	}

	/// <summary>Pages from an adapter; the current page and its neighbours are made, only the current one is on the screen.</summary>
	public partial class ViewPager : ViewGroup
	{
		readonly Dictionary<int, Java.Lang.Object> items = new Dictionary<int, Java.Lang.Object>();
		PagerAdapter adapter;
		int current;

		public ViewPager(Context context) : base(context)
		{
		}

		public event EventHandler<PageSelectedEventArgs> PageSelected;

		public PagerAdapter Adapter
		{
			get { return adapter; }
			set
			{
				if (adapter != null)
					foreach (var kv in items.ToArray())
						adapter.DestroyItem(this, kv.Key, kv.Value);
				items.Clear();
				adapter = value;
				current = 0;
				Populate();
			}
		}

		public int CurrentItem
		{
			get { return current; }
			set { SetCurrentItem(value, false); }
		}

		/// <summary>
		/// smoothScroll is ignored, so the page always changes at once, where Android's ViewPager
		/// scrolls to it when smoothScroll is true.
		/// </summary>
		public void SetCurrentItem(int item, bool smoothScroll)
		{
			if (adapter == null || adapter.Count == 0)
				return;
			item = Math.Max(0, Math.Min(item, adapter.Count - 1));
			if (item == current)
				return;
			current = item;
			Populate();
			PageSelected?.Invoke(this, new PageSelectedEventArgs(item));
		}

		void Populate()
		{
			if (adapter == null)
				return;
			var count = adapter.Count;
			foreach (var kv in items.Where(kv => Math.Abs(kv.Key - current) > 1 || kv.Key >= count).ToArray())
			{
				adapter.DestroyItem(this, kv.Key, kv.Value);
				items.Remove(kv.Key);
			}
			pageViews.RemoveAll(v => !items.Values.Any(i => adapter.IsViewFromObject(v, i)));
			for (var p = Math.Max(0, current - 1); p <= Math.Min(count - 1, current + 1); p++)
				if (!items.ContainsKey(p))
					items[p] = adapter.InstantiateItem(this, p);
			ShowCurrent();
		}

		readonly List<Android.Views.View> pageViews = new List<Android.Views.View>();

		/// <summary>Page views come here (a fragment's view, or the adapter's own); only the current page stays a child, so only it is on the screen.</summary>
		public override void AddView(Android.Views.View child)
		{
			if (!pageViews.Contains(child))
				pageViews.Add(child);
			ShowCurrent();
		}

		public override void RemoveView(Android.Views.View child)
		{
			pageViews.Remove(child);
			base.RemoveView(child);
		}

		void ShowCurrent()
		{
			Java.Lang.Object item;
			var view = adapter != null && items.TryGetValue(current, out item) ? pageViews.FirstOrDefault(v => adapter.IsViewFromObject(v, item)) : null;
			if (view == null && pageViews.Count > 0 && adapter != null && !items.ContainsKey(current))
				view = pageViews.Last();
			if (ChildCount == 1 && GetChildAt(0) == view)
				return;
			base.RemoveAllViews();
			if (view != null)
				base.AddView(view);
		}

		internal override string Describe() => adapter == null ? null : "page " + (current + 1) + "/" + adapter.Count + (adapter.GetPageTitle(current) is string t ? " \"" + t + "\"" : "");

		public partial class PageSelectedEventArgs : EventArgs
		{
			public PageSelectedEventArgs(int position)
			{
				Position = position;
			}

			public int Position { get; }
		}
	}
}

namespace Android.Support.V4.Widget
{
	/// <summary>A layout whose children with layout_gravity start/end are drawers: invisible until opened, as Android hides a closed drawer.</summary>
	public partial class DrawerLayout : ViewGroup
	{
		readonly List<int> drawerIndexes = new List<int>();
		readonly List<Android.Views.View> drawers = new List<Android.Views.View>();
		int added;
		bool open;

		public DrawerLayout(Context context) : base(context)
		{
		}

		/// <summary>
		/// gravity is ignored, so every drawer found in the layout becomes visible, where Android's
		/// DrawerLayout opens only the drawer with that gravity.
		/// </summary>
		public void OpenDrawer(int gravity) => Set(true);

		public void CloseDrawers() => Set(false);

		void Set(bool value)
		{
			open = value;
			foreach (var d in drawers)
				d.Visibility = open ? ViewStates.Visible : ViewStates.Invisible;
		}

		public override void AddView(Android.Views.View child)
		{
			base.AddView(child);
			if (drawerIndexes.Contains(added++))
			{
				drawers.Add(child);
				child.Visibility = open ? ViewStates.Visible : ViewStates.Invisible;
			}
		}

		internal override void Apply(XElement e, Resources res)
		{
			base.Apply(e, res);
			var i = 0;
			foreach (var child in e.Elements())
			{
				var gravity = (string)child.Attribute(Resources.AndroidNs + "layout_gravity") ?? "";
				if (gravity.Contains("start") || gravity.Contains("left") || gravity.Contains("end") || gravity.Contains("right"))
					drawerIndexes.Add(i);
				i++;
			}
		}

		internal override string Describe() => open ? "drawer open" : null;
	}
}
