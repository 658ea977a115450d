// Stand-in for Android.Support.V7.Widget (appcompat v7): Toolbar and SwitchCompat.
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Views;

namespace Android.Support.V7.Widget
{
	/// <summary>A bar in the layout; as the activity's action bar (SetSupportActionBar) it shows the title.</summary>
	public partial class Toolbar : ViewGroup
	{
		public Toolbar(Context context) : base(context)
		{
		}

		public string Title { get; set; }

		public string Subtitle { get; set; }

		internal override void Apply(XElement e, Resources res)
		{
			base.Apply(e, res);
			Title = res.Text((string)e.Attribute(Design.Widget.TabLayout.AppNs + "title"));
		}

		internal override string Describe() => Title == null ? null : "\"" + Title + "\"" + (Subtitle != null ? " \"" + Subtitle + "\"" : "");
	}

	public partial class SwitchCompat : Android.Widget.CompoundButton
	{
		public SwitchCompat(Context context) : base(context)
		{
		}
	}
}
