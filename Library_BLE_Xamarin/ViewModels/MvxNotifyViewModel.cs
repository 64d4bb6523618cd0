using Library_BLE_Xamarin.Controllers;
using Library_BLE_Xamarin.ViewModels.BLE;
using Plugin.BLE.Abstractions.Contracts;

namespace Library_BLE_Xamarin.ViewModels
{
    /// <summary>
    /// Binding context of the app's pages, components and popups: the device list and the location.
    /// </summary>
    public class MvxNotifyViewModel : BaseViewModel
    {
        public MvxNotifyViewModel(IAdapter adapter)
        {
        }

        public DeviceListViewModel DeviceListVM => MainController.BleController.DeviceListVM;

        public LocationController Location => MainController.Location;
    }
}
