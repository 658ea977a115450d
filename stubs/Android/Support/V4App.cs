// Stand-in for Android.Support.V4.App (support library v4): Fragment with Android's lifecycle, FragmentManager and FragmentTransaction, pager adapters of fragments; and AppCompatActivity's SupportFragmentManager.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.Support.V4.App
{
	using View = Android.Views.View;

	public partial class Fragment : Java.Lang.Object
	{
		internal FragmentManager manager;
		internal FragmentManager child;
		internal int containerId;
		internal bool resumed;

		public Fragment()
		{
		}

		public Bundle Arguments { get; set; }

		/// <summary>The activity the fragment is attached to (a FragmentActivity in Android; here any activity).</summary>
		public Android.App.Activity Activity => manager?.activity;

		public Context Context => Activity;

		public View View { get; private set; }

		public int Id => containerId;

		public string Tag { get; internal set; }

		public bool IsVisible => View != null && View.Shown;

		public Android.Content.Res.Resources Resources => Activity.Resources;

		public FragmentManager FragmentManager => manager;

		public FragmentManager ChildFragmentManager => child ?? (child = new FragmentManager(manager?.activity, this));

		/// <summary>The fragment's Java class (Class.SimpleName is the C# class name).</summary>
		public Java.Lang.Class Class => new Java.Lang.Class(GetType());

		public LayoutInflater LayoutInflater => LayoutInflater.From(Activity);

		public string GetString(int resId) => Activity.GetString(resId);

		public void StartActivity(Intent intent) => Activity.StartActivity(intent);

		public virtual void OnAttach(Context context)
		{
		}

		public virtual void OnCreate(Bundle savedInstanceState)
		{
		}

		public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

		public virtual void OnViewCreated(View view, Bundle savedInstanceState)
		{
		}

		public virtual void OnActivityCreated(Bundle savedInstanceState)
		{
		}

		public virtual void OnStart()
		{
		}

		public virtual void OnResume()
		{
		}

		public virtual void OnPause()
		{
		}

		public virtual void OnStop()
		{
		}

		public virtual void OnDestroyView()
		{
		}

		public virtual void OnDestroy()
		{
		}

		public virtual void OnDetach()
		{
		}

		public virtual void SetMenuVisibility(bool menuVisible)
		{
		}

		/// <summary>Brings the fragment from nothing to resumed (or to created, if its activity is not resumed), its view in the container.</summary>
		internal void Attach(FragmentManager fm, int container, ViewGroup containerView)
		{
			manager = fm;
			containerId = container;
			OnAttach(fm.activity);
			OnCreate(null);
			View = OnCreateView(LayoutInflater.From(fm.activity), containerView, null);
			if (View != null)
			{
				containerView?.AddView(View);
				OnViewCreated(View, null);
			}
			OnActivityCreated(null);
			if (fm.Resumed)
				Resume();
		}

		internal void Resume()
		{
			if (resumed)
				return;
			OnStart();
			resumed = true;
			OnResume();
			child?.ResumeAll();
		}

		internal void Pause()
		{
			if (!resumed)
				return;
			child?.PauseAll();
			resumed = false;
			// OnPause and OnStop run together here, because activity pause is the only signal
			// followed; Android stops a fragment only when its activity stops.
			OnPause();
			OnStop();
		}

		internal void Detach()
		{
			Pause();
			child?.DetachAll();
			if (View != null)
			{
				(View.Parent as ViewGroup)?.RemoveView(View);
				OnDestroyView();
				View = null;
			}
			OnDestroy();
			OnDetach();
			manager = null;
		}
	}

	/// <summary>The fragments of an activity (or, as a child manager, of a fragment), with a back stack of transactions.</summary>
	public partial class FragmentManager : Java.Lang.Object
	{
		static readonly ConditionalWeakTable<Android.App.Activity, FragmentManager> managers = new ConditionalWeakTable<Android.App.Activity, FragmentManager>();
		internal readonly Android.App.Activity activity;
		internal readonly Fragment parent;
		internal readonly List<Fragment> added = new List<Fragment>();
		readonly Stack<FragmentTransaction> backStack = new Stack<FragmentTransaction>();

		internal FragmentManager(Android.App.Activity activity, Fragment parent)
		{
			this.activity = activity;
			this.parent = parent;
		}

		/// <summary>The activity's own manager; it follows the activity's resume, pause and destroy.</summary>
		internal static FragmentManager Of(Android.App.Activity activity)
		{
			lock (managers)
			{
				FragmentManager fm;
				if (!managers.TryGetValue(activity, out fm))
				{
					managers.Add(activity, fm = new FragmentManager(activity, null));
					ActivityWatcher.Register();
				}
				return fm;
			}
		}

		internal static FragmentManager Find(Android.App.Activity activity)
		{
			lock (managers)
			{
				FragmentManager fm;
				return managers.TryGetValue(activity, out fm) ? fm : null;
			}
		}

		internal bool Resumed => parent != null ? parent.resumed : activity != null && activity.resumed;

		public event EventHandler BackStackChanged;

		public int BackStackEntryCount => backStack.Count;

		public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

		public Fragment FindFragmentById(int id) => added.LastOrDefault(f => f.containerId == id);

		/// <summary>Runs the committed transactions now instead of on the next turn of the main looper.</summary>
		public bool ExecutePendingTransactions()
		{
			var any = pending.Count > 0;
			while (pending.Count > 0)
			{
				var t = pending[0];
				pending.RemoveAt(0);
				Run(t);
			}
			return any;
		}

		readonly List<FragmentTransaction> pending = new List<FragmentTransaction>();

		public bool PopBackStackImmediate()
		{
			// Pending commits are not run first here, while Android executes them before it pops.
			if (backStack.Count == 0)
				return false;
			var t = backStack.Pop();
			foreach (var op in Enumerable.Reverse(t.ops))
			{
				if (op.Add)
					Remove(op.Fragment);
				else
					Add(op.Fragment, op.Container, null);
			}
			BackStackChanged?.Invoke(this, EventArgs.Empty);
			return true;
		}

		internal void Commit(FragmentTransaction t)
		{
			pending.Add(t);
			Looper.MainLooper.Post(() => ExecutePendingTransactions());
		}

		void Run(FragmentTransaction t)
		{
			foreach (var op in t.ops)
			{
				if (op.Add)
					Add(op.Fragment, op.Container, op.Tag);
				else
					Remove(op.Fragment);
			}
			if (t.backStackName != null || t.addToBackStack)
			{
				backStack.Push(t);
				BackStackChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		ViewGroup Container(int id)
		{
			if (id == 0)
				return null;
			var view = parent != null ? parent.View?.FindViewById(id) : activity?.FindViewById(id);
			if (view == null)
				throw new ArgumentException("No view found for id 0x" + id.ToString("x") + " for fragment");
			return view as ViewGroup ?? throw new InvalidCastException("The view of id 0x" + id.ToString("x") + " holds no fragment: it is a " + view.GetType().Name);
		}

		internal void Add(Fragment f, int container, string tag)
		{
			if (tag != null)
				f.Tag = tag;
			added.Add(f);
			f.Attach(this, container, Container(container));
		}

		/// <summary>A fragment that a layout's &lt;fragment&gt; element creates inside the view that stands for the element.</summary>
		internal void AddFromLayout(Fragment f, ViewGroup holder)
		{
			added.Add(f);
			f.Attach(this, holder.Id, holder);
		}

		internal void Remove(Fragment f)
		{
			if (added.Remove(f))
				f.Detach();
		}

		internal void ResumeAll()
		{
			foreach (var f in added.ToArray())
				f.Resume();
		}

		internal void PauseAll()
		{
			foreach (var f in added.ToArray())
				f.Pause();
		}

		internal void DetachAll()
		{
			foreach (var f in added.ToArray())
				Remove(f);
		}

		/// <summary>Passes the activities' resume, pause and destroy on to their fragments.</summary>
		sealed class ActivityWatcher : Android.App.Application.IActivityLifecycleCallbacks
		{
			static bool registered;

			internal static void Register()
			{
				if (registered || !(Android.App.Application.Context is Android.App.Application app))
					return;
				registered = true;
				app.RegisterActivityLifecycleCallbacks(new ActivityWatcher());
			}

			public void OnActivityResumed(Android.App.Activity activity) => Find(activity)?.ResumeAll();

			public void OnActivityPaused(Android.App.Activity activity) => Find(activity)?.PauseAll();

			public void OnActivityDestroyed(Android.App.Activity activity) => Find(activity)?.DetachAll();

			public void OnActivityCreated(Android.App.Activity activity, Bundle savedInstanceState)
			{
			}

			public void OnActivitySaveInstanceState(Android.App.Activity activity, Bundle outState)
			{
			}

			public void OnActivityStarted(Android.App.Activity activity)
			{
			}

			public void OnActivityStopped(Android.App.Activity activity)
			{
			}
		}
	}

	public partial class FragmentTransaction : Java.Lang.Object
	{
		internal struct Op
		{
			public bool Add;
			public Fragment Fragment;
			public int Container;
			public string Tag;
		}

		readonly FragmentManager manager;
		internal readonly List<Op> ops = new List<Op>();
		internal string backStackName;
		internal bool addToBackStack;
		bool committed;

		internal FragmentTransaction(FragmentManager manager)
		{
			this.manager = manager;
		}

		public FragmentTransaction Add(int containerViewId, Fragment fragment) => Add(containerViewId, fragment, null);

		public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag)
		{
			ops.Add(new Op { Add = true, Fragment = fragment, Container = containerViewId, Tag = tag });
			return this;
		}

		public FragmentTransaction Remove(Fragment fragment)
		{
			ops.Add(new Op { Add = false, Fragment = fragment, Container = fragment.containerId });
			return this;
		}

		/// <summary>Removes every fragment now in the container, then adds this one.</summary>
		public FragmentTransaction Replace(int containerViewId, Fragment fragment) => Replace(containerViewId, fragment, null);

		public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag)
		{
			// The fragments to remove are chosen when Replace is called, from those already added;
			// Android picks them when the transaction runs, so fragments from commits still
			// pending are missed here.
			foreach (var f in manager.added.Where(f => f.containerId == containerViewId))
				Remove(f);
			return Add(containerViewId, fragment, tag);
		}

		public FragmentTransaction AddToBackStack(string name)
		{
			addToBackStack = true;
			backStackName = name;
			return this;
		}

		public int Commit()
		{
			if (committed)
				throw new InvalidOperationException("commit already called");
			committed = true;
			manager.Commit(this);
			// Always 0 here; Android returns the back stack entry's id when AddToBackStack was
			// called, and a negative number otherwise.
			return 0;
		}
	}

	/// <summary>A pager adapter whose pages are fragments, added to the manager as the pager shows them.</summary>
	public abstract partial class FragmentPagerAdapter : Android.Support.V4.View.PagerAdapter
	{
		readonly FragmentManager manager;

		protected FragmentPagerAdapter(FragmentManager fm)
		{
			manager = fm;
		}

		public abstract Fragment GetItem(int position);

		public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
		{
			// GetItem runs on every call here; Android's adapter first looks for the fragment it
			// already added under a tag built from the pager and item ids, and calls GetItem only
			// when none is found.
			var f = GetItem(position);
			if (f.manager == null)
				manager.AddFromLayout(f, container);
			return f;
		}

		/// <summary>
		/// The fragment is removed outright; Android's FragmentPagerAdapter only detaches it and
		/// keeps it in the manager (FragmentStatePagerAdapter does remove it).
		/// </summary>
		public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object item) => manager.Remove((Fragment)item);

		public override bool IsViewFromObject(View view, Java.Lang.Object @object) => ((Fragment)@object).View == view;
	}

	public abstract partial class FragmentStatePagerAdapter : FragmentPagerAdapter
	{
		/// <summary>
		/// This behaves just like FragmentPagerAdapter here: no fragment state is saved or
		/// restored.
		/// </summary>
		protected FragmentStatePagerAdapter(FragmentManager fm) : base(fm)
		{
		}
	}
}

namespace Android.Support.V7.App
{
	public partial class AppCompatActivity
	{
		public Android.Support.V4.App.FragmentManager SupportFragmentManager => Android.Support.V4.App.FragmentManager.Of(this);
	}
}
