/*
 * Shows the contacts through ContactsAdapter and switches between the list and a "no contacts"
 * text whenever SMDatabase raises ContactsChanged. A tap opens ConversationActivity for that
 * contact, unless a selection is active, in which case it toggles the row like a long press. The
 * first selected row starts an action mode whose title counts the selection. Its new-broadcast
 * item copies the selected user names into the static list and opens BroadcastTitle.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace TorbeNix.Droid
{
	/// <summary>
	/// The contacts tab: tap a contact to chat; long press selects contacts for a new broadcast list.
	/// </summary>
	public class ContactsFragment : Android.Support.V4.App.Fragment, ActionMode.ICallback
	{
		/// <summary>The contacts picked here for a new broadcast (BroadcastTitle and the conversation clear it).</summary>
		public static List<string> broadcastselectednames;

		ContactsAdapter m_Adapter;
		ListView contactslist;
		TextView tvnocontacts;
		ActionMode _actionMode;

		public ContactsFragment()
		{
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate(Resource.Layout.ContactsFragView, container, false);
			tvnocontacts = view.FindViewById<TextView>(Resource.Id.tvnocontacts);
			contactslist = view.FindViewById<ListView>(Resource.Id.ContactsList);

			m_Adapter = new ContactsAdapter(this.Activity, true, false, false);
			contactslist.Adapter = m_Adapter;
			ShowEmptyState();

			// The handler is removed again in OnDestroyView, so a destroyed view gets no more
			// updates.
			SMDatabase.DataAccess.ContactsChanged += DataAccess_ContactsChanged;
			contactslist.ItemClick += Contactslist_ItemClick;
			contactslist.ItemLongClick += Contactslist_ItemLongClick;
			return view;
		}

		public override void OnDestroyView()
		{
			SMDatabase.DataAccess.ContactsChanged -= DataAccess_ContactsChanged;
			m_Adapter.Dispose();
			base.OnDestroyView();
		}

		void DataAccess_ContactsChanged()
		{
			// Activity is null once the fragment is detached; otherwise RunOnUiThread moves the
			// view update onto the UI thread.
			if (this.Activity != null)
				this.Activity.RunOnUiThread(ShowEmptyState);
		}

		void ShowEmptyState()
		{
			bool empty = m_Adapter.Count == 0;
			tvnocontacts.Visibility = empty ? ViewStates.Visible : ViewStates.Gone;
			contactslist.Visibility = empty ? ViewStates.Gone : ViewStates.Visible;
		}

		void Contactslist_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
		{
			if (_actionMode != null)
			{
				OnListItemSelect(e.Position);
				return;
			}
			var conversationActivity = new Intent(this.Activity, typeof(ConversationActivity));
			conversationActivity.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
			conversationActivity.PutExtra("ViewOpenedFrom", "ContactsFragment");
			conversationActivity.PutExtra("ConversationContact", m_Adapter[e.Position].Username);
			StartActivity(conversationActivity);
		}

		void Contactslist_ItemLongClick(object sender, AdapterView.ItemLongClickEventArgs e)
		{
			OnListItemSelect(e.Position);
		}

		void OnListItemSelect(int position)
		{
			m_Adapter.ToggleSelection(position);
			bool hasCheckedItems = m_Adapter.GetSelectedCount() > 0;

			// The first selected row starts the action mode and emptying the selection finishes
			// it; OnDestroyActionMode then sets _actionMode back to null.
			if (hasCheckedItems && _actionMode == null)
				_actionMode = this.Activity.StartActionMode(this);
			else if (!hasCheckedItems && _actionMode != null)
				_actionMode.Finish();

			if (_actionMode != null)
				_actionMode.Title = m_Adapter.GetSelectedCount().ToString();
		}

		public bool OnActionItemClicked(ActionMode mode, IMenuItem item)
		{
			if (item.ItemId != Resource.Id.action_newbroadcast)
				return false;
			var selected = m_Adapter.GetSelectedIds();
			broadcastselectednames = new List<string>();
			// Keys are list positions and only entries still true are taken; each key indexes the
			// adapter to fetch the user name.
			for (int i = 0; i < selected.Size(); i++)
			{
				if (selected.ValueAt(i))
					broadcastselectednames.Add(m_Adapter[selected.KeyAt(i)].Username);
			}
			// The same list instance is also given to ContactsAdapter.
			ContactsAdapter._broadcastselectednames = broadcastselectednames;
			// Finishing before BroadcastTitle starts clears the selection through
			// OnDestroyActionMode.
			mode.Finish();
			var intent = new Intent(this.Activity, typeof(BroadcastTitle));
			StartActivity(intent);
			return true;
		}

		public bool OnCreateActionMode(ActionMode mode, IMenu menu)
		{
			mode.MenuInflater.Inflate(Resource.Menu.contacts_selection_menu, menu);
			return true;
		}

		public void OnDestroyActionMode(ActionMode mode)
		{
			m_Adapter.RemoveSelection();
			_actionMode = null;
		}

		public bool OnPrepareActionMode(ActionMode mode, IMenu menu)
		{
			// Returning false tells the framework the menu was not changed.
			return false;
		}
	}
}
