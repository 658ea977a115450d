/*
 * Intro screen whose only action opens share creation. It finishes itself afterwards, so Back does
 * not return to it.
 */
using System;

using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using TorbeNix.Droid;
using Android.Media;
using Android.App;
using Android.Support.V7.App;
namespace TorbeNix.Droid
{
	[Activity(Label = "SharesIntroductionActivity",Theme= "@style/Theme.AppCompat.Light.NoActionBar")]
	public class SharesIntroductionActivity : AppCompatActivity
	{
		Button btnnext;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			// Create your application here
			SetContentView(Resource.Layout.fragment_gettingstarted);
			btnnext = FindViewById<Button>(Resource.Id.btn_Next);
			btnnext.Click += Btnnext_Click;
		}

		//Next button Click
		void Btnnext_Click(object sender, EventArgs e)
		{
			//Start Shares Creation Activity
			Intent intent = new Intent(this, typeof(SharesCreationActivity));
			// ClearTop removes activities above an existing SharesCreationActivity instance in the
			// task instead of stacking another.
			intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
			StartActivity(intent);
			Finish(); 
		}
	}
}
