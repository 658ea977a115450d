/*
 * Lists the device's user files, opens a file or enters a folder on a tap, and deletes items
 * picked through a contextual action mode. OnCreateView builds a FileManagerAdapter and stores it,
 * with the list view, in static fields that the click and action-mode handlers read. It then
 * deletes every folder that holds no file at any depth. A long press, or a tap while the mode is
 * open, toggles an item's selection; OnListItemSelect opens or finishes the action mode from the
 * selection count. OnDestroyActionMode clears the selection when the mode ends.
 */
using System;
using System.Collections.Generic;
using System.Json;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Java.IO;
using Java.Lang;
using Java.Net;
using JavaUri = Android.Net.Uri;
using TorbeNix.Droid.Adapters;
using static TorbeNix.Droid.Adapters.FileAdapter;
using System.Net.Http;
using System.IO;
using GalaSoft.MvvmLight;
using TorbeNix.Helpers;
using TorbeNix.Services;
using SELDAREL.Restservice.RestAPI;
using System.Diagnostics;
using GalaSoft.MvvmLight.Threading;
using GalaSoft.MvvmLight.Helpers;
using GalaSoft.MvvmLight.Command;
using TorbeNix.Utility;
using static TorbeNix.Droid.Util;


namespace TorbeNix.Droid
{
    public class FileTransferFragment : Android.Support.V4.App.Fragment, ActionMode.ICallback
    {
        /// <summary>
        /// These fields are static, so every instance shares the adapter and list view, and each
        /// OnCreateView call replaces them.
        /// </summary>
        private static FileManagerAdapter _adapter;
        static ListView fileslistView;
        ActionMode _actionMode;      
        /// <summary>
        /// Set back to true whenever the action mode ends.
        /// </summary>
        private bool selectallChanged = true;
        static Action ks;
        public FileTransferFragment() { }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fileslistfragment, container, false);
            fileslistView = view.FindViewById<ListView>(Resource.Id.fileslistviewid);
            _adapter = new FileManagerAdapter(Activity, "device", "User Files", "user");
            fileslistView.Adapter = _adapter;
            //for deleting empty dirs
            List<FileItem> filesitems = _adapter.files.ToList();
            foreach (var f in filesitems)
            {
                // A folder counts as empty when GetFiles finds no file in it or any subfolder, so
                // a folder holding only empty subfolders is deleted too. An exception from
                // GetFiles for a missing or unreadable path propagates out of OnCreateView.
                if (f.IsDirectory && Directory.GetFiles(f.FilePath, "*", SearchOption.AllDirectories).Length == 0)
                {
                    _adapter.DeleteDirectory(new Java.IO.File(f.FilePath));
                    _adapter.CurrentDrive = "device";
                    // After each deletion, the list is reloaded from the Media folder under the
                    // MyDocuments special folder.
                    _adapter.RefreshFilesList(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments) + "/Media/");
                }
            }
            fileslistView.ItemClick += FilesItemClick;
            fileslistView.ItemLongClick += FileslistView_ItemLongClick;
            return view;
        }
        private void FileslistView_ItemLongClick(object sender, AdapterView.ItemLongClickEventArgs e)
        {
            OnListItemSelect(e.Position);
        }

        /// <summary>
        /// Every tap first switches the adapter to the device drive. With no action mode open, a
        /// folder is entered and a file is opened; while the mode is open, the tap toggles
        /// selection instead.
        /// </summary>
        private void FilesItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            SharedPrefs.SelectedDrive = "device";
            _adapter.CurrentDrive = SharedPrefs.SelectedDrive;
            if (_actionMode == null)
            {
                try
                {
                    int pos = e.Position;

                    // ElementAtOrDefault gives null for a position past the items. The exception
                    // that follows is caught below and shown as the "Unable to open the file"
                    // toast.
                    FileItem fileItem = _adapter.CurrentItems.ElementAtOrDefault(pos);
                    if (fileItem.IsDirectory)
                    {
                        Activity.RunOnUiThread(() =>
                        {
                            try
                            {
                                // Device folders are entered by name alone. Other drives pass
                                // Parent plus Name with no separator added, so "/docs/" and "a"
                                // give "/docs/a".
                                if (_adapter.CurrentDrive == "device")
                                {
                                    _adapter.GoToFolder(_adapter.CurrentItems.ElementAtOrDefault(pos).Name);
                                }
                                else
                                {
                                    string path = _adapter.CurrentItems.ElementAtOrDefault(pos).Parent + _adapter.CurrentItems.ElementAtOrDefault(pos).Name;
                                    _adapter.GoToFolder(path);
                                }
                            }
                            catch (System.Exception)
                            {
                                Android.Widget.Toast.MakeText(Activity, "Permissions denied to access", ToastLength.Short).Show();
                            }

                        });
                    }
                    else
                    {
                        if (_adapter.CurrentDrive == "device")
                        {
                            string path = _adapter.CurrentItems.ElementAtOrDefault(pos).FilePath;
                            // FileInfo splits the path into the file name and its folder's name.
                            // For example, /x/Media/Chat/a.jpg gives a.jpg and Chat, which go to
                            // FileOpen with the full path.
                            FileInfo f = new FileInfo(path);
                            var directory = f.Directory;
                            var parentfoldername = directory.Name;
                            var fileitemname = f.Name;

                            try
                            {
                                FileOpen(Activity, path, fileitemname, parentfoldername);
                            }
                            catch (System.Exception)
                            {
                                FileOpen(Activity, path, fileitemname, parentfoldername);
                            }
                        }
                        // Files on the enbox drive are not opened; a toast says they must be
                        // downloaded first.
                        if (_adapter.CurrentDrive == "enbox")
                        {
                            Android.Widget.Toast.MakeText(Activity, "File has to be downloaded", ToastLength.Short).Show();
                        }
                    }
                }
                catch (System.Exception)
                {
                    Android.Widget.Toast.MakeText(Activity, "Unable to open the file", ToastLength.Short).Show();
                }
            }
            else
                OnListItemSelect(e.Position);

        }
        /// <summary>
        /// Toggles the item, then starts the action mode on the first selection and finishes it
        /// when no item is left selected. The mode title shows the count, so three selected items
        /// give "3".
        /// </summary>
        void OnListItemSelect(int position)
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
        public bool OnCreateActionMode(ActionMode mode, IMenu menu)
        {
            mode.MenuInflater.Inflate(Resource.Menu.file_manager_actions, menu);
            return true;
        }

        /// <summary>
        /// Runs whenever the mode ends. It clears every selection and drops the mode reference so
        /// the next selection starts a new mode. It then redraws the list on the UI thread if the
        /// fragment is still attached to an activity.
        /// </summary>
        public void OnDestroyActionMode(ActionMode mode)
        {
            _adapter.RemoveSelection();
            _actionMode = null;
            selectallChanged = true;
            if ((Activity != null))
            {
                this.Activity.RunOnUiThread(() => _adapter.NotifyDataSetChanged());
            }
        }

        public bool OnPrepareActionMode(ActionMode mode, IMenu menu)
        {
            // Returning false tells Android the menu was left unchanged.
            return false;
        }

        public bool OnActionItemClicked(ActionMode mode, IMenuItem item)
        {
            switch (item.ItemId)
            {
                // The item with id selectAll deletes the selected entries rather than selecting
                // anything.
                case Resource.Id.selectAll:
                    SparseBooleanArray selected = _adapter.GetSelectedIds();
                    _adapter.CurrentDrive = "device";
                    // Walks the selection array from the last entry down. KeyAt gives a list
                    // position and ValueAt its flag, and only entries flagged true are deleted.
                    for (int i = (selected.Size() - 1); i >= 0; i--)
                    {
                        if (selected.ValueAt(i))
                        {
                            // The adapter's GetItem result for the selected position is cast to
                            // int and used as the index into the adapter's items.
                            int position = (int)_adapter.GetItem(selected.KeyAt(i));
                            var selecteditemname = ((FileManagerAdapter)fileslistView.Adapter)[position].Name;
                            // At the Media root the path already ends in a slash, so the name is
                            // appended directly and the entry is deleted only if it is an existing
                            // folder. Below that root, a slash is inserted before the name.
                            if (SharedPrefs.DeviceCurrentPath.EndsWith("Media/"))
                            {
                                var file = new Java.IO.File(SharedPrefs.DeviceCurrentPath + "" + selecteditemname);
                                if (file.Exists() && file.IsDirectory)
                                {
                                    // Result blocks the calling thread until the deletion task
                                    // finishes, and the list is reloaded only when it reports
                                    // success.
                                    var deleted = _adapter.DeleteDirectory(file).Result;
                                    if (deleted)
                                    {
                                        _adapter.RefreshFilesList(SharedPrefs.DeviceCurrentPath);
                                    }
                                }
                            }
                            else  //delete inside folders
                            {
                                var deletefilepath = SharedPrefs.DeviceCurrentPath + "/" + selecteditemname;
                                var deletefile = new Java.IO.File(deletefilepath);
                                // Only the parent folder's name is passed on, so
                                // .../Media/Chat/a.jpg gives Chat.
                                var parentfoldername = System.IO.Path.GetFileName(System.IO.Path.GetDirectoryName(deletefile.AbsolutePath));
                                Util.DeleteSelectedFile(selecteditemname, parentfoldername);
                                _adapter.RefreshFilesList(SharedPrefs.DeviceCurrentPath + "/");
                                // The chat record matching the file name is removed along with the
                                // file.
                                SMDatabase.DataAccess.DeleteChatRecordFile(selecteditemname); //to delete chat record as well
                            }
                        }
                    }
                    // Finishing the mode runs OnDestroyActionMode, which clears the selection and
                    // redraws the list.
                    mode.Finish();
                    break;
            }
            // True is returned for every menu item, including ids the switch does not handle.
            return true;
        }

        /// <summary>
        /// Moves the adapter one folder up. When there is no adapter or GotoParent returns false,
        /// it sets Util.Isparents to true instead.
        /// </summary>
        public void OnBackPressed()
        {
            if (_adapter != null && _adapter.GotoParent())
            {
            }
            else
            {
                Util.Isparents = true;
            }
        }

        /// <summary>
        /// Maps an adapter position to its on-screen row, returning null when the position is
        /// scrolled out of view. With 0 headers, first visible 10 and 6 children, the last visible
        /// position is 15. Position 12 gives child 2 and position 16 gives null.
        /// </summary>
        public View GetViewForPosition(int position)
        {
            int firstListItemPosition = fileslistView.FirstVisiblePosition - fileslistView.HeaderViewsCount;
            int lastListItemPosition = firstListItemPosition + fileslistView.ChildCount - 1;

            if (position < firstListItemPosition || position > lastListItemPosition)
            {
                return null;
            }

            int childIndex = position - firstListItemPosition;
            return fileslistView.GetChildAt(childIndex);
        }
    }
}
