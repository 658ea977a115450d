// Stand-in for core Android members that the Support/library stand-ins call but other helpers own (lead: widgets, Java.Lang; system: Graphics, Service). DELETE THIS FILE when merging their branches.
using System;
using Android.Content;

namespace Java.Lang
{
	public interface ICharSequence
	{
	}

	public partial class String : Object, ICharSequence
	{
		readonly string value;

		public String(string value)
		{
			this.value = value;
		}

		public override string ToString() => value;
	}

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

	public partial class CompoundButton : Button
	{
		public CompoundButton(Context context) : base(context)
		{
		}

		public virtual bool Checked { get; set; }

		public event EventHandler<CheckedChangeEventArgs> CheckedChange;

		public partial class CheckedChangeEventArgs : EventArgs
		{
			public CheckedChangeEventArgs(bool isChecked)
			{
				IsChecked = isChecked;
			}

			public bool IsChecked { get; }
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

namespace Android.Content
{
	public partial class DialogClickEventArgs : EventArgs
	{
		public DialogClickEventArgs(int which)
		{
			Which = which;
		}

		public int Which { get; }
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
