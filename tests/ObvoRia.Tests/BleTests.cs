/*
 * Tests that drive the shared, once-started app against its Bluetooth fakes. Each test sets the
 * devices file that the fake adapter reads, then triggers scans, pauses, resumes or taps on the
 * main thread through the App helpers. The checks cover the page title, the connected device,
 * decoded characteristic values and the console, where dialogs print as [confirm], [toast] or
 * [alert] and read the answers queued with App.Answer. App state is static, so every test first
 * awaits App.Started or App.Connected and sets up its own devices instead of relying on an earlier
 * test. Output(mark) limits output checks to the test's own actions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.App;
using Library_BLE_Xamarin.Components;
using Library_BLE_Xamarin.Controllers;
using Library_BLE_Xamarin.ViewModels.BLE;
using ObvoRia.Droid.DependencyServices;
using ObvoRia.ViewModels.BLE;
using Plugin.BLE;
using Plugin.BLE.Abstractions;
using Xamarin.Forms;
using Xunit;

namespace ObvoRia.Tests
{
    public class BleTests
    {
        /// <summary>
        /// The controller is static and shared by every test, so a connection left by one test is
        /// still present in the next one.
        /// </summary>
        static BluetoothManagerController Ble => MainController.BleController;

        [Fact]
        public async Task OnResumeConnectsToTheOnlyControllerAndDecodesIt()
        {
            await App.Started;
            App.SetDevices(App.Controller("Brivitix", App.SampleId));
            // With backgroundStayConnected off, Pause resets has_scanned (the pause test below
            // checks this), so the Resume that follows has to scan and connect again, and waiting
            // for has_scanned waits for that scan.
            await App.OnMain(() => ConfigurationController.SetProperties("backgroundStayConnected", false));
            await Launcher.Pause();
            await Launcher.Resume();
            await App.WaitFor(() => Ble.has_scanned);

            Assert.Equal("Brivitix", App.Page.Title);
            Assert.Equal(Guid.Parse(App.SampleId), Ble.ConnectedDevice.Id);
            // The expected decoding of App.Frame, which Controller writes into the second
            // characteristic of the sample device.
            Assert.Equal("21.5°C / 70.7°F", App.Devices.Characteristic2.water_temp_celcius_fahrenheit);
            // DisplayNumber and SoftwareVersion are set during connection from the controller's
            // revision characteristics.
            Assert.Equal(("0.2", 1.0), (ConfigurationController.DisplayNumber, ConfigurationController.SoftwareVersion));
            Assert.True(((ServiceDetailBrivitixViewModel)App.Devices.ServiceZALLAZO).ORP_option_and_no_errors);

            // Without an advertised name, the title is the GAP device name.
            App.SetDevices(App.Controller(null, "00000000-0000-0000-0000-0000b1e00002"));
            await App.Scan();
            Assert.Equal("Brivitix Pool", App.Page.Title);

            // A controller whose values can't be read while subscribing is dropped, and the user asked.
            var unreadable = App.Controller("Brivitix", App.SampleId);
            // This is the same characteristic that carries the frame, so the failure happens while
            // its values are read and subscribed.
            unreadable.SelectToken("services[0].characteristics[1]")["error"] = "Read failed";
            App.SetDevices(unreadable);
            var mark = App.Mark();
            // Queued before the scan, because the confirm dialog blocks on Console.ReadLine until
            // an answer is available; "n" declines to search again.
            App.Answer("n");
            await App.Scan();
            Assert.Contains("[confirm] No device found", App.Output(mark));
            Assert.Null(Ble.ConnectedDevice);
            // The fake adapter's list is checked as well, to show that the device was really
            // disconnected and not only forgotten by the controller.
            Assert.Empty(App.Adapter.ConnectedDevices);
        }

        [Fact]
        public async Task SeveralControllersAreListedAndTheChosenOneConnected()
        {
            await App.Started;
            App.SetDevices(App.Controller("Pool A", "00000000-0000-0000-0000-00000000000a"),
                App.Controller("Pool B", "00000000-0000-0000-0000-00000000000b", error: "Connection refused"));
            await App.Scan();

            var picker = ((StackLayout)App.Page.Content).Children.OfType<EquipmentPicker>().Single();
            Assert.True(App.Devices.many_devices && picker.IsVisible);
            Assert.Equal("Select a device", App.Page.Title);
            // The picker lists the controllers in the order of the devices file.
            Assert.Equal(new[] { "Pool A", "Pool B" }, picker.ItemsSource.Cast<DeviceDetailViewModel>().Select(d => d.Name));

            var mark = App.Mark();
            // Connecting runs after the selection returns, so the test waits for the toast, which
            // includes the fake's error text.
            await App.OnMain(() => picker.SelectedItem = App.Devices.DiscoveredDevices[1]);
            await App.WaitFor(() => App.Output(mark).Contains("[toast] Connection error (Connection refused)"));
            Assert.Null(Ble.ConnectedDevice);

            await App.OnMain(() => picker.SelectedItem = App.Devices.DiscoveredDevices[0]);
            // many_devices is cleared only once Pool A is connected, so the test waits on it
            // before checking the title.
            await App.WaitFor(() => !App.Devices.many_devices);
            Assert.Equal("Pool A", App.Page.Title);
            Assert.Equal("Pool A", Ble.ConnectedDevice.Name);
        }

        [Fact]
        public async Task WithoutControllerTheUserSearchesAgainOrGetsDemoMode()
        {
            await App.Started;
            // With no arguments, SetDevices writes an empty array, so the scan finds nothing.
            App.SetDevices();
            var mark = App.Mark();
            App.Answer("y");
            // "y" answers the first prompt and starts a second scan. The null answer ends the
            // input at the second prompt, and the asserts below expect demo mode from it.
            App.Answer(null);
            await App.Scan();

            Assert.Equal(2, Regex.Matches(App.Output(mark), @"\[confirm\] No device found \(y = Search again, n = Use demo mode\)").Count);
            // Two prompts and two scans show that exactly one extra search happened.
            Assert.Equal(2, Regex.Matches(App.Output(mark), @"\[ble\] scanning").Count);
            Assert.True(App.Devices.is_demo_mode && Ble.can_write);
            Assert.Equal("Demo mode", App.Page.Title);
            Assert.Equal("21.5°C / 70.7°F", App.Devices.Characteristic2.water_temp_celcius_fahrenheit);
            // In demo mode the revision characteristics are filled without a device.
            Assert.Equal(("0.2", "019", "1"), (App.Devices.CharacteristicFirmwareRevision.CharacteristicValueHexToAscii,
                App.Devices.CharacteristicSoftwareRevision.CharacteristicValueHexToAscii, App.Devices.CharacteristicHardwareRevision.CharacteristicValueHexToAscii));

            // Nothing is connected: a write asks whether to search again.
            mark = App.Mark();
            // Answers the writing-error prompt, so it doesn't block the write.
            App.Answer("n");
            await App.OnMain(() => App.Devices.WriteToDeviceZALLAZO("sd", "8"));
            Assert.Contains("[confirm] Writing error: No connected device (y = Search again, n = )", App.Output(mark));
            // The absence of any [ble] line means the declined prompt started no scan and no write
            // reached the adapter.
            Assert.DoesNotContain("[ble]", App.Output(mark));
        }

        [Fact]
        public async Task ANotificationIsDecodedAgain()
        {
            await App.Connected();
            var service = (ServiceDetailBrivitixViewModel)App.Devices.ServiceZALLAZO;
            Assert.True(service.ORP_option_and_no_errors);

            // SetValue on the fake characteristic acts as a notification. The new frame differs
            // from the sample in two bytes, and the asserts show that the decoding ran again and
            // reached the service's ORP flag.
            await App.OnMain(() => ((BleCharacteristic)App.Devices.Characteristic2.Characteristic).SetValue(FormulaController.StringToByteArray("020F41550A034B0881402B")));
            Assert.Equal(64, App.Devices.Characteristic2.ph_r);
            Assert.True(App.Devices.Characteristic2.ERR_CALX);
            Assert.False(service.ORP_option_and_no_errors);
        }

        [Fact]
        public async Task WritesGoToTheMldpCharacteristicOnceConnected()
        {
            await App.Started;
            App.SetDevices(App.Controller("Brivitix", App.SampleId));
            // Not awaited, so the write below lands while the scan is still in progress.
            var scan = App.Scan();
            await App.WaitFor(() => App.Adapter.IsScanning);
            var mark = App.Mark();
            await App.OnMain(() => App.Devices.WriteToDeviceZALLAZO("sd", "8"));
            Assert.DoesNotContain("[ble] write", App.Output(mark));
            // A write during a scan produces neither a write nor a confirm prompt.
            Assert.DoesNotContain("[confirm]", App.Output(mark));

            await scan;
            await App.OnMain(() => App.Devices.WriteToDeviceZALLAZO("sd", "8"));
            // Once connected, the command is JSON, with the value "8" written as a number.
            Assert.Equal(new[] { "{\"sd\":8}" }, App.Written());
        }

        [Fact]
        public async Task PauseResumeConnectionLostAndDisconnect()
        {
            await App.Connected();
            await App.OnMain(() => ConfigurationController.SetProperties("backgroundStayConnected", true));
            await Launcher.Pause();
            // With backgroundStayConnected on, Pause keeps the connection.
            Assert.True(Ble.ConnectedDevice.IsConnected);

            var mark = App.Mark();
            // Simulates the device dropping the link while the app is paused.
            await App.OnMain(() => App.Adapter.LoseConnection(Ble.ConnectedDevice.Device));
            Assert.Contains("[alert] Connection lost: Connection lost Brivitix", App.Output(mark));
            Assert.Null(Ble.ConnectedDevice);
            Assert.Equal("Connection lost", App.Page.Title);

            await App.OnMain(() => ConfigurationController.SetProperties("backgroundStayConnected", false));
            await Launcher.Pause();
            // With the setting off, Pause clears has_scanned, so the next Resume scans.
            Assert.False(Ble.has_scanned);
            // Resumed before the device list exists, the app scans at the next resume.
            var devices = Ble.DeviceListVM;
            mark = App.Mark();
            // Removing the device list makes Resume run before the list exists; it must neither
            // throw nor scan.
            await App.OnMain(() => Ble.DeviceListVM = null);
            await Launcher.Resume();
            await App.OnMain(() => Ble.DeviceListVM = devices);
            Assert.False(Ble.has_scanned);
            Assert.DoesNotContain("uncaught exception", App.Output(mark));
            // The list is back, so this Resume does the scan that was skipped.
            await Launcher.Resume();
            await App.WaitFor(() => Ble.has_scanned);
            Assert.True(Ble.ConnectedDevice.IsConnected);

            // The disconnect command clears both the controller's device and the adapter's list.
            await App.OnMain(() => App.Devices.DisconnectCommand.Execute(null));
            Assert.Null(Ble.ConnectedDevice);
            Assert.Empty(App.Adapter.ConnectedDevices);
        }

        [Fact]
        public async Task WithoutLocationPermissionNothingIsScanned()
        {
            await App.Started;
            // The fake denies the permissions named in this variable. It is cleared right after
            // the request, so the second request below is granted.
            Environment.SetEnvironmentVariable("ANDROID_DENIED_PERMISSIONS", Android.Manifest.Permission.AccessFineLocation);
            await App.OnMain(() => new LocationManagerZALLAZO().GetLocationPermissionAsync());
            Environment.SetEnvironmentVariable("ANDROID_DENIED_PERMISSIONS", null);
            Assert.False(Ble.isPermissionsLocation);

            var mark = App.Mark();
            await App.Scan();
            // Without the permission, the scan shows this loading message and never starts
            // scanning.
            Assert.Contains("[loading] Allow the location permission, so that the Brivitix can be found over Bluetooth.", App.Output(mark));
            Assert.DoesNotContain("[ble] scanning", App.Output(mark));

            await App.OnMain(() => new LocationManagerZALLAZO().GetLocationPermissionAsync());
            Assert.True(Ble.isPermissionsLocation);
        }

        [Fact]
        public async Task StateTextFollowsTheBluetoothState()
        {
            await App.Started;
            var changed = new List<string>();
            // The property names are recorded to check that StateText raises a change notification
            // and not only gets a new value.
            App.Devices.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
            // The cast reaches the fake's ChangeState, which raises the state change that the view
            // model follows.
            var bluetooth = (BluetoothLE)CrossBluetoothLE.Current;

            bluetooth.ChangeState(BluetoothState.Off);
            Assert.Equal(("Bluetooth is off", false), (App.Devices.StateText, App.Devices.IsStateOn));
            Assert.Contains("StateText", changed);
            bluetooth.ChangeState(BluetoothState.On);
            Assert.Equal(("Bluetooth is on", true), (App.Devices.StateText, App.Devices.IsStateOn));
        }
    }
}
