// Stand-in for Google Play services GCM (Android.Gms.Gcm, Android.Gms.Gcm.Iid): a registration token kept in the app's prefs, topic subscriptions, and push messages delivered to the app's GcmListenerService.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;

namespace Android.Gms.Gcm
{
	public sealed partial class GoogleCloudMessaging : Java.Lang.Object
	{
		public const string InstanceIdScope = "GCM";

		readonly Context context;

		GoogleCloudMessaging(Context context)
		{
			this.context = context;
		}

		public static GoogleCloudMessaging GetInstance(Context context) => new GoogleCloudMessaging(context);

		/// <summary>Drops the registration: the next GetToken makes a new token.</summary>
		public void Unregister() => Iid.InstanceID.GetInstance(context).DeleteInstanceID();
	}

	public sealed partial class GcmPubSub : Java.Lang.Object
	{
		static readonly List<(string Token, string Topic)> subscriptions = new List<(string, string)>();

		GcmPubSub()
		{
		}

		public static GcmPubSub GetInstance(Context context) => new GcmPubSub();

		/// <summary>The (token, topic) pairs subscribed, oldest first.</summary>
		public static IReadOnlyList<(string Token, string Topic)> Subscriptions
		{
			get
			{
				lock (subscriptions)
					return subscriptions.ToList();
			}
		}

		public void Subscribe(string registrationToken, string topic, Bundle extras)
		{
			if (registrationToken == null || topic == null || !topic.StartsWith("/topics/"))
				throw new ArgumentException("Invalid topic name: " + topic);
			lock (subscriptions)
				if (!subscriptions.Contains((registrationToken, topic)))
					subscriptions.Add((registrationToken, topic));
		}

		public void Unsubscribe(string registrationToken, string topic)
		{
			lock (subscriptions)
				subscriptions.Remove((registrationToken, topic));
		}
	}

	/// <summary>The service that GCM hands push messages to; the app overrides OnMessageReceived.</summary>
	public abstract partial class GcmListenerService : Android.App.Service
	{
		public override Android.OS.IBinder OnBind(Android.Content.Intent intent) => null;

		public virtual void OnMessageReceived(string from, Bundle data)
		{
		}

		/// <summary>A push message arrives (the launcher's `push KEY=VALUE ...`): the app's GcmListenerService is created and gets it on a worker thread, as GCM does. Returns when the service is done; false if the app has no such service.</summary>
		public static bool Push(IDictionary<string, string> values, string from = "gcm")
		{
			var type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a =>
			{
				try { return a.GetTypes(); }
				catch { return new Type[0]; }
			}).FirstOrDefault(t => !t.IsAbstract && typeof(GcmListenerService).IsAssignableFrom(t));
			if (type == null)
				return false;
			var data = new Bundle();
			foreach (var kv in values)
				data.PutString(kv.Key, kv.Value);
			var service = (GcmListenerService)Activator.CreateInstance(type);
			Looper.MainLooper.Invoke(() =>
			{
				service.OnCreate();
				return 0;
			});
			try
			{
				Task.Run(() => service.OnMessageReceived(from, data)).Wait();
			}
			finally
			{
				Looper.MainLooper.Invoke(() =>
				{
					service.OnDestroy();
					return 0;
				});
			}
			return true;
		}
	}
}

namespace Android.Gms.Gcm.Iid
{
	/// <summary>The app instance's identity: its GCM token lives in the app's prefs until DeleteInstanceID.</summary>
	public sealed partial class InstanceID : Java.Lang.Object
	{
		const string Prefs = "com.google.android.gms.iid";
		readonly Context context;

		InstanceID(Context context)
		{
			this.context = context;
		}

		public static InstanceID GetInstance(Context context) => new InstanceID(context);

		public string GetToken(string authorizedEntity, string scope, Bundle options)
		{
			if (string.IsNullOrEmpty(authorizedEntity) || string.IsNullOrEmpty(scope))
				throw new Java.IO.IOException("INVALID_PARAMETERS");
			var prefs = context.GetSharedPreferences(Prefs, FileCreationMode.Private);
			var key = "token|" + authorizedEntity + "|" + scope;
			var token = prefs.GetString(key, null);
			if (token == null)
			{
				token = Convert.ToBase64String(Guid.NewGuid().ToByteArray()).TrimEnd('=').Replace('+', '-').Replace('/', '_') + ":" + Guid.NewGuid().ToString("N");
				prefs.Edit().PutString(key, token).Commit();
			}
			return token;
		}

		public void DeleteInstanceID() => context.GetSharedPreferences(Prefs, FileCreationMode.Private).Edit().Clear().Commit();
	}

	/// <summary>The service told when the app's token must be refreshed; the app overrides OnTokenRefresh.</summary>
	public abstract partial class InstanceIDListenerService : Android.App.Service
	{
		public override Android.OS.IBinder OnBind(Android.Content.Intent intent) => null;

		public virtual void OnTokenRefresh()
		{
		}
	}
}
