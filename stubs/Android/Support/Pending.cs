// Stand-in for core Android members that the Support/library stand-ins call but other helpers own and main lacks yet (lead: ImageView images, EditText selection, Java.Lang.Class/IOException, string->Java object; system: Bitmap, Drawable, Service). DELETE THIS FILE (or the parts the owners' merges bring) when merging.
using System;
using Android.Content;

namespace Java.Lang
{
	public partial class Class : Object
	{
		internal Class(Type type)
		{
			Name = type.FullName;
			SimpleName = type.Name;
		}

		public string Name { get; }

		public string SimpleName { get; }
	}
}

namespace Android.Graphics
{
	public partial class Bitmap
	{
		public int Width { get; private set; }

		public int Height { get; private set; }

		public enum Config
		{
			Argb8888
		}

		public static Bitmap CreateBitmap(int width, int height, Config config) => new Bitmap { Width = width, Height = height };

		public static Bitmap CreateScaledBitmap(Bitmap src, int width, int height, bool filter) => new Bitmap { Width = width, Height = height };
	}

	public static partial class BitmapFactory
	{
		public static Bitmap DecodeFile(string path) => System.IO.File.Exists(path) ? new Bitmap() : null;
	}
}

namespace Android.Graphics.Drawables
{
	public partial class Drawable : Java.Lang.Object
	{
	}
}

namespace Android.Widget
{
	public partial class ImageView
	{
		public void SetImageResource(int resId)
		{
		}

		public void SetImageBitmap(Android.Graphics.Bitmap bm)
		{
		}
	}

}

namespace Android.App
{
	public partial class Service : Android.Content.ContextWrapper
	{
		public virtual void OnCreate()
		{
		}

		public virtual void OnDestroy()
		{
		}
	}
}


namespace Java.Lang
{
	public partial class Object
	{
		public static implicit operator Object(string s) => new String(s);
	}
}

namespace Android.Widget
{
	public partial class EditText
	{
		public int SelectionStart { get; private set; } = -1;

		public int SelectionEnd => SelectionStart;

		public void SetSelection(int index) => SelectionStart = index;
	}
}

namespace Java.IO
{
	public partial class IOException : System.Exception
	{
		public IOException(string message) : base(message)
		{
		}
	}
}

namespace Android.Graphics
{
	public partial class Bitmap
	{
		public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height) => new Bitmap { Width = width, Height = height };
	}
}
