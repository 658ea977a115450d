/*
 * Shows a single note for viewing, creating or editing, and saves or deletes it through
 * SMDatabase.DataAccess. A nonzero NoteId extra loads an existing note and switches the toolbar
 * from Save to Delete. The change handlers, the touch handler and OnCreateOptionsMenu share the
 * captured menu and toggle its Save and Paste items. Any text change sets a flag that makes Back
 * ask whether to save first.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using SQLite;
using Android.Graphics;
using System.IO;
using Environment = System.Environment;
using Android.Support.V7.App;
using Android.Text;
using Android.Views.InputMethods;


namespace TorbeNix.Droid
{
	#region Notes
	[Activity(Label = "NoteDetailAcitvity",Theme = "@style/ConversationTheme",ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
	public class NoteDetailAcitvity : PinProtectedActivity,View.IOnTouchListener,TextView.IOnEditorActionListener
	{
		#region widgets
		EditText noteName;
		EditText notes;
		string strNoteName;
		/// <summary>
		/// NoteId extra; 0 means a new note, any other value is an existing row id.
		/// </summary>
		int id;
		bool isExistingNote;
		/// <summary>
		/// True only for a loaded note until the first touch; while set, the menu shows Delete
		/// instead of Save.
		/// </summary>
		bool menuflag;
		/// <summary>
		/// Set by any change to either field and never cleared; OnBackPressed reads it to decide
		/// whether to prompt.
		/// </summary>
		bool textEditFlag;
		/// <summary>
		/// Captured in OnCreateOptionsMenu; the change and touch handlers call FindItem on it, so
		/// they need the menu to have been created first.
		/// </summary>
		IMenu iMenu;
		List<NoteItem> lstitems = new List<NoteItem>();
		#endregion
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			// Create your application here
			SetContentView(Resource.Layout.NoteDetails);
			noteName = FindViewById<EditText>(Resource.Id.noteName);
			notes = FindViewById<EditText>(Resource.Id.Notes);
			id = Intent.GetIntExtra("NoteId", 0);
			// Text is filled in here, before the TextChanged handlers are attached below, so
			// loading does not mark the note as edited. Only the first item returned by GetItem is
			// used.
			if (id != 0)
			{
					
					lstitems = SMDatabase.DataAccess.GetItem(id);
					noteName.Text = lstitems[0].Name;
					notes.Text = lstitems[0].Notes;
					isExistingNote = true;
					menuflag = true;
					Window.SetSoftInputMode(SoftInput.AdjustPan);
			}

			noteName.SetTextColor(Color.Coral);
			var actionBar = SupportActionBar;
			actionBar.SetDisplayHomeAsUpEnabled(true);
			actionBar.SetHomeAsUpIndicator(Resource.Drawable.back48);
			actionBar.Title = "Notes";

			noteName.TextChanged += NoteName_TextChanged;
			notes.TextChanged += Notes_TextChanged;
			noteName.SetOnTouchListener(this);
			noteName.SetOnEditorActionListener(this);
			notes.SetOnTouchListener(this);
		}

		void NoteName_TextChanged(object sender, TextChangedEventArgs e)
		{
			textEditFlag = true;
			iMenu.FindItem(Resource.Id.action_save).SetVisible(true); 
		}

		void Notes_TextChanged(object sender, TextChangedEventArgs e)
		{
			textEditFlag = true;
			iMenu.FindItem(Resource.Id.action_save).SetVisible(true);
		}
	
		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			MenuInflater inflater = MenuInflater;
			inflater.Inflate(Resource.Menu.tool_menu, menu);
			base.OnCreateOptionsMenu(menu);
			menu.FindItem(Resource.Id.action_delete).SetVisible(false);
			menu.FindItem(Resource.Id.action_save).SetVisible(true);
			menu.FindItem(Resource.Id.action_paste).SetVisible(false);
			// For a loaded note, Delete replaces Save until the user edits or touches a field.
			if(menuflag)
			{
				menu.FindItem(Resource.Id.action_save).SetVisible(false);
				menu.FindItem(Resource.Id.action_delete).SetVisible(true);
			}
			iMenu = menu;

			return true;
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			base.OnOptionsItemSelected(item);
			switch (item.ItemId)
			{
				case Resource.Id.action_cancel:
					CancelNote();
					break;
				case Resource.Id.action_save:
					SaveNote();
					break;
				case Resource.Id.action_delete:
					DeleteNote();
					break;
				case Resource.Id.action_paste:
					PasteText();
					break;
				default:
					break;

			}

			return true;
		}

		public void SaveNote()
		{
			// A blank or all-space name is refused and the field is cleared; nothing is written.
			if (noteName.Text.Trim() == string.Empty)
			{
				Toast.MakeText(this, "Please enter Note Name", ToastLength.Long).Show();
				noteName.Text = string.Empty;
			}
			else
			{
				//Creating a new note in a note table
				NoteItem item = new NoteItem();

				//New note or Updating note
				if (isExistingNote)
				{
					// Existing notes keep their id on the item; new notes leave Id at its default
					// of 0.
					item.Id = id;
				}
				else
				{
					// Duplicate names are looked up only for new notes. For example, saving a new
					// note named "Groceries" while one with that name exists stores that name in
					// strNoteName, so the next check shows the toast and nothing is saved.
					var lstName = SMDatabase.DataAccess.GetNoteName(noteName.Text.Trim());
					if(lstName.Count > 0)
					{
						strNoteName = lstName[0].Name;
					}
				}

				if (strNoteName == noteName.Text.Trim())
				{
					Toast.MakeText(this, string.Format("{0}  is already saved in database please give me uniq name!!", noteName.Text), ToastLength.Long).Show();
				}
				else
				{
					item.Name = noteName.Text.Trim();
					item.Notes = notes.Text;
					// Both timestamps are set to now on every save, including saves of existing
					// notes.
					item.CreatedDate = DateTime.Now;
					item.ModifiedDate = DateTime.Now;
					try
					{
						SMDatabase.DataAccess.AddNoteItems(item);
						this.Finish();
						Toast.MakeText(this, "Saved Successfully!!", ToastLength.Short).Show();
					}
					catch (Exception)
					{
						Toast.MakeText(this, "Saved Faild!!", ToastLength.Short).Show();
					}
				}
			}
		}

		private void PasteText()	
		{
			// Inserts the clipboard text at the cursor. For text "abcdef", cursor 2 and clipboard
			// "XY", the result is "abXYcdef" with the cursor placed at 4.
			int position = notes.SelectionStart;
			var text = notes.Text;
			var strLeft = text.Substring(0, position);
			var strRight = text.Substring(position);
			notes.Text = strLeft + Util.Clipboard + strRight;
			notes.SetSelection((strLeft.Length + Util.Clipboard.Length)); 
			iMenu.FindItem(Resource.Id.action_paste).SetVisible(false);
		}

		public void CancelNote()
		{
			this.Finish();
		}

		public void DeleteNote()
		{
			//Deleting a note
			try
			{
				SMDatabase.DataAccess.DeleteItem(id);
				this.Finish();
				Toast.MakeText(this, "Deleted Successfully!!", ToastLength.Short).Show();
			}
			catch (Exception)
			{
				Toast.MakeText(this, "Faild!!", ToastLength.Short).Show();
			}
		}

		public bool OnTouch(View v, MotionEvent e)
		{
			// Any touch on a field clears menuflag. Paste is offered only while touching the body
			// and only when Util.Clipboard is non-empty. Returning false lets the EditText handle
			// the touch itself.
			menuflag = false;
			switch (v.Id)
			{
				case Resource.Id.noteName:
					iMenu.FindItem(Resource.Id.action_paste).SetVisible(false);
					break;
				case Resource.Id.Notes:
					if (!string.IsNullOrEmpty(Util.Clipboard))
					{
						iMenu.FindItem(Resource.Id.action_paste).SetVisible(true);
					}
					else
					{
						iMenu.FindItem(Resource.Id.action_paste).SetVisible(false);
					}
					break;
				default:
					break;
			}
			return false;
		}

		public bool OnEditorAction(TextView v, ImeAction actionId, KeyEvent e)
		{
			// Returning false leaves the default editor action handling in place.
			return false;
		}

		public override void OnBackPressed()
		{
			// "Yes" runs SaveNote, which finishes the activity only when the save succeeds. "No"
			// performs the normal back navigation.
			if (textEditFlag)
			{
				Android.App.AlertDialog.Builder saveAlert = new Android.App.AlertDialog.Builder(this);
				saveAlert.SetMessage("Do you want Save Note Data?");
				saveAlert.SetPositiveButton("Yes", (s, ex) => { SaveNote(); });
				saveAlert.SetNegativeButton("No", (s, ex) => { base.OnBackPressed(); });
				saveAlert.SetCancelable(false);
				saveAlert.Create().Show();
			}
			else
			{
				base.OnBackPressed();
			}
		}
	} 
	#endregion
}
