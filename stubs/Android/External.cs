// Stand-in for the other apps of the phone that the app's implicit intents reach: gallery and file pickers and the camera (answered by a file the user names), viewers and share targets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;

namespace Android.App
{
	public static partial class Host
	{
		static (Activity caller, int requestCode, Intent intent)? pendingRequest;
		static readonly List<string> opened = new List<string>();

		/// <summary>An intent with no class of the app: another app takes it. A request for a result waits for the user (Pick); others are recorded.</summary>
		static void StartExternal(Context from, Intent intent, int requestCode)
		{
			var caller = from as Activity;
			if (requestCode >= 0 && caller != null)
				pendingRequest = (caller, requestCode, intent);
			else
				lock (opened)
					opened.Add(intent.Action + " " + intent.Data + (intent.Type != null ? " (" + intent.Type + ")" : ""));
		}

		/// <summary>Answers the pending camera, gallery or file request with the file at path (the camera "takes" that picture).</summary>
		public static void Pick(string path)
		{
			path = Path.GetFullPath(path);
			if (!File.Exists(path))
				throw new ArgumentException("no file " + path);
			var request = pendingRequest ?? throw new InvalidOperationException("nothing is waiting for a file");
			pendingRequest = null;
			Intent data = null;
			var output = request.intent.GetParcelableExtra(Android.Provider.MediaStore.ExtraOutput) as Android.Net.Uri;
			if (output != null)
			{
				// the camera writes the picture where the app asked
				Directory.CreateDirectory(Path.GetDirectoryName(output.Path));
				File.Copy(path, output.Path, true);
			}
			else
			{
				var type = Android.Webkit.MimeTypeMap.Singleton.GetMimeTypeFromExtension(Path.GetExtension(path).TrimStart('.').ToLowerInvariant()) ?? "";
				var kind = type.StartsWith("image/") ? "images" : type.StartsWith("video/") ? "video" : type.StartsWith("audio/") ? "audio" : "files";
				data = new Intent();
				data.Data = AddMedia(kind, path);
			}
			OnMain(() =>
			{
				request.caller.DeliverResult(request.requestCode, Result.Ok, data);
				return 0;
			});
			WaitIdle();
		}

		/// <summary>The user leaves the other app without picking anything.</summary>
		static bool CancelRequest()
		{
			if (pendingRequest == null)
				return false;
			var request = pendingRequest.Value;
			pendingRequest = null;
			request.caller.DeliverResult(request.requestCode, Result.Canceled, null);
			return true;
		}

		static int openedShown;

		/// <summary>The pending request and the intents opened since the last screen, as lines of the screen.</summary>
		static string DescribeRequest()
		{
			var lines = new List<string>();
			if (pendingRequest != null)
				lines.Add("  waiting for a file: " + pendingRequest.Value.intent.Action + (pendingRequest.Value.intent.Type != null ? " (" + pendingRequest.Value.intent.Type + ")" : ""));
			lock (opened)
			{
				lines.AddRange(opened.Skip(openedShown).Select(o => "  opened: " + o));
				openedShown = opened.Count;
			}
			return lines.Count == 0 ? null : string.Join(System.Environment.NewLine, lines);
		}
	}
}
