// Stand-in for the MatriX XMPP library: Matrix.Jid, an XMPP address whose user part may be an e-mail (XEP-0106 escaped on the wire).
using System;
using System.Text;

namespace Matrix
{
	/// <summary>user@server/resource. <see cref="User"/> is the plain (unescaped) name; the wire form escapes it per XEP-0106.</summary>
	public class Jid : IEquatable<Jid>
	{
		const string Escapable = " \"&'/:<>@\\";

		/// <summary>Parses a plain address: the resource starts at the first '/', the user ends at the LAST '@' before it
		/// (so "alice@example.com@torbenix.local/PelneTra" is user "alice@example.com").</summary>
		public Jid(string jid)
		{
			if (string.IsNullOrEmpty(jid))
				throw new ArgumentException("empty JID", nameof(jid));
			string bare = jid;
			int slash = jid.IndexOf('/');
			if (slash >= 0)
			{
				Resource = jid.Substring(slash + 1);
				bare = jid.Substring(0, slash);
			}
			int at = bare.LastIndexOf('@');
			if (at >= 0)
			{
				User = bare.Substring(0, at);
				Server = bare.Substring(at + 1);
			}
			else
				Server = bare;
		}

		public Jid(string user, string server, string resource)
		{
			User = string.IsNullOrEmpty(user) ? null : user;
			Server = server;
			Resource = string.IsNullOrEmpty(resource) ? null : resource;
		}

		public string User { get; }
		public string Server { get; }
		public string Resource { get; }

		/// <summary>The plain bare address "user@server".</summary>
		public string Bare => User == null ? Server : User + "@" + Server;

		/// <summary>The plain form, which the string constructor reads back.</summary>
		public override string ToString() => Resource == null ? Bare : Bare + "/" + Resource;

		/// <summary>The wire form: the user escaped per XEP-0106.</summary>
		public string ToEscapedString()
		{
			string s = User == null ? Server : EscapeNode(User) + "@" + Server;
			return Resource == null ? s : s + "/" + Resource;
		}

		/// <summary>Reads a wire-form address (as in a stanza's from/to) and unescapes its user.</summary>
		public static Jid FromEscaped(string jid)
		{
			if (string.IsNullOrEmpty(jid))
				return null;
			string bare = jid, resource = null;
			int slash = jid.IndexOf('/');
			if (slash >= 0)
			{
				resource = jid.Substring(slash + 1);
				bare = jid.Substring(0, slash);
			}
			int at = bare.IndexOf('@');
			if (at < 0)
				return new Jid(null, bare, resource);
			return new Jid(UnescapeNode(bare.Substring(0, at)), bare.Substring(at + 1), resource);
		}

		public static string EscapeNode(string node)
		{
			var sb = new StringBuilder(node.Length + 8);
			for (int i = 0; i < node.Length; i++)
			{
				char c = node[i];
				// a backslash is escaped only where it would otherwise read as an escape sequence
				if (Escapable.IndexOf(c) >= 0 && (c != '\\' || IsEscape(node, i)))
					sb.Append('\\').Append(((int)c).ToString("x2"));
				else
					sb.Append(c);
			}
			return sb.ToString();
		}

		public static string UnescapeNode(string node)
		{
			var sb = new StringBuilder(node.Length);
			for (int i = 0; i < node.Length; i++)
			{
				if (node[i] == '\\' && IsEscape(node, i))
				{
					sb.Append((char)Convert.ToInt32(node.Substring(i + 1, 2), 16));
					i += 2;
				}
				else
					sb.Append(node[i]);
			}
			return sb.ToString();
		}

		static bool IsEscape(string s, int i)
		{
			if (i + 2 >= s.Length || s[i] != '\\')
				return false;
			int code;
			if (!int.TryParse(s.Substring(i + 1, 2), System.Globalization.NumberStyles.AllowHexSpecifier, null, out code))
				return false;
			return Escapable.IndexOf((char)code) >= 0 && s.Substring(i + 1, 2) == code.ToString("x2");
		}

		/// <summary>Same user and server, any resource (users compare without case, as the server stores them).</summary>
		public bool BareEquals(Jid other) =>
			other != null && string.Equals(User, other.User, StringComparison.OrdinalIgnoreCase)
			&& string.Equals(Server, other.Server, StringComparison.OrdinalIgnoreCase);

		public bool Equals(Jid other) => BareEquals(other) && Resource == other.Resource;
		public override bool Equals(object obj) => Equals(obj as Jid);
		public override int GetHashCode() => StringComparer.OrdinalIgnoreCase.GetHashCode(Bare) ^ (Resource ?? "").GetHashCode();

		public static implicit operator Jid(string jid) => jid == null ? null : new Jid(jid);
	}
}
