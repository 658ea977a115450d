// Stand-in for AndroidHUD (AndHUD): a progress/status overlay, shown as a host dialog (Host.OpenDialog); "positive" taps it.
using System;
using Android.App;
using Android.Content;
using Android.OS;

namespace AndroidHUD
{
	public enum MaskType
	{
		None = 1,
		Clear = 2,
		Black = 3
	}

	public partial class AndHUD
	{
		static readonly AndHUD shared = new AndHUD();
		readonly object token = new object();
		Hud current;

		public static AndHUD Shared => shared;

		public void Show(Context context, string status = null, int progress = -1, MaskType maskType = MaskType.Black, TimeSpan? timeout = null, Action clickCallback = null, bool centered = true, Action cancelCallback = null)
			=> Open(context, (status ?? "") + (progress >= 0 ? " " + progress + "%" : ""), timeout, clickCallback, cancelCallback);

		public void ShowSuccessWithStatus(Context context, string status, MaskType maskType = MaskType.Black, TimeSpan? timeout = null, Action clickCallback = null, Action cancelCallback = null)
			=> Open(context, "(success) " + status, timeout, clickCallback, cancelCallback);

		public void ShowErrorWithStatus(Context context, string status, MaskType maskType = MaskType.Black, TimeSpan? timeout = null, Action clickCallback = null, Action cancelCallback = null)
			=> Open(context, "(error) " + status, timeout, clickCallback, cancelCallback);

		public void Dismiss(Context context = null)
		{
			Hud hud;
			lock (token)
			{
				hud = current;
				current = null;
			}
			Looper.MainLooper.Remove(token);
			hud?.Dismiss();
		}

		/// <summary>One HUD at a time: a new Show replaces the one shown. A tap runs clickCallback (which dismisses it, if the app wants so); back runs cancelCallback.</summary>
		void Open(Context context, string status, TimeSpan? timeout, Action clickCallback, Action cancelCallback)
		{
			// shown on the UI thread, in turn with what the app posted there before
			if (!Looper.MainLooper.IsCurrentThread)
			{
				Looper.MainLooper.Post(() => Open(context, status, timeout, clickCallback, cancelCallback));
				return;
			}
			Dismiss();
			var hud = new Hud(this, context ?? Application.Context, status, clickCallback, cancelCallback);
			lock (token)
				current = hud;
			hud.Show();
			if (timeout.HasValue && timeout.Value > TimeSpan.Zero)
				Looper.MainLooper.Post(() =>
				{
					lock (token)
						if (current != hud)
							return;
					Dismiss();
				}, (long)timeout.Value.TotalMilliseconds, token);
		}

		sealed class Hud : Dialog
		{
			internal readonly string Status;
			readonly AndHUD owner;
			readonly Action click, cancel;

			internal Hud(AndHUD owner, Context context, string status, Action click, Action cancel) : base(context)
			{
				this.owner = owner;
				Status = status;
				this.click = click;
				this.cancel = cancel;
				SetCancelable(cancel != null);
			}

			/// <summary>Closed by the host (the back key) rather than by AndHUD.Dismiss: that is a cancel.</summary>
			public override void Dismiss()
			{
				base.Dismiss();
				bool cancelled;
				lock (owner.token)
				{
					cancelled = owner.current == this;
					if (cancelled)
						owner.current = null;
				}
				if (cancelled)
					cancel?.Invoke();
			}

			internal override string Describe() => "\"" + Status + "\"" + (click != null ? " [positive: tap]" : "");

			internal override bool Answer(string which)
			{
				if (which != "positive" || click == null)
					return false;
				click();
				return true;
			}
		}
	}
}
