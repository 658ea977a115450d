// Stand-in for Android.Graphics.Drawables and Resources.GetDrawable: drawables from Resources/drawable (pictures, animation lists) or a plain colour.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace Android.Graphics.Drawables
{
	public partial class Drawable : Java.Lang.Object
	{
		/// <summary>The drawable resource it came from, or 0.</summary>
		public int ResourceId { get; internal set; }
	}

	public partial class ColorDrawable : Drawable
	{
		public ColorDrawable(Color color)
		{
			Color = color;
		}

		public Color Color { get; set; }
	}

	public partial class BitmapDrawable : Drawable
	{
		public BitmapDrawable(Android.Content.Res.Resources res, Bitmap bitmap)
		{
			Bitmap = bitmap;
		}

		public Bitmap Bitmap { get; }
	}

	/// <summary>An animation-list: its frames run while it is started.</summary>
	public partial class AnimationDrawable : Drawable
	{
		public int NumberOfFrames { get; internal set; }

		public bool IsRunning { get; private set; }

		public void Start() => IsRunning = true;

		public void Stop() => IsRunning = false;
	}
}

namespace Android.Content.Res
{
	public partial class Resources
	{
		/// <summary>Resources/drawable*/&lt;name&gt;.(png|jpg|xml) of the drawable id, or null.</summary>
		internal string DrawableFile(int id)
		{
			var name = NameOf("Drawable", id);
			if (name == null || !Directory.Exists(Dir))
				return null;
			return Directory.GetDirectories(Dir, "drawable*").OrderBy(d => d.Length)
				.SelectMany(d => new[] { ".png", ".jpg", ".xml" }.Select(ext => System.IO.Path.Combine(d, name + ext)))
				.FirstOrDefault(File.Exists);
		}

		public Drawable GetDrawable(int id)
		{
			var file = DrawableFile(id);
			Drawable d;
			if (file != null && file.EndsWith(".xml"))
			{
				var root = XElement.Load(file);
				d = root.Name.LocalName == "animation-list" ? new AnimationDrawable { NumberOfFrames = root.Elements("item").Count() } : new Drawable();
			}
			else if (file != null)
				d = new BitmapDrawable(this, BitmapFactory.DecodeFile(file));
			else if (NameOf("Drawable", id) != null)
				d = new Drawable();
			else
				throw new NotFoundException("Resource ID #0x" + id.ToString("x"));
			d.ResourceId = id;
			return d;
		}

		/// <summary>The id of a resource named name of type defType ("drawable", "id", "string", "layout"...), or 0.</summary>
		public int GetIdentifier(string name, string defType, string defPackage)
		{
			if (string.IsNullOrEmpty(defType) || string.IsNullOrEmpty(name))
				return 0;
			return IdOf(char.ToUpperInvariant(defType[0]) + defType.Substring(1), name);
		}
	}
}
