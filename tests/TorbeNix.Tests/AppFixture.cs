using System;
using System.IO;
using Android.App;
using Xunit;

namespace TorbeNix.Tests
{
	/// <summary>The app started once on the Android stand-in, with its own data directory, for the tests that drive it.</summary>
	public sealed class AppFixture
	{
		static readonly object gate = new object();

		public AppFixture()
		{
			Start();
		}

		public static void Start()
		{
			// Both the fixture and SignedIn call Start; the lock and the DataDir check let only
			// the first call start the host with a fresh temp directory.
			lock (gate)
				if (Host.DataDir == null)
					Host.Start(typeof(TorbeNix.Droid.MyApplication).Assembly, Path.Combine(Path.GetTempPath(), "torbenix-tests-" + Guid.NewGuid().ToString("N")));
		}
	}

	/// <summary>The tests that drive the app's screens, one after the other.</summary>
	[CollectionDefinition("app")]
	public sealed class AppCollection : ICollectionFixture<AppFixture>
	{
	}
}
