// Stand-in for Android.Views: views that keep their state and raise their events, and the layout inflater that builds them from Resources/layout/*.xml.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;

namespace Android.Views
{
	public enum ViewStates
	{
		Visible = 0,
		Invisible = 4,
		Gone = 8
	}

	public enum WindowFeatures
	{
		NoTitle = 1
	}

	public partial class View : Java.Lang.Object
	{
		internal ViewGroup parent;

		public View(Context context)
		{
			Context = context;
		}

		public Context Context { get; }

		public int Id { get; set; }

		public ViewStates Visibility { get; set; }

		public bool Enabled { get; set; } = true;

		public Java.Lang.Object Tag { get; set; }

		public IViewParent Parent => parent;

		public event EventHandler Click;

		public event EventHandler<LongClickEventArgs> LongClick;

		public interface IOnClickListener
		{
			void OnClick(View v);
		}

		public void SetOnClickListener(IOnClickListener listener)
		{
			onClick = listener;
		}

		IOnClickListener onClick;

		public partial class LongClickEventArgs : EventArgs
		{
			public LongClickEventArgs(bool handled)
			{
				Handled = handled;
			}

			public bool Handled { get; set; }
		}

		/// <summary>A tap, as the user would make it.</summary>
		public virtual bool PerformClick()
		{
			// When the view is disabled, this returns false without calling anything. Android's
			// PerformClick calls the click listener whatever the enabled state.
			if (!Enabled)
				return false;
			onClick?.OnClick(this);
			Click?.Invoke(this, EventArgs.Empty);
			return onClick != null || Click != null;
		}

		public virtual bool PerformLongClick()
		{
			if (!Enabled || LongClick == null)
				return false;
			var args = new LongClickEventArgs(true);
			LongClick(this, args);
			return args.Handled;
		}

		public T FindViewById<T>(int id) where T : View => FindViewById(id) as T;

		public View FindViewById(int id) => Find(v => v.Id == id);

		internal virtual View Find(Func<View, bool> match) => match(this) ? this : null;

		internal bool Shown
		{
			get
			{
				for (View v = this; v != null; v = v.parent)
					if (v.Visibility != ViewStates.Visible)
						return false;
				return true;
			}
		}

		/// <summary>What the screen shows of this view: its state in a few words.</summary>
		internal virtual string Describe() => null;

		/// <summary>Sets the attributes read from a layout element.</summary>
		internal virtual void Apply(XElement e, Resources res)
		{
			var vis = (string)e.Attribute(Resources.AndroidNs + "visibility");
			if (vis == "gone") Visibility = ViewStates.Gone;
			else if (vis == "invisible") Visibility = ViewStates.Invisible;
			if ((string)e.Attribute(Resources.AndroidNs + "enabled") == "false")
				Enabled = false;
		}
	}

	public interface IViewParent
	{
	}

	public partial class ViewGroup : View, IViewParent
	{
		readonly List<View> children = new List<View>();

		public ViewGroup(Context context) : base(context)
		{
		}

		public int ChildCount => children.Count;

		public View GetChildAt(int index) => children[index];

		public virtual void AddView(View child)
		{
			// A child that already has a parent is moved here. Android throws
			// IllegalStateException instead.
			child.parent?.RemoveView(child);
			child.parent = this;
			children.Add(child);
		}

		public virtual void RemoveView(View child)
		{
			if (children.Remove(child))
				child.parent = null;
		}

		public virtual void RemoveAllViews()
		{
			foreach (var c in children)
				c.parent = null;
			children.Clear();
		}

		internal override View Find(Func<View, bool> match) => match(this) ? this : children.Select(c => c.Find(match)).FirstOrDefault(v => v != null);
	}

	public partial class LayoutInflater : Java.Lang.Object
	{
		readonly Context context;

		LayoutInflater(Context context)
		{
			this.context = context;
		}

		public static LayoutInflater From(Context context) => new LayoutInflater(context);

		public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

		public View Inflate(int resource, ViewGroup root, bool attachToRoot)
		{
			var res = Resources.App;
			var view = Build(res.LoadXml("layout", "Layout", resource), res);
			if (root != null && attachToRoot)
			{
				root.AddView(view);
				return root;
			}
			return view;
		}

		View Build(XElement e, Resources res)
		{
			if (e.Name.LocalName == "include")
			{
				var layout = ((string)e.Attribute("layout")).Substring("@layout/".Length);
				var included = Build(res.LoadXml("layout", "Layout", res.IdOf("Layout", layout)), res);
				var includeId = (string)e.Attribute(Resources.AndroidNs + "id");
				if (includeId != null)
					included.Id = res.IdOf("Id", includeId.Substring(includeId.IndexOf('/') + 1));
				return included;
			}
			if (e.Name.LocalName == "merge")
				e.Name = "FrameLayout";
			var view = Create(e.Name.LocalName, e.HasElements);
			var id = (string)e.Attribute(Resources.AndroidNs + "id");
			if (id != null)
				view.Id = res.IdOf("Id", id.Substring(id.IndexOf('/') + 1));
			view.Apply(e, res);
			var group = view as ViewGroup;
			if (group != null)
				foreach (var child in e.Elements())
					group.AddView(Build(child, res));
			return view;
		}

		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

		/// <summary>Finds the view class an element names: "Button" in Android.Widget or Android.Views, or a full (Java-cased) class name.</summary>
		View Create(string name, bool hasChildren)
		{
			Type type;
			lock (types)
				if (!types.TryGetValue(name, out type))
				{
					var all = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a =>
					{
						try { return a.GetTypes(); }
						catch { return new Type[0]; }
					}).Where(t => typeof(View).IsAssignableFrom(t)).ToList();
					type = name.Contains(".")
						? all.FirstOrDefault(t => string.Equals(t.FullName, name, StringComparison.OrdinalIgnoreCase))
						: all.FirstOrDefault(t => t.FullName == "Android.Widget." + name) ?? all.FirstOrDefault(t => t.FullName == "Android.Views." + name);
					types[name] = type;
				}
			// An unknown class name gives a plain View or ViewGroup here. Android throws an
			// InflateException.
			if (type == null)
				return hasChildren || name.EndsWith("Layout") ? new ViewGroup(context) : new View(context);
			return (View)Activator.CreateInstance(type, context);
		}
	}
}
