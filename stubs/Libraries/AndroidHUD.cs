// Stand-in for AndroidHUD (AndHUD): a progress/status overlay; the one shown is listed in Android.App.DialogRecord.Open so the launcher sees it and can tap it.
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
		DialogRecord current;

		public static AndHUD Shared => shared;

		/// <summary>The status text shown now, or null when nothing is shown.</summary>
		public string CurrentStatus
		{
			get
			{
				lock (token)
					return current?.Message;
			}
		}

		public void Show(Context context, string status = null, int progress = -1, MaskType maskType = MaskType.Black, TimeSpan? timeout = null, Action clickCallback = null, bool centered = true, Action cancelCallback = null)
			=> Open(status + (progress >= 0 ? " " + progress + "%" : ""), "progress", timeout, clickCallback, cancelCallback);

		public void ShowSuccessWithStatus(Context context, string status, MaskType maskType = MaskType.Black, TimeSpan? timeout = null, Action clickCallback = null, Action cancelCallback = null)
			=> Open(status, "success", timeout, clickCallback, cancelCallback);

		public void ShowErrorWithStatus(Context context, string status, MaskType maskType = MaskType.Black, TimeSpan? timeout = null, Action clickCallback = null, Action cancelCallback = null)
			=> Open(status, "error", timeout, clickCallback, cancelCallback);

		public void Dismiss(Context context = null)
		{
			lock (token)
			{
				if (current != null)
					DialogRecord.Remove(current);
				current = null;
			}
			Looper.MainLooper.Remove(token);
		}

		/// <summary>One HUD at a time: a new Show replaces the one shown. A tap runs clickCallback (which dismisses it, if the app wants); back runs cancelCallback.</summary>
		void Open(string status, string kind, TimeSpan? timeout, Action clickCallback, Action cancelCallback)
		{
			Dismiss();
			var r = new DialogRecord { Title = "hud " + kind, Message = status ?? "", Cancelable = cancelCallback != null };
			if (clickCallback != null)
				r.Buttons[DialogRecord.Positive] = ("tap", w => clickCallback());
			r.Canceled = () =>
			{
				Dismiss();
				cancelCallback?.Invoke();
			};
			lock (token)
			{
				current = r;
				DialogRecord.Add(r);
			}
			if (timeout.HasValue && timeout.Value > TimeSpan.Zero)
				Looper.MainLooper.Post(() =>
				{
					lock (token)
						if (current != r)
							return;
					Dismiss();
				}, (long)timeout.Value.TotalMilliseconds, token);
		}
	}
}
