/*
 * When Google Play services reports an instance ID token refresh, this service starts
 * RegistrationIntentService to perform registration again.
 */
using Android.App;
using Android.Content;
using Android.Util;
using Android.Gms.Gcm.Iid;

namespace TorbeNix.Droid
{
    [Service(Exported = false), IntentFilter(new[] { "com.google.android.gms.iid.InstanceID" })]
    public class TorbeNixInstanceIDListenerService : InstanceIDListenerService
    {
        public override void OnTokenRefresh()
        {
            Intent intent = new Intent(this, typeof(RegistrationIntentService)); 
            this.StartService(intent);
        }
    }
}
