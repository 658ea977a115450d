// Stand-in for the <fragment android:name="..."/> layout element and the framework's Android.App.Fragment / Activity.FragmentManager (what Google Maps' MapFragment builds on).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Views;

namespace Android.App
{
	public partial class Activity
	{
		/// <summary>The framework fragments of the activity (those its layout's &lt;fragment&gt; elements made).</summary>
		public FragmentManager FragmentManager => FragmentManager.Of(this);
	}

	public partial class Fragment : Java.Lang.Object
	{
		public Fragment()
		{
		}

		public Activity Activity { get; internal set; }

		public View View { get; internal set; }

		public int Id { get; internal set; }

		public Bundle Arguments { get; set; }

		public virtual void OnCreate(Bundle savedInstanceState)
		{
		}

		public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
	}

	public partial class FragmentManager : Java.Lang.Object
	{
		static readonly ConditionalWeakTable<Activity, FragmentManager> managers = new ConditionalWeakTable<Activity, FragmentManager>();
		readonly List<Fragment> fragments = new List<Fragment>();
		readonly Activity activity;

		FragmentManager(Activity activity)
		{
			this.activity = activity;
		}

		internal static FragmentManager Of(Activity activity) => managers.GetValue(activity, a => new FragmentManager(a));

		public Fragment FindFragmentById(int id) => fragments.LastOrDefault(f => f.Id == id);

		internal void AddFromLayout(Fragment f, ViewGroup holder)
		{
			f.Activity = activity;
			f.Id = holder.Id;
			fragments.Add(f);
			// Only OnCreate and OnCreateView run for a framework fragment here; its later
			// lifecycle calls (start, resume, pause, destroy) are never made.
			f.OnCreate(null);
			f.View = f.OnCreateView(LayoutInflater.From(activity), holder, null);
			if (f.View != null)
				holder.AddView(f.View);
		}
	}
}

namespace Android.Views
{
	/// <summary>The view a layout's &lt;fragment android:name="Class"/&gt; element becomes: it makes the fragment and holds its view.</summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
#pragma warning disable CS8981 // the class is named as the layout element
	public sealed class fragment : ViewGroup
	{
		public fragment(Context context) : base(context)
		{
		}

		internal override void Apply(XElement e, Resources res)
		{
			base.Apply(e, res);
			var name = (string)e.Attribute(Resources.AndroidNs + "name") ?? (string)e.Attribute("class");
			var type = FragmentType(name) ?? throw new InvalidOperationException("Error inflating class fragment: no fragment class " + name);
			var activity = Context as Android.App.Activity ?? throw new InvalidOperationException("a <fragment> needs an activity's inflater");
			var created = Activator.CreateInstance(type);
			if (created is Android.Support.V4.App.Fragment support)
				Android.Support.V4.App.FragmentManager.Of(activity).AddFromLayout(support, this);
			else
				Android.App.FragmentManager.Of(activity).AddFromLayout((Android.App.Fragment)created, this);
		}

		/// <summary>The fragment class a Java-style name stands for: same full name (any case), else same simple name.</summary>
		static Type FragmentType(string name)
		{
			if (name == null)
				return null;
			var simple = name.Substring(name.LastIndexOf('.') + 1);
			var all = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a =>
			{
				try { return a.GetTypes(); }
				catch { return new Type[0]; }
			}).Where(t => !t.IsAbstract && (typeof(Android.Support.V4.App.Fragment).IsAssignableFrom(t) || typeof(Android.App.Fragment).IsAssignableFrom(t))).ToList();
			// Android loads exactly the class named, while this stub also accepts a
			// case-insensitive full-name match, or else the first fragment type with the same
			// simple name.
			return all.FirstOrDefault(t => string.Equals(t.FullName, name, StringComparison.OrdinalIgnoreCase))
				?? all.FirstOrDefault(t => string.Equals(t.Name, simple, StringComparison.OrdinalIgnoreCase));
		}
	}
#pragma warning restore CS8981
}
