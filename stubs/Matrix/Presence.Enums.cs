// Stand-in for the MatriX XMPP library (Matrix.Xmpp): the presence enums the app keeps on its contacts.
namespace Matrix.Xmpp
{
	public enum PresenceType { Available, Unavailable, Subscribe, Subscribed, Unsubscribe, Unsubscribed, Probe, Error }

	public enum Show { None, Away, Chat, Dnd, XA }
}
