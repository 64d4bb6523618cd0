/*
 * A time picker that snaps any chosen time to the nearest whole or half hour whenever its Time
 * property changes.
 */
using System;
using Library_BLE_Xamarin.DependencyServices;
using Xamarin.Forms.Xaml;

namespace Library_BLE_Xamarin.Components
{
    public partial class TimePickerCustom : Xamarin.Forms.TimePicker
    {
        public TimePickerCustom()
        {
            InitializeComponent();

            WidthRequest = 90;   

            // Assigning Time inside this handler raises PropertyChanged again. The second pass
            // sees 0 or 30 minutes and stops, so the handler does not loop.
            PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == Xamarin.Forms.TimePicker.TimeProperty.PropertyName)
                {
                    if (((TimePickerCustom)sender).Time.Minutes != 0 && ((TimePickerCustom)sender).Time.Minutes != 30) 
                    {
                        // Minutes 0 to 14 round down to the hour, 15 to 44 go to half past, and 45
                        // and above move to the next hour. Seconds are dropped, and 23:50 becomes
                        // 00:00 because the hour wraps modulo 24.
                        if (((TimePickerCustom)sender).Time.Minutes < 15)
                        {
                            ((TimePickerCustom)sender).Time = new TimeSpan(((TimePickerCustom)sender).Time.Hours,      0, 0);

                        }
                        else if (((TimePickerCustom)sender).Time.Minutes >= 15 && ((TimePickerCustom)sender).Time.Minutes < 45)
                        {
                            ((TimePickerCustom)sender).Time = new TimeSpan(((TimePickerCustom)sender).Time.Hours,     30, 0);
                        }
                        else if (((TimePickerCustom)sender).Time.Minutes >= 45)
                        {
                            ((TimePickerCustom)sender).Time = new TimeSpan((((TimePickerCustom)sender).Time.Hours + 1) % 24,  0, 0);
                        }
                    }
                }
            };
        }
    }
}
