/*
 * Shows the upload or download history in a list, chosen by the "TransferMode" intent extra, and
 * lets the user re-sort it from an options-menu dialog. OnCreate builds a TransferAdapter over the
 * matching database cache. It then keeps its own List of those entries, with each entry's File
 * filled in from the database. Each tick in the sort dialog reorders that List, hands it back to
 * the adapter and dismisses the dialog, so DialoguePrompt_sort must run before any sort handler.
 */
using Android.App;
using Android.OS;
using Android.Support.V7.App;
using Android.Widget;
using Android.Views;
using Android.Graphics;
using Android.Graphics.Drawables;
using SecureMessaging;
using System.Collections.Generic;
using System.Linq;
using System;

namespace TorbeNix.Droid
{
	[Activity(Label = "TransferActivity", Theme = "@style/MyHomeTheme")]			
	public class TransferActivity :AppCompatActivity
	{
		/// <summary>
		/// This is the sort source. OnCreate fills it from the adapter's entries, and every sort
		/// replaces it with a newly ordered list.
		/// </summary>
		List<TransferHistory> fileTransferList;

		List<FileItem> fileitemsList;

		/// <summary>
		/// DialoguePrompt_sort sets this, and _AdapterRefresh dismisses it, so it has to be set
		/// before any sort handler runs.
		/// </summary>
		Dialog dialog;

		ListView TransferList;

		TransferAdapter _adapter;

		string FileTransferType;


		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			// Create your application here
			FileTransferType = Intent.GetStringExtra("TransferMode");

			SetContentView (Resource.Layout.Transfer_layout);
			var actionBar = this.SupportActionBar;

			actionBar.SetStackedBackgroundDrawable (new ColorDrawable (Color.ParseColor ("#0E4F6E")));
			actionBar.Title = "Uploads";
			TransferList = FindViewById<ListView>(Resource.Id.lb);

			fileitemsList = new List<FileItem> ();
			fileTransferList = new List<TransferHistory> ();

			// Any mode other than exactly "Uploads", including a missing extra (null), is shown as
			// Downloads, which matches how TransferAdapter picks its cache.
			if (FileTransferType != "Uploads") {
				actionBar.Title = "Downloads";
			} else {
				actionBar.Title = "Uploads";
			}

			TransferList.Adapter = _adapter = new TransferAdapter (this, FileTransferType);
			fileTransferList = _adapter.fileTransferList.ToList ();
			// The name and size sorts read t.File, so each entry gets the first FileItem stored
			// for its FileId, or null when there is none.
			fileTransferList.ForEach (t => t.File = SMDatabase.DataAccess.GetFileitems (t.FileId).FirstOrDefault ());

		}


		public override bool OnCreateOptionsMenu (IMenu menu)
		{
			base.OnCreateOptionsMenu (menu);
			MenuInflater menuInfltr = this.MenuInflater;
			menuInfltr.Inflate(Resource.Menu.sorting_menu_transfer, menu);
			return true; 
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			base.OnOptionsItemSelected (item);
			switch (item.ItemId) {
			case Resource.Id.search:
				break;
			case Resource.Id.sort:
				DialoguePrompt_sort ();
				break;
			default:
				break;
			}
			// Returns true for every item, so the selection counts as handled even when no case
			// acts on it.
			return true;
		}

		public void DialoguePrompt_sort()
		{

			dialog = new Dialog (this);
			dialog.SetContentView (Resource.Layout.sorting_popup_up_or_down);
			dialog.SetTitle ("View");
			// There are six tick images: the ASE ones sort ascending and the DSE ones descending,
			// each by name, size or StartedOn.
			var ase_size = dialog.FindViewById<ImageView> (Resource.Id.imgTickASE_size);
			var ase_name = dialog.FindViewById<ImageView> (Resource.Id.imgTickASE_name);
			var ase_modi = dialog.FindViewById<ImageView> (Resource.Id.imgTickASE_modi);

			var dse_name = dialog.FindViewById<ImageView> (Resource.Id.imgTickDSE_name);
			var dse_size = dialog.FindViewById<ImageView> (Resource.Id.imgTickDSE_size);
			var dse_modidate = dialog.FindViewById<ImageView> (Resource.Id.imgTickDSE_modi);

			dialog.Show ();

			// The handlers attach to this dialog's own views, so each new dialog gets its own set.
			ase_name.Click += Ase_name_Click;
			ase_size.Click += Ase_size_Click;
			ase_modi.Click += Ase_modi_Click;

			dse_name.Click += Dse_name_Click;
			dse_size.Click += Dse_size_Click;
			dse_modidate.Click += Dse_modi_Click;

		}

		void Dse_name_Click (object sender, EventArgs e)
		{
			fileTransferList = fileTransferList.OrderByDescending (finf => finf.File.Name).ToList ();
			_AdapterRefresh ();
		}

		void Ase_name_Click (object sender, EventArgs e)
		{
			// OrderBy is a stable sort, so entries with equal names keep their current relative
			// order.
			fileTransferList = fileTransferList.OrderBy (finf => finf.File.Name).ToList ();
			_AdapterRefresh ();
		}

		void Ase_size_Click (object sender, EventArgs e)
		{
			fileTransferList = fileTransferList.OrderBy (finf => finf.File.FileSize).ToList ();
			_AdapterRefresh ();
		}


		void Ase_modi_Click (object sender, EventArgs e)
		{
			// The "modi" sorts order by StartedOn, the time the transfer started, not by any file
			// date.
			fileTransferList = fileTransferList.OrderBy (finf => finf.StartedOn).ToList ();
			_AdapterRefresh ();
		}

		void Dse_size_Click (object sender, EventArgs e)
		{
			fileTransferList = fileTransferList.OrderByDescending (finf => finf.File.FileSize).ToList ();
			_AdapterRefresh ();
		}

		void Dse_modi_Click (object sender, EventArgs e)
		{
			fileTransferList = fileTransferList.OrderByDescending (finf => finf.StartedOn).ToList ();
			_AdapterRefresh ();
		}


		public void _AdapterRefresh()
		{
			// Replaces the adapter's source, so the adapter then indexes this ordered list instead
			// of the cache, and the redraw picks up the new order.
			_adapter.fileTransferList = fileTransferList;
			_adapter.NotifyDataSetChanged ();
			dialog.Dismiss ();
		}

		public override void OnBackPressed ()
		{
			base.OnBackPressed ();
		}
	}
}
