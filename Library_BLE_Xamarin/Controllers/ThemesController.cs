/*
 * Switches the app's colour theme by overwriting eight colour entries in the application resource
 * dictionary. It then saves the chosen theme name and asks each existing characteristic and
 * service view model of the device list to update. Views that read these keys as dynamic resources
 * take the new colours from the dictionary. Calling it with the current theme name simply writes
 * the same colours again.
 */
using Library_BLE_Xamarin.Controllers;
using Xamarin.Forms;

namespace Library_BLE_Xamarin.Controllers
{
    public static class ThemesController
    {

        #region Change theme

        /// <summary>
        /// Accepts "light", "old", "brownie", "sugar" and "playa". Any other value, including null
        /// or "dark", falls through to the dark palette.
        /// </summary>
        public static void ChangeTheme(string theme)
        {
            if (theme == "light")
            {
                // Every branch writes the same eight keys, so a switch never leaves a colour from
                // the previous theme in place. A new key therefore has to be added to every
                // branch, including the final one.
                Xamarin.Forms.Application.Current.Resources["zallazoColorBackground"] = Color.FromHex("f0f0f0");
                Xamarin.Forms.Application.Current.Resources["zallazoColorCell"]       = Color.FromHex("CFD8DC");
                Xamarin.Forms.Application.Current.Resources["zallazoColorSelected"]   = Color.FromHex("37a741");
                Xamarin.Forms.Application.Current.Resources["zallazoColorAlerts"]     = Color.FromHex("455A64");
                Xamarin.Forms.Application.Current.Resources["zallazoTitle"]           = Color.FromHex("455A64");
                Xamarin.Forms.Application.Current.Resources["zallazoColorPicker"]      = Color.FromHex("455A64");
                Xamarin.Forms.Application.Current.Resources["zallazoColorWeather"]     = Color.FromHex("78909C");
                Xamarin.Forms.Application.Current.Resources["zallazoTextTimeslots"]    = Color.FromHex("78909C");
            }
            else if (theme == "old")
            {
                // In this palette and the brownie one, alert, title and picker text are white, and
                // the weather and time-slot text share one light grey.
                Xamarin.Forms.Application.Current.Resources["zallazoColorBackground"] = Color.FromHex("36657f");
                Xamarin.Forms.Application.Current.Resources["zallazoColorCell"]       = Color.FromHex("64b0bb");
                Xamarin.Forms.Application.Current.Resources["zallazoColorSelected"]   = Color.FromHex("00CC00");
                Xamarin.Forms.Application.Current.Resources["zallazoColorAlerts"]     = Color.White;
                Xamarin.Forms.Application.Current.Resources["zallazoTitle"]           = Color.White;
                Xamarin.Forms.Application.Current.Resources["zallazoColorPicker"]      = Color.White;
                Xamarin.Forms.Application.Current.Resources["zallazoColorWeather"]     = Color.FromHex("e0e0e0");
                Xamarin.Forms.Application.Current.Resources["zallazoTextTimeslots"]    = Color.FromHex("e0e0e0");
            }
            else if (theme == "brownie")
            {
                // Uses the same text colours as the old palette, but with a brown background,
                // orange cells and a pale yellow selection.
                Xamarin.Forms.Application.Current.Resources["zallazoColorBackground"] = Color.FromHex("7B4A12");
                Xamarin.Forms.Application.Current.Resources["zallazoColorCell"]       = Color.FromHex("E49135");
                Xamarin.Forms.Application.Current.Resources["zallazoColorSelected"]   = Color.FromHex("EFDD6F");
                Xamarin.Forms.Application.Current.Resources["zallazoColorAlerts"]     = Color.White;
                Xamarin.Forms.Application.Current.Resources["zallazoTitle"]           = Color.White;
                Xamarin.Forms.Application.Current.Resources["zallazoColorPicker"]      = Color.White;
                Xamarin.Forms.Application.Current.Resources["zallazoColorWeather"]     = Color.FromHex("e0e0e0");
                Xamarin.Forms.Application.Current.Resources["zallazoTextTimeslots"]    = Color.FromHex("e0e0e0");
            }
            else if (theme == "sugar")
            {
                // Alerts take the cell colour here, while title and picker text stay white.
                Xamarin.Forms.Application.Current.Resources["zallazoColorBackground"] = Color.FromHex("cfd8dc");
                Xamarin.Forms.Application.Current.Resources["zallazoColorCell"]       = Color.FromHex("C2486C");
                Xamarin.Forms.Application.Current.Resources["zallazoColorSelected"]   = Color.FromHex("7CA19C");
                Xamarin.Forms.Application.Current.Resources["zallazoColorAlerts"]     = Color.FromHex("C2486C");
                Xamarin.Forms.Application.Current.Resources["zallazoTitle"]           = Color.White;
                Xamarin.Forms.Application.Current.Resources["zallazoColorPicker"]      = Color.White;
                Xamarin.Forms.Application.Current.Resources["zallazoColorWeather"]     = Color.FromHex("e0e0e0");
                Xamarin.Forms.Application.Current.Resources["zallazoTextTimeslots"]    = Color.FromHex("e0e0e0");
            }
            else if (theme == "playa")
            {
                // Time-slot text reuses the background colour. In every other palette it matches
                // the weather colour instead.
                Xamarin.Forms.Application.Current.Resources["zallazoColorBackground"] = Color.FromHex("FFF0AA");
                Xamarin.Forms.Application.Current.Resources["zallazoColorCell"]       = Color.FromHex("56BAEC");
                Xamarin.Forms.Application.Current.Resources["zallazoColorSelected"]   = Color.FromHex("B0E57C");
                Xamarin.Forms.Application.Current.Resources["zallazoColorAlerts"]     = Color.FromHex("56BAEC");
                Xamarin.Forms.Application.Current.Resources["zallazoTitle"]           = Color.FromHex("5472C0");
                Xamarin.Forms.Application.Current.Resources["zallazoColorPicker"]      = Color.FromHex("5472C0");
                Xamarin.Forms.Application.Current.Resources["zallazoColorWeather"]     = Color.White;
                Xamarin.Forms.Application.Current.Resources["zallazoTextTimeslots"]    = Color.FromHex("FFF0AA");
            }
            else
            {
                // Rewriting theme means an unknown name is saved as "dark". The stored setting
                // therefore always names one of the six palettes this method knows.
                theme = "dark";
                Xamarin.Forms.Application.Current.Resources["zallazoColorBackground"] = Color.FromHex("1b2836");
                Xamarin.Forms.Application.Current.Resources["zallazoColorCell"]       = Color.FromHex("314660");
                Xamarin.Forms.Application.Current.Resources["zallazoColorSelected"]   = Color.FromHex("267f00");
                Xamarin.Forms.Application.Current.Resources["zallazoColorAlerts"]     = Color.White;
                Xamarin.Forms.Application.Current.Resources["zallazoTitle"]           = Color.White;
                Xamarin.Forms.Application.Current.Resources["zallazoColorPicker"]      = Color.White;
                Xamarin.Forms.Application.Current.Resources["zallazoColorWeather"]     = Color.FromHex("8899a6");
                Xamarin.Forms.Application.Current.Resources["zallazoTextTimeslots"]    = Color.FromHex("8899a6");
            }
            ConfigurationController.SetProperties("theme", theme);
            // When DeviceListVM is null, only the resources and the saved setting change. Each
            // characteristic and the service are checked separately because any of them may still
            // be null.
            if (MainController.BleController.DeviceListVM != null)
            {
                if (MainController.BleController.DeviceListVM.Characteristic1 != null)
                    MainController.BleController.DeviceListVM.Characteristic1.UpdateValues();
                if (MainController.BleController.DeviceListVM.Characteristic2 != null)
                    MainController.BleController.DeviceListVM.Characteristic2.UpdateValues();
                if (MainController.BleController.DeviceListVM.Characteristic3 != null)
                    MainController.BleController.DeviceListVM.Characteristic3.UpdateValues();
                if (MainController.BleController.DeviceListVM.Characteristic4 != null)
                    MainController.BleController.DeviceListVM.Characteristic4.UpdateValues();
                if (MainController.BleController.DeviceListVM.ServiceZALLAZO != null)
                    MainController.BleController.DeviceListVM.ServiceZALLAZO.Update();
            }
        }

        #endregion

    }
}
