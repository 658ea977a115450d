/*
 * Restores an account from an encrypted backup key held in a QR code, either scanned live with the
 * camera or decoded from an image file the user picks. Both paths first require a non-empty
 * password. The camera path passes its scan result straight to HandleScanResult. The file path
 * returns through OnActivityResult, which turns the picked URI into a file path (using
 * GetPathToImage when needed) and decodes the QR from that file. HandleScanResult checks the key
 * by decrypting it with the password, stores it and opens the sign-in screen on success, and
 * otherwise only shows a toast.
 */
using System;
using System.Net.Http;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using RegistrationProcessModels;
using Android.Net;
using Android.Database;
using Android.Provider;
using System.IO;
using Android.Text;
using TorbeNix.Common;
using ZXing.Mobile;
using TorbeNix.Common.Infrastructure;
using Microsoft.WindowsAzure.Storage.Blob;
using Android.Support.V7.App;
using Android.Content.PM;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;
using ZXing.QrCode.Internal;

namespace TorbeNix.Droid
{
    /// <summary>
    /// Listing keyboard and orientation changes makes the activity handle them itself instead of
    /// being recreated, so fields such as password keep their values across rotation.
    /// </summary>
    [Activity(Label = "RestoreAccountActivity",Theme= "@style/Theme.AppCompat.Light.NoActionBar", 
        ConfigurationChanges = ConfigChanges.KeyboardHidden | ConfigChanges.Orientation)]
    public class RestoreAccountActivity : AppCompatActivity,ViewTreeObserver.IOnGlobalLayoutListener
    {
        private EditText edpassword;
        private Button btnscan;
        private Button btnbrowse;
        /// <summary>
        /// Set on each button press and read again in OnActivityResult, because the picker result
        /// arrives after the click handler has returned.
        /// </summary>
        private string password;
        private MobileBarcodeScanner scanner;
        /// <summary>
        /// Filled in by OnActivityResult; an empty value means no usable file was found.
        /// </summary>
        private string filePath = string.Empty;
        private ScrollView restoreAccountlayout;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
             SetContentView(Resource.Layout.restore_account);
             restoreAccountlayout = FindViewById<ScrollView>(Resource.Id.restoreAccountlayout);
             // Makes OnGlobalLayout run after every layout pass of the scroll view, including
             // resizes such as the soft keyboard appearing.
             restoreAccountlayout.ViewTreeObserver.AddOnGlobalLayoutListener(this);
             edpassword = FindViewById<EditText>(Resource.Id.edpassword);
             btnscan = FindViewById<Button>(Resource.Id.btnscan);
             btnbrowse = FindViewById<Button>(Resource.Id.btnbrowse);
             scanner = new MobileBarcodeScanner();

             btnscan.Click += async (b, c) =>
             {
                 // Trimming means a whitespace-only password is rejected as empty.
                 password = edpassword.Text.Trim();
                 if (password.Equals(string.Empty))
                 {
                     Toast.MakeText(this, "Please enter password and scan the qr", ToastLength.Short).Show();
                 }
                 else
                 {
                    scanner.UseCustomOverlay = false;
                    scanner.TopText = "Hold the camera up to the barcode\nAbout 6 inches away";
                    scanner.BottomText = "Wait for the barcode to automatically scan!";

                    // A null result, or one with empty text, is reported by HandleScanResult as a
                    // cancelled scan.
                    var result = await scanner.Scan();
                    HandleScanResult(result,password);
                 }
             };

             btnbrowse.Click += (sender, e) =>
             {
                password = edpassword.Text.Trim();
                if (password.Equals(string.Empty))
                {
                    Toast.MakeText(this, "Please enter password and browse the file", ToastLength.Short).Show();
                }
                else
                {
                    Intent intent = new Intent();
                    // Any file type can be picked. OnActivityResult never checks request code 1,
                    // so any Ok result is treated as this pick.
                    intent.SetType("*/*");
                    intent.SetAction(Intent.ActionGetContent);
                    StartActivityForResult(intent, 1);
                }
            };
        }

        /// <summary>
        /// Scrolls to x equal to half the width of the scroll view's first child (an 800 px child
        /// gives x = 400) and y = 0. It then asks again for focus on the view that had it before.
        /// If no view had focus, it clears any focus gained since.
        /// </summary>
        public void OnGlobalLayout()
        {
            View focusedView = Window.CurrentFocus;
            restoreAccountlayout.ScrollTo(restoreAccountlayout.GetChildAt(0).Width / 2, 0);
            if (focusedView != null)
            {
                focusedView.RequestFocus();
            }
            else if (Window.CurrentFocus != null)
            {
                Window.CurrentFocus.ClearFocus();
            }
        }

        protected async override void OnActivityResult(int requestCode, Android.App.Result resultCode, Intent data)
        {
            // A cancelled or failed pick returns silently, with no toast.
            if (resultCode != Android.App.Result.Ok)
                return;
         
            if (resultCode == Android.App.Result.Ok && data != null)
            {
                

                    Android.Net.Uri uri = data.Data;
                    // A URI string that already names an existing file is used as is. Content URIs
                    // fall through to GetPathToImage.
                    if (File.Exists(uri.ToString()))
                    {
                        this.filePath = uri.ToString();
                    }
                    else
                    {
                        this.filePath = GetPathToImage(uri);
                    }

                    if (this.filePath != string.Empty)
                    {
                        var qrText = await QRGeneration.ReadQRImage(this.filePath);
                        // Wrapping the decoded text in a ZXing.Result lets the file path share
                        // HandleScanResult with the camera. If the decoded value is not a string,
                        // the as cast gives null, which is reported as a cancelled scan.
                        HandleScanResult(new ZXing.Result(qrText as string, null, null, ZXing.BarcodeFormat.QR_CODE), password);
                    }
                    else
                    {
                        Toast.MakeText(this, "Unable to get the file", ToastLength.Short).Show();
                    }
            }
        }

        /// <summary>
        /// The key is accepted when decryption with the password returns non-null without throwing.
        /// Only then is the still-encrypted backup key stored in SharedPrefs.ShareKey. On success
        /// msg stays empty.
        /// </summary>
        private async void HandleScanResult(ZXing.Result result,string password)
        {
            string msg = string.Empty;
            if (result != null && !string.IsNullOrEmpty(result.Text))
            {
                string backupKey = result.Text;
                try
                {

                    var decryptedKey = await Crypto.GetDecryptedKey(backupKey, password);
                    if (decryptedKey != null)
                    {
                        SharedPrefs.ShareKey = backupKey;
                    }
                    else
                    {
                        msg = "Invalid Password.Backup Data Can't be retrived";
                    }
                }
                catch (Exception ex)
                {
                    msg = "Invalid Password.Backup Data Can't be retrived";
                }
            }
            else
            {
                msg = "Scanning Canceled!";
            }

            // An empty msg means success: no toast is shown, and the sign-in screen opens with an
            // extra naming this screen as its origin. Finish takes this activity off the back
            // stack.
            RunOnUiThread(() =>
            {
                if (msg != string.Empty)
                {
                    Toast.MakeText(this, msg, ToastLength.Short).Show();
                }

                // These literals must match the messages assigned above exactly. If one is changed
                // without the other, that failure would navigate onward as if it had succeeded.
                if (!msg.Equals("Invalid Password.Backup Data Can't be retrived") && !msg.Equals("Scanning Canceled!"))
                {

                    Intent intent = new Intent(this, typeof(SignInViewActivity));
                    intent.PutExtra("Navigate From", "Restore View");
                    this.StartActivity(intent);
                    this.Finish();
                }
            });
        }

        /// <summary>
        /// Resolves the URI with two queries. The first reads column 0 of the document row and
        /// keeps the text after the last colon as an id: "image:42" gives "42", and with no colon
        /// the whole string is kept, since LastIndexOf returns -1. The second looks up that id in
        /// the external MediaStore images and returns its data column. A null first cursor returns
        /// uri.Path, a null second cursor returns null, and any exception returns an empty string.
        /// </summary>
        private string GetPathToImage(Android.Net.Uri uri)
        {
            try
            {
                string doc_id = string.Empty;
                using (ICursor documentCursor = this.ContentResolver.Query(uri, null, null, null, null))
                {
                    if (documentCursor == null)
                    {
                       return uri.Path;

                    }
                    documentCursor.MoveToFirst();
                    string document_id = documentCursor.GetString(0);
                    doc_id = document_id.Substring(document_id.LastIndexOf(":") + 1);
                }

                string path = null;
                string selection = MediaStore.Images.Media.InterfaceConsts.Id + " =? ";
                using (ICursor cursor = ManagedQuery(MediaStore.Images.Media.ExternalContentUri, null,
                selection, new string[] { doc_id }, null))
                {
                    if (cursor == null)
                    {
                        return path;
                    }
                    int dataColumn = cursor.GetColumnIndexOrThrow(Android.Provider.MediaStore.Images.Media.InterfaceConsts.Data);
                    cursor.MoveToFirst();
                    path = cursor.GetString(dataColumn);
                }
                return path;
            }
            catch(Exception ex)
            {
                return string.Empty;
            }
        }
    }
}
