// Stand-in for the MatriX XMPP library: Matrix.Xml.XmppXElement, the XElement every stanza is, and the namespaces used.
using System.Xml.Linq;
using Matrix.Xmpp.Client;

namespace Matrix.Xml
{
	public class XmppXElement : XElement
	{
		public XmppXElement(XName name) : base(name) { }
		public XmppXElement(XElement other) : base(other) { }

		/// <summary>Parses one XML element; message, presence and iq come back as <see cref="Message"/>,
		/// <see cref="Presence"/> and <see cref="Iq"/> (with or without the jabber:client namespace).</summary>
		public static XmppXElement LoadXml(string xml) => Wrap(XElement.Parse(xml));

		internal static XmppXElement Wrap(XElement e)
		{
			bool client = e.Name.NamespaceName == Namespaces.Client || e.Name.NamespaceName == "";
			if (client)
			{
				switch (e.Name.LocalName)
				{
					case "message": return new Message(e);
					case "presence": return new Presence(e);
					case "iq": return new Iq(e);
				}
			}
			return new XmppXElement(e);
		}

		public override string ToString() => ToString(SaveOptions.DisableFormatting | SaveOptions.OmitDuplicateNamespaces);

		protected string GetAttr(string name) => (string)Attribute(name);
		protected void SetAttr(string name, string value) => SetAttributeValue(name, value);
	}

	public static class Namespaces
	{
		public const string Client = "jabber:client";
		public const string Stream = "http://etherx.jabber.org/streams";
		public const string Sasl = "urn:ietf:params:xml:ns:xmpp-sasl";
		public const string Bind = "urn:ietf:params:xml:ns:xmpp-bind";
		public const string Session = "urn:ietf:params:xml:ns:xmpp-session";
		public const string Stanzas = "urn:ietf:params:xml:ns:xmpp-stanzas";
		public const string Roster = "jabber:iq:roster";
		public const string Last = "jabber:iq:last";
		public const string Ping = "urn:xmpp:ping";
		public const string Delay = "urn:xmpp:delay";
		public const string Receipts = "urn:xmpp:receipts";
		public const string Chatstates = "http://jabber.org/protocol/chatstates";
		public const string Jingle = "urn:xmpp:jingle:1";
	}
}
