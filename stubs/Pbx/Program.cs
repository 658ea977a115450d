// Stand-in for the IAX PBX (Asterisk) the app calls through: a small line protocol on TCP, not IAX2.
// Client to PBX:  REGISTER user password | UNREGISTER | CALL id from password to [name...]
//                 RINGING id | ANSWER id | BUSY id | REJECT id cause | HANGUP id cause
// PBX to client:  REGISTERED user | REJECTED user | UNREGISTERED | INCOMING id from [name...]
//                 RINGING id | ANSWER id | BUSY id | REJECT id cause | HANGUP id cause | ERROR text
using System.Net;
using System.Net.Sockets;
using System.Text.Json;

var endpoint = Environment.GetEnvironmentVariable("TORBENIX_PBX") ?? "127.0.0.1:4569";
var run = Environment.GetEnvironmentVariable("TORBENIX_RUN") ?? Path.GetFullPath(".data/run");
var pbx = new Pbx(Path.Combine(run, "pbx", "users.json"));
var listener = new TcpListener(IPEndPoint.Parse(endpoint));
listener.Start();
Console.WriteLine($"pbx: listening on {endpoint}");
while (true)
{
	var tcp = await listener.AcceptTcpClientAsync();
	_ = Task.Run(() => pbx.Serve(tcp));
}

class Peer
{
	public string User;
	public StreamWriter Out;

	public void Send(string line)
	{
		lock (this)
		{
			try { Out.WriteLine(line); } catch (IOException) { } catch (ObjectDisposedException) { }
		}
	}
}

class Call
{
	public string Id;
	public Peer Caller, Callee;

	public Peer Other(Peer p) => p == Caller ? Callee : p == Callee ? Caller : null;
}

class Pbx
{
	// Causes the PBX gives itself (Q.931 numbers, as the app's CauseCodeType).
	const int CauseSubscriberAbsent = 20, CauseCallRejected = 21, CauseNetworkOutOfOrder = 38;

	readonly object gate = new object();
	readonly string usersFile;
	readonly Dictionary<string, string> passwords;
	readonly Dictionary<string, Peer> registered = new Dictionary<string, Peer>();
	readonly Dictionary<string, Call> calls = new Dictionary<string, Call>();

	public Pbx(string usersFile)
	{
		this.usersFile = usersFile;
		Directory.CreateDirectory(Path.GetDirectoryName(usersFile));
		passwords = File.Exists(usersFile)
			? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(usersFile))
			: new Dictionary<string, string>();
	}

	public async Task Serve(TcpClient tcp)
	{
		var stream = tcp.GetStream();
		var peer = new Peer { Out = new StreamWriter(stream) { AutoFlush = true, NewLine = "\n" } };
		var reader = new StreamReader(stream);
		try
		{
			string line;
			while ((line = await reader.ReadLineAsync()) != null)
			{
				if (line.Length > 0)
				{
					lock (gate) Handle(peer, line.Split(' ', 6));
				}
			}
		}
		catch (IOException) { }
		finally
		{
			lock (gate) Drop(peer);
			tcp.Dispose();
		}
	}

	// First registration of a name sets its password; later ones must give the same.
	bool Authenticate(string user, string password)
	{
		if (passwords.TryGetValue(user, out var known))
			return known == password;
		passwords[user] = password;
		File.WriteAllText(usersFile, JsonSerializer.Serialize(passwords));
		return true;
	}

	void Handle(Peer peer, string[] a)
	{
		Console.WriteLine($"pbx: {peer.User ?? "?"} > {(a[0] == "REGISTER" || a[0] == "CALL" ? a[0] + " " + a[1] : string.Join(' ', a))}");
		Call call = a.Length > 1 && a[0] != "REGISTER" && calls.TryGetValue(a[1], out var c) && c.Other(peer) != null ? c : null;
		switch (a[0])
		{
			case "REGISTER" when a.Length >= 3:
				if (!Authenticate(a[1], a[2]))
				{
					peer.Send("REJECTED " + a[1]);
					break;
				}
				if (peer.User != null && registered.GetValueOrDefault(peer.User) == peer)
					registered.Remove(peer.User);
				peer.User = a[1];
				registered[a[1]] = peer;
				peer.Send("REGISTERED " + a[1]);
				break;
			case "UNREGISTER":
				if (peer.User != null && registered.GetValueOrDefault(peer.User) == peer)
					registered.Remove(peer.User);
				peer.Send("UNREGISTERED");
				break;
			case "CALL" when a.Length >= 5:
				if (calls.ContainsKey(a[1]) || !Authenticate(a[2], a[3]))
				{
					peer.Send($"HANGUP {a[1]} {CauseCallRejected}");
					break;
				}
				if (!registered.TryGetValue(a[4], out var callee))
				{
					peer.Send($"HANGUP {a[1]} {CauseSubscriberAbsent}");
					break;
				}
				calls[a[1]] = new Call { Id = a[1], Caller = peer, Callee = callee };
				callee.Send($"INCOMING {a[1]} {a[2]} {(a.Length > 5 ? a[5] : a[2])}");
				break;
			case "RINGING" when call != null && peer == call.Callee:
			case "ANSWER" when call != null && peer == call.Callee:
				call.Caller.Send($"{a[0]} {call.Id}");
				break;
			case "BUSY" when call != null && peer == call.Callee:
				calls.Remove(call.Id);
				call.Caller.Send("BUSY " + call.Id);
				break;
			case "REJECT" when call != null && a.Length >= 3:
			case "HANGUP" when call != null && a.Length >= 3:
				calls.Remove(call.Id);
				call.Other(peer).Send($"{a[0]} {call.Id} {a[2]}");
				break;
			default:
				peer.Send("ERROR " + a[0]);
				break;
		}
	}

	// A peer gone from the network: its registration ends and the other side of its calls is hung up.
	void Drop(Peer peer)
	{
		if (peer.User != null && registered.GetValueOrDefault(peer.User) == peer)
			registered.Remove(peer.User);
		foreach (var call in calls.Values.Where(c => c.Other(peer) != null).ToList())
		{
			calls.Remove(call.Id);
			call.Other(peer).Send($"HANGUP {call.Id} {CauseNetworkOutOfOrder}");
		}
		Console.WriteLine($"pbx: {peer.User ?? "?"} disconnected");
	}
}
