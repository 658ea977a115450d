// Stand-in for the Java class library bits of Mono.Android the app calls: boxed ints and strings, exceptions, and java.io.File's directory work.
using System;
using System.IO;
using System.Linq;

namespace Java.Lang
{
	public partial class Object
	{
		public static implicit operator Object(int value) => new Integer(value);

		public static explicit operator int(Object value) => ((Integer)value).IntValue();
	}

	public sealed partial class Integer : Object
	{
		readonly int value;

		public Integer(int value)
		{
			this.value = value;
		}

		public int IntValue() => value;

		/// <summary>
		/// Spaces around the number are accepted, and bad input throws FormatException or
		/// OverflowException, where Java's parseInt rejects spaces and throws
		/// NumberFormatException.
		/// </summary>
		public static int ParseInt(string s) => int.Parse(s, System.Globalization.CultureInfo.InvariantCulture);

		public override string ToString() => value.ToString();

		public override bool Equals(object obj) => obj is Integer i && i.value == value;

		public override int GetHashCode() => value;
	}

	public interface ICharSequence : IDisposable, System.Collections.Generic.IEnumerable<char>
	{
		int Length();
		char CharAt(int index);
	}

	public sealed partial class String : Object, ICharSequence
	{
		readonly string value;

		public String(string value)
		{
			this.value = value ?? "";
		}

		public int Length() => value.Length;

		public char CharAt(int index) => value[index];

		public System.Collections.Generic.IEnumerator<char> GetEnumerator() => value.GetEnumerator();

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => value.GetEnumerator();

		public override string ToString() => value;
	}

	public partial class Exception : System.Exception
	{
		public Exception()
		{
		}

		public Exception(string message) : base(message)
		{
		}

		public void PrintStackTrace() => Android.Util.Log.Warn("System.err", ToString());
	}

	public partial class RuntimeException : Exception
	{
		public RuntimeException(string message) : base(message)
		{
		}
	}

	public partial class IllegalStateException : RuntimeException
	{
		public IllegalStateException(string message) : base(message)
		{
		}
	}
}

namespace Java.IO
{
	public partial class IOException : Java.Lang.Exception
	{
		public IOException(string message) : base(message)
		{
		}
	}

	public partial class File
	{
		public File(string parent, string child) : this(Join(parent, child))
		{
		}

		/// <summary>java.io.File joins parent and child with one separator, even when child starts with one.</summary>
		static string Join(string parent, string child) => string.IsNullOrEmpty(parent) ? child : parent.TrimEnd('/') + "/" + (child ?? "").TrimStart('/');

		public string Name => System.IO.Path.GetFileName(Path.TrimEnd('/'));

		/// <summary>
		/// A bare name such as "a" gives an empty string here, where java.io.File gives null.
		/// </summary>
		public string Parent => System.IO.Path.GetDirectoryName(Path.TrimEnd('/'));

		public bool IsDirectory => Directory.Exists(Path);

		public bool IsFile => System.IO.File.Exists(Path);

		public long Length() => IsFile ? new FileInfo(Path).Length : 0;

		public bool Mkdirs()
		{
			if (Exists())
				return false;
			Directory.CreateDirectory(Path);
			return true;
		}

		/// <summary>Deletes the file, or the directory when it is empty.</summary>
		public bool Delete()
		{
			try
			{
				if (IsFile)
					System.IO.File.Delete(Path);
				else if (IsDirectory && !Directory.EnumerateFileSystemEntries(Path).Any())
					Directory.Delete(Path);
				else
					return false;
				return true;
			}
			catch (System.IO.IOException)
			{
				return false;
			}
		}

		/// <summary>Gives read permission to everyone (ownerOnly false) or to the owner only.</summary>
		public bool SetReadable(bool readable, bool ownerOnly)
		{
			if (!Exists())
				return false;
			var read = ownerOnly ? UnixFileMode.UserRead : UnixFileMode.UserRead | UnixFileMode.GroupRead | UnixFileMode.OtherRead;
			var mode = System.IO.File.GetUnixFileMode(Path);
			System.IO.File.SetUnixFileMode(Path, readable ? mode | read : mode & ~read);
			return true;
		}

		public File[] ListFiles() => IsDirectory ? Directory.EnumerateFileSystemEntries(Path).Select(p => new File(p)).ToArray() : null;
	}
}
