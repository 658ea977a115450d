/*
 * Landing screen for authentication that offers two routes. The sign-in button opens the sign-in
 * screen, and the sign-up button opens the email and code check; neither passes any data.
 */
using Android.App;
using Android.OS;
using Android.Support.V7.App;
using System;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using Android.Util;
using RegistrationProcessModels;

namespace TorbeNix.Droid
{
    [Activity(Label = "RegistrationActivity", Theme = "@style/Theme.AppCompat.Light.NoActionBar", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class RegistrationActivity : AppCompatActivity
    {
        Button btnSignIn, btnSignUp;
        public RegistrationActivity()
        {
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.registration_view);
            // The layout must contain both ids, because the Click subscriptions below use the
            // looked-up buttons directly.
            btnSignIn = FindViewById<Button>(Resource.Id.btn_SignIn);
            btnSignUp = FindViewById<Button>(Resource.Id.btn_SignUp);
            btnSignIn.Click += BtnSignIn_Click;
            btnSignUp.Click += BtnSignUp_Click;
        }

        void BtnSignUp_Click(object sender, EventArgs e)
        {
            // Started without extras, so the email check takes its default route rather than the
            // forgot-password one.
            StartActivity(typeof(ValidateEmailOTPActivity));
        }

        void BtnSignIn_Click(object sender, EventArgs e)
        {
            StartActivity(typeof(SignInViewActivity));
        }
    }
}
