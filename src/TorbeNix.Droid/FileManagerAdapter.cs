/*
 * A list adapter that shows files either from a cloud store (drive "enbox") or from the device's
 * Media folder, and lets the user move through folders, pick rows and forward a file as a chat
 * message. The current drive, path and root folder live in fields and are mirrored into
 * SharedPrefs, so a new adapter or the CurrentPath property picks up the last location. Folder
 * moves go through RefreshFilesList, which swaps the files sequence and calls NotifyDataSetChanged
 * so GetView redraws. For the cloud drive the cached listing is shown at once and LoadEnboxFiles
 * replaces it when the remote fetch finishes. Row selection is kept by position in a
 * SparseBooleanArray that the hosting fragment drives.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Microsoft.WindowsAzure.Storage.Blob;
using TorbeNix.DataModels;
using Java.IO;
using Android.Net;
using Newtonsoft.Json;
using TorbeNix.Helpers;
using Android.Graphics;
using Context = Android.Content.Context;

namespace TorbeNix.Droid
{
    public class FileManagerAdapter : BaseAdapter<FileItem>
    {
        public Activity context;
        /// <summary>
        /// The rows being shown, newest first for device listings; Count, GetView and the indexer
        /// all read it by position.
        /// </summary>
        public IEnumerable<FileItem> files;

        public static string currentcompltpath;

        public LinearLayout linerLayoutShare, linerLayoutDelete, linerLayoutRename, linerLayoutuploadDownload;
        public string _currentPath = string.Empty;
        string _currentDrive;
        public string _rootFolder = string.Empty;

        private PopupWindow windowPopup;

        public View viewPosition;

        Bitmap bmp;

        public int[] locationOnScreen = new int[2];

        private FilesTransferRecent objFragmentRecent;
        private FileTransferFragment objFragmentUser;
        /// <summary>
        /// Chooses which fragment ShareFiles asks for the row view; "recent" picks
        /// FilesTransferRecent.
        /// </summary>
        private String tabType;

        /// <summary>
        /// The holder of the row most recently bound in GetView, shared across rows rather than
        /// kept per row.
        /// </summary>
        public FileViewHolder holder;

        /// <summary>
        /// Leaves context, files and the selection array unset, so GetView and the selection
        /// methods need the other constructor.
        /// </summary>
        public FileManagerAdapter()
        {
            _currentPath = SharedPrefs.DeviceCurrentPath;
            _rootFolder = DeviceFileManager.RootFolder;
        }

        /// <summary>
        /// Holds a true entry only for selected positions, because SelectView deletes an entry
        /// instead of storing false.
        /// </summary>
        SparseBooleanArray _SelectedItemIds;
        /// <summary>
        /// _currentDrive is not set here, so the drive-based methods throw ArgumentException until
        /// CurrentDrive is assigned. For "device" the list comes from recent transfers when
        /// FileTransferType is "All", otherwise from Util.GetDeviceFiles, sorted newest first; any
        /// other drive name throws.
        /// </summary>
        public FileManagerAdapter(Activity context, string drive, string FileTransferType, string tabActType)
        {
            this.context = context;
            this.tabType = tabActType;
            this._SelectedItemIds = new SparseBooleanArray();
            switch (drive)
            {
                case "enbox":
                    _currentPath = SharedPrefs.EnboxCurrentPath;
                    _rootFolder = Util.AzureManager.RootDirectory;
                    SMDatabase.DataAccess.CurrentPath = _currentPath;
                    // Shows the cached cloud listing first; the LoadEnboxFiles call below skips
                    // its update while _currentDrive is still unset.
                    files = SMDatabase.DataAccess.CloudCache;
                    LoadEnboxFiles(_currentPath);
                    break;

                case "device":
                    SharedPrefs.DeviceCurrentPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "/Media/";
                    if (FileTransferType != "All")
                    {
                        var list = Util.GetDeviceFiles();
                        files = list.OrderByDescending(x => x.LastModifiedTime).ToList();
                    }
                    else
                    {
                        var list = DeviceFileManager.GetRecentTransferFiles();
                        files = list.OrderByDescending(x => x.LastModifiedTime).ToList();
                    }
                    _currentPath = SharedPrefs.DeviceCurrentPath;
                    _rootFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "/Media/";
                    break;
                default:
                    throw new ArgumentException("Invalid Drive selected");
            }
        }

        public string RootFolder
        {
            get { return _rootFolder; }
        }

        /// <summary>
        /// Reads SharedPrefs rather than _currentPath, so it reflects whichever adapter last saved
        /// a path.
        /// </summary>
        public string CurrentPath
        {
            get
            {
                if (SharedPrefs.SelectedDrive == "enbox")
                    return SharedPrefs.EnboxCurrentPath;
                else
                    return SharedPrefs.DeviceCurrentPath;


            }
        }

        public IEnumerable<FileItem> CurrentItems
        {
            get { return files; }
        }

        /// <summary>
        /// For the cloud drive folderName is taken as the whole new path and gets a trailing slash.
        /// For the device it is joined to the current path with one slash, e.g. "…/Media/" +
        /// "Photos" gives "…/Media/Photos".
        /// </summary>
        public void GoToFolder(string folderName)
        {
            switch (_currentDrive)
            {
                case "enbox":
                    RefreshFilesList(folderName + "/");
                    break;
                case "device":
                    if (_currentPath.EndsWith("/"))
                    {
                        RefreshFilesList(_currentPath + folderName);
                    }
                    else
                    {
                        RefreshFilesList(_currentPath + "/" + folderName);
                    }
                    break;
                default:
                    throw new ArgumentException("Invalid Drive selected");
            }
        }

        public string CurrentDrive
        {
            get { return _currentDrive; }
            // Reloads only when the drive actually changes. Exceptions are swallowed, so an
            // unknown name leaves _currentDrive set to it while path and files keep their old
            // values.
            set
            {
                try
                {
                    if (_currentDrive != value)
                    {
                        _currentDrive = value;
                        switch (_currentDrive)
                        {
                            case "enbox":
                                _currentPath = SharedPrefs.EnboxCurrentPath;
                                _rootFolder = Util.AzureManager.RootDirectory;
                                SMDatabase.DataAccess.CurrentPath = _currentPath;
                                files = SMDatabase.DataAccess.CloudCache;
                                NotifyDataSetChanged();
                                LoadEnboxFiles(_currentPath);
                                break;
                            case "device":
                                _rootFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "/Media/";
                                _currentPath = SharedPrefs.DeviceCurrentPath;
                                var list = DeviceFileManager.GetDirectoryContents(_currentPath);
                                files = list.OrderByDescending(x => x.LastModifiedTime).ToList();
                                NotifyDataSetChanged();
                                break;
                            default:
                                throw new ArgumentException("Invalid Drive selected");
                        }
                    }
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// async void, so callers cannot await it; the list updates later, and only if the cloud
        /// drive is still selected when the fetch ends.
        /// </summary>
        public async void LoadEnboxFiles(string dir = "/")
        {
            await Util.AzureManager.GetEnboxFiles(dir);

            SMDatabase.DataAccess.RefreshCloudCache();
            if (_currentDrive == "enbox")
            {
                files = SMDatabase.DataAccess.CloudCache;
                var list = files.ToList();
                NotifyDataSetChanged();
            }

        }

        /// <summary>
        /// Deletes a directory tree on a worker thread, awaiting each subdirectory before its
        /// siblings and removing the chat record named after each deleted file. The first exception
        /// ends the loop quietly, and the result is whatever deleting the directory itself returns,
        /// so it is false if anything remained inside or the path did not exist.
        /// </summary>
        public Task<bool> DeleteDirectory(Java.IO.File path)
        {
            return Task.Run(async () =>
            {
                if (path.Exists())
                {
                    Java.IO.File[] files = path.ListFiles();
                    if (files != null)
                    {
                        try
                        {
                            for (int i = 0; i < files.Length; i++)
                            {
                                if (files[i].IsDirectory)
                                {
                                    await DeleteDirectory(files[i]);
                                }
                                else
                                {
                                    files[i].Delete();
                                    var name = System.IO.Path.GetFileName(files[i].AbsolutePath);
                                    await SMDatabase.DataAccess.DeleteChatRecordFile(name);
                                }
                            }
                        }
                        catch (System.IO.FileNotFoundException)
                        {

                        }
                        catch (Exception)
                        {

                        }
                    }
                }
                return (path.Delete());
            });
        }

        /// <summary>
        /// Removes the last path segment. Device example: "…/Media/Photos/Album" becomes
        /// "…/Media/Photos/" and then loses its slash, while "…/Media/Photos" becomes "…/Media/",
        /// which equals RootFolder and keeps the slash. The leading slash of an absolute path gives
        /// an empty first part that the loop turns back into "/". Cloud paths keep the trailing
        /// slash, and the root plus "/" maps to itself.
        /// </summary>
        public string GetParentPath(string path)
        {
            if (SharedPrefs.SelectedDrive == "device")
            {
                string ParentDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "/Media";
                if (path == ParentDir)
                {
                    return ParentDir;
                }

            }
            else
            {
                if (path == _rootFolder + "/")
                {
                    return _rootFolder + "/";
                }

            }

            var parts = path.TrimEnd('/').Split('/');
            List<string> taken = parts.Take(parts.Length - 1).ToList();

            string parentPath = string.Empty;
            foreach (var part in taken)
            {
                parentPath += part + '/';
            }
            if (SharedPrefs.SelectedDrive == "device" && parentPath != RootFolder)
            {
                parentPath = parentPath.TrimEnd('/');
            }
            return parentPath;

        }

        /// <summary>
        /// Returns false without reloading when already at the root or at an empty path, so the
        /// caller can handle back navigation itself. The cloud root is compared with a trailing
        /// slash, the device root as stored, which already ends in "/".
        /// </summary>
        public bool GotoParent()
        {
            if (SharedPrefs.SelectedDrive == "enbox")
            {
                if (_currentPath == _rootFolder + "/" || _currentPath == string.Empty)
                {
                    return false;
                }
            }
            else
            {
                if (_currentPath == _rootFolder || _currentPath == string.Empty)
                {
                    return false;
                }

            }


            string parentPath = GetParentPath(_currentPath);
            RefreshFilesList(parentPath);
            return true;
        }

        public void RefreshRecentFilesList()
        {
            var list = DeviceFileManager.GetRecentTransferFiles();
            files = list.OrderByDescending(x => x.LastModifiedTime).ToList();
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Posted to the UI thread because it replaces files and notifies the list. The path being
        /// left is saved into Util.PastePath before the switch, and the new path is written to
        /// SharedPrefs so later adapters reopen there.
        /// </summary>
        public void RefreshFilesList(string path)
        {
            context.RunOnUiThread(() =>
            {
                Util.PastePath = _currentPath;
                switch (_currentDrive)
                {
                    case "enbox":
                        _currentPath = path;
                        SharedPrefs.EnboxCurrentPath = _currentPath;
                        SMDatabase.DataAccess.CurrentPath = _currentPath;
                        files = SMDatabase.DataAccess.CloudCache;
                        NotifyDataSetChanged();
                        LoadEnboxFiles(_currentPath);
                        break;
                    case "device":
                        _currentPath = path;
                        SharedPrefs.DeviceCurrentPath = _currentPath;
                        var list = DeviceFileManager.GetDirectoryContents(_currentPath);
                        files = list.OrderByDescending(x => x.LastModifiedTime).ToList();
                        NotifyDataSetChanged();
                        break;
                    default:
                        throw new ArgumentException("Invalid Drive selected");
                }
            });

        }

        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// Returns the position itself, not the FileItem; the fragment casts it back to int to use
        /// as an index.
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
        {
            return position;
        }

        /// <summary>
        /// Inflates a row only when no recycled view is given, wiring the action-bar click handlers
        /// just once per inflated view. Names of 30 or more characters are cut to 28 plus "..", so
        /// a 35-character name shows as 30 characters.
        /// </summary>
        public override View GetView(int position, View view, ViewGroup parent)
        {
            if (view == null)
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.FileInfoRow, parent, false);
                holder = new FileViewHolder();

                holder.FileType = view.FindViewById<ImageView>(Resource.Id.fileType);
                holder.FileName = view.FindViewById<TextView>(Resource.Id.fileName);
                holder.FileSize = view.FindViewById<TextView>(Resource.Id.fileSize);
                holder.FileModifiedTime = view.FindViewById<TextView>(Resource.Id.fileModifiedTime);
                holder.IMGViewActionBar = view.FindViewById<ImageView>(Resource.Id.ivActionMore);
                holder.LayoutActionBar = view.FindViewById<LinearLayout>(Resource.Id.layoutActionBar);

                holder.LayoutActionBar.Click += LayoutActionBar_Click;
                holder.LayoutActionBar.LongClick += Holder_LayoutActionBar_LongClick;

                view.Tag = holder;
            }
            else
            {
                holder = view.Tag as FileViewHolder;
            }
            // Folders hide size and the action bar and show a name resolved through
            // GetContactName; files read their size from the local path with FileInfo.
            if (files.ElementAtOrDefault(position).IsDirectory)
            {
                holder.FileType.SetImageResource(Resource.Drawable.file_manager_folder);
                holder.FileSize.Visibility = ViewStates.Gone;
                holder.LayoutActionBar.Visibility = ViewStates.Gone;
                string foldername = files.ElementAtOrDefault(position).Name;
                foldername = SMDatabase.DataAccess.GetContactName(foldername);
                if (foldername.Length < 30)
                {
                    holder.FileName.Text = foldername;
                }
                else
                {
                    holder.FileName.Text = foldername.Substring(0, 28) + "..";
                }

            }
            else
            {
                holder.FileType.SetImageDrawable(Util.GetFileExtensionDrawable(files.ElementAtOrDefault(position).Extension));
                holder.FileSize.Visibility = ViewStates.Visible;
                holder.FileSize.Text = Util.CalculateFileSize(new FileInfo(files.ElementAtOrDefault(position).FilePath).Length);
                holder.LayoutActionBar.Visibility = ViewStates.Visible;
                string name = files.ElementAtOrDefault(position).Name;
                if (name.Length < 30)
                {
                    holder.FileName.Text = name;
                }
                else
                {
                    holder.FileName.Text = name.Substring(0, 28) + "..";
                }
            }

            // Stores the position on the action bar so the click handlers know which row was
            // tapped, since the view may be reused for another row.
            holder.LayoutActionBar.Tag = position;
            holder.FileModifiedTime.Text = DeviceFileManager.DateTimeToString(files.ElementAtOrDefault(position).LastModifiedTime);

            // Selected rows get a grey background; all others are reset to white because recycled
            // views may still carry the grey.
            if (_SelectedItemIds.Get(position) == true)
            {
                view.SetBackgroundColor(Color.ParseColor("#D2D3D5"));
            }
            else
            {
                view.SetBackgroundColor(Color.White);
            }
            return view;
        }

        /// <summary>
        /// A tap forwards the file as a normal message, while a long press below forwards it with
        /// IsEvaporate set.
        /// </summary>
        void LayoutActionBar_Click(object sender, EventArgs e)
        {
            ShareFiles(sender, MsgFormat.None);
        }

        void Holder_LayoutActionBar_LongClick(object sender, View.LongClickEventArgs e)
        {
            ShareFiles(sender, MsgFormat.Evaporate);
        }

        /// <summary>
        /// Builds a single Conversation of type File carrying the file name, with the containing
        /// folder's name as OpponentName. It is sent to SelectContact as JSON in the
        /// "ForwardMsgList" extra.
        /// </summary>
        private void ShareFiles(object sender, MsgFormat format)
        {
            LinearLayout layoutAction = holder.LayoutActionBar;
            int position = (int)((LinearLayout)sender).Tag;

            if (tabType == "recent")
            {
                // Recent Tab
                objFragmentRecent = new FilesTransferRecent();
                // A new FilesTransferRecent works here because the ListView it reads is held in a
                // static field.
                viewPosition = objFragmentRecent.GetViewForPosition(position);
            }
            else
            {
                // User Tab
                objFragmentUser = new FileTransferFragment();
                viewPosition = objFragmentUser.GetViewForPosition(position);
            }

            // Fills locationOnScreen with the row's x and y on screen; y gives the row's top and
            // top plus height its bottom.
            viewPosition.GetLocationOnScreen(locationOnScreen);

            int top = locationOnScreen[1];
            int bottom = top + viewPosition.Height;

            // File Pick Up logic.
            var pickedFileItem = files.ElementAtOrDefault(position);

            int id = pickedFileItem.Id;
            var file = new System.IO.FileInfo(pickedFileItem.FilePath);
            var dir = file.Directory;
            var parent = dir.Name;
            var name = file.Name;

            List<Conversation> forwardMessageList = new List<Conversation>();
            Conversation conversation = new Conversation();

            conversation.Message = name;
            conversation.MessageType = MsgFormat.File;
            conversation.OpponentName = parent;

            if (format == MsgFormat.None)
            {
                conversation.IsEvaporate = false;
            }
            else if (format == MsgFormat.Evaporate)
            {
                conversation.IsEvaporate = true;
            }


            forwardMessageList.Add(conversation);

            Intent intent = new Intent(context, typeof(SelectContact));
            intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop);
            intent.PutExtra("ForwardMsgList", JsonConvert.SerializeObject(forwardMessageList));
            context.StartActivity(intent);
        }

        void LinerLayoutRename_Click(object sender, EventArgs e)
        {
            Toast.MakeText(context, "Clicked on Rename", ToastLength.Short).Show();
        }

        void LinerLayoutDelete_Click(object sender, EventArgs e)
        {
            Toast.MakeText(context, "Clicked on Delete", ToastLength.Short).Show();
        }

        void LinerLayoutShare_Click(object sender, EventArgs e)
        {
            Toast.MakeText(context, "Clicked on Share", ToastLength.Short).Show();
        }

        /// <summary>
        /// Enumerates files on each call, which is cheap because listings are materialized lists or
        /// the cached collection.
        /// </summary>
        public override int Count
        {
            get { return files.Count(); }
        }

        public override FileItem this[int position]
        {
            get { return files.ElementAtOrDefault(position); }
        }

        /// <summary>
        /// Flips a row's state; unselected rows read as false from Get.
        /// </summary>
        public void ToggleSelection(int position)
        {
            SelectView(position, !_SelectedItemIds.Get(position));
        }

        /// <summary>
        /// Replaces the array instead of clearing it, so any SparseBooleanArray returned earlier by
        /// GetSelectedIds keeps its old entries.
        /// </summary>
        public void RemoveSelection()
        {
            _SelectedItemIds = new SparseBooleanArray();
            NotifyDataSetChanged();
        }

        public void SelectView(int position, bool value)
        {
            if (value)
                _SelectedItemIds.Put(position, value);
            else
                _SelectedItemIds.Delete(position);
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Equals the number of selected rows because only true entries are stored.
        /// </summary>
        public int GetSelectedCount()
        {
            return _SelectedItemIds.Size();
        }

        public SparseBooleanArray GetSelectedIds()
        {
            return _SelectedItemIds;
        }

        /// <summary>
        /// Derives from Java.Lang.Object so it can be stored in View.Tag and read back for recycled
        /// rows.
        /// </summary>
        public class FileViewHolder : Java.Lang.Object
        {
            public ImageView FileType { get; set; }

            public TextView FileName { get; set; }

            public TextView FileSize { get; set; }

            public TextView FileModifiedTime { get; set; }

            public ImageView IMGViewActionBar { get; set; }

            public LinearLayout LayoutActionBar { get; set; }
            public ImageView UploadDownload { get; set; }
            public TextView UploadDownloadText { get; set; }

        }
    }
}
