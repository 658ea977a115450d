/*
 * Builds the dashboard's chat page: a ViewPager whose adapter serves a chat history fragment and a
 * contacts fragment in that order, tied to a TabLayout that takes each tab label from the adapter.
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
	/// <summary>
	/// The Chat page of the dashboard: the chat history and the contacts, as two tabs.
	/// </summary>
	public class HomeFragment : Android.Support.V4.App.Fragment
	{
		ChatHistoryFragment _ChatHistoryFragment;
		ContactsFragment _ContactsFragment;

		public HomeFragment()
		{

		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
										  Bundle savedInstanceState)
		{
			View view = inflater.Inflate(Resource.Layout.HomeFragView, container, false);

			ViewPager viewPager = view.FindViewById<ViewPager>(Resource.Id.homeViewPager);

			_ChatHistoryFragment = new ChatHistoryFragment();
			_ContactsFragment = new ContactsFragment();
			if (viewPager != null)
			{
				// The child fragment manager is used because these pages live inside this
				// fragment.
				viewPager.Adapter = new HomeViewPagerAdapter(ChildFragmentManager, new List<Android.Support.V4.App.Fragment> { _ChatHistoryFragment, _ContactsFragment });
			}
			TabLayout tabLayout = view.FindViewById<TabLayout>(Resource.Id.homeTabs);
			tabLayout.SetupWithViewPager(viewPager);

			return view;
		}

		public class HomeViewPagerAdapter : global::Android.Support.V4.App.FragmentStatePagerAdapter
		{
			List<Android.Support.V4.App.Fragment> _fragmentList;

			/// <summary>
			/// Titles match the fragment list by position, so this order must follow the list built
			/// in OnCreateView.
			/// </summary>
			public readonly string[] Content = new string[] { "Chats", "Contacts" };

			public HomeViewPagerAdapter(FragmentManager p0, List<Android.Support.V4.App.Fragment> fragments)
				: base(p0)
			{
				_fragmentList = fragments;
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
				// The modulo keeps any index inside the two titles, and the title is upper-cased,
				// e.g. "CHATS".
				return new String(Content[p0 % Content.Length].ToUpper());
			}
		}
	}
}
