/*
 * Lists saved notes through NotesAdapter, which reads them from SMDatabase, and switches between
 * the list and an empty-state text. The add button opens NoteDetailAcitvity with id 0. A tap opens
 * the tapped note by id unless an action mode is active, in which case taps and long presses
 * toggle rows. The delete item removes each selected note through SMDatabase. A NoteItemChanged
 * event makes the adapter reload and the empty state update on the UI thread.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace TorbeNix.Droid
{
	#region Notes
	/// <summary>
	/// The Notes page of the dashboard: the saved notes, newest first; tap opens a note, long press selects notes to delete.
	/// </summary>
	public class NotesFragment : Android.Support.V4.App.Fragment, ActionMode.ICallback
	{
		#region widgets
		ListView noteslist;
		TextView tvnonotes;
		Button addnote;
		NotesAdapter m_Adapter;
		ActionMode _actionMode;
		#endregion

		public NotesFragment()
		{
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate(Resource.Layout.NotesFragView, container, false);
			noteslist = view.FindViewById<ListView>(Resource.Id.noteslist);
			tvnonotes = view.FindViewById<TextView>(Resource.Id.tvnonotes);
			addnote = view.FindViewById<Button>(Resource.Id.add_note);

			m_Adapter = new NotesAdapter(this.Activity);
			noteslist.Adapter = m_Adapter;
			ShowEmptyState();

			// The handler is removed in OnDestroyView, so only a live view receives note changes.
			SMDatabase.DataAccess.NoteItemChanged += DataAccess_NoteItemChanged;
			addnote.Click += (sender, e) => OpenNote(0);
			noteslist.ItemClick += (sender, e) =>
			{
				if (_actionMode != null)
					OnListItemSelect(e.Position);
				else
					OpenNote(m_Adapter[e.Position].Id);
			};
			noteslist.ItemLongClick += (sender, e) => OnListItemSelect(e.Position);
			return view;
		}

		public override void OnDestroyView()
		{
			SMDatabase.DataAccess.NoteItemChanged -= DataAccess_NoteItemChanged;
			base.OnDestroyView();
		}

		void DataAccess_NoteItemChanged()
		{
			// Once the fragment is detached, Activity is null and the reload is skipped.
			if (this.Activity != null)
			{
				this.Activity.RunOnUiThread(() =>
				{
					m_Adapter.RefreshNotes();
					ShowEmptyState();
				});
			}
		}

		void ShowEmptyState()
		{
			bool empty = m_Adapter.Count == 0;
			tvnonotes.Visibility = empty ? ViewStates.Visible : ViewStates.Gone;
			noteslist.Visibility = empty ? ViewStates.Gone : ViewStates.Visible;
		}

		/// <summary>Opens the note with this id, or a new note for 0.</summary>
		void OpenNote(int id)
		{
			var intent = new Intent(this.Activity, typeof(NoteDetailAcitvity));
			intent.PutExtra("NoteId", id);
			StartActivity(intent);
		}

		void OnListItemSelect(int position)
		{
			m_Adapter.ToggleSelection(position);
			bool hasCheckedItems = m_Adapter.GetSelectedCount() > 0;

			if (hasCheckedItems && _actionMode == null)
				_actionMode = this.Activity.StartActionMode(this);
			else if (!hasCheckedItems && _actionMode != null)
				_actionMode.Finish();

			if (_actionMode != null)
				_actionMode.Title = m_Adapter.GetSelectedCount().ToString();
		}

		public bool OnActionItemClicked(ActionMode mode, IMenuItem item)
		{
			if (item.ItemId != Resource.Id.delete)
				return false;
			var selected = m_Adapter.GetSelectedIds();
			var ids = new List<int>();
			// Keys are list positions; all ids are gathered first, so every position is read
			// before any deletion can lead to a reload.
			for (int i = 0; i < selected.Size(); i++)
			{
				if (selected.ValueAt(i))
					ids.Add(m_Adapter[selected.KeyAt(i)].Id);
			}
			foreach (var id in ids)
				SMDatabase.DataAccess.DeleteSelectedNotes(id);
			// Finishing the mode clears the selection in OnDestroyActionMode.
			mode.Finish();
			return true;
		}

		public bool OnCreateActionMode(ActionMode mode, IMenu menu)
		{
			mode.MenuInflater.Inflate(Resource.Menu.notes_context_menu, menu);
			return true;
		}

		public void OnDestroyActionMode(ActionMode mode)
		{
			m_Adapter.RemoveSelection();
			_actionMode = null;
		}

		public bool OnPrepareActionMode(ActionMode mode, IMenu menu)
		{
			return false;
		}
	}

	/// <summary>
	/// Keeps the note list from SMDatabase and the selected rows. The selection is keyed by list
	/// position, not note id, and RefreshNotes leaves it unchanged.
	/// </summary>
	public class NotesAdapter : BaseAdapter<NoteItem>
	{
		Activity context;
		List<NoteItem> _notes;
		/// <summary>
		/// ToggleSelection deletes a key rather than storing false, so Size() equals the selected
		/// count.
		/// </summary>
		SparseBooleanArray selectedItemIds = new SparseBooleanArray();

		public NotesAdapter(Activity context)
		{
			this.context = context;
			// GetNoteItems is read as a property; RefreshNotes reads it again to pick up changes.
			_notes = SMDatabase.DataAccess.GetNoteItems;
		}

		public void RefreshNotes()
		{
			_notes = SMDatabase.DataAccess.GetNoteItems;
			NotifyDataSetChanged();
		}

		public override NoteItem this[int position]
		{
			get { return _notes[position]; }
		}

		public override int Count
		{
			get { return _notes.Count; }
		}

		public override long GetItemId(int position)
		{
			return _notes[position].Id;
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			// Recycled rows are reused, so every field, including the background, is set again on
			// each call.
			var view = convertView ?? context.LayoutInflater.Inflate(Resource.Layout.Notes_Row, parent, false);
			var item = _notes[position];
			view.FindViewById<TextView>(Resource.Id.tvNoteTitle).Text = item.Name;
			var body = item.Notes ?? string.Empty;
			// A body over 40 characters shows its first 40 plus "...", so a 50-character note
			// loses its last 10; a null body shows empty.
			view.FindViewById<TextView>(Resource.Id.tvNoteText).Text = body.Length > 40 ? body.Substring(0, 40) + "..." : body;
			view.FindViewById<TextView>(Resource.Id.tvNoteDate).Text = item.ModifiedDate.ToString("g");
			view.SetBackgroundColor(selectedItemIds.Get(position) ? Android.Graphics.Color.ParseColor("#9EC0FF") : Android.Graphics.Color.Transparent);
			return view;
		}

		public void ToggleSelection(int position)
		{
			if (!selectedItemIds.Get(position))
				selectedItemIds.Put(position, true);
			else
				selectedItemIds.Delete(position);
			NotifyDataSetChanged();
		}

		public int GetSelectedCount()
		{
			return selectedItemIds.Size();
		}

		public SparseBooleanArray GetSelectedIds()
		{
			return selectedItemIds;
		}

		public void RemoveSelection()
		{
			// A new array replaces the old one, so an array returned earlier by GetSelectedIds
			// keeps the old selection.
			selectedItemIds = new SparseBooleanArray();
			NotifyDataSetChanged();
		}
	}
	#endregion
}
