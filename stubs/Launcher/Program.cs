// Stand-in for the phone's launcher and touch screen: starts the app with its data directory and reads a user's commands, one a line.
using System;
using System.IO;
using System.Reflection;
using Android.App;

namespace Launcher
{
	static class Program
	{
		const string Help = "commands: screen | tap ID | longtap ID | type ID TEXT | item ID N | longitem ID N | menu ID | dialog positive|negative|neutral|N | back | pick PATH | push KEY=VALUE ... | broadcast ACTION [KEY=VALUE ...] | notification N | start ACTIVITY [KEY=VALUE ...] | tab ID N | home | return | wait MS | quit";

		static System.Collections.Generic.Dictionary<string, string> Pairs(string[] pairs)
		{
			var d = new System.Collections.Generic.Dictionary<string, string>();
			foreach (var kv in pairs)
			{
				var i = kv.IndexOf('=');
				d[kv.Substring(0, i)] = kv.Substring(i + 1);
			}
			return d;
		}

		static int Main(string[] args)
		{
			var data = Path.Combine(Directory.GetCurrentDirectory(), ".data", "app");
			for (int i = 0; i < args.Length - 1; i++)
				if (args[i] == "--data")
					data = args[i + 1];
			Host.Start(Assembly.Load("TorbeNix.Droid"), data);
			Console.WriteLine("TorbeNix on the Android stand-in; data in " + Host.DataDir + ". " + Help);
			Console.Write(Host.Screen());
			string line;
			// Unlike a touch screen, input comes as text lines on standard input; the loop ends on
			// quit or at the end of input, and after each command it recognizes, even a failed
			// one, it prints the current screen again, while an unknown command prints only the
			// help.
			while ((line = Console.ReadLine()) != null)
			{
				line = line.Trim();
				if (line.Length == 0)
					continue;
				var parts = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
				var cmd = parts[0];
				var arg = parts.Length > 1 ? parts[1] : null;
				var rest = parts.Length > 2 ? parts[2] : "";
				try
				{
					switch (cmd)
					{
						case "quit":
							return 0;
						case "screen":
							break;
						case "tap":
							Host.Tap(arg);
							break;
						case "longtap":
							Host.LongTap(arg);
							break;
						case "type":
							Host.Type(arg, rest);
							break;
						case "item":
							Host.Item(arg, int.Parse(rest));
							break;
						case "longitem":
							Host.LongItem(arg, int.Parse(rest));
							break;
						case "menu":
							Host.Menu(arg);
							break;
						case "dialog":
							Host.Dialog(arg);
							break;
						case "back":
							Host.Back();
							break;
						case "pick":
							// the open barcode scanner, or the camera, gallery or file picker the app asked for
							if (ZXing.Mobile.MobileBarcodeScanner.Scanning != null)
								ZXing.Mobile.MobileBarcodeScanner.AnswerPick((arg + " " + rest).Trim());
							else
								Host.Pick((arg + " " + rest).Trim());
							Host.WaitIdle();
							break;
						case "push":
							Android.Gms.Gcm.GcmListenerService.Push(Pairs((arg + " " + rest).Split(' ', StringSplitOptions.RemoveEmptyEntries)));
							Host.WaitIdle();
							break;
						case "broadcast":
							Host.Broadcast(arg, Pairs(rest.Split(' ', StringSplitOptions.RemoveEmptyEntries)));
							Host.WaitIdle();
							break;
						case "notification":
							Host.TapNotification(int.Parse(arg));
							Host.WaitIdle();
							break;
						case "start":
							Host.Start(arg, rest.Split(' ', StringSplitOptions.RemoveEmptyEntries));
							break;
						case "tab":
							Host.Tab(arg, int.Parse(rest));
							break;
						case "home":
							Host.Home();
							break;
						case "return":
							Host.Return();
							break;
						case "wait":
							System.Threading.Thread.Sleep(int.Parse(arg));
							Host.WaitIdle();
							break;
						default:
							Console.WriteLine(Help);
							continue;
					}
				}
				catch (Exception e) when (e is ArgumentException || e is InvalidOperationException || e is FormatException)
				{
					Console.WriteLine("! " + e.Message);
				}
				Console.Write(Host.Screen());
			}
			return 0;
		}
	}
}
