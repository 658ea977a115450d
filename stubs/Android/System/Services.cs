// Stand-in for Android's services and broadcasts: Service/IntentService started by StartService, BroadcastReceivers (in code or by attributes) getting SendBroadcast intents, AlarmManager, PendingIntent, notifications (recorded for the launcher), and Context.GetSystemService.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;

namespace Android.App
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed partial class ServiceAttribute : Attribute
	{
		public bool Exported { get; set; }
		public string Name { get; set; }
		public string Label { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed partial class IntentFilterAttribute : Attribute
	{
		public IntentFilterAttribute(string[] actions)
		{
			Actions = actions;
		}

		public string[] Actions { get; }
		public int Priority { get; set; }
	}

	public enum StartCommandResult
	{
		StickyCompatibility = 0,
		Sticky = 1,
		NotSticky = 2,
		RedeliverIntent = 3
	}

	[Flags]
	public enum StartCommandFlags
	{
		Redelivery = 1,
		Retry = 2
	}

	/// <summary>A service: created on the first StartService, OnStartCommand for each start, destroyed by StopService/StopSelf. All on the main thread.</summary>
	public abstract partial class Service : ContextWrapper
	{
		internal int lastStartId;

		public virtual void OnCreate()
		{
		}

		public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;

		public abstract IBinder OnBind(Intent intent);

		public virtual void OnDestroy()
		{
		}

		public Application Application => (Application)Application.Context;

		public void StartForeground(int id, Notification notification) => Host.Post(this, id, null, notification);

		public void StopSelf() => Host.StopService(GetType());

		public void StopSelf(int startId)
		{
			if (startId == lastStartId)
				StopSelf();
		}
	}

	/// <summary>Runs OnHandleIntent for each start, one after another, on its own worker thread, and stops when none is left.</summary>
	public abstract partial class IntentService : Service
	{
		readonly string name;
		readonly Queue<Intent> queue = new Queue<Intent>();
		bool working;

		protected IntentService(string name)
		{
			this.name = name;
		}

		protected IntentService() : this(null)
		{
		}

		protected abstract void OnHandleIntent(Intent intent);

		public override IBinder OnBind(Intent intent) => null;

		public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
		{
			lock (queue)
			{
				queue.Enqueue(intent);
				if (working)
					return StartCommandResult.NotSticky;
				working = true;
			}
			new Thread(Work) { IsBackground = true, Name = "IntentService[" + (name ?? GetType().Name) + "]" }.Start();
			return StartCommandResult.NotSticky;
		}

		void Work()
		{
			while (true)
			{
				Intent next;
				lock (queue)
				{
					if (queue.Count == 0)
					{
						working = false;
						break;
					}
					next = queue.Dequeue();
				}
				try
				{
					OnHandleIntent(next);
				}
				catch (Exception e)
				{
					Android.Util.Log.Error("AndroidRuntime", "FATAL EXCEPTION: " + Thread.CurrentThread.Name + " " + e);
					Host.Crashed(e);
				}
			}
			Looper.MainLooper.Post(() =>
			{
				lock (queue)
					if (!working)
						StopSelf();
			});
		}
	}

	[Flags]
	public enum PendingIntentFlags
	{
		OneShot = 1073741824,
		NoCreate = 536870912,
		CancelCurrent = 268435456,
		UpdateCurrent = 134217728
	}

	/// <summary>An intent kept for later: starting an activity, a service or sending a broadcast when sent (by an alarm or a tapped notification).</summary>
	public sealed partial class PendingIntent : Java.Lang.Object
	{
		enum Kind { Activity, Broadcast, Service }

		readonly Kind kind;
		readonly Context context;
		readonly int requestCode;
		internal readonly Intent Intent;
		readonly PendingIntentFlags flags;
		bool used;

		PendingIntent(Kind kind, Context context, int requestCode, Intent intent, PendingIntentFlags flags)
		{
			this.kind = kind;
			this.context = context;
			this.requestCode = requestCode;
			Intent = new Intent(intent);
			this.flags = flags;
		}

		/// <summary>
		/// Each call makes a new pending intent, and Send only looks at OneShot among the flags. In
		/// Android, NoCreate gives null when no matching pending intent exists, and UpdateCurrent
		/// or CancelCurrent act on the existing one.
		/// </summary>
		public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(Kind.Activity, context, requestCode, intent, flags);

		public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(Kind.Broadcast, context, requestCode, intent, flags);

		public void Send()
		{
			if ((flags & PendingIntentFlags.OneShot) != 0)
			{
				if (used)
					throw new CanceledException();
				used = true;
			}
			var intent = new Intent(Intent);
			switch (kind)
			{
				case Kind.Activity:
					Host.StartActivity(context, intent.AddFlags(ActivityFlags.NewTask), -1);
					break;
				case Kind.Broadcast:
					Host.SendBroadcast(context, intent);
					break;
				case Kind.Service:
					Host.StartService(context, intent);
					break;
			}
		}

		/// <summary>Two pending intents are the same when kind, request code, target class and action are.</summary>
		public override bool Equals(object obj) => obj is PendingIntent p && p.kind == kind && p.requestCode == requestCode && p.Intent.ComponentType == Intent.ComponentType && p.Intent.Action == Intent.Action;

		/// <summary>
		/// Like Equals, this leaves out the intent's data, type and categories. Android also
		/// compares those when it matches pending intents.
		/// </summary>
		public override int GetHashCode() => ((int)kind * 31 + requestCode) * 31 + (Intent.ComponentType?.GetHashCode() ?? 0) + (Intent.Action?.GetHashCode() ?? 0);

		public partial class CanceledException : Exception
		{
		}
	}

	public enum AlarmType
	{
		RtcWakeup = 0,
		Rtc = 1,
		ElapsedRealtimeWakeup = 2,
		ElapsedRealtime = 3
	}

	/// <summary>Alarms run their pending intent on the main looper when due (elapsed-realtime or wall-clock times).</summary>
	public partial class AlarmManager : Java.Lang.Object
	{
		static long Delay(AlarmType type, long triggerAtMillis)
		{
			// Wakeup and non-wakeup types both fire on time here. Android holds back non-wakeup
			// alarms while the device sleeps.
			var now = type == AlarmType.ElapsedRealtime || type == AlarmType.ElapsedRealtimeWakeup ? SystemClock.ElapsedRealtime() : DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
			return Math.Max(0, triggerAtMillis - now);
		}

		public void Set(AlarmType type, long triggerAtMillis, PendingIntent operation)
		{
			Cancel(operation);
			Looper.MainLooper.Post(() => Fire(operation), Delay(type, triggerAtMillis), operation);
		}

		public void SetRepeating(AlarmType type, long triggerAtMillis, long intervalMillis, PendingIntent operation)
		{
			Cancel(operation);
			Action repeat = null;
			repeat = () =>
			{
				Looper.MainLooper.Post(repeat, intervalMillis, operation);
				Fire(operation);
			};
			Looper.MainLooper.Post(repeat, Delay(type, triggerAtMillis), operation);
		}

		public void Cancel(PendingIntent operation) => Looper.MainLooper.Remove(operation);

		static void Fire(PendingIntent operation)
		{
			try
			{
				operation.Send();
			}
			catch (PendingIntent.CanceledException)
			{
				Looper.MainLooper.Remove(operation);
			}
		}
	}

	public enum NotificationPriority
	{
		Min = -2,
		Low = -1,
		Default = 0,
		High = 1,
		Max = 2
	}

	public partial class Notification : Java.Lang.Object
	{
		public string ContentTitle { get; internal set; }
		public string ContentText { get; internal set; }
		public string TickerText { get; internal set; }
		public int Icon { get; internal set; }
		public int IconLevel { get; internal set; }
		public Android.Graphics.Bitmap LargeIcon { get; internal set; }
		public int Priority { get; internal set; }
		public int Number { get; set; }
		public bool AutoCancel { get; internal set; }
		public bool Ongoing { get; internal set; }
		public int Defaults { get; set; }
		public PendingIntent ContentIntent { get; set; }
		public long When { get; internal set; }

		public override string ToString() => "\"" + ContentTitle + "\" \"" + ContentText + "\"" + (Number > 0 ? " (" + Number + ")" : "");
	}

	/// <summary>Posts notifications to the host's list (Host.Notifications).</summary>
	public partial class NotificationManager : Java.Lang.Object
	{
		readonly Context context;

		internal NotificationManager(Context context)
		{
			this.context = context;
		}

		public void Notify(int id, Notification notification) => Host.Post(context, id, null, notification);

		public void Notify(string tag, int id, Notification notification) => Host.Post(context, id, tag, notification);

		public void Cancel(int id) => Host.Cancel(id, null);

		public void Cancel(string tag, int id) => Host.Cancel(id, tag);

		public void CancelAll() => Host.Cancel(null, null);
	}

	/// <summary>A notification the app has shown and not yet taken back.</summary>
	public sealed class PostedNotification
	{
		internal PostedNotification(int id, string tag, Notification notification, object owner)
		{
			Id = id;
			Tag = tag;
			Notification = notification;
			Owner = owner;
		}

		public int Id { get; }
		public string Tag { get; }
		public Notification Notification { get; }
		internal object Owner { get; }

		public override string ToString() => "#" + Id + (Tag != null ? " " + Tag : "") + " " + Notification;
	}

	public static partial class Host
	{
		static readonly List<PostedNotification> notifications = new List<PostedNotification>();
		static readonly Dictionary<Type, Service> services = new Dictionary<Type, Service>();
		static readonly List<(BroadcastReceiver receiver, IntentFilter filter, Context context)> receivers = new List<(BroadcastReceiver, IntentFilter, Context)>();

		/// <summary>Whether the device has a network (ConnectivityManager.ActiveNetworkInfo); change it with SetNetwork.</summary>
		public static bool NetworkConnected { get; private set; } = true;

		/// <summary>The notifications shown now, oldest first.</summary>
		public static IReadOnlyList<PostedNotification> Notifications
		{
			get
			{
				lock (notifications)
					return notifications.ToList();
			}
		}

		internal static void Post(object owner, int id, string tag, Notification n)
		{
			lock (notifications)
			{
				var i = notifications.FindIndex(p => p.Id == id && p.Tag == tag);
				var posted = new PostedNotification(id, tag, n, owner);
				if (i >= 0)
					notifications[i] = posted;
				else
					notifications.Add(posted);
			}
			Android.Util.Log.Info("NotificationManager", "notify #" + id + (tag != null ? " " + tag : "") + " " + n);
		}

		/// <summary>Removes the notification with id and tag; with a null id, all of them.</summary>
		internal static void Cancel(int? id, string tag)
		{
			lock (notifications)
				notifications.RemoveAll(p => id == null || (p.Id == id && p.Tag == tag));
		}

		/// <summary>A tap on a shown notification: sends its content intent and takes it away when it auto-cancels.</summary>
		public static void TapNotification(int id)
		{
			PostedNotification p;
			lock (notifications)
				p = notifications.LastOrDefault(n => n.Id == id) ?? throw new ArgumentException("no notification #" + id);
			if (p.Notification.AutoCancel)
				Cancel(p.Id, p.Tag);
			p.Notification.ContentIntent?.Send();
			WaitIdle();
		}

		/// <summary>Starts the service the intent names (creating it first when it is not running), as Context.StartService does.</summary>
		internal static void StartService(Context from, Intent intent)
		{
			var type = intent.ComponentType;
			if (type == null || !typeof(Service).IsAssignableFrom(type))
				throw new ArgumentException("Service Intent must be explicit: " + intent);
			intent = new Intent(intent);
			Looper.MainLooper.Post(() =>
			{
				Service s;
				if (!services.TryGetValue(type, out s))
				{
					s = (Service)Activator.CreateInstance(type, true);
					services[type] = s;
					s.OnCreate();
				}
				s.OnStartCommand(intent, 0, ++s.lastStartId);
			});
		}

		/// <summary>Stops a running service: its OnDestroy runs. Returns whether it was running.</summary>
		internal static bool StopService(Type type)
		{
			return Looper.MainLooper.Invoke(() =>
			{
				Service s;
				if (type == null || !services.TryGetValue(type, out s))
					return false;
				services.Remove(type);
				s.OnDestroy();
				return true;
			});
		}

		/// <summary>The services running now.</summary>
		public static IReadOnlyList<Service> Services => OnMain(() => services.Values.ToList());

		internal static void RegisterReceiver(Context context, BroadcastReceiver receiver, IntentFilter filter)
		{
			lock (receivers)
				receivers.Add((receiver, filter, context));
		}

		internal static void UnregisterReceiver(BroadcastReceiver receiver)
		{
			lock (receivers)
				if (receivers.RemoveAll(r => r.receiver == receiver) == 0)
					throw new Java.Lang.IllegalArgumentException("Receiver not registered: " + receiver);
		}

		/// <summary>Delivers the intent, on the main thread, to the receivers registered in code whose filter matches, and to the app's
		/// [BroadcastReceiver] classes whose [IntentFilter] names its action (or to the one class an explicit intent names).</summary>
		internal static void SendBroadcast(Context from, Intent intent)
		{
			intent = new Intent(intent);
			List<(BroadcastReceiver receiver, IntentFilter filter, Context context)> registered;
			lock (receivers)
				registered = receivers.ToList();
			Looper.MainLooper.Post(() =>
			{
				var targets = new List<(BroadcastReceiver, Context)>();
				if (intent.ComponentType != null)
				{
					if (typeof(BroadcastReceiver).IsAssignableFrom(intent.ComponentType))
						targets.Add(((BroadcastReceiver)Activator.CreateInstance(intent.ComponentType, true), Application.Context));
				}
				else
				{
					targets.AddRange(registered.Where(r => r.filter.Matches(intent)).Select(r => (r.receiver, r.context)));
					// Attributed receivers get the broadcast here even when
					// BroadcastReceiverAttribute.Enabled is false. Android skips a disabled
					// receiver.
					if (app != null)
						foreach (var t in app.GetTypes().Where(t => typeof(BroadcastReceiver).IsAssignableFrom(t) && !t.IsAbstract && t.GetCustomAttribute<BroadcastReceiverAttribute>() != null))
							if (t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(intent.Action)))
								targets.Add(((BroadcastReceiver)Activator.CreateInstance(t, true), Application.Context));
				}
				foreach (var (receiver, context) in targets)
					receiver.OnReceive(context, intent);
			});
		}

		/// <summary>A broadcast from the system (e.g. "android.intent.action.BOOT_COMPLETED"), with string extras; waits until it has been handled.</summary>
		public static void Broadcast(string action, IDictionary<string, string> extras = null)
		{
			var intent = new Intent(action);
			if (extras != null)
				foreach (var kv in extras)
					intent.PutExtra(kv.Key, kv.Value);
			SendBroadcast(Application.Context, intent);
			WaitIdle();
		}

		/// <summary>Switches the device's network on or off and broadcasts the change, as Android does.</summary>
		public static void SetNetwork(bool connected)
		{
			NetworkConnected = connected;
			SendBroadcast(Application.Context, new Intent(Android.Net.ConnectivityManager.ConnectivityAction).PutExtra(Android.Net.ConnectivityManager.ExtraNoConnectivity, !connected));
			WaitIdle();
		}
	}
}

namespace Android.Content
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed partial class BroadcastReceiverAttribute : Attribute
	{
		public bool Enabled { get; set; } = true;
		public bool Exported { get; set; }
		public string Name { get; set; }
	}

	public abstract partial class BroadcastReceiver : Java.Lang.Object
	{
		public abstract void OnReceive(Context context, Intent intent);
	}

	public partial class IntentFilter : Java.Lang.Object
	{
		readonly List<string> actions = new List<string>();

		public IntentFilter()
		{
		}

		public IntentFilter(string action)
		{
			actions.Add(action);
		}

		internal bool Matches(Intent intent) => intent.Action != null && actions.Contains(intent.Action);
	}

	public abstract partial class Context
	{
		public const string AlarmService = "alarm";
		public const string AudioService = "audio";
		public const string ConnectivityService = "connectivity";
		public const string InputMethodService = "input_method";
		public const string LayoutInflaterService = "layout_inflater";
		public const string LocationService = "location";
		public const string NotificationService = "notification";
		public const string PowerService = "power";
		public const string SensorService = "sensor";
		public const string TelephonyService = "phone";

		static readonly Dictionary<string, Java.Lang.Object> systemServices = new Dictionary<string, Java.Lang.Object>();

		/// <summary>The device's managers, one of each for the whole app (the layout inflater is the context's own).</summary>
		public virtual Java.Lang.Object GetSystemService(string name)
		{
			if (name == LayoutInflaterService)
				return Android.Views.LayoutInflater.From(this);
			lock (systemServices)
			{
				Java.Lang.Object service;
				if (!systemServices.TryGetValue(name, out service))
				{
					switch (name)
					{
						case AlarmService: service = new AlarmManager(); break;
						case AudioService: service = new Android.Media.AudioManager(); break;
						case ConnectivityService: service = new Android.Net.ConnectivityManager(); break;
						case InputMethodService: service = new Android.Views.InputMethods.InputMethodManager(); break;
						case LocationService: service = new Android.Locations.LocationManager(); break;
						case NotificationService: service = new NotificationManager(Application.Context); break;
						case PowerService: service = new PowerManager(); break;
						case SensorService: service = new Android.Hardware.SensorManager(); break;
						case TelephonyService: service = new Android.Telephony.TelephonyManager(); break;
						default: return null;
					}
					systemServices[name] = service;
				}
				return service;
			}
		}

		public virtual ComponentName StartService(Intent service)
		{
			Host.StartService(this, service);
			return new ComponentName(service.ComponentType);
		}

		public virtual bool StopService(Intent service) => Host.StopService(service.ComponentType);

		public virtual void SendBroadcast(Intent intent) => Host.SendBroadcast(this, intent);

		public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
		{
			Host.RegisterReceiver(this, receiver, filter);
			// This always returns null. Android returns the current sticky broadcast that matches
			// the filter, when there is one.
			return null;
		}

		public virtual void UnregisterReceiver(BroadcastReceiver receiver) => Host.UnregisterReceiver(receiver);
	}

	public sealed partial class ComponentName : Java.Lang.Object
	{
		internal ComponentName(Type type)
		{
			ClassName = type?.FullName;
		}

		public string ClassName { get; }
	}
}

namespace Android.Support.V4.App
{
	public partial class NotificationCompat
	{
		public partial class Builder : Java.Lang.Object
		{
			readonly Notification n = new Notification();

			/// <summary>
			/// The context is ignored here, while Android's builder keeps it.
			/// </summary>
			public Builder(Context context)
			{
			}

			public Builder SetContentTitle(string title) { n.ContentTitle = title; return this; }
			public Builder SetContentText(string text) { n.ContentText = text; return this; }
			public Builder SetSmallIcon(int icon) { n.Icon = icon; return this; }
			public Builder SetSmallIcon(int icon, int level) { n.Icon = icon; n.IconLevel = level; return this; }
			public Builder SetLargeIcon(Android.Graphics.Bitmap icon) { n.LargeIcon = icon; return this; }
			public Builder SetPriority(int priority) { n.Priority = priority; return this; }
			public Builder SetAutoCancel(bool autoCancel) { n.AutoCancel = autoCancel; return this; }
			public Builder SetOngoing(bool ongoing) { n.Ongoing = ongoing; return this; }
			public Builder SetNumber(int number) { n.Number = number; return this; }
			public Builder SetDefaults(int defaults) { n.Defaults = defaults; return this; }
			public Builder SetContentIntent(PendingIntent intent) { n.ContentIntent = intent; return this; }

			public Notification Build()
			{
				// When is filled in at the first Build here. Android's builder takes the current
				// time when it is constructed.
				if (n.When == 0)
					n.When = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
				return new Notification
				{
					ContentTitle = n.ContentTitle, ContentText = n.ContentText, TickerText = n.TickerText, Icon = n.Icon, IconLevel = n.IconLevel,
					LargeIcon = n.LargeIcon, Priority = n.Priority, AutoCancel = n.AutoCancel, Ongoing = n.Ongoing, Number = n.Number,
					Defaults = n.Defaults, ContentIntent = n.ContentIntent, When = n.When
				};
			}
		}
	}
}
