/*
 * A Grid base for remote-control panels. Each tap helper attaches a single-tap recognizer to a
 * view, and a tap writes a command to the bound DeviceListViewModel through WriteToDeviceZALLAZO.
 * Colour and power taps go to the key held in mode_color, which subclasses set. Brightness and
 * speed taps go to the fixed key "c4" with a "[code,value]" payload. CreateEventVisibility writes
 * nothing and only changes which views are visible.
 */
using System;
using Library_BLE_Xamarin.ViewModels.BLE;
using Xamarin.Forms;

namespace Library_BLE_Xamarin.Components
{
    public class RCplus : Xamarin.Forms.Grid
    {
        /// <summary>
        /// The fixed key for brightness and speed writes; their payloads differ only in the first
        /// number, 4 or 6.
        /// </summary>
        readonly string m2b_conf4 = "c4";
        /// <summary>
        /// The key for colour and power writes; it stays null until a subclass sets it.
        /// </summary>
        public string mode_color { get; set; }

        /// <summary>
        /// Casts BindingContext on every read; a null context gives null, which each write handler
        /// checks.
        /// </summary>
        public DeviceListViewModel DeviceListVM
        {
            get
            {
                return (DeviceListViewModel)BindingContext;
            }
        }

        /// <summary>
        /// The colour string is sent unchanged, and mode_color is read at tap time, so changing it
        /// later redirects handlers that are already attached.
        /// </summary>
        public void CreateEventChangeColor(View icon, string color)
        {
            TapGestureRecognizer iconClickedEvent1 = new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1
            };

            iconClickedEvent1.Tapped += async (object sender, EventArgs args) => {
                // Nothing is written while the binding context is null.
                if (this.DeviceListVM != null)
                    await this.DeviceListVM.WriteToDeviceZALLAZO(this.mode_color, color);
            };

            icon.GestureRecognizers.Add(iconClickedEvent1);
        }

        public void CreateEventPowerColor(View icon)
        {
            TapGestureRecognizer iconClickedEvent1 = new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1
            };

            // A power tap sends "-1" under the same key as the colours.
            iconClickedEvent1.Tapped += async (object sender, EventArgs args) => {
                if (DeviceListVM != null)
                    await DeviceListVM.WriteToDeviceZALLAZO(this.mode_color, "-1");
            };

            icon.GestureRecognizers.Add(iconClickedEvent1);
        }

        public void CreateEventBrightnessColor(View icon, int val)
        {
            TapGestureRecognizer iconClickedEvent1 = new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1
            };

            // val is captured for each call, so a brightness icon made with 2 sends "[4,2]" to
            // "c4".
            iconClickedEvent1.Tapped += async (object sender, EventArgs args) => {
                if (DeviceListVM != null)
                    await DeviceListVM.WriteToDeviceZALLAZO(this.m2b_conf4, "[4," + val + "]");
            };

            icon.GestureRecognizers.Add(iconClickedEvent1);
        }

        public void CreateEventSpeedColor(View icon, int val)
        {
            TapGestureRecognizer iconClickedEvent1 = new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1
            };

            // Speed uses code 6, e.g. val 3 sends "[6,3]".
            iconClickedEvent1.Tapped += async (object sender, EventArgs args) =>
            {
                if (DeviceListVM != null)
                    await DeviceListVM.WriteToDeviceZALLAZO(this.m2b_conf4, "[6," + val + "]");
            };

            icon.GestureRecognizers.Add(iconClickedEvent1);
        }

        /// <summary>
        /// iconToShow1 must be non-null, because the tap toggles it without a check; every other
        /// view is optional and skipped when null.
        /// </summary>
        public void CreateEventVisibility(View iconClicked,
            View iconToShow1 = null, View iconToShow2 = null, View iconToShow3 = null, View iconToShow4 = null,
            View iconToHide1 = null, View iconToHide2 = null, View iconToHide3 = null, View iconToHide4 = null)
        {
            TapGestureRecognizer iconClickedEvent1 = new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1
            };

            // Shown views toggle, so a second tap reverses them; hidden views are forced off on
            // every tap and are not brought back by a second tap.
            iconClickedEvent1.Tapped += (object sender, EventArgs args) => {
                iconToShow1.IsVisible = !iconToShow1.IsVisible;

                if (iconToShow2 != null)
                {
                    iconToShow2.IsVisible = !iconToShow2.IsVisible;
                }

                if (iconToShow3 != null)
                {
                    iconToShow3.IsVisible = !iconToShow3.IsVisible;
                }

                if (iconToShow4 != null)
                {
                    iconToShow4.IsVisible = !iconToShow4.IsVisible;
                }

                // The hiding runs after the toggling, so a view passed in both lists always ends
                // up hidden.
                if (iconToHide1 != null)
                {
                    iconToHide1.IsVisible = false;
                }

                if (iconToHide2 != null)
                {
                    iconToHide2.IsVisible = false;
                }

                if (iconToHide3 != null)
                {
                    iconToHide3.IsVisible = false;
                }

                if (iconToHide4 != null)
                {
                    iconToHide4.IsVisible = false;
                }
            };

            iconClicked.GestureRecognizers.Add(iconClickedEvent1);
        }
    }
}
