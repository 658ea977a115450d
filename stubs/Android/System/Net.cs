// Stand-in for Android.Net (Uri, ConnectivityManager: the loopback network is always up), Android.Webkit.MimeTypeMap and Android.Telephony.TelephonyManager.
using System;
using System.Collections.Generic;
using System.IO;

namespace Android.Net
{
	public partial class Uri : Java.Lang.Object, Android.OS.IParcelable
	{
		readonly string text;

		Uri(string text)
		{
			this.text = text;
		}

		/// <summary>
		/// A null string throws ArgumentNullException here, where Android's Uri.parse throws
		/// NullPointerException.
		/// </summary>
		public static Uri Parse(string uriString) => uriString == null ? throw new ArgumentNullException(nameof(uriString)) : new Uri(uriString);

		public static Uri FromFile(Java.IO.File file) => new Uri("file://" + System.Uri.EscapeUriString(file.AbsolutePath).Replace("#", "%23").Replace("?", "%3F"));

		public string Scheme
		{
			get
			{
				// A scheme is found only when a '/' comes after the colon, so "mailto:a" has a
				// null scheme here, where Android's Uri gives "mailto".
				var i = text.IndexOf(':');
				return i > 0 && text.IndexOf('/') > i ? text.Substring(0, i) : null;
			}
		}

		/// <summary>The decoded path: "/a/b c.jpg" of "file:///a/b%20c.jpg".</summary>
		public string Path
		{
			get
			{
				var rest = Scheme == null ? text : text.Substring(Scheme.Length + 1);
				if (rest.StartsWith("//"))
				{
					var slash = rest.IndexOf('/', 2);
					rest = slash < 0 ? "" : rest.Substring(slash);
				}
				var q = rest.IndexOfAny(new[] { '?', '#' });
				if (q >= 0)
					rest = rest.Substring(0, q);
				return System.Uri.UnescapeDataString(rest);
			}
		}

		public string LastPathSegment
		{
			get
			{
				var p = Path.TrimEnd('/');
				return p.Length == 0 ? null : p.Substring(p.LastIndexOf('/') + 1);
			}
		}

		public override string ToString() => text;

		public override bool Equals(object obj) => obj is Uri u && u.text == text;

		public override int GetHashCode() => text.GetHashCode();
	}

	public partial class NetworkInfo : Java.Lang.Object
	{
		public enum State
		{
			Connecting,
			Connected,
			Suspended,
			Disconnecting,
			Disconnected,
			Unknown
		}

		internal NetworkInfo(bool connected)
		{
			IsConnected = connected;
		}

		public bool IsConnected { get; }

		public State GetState() => IsConnected ? State.Connected : State.Disconnected;
	}

	/// <summary>The device's network: connected unless the host switched it off (Host.NetworkConnected).</summary>
	public partial class ConnectivityManager : Java.Lang.Object
	{
		public const string ConnectivityAction = "android.net.conn.CONNECTIVITY_CHANGE";
		public const string ExtraNoConnectivity = "noConnectivity";

		public NetworkInfo ActiveNetworkInfo => Android.App.Host.NetworkConnected ? new NetworkInfo(true) : null;
	}
}

namespace Android.Webkit
{
	public partial class MimeTypeMap : Java.Lang.Object
	{
		static readonly MimeTypeMap single = new MimeTypeMap();
		static readonly Dictionary<string, string> types = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
		{
			["txt"] = "text/plain", ["htm"] = "text/html", ["html"] = "text/html", ["csv"] = "text/csv", ["xml"] = "text/xml",
			["rtf"] = "application/rtf", ["pdf"] = "application/pdf", ["zip"] = "application/zip", ["rar"] = "application/rar",
			["7z"] = "application/x-7z-compressed", ["gz"] = "application/gzip", ["tgz"] = "application/gzip", ["jar"] = "application/java-archive",
			["apk"] = "application/vnd.android.package-archive", ["json"] = "application/json", ["js"] = "application/javascript",
			["doc"] = "application/msword", ["docx"] = "application/vnd.openxmlformats-officedocument.wordprocessingml.document",
			["xls"] = "application/vnd.ms-excel", ["xlsx"] = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
			["ppt"] = "application/vnd.ms-powerpoint", ["pps"] = "application/vnd.ms-powerpoint",
			["pptx"] = "application/vnd.openxmlformats-officedocument.presentationml.presentation",
			["jpg"] = "image/jpeg", ["jpeg"] = "image/jpeg", ["png"] = "image/png", ["gif"] = "image/gif", ["bmp"] = "image/bmp",
			["webp"] = "image/webp", ["tif"] = "image/tiff", ["tiff"] = "image/tiff", ["svg"] = "image/svg+xml", ["ico"] = "image/x-icon",
			["mp3"] = "audio/mpeg", ["wav"] = "audio/x-wav", ["ogg"] = "audio/ogg", ["m4a"] = "audio/mp4", ["aac"] = "audio/aac",
			["amr"] = "audio/amr", ["wma"] = "audio/x-ms-wma", ["mid"] = "audio/midi", ["aif"] = "audio/x-aiff", ["aiff"] = "audio/x-aiff",
			["mp4"] = "video/mp4", ["m4v"] = "video/mp4", ["3gp"] = "video/3gpp", ["mkv"] = "video/x-matroska", ["webm"] = "video/webm",
			["avi"] = "video/avi", ["mov"] = "video/quicktime", ["mpg"] = "video/mpeg", ["mpeg"] = "video/mpeg", ["wmv"] = "video/x-ms-wmv",
			["flv"] = "video/x-flv", ["vcf"] = "text/x-vcard"
		};

		public static MimeTypeMap Singleton => single;

		public string GetMimeTypeFromExtension(string extension)
		{
			string mime;
			// Only the extensions in the table above are known, matched without regard to case,
			// and any other gives null, though Android's map holds many more.
			return extension != null && types.TryGetValue(extension, out mime) ? mime : null;
		}

	}
}

namespace Android.Telephony
{
	public partial class TelephonyManager : Java.Lang.Object
	{
		public const string ExtraState = "state";
		public const string ExtraStateIdle = "IDLE";
		public const string ExtraStateOffhook = "OFFHOOK";
	}
}
