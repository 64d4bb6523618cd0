/*
 * A two-row bottom toolbar built on RCplus that writes to the "projecteur" key. Tapping
 * light_brightness or light_speed hides the bottom row and opens the top row with its brightness
 * or light set. Each option in those sets writes its code and closes the row at once. Otherwise a
 * 5-second timer closes the row after the last opening tap, and both openers share callNumber to
 * count pending timers.
 */
using System;

using Xamarin.Forms;

namespace Library_BLE_Xamarin.Components
{
    public partial class RCplus_bottom_toolbar : RCplus
    {
        // Timers still pending from the brightness and speed taps.
        int callNumber;

        public RCplus_bottom_toolbar()
        {
            InitializeComponent();

            // Set here before any tap can occur; option handlers read it again at tap time.
            this.mode_color = "projecteur";

            // Options send bare codes, 12 to 15 for brightness and 23 to 25 for speed, through
            // mode_color rather than the "[code,value]" form used with "c4".
            CreateEventChangeColorBottomToolbar(light_brightness_1, "12");
            CreateEventChangeColorBottomToolbar(light_brightness_2, "13");
            CreateEventChangeColorBottomToolbar(light_brightness_3, "14");
            CreateEventChangeColorBottomToolbar(light_brightness_4, "15");

            CreateEventChangeColorBottomToolbar(light_speed_1, "23");
            CreateEventChangeColorBottomToolbar(light_speed_2, "24");
            CreateEventChangeColorBottomToolbar(light_speed_3, "25");

            TapGestureRecognizer iconClickedEvent1 = new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1
            };

            iconClickedEvent1.Tapped += (object sender, EventArgs args) => {
                bottom_bot.IsVisible = false;
                bottom_top.IsVisible = true;

                // The brightness opener shows the brightness set inside the top row and hides the
                // light set.
                bottom_top_brightness.IsVisible = true;
                bottom_top_light.IsVisible = false;

                // Each tap starts its own timer; only the last one pending resets, so the row stays
                // open 5 seconds after the latest tap.
                callNumber++;
                Device.StartTimer(TimeSpan.FromMilliseconds(5000), () => {
                    callNumber--;
                    if (callNumber == 0) ResetBottomToolbar();
                    return false;
                });
            };

            light_brightness.GestureRecognizers.Add(iconClickedEvent1);

            TapGestureRecognizer iconClickedEvent = new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1
            };

            // The speed opener does the reverse and shows bottom_top_light; it shares callNumber,
            // so a recent tap on either opener keeps the row open.
            iconClickedEvent.Tapped += (object sender, EventArgs args) => {
                bottom_bot.IsVisible = false;
                bottom_top.IsVisible = true;

                bottom_top_brightness.IsVisible = false;
                bottom_top_light.IsVisible = true;

                callNumber++;
                Device.StartTimer(TimeSpan.FromMilliseconds(5000), () => {
                    callNumber--;
                    if (callNumber == 0) ResetBottomToolbar();
                    return false;
                });
            };

            light_speed.GestureRecognizers.Add(iconClickedEvent);
        }

        /// <summary>
        /// Restores the resting layout; callNumber is left as is, so a timer still pending will
        /// later call this again and repeat the same assignments.
        /// </summary>
        private void ResetBottomToolbar()
        {
            bottom_bot.IsVisible = true;
            bottom_top.IsVisible = false;
        }

        private void CreateEventChangeColorBottomToolbar(View icon, string color)
        {
            TapGestureRecognizer iconClickedEvent1 = new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1
            };

            iconClickedEvent1.Tapped += async (object sender, EventArgs args) =>
            {
                if (DeviceListVM != null)
                    await DeviceListVM.WriteToDeviceZALLAZO(this.mode_color, color);
                // Runs after the awaited write returns, and also when DeviceListVM is null, so an
                // option tap always closes the row.
                ResetBottomToolbar();
            };

            icon.GestureRecognizers.Add(iconClickedEvent1);
        }
    }
}
