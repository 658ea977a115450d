using System;
using Android.App;
using Android.Runtime;
using RALMERIO.TelephonyEx.Voip.IAX;

namespace TorbeNix.Droid
{
	[Application(Label = "TorbeNix", AllowBackup = false)]
	public class MyApplication : Application
	{
		//The IAX library the app calls (IAXLine, the call screens)
		public static IIAXFunctions IaxFunctions { get; set; }

		/// <summary>
		/// Android creates the Application through this JNI handle constructor, so it must stay.
		/// </summary>
		public MyApplication(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public override void OnCreate()
		{
			base.OnCreate();
			//Prefs are read from the first screen and by SMDatabase
			SharedPrefs.context = this;
			// Runs after SharedPrefs has its context, so preferences can be read from here on. The
			// instance is not kept in this class.
			new ForegroundDetector(this);
		}
	}
}
