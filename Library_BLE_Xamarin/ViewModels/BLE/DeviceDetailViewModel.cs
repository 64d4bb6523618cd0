/*
 * Adapts a single Bluetooth LE device for display and maps its connection state to a text and a
 * colour.
 */
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using System;
using Xamarin.Forms;

namespace Library_BLE_Xamarin.ViewModels.BLE
{
    /// <summary>
    /// Wraps one IDevice for binding; every value except NameFromGAP, which notifies its own
    /// changes, is read live from the device, so Update must be called to refresh the UI.
    /// </summary>
    public class DeviceDetailViewModel : BaseViewModel
    {
        public IDevice Device { get; }

        public Guid Id => Device.Id;

        public bool IsConnected => Device.State == DeviceState.Connected;

        public int Rssi => Device.Rssi;
        public string Name => Device.Name;
        string _nameFromGAP;
        public string NameFromGAP { get => _nameFromGAP; set => SetProperty(ref _nameFromGAP, value); }

        public string State => Device.State.ToString();

        /// <summary>
        /// Compares the ToString text of the state, so Disconnected gives red, Connected gives
        /// green, and any other state falls back to white.
        /// </summary>
        public Color ColorState
        {
            get
            {
                if(State == "Disconnected") { return Color.Red; }
                else if(State == "Connected") { return Color.Green; }
                return Color.White;
            }
        }

        /// <summary>
        /// NameFromGAP starts as the advertised Name. Unlike the live properties, it then keeps its
        /// own value until it is set.
        /// </summary>
        public DeviceDetailViewModel(IDevice device)
        {
            Device = device;
            NameFromGAP = Name;
        }

        /// <summary>
        /// ColorState is raised here because it is derived from State and has no notification of
        /// its own.
        /// </summary>
        public void Update ()
        {
            RaisePropertyChanged(nameof(Id));
            RaisePropertyChanged(nameof(Rssi));
            RaisePropertyChanged(nameof(Name));
            RaisePropertyChanged(nameof(State));
            RaisePropertyChanged(nameof(IsConnected));

            RaisePropertyChanged(nameof(Name));
            RaisePropertyChanged(nameof(State));
            RaisePropertyChanged(nameof(ColorState));
        }

    }
}
