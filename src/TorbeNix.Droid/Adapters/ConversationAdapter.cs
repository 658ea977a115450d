/*
 * Builds the rows of a chat ListView from a list of Conversation messages and plays back voice
 * notes inside those rows. GetView picks a layout from each message's MsgFormat and aligns it
 * right for the user's own messages and left for received ones. It fills in the row and, for a
 * received media message whose status is Not_started, marks it Started and begins a download
 * through FileManager. Many controls are held in fields that each GetView call overwrites, so code
 * that reads those fields later, such as VideolayoutpgBar_Click, FileDisplay and the audio
 * playback methods, works on whichever row last assigned them. Audio rows share one MediaPlayer:
 * PlayAudio starts it, Run and seekUpdation move the seek bar every 100 ms through seekHandler,
 * and Player_Completion releases it. Long-press selection is kept as a set of list positions, and
 * every change to it redraws the list.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.Provider;
using Android.Text;
using Android.Text.Util;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Android.OS;
using Android.Preferences;
using Android.Media.Audiofx;
using Android.Content.PM;
using Android.Graphics.Drawables;
using Android.Database.Sqlite;

using Square.Picasso;

using Xamarin;

using Object = Java.Lang.Object;
using TorbeNix.Utilities;
using TorbeNix.Models;
using System.Threading.Tasks;

namespace TorbeNix.Droid
{
	/// <summary>
	/// Acts as the ListView's adapter over the message list and as the change listener for every
	/// audio row's seek bar, because GetView registers this instance on each one.
	/// </summary>
	public class ConversationAdapter: BaseAdapter<Conversation>, SeekBar.IOnSeekBarChangeListener
	{
		/// <summary>
		/// Shadowed by a local of the same name in the video branch of GetView and by
		/// VideoDisplay's parameter, so those code paths do not touch this field.
		/// </summary>
		private static string videofilepath = string.Empty;
		/// <summary>
		/// Written by the file branch of GetView just before it calls FileDisplay, which reads it
		/// back for the displayed file name.
		/// </summary>
		private static string filetypepath = string.Empty;
		Activity context;
		 /// <summary>
		 /// Keys are list positions, not message ids. Only true entries are stored because
		 /// SelectView deletes a key on false, so Size() equals the number of selected rows.
		 /// </summary>
		 private SparseBooleanArray _SelectedItemIds;
		 private List<Conversation> _messageList;
		 /// <summary>
		 /// Each field is reassigned whenever GetView builds a row of the matching kind, so it
		 /// holds that control from the row built most recently.
		 /// </summary>
		 private ProgressBar imglayoutpgBar,videolayoutpgBar,filelayoutpgBar,audProgressbar,audioProgress;
		 private ProgressBar  videoDefaultprogress;
		 private ImageButton btncancel,btnplay;
		private ImageView fileimageview;
		 private ImageView fileVideoView;
		private Button btnretry;
		private ImageView imageretry;
		int videoid = 0;
		/// <summary>
		/// Id of the message in the file row built last. FileDisplay turns it back into a list
		/// position to find the opponent's name.
		/// </summary>
		int fileid = 0;
		private ListView msglistview;

		private TextView filesenttime,filename,filesize,fileextension,videoduration;
		private SeekBar seekbar;

		static string result;
		/// <summary>
		/// One player shared by all audio rows. PlayAudio creates it and releases any earlier one
		/// first. Player_Completion releases it and sets it to null, which is why the seek and
		/// pause code checks for null.
		/// </summary>
		public MediaPlayer player;
		Chronometer playChronometer;
		private ImageView ivPause,ivPlay,ivAudCancel,ivAudTransfor;
		/// <summary>
		/// The Handler binds to the looper of the thread that builds the adapter. seekUpdation uses
		/// it to post run again every 100 ms.
		/// </summary>
		public Handler seekHandler = new Handler ();
		/// <summary>
		/// Stays -1 until a play button is tapped, then holds that row's position. The seek bar
		/// callbacks compare it with the bar's Tag so that only the row that started playback moves
		/// the player.
		/// </summary>
		int playPosition = -1;
		ImageView audProfilePic;
		/// <summary>
		/// Wraps Run so the Handler can post it. RemoveCallbacks(run) in the pause and completion
		/// paths stops the progress loop.
		/// </summary>
		public Java.Lang.Runnable run;
		/// <summary>
		/// Duration in milliseconds from the last MediaPlayer prepared here, either in GetView's
		/// duration probe or in PlayAudio.
		/// </summary>
		int length;
		string time;

		/// <summary>
		/// Animated placeholder shown while a picture or video thumbnail is not yet on disk.
		/// GetView fetches it again on every call.
		/// </summary>
		AnimationDrawable progressDrawable;

		/// <summary>
		/// The list is kept by reference, so later changes the caller makes to it are shown after
		/// NotifyDataSetChanged. The ListView is kept so handlers can map a list position to its
		/// visible child view.
		/// </summary>
		public ConversationAdapter (Activity context, List<Conversation> msglist, ListView msgList)
		{
			msglistview = msgList;
			this.context = context;
			_messageList = msglist;
			_SelectedItemIds = new SparseBooleanArray ();
			run = new Java.Lang.Runnable (Run);
		}

		/// <summary>
		/// The id is just the position, so it does not follow a message when items are inserted or
		/// removed above it.
		/// </summary>
		public override long GetItemId (int position)
		{
			return position;
		}

		/// <summary>
		/// Returns the position, not the message. Callers that want the Conversation use the
		/// indexer or GetConversationItem.
		/// </summary>
		public override Object GetItem (int position)
		{
			return position;
		}

		public override Conversation this [int position] {
			get { return _messageList [position]; }
		}
		public Conversation GetConversationItem(int position)
		{
			return _messageList [position];
		}

		/// <summary>
		/// Always inflates a new row and never reuses convertView. Every switch case, including
		/// default, assigns view, so convertView is only returned when an exception is thrown
		/// before a layout is inflated.
		/// </summary>
		public override View GetView (int position, View convertView, ViewGroup parent)
		{
			View view = convertView;
			try 
			{
				// MsgFormat values are combined as flags, and the cases below list exact
				// combinations. Any combination not listed, for example Image together with
				// Broadcast, falls through to the default text layout.
				MsgFormat type = _messageList [position].MessageType;

				var inflater = (LayoutInflater)context.GetSystemService (Context.LayoutInflaterService);
				// Looked up in the database for every row, but only the text branch uses it, to
				// decide whether the broadcast badge is shown.
				bool isContactExists=SMDatabase.DataAccess.IsContactExists(_messageList [position].OpponentName);
				int audioId=0;
				bool fileDownloaded = false;

				progressDrawable=(AnimationDrawable)context.Resources.GetDrawable(Resource.Drawable.progressdw); 

				switch (type) 
				{
				case (MsgFormat.Text):
				case (MsgFormat.Text|MsgFormat.Evaporate):
				case (MsgFormat.Text|MsgFormat.Broadcast):
				case (MsgFormat.Text|MsgFormat.Evaporate|MsgFormat.Broadcast):
				case (MsgFormat.None):
				default:
					{
						// The sender and receiver layouts both expose the ReceiverText and
						// ReceiverTime ids, so the lookups below work for either side.
						view = inflater.Inflate (_messageList [position].IsMine
							? Resource.Layout.convmessage_sender 
							: Resource.Layout.convmessage_receiver, parent, false);
						var messageText_rec = view.FindViewById<com.welnevex.emojicon.EmojiconTextView> (Resource.Id.ReceiverText);
						var messagetime_rec = view.FindViewById<TextView> (Resource.Id.ReceiverTime);
						var imgbrd = view.FindViewById<ImageView> (Resource.Id.imgBroadcast);
						messageText_rec.Text = _messageList [position].Message;
						// The auto-link mask is set before the text is assigned so that links are
						// detected when the text is set below.
						messageText_rec.AutoLinkMask = MatchOptions.All;
						messageText_rec.LinksClickable = true;
						// Eight non-breaking spaces are appended to the HTML-parsed message to
						// leave room at the end of the bubble.
						messageText_rec.TextFormatted = Html.FromHtml (_messageList[position].Message +" \u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0\u00A0");
						// Reads the rendered text back and splits off its trailing whitespace,
						// which includes the appended padding. TrimEnd counts non-breaking spaces
						// as whitespace.
						string message = messageText_rec.Text;
						string adjuststr = message.TrimEnd ();
						string extrastr = message.Substring (adjuststr.Length);
						// The final text is the raw Message followed by that padding, so the
						// HTML-formatted value set a few lines above does not remain.
						messageText_rec.Text = _messageList [position].Message + extrastr;

						messageText_rec.SetLinkTextColor (Color.Blue);
						messagetime_rec.Text = Util.DateTimeToString (_messageList [position].MessageTime);
						if (_messageList [position].IsEvaporate) {
							messageText_rec.SetTextColor (Color.Coral);
						}
						// The badge is shown only for a broadcast to a known contact. In every
						// other case its visibility stays as the layout defines it.
						if (_messageList [position].IsBroadcast && isContactExists) {
							if (_messageList [position].IsBroadcast) {
								imgbrd.Visibility = ViewStates.Visible;
							} else {
								imgbrd.Visibility = ViewStates.Gone;
							}
						}
					}
					break;
				// Image rows for both sides use one layout. Side, background and status drive how
				// it looks.
				case (MsgFormat.Image):
				case (MsgFormat.Evaporate|MsgFormat.Image):
					{
						view = inflater.Inflate (Resource.Layout.fileimagereceiver, parent, false);
						var fileView = view.FindViewById<ImageView> (Resource.Id.filereceiverimage);
						var fileTime = view.FindViewById<TextView> (Resource.Id.filereceiverimageTime); 
						imglayoutpgBar = view.FindViewById<ProgressBar> (Resource.Id.imageprogressbar); 
						btnretry = view.FindViewById<Button> (Resource.Id.filerecbtnRetry);
						btncancel = view.FindViewById<ImageButton> (Resource.Id.fileBtnCancel);
						var fileImageLayout = view.FindViewById<RelativeLayout> (Resource.Id.fileimagelayout);
						var imgbrd = view.FindViewById<ImageView> (Resource.Id.imgBroadcast);
						var sentStatus = view.FindViewById<ImageView> (Resource.Id.imageRecvStatus);

						string filePath=string.Empty;
						// WrapContent parameters plus one alignment rule put the bubble on the
						// right for sent messages and on the left for received ones.
						RelativeLayout.LayoutParams lparameters = new RelativeLayout.LayoutParams (RelativeLayout.LayoutParams.WrapContent, RelativeLayout.LayoutParams.WrapContent);
						if (_messageList [position].IsMine) {
							lparameters.AddRule (LayoutRules.AlignParentRight);
							fileImageLayout.LayoutParameters = lparameters;
							// The background is set here and then replaced right away by the
							// evaporate or normal choice just below.
							fileImageLayout.SetBackgroundResource (Resource.Drawable.box_frame_primary_alt);
							if (_messageList [position].IsEvaporate) {
								fileImageLayout.SetBackgroundResource (Resource.Drawable.newsendevlop_popup);
							} else {
								fileImageLayout.SetBackgroundResource (Resource.Drawable.box_frame_primary_alt);
							}

							// A sent picture is expected on local storage already, so its path is
							// built at once.
							filePath = Util.LocalFileDirectory (_messageList [position].OpponentName, _messageList [position].Message);
							// Only Completed and Failed change the layout. Started and Not_started
							// leave the progress bar and cancel button as inflated.
							switch (_messageList [position].FileDownloadStatus) {
							case FileDownloadStatus.Completed:
								imglayoutpgBar.Visibility = ViewStates.Gone;
								btncancel.Visibility = ViewStates.Gone;

								break;
							case FileDownloadStatus.Failed:
								btnretry.Visibility = ViewStates.Visible;
								break;

							}

							if (filePath != string.Empty) {
								// Loads a bitmap scaled to 220 by 220. If it returns null, the
								// animated placeholder is shown in its place.
								Bitmap imgBmap = Util.LoadAndResizeBitmap (filePath, 220, 220);
								if (imgBmap != null) {
									progressDrawable.Stop ();
									fileView.SetImageBitmap (imgBmap);
								}
								else
								{
									fileView.SetImageDrawable(progressDrawable);
									progressDrawable.Start ();
								}

							}
						} else {
							sentStatus.Visibility = ViewStates.Gone;
							lparameters.AddRule (LayoutRules.AlignParentLeft);
							fileImageLayout.LayoutParameters = lparameters;

							if (_messageList [position].IsEvaporate) {
								fileImageLayout.SetBackgroundResource (Resource.Drawable.recevlop_popup);
							} else {
								fileImageLayout.SetBackgroundResource (Resource.Drawable.received_reply);
							}


							// The status is set to Started in memory before the download is
							// launched, so a later GetView for this row does not launch a second
							// download.
							if (_messageList [position].FileDownloadStatus == FileDownloadStatus.Not_started) {
								_messageList [position].FileDownloadStatus = FileDownloadStatus.Started;
								// The download runs on the thread pool, and its boolean result is
								// read in the continuation. On success the status becomes
								// Completed on the UI thread, but nothing redraws the row here, so
								// the picture appears the next time the list asks for this row.
								Task.Run (async () => {

									await FileManager.DownloadFile (_messageList [position].Message,
										_messageList [position].OpponentName, _messageList [position].Id).ContinueWith (t => {
										fileDownloaded = t.Result;
										context.RunOnUiThread (() => {
											if (fileDownloaded) {
												filePath = Util.LocalFileDirectory (_messageList [position].OpponentName, _messageList [position].Message);
												_messageList [position].FileDownloadStatus = FileDownloadStatus.Completed;
											}
										});
									});
								});
							} else if (_messageList [position].FileDownloadStatus == FileDownloadStatus.Failed) {
								// A failed download shows the retry button. Btnretry_Click then
								// restarts the transfer.
								btnretry.Visibility = ViewStates.Visible;
							} else {
								if(_messageList[position].FileDownloadStatus==FileDownloadStatus.Completed)
								{
									imglayoutpgBar.Visibility=ViewStates.Gone;
									btncancel.Visibility=ViewStates.Gone;

								}
								// Keeps only the last path segment and writes it back to the
								// model, so later path lookups use the bare name. For example,
								// "a/b/photo.jpg" becomes "photo.jpg".
								if (_messageList [position].Message.Contains ("/")) {
									string[] imgsplit = _messageList [position].Message.Split ('/');
									string imgname = imgsplit [imgsplit.Length - 1];
									_messageList [position].Message = imgname;

								}
								filePath = Util.LocalFileDirectory (_messageList [position].OpponentName, _messageList [position].Message);
							}


							// Within this branch the IsMine test is always false, so the bitmap is
							// loaded only after a received picture's download has completed.
							// Otherwise the placeholder animates.
							if (filePath != string.Empty && (!_messageList [position].IsMine && (_messageList [position].FileDownloadStatus == FileDownloadStatus.Completed))) {
								Bitmap imgBmap = Util.LoadAndResizeBitmap (filePath, 220, 220);
								if (imgBmap != null) {
									progressDrawable.Stop ();
									fileView.SetImageBitmap (imgBmap);
								}
								else
								{
									fileView.SetImageDrawable(progressDrawable);
									progressDrawable.Start ();
								}

							}
							else
							{
								fileView.SetImageDrawable(progressDrawable);
								progressDrawable.Start ();
							}

						}

						// The position is stored as a Java Integer in the Tag, and click handlers
						// cast it back to an int to find the message. Parsing the string form
						// gives back the same value.
						fileView.Tag = Java.Lang.Integer.ParseInt (position.ToString ());
						fileTime.Text = Util.DateTimeToString (_messageList [position].MessageTime);
						btnretry.Tag = Java.Lang.Integer.ParseInt (position.ToString ());
						// Each inflated button is new, so it gets exactly one subscription to this
						// handler.
						btnretry.Click += Btnretry_Click;
						// Copies this row's controls into locals so the cancel handler keeps
						// acting on its own row after the fields are reassigned by later GetView
						// calls.
						var rowProgress = imglayoutpgBar;
						var rowCancel = btncancel;
						var rowRetry = btnretry;
						// Cancel hides the progress bar and the cancel button and shows retry. It
						// does not stop a transfer that is already running.
						btncancel.Click+=(object sender, EventArgs e) =>
						{
							rowProgress.Visibility=ViewStates.Gone;
							rowCancel.Visibility=ViewStates.Gone;
							rowRetry.Visibility=ViewStates.Visible;
						};
					}

					break;
				case (MsgFormat.Video ):
				case (MsgFormat.Evaporate|MsgFormat.Video):
					{
						// Written but not read anywhere in this class.
						videoid = _messageList [position].Id;
						view = inflater.Inflate (Resource.Layout.filevideoreceiver, parent, false);
						fileVideoView = view.FindViewById<ImageView> (Resource.Id.filevideoreceiver);
						var videofileTime = view.FindViewById<TextView> (Resource.Id.videofilerecTime);
						videolayoutpgBar = view.FindViewById<ProgressBar> (Resource.Id.videoprogressbar); 
						btnretry = view.FindViewById<Button> (Resource.Id.filerecbtnRetry);
						btncancel = view.FindViewById<ImageButton> (Resource.Id.fileBtnCancel);
						var VideoLayout = view.FindViewById<RelativeLayout> (Resource.Id.videolayout);
						var sentStatus = view.FindViewById<ImageView> (Resource.Id.imageRecvStatus);
						var imgbrd = view.FindViewById<ImageView> (Resource.Id.imgBroadcast);
						videoduration = view.FindViewById<TextView> (Resource.Id.videoDuration);
						btnplay = view.FindViewById<ImageButton> (Resource.Id.btnplay);

						videoDefaultprogress=view.FindViewById<ProgressBar>(Resource.Id.imagevideoprogressbar);
						// A local variable that shadows the static field. All video-path logic
						// below uses this local.
						string videofilepath=string.Empty;

						RelativeLayout.LayoutParams lparameters = new RelativeLayout.LayoutParams (RelativeLayout.LayoutParams.WrapContent, RelativeLayout.LayoutParams.WrapContent);
						if (_messageList [position].IsMine) {
							lparameters.AddRule (LayoutRules.AlignParentRight);
							VideoLayout.LayoutParameters = lparameters;
							videofileTime.Text = Util.DateTimeToString (_messageList [position].MessageTime);
							if (_messageList [position].IsEvaporate) {
								VideoLayout.SetBackgroundResource (Resource.Drawable.newsendevlop_popup);

							} else {
								VideoLayout.SetBackgroundResource (Resource.Drawable.box_frame_primary_alt);

							}

							// A sent video gets its thumbnail and duration as soon as the file
							// exists, whatever its transfer status.
							videofilepath = Util.LocalFileDirectory (_messageList [position].OpponentName, _messageList [position].Message);
							if (System.IO.File.Exists (videofilepath)) {
								VideoDisplay (videofilepath);
							}
							// Completed swaps the spinners for the play button. Failed offers
							// retry. Other statuses keep the layout defaults.
							switch (_messageList [position].FileDownloadStatus) {
							case FileDownloadStatus.Completed:
								videoDefaultprogress.Visibility = ViewStates.Gone;
								videolayoutpgBar.Visibility = ViewStates.Gone;
								btncancel.Visibility = ViewStates.Gone;
								btnplay.Visibility = ViewStates.Visible;
								break;
							case FileDownloadStatus.Failed:
								videoDefaultprogress.Visibility = ViewStates.Gone;
								btnretry.Visibility = ViewStates.Visible;
								break;
							}

						} else {
							// A received row starts with the default spinner, send status,
							// progress bar and cancel button all hidden.
							videoDefaultprogress.Visibility = ViewStates.Gone;
							sentStatus.Visibility = ViewStates.Gone;
							videolayoutpgBar.Visibility = ViewStates.Gone;
							btncancel.Visibility = ViewStates.Gone;
							lparameters.AddRule (LayoutRules.AlignParentLeft);
							VideoLayout.LayoutParameters = lparameters;

							videofileTime.Text = Util.DateTimeToString (_messageList [position].MessageTime);
							if (_messageList [position].IsEvaporate) {
								VideoLayout.SetBackgroundResource (Resource.Drawable.recevlop_popup);

							} else {
								VideoLayout.SetBackgroundResource (Resource.Drawable.received_reply);

							}

							// Like the image branch, the status is set to Started before the
							// download starts. The download itself runs only when a network is
							// reported. Without one, the status still stays Started in memory, so
							// later redraws do not try again, and the retry handlers start it
							// anew.
							if (_messageList [position].FileDownloadStatus == FileDownloadStatus.Not_started) {
								_messageList [position].FileDownloadStatus = FileDownloadStatus.Started;
								btnretry.Visibility = ViewStates.Gone;
								// The lambda is posted to the UI thread. After the await, the
								// continuation sets the local path and status but does not redraw
								// the row.
								context.RunOnUiThread (async () =>
								{
									if (Util.IsNetworkAvailable) {
										await FileManager.DownloadFile (_messageList [position].Message,
											_messageList [position].OpponentName, _messageList [position].Id).ContinueWith (t => {
											fileDownloaded = t.Result;
											if (fileDownloaded) {
												videofilepath = Util.LocalFileDirectory (_messageList [position].OpponentName, _messageList [position].Message);

												_messageList [position].FileDownloadStatus = FileDownloadStatus.Completed;
											}
										});
									}
								});
							} else if (_messageList [position].FileDownloadStatus == FileDownloadStatus.Failed) {
								btnretry.Visibility = ViewStates.Visible;
							} else {
								// The path is built from Message before a possible trim of its
								// directory part below, so a name containing "/" is used as it is
								// on this pass.
								videofilepath = Util.LocalFileDirectory (_messageList [position].OpponentName, _messageList [position].Message);
								if(_messageList[position].FileDownloadStatus==FileDownloadStatus.Completed)
								{
									videolayoutpgBar.Visibility=ViewStates.Gone;
									btncancel.Visibility=ViewStates.Gone;
									btnplay.Visibility=ViewStates.Visible;
									VideoDisplay(videofilepath);
								}
								if (_messageList [position].Message.Contains ("/")) {
									string[] vidsplit = _messageList [position].Message.Split ('/');
									string vidname = vidsplit [vidsplit.Length - 1];
									_messageList [position].Message = vidname;
								}
							}
						}
						// Shared final step: a completed video with its file on disk gets its
						// thumbnail. Otherwise, any received row shows the animated placeholder.
						if (videofilepath != string.Empty && _messageList[position].FileDownloadStatus==FileDownloadStatus.Completed) {
							if (System.IO.File.Exists (videofilepath)) {
								progressDrawable.Stop ();
								VideoDisplay (videofilepath);

							} else {
								fileVideoView.SetImageDrawable (progressDrawable);
								progressDrawable.Start ();
							}

						} else if (!_messageList [position].IsMine) {
							fileVideoView.SetImageDrawable (progressDrawable);
							progressDrawable.Start ();
						}
						// The click handler acts on the video fields, which hold the controls of
						// the video row built most recently.
						videolayoutpgBar.Click += VideolayoutpgBar_Click;
						btnplay.Tag = Java.Lang.Integer.ParseInt (position.ToString ());
						btnplay.Click+=Btnplay_Click;
						btnretry.Tag = Java.Lang.Integer.ParseInt (position.ToString ());
						btnretry.Click += Btnretry_Click;
					}
					break;
				case (MsgFormat.File):
				case (MsgFormat.Evaporate|MsgFormat.File):
					{
						
						// Stored so that FileDisplay, called a few lines below, can find this
						// message again by id.
						fileid=_messageList[position].Id;
						view = inflater.Inflate (Resource.Layout.fileotherreceiver, parent, false);
						fileimageview=view.FindViewById<ImageView>(Resource.Id.fileotherview);
						filesenttime=view.FindViewById<TextView>(Resource.Id.otherrecfileurlTime);
						filename=view.FindViewById<TextView>(Resource.Id.filename);
						filesize=view.FindViewById<TextView>(Resource.Id.filesize);
						fileextension=view.FindViewById<TextView>(Resource.Id.fileextension);
						var fileDetailsLayout=view.FindViewById<RelativeLayout>(Resource.Id.filedetailslayout);
						filelayoutpgBar=view.FindViewById<ProgressBar>(Resource.Id.fileprogressbar);
						imageretry=view.FindViewById<ImageView>(Resource.Id.filerecbtnRetry);
						btncancel=view.FindViewById<ImageButton>(Resource.Id.fileBtnCancel);
						var imgbrd = view.FindViewById<ImageView> (Resource.Id.imgBroadcast);
						var sentStatus=view.FindViewById<ImageView>(Resource.Id.imageRecvStatus);

						RelativeLayout.LayoutParams lparameters = new RelativeLayout.LayoutParams (RelativeLayout.LayoutParams.WrapContent, RelativeLayout.LayoutParams.WrapContent);
						// The cancel button is hidden for every file row, whichever side it is on.
						btncancel.Visibility=ViewStates.Gone;
						if (_messageList [position].IsMine) {
							lparameters.AddRule (LayoutRules.AlignParentRight);
							fileDetailsLayout.LayoutParameters = lparameters;

							filesenttime.Text = Util.DateTimeToString (_messageList [position].MessageTime);
							if (_messageList [position].IsEvaporate) {
								fileDetailsLayout.SetBackgroundResource (Resource.Drawable.newsendevlop_popup);

							} else {
								fileDetailsLayout.SetBackgroundResource (Resource.Drawable.box_frame_primary_alt);

							}

							// Sets the static path that FileDisplay reads. When the file is
							// already on disk, its details are filled in at once.
							filetypepath = Util.LocalFileDirectory (_messageList [position].OpponentName, _messageList [position].Message);
							if(System.IO.File.Exists(filetypepath))
							{
								FileDisplay(filetypepath);
							}


							switch (_messageList [position].FileDownloadStatus) {
							case FileDownloadStatus.Completed:
								filelayoutpgBar.Visibility = ViewStates.Gone;
								btncancel.Visibility = ViewStates.Gone;
								fileimageview.Visibility = ViewStates.Visible;
								break;
							case FileDownloadStatus.Failed:
								imageretry.Visibility = ViewStates.Visible;
								filelayoutpgBar.Visibility = ViewStates.Gone;
								filename.Text = _messageList [position].Message;
								// Takes the text after the last dot as the extension. For
								// "report.pdf" this is index 6 + 1 = 7, giving "pdf". A name with
								// no dot gives -1 + 1 = 0, so the whole name is shown.
								int ex3 = _messageList [position].Message.LastIndexOf ('.') + 1;
								fileextension.Text = _messageList [position].Message.Substring (ex3);
								break;

							case FileDownloadStatus.Started:
								imageretry.Visibility = ViewStates.Gone;
								filelayoutpgBar.Visibility = ViewStates.Visible;
								filename.Text = _messageList [position].Message;
								int ex1 = _messageList [position].Message.LastIndexOf ('.') + 1;
								fileextension.Text = _messageList [position].Message.Substring (ex1);
								break;

							}

						} else {
							sentStatus.Visibility=ViewStates.Gone;
							btncancel.Visibility = ViewStates.Gone;
							filesize.Visibility = ViewStates.Gone;
							lparameters.AddRule (LayoutRules.AlignParentLeft);
							fileDetailsLayout.LayoutParameters = lparameters;

							filesenttime.Text = Util.DateTimeToString (_messageList [position].MessageTime);
							if (_messageList [position].IsEvaporate) {
								fileDetailsLayout.SetBackgroundResource (Resource.Drawable.recevlop_popup);

							} else {
								fileDetailsLayout.SetBackgroundResource (Resource.Drawable.received_reply);

							}

							// The name and extension are shown from the message text while the
							// download runs. Unlike the image and video branches, success here
							// calls NotifyDataSetChanged, so the row is rebuilt and reaches
							// FileDisplay.
							if (_messageList [position].FileDownloadStatus == FileDownloadStatus.Not_started) {
								_messageList [position].FileDownloadStatus = FileDownloadStatus.Started;
								filename.Text = _messageList [position].Message;
								int ex1 = _messageList [position].Message.LastIndexOf ('.') + 1;
								fileextension.Text = _messageList [position].Message.Substring (ex1);
								context.RunOnUiThread (async () =>
								{
									await FileManager.DownloadFile (_messageList [position].Message,
										_messageList [position].OpponentName, _messageList [position].Id).ContinueWith (t => {
										fileDownloaded = t.Result;
										if (fileDownloaded) {
											filetypepath = Util.LocalFileDirectory (_messageList [position].OpponentName, _messageList [position].Message);

											_messageList [position].FileDownloadStatus = FileDownloadStatus.Completed;
											context.RunOnUiThread (NotifyDataSetChanged);
										}
									});
								});
							} else if (_messageList [position].FileDownloadStatus == FileDownloadStatus.Failed) {
								imageretry.Visibility = ViewStates.Visible;
								filelayoutpgBar.Visibility = ViewStates.Gone;
								filename.Text = _messageList [position].Message;
								int ex2 = _messageList [position].Message.LastIndexOf ('.') + 1;
								fileextension.Text = _messageList [position].Message.Substring (ex2);

							} else {
								if(_messageList[position].FileDownloadStatus==FileDownloadStatus.Completed)
								{
									filelayoutpgBar.Visibility=ViewStates.Gone;
									btncancel.Visibility=ViewStates.Gone;
									fileimageview.Visibility=ViewStates.Visible;
									filesize.Visibility=ViewStates.Visible;
								}
								// Keeps only the final path segment in the model before building
								// the local path, so this branch looks the file up under its bare
								// name.
								if (_messageList [position].Message.Contains ("/")) {
									string[] split = _messageList [position].Message.Split ('/');
									string name = split [split.Length - 1];
									_messageList [position].Message = name;

								}
								filetypepath = Util.LocalFileDirectory (_messageList [position].OpponentName, _messageList [position].Message);
								// When the file is missing, the raw name and its extension are
								// shown, using the same last-dot rule as above.
								if (System.IO.File.Exists (filetypepath)) {
									FileDisplay (filetypepath);
								} else {
									filename.Text = _messageList [position].Message;
									int ex1 = _messageList [position].Message.LastIndexOf ('.') + 1;
									fileextension.Text = _messageList [position].Message.Substring (ex1);
								}

							}

						}
						// The retry image carries the row position for Imageretry_Click, which
						// uses it to find the message and its visible row.
						imageretry.Tag = Java.Lang.Integer.ParseInt (position.ToString ());
						imageretry.Click += Imageretry_Click;
					}
					break;
				case (MsgFormat.Audio):
				case (MsgFormat.Evaporate|MsgFormat.Audio):
					{
						// A local captured by this row's handlers. They use the message id to find
						// the row's current child view among the visible items.
						audioId=_messageList[position].Id;
						view = inflater.Inflate (Resource.Layout.conversation_audio_bubble, parent, false);
						audProfilePic=view.FindViewById<ImageView>(Resource.Id.imgProfilePicCallLog);
						ivPlay = view.FindViewById<ImageView>(Resource.Id.playaudioplay);
						ivPause = view.FindViewById<ImageView>(Resource.Id.playaudiopause);
						ivAudCancel=view.FindViewById<ImageView>(Resource.Id.audcanceltext);
						ivAudTransfor=view.FindViewById<ImageView>(Resource.Id.audretry);
						playChronometer = view.FindViewById< Chronometer >(Resource.Id.playchronometer);
						var audTimeText = view.FindViewById<TextView> (Resource.Id.audiorecTime);
						seekbar = view.FindViewById<SeekBar> (Resource.Id.mediaController);
						audProgressbar=view.FindViewById<ProgressBar>(Resource.Id.audiosndprogress);
						audioProgress=view.FindViewById<ProgressBar>(Resource.Id.audrecprogress);
						// The Tag holds the position, which the seek bar callbacks compare with
						// playPosition.
						seekbar.Tag=Java.Lang.Integer.ParseInt(position.ToString());
						seekbar.SetOnSeekBarChangeListener (this);
						var imgbrd = view.FindViewById<ImageView> (Resource.Id.imgBroadcast);
						 var audBrdSentStatus=view.FindViewById<ImageView>(Resource.Id.imageRecvStatus);
						var audLayout=view.FindViewById<RelativeLayout>(Resource.Id.audiolayout);

						// Play, pause, download progress and transfer icons start hidden. The
						// status checks below decide which to show.
						ivPause.Visibility=ViewStates.Gone;
						ivPlay.Visibility=ViewStates.Gone;
						audioProgress.Visibility = ViewStates.Gone;
						ivAudTransfor.Visibility=ViewStates.Gone;
						string audioPath=string.Empty;

						RelativeLayout.LayoutParams lparameters = new RelativeLayout.LayoutParams (RelativeLayout.LayoutParams.WrapContent, RelativeLayout.LayoutParams.WrapContent);
						// LayoutParams margins are in pixels.
						lparameters.TopMargin = 3;
					
						// The path is built before the side is known, because both the duration
						// probe and the play handler below use it.
						audioPath = Util.LocalFileDirectory (_messageList [position].OpponentName, _messageList [position].Message);

						ivAudCancel.Visibility = ViewStates.Gone;
						if (_messageList [position].IsMine) {
							
							lparameters.AddRule (LayoutRules.AlignParentRight);
							lparameters.RightMargin = 5;
							audLayout.LayoutParameters = lparameters;
							audProfilePic.SetBackgroundResource (Resource.Drawable.sender_avatarcallog);
							audTimeText.Text = Util.DateTimeToString (_messageList [position].MessageTime);
							if (_messageList [position].IsEvaporate) {
								audLayout.SetBackgroundResource (Resource.Drawable.newsendevlop_popup);

							} else {
								audLayout.SetBackgroundResource (Resource.Drawable.box_frame_primary_alt);

							}
							 if (_messageList [position].IsBroadcast) {
								 imgbrd.Visibility=ViewStates.Visible;
					           }
					           else{
						           imgbrd.Visibility=ViewStates.Gone;
					           }
							// Completed shows the play button and hides all transfer controls.
							// Failed turns the transfer icon into a retry icon.
							switch (_messageList [position].FileDownloadStatus) {
							case FileDownloadStatus.Completed:
								ivPlay.Visibility = ViewStates.Visible;

								audProgressbar.Visibility = ViewStates.Gone;

								audioProgress.Visibility = ViewStates.Gone;
								ivAudCancel.Visibility = ViewStates.Gone;
								ivAudTransfor.Visibility=ViewStates.Gone;

								break;
							case FileDownloadStatus.Failed:

								audProgressbar.Visibility = ViewStates.Gone;
								ivAudTransfor.SetImageResource (Resource.Drawable.reset_filetransfer);
								ivAudTransfor.Visibility = ViewStates.Visible;
								ivAudCancel.Visibility = ViewStates.Gone;
								break;
							}

						} else {
							
							lparameters.AddRule (LayoutRules.AlignParentLeft);
							lparameters.LeftMargin = 5;
							audLayout.LayoutParameters = lparameters;
							audProfilePic.SetBackgroundResource (Resource.Drawable.sender_avatarcallog);
							// Received rows show a download icon on the transfer button until the
							// status logic changes it.
							ivAudTransfor.SetImageResource(Resource.Drawable.message_image_download);
							if (_messageList [position].IsEvaporate) {
								audLayout.SetBackgroundResource (Resource.Drawable.recevlop_popup);

							} else {
								audLayout.SetBackgroundResource (Resource.Drawable.received_reply);

							}

							// The status is set to Started before the download. When the download
							// succeeds, a temporary MediaPlayer reads the clip's duration and
							// writes it into this row's chronometer if the row is on screen. A
							// failure to open the file is swallowed by the catch.
							if (_messageList [position].FileDownloadStatus == FileDownloadStatus.Not_started) {
								_messageList [position].FileDownloadStatus = FileDownloadStatus.Started;
								Task.Run (async () => {

									await FileManager.DownloadFile (_messageList [position].Message,
										_messageList [position].OpponentName, _messageList [position].Id).ContinueWith (t => {
										fileDownloaded = t.Result;
										context.RunOnUiThread (() => {
											if (fileDownloaded) {
												audioPath = Util.LocalFileDirectory (_messageList [position].OpponentName, _messageList [position].Message);
												_messageList [position].FileDownloadStatus = FileDownloadStatus.Completed;
												try{
													if (audioPath ==null) return;
													MediaPlayer mediaPlayer = MediaPlayer.Create ( context,Android.Net.Uri.FromFile (new Java.IO.File (audioPath)));
													int duration = mediaPlayer.Duration;
													mediaPlayer.Reset ();
													mediaPlayer.Release ();
													mediaPlayer = null;
													// Formats milliseconds as minutes and seconds. For
													// example, 75000 ms becomes "01:15".
													TimeSpan span = TimeSpan.FromMilliseconds (duration);
													string durationValue = span.ToString (@"mm\:ss");
													var firstListItemPosition = msglistview.FirstVisiblePosition;
													var lastListItemPosition = msglistview.LastVisiblePosition;

													// Child views are indexed from the first visible
													// item, so with first = 10 the item at index 12 is
													// child 2. Matching by message id keeps this correct
													// if the row has moved.
													for (int index = firstListItemPosition; index <= lastListItemPosition; index++) {
														if (audioId == GetConversationItem (index).Id) {
															view = msglistview.GetChildAt (index - firstListItemPosition);

															Chronometer PlayChronometer = view.FindViewById<Chronometer>(Resource.Id.playchronometer);
															if (view != null) {
																PlayChronometer.Text = durationValue;
															}
														}
													}
												}
												catch (Exception) {
												}
											}
										});
									});
								});
							} else if (_messageList [position].FileDownloadStatus == FileDownloadStatus.Failed) {
								audProgressbar.Visibility = ViewStates.Gone;
								ivAudTransfor.SetImageResource (Resource.Drawable.reset_filetransfer);
								ivAudTransfor.Visibility = ViewStates.Visible;
								ivAudCancel.Visibility = ViewStates.Gone;
							} else {
								if (_messageList [position].FileDownloadStatus == FileDownloadStatus.Completed) {
									ivPlay.Visibility = ViewStates.Visible;

									audProgressbar.Visibility = ViewStates.Gone;

									audioProgress.Visibility = ViewStates.Gone;
									ivAudCancel.Visibility = ViewStates.Gone;
									ivAudTransfor.Visibility = ViewStates.Gone;
								}

								if (_messageList [position].Message.Contains ("/")) {
									string[] audsplit = _messageList [position].Message.Split ('/');
									string audname = audsplit [audsplit.Length - 1];
									_messageList [position].Message = audname;
								}
							}
						}
						audTimeText.Text = Util.DateTimeToString (_messageList [position].MessageTime);
						// On a tap with a network available, the transfer icon is swapped for the
						// progress bar and cancel icon. A sent clip is uploaded again from its
						// local path. A received one is marked Started in the database, mirrored
						// in memory only if the database read confirms it, and then downloaded.
						ivAudTransfor.Click+=async (object sender, EventArgs e) => {
							if(Util.IsNetworkAvailable)
							{

							ivAudTransfor.Visibility = ViewStates.Gone;

							
							audProgressbar.Visibility = ViewStates.Visible;
							ivAudCancel.Visibility = ViewStates.Visible;
							
							if (_messageList [position].IsMine) {
								audioPath = Util.LocalFileDirectory (_messageList [position].OpponentName, _messageList [position].Message);
								await FileManager.UploadFile (audioPath, _messageList [position].Message, SharedPrefs.VoiceUserName, _messageList [position].Id);
							} else {
								await SMDatabase.DataAccess.UpdateFileStatus (_messageList [position].Id, FileDownloadStatus.Started);
								FileDownloadStatus fileDownlaod = SMDatabase.DataAccess.GetFileDownlaodStatus (_messageList [position].Id);
								if (fileDownlaod == FileDownloadStatus.Started) {
									_messageList [position].FileDownloadStatus = FileDownloadStatus.Started;
								}

								await FileManager.DownloadFile (_messageList [position].Message, _messageList [position].OpponentName, _messageList [position].Id);
							}
						}
						};

						// Reads the clip's length to fill the chronometer and set the seek bar
						// range. It does this for every sent clip, and for received ones only
						// after their download has completed. Any error leaves the layout's
						// default text.
						var durationPlayer = new MediaPlayer ();
						if (_messageList [position].IsMine) {
							try {
								durationPlayer.SetDataSource (audioPath);
								durationPlayer.Prepare ();
								length = durationPlayer.Duration;
								TimeSpan t = TimeSpan.FromMilliseconds (length);
								string durationValue = t.ToString (@"mm\:ss");
								playChronometer.Text = durationValue;
								seekbar.Max = length;
							}
							catch (Exception) {
							}
						} else if (_messageList[position].FileDownloadStatus==FileDownloadStatus.Completed) {
							try {
								durationPlayer.SetDataSource (audioPath);
								durationPlayer.Prepare ();
								length = durationPlayer.Duration;
								TimeSpan t = TimeSpan.FromMilliseconds (length);
								string durationValue = t.ToString (@"mm\:ss");
								playChronometer.Text = durationValue;

								seekbar.Max = length;

							}
							catch (Exception) {
							}
						}
						// The probe player is released whether or not preparing it succeeded.
						durationPlayer.Release ();


						ivPlay.Tag = Java.Lang.Integer.ParseInt (position.ToString ());
						// Records this row as the active one. It then re-fetches this row's
						// chronometer, buttons and seek bar into the fields, so PlayAudio,
						// seekUpdation and Player_Completion update this row. Playback resumes
						// from the seek bar's position, and a position of 0 starts from the
						// beginning.
						ivPlay.Click += (object sender, EventArgs e) => {
							playPosition=(int)((ImageView)sender).Tag;

							// When this row's play icon is not visible, the player is paused and
							// the icons reset before playback restarts below.
							if(ivPlay.Visibility!=ViewStates.Visible)
							{
								player.Pause();
								ivPlay.Visibility=ViewStates.Visible;
								ivPause.Visibility=ViewStates.Gone;
							}


							var firstListItemPosition = msglistview.FirstVisiblePosition;
							var lastListItemPosition = msglistview.LastVisiblePosition;

							for (int index = firstListItemPosition; index <= lastListItemPosition; index++) {
								if(audioId == GetConversationItem(index).Id)
								{
									view = msglistview.GetChildAt (index - firstListItemPosition);

									playChronometer= view.FindViewById<Chronometer>(Resource.Id.playchronometer);
									ivPause= view.FindViewById<ImageView>(Resource.Id.playaudiopause);
									ivPlay= view.FindViewById<ImageView>(Resource.Id.playaudioplay);
									seekbar = view.FindViewById<SeekBar> (Resource.Id.mediaController);
									if (view != null) {
										PlayAudio (audioPath, seekbar.Progress);
										ivPause.Visibility=ViewStates.Visible;
										ivPlay.Visibility=ViewStates.Gone;
									}
								}
							}
						};
						// Pausing stops the 100 ms progress loop as well as the player. Without a
						// player, a toast is shown instead.
						ivPause.Click += (object sender, EventArgs e) => {
							try {
							
							if(player!=null)
							{
								player.Pause ();
								seekHandler.RemoveCallbacks (run);
								ivPlay.Visibility = ViewStates.Visible;
								ivPause.Visibility = ViewStates.Gone;
							}
							else
							{
								Toast.MakeText (context,"Player not initialized", ToastLength.Short).Show();

							}
						}
							catch(Exception)
							{

							}

						};
						
					}
					break;
				case (MsgFormat.Contact):
				case (MsgFormat.Evaporate|MsgFormat.Contact):
					{
						// The contact layout is inflated and its views are looked up, but no
						// content is set, so the row shows the layout's defaults plus the status
						// icon added after the switch.
						view = inflater.Inflate (Resource.Layout.conversation_messagesender_contact, parent, false);

						var contactImage = view.FindViewById<ImageView> (Resource.Id.imgProfilePicCallLog);
						var contactName = view.FindViewById<TextView> (Resource.Id.name_text_view);
						var imgbrd = view.FindViewById<ImageView> (Resource.Id.imgBroadcast);
						var time1 = view.FindViewById<TextView> (Resource.Id.text_view_recv_time);
						var brdstatus = view.FindViewById<ImageView> (Resource.Id.imageRecvStatus);
					}
					break;
				case (MsgFormat.Location):
				case (MsgFormat.Evaporate|MsgFormat.Location):
					{
						// Location rows follow the image flow, but the map picture is loaded
						// through Picasso with an error drawable instead of a direct bitmap
						// decode.
						view = inflater.Inflate (Resource.Layout.mapimagereceiver, parent, false);
						var locView = view.FindViewById<ImageView> (Resource.Id.filereceiverimage);
						var locTime = view.FindViewById<TextView> (Resource.Id.filereceiverimageTime);
						imglayoutpgBar = view.FindViewById<ProgressBar> (Resource.Id.imageprogressbar); 
						btnretry = view.FindViewById<Button> (Resource.Id.filerecbtnRetry);
						btncancel = view.FindViewById<ImageButton> (Resource.Id.fileBtnCancel);
						var locImageLayout = view.FindViewById<RelativeLayout> (Resource.Id.fileimagelayout); 
						var imgbrd = view.FindViewById<ImageView> (Resource.Id.imgBroadcast);
						var sentStatus = view.FindViewById<ImageView> (Resource.Id.imageRecvStatus);

						string locfilePath=string.Empty;
						RelativeLayout.LayoutParams lparameters = new RelativeLayout.LayoutParams (RelativeLayout.LayoutParams.WrapContent, RelativeLayout.LayoutParams.WrapContent);
						if (_messageList [position].IsMine) {
							lparameters.AddRule (LayoutRules.AlignParentRight);
							locImageLayout.LayoutParameters = lparameters;
							if (_messageList [position].IsEvaporate) {
								locImageLayout.SetBackgroundResource (Resource.Drawable.newsendevlop_popup);
							} else {
								locImageLayout.SetBackgroundResource (Resource.Drawable.box_frame_primary_alt);
							}

							locfilePath = Util.LocalFileDirectory (_messageList [position].OpponentName, _messageList [position].Message);
							switch (_messageList [position].FileDownloadStatus) {
							case FileDownloadStatus.Completed:
								imglayoutpgBar.Visibility = ViewStates.Gone;
								btncancel.Visibility = ViewStates.Gone;
								break;
							case FileDownloadStatus.Failed:
								btnretry.Visibility = ViewStates.Visible;
								break;

							} 
						} else {
							sentStatus.Visibility = ViewStates.Gone;
							lparameters.AddRule (LayoutRules.AlignParentLeft);
							locImageLayout.LayoutParameters = lparameters;

							if (_messageList [position].IsEvaporate) {
								locImageLayout.SetBackgroundResource (Resource.Drawable.recevlop_popup);
							} else {
								locImageLayout.SetBackgroundResource (Resource.Drawable.received_reply);
							}

							// Marked Started before the download, as in the image branch. Success
							// records the path and Completed status but does not redraw the row.
							if (_messageList [position].FileDownloadStatus == FileDownloadStatus.Not_started) {
								_messageList [position].FileDownloadStatus = FileDownloadStatus.Started;

								Task.Run (async () => {
									await FileManager.DownloadFile (_messageList [position].Message,
										_messageList [position].OpponentName, _messageList [position].Id).ContinueWith (t => {
										fileDownloaded = t.Result;
										context.RunOnUiThread (() => {
											if (fileDownloaded) {
												locfilePath = Util.LocalFileDirectory (_messageList [position].OpponentName, _messageList [position].Message);
												_messageList [position].FileDownloadStatus = FileDownloadStatus.Completed;
											}
										});
									});
								});

							} else if (_messageList [position].FileDownloadStatus == FileDownloadStatus.Failed) {
								btnretry.Visibility = ViewStates.Visible;
							} else {
								if(_messageList[position].FileDownloadStatus==FileDownloadStatus.Completed)
								{
									imglayoutpgBar.Visibility=ViewStates.Gone;
									btncancel.Visibility=ViewStates.Gone;
								}
								if (_messageList [position].Message.Contains ("/")) {
									string[] imgsplit = _messageList [position].Message.Split ('/');
									string imgname = imgsplit [imgsplit.Length - 1];
									_messageList [position].Message = imgname;
								}
								locfilePath = Util.LocalFileDirectory (_messageList [position].OpponentName, _messageList [position].Message);
							}

						}

						// Any sent location has a path at this point, so it is handed to Picasso
						// even if the file is missing, and then the error drawable is shown. A
						// received location that is still downloading keeps an empty path and
						// shows the placeholder.
						if (locfilePath != string.Empty) {
							progressDrawable.Stop ();
							Picasso.With (context).Load (new Java.IO.File (locfilePath)).Error(Resource.Drawable.ic_nophotos_tb).Resize (220, 220).Into (locView);

						}
						else
						{
							locView.SetImageDrawable(progressDrawable);
							progressDrawable.Start ();
						}


						locView.Tag = Java.Lang.Integer.ParseInt (position.ToString ());
						locTime.Text = Util.DateTimeToString (_messageList [position].MessageTime);
						btnretry.Tag = Java.Lang.Integer.ParseInt (position.ToString ());
						btnretry.Click += Btnretry_Click;
						var rowProgress = imglayoutpgBar;
						var rowCancel = btncancel;
						var rowRetry = btnretry;
						btncancel.Click += (object sender, EventArgs e) =>
						{
							rowProgress.Visibility=ViewStates.Gone;
							rowCancel.Visibility=ViewStates.Gone;
							rowRetry.Visibility=ViewStates.Visible;
						};
					}
					break;
				// Event rows are plain log lines that show the message text and nothing else.
				case MsgFormat.Event:
					{
						view = inflater.Inflate (Resource.Layout.conversation_messagelog, parent, false);
						var txtEvent = view.FindViewById<TextView> (Resource.Id.txt_event);
						txtEvent.Text = _messageList [position].Message;
						break;
					}

				}
				//displaying msg status icon
				if (_messageList [position].IsMine) {
					var imgMsgstatus = view.FindViewById<ImageView> (Resource.Id.imageRecvStatus);
					MessageStatus mStatus = _messageList [position].MessageStatus;
					var opponent = _messageList [position].OpponentName;
					var isContact = SMDatabase.DataAccess.IsContactExists (opponent);
					if (isContact) {
						switch (mStatus) {
						case MessageStatus.Sent:
							imgMsgstatus.SetImageResource (Resource.Drawable.ic_tick);
							break;
						case MessageStatus.Unsent:
							imgMsgstatus.SetImageResource (Resource.Drawable.ic_tick_failed);
							break;

						case MessageStatus.Delivered:
							imgMsgstatus.SetImageResource (Resource.Drawable.ic_double_tick);
							break;
						case MessageStatus.Seen:
							imgMsgstatus.SetImageResource (Resource.Drawable.ic_double_tick);
							break;
						}
					} else {
						imgMsgstatus.Visibility = ViewStates.Gone;
					}

				}

				//displaying selection(onlongclick) view
					if (_SelectedItemIds.Get(position)) {
						view.SetBackgroundColor(Android.Graphics.Color.ParseColor("#9EC0FF"));
					}
			
				return view;
			} catch (Exception e) {
				if (Insights.IsInitialized) {
					var newData = new Dictionary<string, string> ();
					newData.Add ("source file", "ConversationAdapter.cs");
					newData.Add ("method name", "GetView");
					newData.Add ("Issue", e.Message);
					Insights.Report (e, newData);
				} 
				return view;
			}
		}


		/// <summary>
		/// Retry handler for file rows. When the transfer had failed, it finds the visible row
		/// holding the same message and swaps the retry image for the progress bar. It then uploads
		/// again for a sent file, or for a received one marks it Started in the database, mirrors
		/// that in memory if the database read confirms it, and downloads. Nothing here redraws the
		/// row when the transfer ends.
		/// </summary>
		async void Imageretry_Click (object sender, EventArgs e)
		{
			var  position = (int)((ImageView)sender).Tag;
			string filePath;


			if (_messageList [position].FileDownloadStatus == FileDownloadStatus.Failed ) {

			var firstListItemPosition = msglistview.FirstVisiblePosition;
				var lastListItemPosition =  msglistview.LastVisiblePosition;

				for (int index = firstListItemPosition; index <= lastListItemPosition; index++) {
					if (_messageList [position].Id == GetConversationItem (index).Id) {
						View view = msglistview.GetChildAt (index - firstListItemPosition);

						ImageView imgretry = (ImageView)view.FindViewById (Resource.Id.filerecbtnRetry);
						ProgressBar imgPb = (ProgressBar)view.FindViewById (Resource.Id.fileprogressbar);

						imgretry.Visibility = ViewStates.Gone;
						imgPb.Visibility = ViewStates.Visible;

					}
				}
			}
	        
			if(_messageList[position].IsMine)
			{

				string opponentname = _messageList [position].OpponentName;
				 filePath = Util.LocalFileDirectory(opponentname,_messageList[position].Message);
				await FileManager.UploadFile (filePath, _messageList [position].Message, SharedPrefs.VoiceUserName, _messageList [position].Id);
			}
			else
			{
				await SMDatabase.DataAccess.UpdateFileStatus (_messageList [position].Id, FileDownloadStatus.Started);
				FileDownloadStatus fileDownlaod = SMDatabase.DataAccess.GetFileDownlaodStatus (_messageList [position].Id);
				if (fileDownlaod == FileDownloadStatus.Started) {
					_messageList [position].FileDownloadStatus = FileDownloadStatus.Started;
				}

				await FileManager.DownloadFile (_messageList [position].Message, _messageList [position].OpponentName, _messageList [position].Id);
			}


		}
		/// <summary>
		/// Shows a video's thumbnail and duration in the video fields, which hold the controls of
		/// the video row built most recently. Thumbnails are cached as PNGs named after the video,
		/// so "clip.mp4" is looked up as "clip.png". Errors are swallowed.
		/// </summary>
		private void VideoDisplay(string  videofilepath)
		{
			try
			{
				if(System.IO.File.Exists(videofilepath))
				{
					string filename=System.IO.Path.GetFileNameWithoutExtension(videofilepath);
					string thumbnailsdestinationpath=Util.LocalThumbnailsDirectory(filename +".png");
					if(System.IO.File.Exists(thumbnailsdestinationpath))
					{
						Picasso.With (context).Load(new Java.IO.File(thumbnailsdestinationpath)).Resize(220, 220).Error(Resource.Drawable.ic_nophotos_tb).Into (fileVideoView);
					}
					else
					{
						// When no cached thumbnail exists, a mini thumbnail is made and cropped to
						// 220 by 220. Its input bitmap is recycled, and the result is shown and
						// saved for next time. Reading Result blocks the calling thread until each
						// step finishes.
						Bitmap b=ThumbnailUtils.CreateVideoThumbnailAsync (videofilepath, ThumbnailKind.MiniKind).Result;
						if (b != null) {

							b = ThumbnailUtils.ExtractThumbnailAsync(b, 220, 220, ThumnailExtractOptions.RecycleInput).Result;
							fileVideoView.SetImageBitmap (b);


							Util.StoreImage (b, thumbnailsdestinationpath);
						}
						else
						{
							fileVideoView.SetImageResource(Resource.Drawable.emptyimg);
						}
					}


					// A temporary player is opened only to read the duration, then reset and
					// released. For example, 95000 ms is shown as "01:35".
					MediaPlayer mediaPlayer=Android.Media.MediaPlayer.Create(context,Android.Net.Uri.FromFile(new Java.IO.File(videofilepath)));
					int duration =mediaPlayer.Duration;
					mediaPlayer.Reset();
					mediaPlayer.Release();
					mediaPlayer = null;
					TimeSpan t = TimeSpan.FromMilliseconds(duration);
					string durationValue = t.ToString(@"mm\:ss");
					videoduration.Text=durationValue;
				}
			}
			catch(Exception)
			{

			}
		}

		/// <summary>
		/// Resets the video fields' controls to a retry state and puts the progress back to 0.
		/// </summary>
		void VideolayoutpgBar_Click (object sender, EventArgs e)
		{
			btnretry.Visibility=ViewStates.Visible;
			btnplay.Visibility=ViewStates.Gone;
			videolayoutpgBar.Visibility=ViewStates.Gone;
			btncancel.Visibility=ViewStates.Gone;
			videolayoutpgBar.Progress=0;

		}
		/// <summary>
		/// Retry handler shared by the image, video and location rows. It follows the same steps as
		/// Imageretry_Click, except that it only hides the retry button and shows no progress bar.
		/// </summary>
		async void Btnretry_Click (object sender, EventArgs e)
		{
			var  position = (int)((Button)sender).Tag;
			string filePath;


			if (_messageList [position].FileDownloadStatus == FileDownloadStatus.Failed ) {

				var firstListItemPosition = msglistview.FirstVisiblePosition;
				var lastListItemPosition =  msglistview.LastVisiblePosition;

				for (int index = firstListItemPosition; index <= lastListItemPosition; index++) {
					if (_messageList [position].Id == GetConversationItem (index).Id) {
						View view = msglistview.GetChildAt (index - firstListItemPosition);

						Button imgretry = (Button)view.FindViewById (Resource.Id.filerecbtnRetry);

						imgretry.Visibility = ViewStates.Gone;

					}
				}
			}

			if(_messageList[position].IsMine)
			{

				string opponentname = _messageList [position].OpponentName;
				filePath = Util.LocalFileDirectory(opponentname,_messageList[position].Message);
				await FileManager.UploadFile (filePath, _messageList [position].Message, SharedPrefs.VoiceUserName, _messageList [position].Id);
			}
			else
			{
				await SMDatabase.DataAccess.UpdateFileStatus (_messageList [position].Id, FileDownloadStatus.Started);
				FileDownloadStatus fileDownlaod = SMDatabase.DataAccess.GetFileDownlaodStatus (_messageList [position].Id);
				if (fileDownlaod == FileDownloadStatus.Started) {
					_messageList [position].FileDownloadStatus = FileDownloadStatus.Started;
				}

				await FileManager.DownloadFile (_messageList [position].Message, _messageList [position].OpponentName, _messageList [position].Id);
			}

		}

		/// <summary>
		/// Opens the full-screen viewer for the tapped row, passing the file name, the opponent's
		/// name and whether the message is the user's own.
		/// </summary>
		void Btnplay_Click (object sender, EventArgs e)
		{
			int position = (int)((ImageButton)sender).Tag;
			Intent fileViewIntent = new Intent(context, typeof(FileFullViewActivity));
			fileViewIntent.PutExtra("filename", _messageList [position].Message);
			fileViewIntent.PutExtra ("selcontactname", _messageList [position].OpponentName);
			fileViewIntent.PutExtra ("msgfrom",_messageList [position].IsMine);
			context.StartActivity (fileViewIntent);
		}

		/// <summary>
		/// Fills the file fields with the name, size, extension and icon, and makes the icon open
		/// the file. It runs only when the given path exists. The opponent name comes from the
		/// message whose id is in fileid. If no message has that id, the -1 index throws and the
		/// catch ends the call.
		/// </summary>
		public  void FileDisplay(string filetypePath)
		{
			try
			{


				if(filetypePath!=string.Empty && System.IO.File.Exists(filetypePath))
				{
					int position =GetItemPositionByMsgId(fileid);
					string username=_messageList[position].OpponentName;


					// Reads the static filetypepath, which every caller sets to the same value it
					// passes in, for the displayed names. The parameter supplies the size and
					// extension.
					if(filetypepath!=string.Empty)
					{
						context.RunOnUiThread (() =>
						{
							string fileNameWithExt=System.IO.Path.GetFileName(filetypepath);
							string nameWithoutExt=System.IO.Path.GetFileNameWithoutExtension(filetypepath);
							System.IO.FileInfo fileInfo =new System.IO.FileInfo(filetypePath.ToString());
							// The extension loses its dot, so ".pdf" becomes "pdf". This text also
							// picks the icon drawable.
							string extension = System.IO.Path.GetExtension(filetypePath).Replace(".","");
							filesize.Text = Util.CalculateFileSize(fileInfo.Length);
							fileextension.Text=extension;
							fileimageview.SetImageDrawable(Util.GetFileExtensionDrawable(extension));
							filename.Text=nameWithoutExt;


							fileimageview.Click+=(object sender, EventArgs e) =>
							{	
								Util.FileOpen(context,filetypePath,fileNameWithExt,username);
							};
						});
					}
					else
					{
						Toast.MakeText (context, "FilePath is Empty", ToastLength.Short).Show ();
					}
				}
			}
			catch(Exception)
			{

			}
		}
	
		/// <summary>
		/// Runnable body posted by seekHandler. Each run refreshes the progress once and schedules
		/// the next run.
		/// </summary>
		public void Run() {
			seekUpdation();
		}

		/// <summary>
		/// Releases any earlier player and plays the file from the start, or from the seek bar
		/// field's position when the given value is not 0. run.Run() is called directly once, and
		/// it then keeps posting itself every 100 ms. A missing file shows a toast instead.
		/// </summary>
		public void PlayAudio(string path, int duration){
			try{

			if (path != null && System.IO.File.Exists (path))
			{
				if (player != null)
					player.Release ();
				player = new MediaPlayer ();
				if (duration == 0) {
					player.SetDataSource (path);
					player.Prepare ();
					length = player.Duration;
					TimeSpan t = TimeSpan.FromMilliseconds (length);
					string durationValue = t.ToString (@"mm\:ss");
					time = durationValue;
					run.Run();
					player.Start ();
				} else {
					player.SetDataSource (path);
					player.Prepare ();
					length = player.Duration;
					TimeSpan t = TimeSpan.FromMilliseconds (length);
					string durationValue = t.ToString (@"mm\:ss");
					time = durationValue;
					player.SeekTo (seekbar.Progress);
					run.Run();
						player.Start ();
				}
			}
			else
			{
				Toast.MakeText (context,"Sorry unable to find the file", ToastLength.Short).Show();
			}
			// Removing the handler before adding it leaves exactly one Completion subscription on
			// the current player. If the file was missing and no player exists, this throws and
			// the catch ends the call.
			player.Completion -= Player_Completion;
			player.Completion += Player_Completion;
			}
			catch (Exception)
			{
			}

		}

		/// <summary>
		/// Playback reached the end: the icons go back to play, the bar goes back to 0, and the
		/// player is released and set to null. The progress loop is also stopped.
		/// </summary>
		void Player_Completion (object sender, EventArgs e)
		{
			try{
				ivPlay.Visibility = ViewStates.Visible;
				ivPause.Visibility = ViewStates.Gone;

				seekbar.Progress = 0;
				player.Reset ();
				player.Release ();
				player = null;
				seekHandler.RemoveCallbacks (run);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Copies the player position in milliseconds into the seek bar and chronometer, for
		/// example 65400 ms shows "01:05", and posts the next update in 100 ms. After the player is
		/// set to null, the first line throws, the catch skips the repost, and the loop ends.
		/// </summary>
		public void seekUpdation()  {
			try{
			seekbar.Progress = player.CurrentPosition;
			seekHandler.PostDelayed (run, 100);
			seekbar.Max = player.Duration;
			var seekdur=seekbar.Progress;
			TimeSpan t = TimeSpan.FromMilliseconds (seekdur);
			string durationValue = t.ToString (@"mm\:ss");
			playChronometer.Text = durationValue;
			}
			catch (Exception)
			{
			}
		}



		/// <summary>
		/// Reacts only to user drags on the active row while it is playing. It switches the icons
		/// to the paused look and seeks to the seek bar field's progress.
		/// </summary>
		public void OnProgressChanged(SeekBar seekBar, int progress, bool fromUser) {
			int currentpos = (int)seekBar.Tag;
			if (fromUser && player != null && currentpos==playPosition && ivPlay.Visibility!=ViewStates.Visible) {

				ivPlay.Visibility=ViewStates.Visible;
				ivPause.Visibility=ViewStates.Gone;

				player.SeekTo(seekbar.Progress);
			}
		}

		/// <summary>
		/// Pauses the player when the user starts dragging the active row's bar during playback.
		/// </summary>
		public void OnStartTrackingTouch(SeekBar seekBar) {
			int currentpos = (int)seekBar.Tag;
			if (ivPlay.Visibility == ViewStates.Gone && player != null && currentpos==playPosition) {
				player.Pause();

				ivPlay.Visibility=ViewStates.Visible;
				ivPause.Visibility=ViewStates.Gone;
			}
		}

		/// <summary>
		/// On release over the active row, it seeks to the chosen position and starts playback,
		/// including when the player was already paused before the drag.
		/// </summary>
		public void OnStopTrackingTouch(SeekBar seekBar) {
			int currentpos = (int)seekBar.Tag;
			if (player != null && currentpos==playPosition) {
				//current position in milliseconds
				player.SeekTo(seekbar.Progress);
				player.Start();
				//set the pause icon again which got disabled after our intervention earlier
				ivPlay.Visibility=ViewStates.Gone;
				ivPause.Visibility=ViewStates.Visible;
			}
		}


		/// <summary>
		/// One row per message in the shared list.
		/// </summary>
		public override int Count {
			get { return _messageList.Count; }
		}

		//get selectedcount//
		public bool ToggleSelection (int position)
		{
			// Flips the row's selection and returns its new state. SelectView redraws the list
			// each time.
			SelectView (position, !_SelectedItemIds.Get (position));
			return _SelectedItemIds.Get (position);
		}

		public void RemoveSelection ()
		{
			// Replaces the set instead of clearing it, so an array returned earlier by
			// GetSelectedIds keeps its old contents.
			_SelectedItemIds = new SparseBooleanArray ();
			this.NotifyDataSetChanged ();
		}

		public void SelectView (int position, bool value)
		{
			// Only true values are stored, which keeps Size() equal to the number of selected
			// rows.
			if (value)
				_SelectedItemIds.Put (position, value);
			else
				_SelectedItemIds.Delete (position);
			this.NotifyDataSetChanged ();
		}

		public int GetSelectedCount ()
		{
			return _SelectedItemIds.Size ();
		}

		/// <summary>
		/// Returns the live array, keyed by list position.
		/// </summary>
		public SparseBooleanArray GetSelectedIds ()
		{
			return _SelectedItemIds;
		}
		/// <summary>
		/// Linear search that returns the first position whose message has this id, or -1 when none
		/// does.
		/// </summary>
		public int  GetItemPositionByMsgId(int MsgId)
		{
			for (int index = 0; index < Count; index++) {
				if(GetConversationItem(index).Id == MsgId)
				{
					return index;

				}
			}
			return -1;
		}
	}
}
