// Stand-in for Android's PopupWindow on the screen (a shown popup's view joins its window's view tree until dismissed) and the host's finding of the shown view of an id (in an open dialog first).
using Android.App;
using Android.Content.Res;
using Android.Views;

namespace Android.Widget
{
	public partial class PopupWindow
	{
		ViewGroup shownIn;

		void Attach(View anchor)
		{
			var root = anchor;
			while (root?.Parent is View p)
				root = p;
			shownIn = root as ViewGroup ?? Host.Current?.content as ViewGroup;
			if (ContentView != null)
				shownIn?.AddView(ContentView);
		}

		void Detach()
		{
			if (ContentView != null)
				shownIn?.RemoveView(ContentView);
			shownIn = null;
		}
	}
}

namespace Android.App
{
	public static partial class Host
	{
		/// <summary>The shown view with this Resource.Id name (in a list, the row where it shows), or null.</summary>
		static View FindShown(string idName)
		{
			var id = Resources.App.IdOf("Id", idName);
			return OnMain(() => id == 0 ? null : OpenDialog?.content?.Find(v => v.Id == id && v.Shown) ?? Current?.content?.Find(v => v.Id == id && v.Shown) ?? TitleView(Current)?.Find(v => v.Id == id && v.Shown));
		}
	}
}
