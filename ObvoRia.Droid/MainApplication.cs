/*
 * Android application entry point: OnCreate runs Setup, which registers services and creates the
 * app before any activity starts.
 */
using System;

using Android.App;
using Android.Runtime;

namespace ObvoRia.Droid
{
	[Application]
	public class MainApplication : Application
	{
		public MainApplication(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public override void OnCreate()
		{
			base.OnCreate();
			new Setup().Initialize();
		}
	}
}
