// Stand-in for Android's PopupWindow on the screen: a shown popup's view joins its window's view tree (so the host finds and lists it) until dismissed.
using Android.App;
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
