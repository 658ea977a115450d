// Stand-in for Android's resource system: names from the app's Resource designer classes, values from Resources/*.xml.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Android.Runtime
{
	/// <summary>Hands the app's resource ids to the libraries' designer classes, once: the app's Resource.UpdateIdValues.</summary>
	public static partial class ResourceIdManager
	{
		static bool updated;

		public static void UpdateIdValues()
		{
			if (updated || Android.App.Host.App == null)
				return;
			updated = true;
			Android.App.Host.App.GetTypes().FirstOrDefault(t => t.Name == "Resource" && t.GetMethod("UpdateIdValues", BindingFlags.Public | BindingFlags.Static) != null)
				?.GetMethod("UpdateIdValues").Invoke(null, null);
		}
	}
}

namespace Android.Content.Res
{
	public partial class Resources : Java.Lang.Object
	{
		internal static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
		static Resources app;
		readonly Type resourceClass;
		readonly Dictionary<string, Dictionary<int, string>> names = new Dictionary<string, Dictionary<int, string>>();
		Dictionary<string, string> strings;

		internal static Resources App => app;

		/// <summary>The folder holding layout/, menu/, values/ and raw/ (copied beside the app's assembly).</summary>
		internal readonly string Dir;

		Resources(Assembly assembly, string ns)
		{
			resourceClass = assembly.GetType(ns + ".Resource") ?? assembly.GetTypes().First(t => t.Name == "Resource" && t.GetNestedType("Layout") != null);
			Dir = Path.Combine(Path.GetDirectoryName(assembly.Location), "Resources");
		}

		internal static void Load(Assembly assembly, string ns) => app = new Resources(assembly, ns);

		/// <summary>The name of resource id in the kind's designer class (Layout, Id, String, Menu...), or null.</summary>
		internal string NameOf(string kind, int id)
		{
			Dictionary<int, string> map;
			lock (names)
				if (!names.TryGetValue(kind, out map))
				{
					map = new Dictionary<int, string>();
					var nested = resourceClass.GetNestedType(kind);
					if (nested != null)
						foreach (var f in nested.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
							map[(int)f.GetValue(null)] = f.Name;
					names[kind] = map;
				}
			string name;
			return map.TryGetValue(id, out name) ? name : null;
		}

		/// <summary>The id that the kind's designer class gives name, or 0.</summary>
		internal int IdOf(string kind, string name)
		{
			var f = resourceClass.GetNestedType(kind)?.GetField(name, BindingFlags.Public | BindingFlags.Static);
			return f == null ? 0 : (int)f.GetValue(null);
		}

		internal XElement LoadXml(string folder, string kind, int id)
		{
			var name = NameOf(kind, id) ?? throw new NotFoundException("Resource ID #0x" + id.ToString("x") + " (" + kind + ")");
			var path = Path.Combine(Dir, folder, name + ".xml");
			if (!File.Exists(path))
				throw new NotFoundException("File res/" + folder + "/" + name + ".xml from " + kind + " resource ID #0x" + id.ToString("x"));
			return XElement.Load(path);
		}

		Dictionary<string, string> Strings
		{
			get
			{
				if (strings == null)
				{
					var s = new Dictionary<string, string>();
					var path = Path.Combine(Dir, "values", "strings.xml");
					if (File.Exists(path))
						foreach (var e in XElement.Load(path).Elements("string"))
							s[(string)e.Attribute("name")] = e.Value.Replace("\\'", "'").Replace("\\n", "\n");
					strings = s;
				}
				return strings;
			}
		}

		public string GetString(int id)
		{
			var name = NameOf("String", id) ?? throw new NotFoundException("String resource ID #0x" + id.ToString("x"));
			string value;
			if (!Strings.TryGetValue(name, out value))
				throw new NotFoundException("String resource " + name);
			return value;
		}

		/// <summary>Resolves "@string/x" references; other text is returned as it is.</summary>
		internal string Text(string value)
		{
			string s;
			if (value != null && value.StartsWith("@string/") && Strings.TryGetValue(value.Substring(8), out s))
				return s;
			return value;
		}

		public partial class NotFoundException : Exception
		{
			public NotFoundException(string message) : base(message)
			{
			}
		}
	}
}
