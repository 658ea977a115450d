// Stand-in for the resource designer classes of the Android libraries the app links (AndroidHUD, ZXing.Net.Mobile, MvvmLight, SQLCipher,
// com.lanleria.controls, StickyListHeaders): the ids the app's Resource.UpdateIdValues hands them.

namespace com.lanleria.controls
{
	public partial class Resource
	{
		public partial class Attribute
		{
			/// <summary>
			/// Each id stays 0 until the app's UpdateIdValues sets it; generated designer classes
			/// start with the library's own ids.
			/// </summary>
			public static int border_color;
			public static int border_width;
		}
		public partial class String
		{
			public static int library_name;
		}
		public partial class Styleable
		{
			/// <summary>
			/// Null until assigned, unlike a generated designer class, which starts it as an array
			/// of attribute ids.
			/// </summary>
			public static int[] CircleImageView;
			public static int CircleImageView_border_color;
			public static int CircleImageView_border_width;
		}
	}
}

namespace com.refractored.components.stickylistheaders
{
	public partial class Resource
	{
		public partial class String
		{
			public static int ApplicationName;
			public static int Hello;
		}
	}
}

namespace AndroidHUD
{
	public partial class Resource
	{
		public partial class Attribute
		{
			public static int ahBarColor;
			public static int ahBarLength;
			public static int ahBarWidth;
			public static int ahCircleColor;
			public static int ahDelayMillis;
			public static int ahRadius;
			public static int ahRimColor;
			public static int ahRimWidth;
			public static int ahSpinSpeed;
			public static int ahText;
			public static int ahTextColor;
			public static int ahTextSize;
		}
		public partial class Drawable
		{
			public static int ic_errorstatus;
			public static int ic_successstatus;
			public static int roundedbg;
			public static int roundedbgdark;
		}
		public partial class Id
		{
			public static int loadingImage;
			public static int loadingProgressBar;
			public static int loadingProgressWheel;
			public static int textViewStatus;
		}
		public partial class Layout
		{
			public static int loading;
			public static int loadingimage;
			public static int loadingprogress;
		}
		public partial class String
		{
			public static int library_name;
		}
		public partial class Styleable
		{
			/// <summary>
			/// Likewise null until the app assigns it.
			/// </summary>
			public static int[] ProgressWheel;
			public static int ProgressWheel_ahBarColor;
			public static int ProgressWheel_ahBarLength;
			public static int ProgressWheel_ahBarWidth;
			public static int ProgressWheel_ahCircleColor;
			public static int ProgressWheel_ahDelayMillis;
			public static int ProgressWheel_ahRadius;
			public static int ProgressWheel_ahRimColor;
			public static int ProgressWheel_ahRimWidth;
			public static int ProgressWheel_ahSpinSpeed;
			public static int ProgressWheel_ahText;
			public static int ProgressWheel_ahTextColor;
			public static int ProgressWheel_ahTextSize;
		}
	}
}

namespace GalaSoft.MvvmLight
{
	public partial class Resource
	{
		public partial class String
		{
			public static int ApplicationName;
			public static int Hello;
		}
	}
}

namespace Mono.Data.Sqlcipher
{
	public partial class Resource
	{
		public partial class String
		{
			public static int library_name;
		}
	}
}

namespace ZXing.Mobile
{
	public partial class Resource
	{
		public partial class Id
		{
			public static int contentFrame;
		}
		public partial class Layout
		{
			public static int zxingscanneractivitylayout;
			public static int zxingscannerfragmentlayout;
		}
	}
}
