/*
 * Drives the connect flow for the Bluetooth LE peripheral. TryStartScanning checks location
 * permission, drops existing links and scans for devices that advertise the ZALLAZO private
 * service. It then auto-connects to a single hit, asks the user to pick when several appear, or
 * offers a retry or demo mode when none is found. ConnectDeviceAsync loads services through
 * ServiceListVM and hands each recognised service to its ServiceDetailViewModel for subscription.
 * Adapter and radio events registered in the constructor keep DiscoveredDevices and the toolbar
 * title current. Shared state lives on MainController.BleController (ConnectedDevice, can_write)
 * and in three cancellation sources; WriteToDeviceZALLAZO sends JSON through the MLDP
 * characteristic.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using Plugin.BLE;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Extensions;
using Plugin.BLE.Abstractions.Exceptions;
using System.Linq;
using Library_BLE_Xamarin.Controllers;
using Acr.UserDialogs;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using Plugin.DeviceInfo;
using Xamarin.Forms;

namespace Library_BLE_Xamarin.ViewModels.BLE
{
    public class DeviceListViewModel : BaseViewModel
    {
        /// <summary>
        /// OnDeviceDiscovered fills this during a scan, and it is emptied at the start of each
        /// ScanForDevices. Entries are matched by Device.Id, so each device appears once.
        /// </summary>
        public ObservableCollection<DeviceDetailViewModel> DiscoveredDevices { get; set; } = new ObservableCollection<DeviceDetailViewModel>();

        private string _toolbarTitle = "";
        public string ToolbarTitle { get { return _toolbarTitle; } set { if (value != _toolbarTitle) { _toolbarTitle = value; RaisePropertyChanged(() => ToolbarTitle); } } }

        bool _many_devices = false;

        public ServiceListViewModel ServiceListVM { get; private set; }

        // ZALLAZO
        public ServiceDetailViewModel ServiceZALLAZO { get { return ServiceListVM.serviceZALLAZO; } }
        /// <summary>
        /// Each get walks ServiceListVM to the service to characteristicListVM, so nothing is
        /// cached and the current child instances are always returned.
        /// </summary>
        public Characteristic1ViewModel Characteristic1 { get { return ServiceZALLAZO.characteristicListVM.Characteristic1; } }
        public Characteristic2ViewModel Characteristic2 { get { return ServiceZALLAZO.characteristicListVM.Characteristic2; } }
        public Characteristic3ViewModel Characteristic3 { get { return ServiceZALLAZO.characteristicListVM.Characteristic3; } }
        public Characteristic4ViewModel Characteristic4 { get { return ServiceZALLAZO.characteristicListVM.Characteristic4; } }

        // MLDP
        public ServiceDetailViewModel ServiceMLDP { get { return ServiceListVM.serviceMLDP; } }
        public CharacteristicDetailViewModel CharacteristicMLDP { get { return ServiceMLDP.characteristicListVM.CharacteristicMLDP; } }

        // DEVICE INFO
        public ServiceDetailViewModel ServiceDeviceInfo { get { return ServiceListVM.serviceDeviceInfo; } }
        public CharacteristicFirmwareRevisionViewModel CharacteristicFirmwareRevision { get { return ServiceDeviceInfo.characteristicListVM.CharacteristicFirmwareRevision; } }
        public CharacteristicHardwareRevisionViewModel CharacteristicHardwareRevision { get { return ServiceDeviceInfo.characteristicListVM.CharacteristicHardwareRevision; } }
        public CharacteristicSoftwareRevisionViewModel CharacteristicSoftwareRevision { get { return ServiceDeviceInfo.characteristicListVM.CharacteristicSoftwareRevision; } }

        // DEVICE GAP
        public ServiceDetailViewModel serviceGAP { get { return ServiceListVM.serviceGAP; } }
        public CharacteristicDetailViewModel CharacteristicDeviceName { get { return serviceGAP.characteristicListVM.CharacteristicDeviceName; } }

        /// <summary>
        /// Every handler is attached to the shared MainController.BleController objects, so they
        /// fire for any scan or connection made through that adapter, not just this view model's.
        /// </summary>
        public DeviceListViewModel(ServiceDetailViewModel _serviceccei)
        {
            ServiceListVM = new ServiceListViewModel(_serviceccei);

            MainController.BleController.BluetoothLe.StateChanged += OnStateChanged;

            MainController.BleController.Adapter.DeviceDiscovered += OnDeviceDiscovered;

            MainController.BleController.Adapter.ScanTimeoutElapsed += Adapter_ScanTimeoutElapsed;

            MainController.BleController.Adapter.DeviceDisconnected += OnDeviceDisconnected;
            MainController.BleController.Adapter.DeviceConnectionLost += OnDeviceConnectionLost;
        }

        /// <summary>
        /// Set by TryStartScanning once permission is granted. WriteToDeviceZALLAZO requires it, so
        /// nothing is written before the first scan attempt.
        /// </summary>
        public bool has_refresh { get; set; }
        public bool is_demo_mode { get; set; }
        /// <summary>
        /// Reset at the start of each scan. It becomes true when the private service is found on a
        /// device, or when several devices are listed, and becomes false again when connecting
        /// fails. Together with ConnectedDevice it decides whether the no-device prompt appears.
        /// </summary>
        public bool zallazo_device_found { get; set; }

        /// <summary>
        /// True while the user must choose among several scan results. A new scan or a successful
        /// HandleSelectedDevice clears it.
        /// </summary>
        public bool many_devices
        {
            get { return _many_devices; }
            set { if (value != _many_devices) { _many_devices = value; RaisePropertyChanged(() => many_devices); } }
        }

        public bool IsStateOn => MainController.BleController.BluetoothLe.IsOn;
        public string StateText => GetStateText();

        /// <summary>
        /// Maps each BluetoothState to a translation key. Any value not listed falls back to the
        /// same key as Unknown.
        /// </summary>
        string GetStateText()
        {
            switch (MainController.BleController.BluetoothLe.State)
            {
                case BluetoothState.Unknown:
                    return MainController.Translator["ble_unknow_state"];
                case BluetoothState.Unavailable:
                    return MainController.Translator["ble_not_avaible"];
                case BluetoothState.Unauthorized:
                    return MainController.Translator["ble_not_allowed"];
                case BluetoothState.TurningOn:
                    return MainController.Translator["ble_warming_up"];
                case BluetoothState.On:
                    return MainController.Translator["ble_on"];
                case BluetoothState.TurningOff:
                    return MainController.Translator["ble_turning_off"];
                case BluetoothState.Off:
                    return MainController.Translator["ble_off"];
                default:
                    return MainController.Translator["ble_unknow_state"];
            }
        }

        /// <summary>
        /// These properties read live radio and adapter state and have no notification of their
        /// own, so they are re-raised whenever the radio state changes.
        /// </summary>
        void OnStateChanged(object sender, BluetoothStateChangedArgs e)
        {
            RaisePropertyChanged(() => IsStateOn);
            RaisePropertyChanged(() => StateText);
            RaisePropertyChanged(() => IsScanning);
        }

        /// <summary>
        /// This is the guard that stops TryStartScanning from starting a second scan and stops
        /// WriteToDeviceZALLAZO from writing during a scan.
        /// </summary>
        bool IsScanning => MainController.BleController.Adapter.IsScanning;

        /// <summary>
        /// Fires when the 5000 ms scan timeout ends a scan. The token is disposed here, and the
        /// later cleanup in ScanForDevices then finds null and does nothing.
        /// </summary>
        void Adapter_ScanTimeoutElapsed(object sender, EventArgs e)
        {
            CleanupCancellationToken();
        }

        /// <summary>
        /// Start the scanning for devices.
        /// </summary>
        public async Task TryStartScanning()
        {
            try
            {
                // Clears any overlay left by an earlier call, including the permission message
                // below.
                MainController.UserDialogs.HideLoading();
                // Without location permission, it only shows a loading message built from two
                // translated halves around DeviceTitle and returns. No flags change, and the
                // message stays up until the next call hides it.
                if (!MainController.BleController.isPermissionsLocation)
                {
                    MainController.UserDialogs.ShowLoading(MainController.Translator["permission_location_1"] +
                        ConfigurationController.DeviceTitle + MainController.Translator["permission_location_2"]);
                    return;
                }

                // Resets the connection flags so writes stay blocked until a connection or demo
                // mode sets can_write again.
                zallazo_device_found = false;
                MainController.BleController.can_write = false;
                has_refresh = true;
                many_devices = false;

                // Cancels a no-device prompt still left open by an earlier call.
                if(_cancellationTokenDemo != null) { _cancellationTokenDemo.Cancel(); }

                ToolbarTitle = MainController.Translator["scanning"]+"...";
                MainController.UserDialogs.ShowLoading(MainController.Translator["scanning"] + "...");

                // Existing links are dropped first, so the scan starts with no connected device.
                await DisconnectAllDevices();

                await Task.Delay(100);
                // The scan is skipped if one is already running; the check below then sees
                // IsScanning true and takes the else branch.
                if (!IsScanning) { await ScanForDevices(); }

                MainController.UserDialogs.HideLoading();

                // The prompt appears only when nothing is connected, nothing was found and no scan
                // is running. For example, zero results or a failed auto-connect leaves
                // zallazo_device_found false and ConnectedDevice null.
                if (MainController.BleController.ConnectedDevice == null && !zallazo_device_found && !IsScanning)
                {
                    _cancellationTokenDemo = new CancellationTokenSource();
                    // The OK button (search again) re-enters TryStartScanning; the cancel button
                    // chooses demo mode.
                    if (await MainController.UserDialogs.ConfirmAsync(MainController.Translator["no_device_found"],
                        okText:MainController.Translator["search_for_device_again"],
                        cancelText:MainController.Translator["use_demo_mode"], cancelToken: _cancellationTokenDemo.Token))
                    {
                        ToolbarTitle = MainController.Translator["no_connected_device"];
                        await TryStartScanning();
                    }
                    else
                    {
                        // Demo mode fills the characteristic view models with DemoMode data and
                        // enables can_write after 500 ms. ConnectedDevice stays null, so a later
                        // write shows the no-device prompt instead of sending.
                        is_demo_mode = true;
                        Characteristic1.DemoMode();
                        Characteristic2.DemoMode();
                        Characteristic3.DemoMode();
                        Characteristic4.DemoMode();
                        CharacteristicFirmwareRevision.DemoMode();
                        CharacteristicSoftwareRevision.DemoMode();
                        CharacteristicHardwareRevision.DemoMode();
                        await Task.Delay(500);
                        MainController.BleController.can_write = true;
                        ToolbarTitle = MainController.Translator["demo_mode"];
                        ServiceZALLAZO.Update();
                    }

                    // The null check matters because a nested TryStartScanning from the retry
                    // branch may already have disposed the field and set it to null.
                    if(_cancellationTokenDemo!=null)
                    {
                        _cancellationTokenDemo.Dispose();
                        _cancellationTokenDemo = null;
                    }
                }
                else
                {
                    is_demo_mode = false;
                    ServiceZALLAZO.Update();
                }
            }
            catch(Exception e)
            {
                // Only an exception whose message exactly matches that cancellation text is
                // silenced; every other error is shown as a toast.
                if(e.Message != "A task was canceled.")
                {
                    MainController.UserDialogs.Toast(e.Message);
                }
            }
        }

        async Task ScanForDevices()
        {
            try
            {
                // Clearing first means the count checks below see only this scan's results.
                DiscoveredDevices.Clear();
                _cancellationTokenSource = new CancellationTokenSource();

                // In milliseconds; when it elapses, Adapter_ScanTimeoutElapsed disposes the token.
                MainController.BleController.Adapter.ScanTimeout = 5000;

                Guid[] services_guid = new[] { new Guid(ConfigurationController.ZALLAZO_PRIVATE_SERVICE) };

                // The scan is filtered to the private service UUID, and the await ends when the
                // scan stops by timeout or cancellation.
                await MainController.BleController.Adapter.StartScanningForDevicesAsync(services_guid, null, false, _cancellationTokenSource.Token);

                // On iOS, a second, unfiltered scan runs with a fresh token when the major version
                // is at most 4 and the minor version is below 4. For example, 4.3 qualifies, but
                // 4.4 and 5.0 do not.
                if (Device.OS == TargetPlatform.iOS && CrossDeviceInfo.Current.VersionNumber.Major <= 4 && CrossDeviceInfo.Current.VersionNumber.Minor < 4)
                {
                    _cancellationTokenSource = new CancellationTokenSource();
                    await MainController.BleController.Adapter.StartScanningForDevicesAsync(_cancellationTokenSource.Token);
                }

                MainController.UserDialogs.HideLoading();
                // Exactly one match connects automatically; if connecting fails, both that device
                // and any others are disconnected so no half-open link remains, and the device no
                // longer counts as found.
                if (DiscoveredDevices.Count == 1)
                {
                    // Connecting wraps the same IDevice in a new DeviceDetailViewModel, so
                    // ConnectedDevice becomes a different object from the list entry.
                    var deviceDetail = DiscoveredDevices[0];
                    if (!await ConnectDeviceAsync(new DeviceDetailViewModel(deviceDetail.Device)))
                    {
                        await DisconnectDevice(deviceDetail.Device);
                        await DisconnectAllDevices();
                        zallazo_device_found = false;
                    }
                    else
                        zallazo_device_found = true;

                }
                else if (DiscoveredDevices.Count > 1)
                {
                    ToolbarTitle = MainController.Translator["select_device"];
                    many_devices = true;
                    zallazo_device_found = true;
                }

                await Task.Delay(500);
                // The 500 ms pause comes first; the ?. operator skips the refresh when
                // ServiceListVM holds no ZALLAZO service.
                ServiceZALLAZO?.Update();

                CleanupCancellationToken();
            }
            catch (Exception e)
            {
                MainController.UserDialogs.Toast(MainController.Translator["scan_error"] + " (" + e.Message + ")");
            }
        }

        /// <summary>
        /// AddOrUpdateDevice moves the work onto the main thread. Any exception is traced here so
        /// it does not escape the event.
        /// </summary>
        void OnDeviceDiscovered(object sender, DeviceEventArgs args)
        {
            try
            {
                AddOrUpdateDevice(args.Device);
            }
            catch (Exception e)
            {
                Mvx.Trace(e.Message, "Device discovered error");
            }
        }

        /// <summary>
        /// Updates the collection on the main thread. A known Id only refreshes its bindings, and a
        /// new Id appends a wrapper.
        /// </summary>
        void AddOrUpdateDevice(IDevice device)
        {
            InvokeOnMainThread(() =>
            {
                var _discoveredDevice = DiscoveredDevices.FirstOrDefault(d => d.Device.Id == device.Id);
                if (_discoveredDevice != null)
                {
                    _discoveredDevice.Update();
                }
                else
                {
                    DiscoveredDevices.Add(new DeviceDetailViewModel(device));
                }
            });
        }

        /// <summary>
        /// Every entry is already listed, so this only queues an Update for each one on the main
        /// thread.
        /// </summary>
        void RefreshAllDevices()
        {
            foreach (var d in DiscoveredDevices)
            {
                AddOrUpdateDevice(d.Device);
            }
        }

        /// <summary>
        /// Used when several devices were listed. Success clears many_devices; failure resets the
        /// found flag and drops all links.
        /// </summary>
        public async Task HandleSelectedDevice(DeviceDetailViewModel selectedDevice)
        {
            try
            {
                MainController.UserDialogs.ShowLoading(MainController.Translator["connecting"] + "...");

                if (await ConnectDeviceAsync(selectedDevice))
                {
                    many_devices = false;
                }
                else
                {
                    zallazo_device_found = false;
                    await DisconnectAllDevices();
                }
                MainController.UserDialogs.HideLoading();
            }
            catch (Exception e)
            {
                Mvx.Trace(e.Message, "Selection device error");
            }
        }

        /// <summary>
        /// Always disconnects everything and waits 200 ms first, so at most one device stays
        /// linked. It returns the result of service subscription. ConnectedDevice is set even when
        /// that result is false, and callers then disconnect, which clears it again.
        /// </summary>
        public async Task<bool> ConnectDeviceAsync(DeviceDetailViewModel device)
        {
            await DisconnectAllDevices();
            await Task.Delay(200);
            try
            {
                bool result = false;
                if (device != null)
                {
                    await MainController.BleController.Adapter.ConnectToDeviceAsync(device.Device);
                    result = await ConnectToServicesAndSubscribeToCharacteristics(device);

                    MainController.BleController.ConnectedDevice = device;
                    if (MainController.BleController.ConnectedDevice != null)
                    {
                        MainController.BleController.ConnectedDevice.Update();
                    }

                }
                return result;
            }
            catch (Exception e)
            {
                // A failure whose message exactly matches that GattCallback text gets no toast.
                // Every failure returns false.
                if (e.Message != "GattCallback error: 133")
                {
                    MainController.UserDialogs.Toast(MainController.Translator["connection_error"] + " (" + e.Message + ")");
                }
                return false;
            }
        }

        public async Task<bool> ConnectToServicesAndSubscribeToCharacteristics(DeviceDetailViewModel device)
        {
            try
            {
                if (device != null)
                {
                    // LoadServices fills ServiceListVM.Services. The ids are collected first so
                    // the private-service check runs before any subscription.
                    await ServiceListVM.LoadServices(device.Device);
                    var service_list = new List<IService>();
                    var service_id_list = new List<Guid>();
                    foreach (IService s in ServiceListVM.Services)
                    {
                        service_list.Add(s);
                        service_id_list.Add(s.Id);
                    }

                    // Check ZALLAZO service is founded
                    if(!service_id_list.Contains(new Guid(ConfigurationController.ZALLAZO_PRIVATE_SERVICE)))
                    {
                        return false;
                    }

                    ToolbarTitle = MainController.Translator["connecting"] + "...";
                    MainController.UserDialogs.Toast(MainController.Translator["connecting"] + ": " + device.Name + " (" + device.Id + ")...");
                    zallazo_device_found = true;

                    foreach (IService service in service_list)
                    {
                        // Ids are compared as lowercase strings against the default hyphenated
                        // Guid text. Services matching none of the four configured ids are
                        // ignored.
                        if (service.Id.ToString().ToLower() == ConfigurationController.ZALLAZO_PRIVATE_SERVICE.ToLower())
                        {
                            ServiceListVM.serviceZALLAZO.Service = service;
                            await ServiceListVM.serviceZALLAZO.SubscribeCharacteristicsZALLAZO(service);
                        }
                        else if (service.Id.ToString().ToLower() == ConfigurationController.MLDP_PRIVATE_SERVICE.ToLower())
                        {
                            ServiceListVM.serviceMLDP.Service = service;
                            await ServiceListVM.serviceMLDP.SubscribeCharacteristicsMLDP(service);
                        }
                        else if (service.Id.ToString().ToLower() == ConfigurationController.DEVICE_INFO_SERVICE.ToLower())
                        {
                            ServiceListVM.serviceDeviceInfo.Service = service;
                            await ServiceListVM.serviceDeviceInfo.SubscribeCharacteristicsDeviceInfo(service);
                        }
                        else if (service.Id.ToString().ToLower() == ConfigurationController.GAP_SERVICE.ToLower())
                        {
                            ServiceListVM.serviceGAP.Service = service;
                            await ServiceListVM.serviceGAP.SubscribeCharacteristicsDeviceName(service);
                        }
                    }

                    // On XC hardware, Characteristic1 must report an XC device once subscription
                    // has finished. Otherwise all links are dropped and false is returned.
                    if (ConfigurationController.Hardware == Hardwares.XC && !Characteristic1.is_XC_ZALLAZO)
                    {
                        await DisconnectAllDevices();
                        return false;
                    }

                    // When the advertised name is null or empty, the title falls back to the value
                    // read from the device-name characteristic.
                    if (device.Name != null && device.Name != "")
                    {
                        ToolbarTitle = device.Name;
                    }
                    else
                    {
                        ToolbarTitle = CharacteristicDeviceName.CharacteristicValueHexToAscii;
                    }

                    MainController.UserDialogs.Toast(MainController.Translator["device_connected"] + ": " + device.Name + " (" + device.Id + ") !");

                    // Writes are enabled only on this fully successful path.
                    MainController.BleController.can_write = true;

                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                // Any failure while loading or subscribing is traced and returned as false, so
                // callers take their disconnect path.
                Mvx.Trace(e.Message, "Connect to services error");
                return false;
            }
        }

        /// <summary>
        /// A new MvxCommand is created on every get.
        /// </summary>
        public MvxCommand DisconnectCommand
        {
            get
            {
                return new MvxCommand(async () =>
                {
                    await DisconnectAllDevices();
                });
            }
        }

        /// <summary>
        /// Handles a link lost without a disconnect request. The listed entry and ConnectedDevice
        /// are refreshed, ConnectedDevice is cleared, and the user is alerted.
        /// </summary>
        void OnDeviceConnectionLost(object sender, DeviceErrorEventArgs e)
        {
            try
            {
                var discoveredDevice = DiscoveredDevices.FirstOrDefault(d => d.Id == e.Device.Id);
                discoveredDevice.Update();

                // Update runs before the clear so bound views see the final state of the device.
                if (MainController.BleController.ConnectedDevice != null)
                {
                    MainController.BleController.ConnectedDevice.Update();
                }
                MainController.BleController.ConnectedDevice = null;
                MainController.UserDialogs.HideLoading();
                MainController.UserDialogs.Alert(MainController.Translator["connection_lost"] + string.Format(" {0}", e.Device.Name), MainController.Translator["connection_lost"]);

                ToolbarTitle = MainController.Translator["connection_lost"];
            }
            catch (Exception ex)
            {
                Mvx.Trace(ex.Message, "Connection lost error");
            }
        }

        /// <summary>
        /// One source per cancellable wait: the scan, the no-device prompt during a write, and the
        /// no-device prompt after a scan. Each is disposed and set to null when its wait ends.
        /// </summary>
        CancellationTokenSource _cancellationTokenSource;
        CancellationTokenSource _cancellationTokenWrite;
        CancellationTokenSource _cancellationTokenDemo;

        /// <summary>
        /// Called both on scan timeout and at the end of ScanForDevices. The null check turns the
        /// second call into a no-op.
        /// </summary>
        void CleanupCancellationToken()
        {
            if(_cancellationTokenSource!=null)
            { 
                _cancellationTokenSource.Dispose();
            }
            _cancellationTokenSource = null;
        }

        /// <summary>
        /// Disconnects the tracked ConnectedDevice first, then every device the adapter still
        /// reports as connected. This also covers links not recorded in ConnectedDevice.
        /// </summary>
        public async Task DisconnectAllDevices()
        {
            ToolbarTitle = MainController.Translator["no_connected_device"];
            if (MainController.BleController.ConnectedDevice != null)
            {
                await DisconnectDevice(MainController.BleController.ConnectedDevice.Device);
            }
            foreach (var d in MainController.BleController.Adapter.ConnectedDevices)
            {
                await DisconnectDevice(d);
            }
        }

        /// <summary>
        /// Errors are only traced, so DisconnectAllDevices moves on to the next device. On success,
        /// ConnectedDevice is cleared whichever device was passed in.
        /// </summary>
        async Task DisconnectDevice(IDevice device)
        {
            try
            {
                await MainController.BleController.Adapter.DisconnectDeviceAsync(device);
                if (MainController.BleController.ConnectedDevice != null)
                {
                    MainController.BleController.ConnectedDevice.Update();
                }
                MainController.BleController.ConnectedDevice = null;
                ToolbarTitle = MainController.Translator["no_connected_device"];
            }
            catch (Exception e)
            {
                Mvx.Trace(e.Message, "Disconnect error");
            }
        }

        /// <summary>
        /// Refreshes every listed entry so its state and colour show the disconnect, then shows a
        /// toast with the device name.
        /// </summary>
        void OnDeviceDisconnected(object sender, DeviceEventArgs e)
        {
            try
            {
                RefreshAllDevices();
                MainController.UserDialogs.Toast(MainController.Translator["disconnected"] + " " + e.Device.Name);
            }
            catch (Exception ex)
            {
                Mvx.Trace(ex.Message, "Device disconnected error");
            }
        }

        /// <summary>
        /// Write data to device
        /// </summary>
        public async Task WriteToDeviceZALLAZO(string key, string value)
        {
            try
            {
                // Cancels a no-device prompt still left open by an earlier write.
                if (_cancellationTokenWrite != null)
                {
                    _cancellationTokenWrite.Cancel();
                }

                // A write needs a prior scan attempt, no scan in progress, the radio on and
                // can_write set. If any of these is missing, the call does nothing.
                if (has_refresh && !IsScanning && MainController.BleController.BluetoothLe.State == BluetoothState.On
                    && MainController.BleController.can_write)
                {
                    if (MainController.BleController.ConnectedDevice != null)
                    {
                        MainController.UserDialogs.ShowLoading(MainController.Translator["writing"] + "...");
                        // The payload is a one-entry JSON object built by concatenation. The key
                        // is quoted and the value is inserted raw, so ("mode", "3") sends
                        // {"mode":3}, and a string value must carry its own quotes.
                        if (ServiceListVM?.serviceMLDP?.characteristicListVM?.CharacteristicMLDP?.Characteristic != null)
                            await ServiceListVM?.serviceMLDP?.characteristicListVM?.CharacteristicMLDP?.Characteristic.WriteAsync(
                                System.Text.Encoding.UTF8.GetBytes("{\"" + key + "\":" + value + "}"));
                        // The 1000 ms pause keeps the overlay up after the write. It also runs
                        // when no MLDP characteristic is available.
                        await Task.Delay(1000);
                        MainController.UserDialogs.HideLoading();
                    }
                    else
                    {
                        // With no connected device, the user may start a new scan. Keeping the
                        // token lets the next write cancel this prompt.
                        _cancellationTokenWrite = new CancellationTokenSource();
                        if (await MainController.UserDialogs.ConfirmAsync(MainController.Translator["no_connected_device"],
                            MainController.Translator["writing_error"], MainController.Translator["search_for_device_again"], null, cancelToken: _cancellationTokenWrite.Token))
                        {
                            ToolbarTitle = MainController.Translator["no_connected_device"];
                            await TryStartScanning();
                        }    
                    }
                }

                if (_cancellationTokenWrite != null)
                {
                    _cancellationTokenWrite.Dispose();
                    _cancellationTokenWrite = null;
                }
            }
            catch (Exception e)
            {
                // The overlay is hidden here because the failure may have come between ShowLoading
                // and HideLoading.
                Mvx.Trace(e.Message, "WriteToDeviceZALLAZO error");
                MainController.UserDialogs.HideLoading();
            }
        }
    }
}
