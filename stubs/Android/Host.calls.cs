// Stand-in for the phone's home button and recent-apps switch, and for the touch events of a tap on a view with a touch listener.
using System.Linq;
using Android.Content;
using Android.Views;

namespace Android.App
{
	public static partial class Host
	{
		/// <summary>The home button: the home screen comes up and the app's screen goes to the background.</summary>
		public static void Home()
		{
			Application.Context.StartActivity(new Intent(Intent.ActionMain).AddCategory(Intent.CategoryHome).SetFlags(ActivityFlags.NewTask));
			WaitIdle();
		}

		/// <summary>Taps tab n of a TabLayout.</summary>
		public static void Tab(string idName, int n)
		{
			var tabs = Find(idName) as Android.Support.Design.Widget.TabLayout ?? throw new System.ArgumentException("no tabs '" + idName + "' on the screen");
			OnMain(() =>
			{
				(tabs.GetTabAt(n) ?? throw new System.ArgumentException("no tab " + n)).Select();
				return 0;
			});
			WaitIdle();
		}

		/// <summary>The app picked from the recent apps: the screen it left on top comes back; when back closed its last screen, it starts afresh.</summary>
		public static void Return()
		{
			var top = OnMain(() => stack.LastOrDefault(a => !a.IsFinishing));
			if (top == null)
			{
				Launch();
				return;
			}
			OnMain(() =>
			{
				inBackground = false;
				if (!top.resumed)
				{
					top.Restart();
					top.Start();
					top.resumed = true;
					top.Resume();
				}
				return 0;
			});
			WaitIdle();
		}
	}
}

namespace Android.Views
{
	public partial class View
	{
		IOnTouchListener touchListener;

		/// <summary>A finger down and up on the view; true when its touch listener took them (then there is no click).</summary>
		internal bool Touch()
		{
			if (touchListener == null || !Enabled)
				return false;
			touchListener.OnTouch(this, new MotionEvent { Action = MotionEventActions.Down });
			return touchListener.OnTouch(this, new MotionEvent { Action = MotionEventActions.Up });
		}
	}
}
