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
			for (var p = Math.Max(0, current - 1); p <= Math.Min(count - 1, current + 1); p++)
				if (!items.ContainsKey(p))
					items[p] = adapter.InstantiateItem(this, p);
		}

		Android.Views.View CurrentView
		{
			get
			{
				Java.Lang.Object item;
				if (adapter == null || !items.TryGetValue(current, out item))
					return null;
				for (var i = 0; i < ChildCount; i++)
					if (adapter.IsViewFromObject(GetChildAt(i), item))
						return GetChildAt(i);
				return null;
			}
		}

		internal override Android.Views.View Find(Func<Android.Views.View, bool> match) => match(this) ? this : CurrentView?.Find(match);

		internal override IEnumerable<Android.Views.View> All() => new Android.Views.View[] { this }.Concat(CurrentView?.All() ?? Enumerable.Empty<Android.Views.View>());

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
	/// <summary>A layout whose children with layout_gravity start/end are drawers: off the screen until opened.</summary>
	public partial class DrawerLayout : ViewGroup
	{
		readonly List<int> drawerIndexes = new List<int>();
		bool open;

		public DrawerLayout(Context context) : base(context)
		{
		}

		public bool IsDrawerOpen(int gravity) => open;

		public void OpenDrawer(int gravity) => open = true;

		public void CloseDrawer(int gravity) => open = false;

		public void CloseDrawers() => open = false;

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

		/// <summary>What the screen shows: the drawers only while open (FindViewById still finds their views).</summary>
		internal override IEnumerable<Android.Views.View> All()
		{
			yield return this;
			for (var i = 0; i < ChildCount; i++)
				if (open || !drawerIndexes.Contains(i))
					foreach (var v in GetChildAt(i).All())
						yield return v;
		}

		internal override string Describe() => open ? "drawer open" : null;
	}
}
