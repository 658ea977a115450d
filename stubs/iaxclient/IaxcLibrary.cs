// Stand-in for libiaxclient (the native IAX2 client behind IIAXFunctions): calls go through the PBX stand-in's line protocol (stubs/Pbx), no audio.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace RALMERIO.TelephonyEx.Voip.IAX
{
	public class IaxcLibrary : IIAXFunctions
	{
		class Session
		{
			public string Id, Remote, RemoteName;
			public bool Outgoing, Ringing, Answered;
		}

		const int CauseUserBusy = 17, CauseNoAnswer = 19;
		readonly object gate = new object();
		readonly BlockingCollection<iaxc_event> queue = new BlockingCollection<iaxc_event>();
		Session[] calls = new Session[0];
		int selected = -1, registrations, sounds, muted, preferred, allowed, cipher;
		string user, callerName, callerNumber, playing;
		TcpClient tcp;
		StreamWriter writer;
		Thread processing;
		iaxc_event_callback_t callback;
		CancellationTokenSource stop = new CancellationTokenSource();
		bool registered;

		public event OnIAXEventDelegate EventReceived;

		#region configuration
		public int Initialize(int calls, int sampRate, int bufferSize)
		{
			if (calls < 1) return -1;
			lock (gate) this.calls = new Session[calls];
			return 0;
		}

		public void Shutdown()
		{
			_ = Stop_processing_thread;
			lock (gate)
			{
				tcp?.Dispose();
				tcp = null;
				calls = new Session[calls.Length];
				selected = -1;
			}
		}

		/// <summary>
		/// Formats are only stored and nothing is negotiated; the preferred one is merely reported
		/// as the format of an answered call.
		/// </summary>
		public void Set_formats(int preferred, int allowed)
		{
			this.preferred = preferred;
			this.allowed = allowed;
		}

		public void Callerid(string name, string number)
		{
			callerName = name;
			callerNumber = number;
		}

		public int Set_cipher_type(int type) { cipher = type; return 0; }
		/// <summary>
		/// Silence threshold, test mode and IAX debug settings are ignored here, whereas
		/// libiaxclient acts on them.
		/// </summary>
		public void Silence_threshold(double thr) { }
		public void Test_mode(bool tm) { }
		public void Debug_iax_set(bool debug) { }
		public int Filepath(string fpath) => 0;
		public int SetAudioPlayer(int type) => 0;
		/// <summary>
		/// The buffer comes back untouched, while libiaxclient first writes its version string into
		/// it.
		/// </summary>
		public IntPtr Version(IntPtr version) => version;
		public void Free_event(IntPtr e) { }

		// No audio devices on this machine.
		public int Audio_devices_get(ref IntPtr devs, ref int nDevs, ref int input, ref int output, ref int ring)
		{
			devs = IntPtr.Zero;
			nDevs = 0;
			return 0;
		}

		/// <summary>
		/// This always fails here, while libiaxclient switches to the given devices.
		/// </summary>
		public int Audio_devices_set(int input, int output, int ring) => -1;

		// The cipher of the modified library is not stood in for.
		public int Encrypt_text(byte[] imsg, byte[] omsg, int inlen, byte[] salt) => -1;
		public int Decrypt_text(byte[] imsg, byte[] omsg, int inlen, byte[] salt) => -1;
		public string ReadBytes(string resourceName, int repeat) => resourceName;
		#endregion

		#region events
		public void Event_callback(iaxc_event_callback_t func) => callback = func;

		public int Callback(iaxc_event e)
		{
			int handled = callback != null ? callback(e) : 0;
			EventReceived?.Invoke(e);
			return handled;
		}

		public int Start_processing_thread
		{
			get
			{
				lock (gate)
				{
					if (processing != null) return -1;
					processing = new Thread(() =>
					{
						try
						{
							foreach (var e in queue.GetConsumingEnumerable(stop.Token))
								Callback(e);
						}
						catch (OperationCanceledException) { }
					}) { IsBackground = true, Name = "iaxc processing" };
					processing.Start();
					return 0;
				}
			}
		}
		public int Stop_processing_thread
		{
			get
			{
				Thread t;
				lock (gate)
				{
					t = processing;
					processing = null;
					if (t == null) return -1;
					stop.Cancel();
					stop = new CancellationTokenSource();
				}
				if (t != Thread.CurrentThread) t.Join();
				return 0;
			}
		}

		unsafe static void Put(byte* dst, string s)
		{
			var b = Encoding.UTF8.GetBytes(s ?? string.Empty);
			int n = Math.Min(b.Length, 255);
			for (int i = 0; i < n; i++) dst[i] = b[i];
			dst[n] = 0;
		}

		unsafe void Text(int callNo, string message, TextType type = TextType.ttIAXC_TEXT_TYPE_STATUS)
		{
			var e = new iaxc_event();
			e.type = EventType.etIAXC_EVENT_TEXT;
			e.text.type = (int)type;
			e.text.callNo = callNo;
			Put(&e.text.message.FixedElementField, message);
			queue.Add(e);
		}

		unsafe void State(int callNo)
		{
			var c = calls[callNo];
			var e = new iaxc_event();
			e.type = EventType.etIAXC_EVENT_STATE;
			e.call.callNo = callNo;
			if (c != null)
			{
				var s = CallState.csIAXC_CALL_STATE_ACTIVE;
				if (c.Outgoing) s |= CallState.csIAXC_CALL_STATE_OUTGOING;
				if (c.Ringing && !c.Answered) s |= CallState.csIAXC_CALL_STATE_RINGING;
				if (c.Answered) s |= CallState.csIAXC_CALL_STATE_COMPLETE;
				if (callNo == selected) s |= CallState.csIAXC_CALL_STATE_SELECTED;
				e.call.state = (int)s;
				e.call.format = c.Answered ? preferred : 0;
				Put(&e.call.remote.FixedElementField, c.Remote);
				Put(&e.call.remote_name.FixedElementField, c.RemoteName);
				Put(&e.call.local.FixedElementField, user);
			}
			queue.Add(e);
		}

		void Registration(int id, RegistrationEvent reply)
		{
			var e = new iaxc_event();
			e.type = EventType.etIAXC_EVENT_REGISTRATION;
			e.reg.id = id;
			e.reg.reply = (int)reply;
			queue.Add(e);
		}
		#endregion

		#region network
		bool Connect()
		{
			if (tcp != null) return true;
			try
			{
				// The PBX address comes from this environment variable or a loopback default. The
				// host passed to Register or written in a call number is never used to connect,
				// unlike libiaxclient, which speaks IAX2 to that host.
				var endpoint = IPEndPoint.Parse(Environment.GetEnvironmentVariable("TORBENIX_PBX") ?? "127.0.0.1:4569");
				var client = new TcpClient();
				client.Connect(endpoint);
				tcp = client;
				writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\n" };
				var reader = new StreamReader(client.GetStream());
				new Thread(() => Receive(client, reader)) { IsBackground = true, Name = "iaxc network" }.Start();
				return true;
			}
			catch (SocketException)
			{
				return false;
			}
		}

		void Send(string line)
		{
			try { writer?.WriteLine(line); } catch (IOException) { } catch (ObjectDisposedException) { }
		}

		void Receive(TcpClient client, StreamReader reader)
		{
			try
			{
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					lock (gate) Handle(line.Split(' ', 4));
				}
			}
			catch (IOException) { }
			catch (ObjectDisposedException) { }
			lock (gate)
			{
				if (tcp != client) return;
				tcp = null;
				for (int n = 0; n < calls.Length; n++)
				{
					if (calls[n] == null) continue;
					calls[n] = null;
					State(n);
					Text(n, string.Format("Call {0} timed out.", n));
				}
				if (registered) Registration(registrations, RegistrationEvent.reIAXC_REGISTRATION_REPLY_TIMEOUT);
			}
		}

		int Find(string id) => Array.FindIndex(calls, c => c != null && c.Id == id);

		void Handle(string[] a)
		{
			int n = a.Length > 1 ? Find(a[1]) : -1;
			switch (a[0])
			{
				case "REGISTERED":
					registered = true;
					Registration(registrations, RegistrationEvent.reIAXC_REGISTRATION_REPLY_ACK);
					break;
				case "REJECTED":
					registered = false;
					Registration(registrations, RegistrationEvent.reIAXC_REGISTRATION_REPLY_REJ);
					break;
				case "INCOMING" when a.Length >= 3:
					n = Array.IndexOf(calls, null);
					if (n < 0)
					{
						Send("BUSY " + a[1]);
						Text(-1, string.Format("-1 Incoming Call from {0},{1}", a[2], CauseUserBusy));
						break;
					}
					calls[n] = new Session { Id = a[1], Remote = a[2], RemoteName = a.Length > 3 ? a[3] : a[2], Ringing = true };
					if (selected < 0 || calls[selected] == null) selected = n;
					State(n);
					Text(n, "Call from " + a[2]);
					Send("RINGING " + a[1]);
					break;
				case "RINGING" when n >= 0:
					calls[n].Ringing = true;
					State(n);
					Text(n, string.Format("Call {0} ringing", n));
					break;
				case "ANSWER" when n >= 0:
					calls[n].Answered = true;
					State(n);
					Text(n, string.Format("Call {0} answered", n));
					break;
				case "BUSY" when n >= 0:
					calls[n] = null;
					State(n);
					Text(n, string.Format("Call {0} busy", n));
					break;
				case "REJECT" when n >= 0 && a.Length >= 3:
				case "HANGUP" when n >= 0 && a.Length >= 3:
					calls[n] = null;
					State(n);
					Text(n, "Call disconnected by remote," + a[2]);
					break;
			}
		}
		#endregion

		#region registration and calls
		public int Register(string user, string pass, string host)
		{
			lock (gate)
			{
				int id = ++registrations;
				this.user = user;
				if (!Connect())
					Registration(id, RegistrationEvent.reIAXC_REGISTRATION_REPLY_TIMEOUT);
				else
					Send(string.Format("REGISTER {0} {1}", user, pass));
				return id;
			}
		}

		public int Unregister(int id)
		{
			lock (gate)
			{
				if (id != registrations || tcp == null) return -1;
				registered = false;
				Send("UNREGISTER");
				return 0;
			}
		}

		// number is "user:password@host/extension", as IAXLine.MakeCall writes it.
		public void Call(string number)
		{
			var m = Regex.Match(number ?? string.Empty, @"^([^:/]+):([^@/]*)@([^/]*)/(\S+)$");
			lock (gate)
			{
				if (!m.Success)
				{
					Text(-1, "Invalid number " + number, TextType.ttIAXC_TEXT_TYPE_ERROR);
					return;
				}
				int n = Array.IndexOf(calls, null);
				if (n < 0)
				{
					Text(-1, "No free call appearance", TextType.ttIAXC_TEXT_TYPE_ERROR);
					return;
				}
				if (!Connect())
				{
					Text(-1, "Unable to reach " + m.Groups[3].Value, TextType.ttIAXC_TEXT_TYPE_ERROR);
					return;
				}
				string to = m.Groups[4].Value;
				calls[n] = new Session { Id = Guid.NewGuid().ToString("N"), Remote = to, RemoteName = to, Outgoing = true };
				selected = n;
				State(n);
				Send(string.Format("CALL {0} {1} {2} {3} {4}", calls[n].Id, m.Groups[1].Value, m.Groups[2].Value, to, callerName ?? callerNumber ?? m.Groups[1].Value));
			}
		}

		public int Select_call(int callNo)
		{
			lock (gate)
			{
				if (callNo < -1 || callNo >= calls.Length) return -1;
				int old = selected;
				selected = callNo;
				if (old >= 0 && old != callNo) State(old);
				if (callNo >= 0) State(callNo);
				return 0;
			}
		}

		public void Answer_call(int callNo)
		{
			lock (gate)
			{
				if (callNo < 0 || callNo >= calls.Length || calls[callNo] == null || calls[callNo].Outgoing || calls[callNo].Answered) return;
				calls[callNo].Answered = true;
				selected = callNo;
				Send("ANSWER " + calls[callNo].Id);
				State(callNo);
			}
		}

		// Drops the selected call: an unanswered incoming call is rejected, any other hung up.
		public void Dump_call(int causecode)
		{
			lock (gate) Drop(selected, causecode);
		}

		public void Dump_all_calls()
		{
			lock (gate)
			{
				for (int n = 0; n < calls.Length; n++) Drop(n, 16);
			}
		}

		void Drop(int n, int cause)
		{
			if (n < 0 || n >= calls.Length || calls[n] == null) return;
			var c = calls[n];
			calls[n] = null;
			Send(string.Format("{0} {1} {2}", !c.Outgoing && !c.Answered ? "REJECT" : "HANGUP", c.Id, cause));
			State(n);
			Text(n, string.Format("Hanging up call {0}", n));
			// an incoming call the app declines unanswered as missed (not a contact) is told back as a call that got no line
			if (!c.Outgoing && !c.Answered && cause == CauseNoAnswer)
				Text(-1, string.Format("-1 Incoming Call from {0},{1}", c.Remote, cause));
		}

		/// <summary>
		/// Mute is only stored, so with no audio nothing is silenced.
		/// </summary>
		public int Mute_mode(int enable)
		{
			muted = enable;
			return 0;
		}

		/// <summary>
		/// DTMF digits are dropped, unlike libiaxclient, which sends them on the selected call.
		/// </summary>
		public void Send_dtmf(byte digit) { }

		/// <summary>
		/// Transfers are refused with an error text instead of being sent as libiaxclient does.
		/// </summary>
		public void Blind_transfer_call(int callNo, string number)
		{
			Text(callNo, "Transfer is not supported", TextType.ttIAXC_TEXT_TYPE_ERROR);
		}

		/// <summary>
		/// Nothing is played: the file is only remembered and a new sound id is handed out.
		/// </summary>
		public int Play_sound(string file)
		{
			playing = file;
			return ++sounds;
		}

		public int Stop_sound()
		{
			playing = null;
			return 0;
		}
		#endregion
	}
}
