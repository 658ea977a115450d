// Stand-in for Square.Picasso: loads an image file off the main thread, resizes/crops/transforms it, caches it, and sets it on an ImageView on the main thread.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Widget;

namespace Square.Picasso
{
	public interface ITransformation
	{
		Bitmap Transform(Bitmap source);

		string Key { get; }
	}

	public sealed partial class Picasso : Java.Lang.Object
	{
		static readonly Picasso instance = new Picasso();
		/// <summary>
		/// Entries are never evicted in this stub, unlike Picasso, whose memory cache is a
		/// size-bounded LRU.
		/// </summary>
		static readonly Dictionary<string, Bitmap> cache = new Dictionary<string, Bitmap>();

		Picasso()
		{
		}

		public static Picasso With(Context context) => instance;

		public RequestCreator Load(Java.IO.File file) => new RequestCreator(file?.Path);

		public RequestCreator Load(string path) => new RequestCreator(path);

		/// <summary>Forgets the cached images of the file, so the next Load reads it again.</summary>
		public void Invalidate(Java.IO.File file)
		{
			lock (cache)
				foreach (var key in cache.Keys.Where(k => k.StartsWith(file.Path + "|")).ToList())
					cache.Remove(key);
		}

		internal static Bitmap Cached(string key, Func<Bitmap> load)
		{
			lock (cache)
				if (cache.TryGetValue(key, out var hit))
					return hit;
			var bitmap = load();
			if (bitmap != null)
				lock (cache)
					cache[key] = bitmap;
			return bitmap;
		}
	}

	public sealed partial class RequestCreator : Java.Lang.Object
	{
		readonly string path;
		readonly List<ITransformation> transformations = new List<ITransformation>();
		int width, height, placeholder, error;
		bool centerCrop;

		internal RequestCreator(string path)
		{
			this.path = path;
		}

		/// <summary>
		/// Zero or negative sizes are accepted here, while Picasso rejects a negative width or
		/// height, or both being zero.
		/// </summary>
		public RequestCreator Resize(int targetWidth, int targetHeight)
		{
			width = targetWidth;
			height = targetHeight;
			return this;
		}

		public RequestCreator CenterCrop()
		{
			centerCrop = true;
			return this;
		}

		public RequestCreator Placeholder(int resId)
		{
			placeholder = resId;
			return this;
		}

		public RequestCreator Error(int resId)
		{
			error = resId;
			return this;
		}

		public RequestCreator Transform(ITransformation transformation)
		{
			transformations.Add(transformation);
			return this;
		}

		/// <summary>Shows the placeholder now, then the image (or the error drawable if it cannot be read) once loaded.</summary>
		public void Into(ImageView target)
		{
			if (centerCrop && (width == 0 || height == 0))
				throw new InvalidOperationException("Center crop requires calling resize with positive width and height.");
			if (placeholder != 0)
				target.SetImageResource(placeholder);
			var key = path + "|" + width + "x" + height + (centerCrop ? "c" : "") + string.Concat(transformations.Select(t => "|" + t.Key));
			// A null path shows the error drawable here, where Picasso keeps only the placeholder.
			// An earlier request on the same view is not cancelled either, so its result can still
			// land on the view.
			Task.Run(() => path == null ? null : Picasso.Cached(key, Decode)).ContinueWith(t =>
			{
				var bitmap = t.IsFaulted ? null : t.Result;
				Looper.MainLooper.Post(() =>
				{
					if (bitmap != null)
						target.SetImageBitmap(bitmap);
					else if (error != 0)
						target.SetImageResource(error);
				});
			});
		}

		Bitmap Decode()
		{
			var bitmap = BitmapFactory.DecodeFile(path);
			if (bitmap == null)
				return null;
			if (width > 0 && height > 0)
			{
				if (centerCrop)
				{
					var scale = Math.Max((double)width / bitmap.Width, (double)height / bitmap.Height);
					var scaled = Bitmap.CreateScaledBitmap(bitmap, Math.Max(width, (int)Math.Ceiling(bitmap.Width * scale)), Math.Max(height, (int)Math.Ceiling(bitmap.Height * scale)), true);
					bitmap = Bitmap.CreateBitmap(scaled, (scaled.Width - width) / 2, (scaled.Height - height) / 2, width, height);
				}
				else
					bitmap = Bitmap.CreateScaledBitmap(bitmap, width, height, true);
			}
			foreach (var t in transformations)
			{
				bitmap = t.Transform(bitmap);
				if (bitmap == null)
					return null;
			}
			return bitmap;
		}
	}
}
