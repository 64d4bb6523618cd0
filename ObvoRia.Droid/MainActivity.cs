/*
 * Android start-up activity: it sets custom toolbar and tab layouts, starts dialogs, Forms and a
 * geolocation service, loads the Forms app, gives it to the MvvmCross presenter, asks for location
 * permission and then starts the MvvmCross app. On pause, BLE devices are disconnected unless a
 * stored setting says to stay connected, and the has_scanned flag is cleared so the next resume
 * scans again.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;

using Library_BLE_Xamarin.Controllers;

namespace ObvoRia.Droid
{
	[Activity (Label = "ObvoRia.Droid", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
	public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity
	{
		protected override void OnCreate (Bundle savedInstanceState)
		{
            // first add the below line to override default resource
            ToolbarResource = ObvoRia.Droid.Resource.Layout.Toolbar_Custom;
            TabLayoutResource = ObvoRia.Droid.Resource.Layout.Tabs_Custom;
            base.OnCreate (savedInstanceState);
            // register DependencyServices
            Xamarin.Forms.DependencyService.Register<XLabs.Platform.Services.Geolocation.Geolocator>();
            Acr.UserDialogs.UserDialogs.Init(this);
            // Forms must be initialised before the Forms app object is constructed below.
            Xamarin.Forms.Forms.Init (this, savedInstanceState);

            var app = new Library_BLE_Xamarin.FormsAppZALLAZO();


            LoadApplication (app);

            ((MvvmCross.Forms.Presenter.Core.MvxFormsPagePresenter)MvvmCross.Platform.Mvx.Resolve<MvvmCross.Core.Views.IMvxViewPresenter>()).MvxFormsApp = app;
            //Request Permision
            var dependency = new DependencyServices.LocationManagerZALLAZO();
            // Called without await, so start-up goes on before the user answers the permission
            // request.
            dependency.GetLocationPermissionAsync();

            // Runs after the presenter has the app, so the first view model's page has a Forms app
            // to appear in.
            MvvmCross.Platform.Mvx.Resolve<MvvmCross.Core.ViewModels.IMvxAppStart>().Start(null);
		}
    public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
    {
      base.OnConfigurationChanged(newConfig);
    }

    protected override async void OnPause()
    {
      base.OnPause();
      // The setting defaults to false, so devices are dropped unless it was stored as true.
      if (!(bool)ConfigurationController.GetProperties("backgroundStayConnected", false))
      {
        // Clearing the flag makes OnResume start a fresh scan, even one that comes before the
        // devices were dropped.
        MainController.BleController.has_scanned = false;
        // OnPause is async void, so Android does not wait for this disconnect to finish.
        await Library_BLE_Xamarin.Controllers.MainController.MainPage.bindingContext.DeviceListVM.DisconnectAllDevices();
      }   
    }

    protected override async void OnResume()
    {
      base.OnResume();
      // Without a device list yet, the scan waits for the next resume.
      if (!MainController.BleController.has_scanned && MainController.MainPage.bindingContext.DeviceListVM != null)
      {
        await MainController.MainPage.bindingContext.DeviceListVM.TryStartScanning();
        // Set only after the scan task completes; if it throws, the flag stays false and the next
        // resume tries again.
        MainController.BleController.has_scanned = true;
      }
    }
  }
}
