// Stand-in for more of Android.App.Activity: the framework action bar, key events, instance state, new intents, and the attributes the app's activities carry.
using System;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App
{
	public partial class ActionBar : Java.Lang.Object
	{
		public View CustomView { get; set; }

		public bool IsShowing { get; private set; } = true;

		bool showCustom;

		/// <summary>
		/// The flag is ignored in this stub, unlike Android, which shows or hides the title in the
		/// action bar.
		/// </summary>
		public void SetDisplayShowTitleEnabled(bool showTitle)
		{
		}

		public void SetDisplayShowHomeEnabled(bool showHome)
		{
		}

		public void SetDisplayShowCustomEnabled(bool showCustom) => this.showCustom = showCustom;

		public void Hide() => IsShowing = false;

		public void Show() => IsShowing = true;

		/// <summary>The custom view while the bar shows it: part of the window.</summary>
		internal View ShownCustomView => IsShowing && showCustom ? CustomView : null;
	}

	public partial class Activity
	{
		public ActionBar ActionBar { get; } = new ActionBar();

		public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e) => false;

		public virtual bool OnKeyUp(Keycode keyCode, KeyEvent e) => false;

		/// <summary>
		/// The bundle is left empty in this stub, unlike Android, which saves the state of the
		/// activity's views into it.
		/// </summary>
		protected virtual void OnSaveInstanceState(Bundle outState)
		{
		}

		protected virtual void OnRestoreInstanceState(Bundle savedInstanceState)
		{
		}

		protected virtual void OnNewIntent(Intent intent)
		{
		}
	}

	public sealed partial class ActivityAttribute
	{
		public bool ExcludeFromRecents { get; set; }
		public string TaskAffinity { get; set; }
	}
}

namespace Android.Runtime
{
	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
	public sealed class GeneratedEnumAttribute : Attribute
	{
	}
}

namespace Android.Widget
{
	public enum ScrollState
	{
		Idle = 0,
		TouchScroll = 1,
		Fling = 2
	}

	public abstract partial class AbsListView
	{
		public event EventHandler<ScrollStateChangedEventArgs> ScrollStateChanged;

		public partial class ScrollStateChangedEventArgs : EventArgs
		{
			public ScrollStateChangedEventArgs(AbsListView view, ScrollState scrollState)
			{
				View = view;
				ScrollState = scrollState;
			}

			public AbsListView View { get; }
			public ScrollState ScrollState { get; }
		}
	}

	public partial class TextView
	{
		public event EventHandler<EditorActionEventArgs> EditorAction;

		IOnEditorActionListener editorActionListener;

		public void SetOnEditorActionListener(IOnEditorActionListener listener) => editorActionListener = listener;

		public partial class EditorActionEventArgs : EventArgs
		{
			public EditorActionEventArgs(bool handled, Android.Views.InputMethods.ImeAction actionId, KeyEvent e)
			{
				Handled = handled;
				ActionId = actionId;
				Event = e;
			}

			public bool Handled { get; set; }
			public Android.Views.InputMethods.ImeAction ActionId { get; }
			public KeyEvent Event { get; }
		}
	}

	public partial class VideoView : SurfaceView
	{
		public VideoView(Context context) : base(context)
		{
		}

		public string VideoPath { get; private set; }

		public bool IsPlaying { get; private set; }

		public void SetVideoPath(string path) => VideoPath = path;

		public void SetMediaController(MediaController controller)
		{
		}

		public void Start() => IsPlaying = VideoPath != null;

		public void Pause() => IsPlaying = false;

		/// <summary>
		/// No playback position changes in this stub, unlike Android's VideoView, which moves
		/// playback to the given millisecond.
		/// </summary>
		public void SeekTo(int msec)
		{
		}

		internal override string Describe() => VideoPath == null ? null : (IsPlaying ? "playing " : "") + System.IO.Path.GetFileName(VideoPath);
	}

	public partial class MediaController : FrameLayout
	{
		public MediaController(Context context) : base(context)
		{
		}
	}
}

namespace Android.Views
{
	public partial class SurfaceView : View
	{
		public SurfaceView(Context context) : base(context)
		{
		}
	}
}
