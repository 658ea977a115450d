/*
 * Feeds the chat history list from SMDatabase.DataAccess.ChatHistory, which is read at
 * construction and again only in RefreshChatHistory. GetView fills each row with a name, last
 * message, time, image marker and new badge, and tints selected rows. Multi-select is a
 * SparseBooleanArray of positions that the action mode reads through GetSelectedIds and clears
 * with RemoveSelection.
 */
using System.Collections.Generic;
using Android.App;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace TorbeNix.Droid
{
	/// <summary>
	/// Rows of the chat history: one per contact or broadcast list, with its last message; multi-select for the action mode.
	/// </summary>
	public class ChatHistoryAdapter : BaseAdapter<ChatHistory>
	{
		Activity context;
		List<ChatHistory> _chatHistory;
		/// <summary>
		/// Selections are keyed by row position, not by chat, so they refer to whatever row sits at
		/// that place.
		/// </summary>
		SparseBooleanArray _SelectedItemIds;

		public ChatHistoryAdapter ( Activity context )
		{
			this.context = context;
			// Later database changes show only after RefreshChatHistory, which does not call
			// NotifyDataSetChanged itself.
			_chatHistory = SMDatabase.DataAccess.ChatHistory;
			_SelectedItemIds = new SparseBooleanArray ( );
		}

		public override ChatHistory this [ int position ]
		{
			get { return _chatHistory [ position ]; }
		}

		public override int Count
		{
			get { return _chatHistory.Count; }
		}

		public override long GetItemId ( int position )
		{
			// Ids are positions, so they are not stable across a refresh.
			return position;
		}

		/// <summary>The position itself: the fragment casts it back with (int).</summary>
		public override Java.Lang.Object GetItem ( int position )
		{
			return position;
		}

		public ChatHistory GetChatItem ( int position )
		{
			return _chatHistory [ position ];
		}

		public void RefreshChatHistory ( )
		{
			_chatHistory = SMDatabase.DataAccess.ChatHistory;
		}

		public override View GetView ( int position , View convertView , ViewGroup parent )
		{
			var view = convertView ?? context.LayoutInflater.Inflate ( Resource.Layout.ChatHistory_Row , parent , false );
			var item = _chatHistory [ position ];
			var tvname = view.FindViewById<TextView> ( Resource.Id.tvChatName );
			var tvlatmessage = view.FindViewById<TextView> ( Resource.Id.tvlatmessage );
			var filetype = view.FindViewById<ImageView> ( Resource.Id.filetype );
			var tvtime = view.FindViewById<TextView> ( Resource.Id.tvChatTime );
			var tvnew = view.FindViewById<TextView> ( Resource.Id.tvChatNew );

			// Saved contacts use their contact name and others the display name stored with the
			// entry; an empty result falls back to UserName.
			var name = SMDatabase.DataAccess.IsContactExists ( item.UserName ) ? SMDatabase.DataAccess.GetContactName ( item.UserName ) : item.DisplayName;
			tvname.Text = string.IsNullOrEmpty ( name ) ? item.UserName : name;
			tvlatmessage.Text = item.LastMessage;
			tvtime.Text = Util.DateTimeToString ( item.LastSentTime );
			// The icon shows only when MessageType equals Image exactly, so a combined value does
			// not show it.
			filetype.Visibility = item.MessageType == MsgFormat.Image ? ViewStates.Visible : ViewStates.Gone;
			// MsgSeen is set on a received message and cleared when its conversation is opened
			tvnew.Visibility = item.MsgSeen ? ViewStates.Visible : ViewStates.Gone;

			// The background is set in both branches because a recycled row may still carry
			// another row's tint.
			if ( _SelectedItemIds.Get ( position ) )
				view.SetBackgroundColor ( Android.Graphics.Color.ParseColor ( "#9EC0FF" ) );
			else
				view.SetBackgroundColor ( Android.Graphics.Color.Transparent );
			return view;
		}

		public void ToggleSelection ( int position )
		{
			SelectView ( position , !_SelectedItemIds.Get ( position ) );
		}

		public void SelectView ( int position , bool value )
		{
			// Unselecting deletes the key instead of storing false, so Size() counts only selected
			// rows.
			if ( value )
				_SelectedItemIds.Put ( position , value );
			else
				_SelectedItemIds.Delete ( position );
			NotifyDataSetChanged ( );
		}

		public int GetSelectedCount ( )
		{
			return _SelectedItemIds.Size ( );
		}

		public SparseBooleanArray GetSelectedIds ( )
		{
			return _SelectedItemIds;
		}

		public void RemoveSelection ( )
		{
			// A new array replaces the old one; a reference taken earlier from GetSelectedIds
			// keeps the old selections.
			_SelectedItemIds = new SparseBooleanArray ( );
			NotifyDataSetChanged ( );
		}
	}
}
