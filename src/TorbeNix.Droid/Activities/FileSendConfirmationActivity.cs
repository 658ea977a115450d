/*
 * Shows a preview of a file before it is sent to a contact. OnCreate reads the file path, source
 * and message type from intent extras and draws a preview: a video thumbnail with a play button, a
 * Picasso-loaded image, or a camera photo rotated by its EXIF orientation. It then wires the
 * buttons. Tapping send opens ConversationActivity with the path, name and file type in normal
 * format, and long-pressing send opens it in Evaporate format. Cancel and the Up arrow hand the
 * file to Util.DeleteSelectedFile and close the screen. The "MessageType" strings "Image",
 * "Video", "CameraImg" and "Location" choose both the preview and the FileType extra.
 */
namespace TorbeNix.Droid
{
	using Android.App;
	using Android.Content;
	using Android.Content.PM;
	using Android.Graphics;
	using Android.OS;
	using Android.Provider;
	using Android.Support.V7.App;
	using Android.Views;
	using Android.Widget;
	using SecureMessaging.Shared.Core;
	using static TorbeNix.Droid.SMDatabase;
	using TorbeNix.Core;
	using Square.Picasso;
	using Java.IO;
	using Android.Media;
	using System;

	[Activity(Label = "FileSendConfirmationActivity", Theme = "@style/MyHomeTheme", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
	public class FileSendConfirmationActivity : PinProtectedActivity
	{
		#region fields

		private string selectedname, filepath, fileName, fileExtension, fileFrom, messagesendtype;
		private ImageView camimage;
		private Button btnsend, btncancel;
		private VideoView videoview;
		private ImageButton playicon;
		private MediaController mediaControls;
		/// <summary>
		/// Playback offset passed to SeekTo once the video is prepared. No code here assigns it
		/// after initialization, so Prepared starts playback from the beginning.
		/// </summary>
		int position = 0;
		private string username;

		#endregion

		#region events

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			// The Secure window flag stops screenshots and hides the preview from the recent-apps
			// thumbnail.
			Window.SetFlags(Android.Views.WindowManagerFlags.Secure, Android.Views.WindowManagerFlags.Secure);
			SetContentView(Resource.Layout.FileSendConfirmation);

			this.selectedname = this.Intent.GetStringExtra("ChatSelectedName") ?? "default";
			this.username = this.Intent.GetStringExtra("ConversationContact") ?? "default";
			string msgType = this.Intent.GetStringExtra("MsgType") ?? "default";
			this.fileFrom = this.Intent.GetStringExtra("FileFrom") ?? "default";
			Bitmap Bitmapimage = (Bitmap)this.Intent.GetParcelableExtra("MapImage");
			this.messagesendtype = this.Intent.GetStringExtra("MessageType") ?? "default";

			// FilePath has no fallback. The extension runs from the last dot and the name is the
			// last slash segment, so "/sdcard/a/pic.jpg" gives ".jpg" and "pic.jpg".
			this.filepath = this.Intent.GetStringExtra("FilePath");
			fileExtension = filepath.Substring(filepath.LastIndexOf("."));
			string[] split = filepath.Split('/');
			fileName = split[split.Length - 1];

			var actionBar = SupportActionBar;
			// Enabling Up / Back navigation
			actionBar.SetDisplayHomeAsUpEnabled(true);
			actionBar.Title = "Send to " + this.selectedname;

			camimage = this.FindViewById<ImageView>(Resource.Id.cameraImgVw);
			videoview = FindViewById<VideoView>(Resource.Id.vwVideoPreview);
			btnsend = this.FindViewById<Button>(Resource.Id.sendImgButton);
			btncancel = this.FindViewById<Button>(Resource.Id.cancelImgButton);
			this.playicon = this.FindViewById<ImageButton>(Resource.Id.playButton);
			int width = 220;
			int height = 220;
			Bitmap bmp = null;

			if (messagesendtype.Equals("Video"))
			{
				// The video thumbnail is made at MiniKind size, then cropped to 220x220 with the
				// source bitmap recycled. The .Result calls wait for each async step on this
				// thread.
				bmp = ThumbnailUtils.CreateVideoThumbnailAsync(this.filepath, ThumbnailKind.MiniKind).Result;
				bmp = ThumbnailUtils.ExtractThumbnailAsync(bmp, width, height, ThumnailExtractOptions.RecycleInput).Result;
			}

			if (this.messagesendtype.Equals("Location"))
			{
				Picasso.With(this).Load(new File(this.filepath)).Into(camimage);
			}
			// The source check is separate from the message-type checks, so a camera file gets its
			// bitmap built here whatever its message type.
			if (fileFrom.Equals("Camera"))
			{
				bmp = Util.LoadAndResizeBitmap(filepath, height, width);
				Android.Graphics.Matrix matrix = new Android.Graphics.Matrix();
				int rotation = 0;

				try
				{

					var exif = new ExifInterface(filepath);
					// Only the three rotate tags map to an angle; any other value, or a failure to
					// read EXIF, leaves the rotation at 0.
					var orientation = exif.GetAttributeInt(ExifInterface.TagOrientation, (int)Android.Media.Orientation.Normal);

					switch (orientation)
					{
						case (int)Android.Media.Orientation.Rotate90:
							rotation = 90;
							break;
						case (int)Android.Media.Orientation.Rotate180:
							rotation = 180;
							break;
						case (int)Android.Media.Orientation.Rotate270:
							rotation = 270;
							break;
					}

				}
				catch (Exception)
				{
				}
				// With no EXIF rotation, a landscape bitmap (say 220 wide by 165 high) is turned
				// 90 degrees into portrait; otherwise the EXIF angle is applied.
				if (rotation == 0 && bmp.Width > bmp.Height)
				{
					matrix.PostRotate(90);
				}
				else
				{
					matrix.PostRotate(rotation);
				}
				bmp = Bitmap.CreateBitmap(bmp, 0, 0, bmp.Width, bmp.Height,
						   matrix, true);
				// The rotated bitmap goes to Util.StoreImage with the same path that the send
				// intent later carries.
				Util.StoreImage(bmp, this.filepath);
			}
			else if (!fileFrom.Equals("Camera") && this.messagesendtype.Equals("Image"))
			{

				try
				{
					// Gallery images are loaded through PicassoTransformation(1024, 768), and the
					// noimage drawable is shown if loading fails.
					Picasso.With(this).Load(new File(filepath)).Transform(new PicassoTransformation(1024, 768)).
					Error(Resource.Drawable.noimage).
					Into(camimage);
				}
				catch (Exception ex)
				{

				}
			}

			// bmp is only set by the video and camera branches, so gallery and location previews
			// skip this block.
			if (bmp != null)
			{
				if (messagesendtype.Equals("Image"))
				{
					Picasso.With(this).Load(new File(this.filepath)).
					Resize(220, 220).CenterCrop().
					Into(camimage);
				}
				if (this.messagesendtype.Equals("Video"))
				{

					this.camimage.SetImageBitmap(bmp);
					this.playicon.Visibility = ViewStates.Visible;

					// Clicking play swaps the thumbnail for the VideoView. The MediaController is
					// created on the first click and reused after that.
					this.playicon.Click += (sender, e) =>
					{
						this.videoview.Visibility = ViewStates.Visible;
						this.camimage.Visibility = ViewStates.Gone;
						this.playicon.Visibility = ViewStates.Gone;

						// we have a video to display
						if (this.mediaControls == null)
						{
							// create controls for the video
							this.mediaControls = new MediaController(this);
						}

						if (this.filepath != null)
						{
							try
							{
								// set the media controller in the VideoView
								this.videoview.SetMediaController(this.mediaControls);

								// set the uri of the video to be played
								this.videoview.SetVideoPath(this.filepath);
							}
							catch (Exception ex)
							{
								Toast.MakeText(this, "Unable to play the video with selected path", ToastLength.Short).Show();
							}
						}
						else
						{
							Toast.MakeText(this, "Unable to play the video with selected path", ToastLength.Short).Show();
						}
						this.videoview.RequestFocus();
					};

					// Prepared fires after SetVideoPath has loaded the file, which is when seeking
					// and starting become possible.
					this.videoview.Prepared += (sender, e) =>
					{
						// seek to the exact second when this activity was stopped
						this.videoview.SeekTo(this.position);

						// if we don't call start, then the video would freeze on the
						// first frame
						if (this.position == 0)
						{
							this.videoview.Start();
						}
						else
						{
							// this will freeze the video on the current frame
							// if this activity is becoming visible after a stop
							this.videoview.Pause();
						}
					};
				}
			}

			// Send forwards the ConversationContact extra unchanged and uses the None format.
			// NewTask|ClearTop removes any activities above an existing ConversationActivity. A
			// message type outside the four listed leaves FileType unset.
			this.btnsend.Click += async (sender, e) =>
			{
				var userName = this.username;

				Intent conversationIntent = new Intent(this, typeof(ConversationActivity));
				conversationIntent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop);
				conversationIntent.PutExtra("ConversationContact", userName);
				conversationIntent.PutExtra("FileName", fileName);
				conversationIntent.PutExtra("FilePath", this.filepath);
				conversationIntent.PutExtra("MsgFormat", MsgFormat.None.ToString());
				if (messagesendtype.Equals("Image"))
				{
					conversationIntent.PutExtra("FileType", MsgFormat.Image.ToString());
				}
				else if (messagesendtype.Equals("Video"))
				{
					conversationIntent.PutExtra("FileType", MsgFormat.Video.ToString());
				}
				else if (messagesendtype.Equals("CameraImg"))
				{
					conversationIntent.PutExtra("FileType", MsgFormat.Image.ToString());
				}
				else if (messagesendtype.Equals("Location"))
				{
					conversationIntent.PutExtra("FileType", MsgFormat.Location.ToString());
				}

				StartActivity(conversationIntent);
				Finish();
			};

			this.btncancel.Click += (sender, e) =>
			{
				// Cancel resolves the user name from the display name through GetUsername rather
				// than using the ConversationContact extra.
				var userName = SMDatabase.DataAccess.GetUsername(selectedname);
				Util.DeleteSelectedFile(fileName, userName);
				this.Finish();
			};

			// A long press on send takes the evaporating path instead of the normal send.
			this.btnsend.LongClick += this.EvaporateFileShare;
		}

		/// <summary>
		/// The name is looked up from the display name, but a result containing "recipients" is
		/// replaced by the ConversationContact extra. Unlike a normal send, no FilePath extra is
		/// added, "CameraImg" gets no FileType, and this screen stays open.
		/// </summary>
		private void EvaporateFileShare(object sender, View.LongClickEventArgs e)
		{
			var userName = SMDatabase.DataAccess.GetUsername(selectedname);
			if (userName.Contains("recipients"))
			{
				userName = string.Empty;
				userName = this.username;
			}

			Intent conversationIntent = new Intent(this, typeof(ConversationActivity));
			conversationIntent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop);
			conversationIntent.PutExtra("ConversationContact", userName);
			conversationIntent.PutExtra("FileName", fileName);

			if (messagesendtype.Equals("Image"))
			{
				conversationIntent.PutExtra("FileType", MsgFormat.Image.ToString());
			}
			else if (messagesendtype.Equals("Video"))
			{
				conversationIntent.PutExtra("FileType", MsgFormat.Video.ToString());
			}
			else if (messagesendtype.Equals("Location"))
			{
				conversationIntent.PutExtra("FileType", MsgFormat.Location.ToString());
			}

			conversationIntent.PutExtra("MsgFormat", MsgFormat.Evaporate.ToString());
			StartActivity(conversationIntent);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			int id = item.ItemId;

			// The Up arrow deletes the file like cancel does. Any exception from the lookup or
			// delete is swallowed so the screen still closes and the event is reported as handled.
			if (id == Android.Resource.Id.Home)
			{
				try
				{
					var userName = SMDatabase.DataAccess.GetUsername(selectedname);
					Util.DeleteSelectedFile(this.fileName, userName);
				}
				catch (Exception ex)
				{
				}

				this.Finish();
				return true;
			}

			return base.OnOptionsItemSelected(item);
		}

		/// <summary>
		/// These lifecycle overrides only call the base implementation.
		/// </summary>
		protected override void OnResume()
		{
			base.OnResume();
		}

		protected override void OnPause()
		{
			base.OnPause();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
		}

		public override void OnBackPressed()
		{
			base.OnBackPressed();
		}
		#endregion
	}
}
