/*
 * List adapter for broadcast list members. Each row shows the member's contact name and profile
 * photo, looked up in the local database, plus a delete icon shown only when the adapter was built
 * with showinfo true. Rows reuse inflated views through a holder kept in the view's Tag. The
 * member list can be swapped for BroadcastActivity's static list and redrawn on the UI thread.
 */
using System;
using System.Collections.Generic;
using Android.Widget;
using Android.App;
using Android.Views;
using TorbeNix;
using Android.Content;
using com.lanleria.controls;
using Android.Graphics;
using Android.Util;
using Android.OS;
using System.Net.Http;
using Newtonsoft.Json;
using Android.Renderscripts;
using Square.Picasso;
using TorbeNix.Droid;
using Android.Content.Res;
using Java.IO;

namespace TorbeNix.Droid
{
    [Activity(Label = "BroadcastcontactsAdapter")]
    public class BroadcastcontactsAdapter : BaseAdapter<DistributionMember>
    {

        private Activity context;
        private List<DistributionMember> _distributionmemberList;
        private int position;
        private bool _showinfo;

        public BroadcastcontactsAdapter(Activity context,List<DistributionMember>list,bool showinfo)
         : base()
        {
            this.context = context;
            _showinfo = showinfo;
            _distributionmemberList=list;
        }
        /// <summary>
        /// Row ids are just positions, so an id changes whenever the list order changes.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }
        public override DistributionMember this[int index]
        {
            get { return _distributionmemberList[index]; }
        }
        public override int Count
        {
            get { return _distributionmemberList.Count; }
        }
        /// <summary>
        /// Every bind runs two database lookups, so scrolling queries the database for each row
        /// that comes into view.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            this.position = position;
            DistributionHolder holder = null;

            // A view is inflated only when none is offered for reuse. A recycled view brings its
            // holder back from Tag.
            if (view == null)
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.list_broadcastcontacts, parent, false);
                holder = new DistributionHolder();

                holder.OpponentName = view.FindViewById<TextView>(Resource.Id.tv_user_name);
                holder.iv_delete = view.FindViewById<ImageView>(Resource.Id.iv_broadcastdelete);
                holder.ContactPhoto = view.FindViewById<CircleImageView>(Resource.Id.iv_user_image);
                
                
                view.Tag = holder;
            }
            else
                holder = view.Tag as DistributionHolder;

            
            holder.OpponentName.Text = _distributionmemberList[position].UserName;
            // The default photo is set first, so a recycled row never keeps another member's
            // picture when this contact has no photo path.
            holder.ContactPhoto.SetImageResource(Resource.Drawable.ProfileImage1);

            if (_distributionmemberList[position].UserName != null)
            {
                // The member's name is lowercased in place, which changes the list entry itself,
                // before it is used as the contact key.
                _distributionmemberList[position].UserName = _distributionmemberList[position].UserName.ToLower();

            }
            Contact contact = SMDatabase.DataAccess.GetContact(_distributionmemberList[position].UserName);
            if (contact != null)
            {
                string path = contact.ProfilePath;
                if (path != null)
                {
                 
                    
                    // Picasso loads the file asynchronously, scaled and cropped to 48 by 48, and
                    // shows the default image while loading or on error.
                    Square.Picasso.Picasso.With(context).Load(new Java.IO.File(path)).Resize(48, 48).CenterCrop().Placeholder(Resource.Drawable.ProfileImage1).Error(Resource.Drawable.ProfileImage1).Into(holder.ContactPhoto);
                }
            }
            string name = SMDatabase.DataAccess.GetContactName(_distributionmemberList[position].UserName);
            // The contact name replaces the raw username set above.
            holder.OpponentName.Text = name;


            holder.iv_delete.Tag = position;

            // Both branches are needed because a recycled row may carry the other visibility.
            if (!_showinfo)
            {
                holder.iv_delete.Visibility = ViewStates.Gone;
            }
            else
            {
                holder.iv_delete.Visibility = ViewStates.Visible;
            }
            return view;

        }
        /// <summary>
        /// Returns one contact name per member in list order; an empty list gives an empty array.
        /// </summary>
        public string[] GetNames()
        {
            string[] names = new string[_distributionmemberList.Count];
            for (int i = 0; i < _distributionmemberList.Count; i++)
            {

                names[i] = SMDatabase.DataAccess.GetContactName(_distributionmemberList[i].UserName);
            }
            return names;
        }
        public void RefreshBroadcastContactsList()
        {
            context.RunOnUiThread(() =>
            {
                // Takes BroadcastActivity's static list by reference, so later changes to that
                // list show after the next notify.
                _distributionmemberList = BroadcastActivity._distributionmemberlist;
                NotifyDataSetChanged();
            });
        }

        /// <summary>
        /// Derives from Java.Lang.Object because View.Tag only holds Java objects.
        /// </summary>
        public class DistributionHolder : Java.Lang.Object
        {
            public CircleImageView ContactPhoto { get; set; }
            public TextView OpponentName { get; set; }
            public ImageView iv_delete { get; set; }
           
        }
    }
}
