using Acr.UserDialogs;
using Library_BLE_Xamarin.Controllers;
using Library_BLE_Xamarin.ViewModels;
using Library_BLE_Xamarin.ViewModels.BLE;
using ObvoRia.ViewModels.BLE;
using Plugin.BLE.Abstractions.Contracts;

namespace ObvoRia.ViewModels
{
    public class MainViewModel : MvxNotifyViewModel
    {
        public MainViewModel(IBluetoothLE ble, IAdapter adapter, IUserDialogs userdialogs) : base(adapter)
        {
            // The hardware type is set before the BLE objects so Brivitix-specific handling applies
            // from the start.
            ConfigurationController.Hardware = Hardwares.Brivitix;

            MainController.BleController.BluetoothLe = ble;
            MainController.BleController.Adapter = adapter;
            MainController.UserDialogs = userdialogs;
            // Device list details use the Brivitix service view model and its frame decoder.
            MainController.BleController.DeviceListVM = new DeviceListViewModel(new ServiceDetailBrivitixViewModel());
        }
    }
}
