using System;
using Android.App;

namespace TorbeNix.Droid
{
    /// <summary>
    /// An activity that tells BackgroundJob when it starts, stops and is destroyed, so the job's progress dialog follows it.
    /// </summary>
    public class MonitoredActivity : Activity
    {
        public event EventHandler Destroying;
        public event EventHandler Stopping;
        public event EventHandler Starting;

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Raised after base.OnDestroy, so handlers run once Android has finished tearing the
            // activity down.
            Destroying?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnStop()
        {
            base.OnStop();
            Stopping?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnStart()
        {
            base.OnStart();
            // Raised after base.OnStart, when the activity is becoming visible again.
            Starting?.Invoke(this, EventArgs.Empty);
        }
    }
}
