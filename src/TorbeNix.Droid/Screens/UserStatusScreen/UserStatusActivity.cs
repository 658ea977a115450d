using System;
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;

namespace TorbeNix.Droid
{
	/// <summary>
	/// The user's status (Dashboard drawer): pick a saved one, add a new one, or delete saved ones; the chosen status goes to the peers with the presence.
	/// </summary>
	[Activity(Label = "Status", Theme = "@style/ConversationTheme", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
	public class UserStatusActivity : PinProtectedActivity
	{
		TextView currentstatus;
		EditText statusmessage;
		Button statusok, statusdelete;
		ListView statuslist;
		UserStatusAdapter adapter;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			SetContentView(Resource.Layout.StatusChangingScreen);
			currentstatus = FindViewById<TextView>(Resource.Id.user_currentstatus);
			statusmessage = FindViewById<EditText>(Resource.Id.status_message);
			statusok = FindViewById<Button>(Resource.Id.status_ok);
			statusdelete = FindViewById<Button>(Resource.Id.status_delete);
			statuslist = FindViewById<ListView>(Resource.Id.user_statuslist);

			adapter = new UserStatusAdapter(this);
			statuslist.Adapter = adapter;
			ShowCurrentStatus();

			statusok.Click += Statusok_Click;
			statusdelete.Click += Statusdelete_Click;
			// While any row is selected for deletion, a tap toggles that row. Only when nothing is
			// selected does a tap apply the row's status.
			statuslist.ItemClick += (sender, e) =>
			{
				if (adapter.GetSelectedCount() > 0)
					SelectForDelete(e.Position);
				else
					SetStatus(adapter[e.Position].StatusMsg);
			};
			// A long press starts or extends the delete selection, even if nothing is selected
			// yet.
			statuslist.ItemLongClick += (sender, e) => SelectForDelete(e.Position);
			// This is a static event, so the handler is removed in OnDestroy. Otherwise the event
			// would keep this activity reachable after it closes.
			SMDatabase.DataAccess.StatusChanged += DataAccess_StatusChanged;
		}

		protected override void OnDestroy()
		{
			SMDatabase.DataAccess.StatusChanged -= DataAccess_StatusChanged;
			base.OnDestroy();
		}

		void DataAccess_StatusChanged()
		{
			adapter.RefreshStatusList();
		}

		void ShowCurrentStatus()
		{
			var status = SharedPrefs.UserStatus;
			currentstatus.Text = string.IsNullOrEmpty(status) ? "Status not set" : status;
		}

		void Statusok_Click(object sender, EventArgs e)
		{
			// Trimmed so that whitespace-only input counts as empty, and the duplicate lookup
			// below compares the bare text.
			var status = statusmessage.Text.Trim();
			if (string.IsNullOrEmpty(status))
			{
				Toast.MakeText(this, "Please enter a status", ToastLength.Short).Show();
				return;
			}
			// A new row is saved only when no stored status has the same text, so entering the
			// same status twice adds one row. The status is applied either way.
			var existing = SMDatabase.DataAccess.GetStatus(status);
			if (existing == null || existing.Count == 0)
				SMDatabase.DataAccess.SaveUserStatus(new List<UserStatus> { new UserStatus { StatusMsg = status, ModifiedDate = DateTime.Now } });
			statusmessage.Text = string.Empty;
			SetStatus(status);
		}

		void SelectForDelete(int position)
		{
			adapter.ToggleSelection(position);
			// The delete button is visible only while at least one row is selected.
			statusdelete.Visibility = adapter.GetSelectedCount() > 0 ? ViewStates.Visible : ViewStates.Gone;
		}

		void Statusdelete_Click(object sender, EventArgs e)
		{
			// This holds list positions mapped to flags, and only entries flagged true are
			// deleted. Positions are turned into IDs before any delete, so removals cannot change
			// which rows they point at.
			var selected = adapter.GetSelectedIds();
			var ids = new List<int>();
			for (int i = 0; i < selected.Size(); i++)
			{
				if (selected.ValueAt(i))
					ids.Add(adapter[selected.KeyAt(i)].ID);
			}
			adapter.RemoveSelection();
			foreach (var id in ids)
				SMDatabase.DataAccess.DeleteSelectedStatus(id);
			statusdelete.Visibility = ViewStates.Gone;
		}

		/// <summary>Stores the status, shows it, and sends it to the peers as the presence status.</summary>
		void SetStatus(string status)
		{
			SharedPrefs.UserStatus = status;
			ShowCurrentStatus();
			// Presence is sent only while connected, and any error from sending is dropped. The
			// status is still stored, confirmed and the screen closed.
			try
			{
				if (Manager.xmppCon != null && Manager.ConnectionStatus == XmppConnectionStatus.Connected)
				{
					Manager.xmppCon.Status = status;
					Manager.xmppCon.SendPresence(Manager.xmppCon.Show, status, Manager.xmppCon.Priority);
				}
			}
			catch (Exception)
			{
			}
			Toast.MakeText(this, "Status set", ToastLength.Short).Show();
			Finish();
		}
	}
}
