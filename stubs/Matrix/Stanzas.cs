// Stand-in for the MatriX XMPP library: the stanzas (message, presence, iq) and the enums and extensions the app names.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Matrix.Xml;

namespace Matrix.Xmpp
{
	public enum MessageType { Normal, Chat, Groupchat, Headline, Error }
	public enum PresenceType { Available, Unavailable, Subscribe, Subscribed, Unsubscribe, Unsubscribed, Probe, Error }
	public enum Show { None, Away, Chat, Dnd, XA }
	public enum IqType { Get, Set, Result, Error }

	/// <summary>Enum values as XML names: "Chat" ↔ "chat", "SessionInitiate" ↔ "session-initiate".</summary>
	internal static class XmlEnum
	{
		public static string Lower(Enum value) => value.ToString().ToLowerInvariant();

		public static string Kebab(Enum value)
		{
			var sb = new StringBuilder();
			foreach (char c in value.ToString())
			{
				if (char.IsUpper(c) && sb.Length > 0)
					sb.Append('-');
				sb.Append(char.ToLowerInvariant(c));
			}
			return sb.ToString();
		}

		public static T Parse<T>(string text, T fallback) where T : struct
		{
			T value;
			return text != null && Enum.TryParse(text.Replace("-", ""), true, out value) ? value : fallback;
		}
	}
}

namespace Matrix.Xmpp.Chatstates
{
	/// <summary>XEP-0085 chat states (None: no state element).</summary>
	public enum Chatstate { None, Active, Composing, Paused, Inactive, Gone }
}

namespace Matrix.Xmpp.Delay
{
	/// <summary>XEP-0203 delayed delivery: when the server stored a message.</summary>
	public class Delay
	{
		public Delay() { }
		public Delay(DateTime stamp, Jid from = null) { Stamp = stamp; From = from; }

		/// <summary>UTC time the message was first sent or stored.</summary>
		public DateTime Stamp { get; set; }
		public Jid From { get; set; }
		public string Text { get; set; }
	}
}

namespace Matrix.Xmpp.Base
{
	/// <summary>What message, presence and iq share: to, from, id and an error condition.</summary>
	public abstract class Stanza : XmppXElement
	{
		protected Stanza(string name) : base(XName.Get(name, Namespaces.Client)) { }
		protected Stanza(XElement other) : base(other) { }

		protected XName N(string local) => Name.Namespace + local;

		public Jid To
		{
			get { return Jid.FromEscaped(GetAttr("to")); }
			set { SetAttr("to", value?.ToEscapedString()); }
		}

		public Jid From
		{
			get { return Jid.FromEscaped(GetAttr("from")); }
			set { SetAttr("from", value?.ToEscapedString()); }
		}

		public string Id
		{
			get { return GetAttr("id"); }
			set { SetAttr("id", value); }
		}

		/// <summary>For type="error": the condition's element name (e.g. "service-unavailable"), else null.</summary>
		public string ErrorCondition =>
			Element(N("error"))?.Elements().FirstOrDefault(e => e.Name.NamespaceName == Namespaces.Stanzas && e.Name.LocalName != "text")?.Name.LocalName;
	}
}

namespace Matrix.Xmpp.Client
{
	using Matrix.Xmpp.Base;
	using Matrix.Xmpp.Chatstates;

	public class Message : Stanza
	{
		public Message() : base("message") { }
		public Message(XElement other) : base(other) { }

		public Message(Jid to, MessageType type, string body) : this()
		{
			To = to;
			Type = type;
			Body = body;
		}

		public MessageType Type
		{
			get { return XmlEnum.Parse(GetAttr("type"), MessageType.Normal); }
			set { SetAttr("type", value == MessageType.Normal ? null : XmlEnum.Lower(value)); }
		}

		public string Body
		{
			get { return (string)Element(N("body")); }
			set { SetElementValue(N("body"), value); }
		}

		/// <summary>XEP-0085 chat state of the message; setting replaces any other state.</summary>
		public Chatstate Chatstate
		{
			get
			{
				var e = Elements().FirstOrDefault(x => x.Name.NamespaceName == Namespaces.Chatstates);
				return e == null ? Chatstate.None : XmlEnum.Parse(e.Name.LocalName, Chatstate.None);
			}
			set
			{
				Elements().Where(x => x.Name.NamespaceName == Namespaces.Chatstates).Remove();
				if (value != Chatstate.None)
					Add(new XElement(XName.Get(XmlEnum.Lower(value), Namespaces.Chatstates)));
			}
		}

		/// <summary>XEP-0203 delay (set by the server on stored messages); null when the message was not delayed.</summary>
		public Matrix.Xmpp.Delay.Delay Delay
		{
			get
			{
				var e = Element(XName.Get("delay", Namespaces.Delay));
				if (e == null)
					return null;
				DateTime stamp;
				DateTime.TryParse((string)e.Attribute("stamp"), CultureInfo.InvariantCulture,
					DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out stamp);
				return new Matrix.Xmpp.Delay.Delay(stamp, Jid.FromEscaped((string)e.Attribute("from"))) { Text = e.Value == "" ? null : e.Value };
			}
			set
			{
				Elements(XName.Get("delay", Namespaces.Delay)).Remove();
				if (value != null)
					Add(new XElement(XName.Get("delay", Namespaces.Delay),
						new XAttribute("stamp", value.Stamp.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture)),
						value.From == null ? null : new XAttribute("from", value.From.ToEscapedString()),
						value.Text));
			}
		}

		/// <summary>XEP-0184: the sender asks for a delivery receipt (needs an <see cref="Stanza.Id"/>).</summary>
		public bool RequestReceipt
		{
			get { return Element(XName.Get("request", Namespaces.Receipts)) != null; }
			set
			{
				Elements(XName.Get("request", Namespaces.Receipts)).Remove();
				if (value)
					Add(new XElement(XName.Get("request", Namespaces.Receipts)));
			}
		}

		/// <summary>XEP-0184: the id of the message this one acknowledges; null when it is no receipt.</summary>
		public string ReceivedId
		{
			get { return (string)Element(XName.Get("received", Namespaces.Receipts))?.Attribute("id"); }
			set
			{
				Elements(XName.Get("received", Namespaces.Receipts)).Remove();
				if (value != null)
					Add(new XElement(XName.Get("received", Namespaces.Receipts), new XAttribute("id", value)));
			}
		}
	}

	public class Presence : Stanza
	{
		public Presence() : base("presence") { }
		public Presence(XElement other) : base(other) { }

		public Presence(Show show, string status, int priority = 0) : this()
		{
			Show = show;
			Status = status;
			Priority = priority;
		}

		public PresenceType Type
		{
			get { return XmlEnum.Parse(GetAttr("type"), PresenceType.Available); }
			set { SetAttr("type", value == PresenceType.Available ? null : XmlEnum.Lower(value)); }
		}

		public Show Show
		{
			get { return XmlEnum.Parse((string)Element(N("show")), Show.None); }
			set { SetElementValue(N("show"), value == Show.None ? null : XmlEnum.Lower(value)); }
		}

		public string Status
		{
			get { return (string)Element(N("status")); }
			set { SetElementValue(N("status"), value); }
		}

		public int Priority
		{
			get { int p; return int.TryParse((string)Element(N("priority")), out p) ? p : 0; }
			set { SetElementValue(N("priority"), value == 0 ? null : value.ToString(CultureInfo.InvariantCulture)); }
		}
	}

	public class Iq : Stanza
	{
		public Iq() : base("iq") { }
		public Iq(XElement other) : base(other) { }

		public Iq(IqType type, Jid to, XElement query) : this()
		{
			Type = type;
			To = to;
			Query = query;
		}

		public IqType Type
		{
			get { return XmlEnum.Parse(GetAttr("type"), IqType.Get); }
			set { SetAttr("type", XmlEnum.Lower(value)); }
		}

		/// <summary>The payload: the first child element other than &lt;error/&gt;.</summary>
		public XElement Query
		{
			get { return Elements().FirstOrDefault(e => e.Name.LocalName != "error"); }
			set
			{
				Elements().Where(e => e.Name.LocalName != "error").Remove();
				if (value != null)
					AddFirst(value);
			}
		}
	}
}

namespace Matrix.Xmpp.Roster
{
	public enum Subscription { None, To, From, Both, Remove }

	/// <summary>One contact of the roster (RFC 6121), as the server sent it.</summary>
	public class RosterItem
	{
		public Jid Jid { get; set; }
		public string Name { get; set; }
		public Subscription Subscription { get; set; }
		/// <summary>A subscription request to the contact is pending.</summary>
		public bool Ask { get; set; }
		public List<string> Groups { get; } = new List<string>();

		internal static RosterItem FromXml(XElement item)
		{
			var r = new RosterItem
			{
				Jid = Jid.FromEscaped((string)item.Attribute("jid")),
				Name = (string)item.Attribute("name"),
				Subscription = XmlEnum.Parse((string)item.Attribute("subscription"), Subscription.None),
				Ask = (string)item.Attribute("ask") == "subscribe",
			};
			r.Groups.AddRange(item.Elements(item.Name.Namespace + "group").Select(g => g.Value));
			return r;
		}
	}
}

namespace Matrix.Xmpp.Jingle
{
	/// <summary>XEP-0166 reason conditions of a session-terminate.</summary>
	public enum Condition
	{
		AlternativeSession, Busy, Cancel, ConnectivityError, Decline, Expired, FailedApplication, FailedTransport,
		GeneralError, Gone, IncompatibleParameters, MediaError, SecurityError, Success, Timeout,
		UnsupportedApplications, UnsupportedTransports
	}

	public enum JingleAction { SessionInitiate, SessionAccept, SessionInfo, SessionTerminate }

	/// <summary>The &lt;jingle xmlns='urn:xmpp:jingle:1'/&gt; payload of an iq (plain: an audio content, no transport).</summary>
	public class Jingle : XmppXElement
	{
		public Jingle() : base(XName.Get("jingle", Namespaces.Jingle)) { }
		public Jingle(XElement other) : base(other) { }

		public JingleAction Action
		{
			get { return XmlEnum.Parse(GetAttr("action"), JingleAction.SessionInfo); }
			set { SetAttr("action", XmlEnum.Kebab(value)); }
		}

		public string Sid
		{
			get { return GetAttr("sid"); }
			set { SetAttr("sid", value); }
		}

		public Jid Initiator
		{
			get { return Jid.FromEscaped(GetAttr("initiator")); }
			set { SetAttr("initiator", value?.ToEscapedString()); }
		}

		XElement ReasonElement => Element(XName.Get("reason", Namespaces.Jingle));

		/// <summary>The reason of a session-terminate; null when there is none.</summary>
		public Condition? Reason
		{
			get
			{
				var c = ReasonElement?.Elements().FirstOrDefault(e => e.Name.LocalName != "text");
				return c == null ? (Condition?)null : XmlEnum.Parse(c.Name.LocalName, Condition.GeneralError);
			}
		}

		public string ReasonText => (string)ReasonElement?.Element(XName.Get("text", Namespaces.Jingle));

		public void SetReason(Condition condition, string text)
		{
			Elements(XName.Get("reason", Namespaces.Jingle)).Remove();
			Add(new XElement(XName.Get("reason", Namespaces.Jingle),
				new XElement(XName.Get(XmlEnum.Kebab(condition), Namespaces.Jingle)),
				text == null ? null : new XElement(XName.Get("text", Namespaces.Jingle), text)));
		}
	}
}
