/*
 * A slider that writes its rounded value to the bound DeviceListViewModel under Mode, debounced
 * through one-shot timers. Each positive change starts a 300 ms timer, and only the timer that
 * finds none still pending sends its value.
 */
using System;
using Library_BLE_Xamarin.ViewModels.BLE;
using Library_BLE_Xamarin.ViewModels.Parts;
using Xamarin.Forms;

namespace Library_BLE_Xamarin.Components.Parts
{
    public partial class SliderCustom : Slider
    {
        /// <summary>
        /// Counts the timers started but not yet fired; a write happens only when this drops back
        /// to zero.
        /// </summary>
        private int callNumber = 0;

        public string Mode { get; set; }

        public DeviceListViewModel DeviceListVM {
            get {
                return (DeviceListViewModel)BindingContext;
            }
        }

        public SliderCustom()
        {
            InitializeComponent();

            this.WidthRequest = 220;

            this.ValueChanged += (sender, e) =>
            {
                // Rounds half away from zero, e.g. 2.5 gives 3; values that round to 0 or below
                // start no timer and are never sent.
                var val = Math.Round(((Slider)sender).Value, MidpointRounding.AwayFromZero);
                if (val > 0)
                {
                    callNumber++;

                    Device.StartTimer(TimeSpan.FromMilliseconds(300), () => {
                        callNumber--;

                        if(callNumber == 0)
                        {
                            // Sends the value captured when this timer started, as text, e.g. "3".
                            DeviceListVM?.WriteToDeviceZALLAZO(Mode, val.ToString());
                        }

                        // Returning false makes the timer fire once.
                        return false;
                    });
                }
            };
        }
    }
}
