/*
 * Lets the user pick a spot on a Google map and sends it to a chat as an image. When the map is
 * ready, it checks the network location provider and offers to open location settings if it is
 * off. It then centres on the last known position, puts a reverse-geocoded address in the marker
 * snippet and registers click and camera listeners that keep one marker in view. The send button
 * requests a snapshot, and its callback saves the bitmap under a name built from the marker
 * coordinates and hands the path to FileSendConfirmationActivity. A static flag records a trip to
 * settings so that OnResume either reloads the map or returns to the conversation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Locations;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Provider;
using Java.IO;
using Android.Support.V7.App;
using TorbeNix.Interfaces;

namespace TorbeNix.Droid
{
    [Activity(Theme = "@style/MyHomeTheme", Label = "LocationActivity", ScreenOrientation = ScreenOrientation.Portrait)]

    public class LocationActivity : PinProtectedActivity, IOnMapReadyCallback, GoogleMap.IOnMapClickListener, GoogleMap.IOnMapLoadedCallback, GoogleMap.ISnapshotReadyCallback, GoogleMap.IOnCameraChangeListener
    {
        private GoogleMap map;
        /// <summary>
        /// Static, so a position found by an earlier instance is kept and reused when no last known
        /// location is available.
        /// </summary>
        public static double latitude;
        public static double longitude = 0;
        private Location location;
        private static LocationManager locationManager;
        private LatLng Location_latlng;
        private ImageView mapimage;
        public static Bitmap imagesnapshot;
        private string _selectedName;
        private string LocationName = string.Empty;
        private string userName;
        /// <summary>
        /// Static marker options shared by every handler; the map listeners move and re-add this
        /// one object, so OnMapReady must run before any of them.
        /// </summary>
        private static MarkerOptions marker;
        private Android.Support.V7.App.ActionBar _actionbar;
        private StringBuilder deviceAddress;
        private Android.App.AlertDialog dialog;
        /// <summary>
        /// Static so it survives while the settings screen is in front; OnResume reads it and
        /// clears it.
        /// </summary>
        private static bool openedLocationSettings;
        Android.Animation.AnimatorSet animatorSet;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.Location);

            // Both extras default to "default"; userName goes into the storage path, the send
            // screen and the return to ConversationActivity.
            _selectedName = Intent.GetStringExtra("ChatSelectedName") ?? "default";
            userName = Intent.GetStringExtra("ConversationContact") ?? "default";

            MapFragment mapFrag = (MapFragment)FragmentManager.FindFragmentById(Resource.Id.LocationMap);
            // The map loads asynchronously, and OnMapReady does the rest of the setup.
            mapFrag.GetMapAsync(this);
            Button btnLocation = FindViewById<Button>(Resource.Id.btnSendLocation);
            btnLocation.Click += BtnSendLocation_Click;

            _actionbar = SupportActionBar;
            _actionbar.SetDisplayShowHomeEnabled(false);
            _actionbar.SetDisplayShowTitleEnabled(true);
            _actionbar.SetBackgroundDrawable(new ColorDrawable(Color.ParseColor("#0E4F6E")));
            _actionbar.Title = "Send Location";

            locationManager = (LocationManager)GetSystemService(LocationService);
        }

        public void OnMapReady(GoogleMap googleMap)
        {
            try
            {
                // Only the network provider is checked, and setup carries on after the dialog is
                // shown, using whatever last known location the provider still returns.
                if (!locationManager.IsProviderEnabled(LocationManager.NetworkProvider))
                {
                    // The null check limits the prompt to one per activity instance, even when
                    // OnResume requests the map again.
                    if (dialog == null)
                    {
                        dialog = new Android.App.AlertDialog.Builder(this).
                           SetPositiveButton("Ok", (senderAlert, args) =>
                           {
                               // Ok records the trip so OnResume can check the provider again on
                               // return; Cancel goes back to the conversation for the same
                               // contact.
                               openedLocationSettings = true;
                               Intent intent = new Intent(Android.Provider.Settings.ActionLocationSourceSettings);
                               intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearWhenTaskReset);
                               StartActivity(intent);
                           })
                            .SetNegativeButton("Cancel", (senderAlert, args) =>
                            {
                                openedLocationSettings = false;
                                Intent intent = new Intent(this, typeof(ConversationActivity));
                                intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearWhenTaskReset);
                                intent.PutExtra("ConversationContact", userName);
                                StartActivity(intent);
                            }).Create();
                        dialog.SetTitle("GPS is disabled");
                        dialog.SetMessage("Show location settings?");
                        dialog.SetCancelable(false);
                        dialog.Show();
                    }
                }

                location = locationManager.GetLastKnownLocation(LocationManager.NetworkProvider);
                if (googleMap != null)
                {
                    //without a last known location the map opens at (0,0), where the user picks a spot
                    latitude = location != null ? location.Latitude : latitude;
                    longitude = location != null ? location.Longitude : longitude;
                    map = googleMap;
                    map.MyLocationEnabled = true;
                    map.TrafficEnabled = false;
                    map.SetIndoorEnabled(false);
                    map.BuildingsEnabled = true;

                    map.UiSettings.CompassEnabled = true;
                    map.UiSettings.MyLocationButtonEnabled = true;
                    map.UiSettings.RotateGesturesEnabled = false;
                    map.UiSettings.ZoomControlsEnabled = true;
                    map.UiSettings.TiltGesturesEnabled = false;
                    map.UiSettings.ScrollGesturesEnabled = true;

                    // Must run before the marker is built: it sets Location_latlng and
                    // LocationName, which the marker position and snippet, the circle and the
                    // camera all use.
                    UpdatedLocationAddress(latitude, longitude);

                    marker = new MarkerOptions();
                    marker.SetPosition(Location_latlng);
                    marker.Draggable(true);
                    marker.SetSnippet(LocationName);
                    marker.InvokeIcon(BitmapDescriptorFactory.DefaultMarker());

                    map.AddMarker(marker);

                    // The camera is placed at once at zoom 15 with no bearing or tilt, then
                    // animated to the same target and zoom.
                    CameraPosition.Builder builder = CameraPosition.InvokeBuilder();
                    builder.Target(Location_latlng);
                    builder.Zoom(15);
                    builder.Bearing(0);
                    builder.Tilt(0);
                    CameraPosition cameraPosition = builder.Build();
                    CameraUpdate cameraUpdate = CameraUpdateFactory.NewCameraPosition(cameraPosition);

                    // Apart from its centre, the circle uses default options; the first Clear from
                    // a click or camera move removes it.
                    CircleOptions options = new CircleOptions();
                    options.InvokeCenter(Location_latlng);

                    map.AddCircle(options);
                    map.MoveCamera(cameraUpdate);
                    CameraUpdate newview = CameraUpdateFactory.NewLatLngZoom(Location_latlng, 15);
                    map.AnimateCamera(newview);
                    map.SetOnMapLoadedCallback(this);
                    map.SetOnMapClickListener(this);
                    map.SetOnCameraChangeListener(this);
                }
            }
            catch (Exception ex)
            {
                Toast.MakeText(this, "Sorry unable to retrieve the Locatiopn", ToastLength.Short).Show();
            }
        }

        private void UpdatedLocationAddress(double latitude, double longitude)
        {
            // The coordinates are stored before the try block, so the marker position updates even
            // when geocoding throws.
            Location_latlng = new LatLng(latitude, longitude);

            try
            {
                // Any geocoder exception is swallowed and leaves LocationName as it was, which is
                // an empty string at first.
                Geocoder geocoder = new Geocoder(this);

                // Up to 10 results are requested, but only the first is used.
                IList<Android.Locations.Address> addressList = geocoder.GetFromLocation(latitude, longitude, 10);
                Android.Locations.Address address = addressList.FirstOrDefault();

                if (address != null)
                {
                    deviceAddress = new StringBuilder();

                    string addr = string.Empty;
                    // Each address line is followed by a comma and a line break, so two lines give
                    // "line0,\nline1,\n"; a MaxAddressLineIndex of -1 appends nothing and leads to
                    // the fallback text.
                    for (int i = 0; i <= address.MaxAddressLineIndex; i++)
                    {
                        deviceAddress.Append(address.GetAddressLine(i)).AppendLine(",");
                    }
                    addr = deviceAddress.ToString();
                    if (!string.IsNullOrEmpty(addr))
                    {
                        LocationName = addr;
                    }
                    else
                    {
                        LocationName = "Unable to determine the address";
                    }
                }
                else
                {
                    LocationName = "Unable to determine the address";
                }
            }
            catch (Exception ex)
            {
            }
        }

        void BtnSendLocation_Click(object sender, EventArgs e)
        {
            if (map != null)
            {
                // Snapshot is asynchronous: the bitmap arrives in OnSnapshotReady, which saves and
                // sends it. Before the map is ready the tap does nothing.
                map.Snapshot(this);
            }
        }

        #region IOnMapLoadedCallback implementation

        void GoogleMap.IOnMapLoadedCallback.OnMapLoaded()
        {
        }
        #endregion
        #region IOnMapClickListener implementation

        public void OnMapClick(LatLng point)
        {
            try
            {
                // Clear removes every marker and the circle, so only the moved marker remains. The
                // camera animation then fires OnCameraChange, which places the marker at the new
                // centre.
                RunOnUiThread(() =>
                {
                    marker.SetPosition(point);
                    map.Clear();
                    map.AnimateCamera(CameraUpdateFactory.NewLatLng(point));
                    map.AddMarker(marker);
                });
            }
            catch (Exception ex)
            {

            }

        }
        #endregion
        #region OnCameraChangeListener Implementation
        public void OnCameraChange(CameraPosition position)
        {
            try
            {
                // While the map is scrolled or animated, the marker is redrawn at the camera
                // target, so the position that gets sent follows the centre of the view.
                RunOnUiThread(() =>
                {
                    map.Clear();
                    marker.SetPosition(position.Target);

                    map.AddMarker(marker);

                });
            }
            catch (Exception ex)
            {

            }
        }
        #endregion

        #region ISnapshotReadyCallback
        void GoogleMap.ISnapshotReadyCallback.OnSnapshotReady(Bitmap snapshot)
        {
            // The bitmap is kept in a public static field as well as saved to a file.
            imagesnapshot = snapshot;
            if (imagesnapshot != null)
            {
                string locFileName = marker.Position.Latitude + "_" + marker.Position.Longitude;

                string strTimeStamp = string.Format("LOCIMG_SM{0}", Util.GetDateFileFormat);

                string fileName = strTimeStamp + "@" + locFileName;

                var file = new File(Util.LocalFileDirectory(userName, fileName));

                Util.StoreImage(imagesnapshot, file.AbsolutePath);

                // The confirmation screen receives the display name, the contact, the Location
                // message type and the saved file path, and then this activity finishes.
                Intent locationSendIntent = new Intent(this, typeof(FileSendConfirmationActivity));
                locationSendIntent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearWhenTaskReset);
                locationSendIntent.PutExtra("ChatSelectedName", _selectedName);
                locationSendIntent.PutExtra("ConversationContact", userName);
                locationSendIntent.PutExtra("MessageType", "Location");
                locationSendIntent.PutExtra("FilePath", file.AbsolutePath);

                StartActivity(locationSendIntent);
                Finish();
            }
            else
            {
                //Location may not Found
                Toast.MakeText(this, "Sorry unable to retrieve the Locatiopn", ToastLength.Short).Show();
            }
        }



        #endregion


        /// <summary>
        /// Every item is reported as handled by returning true; home opens ConversationActivity
        /// without the contact extra.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.home:

                    Intent nextIntent = new Intent(this, typeof(ConversationActivity));
                    StartActivity(nextIntent);
                    break;
                default:
                    break;
            }

            return true;
        }
        protected override void OnResume()
        {
            // On return from location settings the provider is checked again. If it is now on, the
            // map is requested again so OnMapReady centres it; otherwise the user goes back to the
            // conversation. The flag is cleared either way, so later resumes skip this.
            if (openedLocationSettings)
            {
                if (locationManager.IsProviderEnabled(LocationManager.NetworkProvider))
                {
                    MapFragment mapFrag = (MapFragment)FragmentManager.FindFragmentById(Resource.Id.LocationMap);
                    mapFrag.GetMapAsync(this);
                    openedLocationSettings = false;
                }
                else
                {
                    Intent intent = new Intent(this, typeof(ConversationActivity));
                    intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearWhenTaskReset);
                    intent.PutExtra("ConversationContact", userName);
                    StartActivity(intent);
                    openedLocationSettings = false;
                }
            }
            base.OnResume();
        }
    }
    /// <summary>
    /// Picasso transformation that scales a bitmap so its longer side matches the box edge, keeping
    /// the aspect ratio.
    /// </summary>
    public class PicassoTransformation : Java.Lang.Object, Square.Picasso.ITransformation
    {
        private int maxWidth;
        private int maxHeight;

        public PicassoTransformation(int maxWidth, int maxHeight)
        {
            this.maxWidth = maxWidth;
            this.maxHeight = maxHeight;
        }

        public Android.Graphics.Bitmap Transform(Android.Graphics.Bitmap source)
        {
            try
            {
                int targetWidth, targetHeight;
                double aspectRatio;

                // Landscape images fix the width: 2000x1000 with maxWidth 400 gives aspect 0.5 and
                // 400x200. Square and portrait images fix the height: 1000x1000 with maxHeight 300
                // gives 300x300. Smaller images are scaled up the same way.
                if (source.Width > source.Height)
                {
                    targetWidth = this.maxWidth;
                    aspectRatio = (double)source.Height / source.Width;
                    targetHeight = (int)(targetWidth * aspectRatio);
                }
                else
                {
                    targetHeight = this.maxHeight;
                    aspectRatio = (double)source.Width / source.Height;
                    targetWidth = (int)(targetHeight * aspectRatio);
                }

                Android.Graphics.Bitmap result = Android.Graphics.Bitmap.CreateScaledBitmap(source, targetWidth, targetHeight, false);
                // Picasso requires the source to be recycled when a different bitmap is returned;
                // when CreateScaledBitmap returns the same object, it must stay alive.
                if (result != source)
                {
                    source.Recycle();
                }
                return result;
            }
            catch (OutOfMemoryException ex)
            {
                // Any failure, including running out of memory, returns null instead of a bitmap.
                return null;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Picasso uses this key to tell transformations apart when caching results.
        /// </summary>
        public string Key
        {
            get
            {
                return "square";
            }
        }
    }
}
