/*
 * Fetches a GCM registration token on the IntentService worker thread, stores it in SharedPrefs
 * and subscribes it to the global topic. OnHandleIntent runs these steps under a static lock, so
 * concurrent intents are handled one at a time, and any failure is logged and dropped. UnRegister
 * depends on the static client that OnHandleIntent assigns.
 */
using Android.App;
using Android.Content;
using Android.Gms.Gcm;
using Android.Gms.Gcm.Iid;
using Android.OS;
using Android.Util;
using System;
using System.Threading;

namespace TorbeNix.Droid
{
    [Service(Exported = false)]
    public class RegistrationIntentService : IntentService
    {
        static object locker = new object();
        /// <summary>
        /// Static, so the token is stored only on the first success in this process; later tokens
        /// are still subscribed but not saved.
        /// </summary>
        static bool RegistrationSent = false;

        public RegistrationIntentService() : base("RegistrationIntentService") { }

        static GoogleCloudMessaging gcm;
        static string SenderId;

        protected override void OnHandleIntent(Intent intent)
        {
            try
            {
                Log.Info("RegistrationIntentService", "Calling InstanceID.GetToken");
                lock (locker)
                {
                    InstanceID instanceID = InstanceID.GetInstance(this);
                    gcm = GoogleCloudMessaging.GetInstance(this);
                    SenderId = "YOUR_GCM_SENDER_ID";

                    //the sender id can be fetched from your app settings on Google API.
                    string token = instanceID.GetToken(SenderId, GoogleCloudMessaging.InstanceIdScope, null);
                    Log.Info("RegistrationIntentService", "GCM Registration Token received");
                    SendRegistrationToAppServer(token);
                    Subscribe(token);
                }
            }
            catch (Exception e)
            {
                Log.Debug("RegistrationIntentService", "Failed to get a registration token");
                return;
            }
        }

        void SendRegistrationToAppServer(string token)
        {
            if(!RegistrationSent)
            {
                RegistrationSent = true;
                SharedPrefs.GCMRegisterationId = token; // save the token in PCL for reusability
                Console.WriteLine("TOKEN received");
            }
        }

        void Subscribe(string token)
        {
            var pubSub = GcmPubSub.GetInstance(this);
            // Runs for every token handled, not only for the first one stored.
            pubSub.Subscribe(token, "/topics/global", null);
        }

        public void UnRegister()
        {
            // Queued on the thread pool so the blocking unregister call does not hold the caller;
            // any exception it raises is discarded.
            ThreadPool.QueueUserWorkItem(o =>
            {
                try
                {
                    gcm.Unregister();
                }
                catch (Exception ex)
                {
                }
            });

        }
    }
}
