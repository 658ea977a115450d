/*
 * Shows one broadcast list, loading its members, name and creation time from the local database
 * under the contact name passed in the intent. Edit forwards to BroadcastActivity. Delete asks for
 * confirmation, removes the list and its chat thread, and opens the dashboard. Back and Up return
 * to ConversationActivity. The contact name is held in a static field, so every instance of this
 * activity shares it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Views.Animations;
using Android.Net;
using Android.Content.PM;
using TorbeNix;
using System.Net.Http;
using Android.Graphics;
using Android.Support.V7.App;
using com.refractored.components.stickylistheaders;
using Android.Preferences;
using Java.IO;

namespace TorbeNix.Droid
{
    [Activity(Label = "BroadcastDetailedActivity",Theme="@style/ConversationTheme")]
    public class BroadcastDetailedActivity:PinProtectedActivity
    {
        private List<DistributionMember> _distributionmemberlist;
        private TextView _tv_bcinfo;
        private TextView tv_bccreatetime;
        private ListView BCcontactsList;
        private TextView tv_bcinfo;
        private BroadcastcontactsAdapter _bcadapter;
        public string userNames;
        public string _broadCastUniqueId;
        public string _broadcastTitle;
        Android.Support.V7.App.ActionBar _actionbar;
        public  static string userName;
        Button btn_delectebroadcastlist;
        Button btn_bcEdit;

        protected override void OnCreate(Bundle savedInstanceState)
        {
           base.OnCreate(savedInstanceState);
            this.Window.SetFlags(WindowManagerFlags.Secure, WindowManagerFlags.Secure);// to dismiss screenshot of an activity
            SetContentView(Resource.Layout.broadcast_detailedview);
            // A missing extra becomes the literal "default", which is then used as the database
            // key below.
            userName = Intent.GetStringExtra("ConversationContact") ?? "default";
            _broadcastTitle = Intent.GetStringExtra("BroadcastTilte") ?? "default";
            _actionbar = SupportActionBar;
            _actionbar.SetDisplayHomeAsUpEnabled(true);
            _actionbar.Title = "Broadcast List info";
            BCcontactsList = FindViewById<ListView>(Resource.Id.lv_broadcastcontacts);
            tv_bcinfo = FindViewById<TextView>(Resource.Id.tv_bcinfo);
            btn_delectebroadcastlist=FindViewById<Button>(Resource.Id.btn_delectebroadcastlist);
            btn_bcEdit=FindViewById<Button>(Resource.Id.btn_bcEdit);
            tv_bccreatetime = FindViewById<TextView>(Resource.Id.tv_bccreatetime);
            btn_delectebroadcastlist.Click+=Btn_delectebroadcastlist_Click;
            btn_bcEdit.Click +=Btn_bcEdit_Click;
            

            // The members are materialised into a List for the adapter, and false hides each row's
            // delete icon.
            _distributionmemberlist = SMDatabase.DataAccess.GetDistributionMembers(userName).ToList();
            _bcadapter = new BroadcastcontactsAdapter(this, _distributionmemberlist,false);
            BCcontactsList.Adapter = _bcadapter;
            _bcadapter.NotifyDataSetChanged();
            
            // The name and creation time come from the distribution record keyed by the same
            // contact name.
            Distribution distribution = SMDatabase.DataAccess.GetDistributionDetails(userName);
            tv_bcinfo.Text = distribution.Name;
            tv_bccreatetime.Text = "Created at: " + Util.DateTimeToString(distribution.CreateTime);

            
        }

        void Btn_bcEdit_Click(object sender, EventArgs e)
        {
            // Passes the same title and contact name along with an origin tag that names this
            // screen.
            Intent chatwindow = new Intent(this, typeof(BroadcastActivity));
            chatwindow.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop);
            chatwindow.PutExtra("ViewOpenedFrom", "BroadcastDetailedActivity");
            chatwindow.PutExtra("BroadcastTilte", _broadcastTitle);
            chatwindow.PutExtra("ConversationContact", userName);
            StartActivity(chatwindow);
        }
      
        void Btn_delectebroadcastlist_Click(object sender, EventArgs e)
        {
            try
            {
                // Android 4.4 and earlier get an inflated custom layout whose buttons are
                // recoloured white and black. Later versions use a styled builder dialog.
                if (Android.OS.Build.VERSION.SdkInt <= BuildVersionCodes.Kitkat)
                {
                    View view = LayoutInflater.From(this).Inflate(Resource.Layout.activity_customalertdialogbox, null);
                    TextView tv_dialogtext = view.FindViewById<TextView>(Resource.Id.dialogtext);
                    tv_dialogtext.Text = "Confirm deletion of  " + tv_bcinfo.Text + " Broadcast List?";
                    Android.App.AlertDialog alertdialog = new Android.App.AlertDialog.Builder(this)
                            .SetView(view)
                            .SetPositiveButton("Ok", (EventHandler<DialogClickEventArgs>)null)
                            .SetNegativeButton("Cancel", (EventHandler<DialogClickEventArgs>)null)
                            .Create();
                    alertdialog.SetCancelable(false);
                    alertdialog.Show();
                    // AlertDialog buttons only exist once the dialog is shown, which is why they
                    // are looked up after Show.
                    Button okButton = alertdialog.GetButton((int)DialogButtonType.Positive);
                    Button cancelButton = alertdialog.GetButton((int)DialogButtonType.Negative);
                    if (okButton != null && cancelButton != null)
                    {
                        okButton.SetBackgroundColor(Color.White);
                        okButton.SetTextColor(Color.Black);
                        cancelButton.SetBackgroundColor(Color.White);
                        cancelButton.SetTextColor(Color.Black);
                    }


                    // Adding Click to the button view replaces the dialog's own listener. The
                    // dialog then no longer closes by itself, so it is dismissed explicitly once
                    // deletion is done.
                    okButton.Click += (object s, EventArgs args) =>
                    {
                        // A distribution held statically by BroadcastTitle is deleted through its
                        // own Delete; otherwise the record is removed by contact name. The chat
                        // thread is removed in both cases.
                        if (BroadcastTitle.distribution != null)
                         {
                             BroadcastTitle.distribution.Delete();
                         }
                        else
                        {
                            SMDatabase.DataAccess.DeleteDistribution(userName);
                        }

                        SMDatabase.DataAccess.DeleteChatThread(userName);
                        alertdialog.Dismiss();
                        // ClearTop brings forward a dashboard already in the task and finishes the
                        // activities above it.
                        Intent chatwindow = new Intent(this, typeof(DashboardActivity));
                        chatwindow.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop);
                        StartActivity(chatwindow);

                    };
                }
                else
                {
                    Android.App.AlertDialog.Builder dialog = new Android.App.AlertDialog.Builder(this,Resource.Style.MyAlertDialogStyle);
                    dialog.SetMessage("Confirm deletion of " + tv_bcinfo.Text + "  Broadcast List?");

                    dialog.SetPositiveButton("Yes", delegate
                    {
                        if (BroadcastTitle.distribution != null)
                        {
                            BroadcastTitle.distribution.Delete();
                        }
                        else
                        {
                            SMDatabase.DataAccess.DeleteDistribution(userName);
                        }
                        SMDatabase.DataAccess.DeleteChatThread(userName);
                        dialog.Dispose();
                        Intent chatwindow = new Intent(this, typeof(DashboardActivity));
                        chatwindow.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop);
                        StartActivity(chatwindow);
                    });
                    // No does nothing more, since the builder's buttons close the dialog by
                    // default.
                    dialog.SetNegativeButton("No", delegate
                    {
                        return;
                    });
                    dialog.SetCancelable(false);
                    Android.App.AlertDialog alert = dialog.Create();

                    alert.Show();
                    // The layout is set after Show so that the dialog spans the full width.
                    alert.Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                }
                
            }            
            catch (Exception ex)
            {

            }            
             
        } 
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int id=item.ItemId;
            // The Up arrow behaves the same as Back.
            if (id == global::Android.Resource.Id.Home)
            {
                this.OpenConversationView();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        public override void OnBackPressed()
        {
            this.OpenConversationView();
        }

        /// <summary>
        /// Reopens the conversation for the same contact and title. Finish removes this screen, so
        /// Back from the conversation does not land here.
        /// </summary>
        private void OpenConversationView()
        {
            Intent openconversationview = new Intent(this, typeof(ConversationActivity));
            openconversationview.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop);
            openconversationview.PutExtra("ConversationContact", userName);
            openconversationview.PutExtra("ViewOpenedFrom", "BroadcastDetailedActivity");
            openconversationview.PutExtra("BroadcastTilte", _broadcastTitle);
            StartActivity(openconversationview);
            Finish();
        }
        
    }
}
