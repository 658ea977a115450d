// Stand-in for the MatriX XMPP library: Matrix.Xmpp.Client.XmppClient, a small real XMPP client over TCP (no TLS, SASL PLAIN).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using Matrix.Xml;
using Matrix.Xmpp.Jingle;
using Matrix.Xmpp.Roster;

namespace Matrix.Xmpp.Client
{
	public class MessageEventArgs : EventArgs
	{
		public MessageEventArgs(Message message) { Message = message; }
		public Message Message { get; }
	}

	public class PresenceEventArgs : EventArgs
	{
		public PresenceEventArgs(Presence presence) { Presence = presence; }
		public Presence Presence { get; }
	}

	public class IqEventArgs : EventArgs
	{
		public IqEventArgs(Iq iq) { Iq = iq; }
		public Iq Iq { get; }
		/// <summary>Set by a handler that answered a get/set iq; otherwise the client answers it with an error.</summary>
		public bool Handled { get; set; }
	}

	public class RosterEventArgs : EventArgs
	{
		public RosterEventArgs(RosterItem item) { RosterItem = item; }
		public RosterItem RosterItem { get; }
	}

	public class ExceptionEventArgs : EventArgs
	{
		public ExceptionEventArgs(Exception ex) { Exception = ex; }
		public Exception Exception { get; }
	}

	/// <summary>Answer to a XEP-0012 last-activity query.</summary>
	public class LastActivityEventArgs : EventArgs
	{
		public Jid Jid { get; set; }
		/// <summary>Seconds since the user went offline (0 while online, or when the server never saw the user leave); -1 on error.</summary>
		public int Seconds { get; set; }
		/// <summary>The status text of the user's last unavailable presence.</summary>
		public string Status { get; set; }
		/// <summary>The error condition (e.g. "forbidden", "item-not-found") or null.</summary>
		public string Error { get; set; }
	}

	/// <summary>A Jingle (XEP-0166) iq received: session-initiate, session-terminate, ...</summary>
	public class JingleEventArgs : EventArgs
	{
		public JingleEventArgs(Jid from, Matrix.Xmpp.Jingle.Jingle jingle) { From = from; Jingle = jingle; }
		public Jid From { get; }
		public Matrix.Xmpp.Jingle.Jingle Jingle { get; }
	}

	/// <summary>
	/// An XMPP client: set Username (the plain user name; escaped per XEP-0106 on the wire), Password, XmppDomain,
	/// Hostname/Port (where to connect; Hostname defaults to XmppDomain) and Resource, then Open(). Open returns at once;
	/// connecting, SASL PLAIN, bind and session run on the client's reader thread, which then raises OnLogin, requests
	/// the roster (OnRosterStart/OnRosterItem/OnRosterEnd) and sends the initial presence. All events are raised on that
	/// thread. A failure raises OnError (or OnAuthError), then OnClose.
	/// </summary>
	public class XmppClient
	{
		readonly object sendLock = new object();
		readonly Dictionary<string, Action<Iq>> pendingIqs = new Dictionary<string, Action<Iq>>();
		TcpClient tcp;
		Stream stream;
		XmlReader reader;
		Thread thread;
		volatile bool closing;
		int closeRaised;
		static int idCounter;

		public string Username { get; set; }
		public string Password { get; set; }
		public string XmppDomain { get; set; }
		/// <summary>Host name or address to connect to; null means XmppDomain.</summary>
		public string Hostname { get; set; }
		public int Port { get; set; } = 5222;
		/// <summary>The resource to bind; null lets the server choose.</summary>
		public string Resource { get; set; }
		/// <summary>Initial presence sent after the roster: show, status and priority.</summary>
		public Show Show { get; set; }
		public string Status { get; set; }
		public int Priority { get; set; }
		/// <summary>Request the roster after login (default true).</summary>
		public bool AutoRoster { get; set; } = true;
		/// <summary>Send the initial presence after the roster (default true; the server delivers stored messages after it).</summary>
		public bool AutoPresence { get; set; } = true;
		/// <summary>Answer XEP-0184 receipt requests with &lt;received/&gt; (default true).</summary>
		public bool AutoReplyReceipts { get; set; } = true;

		/// <summary>The bound full JID after login, else null.</summary>
		public Jid Jid { get; private set; }
		/// <summary>True from OnLogin until the stream closes.</summary>
		public bool StreamActive { get; private set; }

		public event EventHandler<EventArgs> OnLogin;
		public event EventHandler<EventArgs> OnAuthError;
		public event EventHandler<ExceptionEventArgs> OnError;
		public event EventHandler<EventArgs> OnClose;
		public event EventHandler<EventArgs> OnRosterStart;
		public event EventHandler<RosterEventArgs> OnRosterItem;
		public event EventHandler<EventArgs> OnRosterEnd;
		public event EventHandler<MessageEventArgs> OnMessage;
		public event EventHandler<PresenceEventArgs> OnPresence;
		/// <summary>Iqs no callback or built-in handler took (get/set from others; results without a callback).</summary>
		public event EventHandler<IqEventArgs> OnIq;
		public event EventHandler<JingleEventArgs> OnJingle;

		public static string NewId() => "mx" + Interlocked.Increment(ref idCounter).ToString() + "-" + Guid.NewGuid().ToString("N").Substring(0, 8);

		#region open / close

		public void Open()
		{
			if (thread != null && thread.IsAlive && closing)
				thread.Join(2000);
			if (thread != null && thread.IsAlive)
				throw new InvalidOperationException("already open");
			if (string.IsNullOrEmpty(Username) || string.IsNullOrEmpty(XmppDomain))
				throw new InvalidOperationException("Username and XmppDomain are required");
			closing = false;
			closeRaised = 0;
			Jid = null;
			thread = new Thread(Run) { IsBackground = true, Name = "xmpp " + Username };
			thread.Start();
		}

		/// <summary>Ends the stream and the connection; OnClose follows on the reader thread.</summary>
		public void Close()
		{
			closing = true;
			try
			{
				if (stream != null)
					SendRaw("</stream:stream>");
			}
			catch (Exception) { }
			try { tcp?.Close(); } catch (Exception) { }
			if (thread == null || !thread.IsAlive)
				RaiseClose();
		}

		void Run()
		{
			var myTcp = new TcpClient();
			try
			{
				tcp = myTcp;
				myTcp.NoDelay = true;
				myTcp.Connect(Hostname ?? XmppDomain, Port);
				stream = myTcp.GetStream();
				if (closing)
					return;
				if (!Login())
					return;
				while (true)
				{
					var e = ReadElement();
					if (e == null)
						break;
					Dispatch(e);
				}
			}
			catch (Exception ex)
			{
				if (!closing)
					Raise(OnError, new ExceptionEventArgs(ex));
			}
			finally
			{
				StreamActive = false;
				try { myTcp.Close(); } catch (Exception) { }
				if (tcp == myTcp)
				{
					tcp = null;
					stream = null;
				}
				lock (pendingIqs)
					pendingIqs.Clear();
				RaiseClose();
			}
		}

		void RaiseClose()
		{
			if (Interlocked.Exchange(ref closeRaised, 1) == 0)
				Raise(OnClose, EventArgs.Empty);
		}

		#endregion

		#region stream and login

		string EscapedUser => Jid.EscapeNode(Username);

		XElement OpenStream()
		{
			SendRaw("<?xml version='1.0'?><stream:stream to='" + SecurityElement(XmppDomain) + "' xmlns='jabber:client' "
				+ "xmlns:stream='http://etherx.jabber.org/streams' version='1.0'>");
			reader = XmlReader.Create(stream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, CloseInput = false });
			reader.MoveToContent();
			if (reader.LocalName != "stream" || reader.NamespaceURI != Namespaces.Stream)
				throw new IOException("not an XMPP stream: " + reader.Name);
			var features = ReadElement();
			if (features == null || features.Name != XName.Get("features", Namespaces.Stream))
				throw new IOException("no stream features");
			return features;
		}

		static string SecurityElement(string s) => System.Security.SecurityElement.Escape(s);

		bool Login()
		{
			var features = OpenStream();
			var mechs = features.Element(XName.Get("mechanisms", Namespaces.Sasl));
			if (mechs == null || !mechs.Elements().Any(m => m.Value == "PLAIN"))
				throw new IOException("the server offers no SASL PLAIN");
			string auth = Convert.ToBase64String(Encoding.UTF8.GetBytes("\0" + EscapedUser + "\0" + (Password ?? "")));
			SendRaw("<auth xmlns='" + Namespaces.Sasl + "' mechanism='PLAIN'>" + auth + "</auth>");
			var answer = ReadElement();
			if (answer == null || answer.Name != XName.Get("success", Namespaces.Sasl))
			{
				closing = true;
				Raise(OnAuthError, EventArgs.Empty);
				return false;
			}

			features = OpenStream();
			var bind = new Iq(IqType.Set, null, new XElement(XName.Get("bind", Namespaces.Bind),
				Resource == null ? null : new XElement(XName.Get("resource", Namespaces.Bind), Resource)));
			var bound = Request(bind);
			string jid = (string)bound.Query?.Element(XName.Get("jid", Namespaces.Bind));
			if (bound.Type != IqType.Result || jid == null)
				throw new IOException("resource binding failed: " + bound.ErrorCondition);
			Jid = Jid.FromEscaped(jid);

			var session = features.Element(XName.Get("session", Namespaces.Session));
			if (session != null && session.Element(XName.Get("optional", Namespaces.Session)) == null)
			{
				var s = Request(new Iq(IqType.Set, null, new XElement(XName.Get("session", Namespaces.Session))));
				if (s.Type != IqType.Result)
					throw new IOException("session failed: " + s.ErrorCondition);
			}

			StreamActive = true;
			Raise(OnLogin, EventArgs.Empty);
			if (AutoRoster)
				RequestRoster();
			else if (AutoPresence)
				SendPresence(Show, Status, Priority);
			return true;
		}

		/// <summary>During login only: sends an iq and reads until its answer.</summary>
		Iq Request(Iq iq)
		{
			iq.Id = NewId();
			Send(iq);
			while (true)
			{
				var e = ReadElement();
				if (e == null)
					throw new IOException("stream closed during login");
				if (e.Name.LocalName == "iq" && (string)e.Attribute("id") == iq.Id)
					return new Iq(e);
				Dispatch(e);
			}
		}

		/// <summary>The next top-level element of the stream, or null at its end. The reader is left on the element's
		/// end, so no byte past it is awaited before the element is handled.</summary>
		XElement ReadElement()
		{
			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.Element)
				{
					XElement e;
					using (var sub = reader.ReadSubtree())
						e = XElement.Load(sub);
					if (e.Name == XName.Get("error", Namespaces.Stream))
						throw new IOException("stream error: " + string.Join(" ", e.Elements().Select(x => x.Name.LocalName == "text" ? x.Value : x.Name.LocalName)));
					return e;
				}
				if (reader.NodeType == XmlNodeType.EndElement)
					return null;
			}
			return null;
		}

		#endregion

		#region incoming

		void Dispatch(XElement e)
		{
			var stanza = XmppXElement.Wrap(e);
			var message = stanza as Message;
			if (message != null)
			{
				if (AutoReplyReceipts && message.RequestReceipt && message.Id != null && message.From != null && message.Type != MessageType.Error)
				{
					var receipt = new Message { To = message.From, Id = NewId(), ReceivedId = message.Id };
					TrySend(receipt);
				}
				Raise(OnMessage, new MessageEventArgs(message));
				return;
			}
			var presence = stanza as Presence;
			if (presence != null)
			{
				Raise(OnPresence, new PresenceEventArgs(presence));
				return;
			}
			var iq = stanza as Iq;
			if (iq != null)
				DispatchIq(iq);
		}

		void DispatchIq(Iq iq)
		{
			if (iq.Type == IqType.Result || iq.Type == IqType.Error)
			{
				Action<Iq> callback = null;
				lock (pendingIqs)
				{
					if (iq.Id != null && pendingIqs.TryGetValue(iq.Id, out callback))
						pendingIqs.Remove(iq.Id);
				}
				if (callback != null)
					Raise(() => callback(iq));
				else
					Raise(OnIq, new IqEventArgs(iq));
				return;
			}

			var query = iq.Query;
			if (query != null && query.Name == XName.Get("query", Namespaces.Roster) && iq.Type == IqType.Set
				&& (iq.From == null || iq.From.BareEquals(Jid) || iq.From.ToString() == Jid.Server))
			{
				TrySend(Reply(iq));
				foreach (var item in query.Elements(XName.Get("item", Namespaces.Roster)))
					Raise(OnRosterItem, new RosterEventArgs(RosterItem.FromXml(item)));
				return;
			}
			if (query != null && query.Name == XName.Get("ping", Namespaces.Ping))
			{
				TrySend(Reply(iq));
				return;
			}
			if (query != null && query.Name == XName.Get("jingle", Namespaces.Jingle) && iq.Type == IqType.Set)
			{
				TrySend(Reply(iq));
				Raise(OnJingle, new JingleEventArgs(iq.From, new Matrix.Xmpp.Jingle.Jingle(query)));
				return;
			}
			var args = new IqEventArgs(iq);
			Raise(OnIq, args);
			if (!args.Handled)
			{
				var error = Reply(iq);
				error.Type = IqType.Error;
				error.Add(new XElement(XName.Get("error", Namespaces.Client), new XAttribute("type", "cancel"),
					new XElement(XName.Get("service-unavailable", Namespaces.Stanzas))));
				TrySend(error);
			}
		}

		/// <summary>An empty result to an incoming iq.</summary>
		public static Iq Reply(Iq iq) => new Iq { Type = IqType.Result, Id = iq.Id, To = iq.From };

		void Raise<T>(EventHandler<T> handler, T args) where T : EventArgs
		{
			if (handler != null)
				Raise(() => handler(this, args));
		}

		/// <summary>A handler's exception is reported through OnError; it does not end the connection.</summary>
		void Raise(Action action)
		{
			try
			{
				action();
			}
			catch (Exception ex)
			{
				try { OnError?.Invoke(this, new ExceptionEventArgs(ex)); } catch (Exception) { }
			}
		}

		#endregion

		#region outgoing

		/// <summary>Sends a stanza (message, presence, iq or any element). Throws when the client is not connected.</summary>
		public void Send(XmppXElement element) => SendRaw(element.ToString());

		void TrySend(XmppXElement element)
		{
			try { Send(element); } catch (Exception) { }
		}

		void SendRaw(string xml)
		{
			var s = stream;
			if (s == null)
				throw new InvalidOperationException("not connected");
			var bytes = Encoding.UTF8.GetBytes(xml);
			lock (sendLock)
			{
				s.Write(bytes, 0, bytes.Length);
				s.Flush();
			}
		}

		/// <summary>Sends an iq (an id is set when missing); <paramref name="onAnswer"/> gets its result or error on the reader thread.</summary>
		public void SendIq(Iq iq, Action<Iq> onAnswer)
		{
			if (iq.Id == null)
				iq.Id = NewId();
			if (onAnswer != null)
				lock (pendingIqs)
					pendingIqs[iq.Id] = onAnswer;
			try
			{
				Send(iq);
			}
			catch
			{
				lock (pendingIqs)
					pendingIqs.Remove(iq.Id);
				throw;
			}
		}

		/// <summary>Asks the server for the roster: OnRosterStart, OnRosterItem for each contact, OnRosterEnd; then, with
		/// AutoPresence, the initial presence.</summary>
		public void RequestRoster()
		{
			SendIq(new Iq(IqType.Get, null, new XElement(XName.Get("query", Namespaces.Roster))), answer =>
			{
				Raise(OnRosterStart, EventArgs.Empty);
				var query = answer.Query;
				if (answer.Type == IqType.Result && query != null)
					foreach (var item in query.Elements(XName.Get("item", Namespaces.Roster)))
						Raise(OnRosterItem, new RosterEventArgs(RosterItem.FromXml(item)));
				Raise(OnRosterEnd, EventArgs.Empty);
				if (AutoPresence)
					SendPresence(Show, Status, Priority);
			});
		}

		/// <summary>Broadcasts the own availability (show None = plain available).</summary>
		public void SendPresence(Show show, string status, int priority)
		{
			Show = show;
			Status = status;
			Priority = priority;
			Send(new Presence(show, status, priority));
		}

		/// <summary>A chat message; <paramref name="id"/> may be null (one is made). Returns the message sent.</summary>
		public Message SendMessage(Jid to, string body, string id = null)
		{
			var message = new Message(to, MessageType.Chat, body) { Id = id ?? NewId(), RequestReceipt = true };
			Send(message);
			return message;
		}

		/// <summary>XEP-0012 last activity of a contact (bare JID): the answer comes on the reader thread.</summary>
		public void RequestLastActivity(Jid jid, Action<LastActivityEventArgs> onAnswer)
		{
			SendIq(new Iq(IqType.Get, jid, new XElement(XName.Get("query", Namespaces.Last))), answer =>
			{
				var args = new LastActivityEventArgs { Jid = jid, Seconds = -1 };
				var query = answer.Query;
				int seconds;
				if (answer.Type == IqType.Result && query != null && int.TryParse((string)query.Attribute("seconds"), out seconds))
				{
					args.Seconds = seconds;
					args.Status = query.Value == "" ? null : query.Value;
				}
				else
					args.Error = answer.ErrorCondition ?? "bad-request";
				onAnswer(args);
			});
		}

		/// <summary>XEP-0166 session-initiate (audio) to a full JID; returns the session id. <paramref name="onAnswer"/>
		/// gets the iq result, or an error such as service-unavailable when the resource is offline.</summary>
		public string InitiateJingleSession(Jid to, Action<Iq> onAnswer = null)
		{
			var jingle = new Matrix.Xmpp.Jingle.Jingle { Action = JingleAction.SessionInitiate, Sid = NewId(), Initiator = Jid };
			jingle.Add(new XElement(XName.Get("content", Namespaces.Jingle), new XAttribute("creator", "initiator"), new XAttribute("name", "voice"),
				new XElement(XName.Get("description", "urn:xmpp:jingle:apps:rtp:1"), new XAttribute("media", "audio"))));
			SendIq(new Iq(IqType.Set, to, jingle), onAnswer);
			return jingle.Sid;
		}

		/// <summary>XEP-0166 session-terminate with a reason (a call reject is Decline/Busy/Cancel with a text).</summary>
		public void TerminateJingleSession(Jid to, string sid, Condition reason, string text, Action<Iq> onAnswer = null)
		{
			var jingle = new Matrix.Xmpp.Jingle.Jingle { Action = JingleAction.SessionTerminate, Sid = sid ?? NewId() };
			jingle.SetReason(reason, text);
			SendIq(new Iq(IqType.Set, to, jingle), onAnswer);
		}

		#endregion
	}
}
