// Stand-in for Android.Widget filtering and section indexing of adapters, and the Java array wrappers the filters pass.
using System;
using System.Linq;
using Android.OS;

namespace Android.Widget
{
	public interface IFilterable
	{
		Filter Filter { get; }
	}

	public interface ISectionIndexer
	{
		int GetPositionForSection(int section);
		int GetSectionForPosition(int position);
		Java.Lang.Object[] GetSections();
	}

	public abstract partial class Filter : Java.Lang.Object
	{
		protected abstract FilterResults PerformFiltering(Java.Lang.ICharSequence constraint);

		protected abstract void PublishResults(Java.Lang.ICharSequence constraint, FilterResults results);

		/// <summary>Filters on a worker thread, then publishes the results on the main thread, as Android does.</summary>
		public void InvokeFilter(Java.Lang.ICharSequence constraint)
		{
			// Calls run on separate tasks here, so results may publish out of order, unlike
			// Android's one filter thread.
			System.Threading.Tasks.Task.Run(() =>
			{
				var results = PerformFiltering(constraint);
				new Handler(Looper.MainLooper).Post(() => PublishResults(constraint, results));
			});
		}

		public void InvokeFilter(string constraint) => InvokeFilter(new Java.Lang.String(constraint));

		public partial class FilterResults : Java.Lang.Object
		{
			public Java.Lang.Object Values { get; set; }

			public int Count { get; set; }
		}
	}
}

namespace Java.Lang
{
	public partial class Object
	{
		/// <summary>Wraps a .NET array as one Java object (a Java array).</summary>
		public static Object FromArray<T>(T[] value) => new JavaArray(value.Cast<object>().ToArray());
	}

	sealed class JavaArray : Object
	{
		internal readonly object[] Items;

		internal JavaArray(object[] items)
		{
			Items = items;
		}
	}
}

namespace Android.Runtime
{
	public static partial class Extensions
	{
		/// <summary>The elements of a Java array.</summary>
		public static T[] ToArray<T>(this Java.Lang.Object value) => ((Java.Lang.JavaArray)value).Items.Cast<T>().ToArray();
	}
}
