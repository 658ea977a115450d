/*
 * Shows the list of past conversations, choosing between the list and an empty-state label by
 * whether DataAccess.ChatHistory has entries, and keeps it current through handlers attached in
 * OnCreateView and detached in OnDestroyView. Tapping a row opens ConversationActivity for that
 * contact unless a contextual action mode is active, in which case the tap toggles selection like
 * a long press. The action mode's delete and select-all items work on the adapter's selected
 * positions. Incoming "Composing" and "Paused" messages update a visible row's last-message text
 * to show or clear a typing indicator. One contact's log can also be written to a text file and
 * offered through an email chooser.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Util;
using static TorbeNix.Droid.SMDatabase;
using Matrix;
using System.IO;
using Android.Provider;
using Android.Graphics;
using Matrix.Xmpp.Client;
using System.Linq;
using Xamarin;

namespace TorbeNix.Droid
{
	public class ChatHistoryFragment : Android.Support.V4.App.Fragment ,Android.Views.ActionMode.ICallback
	{
		ChatHistoryAdapter m_Adapter;
		ListView chathistorylist;
		TextView tvnochathistory;
		/// <summary>
		/// Null while no action mode is running; when non-null, row taps toggle selection instead
		/// of opening a conversation.
		/// </summary>
		ActionMode _actionMode;
		String userName;
		/// <summary>
		/// True means the next select-all press selects every row, false means it clears them;
		/// OnDestroyActionMode sets it back to true.
		/// </summary>
		bool selectallChanged = true;
		/// <summary>
		/// The handlers are kept in fields so that OnDestroyView can remove the exact delegate
		/// instances added here.
		/// </summary>
		OnChatHistoryChanged chatHistoryChanged;
		OnContactsChanged contactsChanged;

		public ChatHistoryFragment ( )
		{
		}

		public override void OnCreate ( Android.OS.Bundle savedInstanceState )
		{
			base.OnCreate ( savedInstanceState );	
		}

		public override View OnCreateView ( LayoutInflater inflater , ViewGroup container , Bundle savedInstanceState )
		{

			var retView = inflater.Inflate ( Resource.Layout.ChatHistoryLayout , container , false );
			tvnochathistory = retView.FindViewById<TextView> ( Resource.Id.tvnochathistory );
			chathistorylist = retView.FindViewById<ListView> ( Resource.Id.chathistorylist );

			if ( DataAccess.ChatHistory.Count != 0 )
			{
				tvnochathistory.Visibility = ViewStates.Gone;
				chathistorylist.Visibility = ViewStates.Visible;
			}
			else
			{
				tvnochathistory.Visibility = ViewStates.Visible;
				chathistorylist.Visibility = ViewStates.Gone;
			}

			m_Adapter = new ChatHistoryAdapter ( this.Activity );
			chathistorylist.Adapter = m_Adapter;
			this.m_Adapter.NotifyDataSetChanged ( );

			// The assignment inside the subscription stores the lambda for later removal. View
			// work is posted with RunOnUiThread, and a null Activity means the fragment is
			// detached, so the update is skipped.
			DataAccess.ChatHistoryChanged += chatHistoryChanged = ( ) =>
			{
				if ( this.Activity != null )
				{
					this.Activity.RunOnUiThread ( ( ) =>
					{

						// The adapter reloads its data before the notify so the redraw uses the
						// new history.
						m_Adapter.RefreshChatHistory ( );
						this.m_Adapter.NotifyDataSetChanged ( );

						if ( DataAccess.ChatHistory.Count == 0 )
						{
							tvnochathistory.Visibility = ViewStates.Visible;
							chathistorylist.Visibility = ViewStates.Gone;
						}
						else
						{
							chathistorylist.Visibility = ViewStates.Visible;
							tvnochathistory.Visibility = ViewStates.Gone;
						}
					}
					);
				}
			};

			// A contacts change only redraws rows from the adapter's current data; it does not
			// call RefreshChatHistory.
			DataAccess.ContactsChanged += contactsChanged = ( ) =>
			{
				if ( this.Activity != null )
				{
					this.Activity.RunOnUiThread ( ( ) =>
					{
						this.m_Adapter.NotifyDataSetChanged ( );
					}
					);
				}
			};

			chathistorylist.ItemClick += ( object sender , AdapterView.ItemClickEventArgs e ) =>
			{
				if ( _actionMode == null )
				{
					// Falls back to DisplayName when the row has no UserName; this value becomes
					// the ConversationContact extra.
					userName = m_Adapter [ e.Position ].UserName;
					if ( userName == null )
					{
						userName = m_Adapter [ e.Position ].DisplayName;
					}
					var conversationActivity = new Intent ( this.Activity , typeof ( ConversationActivity ) );
					conversationActivity.SetFlags ( ActivityFlags.ClearTop | ActivityFlags.NewTask );
					conversationActivity.PutExtra ( @"ViewOpenedFrom" , @"ChatHistoryFragment" );
					conversationActivity.PutExtra ( @"ConversationContact" , userName );

					StartActivity ( conversationActivity );
				}
				else
				{
					OnListItemSelect ( e.Position );
				}
			};

			chathistorylist.ChoiceMode = ChoiceMode.Multiple;
			chathistorylist.ItemLongClick += ChatHistory_ItemLongClick;
			// Removing before adding keeps one subscription even if the view is created again,
			// because delegates from the same instance method compare equal.
			Manager.MessageReceived -= Manager_MessageReceived;
			Manager.MessageReceived += Manager_MessageReceived;

			// With shredding on, messages older than ShreddedTime days are removed, e.g.
			// ShreddedTime 7 gives a cutoff of now minus seven days. A failure is only reported to
			// Insights when it is initialized, so view creation still completes.
			if ( SharedPrefs.ShreddedEnabled )
			{
				try
				{
					DateTime deleteTime = DateTime.Now.AddDays ( -SharedPrefs.ShreddedTime );
					bool deleteStatus = DataAccess.DeleteShreddedMessage ( deleteTime );
				}
				catch ( Exception e )
				{

					if ( Insights.IsInitialized )
					{
						Insights.Report ( e , new Dictionary<string , string>
			   {
				   {"source file", "ChatHistoryFragment.cs"},
				   {"method name", "DeleteShreddedMessages"},
				   {"Issue", "At Deleting"}
			   } );
					}

				}

			}

			return retView;
		}

		void ChatHistory_ItemLongClick ( object sender , AdapterView.ItemLongClickEventArgs e )
		{
			OnListItemSelect ( e.Position );
		}



		/// <summary>
		/// Toggles one row, starts the action mode on the first selection and finishes it when the
		/// last one is cleared. The title shows the count: selecting two rows gives "2"; clearing
		/// both calls Finish, which runs OnDestroyActionMode and nulls _actionMode.
		/// </summary>
		void OnListItemSelect ( int position )
		{
			m_Adapter.ToggleSelection ( position );
			bool hasCheckedItems = m_Adapter.GetSelectedCount ( ) > 0;

			if ( hasCheckedItems && _actionMode == null )
				_actionMode = this.Activity.StartActionMode ( this );
			else if ( !hasCheckedItems && _actionMode != null )
				_actionMode.Finish ( );

			if ( _actionMode != null )
				_actionMode.Title = m_Adapter.GetSelectedCount ( ).ToString ( );
		}

		public bool OnActionItemClicked ( ActionMode mode , IMenuItem item )
		{
			switch ( item.ItemId )
			{
				case Resource.Id.delete:

					var selectedItems = m_Adapter.GetSelectedIds ( );

					// Walks the selection array from the end; keys are list positions and entries
					// whose value is false are skipped. Each selected row's chat thread is
					// deleted, and its distribution entry too when the user is no longer a
					// contact.
					for ( int i = ( selectedItems.Size ( ) - 1 ) ; i >= 0 ; i-- )
					{
						if ( selectedItems.ValueAt ( i ) )
						{
							int selectedItemPosition = ( int ) m_Adapter.GetItem ( selectedItems.KeyAt ( i ) );
							string deletedUserName = ( ( ChatHistoryAdapter ) chathistorylist.Adapter ) [ selectedItemPosition ].UserName;
							DataAccess.DeleteChatThread ( deletedUserName );
							if ( !DataAccess.IsContactExists ( deletedUserName ) )
							{
								DataAccess.DeleteDistribution ( deletedUserName );
							}
						}

					}
					// Finishing the mode runs OnDestroyActionMode, which clears the selection and
					// resets select-all.
					mode.Finish ( );
					return true;

				case Resource.Id.selectall:
					if ( selectallChanged )
					{
						// Clearing first makes each toggle below a select rather than a deselect,
						// so every position ends up selected and the title ends at the full count.
						this.m_Adapter.RemoveSelection ( );

						for ( int pos = 0 ; pos < DataAccess.ChatHistory.Count ( ) ; pos++ )
						{
							OnListItemSelect ( pos );
						}

						selectallChanged = false;
						SparseBooleanArray selSpecificItems = this.m_Adapter.GetSelectedIds ( );
					}
					else
					{
						// A second select-all press clears the selection and closes the action
						// mode.
						this.m_Adapter.RemoveSelection ( );

						if ( this.Activity != null )
						{
							this.Activity.RunOnUiThread ( ( ) =>
							{
								this.m_Adapter.NotifyDataSetChanged ( );
							}
							);
						}
						selectallChanged = true;
						mode.Finish ( );
					}
					return true;

				default:
					return false;
			}

		}


		/// <summary>
		/// Writes each message of one contact as "sender : message  Msg Time: time" to
		/// ChatConversations.txt in the public Downloads folder, replacing any earlier file. Own
		/// messages are labelled with SharedPrefs.UserName, others with the given username. The
		/// file is made world-readable and shared as a file URI in an email chooser.
		/// </summary>
		public async void SendArchiveAsEmail ( string username )
		{
			var downloadsDirectory = Android.OS.Environment.GetExternalStoragePublicDirectory ( Android.OS.Environment.DirectoryDownloads );
			var filepath = System.IO.Path.Combine ( downloadsDirectory.Path , "ChatConversations.txt" );

			using StreamWriter archive = File.CreateText ( filepath );
			List<Conversation> specificChat = DataAccess.GetSpecificContactChatLog ( username ).ToList ( );
			for ( int j = 0 ; j < specificChat.Count ; j++ )
			{
				if ( specificChat [ j ].IsMine )
				{
					await archive.WriteAsync ( SharedPrefs.UserName + " : " + specificChat [ j ].Message + "  Msg Time: " + specificChat [ j ].MessageTime + "\n" );
				}
				else
				{
					await archive.WriteAsync ( username + " : " + specificChat [ j ].Message + "  Msg Time: " + specificChat [ j ].MessageTime + "\n" );
				}
			}
			// Flushing puts the text on disk before another app is asked to read it; the
			// using-declared writer is only disposed when the method ends.
			await archive.FlushAsync ( );

			Java.IO.File file = new Java.IO.File ( filepath );
			file.SetReadable ( true , false );
			var uri = Android.Net.Uri.FromFile ( file );

			Intent email = new Intent ( Android.Content.Intent.ActionSend );
			email.PutExtra ( Android.Content.Intent.ExtraEmail , new string [ ] { "archive@company.example" } );
			email.PutExtra ( Android.Content.Intent.ExtraSubject , "Conversation Archive" );
			email.PutExtra ( Android.Content.Intent.ExtraStream , uri );
			email.SetType ( "message/rfc822" );
			StartActivity ( Intent.CreateChooser ( email , "Email" ) );
		}

		/// <summary>
		/// Acts only on Normal-type messages whose body is "Composing" or "Paused"; both pass the
		/// message's Chatstate to UpdateView, so the shown text depends on that state, not the
		/// body. All exceptions are caught and ignored.
		/// </summary>
		public void Manager_MessageReceived ( MessageEventArgs msg , Conversation cmsg )
		{
			try
			{
				if ( msg.Message.Body != null )
				{
					if ( msg.Message.Type == Matrix.Xmpp.MessageType.Normal )
					{
						if ( this.Activity != null )
						{
							String userName = msg.Message.From.User;
							// GetItemPositionByName gives -1 when no row has this user name.
							int position = GetItemPositionByName ( userName );

							if ( msg.Message.Body == "Composing" )
							{
								this.Activity.RunOnUiThread ( ( ) =>
								{
									try
									{
										UpdateView ( msg.Message.Chatstate , position , userName );
									}
									catch ( Exception )
									{

									}

								}
								);
							}
							else
							{
								if ( msg.Message.Body == "Paused" )
								{
									this.Activity.RunOnUiThread ( ( ) =>
									{
										try
										{
											UpdateView ( msg.Message.Chatstate , position , userName );
										}
										catch ( Exception )
										{

										}

									}
			   );
								}
							}


						}
					}
				}
			}
			catch ( FormatException )
			{

			}
			catch ( Exception )
			{

			}

		}

		/// <summary>
		/// Scans only the rows on screen; the child view index is the adapter position minus the
		/// first visible position, e.g. first visible 5 and row 7 gives child 2. Composing hides
		/// the file-type icon and shows "typing...."; any other state restores the last message
		/// from ChatHistory[position] and shows the icon again for image messages.
		/// </summary>
		public void UpdateView ( Matrix.Xmpp.Chatstates.Chatstate state , int position , string name )
		{
			int firstVisiblePosition = chathistorylist.FirstVisiblePosition;
			for ( int i = firstVisiblePosition ; i <= chathistorylist.LastVisiblePosition ; i++ )
			{
				if ( name == m_Adapter.GetChatItem ( i ).UserName )
				{
					View v = chathistorylist.GetChildAt ( i - firstVisiblePosition );
					if ( v != null )
					{
						TextView tvlatmessage = v.FindViewById<TextView> ( Resource.Id.tvlatmessage );

						ImageView filetype = v.FindViewById<ImageView> ( Resource.Id.filetype );
						if ( state == Matrix.Xmpp.Chatstates.Chatstate.Composing )
						{
							if ( this.Activity != null )
							{
								this.Activity.RunOnUiThread ( ( ) =>
								{
									filetype.Visibility = ViewStates.Gone;
									tvlatmessage.Text = "typing....";
								}
									  );
							}

						}
						else
						{

							if ( this.Activity != null )
							{
								this.Activity.RunOnUiThread ( ( ) =>
								{
									if ( m_Adapter.GetChatItem ( i ).MessageType == MsgFormat.Image )
									{
										filetype.Visibility = ViewStates.Visible;
									}
									tvlatmessage.Text = DataAccess.ChatHistory [ position ].LastMessage;
									m_Adapter.NotifyDataSetChanged ( );
								}
									  );
							}


						}
					}
				}
			}
		}

		/// <summary>
		/// Linear search returning the first row whose UserName matches, or -1 when none does.
		/// </summary>
		public int GetItemPositionByName ( string name )
		{
			for ( int i = 0 ; i < m_Adapter.Count ; i++ )
			{
				if ( m_Adapter.GetChatItem ( i ).UserName == name )
				{
					return i;
				}
			}
			return -1;
		}



		/// <summary>
		/// Returning true lets the action mode start with the chathistory menu.
		/// </summary>
		public bool OnCreateActionMode ( ActionMode mode , IMenu menu )
		{
			mode.MenuInflater.Inflate ( Resource.Menu.chathistory , menu );
			return true;
		}

		/// <summary>
		/// Runs whenever the mode ends, whether by Finish or by the user dismissing it, so
		/// selection state and select-all are reset in one place.
		/// </summary>
		public void OnDestroyActionMode ( ActionMode mode )
		{
			m_Adapter.RemoveSelection ( );
			_actionMode = null;
			selectallChanged = true;
			if ( this.Activity != null )
			{
				this.Activity.RunOnUiThread ( ( ) =>
				{
					this.m_Adapter.NotifyDataSetChanged ( );
				}
				);
			}
		}

		/// <summary>
		/// False tells Android the menu was not changed.
		/// </summary>
		public bool OnPrepareActionMode ( ActionMode mode , IMenu menu )
		{
			return false;
		}

		public override void SetMenuVisibility ( bool visible )
		{
			base.SetMenuVisibility ( visible );
		}



		/// <summary>
		/// Detaching here stops data and message events from reaching views that no longer exist.
		/// </summary>
		public override void OnDestroyView ( )
		{
			DataAccess.ChatHistoryChanged -= chatHistoryChanged;
			DataAccess.ContactsChanged -= contactsChanged;
			Manager.MessageReceived -= Manager_MessageReceived;
			base.OnDestroyView ( );
		}

		public override void OnResume ( )
		{
			base.OnResume ( );

			// The adapter check skips this until OnCreateView has run; it then repeats the
			// empty-state choice and redraws from the adapter's current data.
			if ( this.Activity != null && m_Adapter != null )
			{
				this.Activity.RunOnUiThread ( ( ) =>
				{
					if ( DataAccess.ChatHistory.Count != 0 )
					{
						tvnochathistory.Visibility = ViewStates.Gone;
						chathistorylist.Visibility = ViewStates.Visible;
					}
					else
					{
						tvnochathistory.Visibility = ViewStates.Visible;
						chathistorylist.Visibility = ViewStates.Gone;
					}
					m_Adapter.NotifyDataSetChanged ( );
				} );
			}
		}
	}
	/// <summary>
	/// Holds one TextView reference; deriving from Java.Lang.Object lets an instance be passed
	/// where Android expects a Java object.
	/// </summary>
	public class HeaderViewHolder : Java.Lang.Object
	{
		public HeaderViewHolder ( )
		{
		}

		public Android.Widget.TextView Text1 { get; set; }
	}
}
