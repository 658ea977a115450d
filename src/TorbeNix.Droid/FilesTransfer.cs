/*
 * A fragment that lists recently transferred device files with FileManagerAdapter in "recent"
 * mode. A tap opens the file; a long press, or any tap while an action mode is open, toggles a
 * row's selection, and the action mode's delete item removes the selected files. The adapter and
 * ListView sit in static fields, so FileManagerAdapter can call GetViewForPosition on a new
 * instance and still reach the list on screen.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System.IO;
using Android.Net;

namespace TorbeNix.Droid
{
    public class FilesTransferRecent : Android.Support.V4.App.Fragment, ActionMode.ICallback
    {
        private static FileManagerAdapter _adapter;
        private static ListView filesFrag;
        private ActionMode _actionMode;
        private bool selectallChanged = true;

        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            Android.Views.View view = inflater.Inflate(Resource.Layout.FilesTransfer, container, false);

            filesFrag = view.FindViewById<ListView>(Resource.Id.filesfrag);

            _adapter = new FileManagerAdapter(this.Activity, "device", "All", "recent");

            filesFrag.Adapter = _adapter;

            filesFrag.ItemClick += FilesClick;

            filesFrag.ItemLongClick += FilesFrag_ItemLongClick;

            return view;
        }

        private void FilesFrag_ItemLongClick(object sender, AdapterView.ItemLongClickEventArgs e)
        {
            OnListItemSelect(e.Position);
        }

        /// <summary>
        /// With no action mode open a tap opens the file. A failed FileOpen is retried once, and if
        /// the retry also fails the outer catch shows "Unable to open the file". While selecting, a
        /// tap toggles the row instead.
        /// </summary>
        private void FilesClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            if (_actionMode == null)
            {
                try
                {
                    int index = e.Position;
                    string path = _adapter.CurrentItems.ElementAtOrDefault(index).FilePath;
                    var file = new System.IO.FileInfo(path);
                    var dir = file.Directory;
                    var parent = dir.Name;
                    var name = file.Name;
                    try
                    {
                        Util.FileOpen(Activity, path, name, parent);
                    }
                    catch (Exception)
                    {
                        Util.FileOpen(Activity, path, name, parent);
                    }
                    if (_adapter.CurrentDrive == "enbox")
                    {
                        Toast.MakeText(Activity, "File has to be downloaded", ToastLength.Short).Show();
                    }
                }
                catch (Exception)
                {
                    Toast.MakeText(Activity, "Unable to open the file", ToastLength.Short).Show();
                }
            }
            else
            {
                OnListItemSelect(e.Position);
            }
        }

        /// <summary>
        /// Starts the action mode when the first row is selected and finishes it when the last is
        /// cleared; the title shows the selected count.
        /// </summary>
        private void OnListItemSelect(int position)
        {
            _adapter.ToggleSelection(position);
            bool hasCheckedItems = _adapter.GetSelectedCount() > 0;

            if (hasCheckedItems && _actionMode == null)
                // there are some selected items, start the actionMode
                _actionMode = Activity.StartActionMode(this);
            else if (!hasCheckedItems && _actionMode != null)
                // there no selected items, finish the actionMode
                _actionMode.Finish();

            if (_actionMode != null)
                _actionMode.Title = _adapter.GetSelectedCount().ToString();

        }

        /// <summary>
        /// Maps an adapter position to its on-screen child. Example: first visible position 10 with
        /// no headers and position 12 gives child 2; rows scrolled out of view return null.
        /// </summary>
        public View GetViewForPosition(int position)
        {
            // Index of the first visible view.
            int firstPosition = filesFrag.FirstVisiblePosition - filesFrag.HeaderViewsCount;

            // Index of the view that we want to retrieve.
            int wantedPosition = position - firstPosition;

            if (wantedPosition < 0 || wantedPosition >= filesFrag.ChildCount)
            {
                return null;
            }

            return filesFrag.GetChildAt(wantedPosition);
        }
        /// <summary>
        /// Walks the selection from the highest key down and skips false values. Each selected file
        /// is deleted by name and parent-folder name, the recent list is reloaded, and its chat
        /// record is removed. Finish then triggers OnDestroyActionMode, which clears the selection.
        /// Any menu item is reported as handled.
        /// </summary>
        public bool OnActionItemClicked(ActionMode mode, IMenuItem item)
        {
            int action_id = item.ItemId;
            if (action_id == Resource.Id.action_delete)
            {
                var checkedItems = _adapter.GetSelectedIds();
                for (int i = checkedItems.Size() - 1; i >= 0; --i)
                {
                    if (checkedItems.ValueAt(i))
                    {
                        var clickedItemIndex = (int)_adapter.GetItem(checkedItems.KeyAt(i));
                        var fileName = ((FileManagerAdapter)filesFrag.Adapter)[clickedItemIndex].Name;
                        var filePath = ((FileManagerAdapter)filesFrag.Adapter)[clickedItemIndex].FilePath;
                        Java.IO.File path = new Java.IO.File(filePath);
                        var parent = System.IO.Path.GetFileName(
                                System.IO.Path.GetDirectoryName(path.AbsolutePath)
                                );
                        Util.DeleteSelectedFile(fileName, parent);
                        _adapter.RefreshRecentFilesList();
                        SMDatabase.DataAccess.DeleteChatRecordFile(fileName);
                    }
                }
                mode.Finish();
            }
            return true;
        }

        public bool OnCreateActionMode(ActionMode mode, IMenu menu)
        {
            mode.MenuInflater.Inflate(Resource.Menu.actionbar_selecteditem, menu);
            return true;
        }

        /// <summary>
        /// Clears the selection and the _actionMode reference so the next long press starts a fresh
        /// mode. The redraw is posted to the UI thread only while the fragment is still attached.
        /// </summary>
        public void OnDestroyActionMode(ActionMode mode)
        {
            _adapter.RemoveSelection();
            _actionMode = null;
            selectallChanged = true;
            if (Activity != null)
            {
                Activity.RunOnUiThread(() =>
                {
                    _adapter.NotifyDataSetChanged();
                });
            }
        }

        /// <summary>
        /// Returning false tells Android the menu was not changed.
        /// </summary>
        public bool OnPrepareActionMode(ActionMode mode, IMenu menu)
        {
            return false;
        }

    }
}
