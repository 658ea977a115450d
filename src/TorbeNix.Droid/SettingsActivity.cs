/*
 * Builds the settings screen: it binds switches, radio buttons and text views, restores their
 * state from SharedPrefs, and writes each change straight back to SharedPrefs with no separate
 * save step. Choosing an audio codec also updates the formats on Manager.iaxc. The shred-days
 * field is kept between 1 and 30 and must be non-empty before leaving through back or the Up
 * button, both of which return to DashboardActivity. The PIN switch opens PinViewActivity or
 * CheckPinActivity rather than changing the PIN setting itself, and OnResume resyncs the switch
 * with SharedPrefs each time the screen returns.
 */
using System;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Support.V7.App;
using Android.Text;
using RALMERIO.TelephonyEx.Voip.IAX;
using Android.Views.InputMethods;
using Android.Content.PM;
using Android.Content;

namespace TorbeNix.Droid
{
    [Activity(ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize , Theme = "@style/ConversationTheme")]
    public class SettingsActivity : PinProtectedActivity
    {
        Switch swNotify, swAutoSave, swPin;
        TextView tvProfile, tvAccount, tvChatCall, tvNotify, tvPrivacy, tvThemes, tvFaq, tvContact, tvPin, tvAppVersion;
        Android.Support.V7.App.ActionBar _actionbar;
        ImageButton ibBack;
        Android.Support.V7.App.AlertDialog pindialog;
        RadioGroup rgcodecsgroup;
        RadioButton rbspeex, rbopus;
        /// <summary>
        /// shreddedEnableSwitch controls whether the days layout and retainFilesSwitch are visible;
        /// retainFilesSwitch is shown only while shredding is enabled.
        /// </summary>
        Android.Support.V7.Widget.SwitchCompat shreddedEnableSwitch, retainFilesSwitch;
        RelativeLayout shreddedDayslayout, shredlayout;
        EditText shreddedDateEditText;
        /// <summary>
        /// An empty shred-days field blocks leaving: an error is set on the field and the activity
        /// stays. Otherwise Dashboard is brought to the front with ClearTop and this activity
        /// finishes. OnOptionsItemSelected applies the same rule to the Up button.
        /// </summary>
        public override void OnBackPressed()
        {
            if (shreddedDateEditText.Text == string.Empty)
            {
                shreddedDateEditText.Error = "Please enter Shred Time";
            }
            else
            {
                Intent myIntent = new Intent(this, typeof(DashboardActivity));
                myIntent.SetFlags(ActivityFlags.ReorderToFront | ActivityFlags.NewTask | ActivityFlags.ClearTop);
                StartActivity(myIntent);
                Finish();
            }
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            Window.SetFlags(WindowManagerFlags.Secure, WindowManagerFlags.Secure);
            SetContentView(Resource.Layout.activity_settings);

            // The Up arrow enabled here arrives in OnOptionsItemSelected as
            // Android.Resource.Id.Home.
            _actionbar = SupportActionBar;
            _actionbar.SetDisplayHomeAsUpEnabled(true);
            _actionbar.Title = "Settings";

            swNotify = FindViewById<Switch>(Resource.Id.swNotifications);
            swAutoSave = FindViewById<Switch>(Resource.Id.swMedia);
            swPin = FindViewById<Switch>(Resource.Id.swPin);
            tvProfile = FindViewById<TextView>(Resource.Id.tvProfile);
            tvAccount = FindViewById<TextView>(Resource.Id.tvAccount);
            tvChatCall = FindViewById<TextView>(Resource.Id.tvChatCalls);
            tvNotify = FindViewById<TextView>(Resource.Id.tvNotifications);
            tvPrivacy = FindViewById<TextView>(Resource.Id.tvPrivacy);
            tvThemes = FindViewById<TextView>(Resource.Id.tvThemes);
            tvFaq = FindViewById<TextView>(Resource.Id.tvFaq);
            tvContact = FindViewById<TextView>(Resource.Id.tvContact);
            tvPin = FindViewById<TextView>(Resource.Id.tvPin);
            rgcodecsgroup = FindViewById<RadioGroup>(Resource.Id.codecsRadioGroup);
            rbspeex = FindViewById<RadioButton>(Resource.Id.speexCodec);
            rbopus = FindViewById<RadioButton>(Resource.Id.opusCodec);
            shreddedEnableSwitch = FindViewById<Android.Support.V7.Widget.SwitchCompat>(Resource.Id.ShreddedEnableSwitch);
            shreddedDayslayout = FindViewById<RelativeLayout>(Resource.Id.shreddedDaysLayout);
            retainFilesSwitch = FindViewById<Android.Support.V7.Widget.SwitchCompat>(Resource.Id.RetainFilesSwitch);
            shreddedDateEditText = FindViewById<EditText>(Resource.Id.ShreddedDateTextView);
            tvAppVersion = FindViewById<TextView>(Resource.Id.tvAppVersion);

            // Attached before the saved codec is restored below, so checking a radio button there
            // also fires this handler and writes the same value back to SharedPrefs and
            // Manager.iaxc.
            rgcodecsgroup.CheckedChange += Rgcodecsgroup_CheckedChange;
            // Removing each handler before adding it keeps at most one subscription of each on the
            // field.
            shreddedDateEditText.TextChanged -= ShreddedDateEditText_TextChanged;
            shreddedDateEditText.TextChanged += ShreddedDateEditText_TextChanged;
            shreddedDateEditText.EditorAction -= ShreddedDateEditText_EditorAction;
            shreddedDateEditText.EditorAction += ShreddedDateEditText_EditorAction;
            shreddedDateEditText.AfterTextChanged -= ShreddedDateEditText_AfterTextChanged;
            shreddedDateEditText.AfterTextChanged += ShreddedDateEditText_AfterTextChanged;
            shreddedDateEditText.SetSelection(shreddedDateEditText.Length());

            var packageInfo = PackageManager.GetPackageInfo(PackageName, 0);
            tvAppVersion.Text = "Version " + packageInfo.VersionName;

            // A ShreddedTime of 0 is treated as unset and both the field and the preference become
            // 1. Because TextChanged is already attached, setting Text here also runs
            // ShreddedDateEditText_TextChanged, which parses "1" and stores 1 again.
            if (SharedPrefs.ShreddedTime == 0)
            {
                shreddedDateEditText.Text = "1";
                SharedPrefs.ShreddedTime = 1;
                shreddedDateEditText.SetSelection(shreddedDateEditText.Text.Length);
            }
            else
            {
                shreddedDateEditText.Text = SharedPrefs.ShreddedTime.ToString();
                shreddedDateEditText.SetSelection(shreddedDateEditText.Text.Length);
            }


            // Both switch handlers are attached before the Checked values are restored below.
            // Setting a switch to true there fires its handler, which writes the same value back;
            // setting an already unchecked switch to false changes nothing and fires nothing.
            shreddedEnableSwitch.CheckedChange -= ShreddedEnableSwitch_CheckedChange;
            shreddedEnableSwitch.CheckedChange += ShreddedEnableSwitch_CheckedChange;

            retainFilesSwitch.CheckedChange -= RetainFilesSwitch_CheckedChange;
            retainFilesSwitch.CheckedChange += RetainFilesSwitch_CheckedChange;


            // Layout and retain-switch visibility mirror ShreddedEnabled. When shredding is off,
            // retainFilesSwitch is shown unchecked whatever RetainFilesEnabled holds.
            if (SharedPrefs.ShreddedEnabled)
            {
                shreddedDayslayout.Visibility = ViewStates.Visible;
                retainFilesSwitch.Visibility = ViewStates.Visible;
                shreddedEnableSwitch.Checked = true;
                if (SharedPrefs.RetainFilesEnabled)
                {
                    retainFilesSwitch.Checked = true;
                }
                else
                {
                    retainFilesSwitch.Checked = false;
                }
            }
            else
            {
                shreddedDayslayout.Visibility = ViewStates.Gone;
                retainFilesSwitch.Visibility = ViewStates.Gone;
                shreddedEnableSwitch.Checked = false;
                retainFilesSwitch.Checked = false;
            }


            // The stored int is cast back to AudioFormat; a value matching neither case leaves
            // both radio buttons unchecked.
            switch ((AudioFormat)SharedPrefs.CodecSelected)
            {
                case AudioFormat.afIAXC_FORMAT_SPEEX:
                    rbspeex.Checked = true;
                    break;
                case AudioFormat.afIAXC_FORMAT_OPUS:
                    rbopus.Checked = true;
                    break;
            }

            // PIN counts as on only when it is enabled and a PIN is stored; an empty AppPin shows
            // the switch off even when IsPinEnabled is true.
            if (SharedPrefs.IsPinEnabled && SharedPrefs.AppPin != string.Empty)
            {
                swPin.Checked = true;
            }
            else
            {
                swPin.Checked = false;
            }

            // Attached after the initial Checked value is set, so restoring it does not fire this
            // handler. Turning on with no stored PIN opens PinViewActivity and finishes this
            // screen; turning on with a PIN already stored does nothing here. Turning off while
            // enabled opens CheckPinActivity with CalledFrom set to Settings.
            swPin.CheckedChange += ((sender, e) =>
            {
                if (e.IsChecked)
                {
                    if (SharedPrefs.AppPin == string.Empty)
                    {
                        Intent intent = new Intent(this, typeof(PinViewActivity));
                        StartActivity(intent);
                        Finish();
                    }
                }
                else
                {
                    if (SharedPrefs.IsPinEnabled)
                    {
                        Intent myIntent = new Intent(this, typeof(CheckPinActivity));
                        myIntent.PutExtra("CalledFrom", "Settings");
                        myIntent.SetFlags(ActivityFlags.ReorderToFront | ActivityFlags.NewTask | ActivityFlags.ClearTop);
                        StartActivity(myIntent);
                    }
                }
            });
            // These two switches only show a toast; neither writes a preference here.
            swNotify.CheckedChange += ((sender, e) =>
            {
                if (!swNotify.Checked)
                {
                    Toast.MakeText(this, "Notifications and Sounds Disabled" , ToastLength.Short).Show();
                }
                else
                {
                    Toast.MakeText(this, "Notifications and Sounds Enabled" , ToastLength.Short).Show();
                }
            });

            swAutoSave.CheckedChange += ((sender, e) =>
            {
                if (!swAutoSave.Checked)
                {
                    Toast.MakeText(this, "Auto Save Media Disabled", ToastLength.Short).Show();
                }
                else
                {
                    Toast.MakeText(this, "Auto Save Media Enabled" , ToastLength.Short).Show();
                }
            });

            // ViewFrom=Settings makes ProfilePageActivity return to this screen on back.
            tvProfile.Click += ((sender, e) =>
            {
                Intent myIntent = new Intent(this, typeof(ProfilePageActivity));
                myIntent.SetFlags(ActivityFlags.ReorderToFront | ActivityFlags.NewTask | ActivityFlags.ClearTop);
                myIntent.PutExtra("ViewFrom", "Settings");
                StartActivity(myIntent);
            });

            tvAccount.Click += ((sender, e) =>
            {
                Intent myIntent = new Intent(this, typeof(ChangePasswordActivity));
                myIntent.SetFlags(ActivityFlags.ReorderToFront | ActivityFlags.NewTask | ActivityFlags.ClearTop);
                myIntent.PutExtra("ViewCalledFrom", "SettingsChangePassword");
                StartActivity(myIntent);
            });

            // The remaining rows only show a toast naming the row that was clicked.
            tvChatCall.Click += ((sender, e) =>
            {
                Toast.MakeText(this, "Clicked On ChatCall" , ToastLength.Short).Show();
            });

            tvNotify.Click += ((sender, e) =>
            {
                Toast.MakeText(this, "Clicked On Notify" , ToastLength.Short).Show();
            });

            tvPrivacy.Click += ((sender, e) =>
            {
                Toast.MakeText(this, "Clicked On Privacy" , ToastLength.Short).Show();
            });

            tvThemes.Click += ((sender, e) =>
            {
                Toast.MakeText(this, "Clicked On Themes" , ToastLength.Short).Show();
            });

            tvFaq.Click += ((sender, e) =>
            {
                Toast.MakeText(this, "Clicked On Faq" , ToastLength.Short).Show();
            });

            tvContact.Click += ((sender, e) =>
            {
                Toast.MakeText(this, "Clicked On Contact" , ToastLength.Short).Show();
            });
        }

        /// <summary>
        /// Re-reads the PIN state whenever the screen returns, for example after CheckPinActivity
        /// or PinViewActivity. A change of Checked here also runs the swPin handler: with true and
        /// a stored PIN it does nothing, and with false it acts only while IsPinEnabled is true.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            if(SharedPrefs.IsPinEnabled && SharedPrefs.AppPin != string.Empty)
            {
                swPin.Checked = true;
            }
            else
            {
                swPin.Checked = false;
            }
        }

        /// <summary>
        /// The chosen codec becomes both the preferred format and the allowed formats on
        /// Manager.iaxc, and its int value goes to SharedPrefs for restoring in OnCreate. Any other
        /// checked id changes nothing.
        /// </summary>
        private void Rgcodecsgroup_CheckedChange(object sender, RadioGroup.CheckedChangeEventArgs e)
        {
            switch (e.CheckedId)
            {
                case Resource.Id.speexCodec:
                    SharedPrefs.CodecSelected = (int)AudioFormat.afIAXC_FORMAT_SPEEX;
                    Manager.iaxc.PreferredFormat = AudioFormat.afIAXC_FORMAT_SPEEX;
                    Manager.iaxc.AllowedFormats = AudioFormat.afIAXC_FORMAT_SPEEX;
                    break;
                case Resource.Id.opusCodec:
                    SharedPrefs.CodecSelected = (int)AudioFormat.afIAXC_FORMAT_OPUS;
                    Manager.iaxc.PreferredFormat = AudioFormat.afIAXC_FORMAT_OPUS;
                    Manager.iaxc.AllowedFormats = AudioFormat.afIAXC_FORMAT_OPUS;
                    break;
            }
        }

        private void ShreddedDateEditText_AfterTextChanged(object sender, AfterTextChangedEventArgs e)
        {
        }

        /// <summary>
        /// Refills an emptied field with the last stored ShreddedTime, so pressing Done on an empty
        /// field restores the stored number of days.
        /// </summary>
        void SetDaysText()
        {
            if (shreddedDateEditText.Text == string.Empty)
            {
                shreddedDateEditText.Text = SharedPrefs.ShreddedTime.ToString();
            }
        }

        /// <summary>
        /// Only the IME Done action is handled: it restores an empty value, hides the soft keyboard
        /// and removes focus from the field.
        /// </summary>
        private void ShreddedDateEditText_EditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            if (e.ActionId == Android.Views.InputMethods.ImeAction.Done)
            {
                SetDaysText();
                InputMethodManager inputManager = (InputMethodManager)this.GetSystemService(Context.InputMethodService);
                inputManager.HideSoftInputFromWindow(shreddedDateEditText.WindowToken, HideSoftInputFlags.None);
                shreddedDateEditText.ClearFocus();
            }
        }

        /// <summary>
        /// Validates on every keystroke: 0 or more than 30 shows a toast, resets the field to the
        /// stored value and hides the keyboard, otherwise the number is saved at once. For example
        /// typing 4 stores 4; adding 5 gives 45, which is rejected, and the field goes back to 4.
        /// Empty text passes here and is caught on Done or when leaving the screen.
        /// </summary>
        private void ShreddedDateEditText_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (e.Text.ToString() != string.Empty)
            {
                int textValue = int.Parse(e.Text.ToString());
                if (textValue == 0 || textValue > 30)
                {
                    Toast.MakeText(this, "Please enter the Days between 1 to 30", ToastLength.Short).Show();
                    // Setting Text re-enters this handler with the stored value, which passes the
                    // range check and is stored again.
                    shreddedDateEditText.Text = SharedPrefs.ShreddedTime.ToString();
                    InputMethodManager inputManager = (InputMethodManager)this.GetSystemService(Context.InputMethodService);
                    inputManager.HideSoftInputFromWindow(shreddedDateEditText.WindowToken, HideSoftInputFlags.None);
                    shreddedDateEditText.ClearFocus();
                }
                else
                {
                    SharedPrefs.ShreddedTime = int.Parse(e.Text.ToString());
                }
            }

        }


        /// <summary>
        /// Turning shredding off also clears RetainFilesEnabled and unchecks retainFilesSwitch; if
        /// that switch was checked, unchecking it fires RetainFilesSwitch_CheckedChange, which
        /// writes false again.
        /// </summary>
        private void ShreddedEnableSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            if (e.IsChecked)
            {
                shreddedDayslayout.Visibility = ViewStates.Visible;
                retainFilesSwitch.Visibility = ViewStates.Visible;
                SharedPrefs.ShreddedEnabled= true;
            }
            else
            {
                shreddedDayslayout.Visibility = ViewStates.Gone;
                retainFilesSwitch.Visibility = ViewStates.Gone;
                SharedPrefs.ShreddedEnabled = false;
                SharedPrefs.RetainFilesEnabled = false;
                retainFilesSwitch.Checked = false;

            }
        }

        private void RetainFilesSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            if (e.IsChecked)
            {
                SharedPrefs.RetainFilesEnabled = true;
            }
            else
            {
                SharedPrefs.RetainFilesEnabled = false;
            }
        }

        /// <summary>
        /// Home is the action-bar Up arrow enabled in OnCreate. It follows the same empty-field
        /// rule as OnBackPressed and returns true in both cases, marking the event consumed; other
        /// items go to the base class.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int itemId = item.ItemId;
            switch (itemId)
            {
                case Android.Resource.Id.Home:
                    if (shreddedDateEditText.Text == string.Empty)
                    {
                        shreddedDateEditText.Error = "Please enter Shred Time";
                    }
                    else
                    {
                        Intent myIntent = new Intent(this, typeof(DashboardActivity));
                        myIntent.SetFlags(ActivityFlags.ReorderToFront | ActivityFlags.NewTask | ActivityFlags.ClearTop);
                        StartActivity(myIntent);
                        Finish();
                    }
                    return true;
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }
    }
}
