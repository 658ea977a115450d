// Stand-in for more of Android.Widget and Android.Views: check boxes and switches, seek and progress bars, scroll views, popups, key and touch events, windows.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Views;

namespace Android.Widget
{
	public partial class CompoundButton : Button
	{
		bool isChecked;

		public CompoundButton(Context context) : base(context)
		{
		}

		public event EventHandler<CheckedChangeEventArgs> CheckedChange;

		public bool Checked
		{
			get { return isChecked; }
			set
			{
				if (isChecked == value)
					return;
				isChecked = value;
				CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
			}
		}

		public void Toggle() => Checked = !Checked;

		/// <summary>A tap toggles the button, then raises Click.</summary>
		public override bool PerformClick()
		{
			if (!Enabled)
				return false;
			Toggle();
			base.PerformClick();
			return true;
		}

		internal override string Describe() => (Checked ? "[x] " : "[ ] ") + base.Describe();

		internal override void Apply(XElement e, Resources res)
		{
			base.Apply(e, res);
			isChecked = (string)e.Attribute(Resources.AndroidNs + "checked") == "true";
		}

		public partial class CheckedChangeEventArgs : EventArgs
		{
			public CheckedChangeEventArgs(bool isChecked)
			{
				IsChecked = isChecked;
			}

			public bool IsChecked { get; }
		}
	}

	public partial class CheckBox : CompoundButton
	{
		public CheckBox(Context context) : base(context)
		{
		}
	}

	public partial class Switch : CompoundButton
	{
		public Switch(Context context) : base(context)
		{
		}
	}

	public partial class RadioButton : CompoundButton
	{
		public RadioButton(Context context) : base(context)
		{
		}
	}

	public partial class RadioGroup : LinearLayout
	{
		public RadioGroup(Context context) : base(context)
		{
		}

		public event EventHandler<CheckedChangeEventArgs> CheckedChange;

		public int CheckedRadioButtonId { get; private set; } = -1;

		public override void AddView(View child)
		{
			base.AddView(child);
			if (child is RadioButton rb)
				rb.CheckedChange += (s, e) =>
				{
					if (!e.IsChecked)
						return;
					for (int i = 0; i < ChildCount; i++)
						if (GetChildAt(i) is RadioButton other && other != rb)
							other.Checked = false;
					CheckedRadioButtonId = rb.Id;
					CheckedChange?.Invoke(this, new CheckedChangeEventArgs(rb.Id));
				};
		}

		public partial class CheckedChangeEventArgs : EventArgs
		{
			public CheckedChangeEventArgs(int checkedId)
			{
				CheckedId = checkedId;
			}

			public int CheckedId { get; }
		}
	}

	public partial class ProgressBar : View
	{
		public ProgressBar(Context context) : base(context)
		{
		}

		public int Progress { get; set; }

		public int Max { get; set; } = 100;

		internal override string Describe() => Progress + "/" + Max;
	}

	public partial class SeekBar : ProgressBar
	{
		public SeekBar(Context context) : base(context)
		{
		}

		public interface IOnSeekBarChangeListener
		{
			void OnProgressChanged(SeekBar seekBar, int progress, bool fromUser);
			void OnStartTrackingTouch(SeekBar seekBar);
			void OnStopTrackingTouch(SeekBar seekBar);
		}

		IOnSeekBarChangeListener listener;

		/// <summary>
		/// The listener is only stored: nothing here calls it when Progress changes, unlike
		/// Android, which reports each change to it.
		/// </summary>
		public void SetOnSeekBarChangeListener(IOnSeekBarChangeListener l) => listener = l;
	}

	public partial class ScrollView : FrameLayout
	{
		public ScrollView(Context context) : base(context)
		{
		}
	}

	public partial class Chronometer : TextView
	{
		public Chronometer(Context context) : base(context)
		{
		}

		public long Base { get; set; }

		/// <summary>
		/// Start and Stop do nothing, so the text never counts up; Android's chronometer updates
		/// its text each second from Base.
		/// </summary>
		public void Start()
		{
		}

		public void Stop()
		{
		}
	}

	public partial class AutoCompleteTextView : EditText
	{
		// suggestions come from the second character typed, as Android's default threshold
		const int Threshold = 2;

		public AutoCompleteTextView(Context context) : base(context)
		{
			TextChanged += (sender, e) =>
			{
				DropDownShown = Text.Length >= Threshold && Adapter is IFilterable;
				if (DropDownShown)
					((IFilterable)Adapter).Filter.InvokeFilter(Text);
			};
		}

		public IListAdapter Adapter { get; set; }

		public event EventHandler<AdapterView.ItemClickEventArgs> ItemClick;

		internal bool DropDownShown { get; private set; }

		/// <summary>The suggestions shown under the field: the adapter's rows, filtered by the text; null when none are shown.</summary>
		internal IReadOnlyList<View> Suggestions => DropDownShown ? Enumerable.Range(0, Adapter.Count).Select(i => Adapter.GetView(i, null, null)).ToList() : null;

		/// <summary>A tap on suggestion n: the drop-down closes and the item listener hears it.</summary>
		internal void PerformCompletion(int n)
		{
			if (!DropDownShown || n < 0 || n >= Adapter.Count)
				throw new ArgumentException("no suggestion " + n);
			DropDownShown = false;
			ItemClick?.Invoke(this, new AdapterView.ItemClickEventArgs(null, null, n, Adapter.GetItemId(n)));
		}
	}

	public partial class PopupWindow : Java.Lang.Object
	{
		/// <summary>
		/// Width and height are ignored and the popup keeps no size; Android sizes the popup window
		/// from them.
		/// </summary>
		public PopupWindow(View contentView, int width, int height)
		{
			ContentView = contentView;
		}

		public View ContentView { get; set; }

		public bool IsShowing { get; private set; }

		public bool Focusable { get; set; }

		public bool OutsideTouchable { get; set; }

		public void ShowAsDropDown(View anchor) { IsShowing = true; Attach(anchor); }

		public void Dismiss() { IsShowing = false; Detach(); }
	}

	public partial class TextView
	{
		public interface IOnEditorActionListener
		{
			bool OnEditorAction(TextView v, Android.Views.InputMethods.ImeAction actionId, KeyEvent e);
		}
	}
}

namespace Android.Views
{
	[Flags]
	public enum WindowManagerFlags
	{
		KeepScreenOn = 128,
		Fullscreen = 1024,
		Secure = 8192,
		ShowWhenLocked = 524288,
		TurnScreenOn = 2097152,
		DismissKeyguard = 4194304
	}

	public enum Keycode
	{
		Back = 4,
		VolumeUp = 24,
		VolumeDown = 25,
		Power = 26
	}

	public enum MotionEventActions
	{
		Down = 0,
		Up = 1,
		Move = 2
	}

	public partial class KeyEvent : Java.Lang.Object
	{
	}

	public partial class MotionEvent : Java.Lang.Object
	{
		public MotionEventActions Action { get; set; }
	}

	public partial class View
	{
		public interface IOnTouchListener
		{
			bool OnTouch(View v, MotionEvent e);
		}

		public void SetOnTouchListener(IOnTouchListener listener)
		{
			touchListener = listener;
		}

		public ViewTreeObserver ViewTreeObserver { get; } = new ViewTreeObserver();
	}

	public partial class ViewTreeObserver : Java.Lang.Object
	{
		public interface IOnGlobalLayoutListener
		{
			void OnGlobalLayout();
		}

		/// <summary>
		/// Calls the listener once, right away, and keeps no reference to it; Android calls it
		/// after each layout pass until it is removed.
		/// </summary>
		public void AddOnGlobalLayoutListener(IOnGlobalLayoutListener listener) => listener.OnGlobalLayout();
	}

	public partial class ViewGroup
	{
		public partial class LayoutParams : Java.Lang.Object
		{
			public const int MatchParent = -1;
			public const int WrapContent = -2;

			public LayoutParams(int width, int height)
			{
				Width = width;
				Height = height;
			}

			public int Width { get; set; }
			public int Height { get; set; }
		}
	}

	public partial class Window
	{
		public WindowManagerFlags Flags { get; private set; }

		public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) => Flags = (Flags & ~mask) | (flags & mask);

		public void AddFlags(WindowManagerFlags flags) => Flags |= flags;

		public View CurrentFocus { get; internal set; }
	}
}

namespace Android.App
{
	public partial class Activity
	{
		public Android.Views.Window Window { get; } = new Android.Views.Window();
	}
}
