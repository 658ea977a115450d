using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace TorbeNix.Droid
{
    /// <summary>
    /// The user signs with a finger; the signature picture goes back to SharesCreationActivity ("signedBitmap") to make the shares from.
    /// </summary>
    [Activity(Label = "Sign", Theme = "@style/Theme.AppCompat.Light.NoActionBar")]
    public class SignaturePadActivity : Activity, View.IOnTouchListener
    {
        const int PadWidth = 600, PadHeight = 300;
        ImageView pad;
        Button btnclear, btndone;
        readonly List<List<(float X, float Y)>> strokes = new List<List<(float X, float Y)>>();
        Bitmap signature;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // FLAG_SECURE keeps the pad, and with it the signature, out of screenshots and the
            // recent-apps preview.
            Window.SetFlags(WindowManagerFlags.Secure, WindowManagerFlags.Secure);
            SetContentView(Resource.Layout.SignaturePadView);
            pad = FindViewById<ImageView>(Resource.Id.ivSignaturePad);
            btnclear = FindViewById<Button>(Resource.Id.btnSignatureClear);
            btndone = FindViewById<Button>(Resource.Id.btnSignatureDone);
            pad.SetOnTouchListener(this);
            btnclear.Click += (sender, e) =>
            {
                strokes.Clear();
                Redraw();
            };
            btndone.Click += Btndone_Click;
            Redraw();
        }

        public bool OnTouch(View v, MotionEvent e)
        {
            // Clamps the touch to the 600 x 300 bitmap so strokes never run off it: x = -12
            // becomes 0, x = 640 becomes 600.
            var point = (X: Math.Max(0, Math.Min(PadWidth, e.GetX())), Y: Math.Max(0, Math.Min(PadHeight, e.GetY())));
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    strokes.Add(new List<(float X, float Y)> { point });
                    break;
                case MotionEventActions.Move:
                case MotionEventActions.Up:
                    // A Move or Up with no Down before it starts its own stroke, so the
                    // last-stroke index below is never -1.
                    if (strokes.Count == 0)
                        strokes.Add(new List<(float X, float Y)>());
                    strokes[strokes.Count - 1].Add(point);
                    break;
            }
            Redraw();
            // Returning true consumes Down, and only then does Android keep sending the Move and
            // Up of that gesture.
            return true;
        }

        /// <summary>Draws the strokes, black on white, into the signature bitmap shown on the pad.</summary>
        void Redraw()
        {
            // A new bitmap is built on every call from all strokes, so signature always matches
            // the strokes, including after Clear.
            signature = Bitmap.CreateBitmap(PadWidth, PadHeight, Bitmap.Config.Argb8888);
            var canvas = new Canvas(signature);
            canvas.DrawColor(Color.White);
            var paint = new Paint { Color = Color.Black, StrokeWidth = 6, AntiAlias = true };
            foreach (var stroke in strokes)
            {
                for (int i = 1; i < stroke.Count; i++)
                    canvas.DrawLine(stroke[i - 1].X, stroke[i - 1].Y, stroke[i].X, stroke[i].Y, paint);
                // A tap with no movement has no segment, so it is drawn as a dot half the stroke
                // width across.
                if (stroke.Count == 1)
                    canvas.DrawCircle(stroke[0].X, stroke[0].Y, 3, paint);
            }
            pad.SetImageBitmap(signature);
        }

        void Btndone_Click(object sender, EventArgs e)
        {
            // Clear empties strokes, so a cleared pad cannot be sent.
            if (strokes.Count == 0)
            {
                Toast.MakeText(this, "Please sign in the box", ToastLength.Short).Show();
                return;
            }
            var intent = new Intent(this, typeof(SharesCreationActivity));
            intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
            // The whole 600 x 300 ARGB bitmap, 720,000 bytes of pixels, travels inside the intent.
            intent.PutExtra("signedBitmap", signature);
            // Passed on unchanged; null when the opening intent had none.
            intent.PutExtra("Navigate From", Intent.GetStringExtra("Navigate From"));
            StartActivity(intent);
            Finish();
        }
    }
}
