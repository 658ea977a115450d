/*
 * Builds a two-tab screen. OnCreateView inflates the layout, creates one FileTransferFragment and
 * one FilesTransferRecent, and passes them in that order to the nested FragmentStatePagerAdapter
 * on the ViewPager. It then binds the TabLayout to the pager, so tab titles come from the adapter.
 * The adapter is given ChildFragmentManager, so the pages live under this fragment. List order
 * must match the order of the adapter's Content and Icons arrays.
 */
using System.Collections.Generic;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Views;
using Java.Lang;

namespace TorbeNix.Droid
{
	public class FileHomeFragment : Android.Support.V4.App.Fragment
	{
		FileTransferFragment _FilesFragments;
		FilesTransferRecent _RecentFileFragments;

		public FileHomeFragment()
		{
		
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
										  Bundle savedInstanceState)
		{

			View view = inflater.Inflate(Resource.Layout.TransferFileHomePage, container, false);

			ViewPager viewPager = view.FindViewById<ViewPager>(Resource.Id.viewPager);

			// Both page fragments are created again on every OnCreateView. They must exist before
			// SetupViewPager runs, because GetFragments reads these fields.
			_FilesFragments = new FileTransferFragment();
			_RecentFileFragments = new FilesTransferRecent();
			if (viewPager != null)
			{
				SetupViewPager(viewPager);
			}
			TabLayout tabLayout = view.FindViewById<TabLayout>(Resource.Id.tabs);
			tabLayout.SetupWithViewPager(viewPager);

			return view;
		}

		void SetupViewPager(ViewPager viewPager)
		{

			var fragments = GetFragments();
			var adapter = new TabViewPagerAdapter(ChildFragmentManager, fragments);

			viewPager.Adapter = adapter;
		}

		List<Android.Support.V4.App.Fragment> GetFragments()
		{
			List<Android.Support.V4.App.Fragment> fragments = new List<Android.Support.V4.App.Fragment>();

			fragments.Add(_FilesFragments);
			fragments.Add(_RecentFileFragments);

			return fragments;
		}

		/// <summary>
		/// The page count comes from the fragment list, but titles come from the fixed Content
		/// array indexed modulo its length. A third page at position 2 would get 2 % 2 = 0, the
		/// title "USER FILES".
		/// </summary>
		public class TabViewPagerAdapter : global::Android.Support.V4.App.FragmentStatePagerAdapter
		{
			List<Android.Support.V4.App.Fragment> _fragmentList = new List<Android.Support.V4.App.Fragment>();

			public readonly string[] Content = new string[] { "User Files", "Recent" };
			public readonly int[] Icons = new int[] { Resource.Drawable.file_user_tab, Resource.Drawable.file_recent_tab }; 

			public TabViewPagerAdapter(FragmentManager p0, List<Android.Support.V4.App.Fragment> fragments)
				: base(p0)
			{
				_fragmentList = fragments;
			}

			/// <summary>
			/// Icons is indexed directly with no wrap-around, so only indexes 0 and 1 are valid;
			/// any other index throws.
			/// </summary>
			public int GetIconResId(int index)
			{
				return Icons[index];
			}

			public override int Count
			{
				get
				{
					return _fragmentList.Count;
				}
			}

			public override Android.Support.V4.App.Fragment GetItem(int p0)
			{
				return _fragmentList[p0];
			}


			public override ICharSequence GetPageTitleFormatted(int p0)
			{
				// The title is upper-cased and wrapped as a Java string for the tab, so "Recent"
				// shows as "RECENT".
				return new String(Content[p0 % Content.Length].ToUpper());
			}
		}

	}
}
