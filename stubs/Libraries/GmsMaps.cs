// Stand-in for Google Play services Maps (Android.Gms.Maps, .Model): a map that keeps its camera, markers and circles, and renders a blank snapshot; no tiles.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.Content;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Views;

namespace Android.Gms.Maps
{
	public interface IOnMapReadyCallback
	{
		void OnMapReady(GoogleMap googleMap);
	}

	/// <summary>The fragment a layout's &lt;fragment android:name="com.google.android.gms.maps.MapFragment"/&gt; makes.</summary>
	public partial class MapFragment : Android.App.Fragment
	{
		GoogleMap map;

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => new MapView(Activity, Map);

		GoogleMap Map => map ?? (map = new GoogleMap());

		/// <summary>Hands the map to the callback on the main thread, as soon as the map is ready.</summary>
		public void GetMapAsync(IOnMapReadyCallback callback)
		{
			var m = Map;
			Looper.MainLooper.Post(() => callback.OnMapReady(m));
		}
	}

	/// <summary>The map's view: the screen dump shows the camera and the markers.</summary>
	public partial class MapView : View
	{
		readonly GoogleMap map;

		public MapView(Context context) : this(context, new GoogleMap())
		{
		}

		internal MapView(Context context, GoogleMap map) : base(context)
		{
			this.map = map;
		}

		internal override string Describe() => map.ToString();
	}

	public sealed partial class GoogleMap : Java.Lang.Object
	{
		/// <summary>The pixel size of the map on the screen, and so of its snapshot.</summary>
		public const int Width = 480, Height = 480;

		readonly List<MarkerOptions> markers = new List<MarkerOptions>();
		readonly List<CircleOptions> circles = new List<CircleOptions>();
		IOnCameraChangeListener cameraListener;
		IOnMapClickListener clickListener;

		internal GoogleMap()
		{
		}

		public CameraPosition CameraPosition { get; private set; } = new CameraPosition(new LatLng(0, 0), 2, 0, 0);

		public bool MyLocationEnabled { get; set; }

		public bool TrafficEnabled { get; set; }

		public bool BuildingsEnabled { get; set; }

		public bool IndoorEnabled { get; private set; }

		public UiSettings UiSettings { get; } = new UiSettings();

		/// <summary>
		/// Always returns true; in the Maps API it returns false when indoor maps cannot be turned
		/// on, as when another map has them.
		/// </summary>
		public bool SetIndoorEnabled(bool enabled)
		{
			IndoorEnabled = enabled;
			return true;
		}

		public Marker AddMarker(MarkerOptions options)
		{
			markers.Add(options.Copy());
			// The returned Marker only holds the position; unlike the Maps API, it cannot be
			// moved, changed or removed.
			return new Marker(options.Position);
		}

		public Circle AddCircle(CircleOptions options)
		{
			circles.Add(options);
			return new Circle();
		}

		public void Clear()
		{
			markers.Clear();
			circles.Clear();
		}

		public void MoveCamera(CameraUpdate update) => Move(update);

		/// <summary>
		/// Jumps to the new position at once, like MoveCamera; the Maps API animates the move over
		/// time.
		/// </summary>
		public void AnimateCamera(CameraUpdate update) => Move(update);

		void Move(CameraUpdate update)
		{
			CameraPosition = update.Apply(CameraPosition);
			var listener = cameraListener;
			var position = CameraPosition;
			if (listener != null)
				Looper.MainLooper.Post(() => listener.OnCameraChange(position));
		}

		public void SetOnMapLoadedCallback(IOnMapLoadedCallback callback)
		{
			// Posts the callback right away; the Maps API waits until the map has finished
			// rendering.
			if (callback != null)
				Looper.MainLooper.Post(callback.OnMapLoaded);
		}

		public void SetOnMapClickListener(IOnMapClickListener listener) => clickListener = listener;

		public void SetOnCameraChangeListener(IOnCameraChangeListener listener) => cameraListener = listener;

		/// <summary>A tap on the map at a place.</summary>
		public void PerformClick(LatLng point) => clickListener?.OnMapClick(point);

		/// <summary>Renders the map: a blank image of the map's size (there are no tiles here).</summary>
		public void Snapshot(ISnapshotReadyCallback callback)
		{
			var bitmap = Android.Graphics.Bitmap.CreateBitmap(Width, Height, Android.Graphics.Bitmap.Config.Argb8888);
			Looper.MainLooper.Post(() => callback.OnSnapshotReady(bitmap));
		}

		public override string ToString() => "map at " + CameraPosition.Target + " zoom " + CameraPosition.Zoom.ToString(CultureInfo.InvariantCulture)
			+ string.Concat(markers.Select(m => ", marker " + m.Position + (m.Snippet != null ? " \"" + m.Snippet.Trim() + "\"" : "")));

		public interface IOnMapClickListener
		{
			void OnMapClick(LatLng point);
		}

		public interface IOnMapLoadedCallback
		{
			void OnMapLoaded();
		}

		public interface ISnapshotReadyCallback
		{
			void OnSnapshotReady(Android.Graphics.Bitmap snapshot);
		}

		public interface IOnCameraChangeListener
		{
			void OnCameraChange(CameraPosition position);
		}
	}

	public sealed partial class UiSettings : Java.Lang.Object
	{
		public bool CompassEnabled { get; set; }
		public bool MyLocationButtonEnabled { get; set; }
		public bool RotateGesturesEnabled { get; set; } = true;
		public bool ZoomControlsEnabled { get; set; }
		public bool TiltGesturesEnabled { get; set; } = true;
		public bool ScrollGesturesEnabled { get; set; } = true;
	}

	public sealed partial class CameraUpdate : Java.Lang.Object
	{
		internal readonly Func<CameraPosition, CameraPosition> Apply;

		internal CameraUpdate(Func<CameraPosition, CameraPosition> apply)
		{
			Apply = apply;
		}
	}

	public static partial class CameraUpdateFactory
	{
		public static CameraUpdate NewCameraPosition(CameraPosition position) => new CameraUpdate(_ => position);

		public static CameraUpdate NewLatLng(LatLng latLng) => new CameraUpdate(p => new CameraPosition(latLng, p.Zoom, p.Tilt, p.Bearing));

		public static CameraUpdate NewLatLngZoom(LatLng latLng, float zoom) => new CameraUpdate(p => new CameraPosition(latLng, zoom, p.Tilt, p.Bearing));
	}
}

namespace Android.Gms.Maps.Model
{
	public sealed partial class LatLng : Java.Lang.Object
	{
		public LatLng(double latitude, double longitude)
		{
			Latitude = latitude;
			Longitude = longitude;
		}

		public double Latitude { get; }

		public double Longitude { get; }

		public override string ToString() => "(" + Latitude.ToString(CultureInfo.InvariantCulture) + "," + Longitude.ToString(CultureInfo.InvariantCulture) + ")";
	}

	public sealed partial class CameraPosition : Java.Lang.Object
	{
		public CameraPosition(LatLng target, float zoom, float tilt, float bearing)
		{
			Target = target;
			Zoom = zoom;
			Tilt = tilt;
			Bearing = bearing;
		}

		public LatLng Target { get; }
		public float Zoom { get; }
		public float Tilt { get; }
		public float Bearing { get; }

		public static Builder InvokeBuilder() => new Builder();

		public sealed partial class Builder : Java.Lang.Object
		{
			LatLng target = new LatLng(0, 0);
			float zoom, tilt, bearing;

			public Builder Target(LatLng location)
			{
				target = location;
				return this;
			}

			public Builder Zoom(float value)
			{
				zoom = value;
				return this;
			}

			public Builder Tilt(float value)
			{
				tilt = value;
				return this;
			}

			public Builder Bearing(float value)
			{
				bearing = value;
				return this;
			}

			public CameraPosition Build() => new CameraPosition(target, zoom, tilt, bearing);
		}
	}

	public sealed partial class BitmapDescriptor : Java.Lang.Object
	{
	}

	public static partial class BitmapDescriptorFactory
	{
		public static BitmapDescriptor DefaultMarker() => new BitmapDescriptor();
	}

	public sealed partial class MarkerOptions : Java.Lang.Object
	{
		public LatLng Position { get; private set; }
		public string Snippet { get; private set; }
		public bool IsDraggable { get; private set; }
		public BitmapDescriptor Icon { get; private set; }

		public MarkerOptions SetPosition(LatLng position)
		{
			Position = position;
			return this;
		}

		public MarkerOptions SetSnippet(string snippet)
		{
			Snippet = snippet;
			return this;
		}

		public MarkerOptions Draggable(bool draggable)
		{
			IsDraggable = draggable;
			return this;
		}

		public MarkerOptions InvokeIcon(BitmapDescriptor icon)
		{
			Icon = icon;
			return this;
		}

		internal MarkerOptions Copy() => (MarkerOptions)MemberwiseClone();
	}

	public sealed partial class Marker : Java.Lang.Object
	{
		internal Marker(LatLng position)
		{
			Position = position;
		}

		public LatLng Position { get; }
	}

	public sealed partial class CircleOptions : Java.Lang.Object
	{
		public LatLng Center { get; private set; }

		public CircleOptions InvokeCenter(LatLng center)
		{
			Center = center;
			return this;
		}
	}

	public sealed partial class Circle : Java.Lang.Object
	{
	}
}
