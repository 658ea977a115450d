// Stand-in for com.lanleria.controls (CircleImageView): an ImageView drawn as a circle with a border.
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;

namespace com.lanleria.controls
{
	public partial class CircleImageView : Android.Widget.ImageView
	{
		public CircleImageView(Context context) : base(context)
		{
		}

		public int BorderColor { get; set; } = unchecked((int)0xFF000000);

		public int BorderWidth { get; set; }

		internal override void Apply(XElement e, Resources res)
		{
			base.Apply(e, res);
			var width = (string)e.Attribute(Android.Support.Design.Widget.TabLayout.AppNs + "border_width");
			// dp is taken as plain pixels here; Android scales dp by density.
			if (width != null && int.TryParse(width.Replace("dp", "").Replace("px", ""), out var w))
				BorderWidth = w;
		}
	}
}
