using System.Globalization;
using Xamarin.Forms;

namespace Library_BLE_Xamarin.Controllers
{
    /// <summary>
    /// What the app drives and what the device reports of itself, the saved settings, and the UUIDs
    /// of the services and characteristics read over BLE.
    /// </summary>
    public static class ConfigurationController
    {
        public static Hardwares Hardware { get; set; }
        public static bool UseMesures { get; set; }
        public static double FirmwareVersion { get; set; }
        public static double SoftwareVersion { get; set; }
        public static string DisplayNumber { get; set; }

        /// <summary>
        /// The hardware's name, as shown to the user.
        /// </summary>
        public static string DeviceTitle => Hardware.ToString();

        /// <summary>
        /// Two-letter code of the UI language, for example "en".
        /// </summary>
        public static string lang => CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;

        public static object GetProperties(string key, object defaultValue)
        {
            return Application.Current.Properties.TryGetValue(key, out var value) ? value : defaultValue;
        }

        /// <summary>
        /// Saved at once, so the setting survives a restart.
        /// </summary>
        public static void SetProperties(string key, object value)
        {
            Application.Current.Properties[key] = value;
            Application.Current.SavePropertiesAsync();
        }

        // The controller's private service and its four characteristics
        public const string ZALLAZO_PRIVATE_SERVICE = "5a414c4c-415a-4f00-0000-000000000000";
        public const string ZALLAZO_CHARACTERISTIC_ONE_UUID_STRING = "5a414c4c-415a-4f00-0000-000000000001";
        public const string ZALLAZO_CHARACTERISTIC_TWO_UUID_STRING = "5a414c4c-415a-4f00-0000-000000000002";
        public const string ZALLAZO_CHARACTERISTIC_THREE_UUID_STRING = "5a414c4c-415a-4f00-0000-000000000003";
        public const string ZALLAZO_CHARACTERISTIC_FOUR_UUID_STRING = "5a414c4c-415a-4f00-0000-000000000004";

        // MLDP: the data characteristic takes the written commands
        public const string MLDP_PRIVATE_SERVICE = "00035b03-58e6-07dd-021a-08123a000300";
        public const string MLDP_DATA_PRIVATE_CHAR = "00035b03-58e6-07dd-021a-08123a000301";

        // Device Information
        public const string DEVICE_INFO_SERVICE = "0000180a-0000-1000-8000-00805f9b34fb";
        public const string FIRMWARE_REVISION_STRING_CHAR = "00002a26-0000-1000-8000-00805f9b34fb";
        public const string HARDWARE_REVISION_STRING_CHAR = "00002a27-0000-1000-8000-00805f9b34fb";
        public const string SOFTWARE_REVISION_STRING_CHAR = "00002a28-0000-1000-8000-00805f9b34fb";

        // Generic Access
        public const string GAP_SERVICE = "00001800-0000-1000-8000-00805f9b34fb";
        public const string DEVICE_NAME_CHAR = "00002a00-0000-1000-8000-00805f9b34fb";
    }
}
