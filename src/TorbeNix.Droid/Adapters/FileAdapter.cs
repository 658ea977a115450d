/*
 * Binds a list of FileItem to rows of the FileInfoRow layout, showing an icon, name, size and
 * modified time. A null list, at construction or in Refresh, becomes an empty list. Refresh
 * replaces the whole list and redraws.
 */
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;

namespace TorbeNix.Droid.Adapters
{
    /// <summary>
    /// Rows of a plain file list: folder or file-type icon, name, size and modified time of each FileItem.
    /// </summary>
    public class FileAdapter : BaseAdapter<FileItem>
    {
        readonly Activity context;
        List<FileItem> items;

        public FileAdapter(Activity context, List<FileItem> items)
        {
            this.context = context;
            this.items = items ?? new List<FileItem>();
        }

        public void Refresh(List<FileItem> newItems)
        {
            items = newItems ?? new List<FileItem>();
            NotifyDataSetChanged();
        }

        public override FileItem this[int position]
        {
            get { return items[position]; }
        }

        public override int Count
        {
            get { return items.Count; }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // A recycled row is safe to reuse because every field is set again below.
            var view = convertView ?? context.LayoutInflater.Inflate(Resource.Layout.FileInfoRow, parent, false);
            var item = items[position];
            var icon = view.FindViewById<ImageView>(Resource.Id.fileType);
            // Folders get the folder icon and an empty size; files get an icon chosen from the
            // extension and a size text from CalculateFileSize.
            if (item.IsDirectory)
                icon.SetImageResource(Resource.Drawable.file_manager_folder);
            else
                icon.SetImageDrawable(Util.GetFileExtensionDrawable(item.Extension));
            view.FindViewById<TextView>(Resource.Id.fileName).Text = item.Name;
            view.FindViewById<TextView>(Resource.Id.fileSize).Text = item.IsDirectory ? string.Empty : Util.CalculateFileSize(item.FileSize);
            // "g" is the current culture's short date followed by short time.
            view.FindViewById<TextView>(Resource.Id.fileModifiedTime).Text = item.LastModifiedTime.ToString("g");
            // The row's action bar is hidden on every row of this list.
            view.FindViewById<LinearLayout>(Resource.Id.layoutActionBar).Visibility = ViewStates.Gone;
            return view;
        }
    }
}
