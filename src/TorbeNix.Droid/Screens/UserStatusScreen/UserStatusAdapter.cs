/*
 * Feeds status rows from the shared database access object into an Android list, drawing each
 * message in an emoji-capable text view. Selection is tracked by list position in a sparse boolean
 * array, and each change to it calls NotifyDataSetChanged so GetView repaints selected rows
 * highlighted and the others transparent.
 */
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using com.welnevex.emojicon;

namespace TorbeNix.Droid
{
	public class UserStatusAdapter : BaseAdapter<UserStatus>
	{
		private List<UserStatus> _status;
		private Android.App.Activity context;
		SparseBooleanArray selectedItemIds;

		public UserStatusAdapter(Android.App.Activity context)
		{
			this.context = context;
			this._status = SMDatabase.DataAccess.GetStatusList();

			this.selectedItemIds = new SparseBooleanArray();
		}

		public override long GetItemId(int position)
		{
			return position;
		}

		public override UserStatus this[int position]
		{
			get { return _status[position]; }
		}

		public override int Count
		{
			get { return _status.Count; }
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			View view = convertView;
			// Recycled rows keep their old background, so both branches below must set it.
			if (view == null)
			{ // no view to re-use, create new
				view = context.LayoutInflater.Inflate(Resource.Layout.ListItemUserStatus, null);
			}
			EmojiconTextView emtvStatus = view.FindViewById<EmojiconTextView>(Resource.Id.emtvStatus);

			emtvStatus.Text = _status[position].StatusMsg;
			if (selectedItemIds.Get(position))
			{
				view.SetBackgroundColor(Android.Graphics.Color.ParseColor("#9EC0FF"));
			}
			else
			{
				view.SetBackgroundColor(Android.Graphics.Color.Transparent);
			}
			return view;
		}

		public void RefreshStatusList()
		{
			context.RunOnUiThread(() =>
			{
				// Swapping the list on the UI thread keeps it from changing while the list view
				// reads Count or items.
				this._status = SMDatabase.DataAccess.GetStatusList();
				NotifyDataSetChanged();
			});
		}

		public void ToggleSelection(int position)
		{
			SelectView(position, !selectedItemIds.Get(position));
		}

		public void SelectView(int position, bool value)
		{
			if (value)
				selectedItemIds.Put(position, value);
			else
				selectedItemIds.Delete(position);
			NotifyDataSetChanged();
		}

		public int GetSelectedCount()
		{
			return selectedItemIds.Size();
		}

		public void RemoveSelection()
		{
			// Replaces the array rather than clearing it, so an array obtained earlier from
			// GetSelectedIds keeps its old entries.
			selectedItemIds = new SparseBooleanArray();
			NotifyDataSetChanged();
		}

		public SparseBooleanArray GetSelectedIds()
		{
			return selectedItemIds;
		}
	}
}
