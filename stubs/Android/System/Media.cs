// Stand-in for Android.Media: microphone (silence of the recorded length), players and ring tones (timed, no sound), audio routing, EXIF and thumbnails.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.OS;
using SkiaSharp;

namespace Android.Media
{
	public enum AudioSource
	{
		Default = 0,
		Mic = 1,
		VoiceCommunication = 7
	}

	public enum ChannelIn
	{
		Mono = 16,
		Stereo = 12
	}

	public enum Encoding
	{
		Pcm16bit = 2,
		Pcm8bit = 3
	}

	public enum RecordState
	{
		Stopped = 1,
		Recording = 3
	}

	/// <summary>The microphone: Read blocks as long as real recording would and gives silence.</summary>
	public partial class AudioRecord : Java.Lang.Object
	{
		readonly int bytesPerSecond;
		readonly Stopwatch clock = new Stopwatch();
		long bytesGiven;

		/// <summary>
		/// audioSource and bufferSizeInBytes are not used, and no argument is checked, where
		/// Android's AudioRecord uses both.
		/// </summary>
		public AudioRecord(AudioSource audioSource, int sampleRateInHz, ChannelIn channelConfig, Encoding audioFormat, int bufferSizeInBytes)
		{
			bytesPerSecond = sampleRateInHz * (channelConfig == ChannelIn.Stereo ? 2 : 1) * (audioFormat == Encoding.Pcm16bit ? 2 : 1);
		}

		public RecordState RecordingState { get; private set; } = RecordState.Stopped;

		public void StartRecording()
		{
			bytesGiven = 0;
			clock.Restart();
			RecordingState = RecordState.Recording;
		}

		/// <summary>Waits until some sound has been "recorded" since the last read and returns its bytes (zeros); -3 when not recording.</summary>
		public int Read(byte[] audioData, int offsetInBytes, int sizeInBytes)
		{
			while (true)
			{
				if (RecordingState != RecordState.Recording)
					return -3;
				var due = clock.ElapsedMilliseconds * bytesPerSecond / 1000 - bytesGiven;
				due -= due % 2;
				if (due >= Math.Min(sizeInBytes, bytesPerSecond / 50))
				{
					var n = (int)Math.Min(due, sizeInBytes);
					Array.Clear(audioData, offsetInBytes, n);
					bytesGiven += n;
					return n;
				}
				Thread.Sleep(20);
			}
		}

		public void Stop()
		{
			RecordingState = RecordState.Stopped;
			clock.Stop();
		}

		public void Release() => Stop();
	}

	/// <summary>A player without sound: it keeps the position and reports completion after the file's duration (WAV files are measured; others have 0).</summary>
	public partial class MediaPlayer : Java.Lang.Object
	{
		string source;
		readonly Stopwatch clock = new Stopwatch();
		int startedAt;
		Timer done;

		public event EventHandler Completion;

		/// <summary>
		/// A missing file throws Java.IO.IOException from SetDataSource here, where Android's
		/// MediaPlayer.create returns null.
		/// </summary>
		public static MediaPlayer Create(Context context, Android.Net.Uri uri)
		{
			var p = new MediaPlayer();
			p.SetDataSource(uri.Path);
			p.Prepare();
			return p;
		}

		public void SetDataSource(string path)
		{
			if (!File.Exists(path))
				throw new Java.IO.IOException("setDataSource failed: " + path);
			source = path;
		}

		public void Prepare()
		{
			if (source == null)
				throw new Java.Lang.IllegalStateException("no data source");
			Duration = WavDurationMs(source);
		}

		public int Duration { get; private set; }

		public bool IsPlaying => clock.IsRunning;

		public int CurrentPosition => Math.Min(Duration, startedAt + (int)clock.ElapsedMilliseconds);

		public void Start()
		{
			clock.Start();
			done?.Dispose();
			var left = Math.Max(0, Duration - CurrentPosition);
			var looper = Looper.MainLooper;
			done = new Timer(_ =>
			{
				Pause();
				startedAt = Duration;
				looper.Post(() => Completion?.Invoke(this, EventArgs.Empty));
			}, null, left, Timeout.Infinite);
		}

		public void Pause()
		{
			startedAt = CurrentPosition;
			clock.Reset();
			done?.Dispose();
			done = null;
		}

		/// <summary>
		/// Stop only pauses, so Start can resume at once, where Android's MediaPlayer must be
		/// prepared again after Stop.
		/// </summary>
		public void Stop() => Pause();

		public void SeekTo(int msec)
		{
			var playing = IsPlaying;
			Pause();
			startedAt = Math.Max(0, Math.Min(Duration, msec));
			if (playing)
				Start();
		}

		public void Reset()
		{
			Pause();
			source = null;
			startedAt = 0;
			Duration = 0;
		}

		public void Release() => Reset();

		static int WavDurationMs(string path)
		{
			try
			{
				using (var r = new BinaryReader(File.OpenRead(path)))
				{
					if (new string(r.ReadChars(4)) != "RIFF")
						return 0;
					r.ReadInt32();
					if (new string(r.ReadChars(4)) != "WAVE")
						return 0;
					int byteRate = 0;
					while (r.BaseStream.Position + 8 <= r.BaseStream.Length)
					{
						var id = new string(r.ReadChars(4));
						var size = r.ReadInt32();
						if (id == "fmt ")
						{
							r.ReadBytes(8);
							byteRate = r.ReadInt32();
							r.ReadBytes(size - 12);
						}
						else if (id == "data")
						{
							var len = Math.Min(size < 0 ? long.MaxValue : size, r.BaseStream.Length - r.BaseStream.Position);
							return byteRate > 0 ? (int)(len * 1000 / byteRate) : 0;
						}
						else
							r.BaseStream.Seek(size, SeekOrigin.Current);
					}
				}
			}
			catch (IOException)
			{
			}
			return 0;
		}
	}

	public enum Mode
	{
		Current = -1,
		Normal = 0,
		Ringtone = 1,
		InCall = 2,
		InCommunication = 3
	}

	public partial class AudioManager : Java.Lang.Object
	{
		public Mode Mode { get; set; } = Mode.Normal;

		public bool SpeakerphoneOn { get; set; }
	}

	public enum RingtoneType
	{
		Ringtone = 1,
		Notification = 2,
		Alarm = 4
	}

	public partial class Ringtone : Java.Lang.Object
	{
		internal Ringtone(Android.Net.Uri uri)
		{
			Uri = uri;
		}

		internal Android.Net.Uri Uri { get; }

		public bool IsPlaying { get; private set; }

		/// <summary>No speaker here: the sound is written to the log.</summary>
		public void Play()
		{
			IsPlaying = true;
			Android.Util.Log.Info("Ringtone", "play " + Uri);
		}

		public void Stop() => IsPlaying = false;
	}

	public static partial class RingtoneManager
	{
		public static Android.Net.Uri GetDefaultUri(RingtoneType type) => Android.Net.Uri.Parse("content://settings/system/" + type.ToString().ToLowerInvariant());

		public static Ringtone GetRingtone(Context context, Android.Net.Uri ringtoneUri) => ringtoneUri == null ? null : new Ringtone(ringtoneUri);
	}

	public enum Orientation
	{
		Undefined = 0,
		Normal = 1,
		FlipHorizontal = 2,
		Rotate180 = 3,
		FlipVertical = 4,
		Transpose = 5,
		Rotate90 = 6,
		Transverse = 7,
		Rotate270 = 8
	}

	/// <summary>Reads a picture's EXIF orientation (through SkiaSharp's decoder).</summary>
	public partial class ExifInterface : Java.Lang.Object
	{
		public const string TagOrientation = "Orientation";
		readonly int orientation;

		public ExifInterface(string filename)
		{
			if (!File.Exists(filename))
				throw new Java.IO.IOException("No such file: " + filename);
			using (var codec = SKCodec.Create(filename))
				orientation = codec == null ? 0 : (int)codec.EncodedOrigin;
		}

		/// <summary>
		/// Only the orientation tag is read, so any other tag gives defaultValue, where Android's
		/// ExifInterface returns the value the file stores.
		/// </summary>
		public int GetAttributeInt(string tag, int defaultValue) => tag == TagOrientation && orientation > 0 ? orientation : defaultValue;
	}

	public enum ThumnailExtractOptions
	{
		None = 0,
		RecycleInput = 2
	}

	public static partial class ThumbnailUtils
	{
		/// <summary>No video decoder here: a video has no thumbnail (null), as when Android cannot read the file.</summary>
		public static Task<Bitmap> CreateVideoThumbnailAsync(string filePath, Android.Provider.ThumbnailKind kind) => Task.FromResult<Bitmap>(null);

		/// <summary>The centre of source scaled to fill width x height.</summary>
		public static Task<Bitmap> ExtractThumbnailAsync(Bitmap source, int width, int height, ThumnailExtractOptions options)
		{
			return Task.Run(() =>
			{
				if (source == null)
					return null;
				var scale = Math.Max((float)width / source.Width, (float)height / source.Height);
				int w = Math.Min(source.Width, (int)Math.Ceiling(width / scale)), h = Math.Min(source.Height, (int)Math.Ceiling(height / scale));
				var part = Bitmap.CreateBitmap(source, (source.Width - w) / 2, (source.Height - h) / 2, w, h);
				var thumb = Bitmap.CreateScaledBitmap(part, width, height, true);
				part.Recycle();
				if ((options & ThumnailExtractOptions.RecycleInput) != 0)
					source.Recycle();
				return thumb;
			});
		}
	}
}
