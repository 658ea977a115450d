/*
 * Checks the user's own screens by driving the app through Host and reading results back from
 * views, toasts and SharedPrefs. Dashboard switches the PIN off first so the dashboard opens
 * directly. The PIN test switches it off again at its end. Views are read through Host.OnMain
 * because their text is taken on the main thread.
 */
using System;
using System.IO;
using System.Linq;
using Android.App;
using Android.Graphics;
using Android.Widget;
using TorbeNix.Droid;
using Xunit;

namespace TorbeNix.Tests
{
	/// <summary>The user's own screens: notes, status, PIN and profile picture.</summary>
	[Collection("app")]
	public class ProfileTests
	{
		static string Text(string id) => Host.OnMain(() => ((TextView)Host.Find(id)).Text);

		static void Dashboard()
		{
			SharedPrefs.IsPinEnabled = false;
			Host.Start("DashboardActivity", new string[0]);
		}

		[Fact]
		public void NoteKeepsItsTextAndItsNameIsUnique()
		{
			var name = "Note " + Guid.NewGuid().ToString("N").Substring(0, 6);
			Dashboard();
			Host.Item("header_tabs", 2);
			Host.Tap("add_note");
			Host.Type("noteName", name);
			Host.Type("Notes", "milk, eggs");
			Host.Menu("action_save");
			Assert.Equal("Saved Successfully!!", Host.Toasts.Last());

			// The new note is taken to be the last row of the notes list. Opening it must show its
			// name and text as saved.
			var row = Host.OnMain(() => ((ListView)Host.Find("noteslist")).Adapter).Count - 1;
			Host.Item("noteslist", row);
			Assert.Equal(name, Text("noteName"));
			Assert.Equal("milk, eggs", Text("Notes"));
			Host.Back();

			Host.Tap("add_note");
			Host.Type("noteName", name);
			Host.Type("Notes", "other");
			Host.Menu("action_save");
			// A second note with the same name must be refused with an "already saved" toast, and
			// the editor must stay open.
			Assert.Contains("already saved", Host.Toasts.Last());
			Assert.IsType<NoteDetailAcitvity>(Host.Current);
		}

		[Fact]
		public void ChosenStatusIsStoredAndShownInTheDrawer()
		{
			Dashboard();
			Host.Menu("home");
			Host.Tap("userstatus_layout");
			var status = "Gone fishing " + Guid.NewGuid().ToString("N").Substring(0, 4);
			Host.Type("status_message", status);
			Host.Tap("status_ok");
			Assert.IsType<DashboardActivity>(Host.Current);
			Assert.Equal(status, SharedPrefs.UserStatus);
			Assert.Equal(status, Text("tvUserStatus"));
		}

		[Fact]
		public void PinSetInSettingsIsAskedAtStartAndAWrongOneIsRefused()
		{
			SharedPrefs.IsPinEnabled = false;
			SharedPrefs.AppPin = string.Empty; // as the PIN switch leaves it when turned off
			// Settings opens from the Dashboard of a signed-in user, whose background service has set up the voice client
			CallsTests.SignedIn();
			Host.Start("DashboardActivity", new string[0]);
			Host.Menu("1");
			Host.Tap("swPin");
			Host.Type("pin", "2468");
			Host.Type("repin", "2468");
			Host.Tap("sumbitpins");
			Assert.IsType<SettingsActivity>(Host.Current);
			// Relaunching the app once a PIN is set must land on CheckPinActivity.
			Host.Launch();
			Assert.IsType<CheckPinActivity>(Host.Current);
			// Digits are entered by tapping the txtView keys for each digit. Four wrong digits
			// give "Invalid Pin" and keep the PIN screen open.
			foreach (var d in "9999")
				Host.Tap("txtView" + d);
			Assert.Equal("Invalid Pin", Host.Toasts.Last());
			Assert.IsType<CheckPinActivity>(Host.Current);
			foreach (var d in "2468")
				Host.Tap("txtView" + d);
			// The right PIN leaves the PIN screen. IsPinEnabled is then cleared for later tests.
			Assert.IsNotType<CheckPinActivity>(Host.Current);
			SharedPrefs.IsPinEnabled = false;
		}

		[Fact]
		public void PickedProfilePictureIsStoredAsTheUsersProfileFile()
		{
			SharedPrefs.IsPinEnabled = false;
			// The profile file is named after the user, so the example address is set only when no
			// user name is stored.
			SharedPrefs.UserName = SharedPrefs.UserName ?? "pro@example.com";
			var picture = System.IO.Path.Combine(Directory.CreateTempSubdirectory("profile").FullName, "me.png");
			// Writes a 60×40 picture of a single colour, 0xff3366cc, to disk for the picker.
			Util.StoreImage(Bitmap.CreateBitmap(Enumerable.Repeat(unchecked((int)0xff3366cc), 60 * 40).ToArray(), 60, 40, Bitmap.Config.Argb8888), picture);
			Host.Start("ProfilePageActivity", new[] { "ViewFrom=Settings" });
			Host.Tap("ivSelectPic");
			Host.Dialog("positive");
			Host.Pick(picture);
			Host.Tap("btnCropSave");
			Assert.True(Host.WaitUntil(() => Host.Current is ProfilePageActivity), Host.Screen());
			// The profile file is named by VoiceUserName when set, otherwise by UserName, and
			// MyProfilePath must point to it.
			var file = Util.ProfileDirectory(SharedPrefs.VoiceUserName ?? SharedPrefs.UserName);
			Assert.Equal(file, SharedPrefs.MyProfilePath);
			var stored = BitmapFactory.DecodeFile(file);
			// Cropping must turn the 60×40 input into a square image.
			Assert.Equal(stored.Width, stored.Height);
			var c = stored.GetPixel(stored.Width / 2, stored.Height / 2);
			// The centre pixel's red byte (bits 16 to 23) and blue byte (low byte) must each be
			// within 11 of 0x33 and 0xcc.
			Assert.True(Math.Abs((c >> 16 & 0xff) - 0x33) < 12 && Math.Abs((c & 0xff) - 0xcc) < 12, c.ToString("x"));
		}
	}
}
