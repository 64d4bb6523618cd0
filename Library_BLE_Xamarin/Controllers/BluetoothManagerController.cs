using Library_BLE_Xamarin.ViewModels.BLE;
using Plugin.BLE.Abstractions.Contracts;

namespace Library_BLE_Xamarin.Controllers
{
    /// <summary>
    /// The BLE objects and the connection state shared by the view models and the platform code.
    /// </summary>
    public class BluetoothManagerController
    {
        public IBluetoothLE BluetoothLe { get; set; }
        public IAdapter Adapter { get; set; }
        public DeviceListViewModel DeviceListVM { get; set; }
        public DeviceDetailViewModel ConnectedDevice { get; set; }

        public bool can_write { get; set; }
        public bool has_scanned { get; set; }
        public bool isPermissionsLocation { get; set; }
    }
}
