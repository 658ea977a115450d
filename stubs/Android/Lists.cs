// Stand-in for Android.Widget lists: adapters, ListView/GridView asking their adapter for Count and GetView, item clicks, choice modes and filters.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	public interface IListAdapter
	{
		int Count { get; }
		long GetItemId(int position);
		View GetView(int position, View convertView, ViewGroup parent);
	}

	public interface ISpinnerAdapter : IListAdapter
	{
	}

	public abstract partial class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
	{
		internal event Action Changed;

		public abstract int Count { get; }

		public abstract long GetItemId(int position);

		public abstract View GetView(int position, View convertView, ViewGroup parent);

		/// <summary>
		/// Virtual with a null result here, unlike Android's BaseAdapter, where GetItem is
		/// abstract.
		/// </summary>
		public virtual Java.Lang.Object GetItem(int position) => null;

		public virtual bool IsEnabled(int position) => true;

		public virtual void NotifyDataSetChanged() => Changed?.Invoke();
	}

	public abstract partial class BaseAdapter<T> : BaseAdapter
	{
		public abstract T this[int position] { get; }
	}

	public partial class ArrayAdapter<T> : BaseAdapter<T>
	{
		readonly List<T> items;
		readonly Context context;

		public ArrayAdapter(Context context, int resource, IList<T> objects)
		{
			this.context = context;
			items = objects.ToList();
		}

		public ArrayAdapter(Context context, int resource, T[] objects) : this(context, resource, (IList<T>)objects)
		{
		}

		public override int Count => items.Count;

		public override T this[int position] => items[position];

		public override long GetItemId(int position) => position;

		/// <summary>
		/// A new TextView comes back for each row here, ignoring the layout resource and
		/// convertView, unlike Android, which inflates the resource or reuses convertView.
		/// </summary>
		public override View GetView(int position, View convertView, ViewGroup parent) => new TextView(context) { Text = items[position]?.ToString() };
	}

	public enum ChoiceMode
	{
		None = 0,
		Single = 1,
		Multiple = 2,
		MultipleModal = 3
	}

	public abstract partial class AdapterView : ViewGroup
	{
		protected AdapterView(Context context) : base(context)
		{
		}

		public partial class ItemClickEventArgs : EventArgs
		{
			public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
			{
				Parent = parent;
				View = view;
				Position = position;
				Id = id;
			}

			public AdapterView Parent { get; }
			public View View { get; }
			public int Position { get; }
			public long Id { get; }
		}

		public partial class ItemLongClickEventArgs : EventArgs
		{
			public ItemLongClickEventArgs(bool handled, AdapterView parent, View view, int position, long id)
			{
				Handled = handled;
				Parent = parent;
				View = view;
				Position = position;
				Id = id;
			}

			public bool Handled { get; set; }
			public AdapterView Parent { get; }
			public View View { get; }
			public int Position { get; }
			public long Id { get; }
		}
	}

	public abstract partial class AdapterView<T> : AdapterView where T : class, IListAdapter
	{
		T adapter;
		readonly List<View> rows = new List<View>();

		protected AdapterView(Context context) : base(context)
		{
		}

		public event EventHandler<ItemClickEventArgs> ItemClick;

		public event EventHandler<ItemLongClickEventArgs> ItemLongClick;

		public virtual T Adapter
		{
			get { return adapter; }
			set
			{
				if (adapter is BaseAdapter old)
					old.Changed -= Refresh;
				adapter = value;
				if (adapter is BaseAdapter b)
					b.Changed += Refresh;
				Refresh();
			}
		}

		public int Count => adapter?.Count ?? 0;

		/// <summary>
		/// Every row counts as on screen here, so these two span all positions and GetChildAt takes
		/// a position; in Android they cover only the visible rows.
		/// </summary>
		public int FirstVisiblePosition => 0;

		public int LastVisiblePosition => Count - 1;

		public View GetChildAt(int index) => index >= 0 && index < rows.Count ? rows[index] : null;

		/// <summary>Asks the adapter for every row again, as a list on screen does when its data changed.</summary>
		void Refresh()
		{
			var old = rows.ToList();
			rows.Clear();
			RemoveAllViews();
			for (int i = 0; i < Count; i++)
			{
				var row = adapter.GetView(i, i < old.Count ? old[i] : null, this);
				rows.Add(row);
				AddView(row);
			}
		}

		internal IReadOnlyList<View> Rows => rows;

		/// <summary>A tap on row position.</summary>
		public virtual bool PerformItemClick(int position)
		{
			var view = GetChildAt(position);
			// With no item click handler, the row view's own click runs here, unlike Android,
			// which returns false without clicking the row.
			if (ItemClick == null)
				return view?.PerformClick() ?? false;
			ItemClick(this, new ItemClickEventArgs(this, view, position, adapter.GetItemId(position)));
			return true;
		}

		internal virtual bool PerformItemLongClick(int position)
		{
			if (ItemLongClick == null)
				return false;
			var args = new ItemLongClickEventArgs(true, this, GetChildAt(position), position, adapter.GetItemId(position));
			ItemLongClick(this, args);
			return args.Handled;
		}
	}

	public abstract partial class AbsListView : AdapterView<IListAdapter>
	{
		readonly SortedSet<int> checkedItems = new SortedSet<int>();

		protected AbsListView(Context context) : base(context)
		{
		}

		public ChoiceMode ChoiceMode { get; set; }

		public void SetItemChecked(int position, bool value)
		{
			if (value)
			{
				if (ChoiceMode == ChoiceMode.Single)
					checkedItems.Clear();
				checkedItems.Add(position);
			}
			else
				checkedItems.Remove(position);
		}

		public bool IsItemChecked(int position) => checkedItems.Contains(position);

		public override bool PerformItemClick(int position)
		{
			if (ChoiceMode == ChoiceMode.Single || ChoiceMode == ChoiceMode.Multiple)
				SetItemChecked(position, !IsItemChecked(position));
			return base.PerformItemClick(position);
		}

		/// <summary>
		/// Nothing scrolls in this stub, unlike Android, which moves the list to the position.
		/// </summary>
		public void SetSelection(int position)
		{
		}
	}

	public partial class ListView : AbsListView
	{
		public ListView(Context context) : base(context)
		{
		}
	}

	public partial class GridView : AbsListView
	{
		public GridView(Context context) : base(context)
		{
		}
	}

}

namespace Android.Util
{
	public partial class SparseBooleanArray : Java.Lang.Object
	{
		readonly SortedDictionary<int, bool> map = new SortedDictionary<int, bool>();

		public void Put(int key, bool value) => map[key] = value;

		public void Delete(int key) => map.Remove(key);

		public bool Get(int key) => map.TryGetValue(key, out var v) && v;

		public int Size() => map.Count;

		public int KeyAt(int index) => map.Keys.ElementAt(index);

		public bool ValueAt(int index) => map.Values.ElementAt(index);
	}}

namespace Android.App
{
	using Android.Widget;

	public static partial class Host
	{
		static AdapterView<IListAdapter> List(string idName) => Find(idName) as AdapterView<IListAdapter> ?? throw new ArgumentException("no list '" + idName + "' on the screen");

		/// <summary>Taps row n of a list (or tab n of a tab row).</summary>
		public static void Item(string idName, int n)
		{
			if (Find(idName) is Android.Support.Design.Widget.TabLayout tabs)
			{
				OnMain(() => { tabs.GetTabAt(n).Select(); return 0; });
				WaitIdle();
				return;
			}
			if (Find(idName) is AutoCompleteTextView search)
			{
				OnMain(() => { search.PerformCompletion(n); return 0; });
				WaitIdle();
				return;
			}
			var list = List(idName);
			OnMain(() => list.PerformItemClick(n));
			WaitIdle();
		}

		/// <summary>Long-presses row n of a list.</summary>
		public static void LongItem(string idName, int n)
		{
			var list = List(idName);
			OnMain(() => list.PerformItemLongClick(n));
			WaitIdle();
		}
	}
}
