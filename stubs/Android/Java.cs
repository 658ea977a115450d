// Stand-in for the Java bridge of Mono.Android: the base object the app's types derive from.
using System;

namespace Java.Lang
{
	public partial class Object : IDisposable
	{
		public IntPtr Handle { get; protected set; }

		public void Dispose()
		{
			Dispose(true);
		}

		protected virtual void Dispose(bool disposing)
		{
		}

		public static implicit operator Object(string s) => new String(s);
	}

	public partial class Class : Object
	{
		internal Class(Type type)
		{
			Name = type.FullName;
			SimpleName = type.Name;
		}

		public string Name { get; }

		public string SimpleName { get; }
	}
}
