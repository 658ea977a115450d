/*
 * Shows the backup QR code built from the "EncryptedKey" intent extra and lets the user either
 * share it or skip to the dashboard. OnCreate awaits QRGeneration.GenerateQR, displays a scaled
 * copy, and only then wires the backup button, so filepath is already set when sharing can start.
 * Sharing opens a chooser with request code 1. Its return in OnActivityResult, like confirming
 * Skip, starts BackgroundService if needed and replaces the task with DashboardActivity.
 * Util_UnikIdGenerated separately creates a random ID, stores it as the user name and shows it.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System;
using System.Text;
using System.Threading.Tasks;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using AndroidHUD;
using Android.Support.V7.App;
using Android.Content.PM;
using TorbeNix.ViewModels.Infrastructure;
using TorbeNix.DroidClasses;
using TorbeNix.SupportingClasses;
using Android.Support.Design.Widget;

namespace TorbeNix.Droid
{
    /// <summary>
    /// Handling orientation and screen-size changes itself keeps Android from recreating the
    /// activity on rotation, so OnCreate does not run again and regenerate the QR file.
    /// </summary>
    [Activity(ConfigurationChanges = (ConfigChanges.ScreenSize | ConfigChanges.Orientation), Theme = "@style/Theme.AppCompat.Light.NoActionBar", Label = "QRGenerationActivity")]
    public class QRGenerationActivity : AppCompatActivity
    {
        TextView tvmessage;
        TextView tvunikIdgeninfo;
        TextView tvunikId;
        ImageView ivbackupimage;
        Button btnbackup;
        Button btnskip;
        /// <summary>
        /// Holds the path of the saved backup image. It stays empty when no key was passed or
        /// storing failed, and Btnbackup_Click then does nothing.
        /// </summary>
        string filepath = string.Empty;
        string UnikId = string.Empty;

        byte[] sharedata;
        /// <summary>
        /// The 36-character alphabet, uppercase letters and digits, that RandomString picks from.
        /// </summary>
        const string _chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
        private readonly Random _rng = new Random();

        protected async override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_qrgenerate);

            tvmessage = FindViewById<TextView>(Resource.Id.message);
            ivbackupimage = FindViewById<ImageView>(Resource.Id.ivbackupimg);
            btnbackup = FindViewById<Button>(Resource.Id.btnbackup);
            btnskip = FindViewById<Button>(Resource.Id.btnskip);
            tvunikIdgeninfo = FindViewById<TextView>(Resource.Id.tvunikidge);
            tvunikId = FindViewById<TextView>(Resource.Id.tvunikid);

            btnskip.Click += Btnskip_Click;

            tvmessage.Text = "Generated Backup Key";
            var contnet = Intent.GetStringExtra("EncryptedKey");
            // Without this extra no QR is generated and no image is shown, but the backup button
            // is still wired.
            if (contnet != null)
            {
                filepath = await QRGeneration.GenerateQR(contnet);

                var options = Util.GetBitmapOptionsOfImage(filepath);
                var bitmap = Util.LoadScaledDownBitmapForDisplay(filepath, options, 250, 300);
                ivbackupimage.SetImageBitmap(bitmap);
            }
            btnbackup.Click += Btnbackup_Click;

        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            // Code 1 belongs to the chooser started in ShareFile. The result code is not checked,
            // so even a cancelled share moves on to the dashboard.
            if (requestCode == 1)
            {
                if (!BackgroundService.IsReady)
                {
                    StartService(new Intent(Intent.ActionMain).SetClass(this, typeof(BackgroundService)));
                }

                //navigate to dashboard screen
                var dashboard = new Intent(this, typeof(DashboardActivity));
                // ClearTask together with NewTask empties the back stack, so Back from the
                // dashboard cannot return to this screen.
                dashboard.SetFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
                StartActivity(dashboard);
                Finish();
            }
        }

        void Util_UnikIdGenerated()
        {
            // Unsubscribing first makes the handler run once per subscription, even if the event
            // is raised again.
            Util.UnikIdGenerated -= Util_UnikIdGenerated;

            //Dismiss the dialog
            AndHUD.Shared.Dismiss(this);
            string tempId = RandomString(8);
            // The 8 ASCII characters encode to 8 UTF-8 bytes. Their Base32 text becomes the
            // UnikID, which is saved as SharedPrefs.UserName and displayed.
            UnikId = System.Text.Base32.ToBase32String(Encoding.UTF8.GetBytes(tempId));

            SharedPrefs.UserName = UnikId;
            tvunikId.Visibility = ViewStates.Visible;
            tvunikIdgeninfo.Visibility = ViewStates.Visible;
            tvunikIdgeninfo.Text = "Generated UnikID";
            tvunikId.Text = UnikId;
        }

        private string RandomString(int size)
        {
            var chars = new char[size];
            for (int i = 0; i < size; i++)
            {
                // Next(36) returns an index from 0 to 35, so each character is an uppercase letter
                // or a digit.
                chars[i] = _chars[_rng.Next(_chars.Length)];
            }
            return new string(chars);
        }

        void Btnskip_Click(object sender, EventArgs e)
        {
            var dialog = new Android.App.AlertDialog.Builder(this);

            dialog.SetMessage("Storing the Backup-QR helps to resotre the account." + "Do you want to skip the restore?");
            // Yes repeats the navigation in OnActivityResult: start BackgroundService if it is not
            // ready, then clear the task and open the dashboard.
            dialog.SetPositiveButton("Yes", (s, ex) =>
            {
                //navigate to dashboard screen
                if (!BackgroundService.IsReady)
                {
                    StartService(new Intent(Intent.ActionMain).SetClass(this, typeof(BackgroundService)));
                }

                var dashboard = new Intent(this, typeof(DashboardActivity));
                dashboard.SetFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
                StartActivity(dashboard);
                Finish();
            });
            dialog.SetNegativeButton("No", (s, ex) => { dialog.Dispose(); });
            // With cancelling disabled, Back or a tap outside cannot dismiss the dialog, so the
            // user must choose Yes or No, and only Yes leaves the screen.
            dialog.SetCancelable(false);
            dialog.Create().Show();
        }

        async void Btnbackup_Click(object sender, EventArgs e)
        {

            // Sharing is offered only once a QR file path was produced.
            if (filepath != string.Empty)
            {
                await ShareFile(filepath);
            }
        }

        Task ShareFile(string filepath)
        {
            return Task.Run(() =>
            {
                Intent sharingIntent = new Intent(Intent.ActionSend);
                sharingIntent.SetType("image/*");
                Java.IO.File file = new Java.IO.File(filepath);
                // The image is shared as a file URI pointing straight at external storage. The
                // chooser's request code 1 is what OnActivityResult waits for.
                var screenshotUri = Android.Net.Uri.FromFile(file);
                sharingIntent.PutExtra(Intent.ExtraStream, screenshotUri);
                StartActivityForResult(Intent.CreateChooser(sharingIntent, "Share File"), 1);
            });

        }

    }
}
