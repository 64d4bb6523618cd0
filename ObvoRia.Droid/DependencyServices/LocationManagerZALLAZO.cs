using System.Threading.Tasks;

using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Library_BLE_Xamarin.Controllers;
using Library_BLE_Xamarin.DependencyServices;
using Xamarin.Forms;

[assembly: Dependency(typeof(ObvoRia.Droid.DependencyServices.LocationManagerZALLAZO))]
namespace ObvoRia.Droid.DependencyServices
{
	public class LocationManagerZALLAZO : ILocationManagerZALLAZO
	{
		static readonly string[] PermissionsLocation = { Manifest.Permission.AccessFineLocation, Manifest.Permission.AccessCoarseLocation };
		const int RequestLocationId = 0;

		/// <summary>
		/// Opens the system's location settings, where the user can turn location on.
		/// </summary>
		public void EnableGPS()
		{
			Forms.Context.StartActivity(new Intent(Android.Provider.Settings.ActionLocationSourceSettings));
		}

		/// <summary>
		/// BLE scans need the location permission: it is asked for when missing, and the answer is
		/// kept for the scans.
		/// </summary>
		public Task GetLocationPermissionAsync()
		{
			var activity = (Activity)Forms.Context;
			if (activity.CheckSelfPermission(Manifest.Permission.AccessFineLocation) != Permission.Granted)
				activity.RequestPermissions(PermissionsLocation, RequestLocationId);
			MainController.BleController.isPermissionsLocation = activity.CheckSelfPermission(Manifest.Permission.AccessFineLocation) == Permission.Granted;
			return Task.CompletedTask;
		}
	}
}
