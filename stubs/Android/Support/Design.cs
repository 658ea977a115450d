// Stand-in for Android.Support.Design.Widget (design support library): TabLayout with its tabs, NavigationView with its header layout.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Views;

namespace Android.Support.Design.Widget
{
	/// <summary>A row of tabs; a tap on one (Tab.Select) raises TabSelected, or TabReselected for the selected one.</summary>
	public partial class TabLayout : Android.Widget.FrameLayout
	{
		internal static readonly XNamespace AppNs = "http://schemas.android.com/apk/res-auto";
		readonly List<Tab> tabs = new List<Tab>();
		Tab selected;
		Android.Support.V4.View.ViewPager pager;

		public TabLayout(Context context) : base(context)
		{
		}

		public event EventHandler<TabSelectedEventArgs> TabSelected;

		public event EventHandler<TabReselectedEventArgs> TabReselected;

		public event EventHandler<TabUnselectedEventArgs> TabUnselected;

		public int SelectedTabPosition => selected?.Position ?? -1;

		public Tab NewTab() => new Tab(this);

		public void AddTab(Tab tab) => AddTab(tab, tabs.Count == 0);

		public void AddTab(Tab tab, bool setSelected)
		{
			tabs.Add(tab);
			if (setSelected)
				SelectTab(tab);
		}

		public void RemoveAllTabs()
		{
			tabs.Clear();
			selected = null;
		}

		public Tab GetTabAt(int index) => index >= 0 && index < tabs.Count ? tabs[index] : null;

		/// <summary>Makes a tab for each page of the pager (titled by the adapter) and keeps tab and page in step.</summary>
		public void SetupWithViewPager(Android.Support.V4.View.ViewPager viewPager)
		{
			if (pager != null)
				pager.PageSelected -= Pager_PageSelected;
			pager = viewPager;
			RemoveAllTabs();
			if (pager == null)
				return;
			// The tabs are built once here from the adapter; Android also rebuilds them when the
			// adapter's data set changes.
			var adapter = pager.Adapter;
			if (adapter != null)
				for (var i = 0; i < adapter.Count; i++)
					AddTab(NewTab().SetText(adapter.GetPageTitle(i)), i == pager.CurrentItem);
			pager.PageSelected += Pager_PageSelected;
		}

		void Pager_PageSelected(object sender, Android.Support.V4.View.ViewPager.PageSelectedEventArgs e)
		{
			if (SelectedTabPosition != e.Position)
				GetTabAt(e.Position)?.Select();
		}

		internal void SelectTab(Tab tab)
		{
			if (tab == selected)
			{
				if (tab != null)
					TabReselected?.Invoke(this, new TabReselectedEventArgs(tab));
				return;
			}
			var old = selected;
			selected = tab;
			if (old != null)
				TabUnselected?.Invoke(this, new TabUnselectedEventArgs(old));
			if (pager != null && tab != null)
				pager.CurrentItem = tab.Position;
			if (tab != null)
				TabSelected?.Invoke(this, new TabSelectedEventArgs(tab));
		}

		internal override string Describe() => string.Join(" ", tabs.Select(t => (t == selected ? "[" : "") + t.Label + (t == selected ? "]" : "")));

		public sealed partial class Tab : Java.Lang.Object
		{
			readonly TabLayout parent;

			internal Tab(TabLayout parent)
			{
				this.parent = parent;
			}

			public int Position => parent.tabs.IndexOf(this);

			public string Text { get; private set; }

			public int Icon { get; private set; }

			public Java.Lang.Object Tag { get; private set; }

			public Tab SetText(string text)
			{
				Text = text;
				return this;
			}

			public Tab SetIcon(int resId)
			{
				Icon = resId;
				return this;
			}

			public Tab SetTag(Java.Lang.Object tag)
			{
				Tag = tag;
				return this;
			}

			/// <summary>A tap on the tab.</summary>
			public void Select() => parent.SelectTab(this);

			internal string Label => Text ?? Tag?.ToString() ?? "tab" + Position;
		}

		public partial class TabSelectedEventArgs : EventArgs
		{
			public TabSelectedEventArgs(Tab tab)
			{
				Tab = tab;
			}

			public Tab Tab { get; }
		}

		public partial class TabReselectedEventArgs : EventArgs
		{
			public TabReselectedEventArgs(Tab tab)
			{
				Tab = tab;
			}

			public Tab Tab { get; }
		}

		public partial class TabUnselectedEventArgs : EventArgs
		{
			public TabUnselectedEventArgs(Tab tab)
			{
				Tab = tab;
			}

			public Tab Tab { get; }
		}
	}

	/// <summary>The drawer's panel: its app:headerLayout is inflated as its first child.</summary>
	public partial class NavigationView : Android.Widget.FrameLayout
	{
		public NavigationView(Context context) : base(context)
		{
		}

		public event EventHandler<NavigationItemSelectedEventArgs> NavigationItemSelected;

		View header;

		internal override void Apply(XElement e, Resources res)
		{
			base.Apply(e, res);
			// Only app:headerLayout is read, and the app:menu items that Android inflates into the
			// panel are not, so this panel has no menu items and NavigationItemSelected is never
			// raised.
			var layout = (string)e.Attribute(TabLayout.AppNs + "headerLayout");
			if (layout != null && layout.StartsWith("@layout/"))
			{
				header = LayoutInflater.From(Context).Inflate(res.IdOf("Layout", layout.Substring("@layout/".Length)), null);
				AddView(header);
			}
		}

		public partial class NavigationItemSelectedEventArgs : EventArgs
		{
			public bool Handled { get; set; }
		}
	}
}
