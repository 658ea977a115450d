// Stand-in for the window's title bar: the action bar's custom view is part of the screen (shown, found by id).
using Android.Views;

namespace Android.App
{
	public static partial class Host
	{
		/// <summary>The custom title view the activity's action bar (support or framework) shows, or null.</summary>
		static View TitleView(Activity a) => (a as Android.Support.V7.App.AppCompatActivity)?.SupportActionBar.ShownCustomView ?? a?.ActionBar.ShownCustomView;
	}
}
