// Stand-in for Plugin.BLE's Bluetooth radio and the pool controllers around it (package and device
// not here). Each scan reads the devices file named by the BLE_DEVICES_FILE setting: a JSON list of
// devices, each with "name", "id", "rssi", an optional "error" that a connection attempt fails with,
// and "services", each with "id" and "characteristics" ("id", "value" in hex and an optional "error"
// that a read fails with).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Exceptions;

namespace Plugin.BLE
{
    public static class CrossBluetoothLE
    {
        public static IBluetoothLE Current { get; } = new BluetoothLE();
    }

    public class BluetoothLE : IBluetoothLE
    {
        public event EventHandler<BluetoothStateChangedArgs> StateChanged;
        /// <summary>
        /// The radio starts On and changes only through ChangeState, while Plugin.BLE reports the
        /// platform adapter's actual state.
        /// </summary>
        public BluetoothState State { get; private set; } = BluetoothState.On;
        public bool IsOn => State == BluetoothState.On;
        public IAdapter Adapter { get; } = new BleAdapter();

        /// <summary>
        /// The radio turning on or off.
        /// </summary>
        public void ChangeState(BluetoothState state)
        {
            var old = State;
            State = state;
            StateChanged?.Invoke(this, new BluetoothStateChangedArgs(old, state));
        }
    }

    public class BleAdapter : IAdapter
    {
        readonly List<IDevice> connected = new List<IDevice>();

        public event EventHandler<DeviceEventArgs> DeviceDiscovered;
        public event EventHandler<DeviceEventArgs> DeviceDisconnected;
        public event EventHandler<DeviceErrorEventArgs> DeviceConnectionLost;
        public event EventHandler ScanTimeoutElapsed;
        public bool IsScanning { get; private set; }
        public int ScanTimeout { get; set; } = 10000;
        public IList<IDevice> ConnectedDevices => connected.ToList();

        /// <summary>
        /// Reports the devices that advertise one of the wanted services, then scans on until the
        /// timeout, which raises ScanTimeoutElapsed, or until cancelled.
        /// </summary>
        public async Task StartScanningForDevicesAsync(Guid[] serviceUuids = null, Func<IDevice, bool> deviceFilter = null, bool allowDuplicatesKey = false, CancellationToken cancellationToken = default(CancellationToken))
        {
            IsScanning = true;
            Console.WriteLine("[ble] scanning for " + ScanTimeout + " ms");
            try
            {
                // All matching devices are reported at once, and the service filter checks each
                // device's full service list from the file. Plugin.BLE reports each device as its
                // advertisement arrives and matches advertised service UUIDs.
                foreach (var device in ReadDevices())
                {
                    if ((serviceUuids == null || device.Services.Any(s => serviceUuids.Contains(s.Id))) && (deviceFilter == null || deviceFilter(device)))
                        DeviceDiscovered?.Invoke(this, new DeviceEventArgs { Device = device });
                }
                await Task.Delay(ScanTimeout, cancellationToken);
                IsScanning = false;
                ScanTimeoutElapsed?.Invoke(this, System.EventArgs.Empty);
            }
            catch (TaskCanceledException)
            {
            }
            finally
            {
                IsScanning = false;
            }
        }

        static IEnumerable<BleDevice> ReadDevices()
        {
            var file = Environment.GetEnvironmentVariable("BLE_DEVICES_FILE");
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
                return Enumerable.Empty<BleDevice>();
            // A device without "rssi" reports -70, while Plugin.BLE reports the strength measured
            // from the radio signal.
            return JArray.Parse(File.ReadAllText(file)).Select(d => new BleDevice(
                Guid.Parse((string)d["id"]), (string)d["name"], (int?)d["rssi"] ?? -70, (string)d["error"],
                d["services"].Select(s => new BleService(Guid.Parse((string)s["id"]),
                    s["characteristics"].Select(c => new BleCharacteristic(Guid.Parse((string)c["id"]), (string)c["value"], (string)c["error"])).ToList<ICharacteristic>()))
                .ToList<IService>())).ToList();
        }

        public Task ConnectToDeviceAsync(IDevice device)
        {
            // A failure is thrown at once rather than through the returned task, as Plugin.BLE's
            // async method does.
            var bleDevice = (BleDevice)device;
            if (bleDevice.Error != null)
                throw new DeviceConnectionException(device.Id, device.Name, bleDevice.Error);
            bleDevice.State = DeviceState.Connected;
            connected.Add(device);
            Console.WriteLine("[ble] connected to " + device.Name + " (" + device.Id + ")");
            return Task.CompletedTask;
        }

        public Task DisconnectDeviceAsync(IDevice device)
        {
            if (connected.Remove(device))
            {
                ((BleDevice)device).State = DeviceState.Disconnected;
                Console.WriteLine("[ble] disconnected from " + device.Name);
                DeviceDisconnected?.Invoke(this, new DeviceEventArgs { Device = device });
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// The link to a connected device drops, as when it goes out of range.
        /// </summary>
        public void LoseConnection(IDevice device)
        {
            if (connected.Remove(device))
            {
                ((BleDevice)device).State = DeviceState.Disconnected;
                DeviceConnectionLost?.Invoke(this, new DeviceErrorEventArgs { Device = device, ErrorMessage = "Connection lost" });
            }
        }
    }

    public class BleDevice : IDevice
    {
        public BleDevice(Guid id, string name, int rssi, string error, IList<IService> services)
        {
            Id = id;
            Name = name;
            Rssi = rssi;
            Error = error;
            Services = services;
        }

        public Guid Id { get; }
        public string Name { get; }
        public int Rssi { get; }
        public string Error { get; }
        public IList<IService> Services { get; }
        public DeviceState State { get; internal set; }

        public Task<IList<IService>> GetServicesAsync() => Task.FromResult(Services);
    }

    public class BleService : IService
    {
        readonly IList<ICharacteristic> characteristics;

        public BleService(Guid id, IList<ICharacteristic> characteristics)
        {
            Id = id;
            this.characteristics = characteristics;
        }

        public Guid Id { get; }
        /// <summary>
        /// Name and IsPrimary are fixed here, while Plugin.BLE looks the name up among known
        /// service UUIDs and asks the device whether the service is primary.
        /// </summary>
        public string Name => "Unknown Service";
        public bool IsPrimary => true;

        public Task<IList<ICharacteristic>> GetCharacteristicsAsync() => Task.FromResult(characteristics);
    }

    public class BleCharacteristic : ICharacteristic
    {
        bool updating;

        public BleCharacteristic(Guid id, string hex, string error = null)
        {
            Id = id;
            Error = error;
            Value = Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
        }

        public event EventHandler<CharacteristicUpdatedEventArgs> ValueUpdated;
        public Guid Id { get; }
        public byte[] Value { get; private set; }
        public string Error { get; }
        public List<byte[]> Written { get; } = new List<byte[]>();

        public Task<byte[]> ReadAsync() => Error != null ? Task.FromException<byte[]>(new InvalidOperationException(Error)) : Task.FromResult(Value);

        public Task<bool> WriteAsync(byte[] data)
        {
            // Every write succeeds and is only recorded and printed as UTF-8 text, while
            // Plugin.BLE sends the bytes to the device and returns whether the write succeeded.
            Written.Add(data);
            Console.WriteLine("[ble] write " + Id + ": " + Encoding.UTF8.GetString(data));
            return Task.FromResult(true);
        }

        public Task StartUpdatesAsync()
        {
            updating = true;
            return Task.CompletedTask;
        }

        /// <summary>
        /// The device sends a new value; it is notified once updates are started.
        /// </summary>
        public void SetValue(byte[] value)
        {
            Value = value;
            if (updating)
                ValueUpdated?.Invoke(this, new CharacteristicUpdatedEventArgs(this));
        }
    }
}
