/*
 * Collects first and last name and a password, checks them locally, then asks
 * RestServices.CreateAccount to create the account from these plus the e-mail, team, mobile and
 * service token already held in SharedPrefs. On success the names are stored, LoginActivity opens
 * with ViewCalledFrom "Signup" and the e-mail under the ClearTop and NewTask flags, and this
 * screen finishes. A false answer or a connection failure keeps the user here with the typed
 * values.
 */
using System;
using System.Net.Http;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.App;
using Android.Widget;
using AndroidHUD;
using RegistrationProcessModels.Models;

namespace TorbeNix.Droid
{
    /// <summary>
    /// Last step of registration, once e-mail and mobile are validated: name and password; the backend creates the account.
    /// </summary>
    [Activity(Label = "Sign up", Theme = "@style/Theme.AppCompat.Light.NoActionBar", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class SignUpActivity : AppCompatActivity
    {
        EditText edfirstname, edlastname, edpassword, edrepassword;
        Button btnsignup;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.SignUpView);
            edfirstname = FindViewById<EditText>(Resource.Id.txtFirstName);
            edlastname = FindViewById<EditText>(Resource.Id.txtLastName);
            edpassword = FindViewById<EditText>(Resource.Id.txtSignUpPassword);
            edrepassword = FindViewById<EditText>(Resource.Id.txtSignUpRePassword);
            btnsignup = FindViewById<Button>(Resource.Id.btnSignUp);
            btnsignup.Click += Btnsignup_Click;
            // Prefills any names already stored; they are overwritten only after the backend
            // creates the account.
            edfirstname.Text = SharedPrefs.FirstName;
            edlastname.Text = SharedPrefs.LastName;
        }

        async void Btnsignup_Click(object sender, EventArgs e)
        {
            var firstname = edfirstname.Text.Trim();
            // The last name may be empty; only the first name is required.
            var lastname = edlastname.Text.Trim();
            var password = edpassword.Text;
            if (string.IsNullOrEmpty(firstname))
            {
                ShowError("Please enter your first name");
                return;
            }
            // Counts untrimmed characters: "abc" plus three spaces is six and passes, "abc12" is
            // five and fails.
            if (password.Length < 6)
            {
                ShowError("The password needs at least 6 characters");
                return;
            }
            // Compared exactly and untrimmed, so a trailing space in one box fails the match.
            if (password != edrepassword.Text)
            {
                ShowError("The passwords do not match");
                return;
            }
            if (!await Utils.CheckNetworkConnection())
                return;
            try
            {
                AndHUD.Shared.Show(this, "Creating account...", -1, MaskType.Black);
                IRestServices serv = new RestServices();
                // Everything but names and password comes from SharedPrefs, so this relies on the
                // earlier screens having stored UserName, TeamName, MobileNumber and ServiceToken.
                var created = await serv.CreateAccount(new ValidateUserRequest
                {
                    Email = SharedPrefs.UserName,
                    TeamName = SharedPrefs.TeamName,
                    MobileNumber = SharedPrefs.MobileNumber,
                    FirstName = firstname,
                    LastName = lastname,
                    Password = password,
                    Token = SharedPrefs.ServiceToken,
                });
                AndHUD.Shared.Dismiss();
                // A false answer leaves the stored names unchanged and keeps the user on this
                // screen.
                if (!created)
                {
                    ShowError("Error creating the account, please try again");
                    return;
                }
                SharedPrefs.FirstName = firstname;
                SharedPrefs.LastName = lastname;
                var intent = new Intent(this, typeof(LoginActivity));
                intent.PutExtra("ViewCalledFrom", "Signup");
                intent.PutExtra("Email", SharedPrefs.UserName);
                // The flags start LoginActivity as a fresh task entry and clear screens above an
                // existing instance of it.
                intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask);
                StartActivity(intent);
                Finish();
            }
            catch (HttpRequestException)
            {
                // Dismissing first lets the error HUD replace the progress one.
                AndHUD.Shared.Dismiss();
                ShowError("Request Timedout!!Error:Unable to connect to server,Please try again");
            }
        }

        void ShowError(string message) => Utils.ShowError(this, message);
    }
}
