/*
 * Broadcast receivers that pass connectivity changes, boot completion and phone call state into
 * the static Manager state. When a GSM call goes off-hook, any active call on the selected IAX
 * line is ended and the static GSMCallStateChanged event is raised.
 */
using System;
using Android.App;
using Android.Content;
using Android.Util;
using Android.Net;
using Android.Telephony;

using Android.OS;
using TorbeNix.Common;
using SIPComponent;

namespace TorbeNix.Droid
{
	public class BroadcastReceivers
	{
		// Broadcast receiver for GSM state changes
		public static event OnGSMCallStateChanged GSMCallStateChanged;

		// class to handle network connectivity changes
		[BroadcastReceiver]
		[IntentFilter(new[] {"android.net.conn.CONNECTIVITY_CHANGE"})]
		public class NetworkManagerReceiver : BroadcastReceiver
		{
			public override void OnReceive (Context context, Intent intent)
			{
				// When context is null, the broadcast is ignored.
				if (context != null) {
					ConnectivityManager connectivity = (
						ConnectivityManager)context.GetSystemService (
						Context.ConnectivityService);
                    
					// The extra defaults to false, so a broadcast without it is treated as still
					// connected.
					bool noConnectivity = intent.GetBooleanExtra (ConnectivityManager.ExtraNoConnectivity, false);
					Manager.OnConnectivityChanged (connectivity, noConnectivity);
				}
			}
		}

		// Boot completed receiver class
		[BroadcastReceiver]
		[IntentFilter(new[] {"android.intent.action.BOOT_COMPLETED"})]
		public class BootReceiver : BroadcastReceiver
		{
			public override void OnReceive (Context context, Intent intent)
			{
				Log.Info ("BootReceiver", "BootReceiver invoked");

				// The intent is explicit: SetClass names BackgroundService as the target, and
				// ActionMain is only carried along with it.
				Intent intentToRun1 = new Intent (Intent.ActionMain);
				intentToRun1.SetClass (context, typeof (BackgroundService));
				context.StartService (intentToRun1);
			}
		}

		// Broadcast receiver class for GSM call state change
		[BroadcastReceiver]
		[IntentFilter(new[] {"android.intent.action.PHONE_STATE"})]
		public class PhoneStateChangedReceiver : BroadcastReceiver
		{
			public override void OnReceive (Context context, Intent intent)
			{
				// Any exception raised while handling the state is caught and discarded, so
				// OnReceive itself does not throw.
				try {
					string state = intent.GetStringExtra (TelephonyManager.ExtraState);
					// Only the off-hook and idle states are handled, so a ringing state changes
					// nothing.
					if (TelephonyManager.ExtraStateOffhook.Equals (state)) {
						Manager.GsmIdle = false;
						// If the selected line has an active call, the call is dropped, ringing is
						// stopped and the dialer state is cleared before the event fires. With no
						// active call, the event still fires.
						if (Manager.iaxc.Lines [Manager.iaxc.Lines.SelectedLine].Active) {
							Manager.iaxc.Lines [Manager.iaxc.Lines.SelectedLine].DropCall (9);
							Manager.iaxc.StopRing ();
							Manager.CallStatus = CallState.None;
							Manager.DialerUserName = string.Empty;
							// The static event is null when nothing has subscribed, so it is
							// checked before being raised.
							if (GSMCallStateChanged != null) {
								GSMCallStateChanged ();
							}
						} else
							if (GSMCallStateChanged != null) {
							GSMCallStateChanged ();
						}
					} else if (TelephonyManager.ExtraStateIdle.Equals (state)) {
						// GsmIdle goes back to true only on the idle state.
						Manager.GsmIdle = true;
					}
				} catch (Exception ex) {
				}
			}
		}

		// Broadcast receiver class to handle keep alive timer expiring broadcast
		[BroadcastReceiver]
		public class KeepAliveHandler : BroadcastReceiver
		{
			public override void OnReceive (Context context, Intent intent)
			{
				// Only logs; the broadcast has no other effect.
				Log.Info ("Receiver", "Keep alive handler invoked");
				return;
			}
		}
	}
}
