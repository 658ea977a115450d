/*
 * Runs a caller-supplied action on a thread-pool thread while a progress dialog is shown, then
 * posts the dialog teardown back through the supplied Handler. StartBackgroundJob shows the dialog
 * on the calling thread and queues the work. The constructor hooks the activity's lifecycle events
 * so the dialog hides while stopped, reappears on start only if the job is not done, and is
 * dismissed on destroy.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using System.Threading;

namespace TorbeNix.Droid
{
    public class BackgroundJob
    {
        private MonitoredActivity activity;
        private ProgressDialog progressDialog;
        private System.Action job;
        private Handler handler;
        private bool done;

        public BackgroundJob(MonitoredActivity activity, System.Action job, ProgressDialog progressDialog, Handler handler)
        {
            this.activity = activity;
            this.progressDialog = progressDialog;
            this.job = job;
            this.handler = handler;
            activity.Destroying += (sender, e) =>
            {
                cleanUp();
                handler.RemoveCallbacks(cleanUp);
            };

            activity.Stopping += (sender, e) =>
            {
                progressDialog.Hide();
            };

            activity.Starting += (sender, e) =>
            {
                if (!done)
                    progressDialog.Show();
            };
        }
        public static void StartBackgroundJob(MonitoredActivity activity, String title, String message, System.Action job, Handler handler)
        {
            ProgressDialog dialog = ProgressDialog.Show(activity, title, message, true, false);
            ThreadPool.QueueUserWorkItem(w =>
            {
                new BackgroundJob(activity, job, dialog, handler).Run();
            });
        }

        public void Run()
        {
            try
            {
                job();
            }
            finally
            {
                // Posting in finally dismisses the dialog even when the job throws, and runs
                // cleanUp on the handler's thread rather than on the worker thread.
                handler.Post(cleanUp);
            }
        }

        void cleanUp()
        {
            // Set before dismissing, so a later Starting event will not show the dialog again.
            done = true;
            if (progressDialog.Window != null)
            {
                progressDialog.Dismiss();
            }
        }
    }
}
