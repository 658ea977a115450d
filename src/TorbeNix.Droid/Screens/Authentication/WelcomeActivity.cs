/*
 * First screen of the authentication flow, offering two paths. New users go to email OTP
 * validation, and existing users go to account restore. The screen stays on the back stack, so
 * Back from either path returns here.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;


namespace TorbeNix.Droid
{
	/// <summary>
	/// SingleTop reuses this instance when it is already on top rather than creating another.
	/// </summary>
	[Activity(Label = "WelcomeActivity", LaunchMode = Android.Content.PM.LaunchMode.SingleTop, Theme = "@style/Theme.AppCompat.Light.NoActionBar")]

	public class WelcomeActivity : AppCompatActivity
	{
		//Defining widgets
		Button btnnewUser;
		Button btnrestoreAccount;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			// Create your application here
			SetContentView(Resource.Layout.Welcome);

			//Initialize widgets
			btnnewUser = FindViewById<Button>(Resource.Id.btnnewUser);
			btnrestoreAccount = FindViewById<Button>(Resource.Id.btnrestoreAccount);

			//Add Click event
			btnnewUser.Click += BtnnewUser_Click;
			btnrestoreAccount.Click += BtnrestoreAccount_Click;


		}

		#region BtnrestoreAccount
		void BtnrestoreAccount_Click(object sender, EventArgs e)
		{
			//Start the Restore Account activity
			Intent intent = new Intent(this, typeof(RestoreAccountActivity));
			// Unlike the intro screens, this does not call Finish, so Back returns to the welcome
			// screen.
			StartActivity(intent);                  
		} 
		#endregion

		#region BtnnewUser
		void BtnnewUser_Click(object sender, EventArgs e)
		{
			Intent intent = new Intent(this,typeof(ValidateEmailOTPActivity));
			StartActivity(intent);
		} 
		#endregion
	}
}
