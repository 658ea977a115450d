// Stand-in for Android.App dialogs: AlertDialog (built, shown, answered by the user through the host) and ProgressDialog.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;

namespace Android.Content
{
	public interface IDialogInterface
	{
		void Dismiss();
		void Cancel();
	}

	public partial class DialogClickEventArgs : EventArgs
	{
		public DialogClickEventArgs(int which)
		{
			Which = which;
		}

		public int Which { get; }
	}
}

namespace Android.App
{
	public partial class Dialog : Java.Lang.Object, IDialogInterface
	{
		public Dialog(Context context)
		{
			Context = context;
		}

		public Context Context { get; }

		public string Title { get; set; }

		public bool IsShowing { get; private set; }

		public Window Window { get; } = new Window();

		public void SetTitle(string title) => Title = title;

		public void SetCancelable(bool flag) => Cancelable = flag;

		internal bool Cancelable = true;

		public virtual void Show()
		{
			IsShowing = true;
			Host.ShowDialog(this);
		}

		/// <summary>
		/// Hide removes the dialog just as Dismiss does here, unlike Android, where a hidden dialog
		/// stays and Show brings it back.
		/// </summary>
		public void Hide() => Dismiss();

		public virtual void Dismiss()
		{
			IsShowing = false;
			Host.DismissDialog(this);
		}

		/// <summary>
		/// Cancel only dismisses in this stub, unlike Android, which runs the dialog's cancel
		/// listener first.
		/// </summary>
		public void Cancel() => Dismiss();

		internal virtual string Describe() => (Title != null ? "\"" + Title + "\"" : "");

		internal virtual bool Answer(string which) => false;
	}

	public partial class AlertDialog : Dialog
	{
		internal string Message;
		internal readonly Dictionary<string, (string text, EventHandler<DialogClickEventArgs> handler)> Buttons = new Dictionary<string, (string, EventHandler<DialogClickEventArgs>)>();

		protected AlertDialog(Context context) : base(context)
		{
		}

		public void SetMessage(string message) => Message = message;

		public void SetIcon(int iconId)
		{
		}

		internal override string Describe() => base.Describe() + (Message != null ? " \"" + Message + "\"" : "") + string.Concat(Buttons.Select(b => " [" + b.Key + ": " + b.Value.text + "]"));

		internal override bool Answer(string which)
		{
			(string text, EventHandler<DialogClickEventArgs> handler) button;
			if (!Buttons.TryGetValue(which, out button))
				return false;
			// a button click always closes an AlertDialog
			Dismiss();
			button.handler?.Invoke(this, new DialogClickEventArgs(which == "positive" ? -1 : which == "negative" ? -2 : -3));
			return true;
		}

		public partial class Builder : Java.Lang.Object
		{
			readonly AlertDialog dialog;

			public Builder(Context context)
			{
				dialog = new AlertDialog(context);
			}

			/// <summary>
			/// The theme is ignored in this stub.
			/// </summary>
			public Builder(Context context, int theme) : this(context)
			{
			}

			public Builder SetTitle(string title)
			{
				dialog.Title = title;
				return this;
			}

			public Builder SetMessage(string message)
			{
				dialog.Message = message;
				return this;
			}

			public Builder SetCancelable(bool cancelable)
			{
				dialog.Cancelable = cancelable;
				return this;
			}

			public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Button("positive", text, handler);

			public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => Button("negative", text, handler);

			Builder Button(string which, string text, EventHandler<DialogClickEventArgs> handler)
			{
				dialog.Buttons[which] = (text, handler);
				return this;
			}

			public AlertDialog Create() => dialog;

			public AlertDialog Show()
			{
				dialog.Show();
				return dialog;
			}
		}
	}

	public partial class ProgressDialog : AlertDialog
	{
		public ProgressDialog(Context context) : base(context)
		{
		}

		public static ProgressDialog Show(Context context, string title, string message, bool indeterminate, bool cancelable)
		{
			var dialog = new ProgressDialog(context) { Title = title, Message = message, Cancelable = cancelable };
			dialog.Show();
			return dialog;
		}
	}

	public static partial class Host
	{
		static readonly List<Dialog> dialogs = new List<Dialog>();

		internal static void ShowDialog(Dialog dialog)
		{
			lock (dialogs)
				if (!dialogs.Contains(dialog))
					dialogs.Add(dialog);
		}

		internal static void DismissDialog(Dialog dialog)
		{
			lock (dialogs)
				dialogs.Remove(dialog);
		}

		/// <summary>The dialog on top, if one is showing.</summary>
		public static Dialog OpenDialog
		{
			get
			{
				lock (dialogs)
					return dialogs.LastOrDefault();
			}
		}

		/// <summary>Answers the open dialog: "positive", "negative" or "neutral".</summary>
		public static void Dialog(string which)
		{
			var d = OpenDialog ?? throw new InvalidOperationException("no dialog is open");
			if (!OnMain(() => d.Answer(which)))
				throw new ArgumentException("the dialog has no " + which + " button");
			WaitIdle();
		}
	}
}

namespace Android.Views
{
	public partial class Window : Java.Lang.Object
	{
		public void SetLayout(int width, int height)
		{
		}
	}
}
