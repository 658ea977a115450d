// Stand-in for the parts of Android.Content.Intent that carry data: a Uri with its MIME type, and parcelable extras (bitmaps, uris).
using Android.OS;

namespace Android.Content
{
	public partial class Intent
	{
		public Intent(string action, Android.Net.Uri uri) : this(action)
		{
			Data = uri;
		}

		public Android.Net.Uri Data { get; set; }

		public string Type { get; set; }

		public Intent SetData(Android.Net.Uri data)
		{
			Data = data;
			return this;
		}

		public Intent SetType(string type)
		{
			Type = type;
			return this;
		}

		public Intent SetDataAndType(Android.Net.Uri data, string type)
		{
			Data = data;
			Type = type;
			return this;
		}

		public Intent PutExtra(string name, IParcelable value) => Put(name, value);

		public IParcelable GetParcelableExtra(string name) => extras.Get<IParcelable>(name, null);
	}
}
