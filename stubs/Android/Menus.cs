// Stand-in for Android.Views menus: options menus from Resources/menu/*.xml, menu items, and the action mode (contextual action bar).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;

namespace Android.Views
{
	public interface IMenuItem
	{
		int ItemId { get; }
		int GroupId { get; }
		string TitleFormatted { get; }
		bool IsVisible { get; }
		IMenuItem SetVisible(bool visible);
		IMenuItem SetTitle(string title);
	}

	public interface IMenu
	{
		IMenuItem FindItem(int id);
		IMenuItem Add(int groupId, int itemId, int order, Java.Lang.ICharSequence title);
		IMenuItem Add(string title);
		void Clear();
		int Size();
		IMenuItem GetItem(int index);
	}

	sealed class MenuItem : IMenuItem
	{
		public int ItemId { get; set; }
		public int GroupId { get; set; }
		public string TitleFormatted { get; set; }
		public bool IsVisible { get; set; } = true;

		public IMenuItem SetVisible(bool visible)
		{
			IsVisible = visible;
			return this;
		}

		public IMenuItem SetTitle(string title)
		{
			TitleFormatted = title;
			return this;
		}
	}

	sealed class Menu : IMenu
	{
		internal readonly List<MenuItem> Items = new List<MenuItem>();

		public IMenuItem FindItem(int id) => Items.FirstOrDefault(i => i.ItemId == id);

		/// <summary>
		/// The order argument is ignored, so items stay in the order they were added; Android sorts
		/// menu items by their order.
		/// </summary>
		public IMenuItem Add(int groupId, int itemId, int order, Java.Lang.ICharSequence title)
		{
			var item = new MenuItem { GroupId = groupId, ItemId = itemId, TitleFormatted = title?.ToString() };
			Items.Add(item);
			return item;
		}

		public IMenuItem Add(string title) => Add(0, 0, 0, new Java.Lang.String(title));

		public void Clear() => Items.Clear();

		public int Size() => Items.Count;

		public IMenuItem GetItem(int index) => Items[index];
	}

	public partial class MenuInflater : Java.Lang.Object
	{
		public void Inflate(int menuRes, IMenu menu)
		{
			var res = Resources.App;
			// Only id, title and visible are read, groups all become 0, and Descendants flattens
			// any submenu's items into this menu; Android keeps groups, order and submenus.
			foreach (var e in res.LoadXml("menu", "Menu", menuRes).Descendants("item"))
			{
				var id = (string)e.Attribute(Resources.AndroidNs + "id");
				var item = (MenuItem)menu.Add(0, id == null ? 0 : res.IdOf("Id", id.Substring(id.IndexOf('/') + 1)), 0, new Java.Lang.String(res.Text((string)e.Attribute(Resources.AndroidNs + "title")) ?? ""));
				item.IsVisible = (string)e.Attribute(Resources.AndroidNs + "visible") != "false";
			}
		}
	}

	public partial class ActionMode : Java.Lang.Object
	{
		internal readonly ICallback Callback;
		internal readonly Menu menu = new Menu();

		internal ActionMode(ICallback callback)
		{
			Callback = callback;
		}

		public interface ICallback
		{
			bool OnActionItemClicked(ActionMode mode, IMenuItem item);
			bool OnCreateActionMode(ActionMode mode, IMenu menu);
			void OnDestroyActionMode(ActionMode mode);
			bool OnPrepareActionMode(ActionMode mode, IMenu menu);
		}

		public MenuInflater MenuInflater => new MenuInflater();

		public string Title { get; set; }

		public void Invalidate() => Callback.OnPrepareActionMode(this, menu);

		public void Finish() => Android.App.Host.FinishActionMode(this);
	}
}

namespace Android.App
{
	using Android.Views;

	public partial class Activity
	{
		internal IMenu optionsMenu;
		internal ActionMode actionMode;

		public virtual MenuInflater MenuInflater => new MenuInflater();

		public virtual bool OnCreateOptionsMenu(IMenu menu) => true;

		public virtual bool OnPrepareOptionsMenu(IMenu menu) => true;

		public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

		/// <summary>
		/// The menu is rebuilt at once here through OnCreateOptionsMenu and OnPrepareOptionsMenu,
		/// while Android only marks it invalid and rebuilds it later.
		/// </summary>
		public void InvalidateOptionsMenu() => Host.CreateOptionsMenu(this);

		public ActionMode StartActionMode(ActionMode.ICallback callback) => Host.StartActionMode(this, callback);
	}

	public static partial class Host
	{
		internal static void CreateOptionsMenu(Activity activity)
		{
			var menu = new Menu();
			activity.optionsMenu = activity.OnCreateOptionsMenu(menu) && activity.OnPrepareOptionsMenu(menu) ? menu : null;
		}

		internal static ActionMode StartActionMode(Activity activity, ActionMode.ICallback callback)
		{
			if (activity.actionMode != null)
				FinishActionMode(activity.actionMode);
			var mode = new ActionMode(callback);
			if (!callback.OnCreateActionMode(mode, mode.menu))
				return null;
			callback.OnPrepareActionMode(mode, mode.menu);
			activity.actionMode = mode;
			return mode;
		}

		internal static void FinishActionMode(ActionMode mode)
		{
			var top = stack.FirstOrDefault(a => a.actionMode == mode);
			if (top == null)
				return;
			top.actionMode = null;
			mode.Callback.OnDestroyActionMode(mode);
		}

		/// <summary>Picks a menu item by its Resource.Id name: from the action mode's menu when one is open, else from the options menu.</summary>
		public static void Menu(string idName)
		{
			// an item the code added without a resource id goes by its number
			var id = int.TryParse(idName, out var number) ? number : Resources.App.IdOf("Id", idName);
			OnMain(() =>
			{
				var top = Current ?? throw new InvalidOperationException("no screen");
				var menu = (Menu)(top.actionMode?.menu ?? top.optionsMenu);
				var item = menu?.Items.FirstOrDefault(i => i.ItemId == id && i.IsVisible) ?? (idName == "home" ? new MenuItem { ItemId = Android.Resource.Id.Home } : null) ?? throw new ArgumentException("no menu item '" + idName + "'");
				if (top.actionMode != null)
					top.actionMode.Callback.OnActionItemClicked(top.actionMode, item);
				else
					top.OnOptionsItemSelected(item);
				return 0;
			});
			WaitIdle();
		}

		static IEnumerable<string> DescribeMenus(Activity top)
		{
			var menu = (Menu)(top.actionMode?.menu ?? top.optionsMenu);
			if (menu == null)
				yield break;
			var items = menu.Items.Where(i => i.IsVisible).Select(i => (Resources.App.NameOf("Id", i.ItemId) ?? i.ItemId.ToString()) + " \"" + i.TitleFormatted + "\"").ToList();
			if (items.Count > 0)
				yield return (top.actionMode != null ? "  action mode: " : "  menu: ") + string.Join(", ", items);
		}
	}
}
