/*
 * Supplies one row per transfer history entry to a ListView, reading from the database's uploads
 * or downloads cache chosen when it is constructed. Each row shows the file's name and one status
 * icon that matches the entry's TransferStatus. Tapping the pause, play or failed icon swaps the
 * icons and shows a toast but leaves Status unchanged, so the next redraw shows the stored state
 * again. The activity may replace fileTransferList with a sorted list and then call
 * NotifyDataSetChanged.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Media;
using Android.Views;
using Android.Widget;
using RegistrationProcess.Activities;
using SecureMessaging;
using System;
using System.Linq;
using TorbeNix.Common;
using TorbeNix.IAX;
using RegistrationProcess;
using Android.Support.V4.Widget;
using Android.Support.V4.View;
using Square.Picasso;
using TorbeNix.Common.Models;


namespace TorbeNix.Droid
{
	[Activity (Label = "UploadAdapter")]			
	public class TransferAdapter: BaseAdapter<TransferHistory>
	{
		Activity context;
		TransferAdapter(){
		}

		/// <summary>
		/// This is read by position with ElementAt and counted with Count(), so any IEnumerable
		/// works. A List lets LINQ use its indexer and count directly.
		/// </summary>
		internal IEnumerable<TransferHistory> fileTransferList;

		public  TransferAdapter(Activity context ,string type)
		{
			this.context = context;

			// Only the exact string "Uploads" selects the uploads cache; any other value,
			// including null, selects downloads.
			if (type == "Uploads") {
				fileTransferList = SMDatabase.DataAccess.UploadsCache;
			} else {
				fileTransferList = SMDatabase.DataAccess.DownloadsCache; 
			}
		}

		public override TransferHistory this[int position] 
		{
			get 
			{ 
				return fileTransferList.ElementAt (position); ;
			}
		}

		public override int Count
		{
			get 
			{ 
				return fileTransferList.Count ();
			}
		}

		public override long GetItemId(int position)
		{
			// The row id is simply its position, so ids move with the rows when the list is
			// re-sorted.
			return position;
		}

		public override View GetView (int position, View convertView, ViewGroup parent)
		{

			// A new row view is inflated on every call and convertView is not reused, so the click
			// handlers below are always attached to fresh views.
			View view = context.LayoutInflater.Inflate (Resource.Layout.contacts_file_listitems, parent, false);

			var Image = view.FindViewById<ImageView> (Resource.Id.imgUserIcon);
			var tx_Name = view.FindViewById<TextView> (Resource.Id.tx_title);
			var tx_Size = view.FindViewById<TextView> (Resource.Id.tx_size);
			var pb = view.FindViewById<ProgressBar> (Resource.Id.pbfile);
			var ivPlay = view.FindViewById<ImageView> (Resource.Id.ivPlay);
			var ivPause = view.FindViewById<ImageView> (Resource.Id.ivPause);
			var ivCompleted = view.FindViewById<ImageView> (Resource.Id.ivCompleted);
			var ivFailed = view.FindViewById<ImageView> (Resource.Id.ivFailed);
			// Each status leaves exactly one of the four icons visible; for example, Paused shows
			// only ivPlay. A status outside these four keeps the layout's default visibility.
			switch (fileTransferList.ElementAt (position).Status) {
			case TransferStatus.InProgress:
				ivPlay.Visibility = 	ViewStates.Gone;
				ivCompleted.Visibility = 	ViewStates.Gone;
				ivFailed.Visibility = 	ViewStates.Gone;
				ivPause.Visibility = 	ViewStates.Visible;
				break;
			case TransferStatus.Completed:
				ivPlay.Visibility = 	ViewStates.Gone;
				ivPause.Visibility = 	ViewStates.Gone;
				ivFailed.Visibility = 	ViewStates.Gone;
				ivCompleted.Visibility = 	ViewStates.Visible;
				break;

			case TransferStatus.Failed:
				ivPlay.Visibility = 	ViewStates.Gone;
				ivPause.Visibility = 	ViewStates.Gone;
				ivCompleted.Visibility = 	ViewStates.Gone;
				ivFailed.Visibility = 	ViewStates.Visible;
				break;	
			case TransferStatus.Paused:
				ivCompleted.Visibility = 	ViewStates.Gone;
				ivPause.Visibility = 	ViewStates.Gone;
				ivFailed.Visibility = 	ViewStates.Gone;
				ivPlay.Visibility = 	ViewStates.Visible;
				break;	
			}


			// Pausing only swaps in the play icon and shows a toast; it does not change Status or
			// any transfer.
			ivPause.Click += (object sender, EventArgs e) => {
				ivPause.Visibility = 	ViewStates.Gone;
				ivCompleted.Visibility = 	ViewStates.Gone;
				ivFailed.Visibility = 	ViewStates.Gone;
				ivPlay.Visibility = 	ViewStates.Visible;
				Toast.MakeText(context,"Paused  Downloading...",ToastLength.Short).Show();

			};

			ivPlay.Click += (object sender, EventArgs e) => {
				ivPlay.Visibility = 	ViewStates.Gone;
				ivPause.Visibility = 	ViewStates.Visible;
				ivCompleted.Visibility = 	ViewStates.Gone;
				ivFailed.Visibility = 	ViewStates.Gone;
				Toast.MakeText(context,"Started  Downloading...",ToastLength.Short).Show();
			};

			// Tapping the failed icon shows the same icons as a running transfer, with only
			// ivPause visible.
			ivFailed.Click += (object sender, EventArgs e) => {
				ivPlay.Visibility = 	ViewStates.Gone;
				ivPause.Visibility = 	ViewStates.Visible;
				ivCompleted.Visibility = 	ViewStates.Gone;
				ivFailed.Visibility = 	ViewStates.Gone;
				Toast.MakeText(context,"Resume  Downloading...",ToastLength.Short).Show();
			};
			// This expects at least one FileItem for the FileId, because fileItems[0] throws
			// ArgumentOutOfRangeException when the result is empty.
			var fileItems = SMDatabase.DataAccess.GetFileitems(fileTransferList.ElementAt(position).FileId).ToList<FileItem>();
			tx_Name.Text = fileItems[0].Name;
			// Every row's bar is set to 100, whatever its status.
			pb.Progress = 100;
			return view;

		}
	}
}
