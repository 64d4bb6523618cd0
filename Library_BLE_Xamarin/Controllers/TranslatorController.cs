/*
 * A fixed table of display texts, built with each instance and read only through the string
 * indexer. Callers may build keys by joining parts, so "theme_" + "dark" reaches "Dark theme".
 */
using System.Collections.Generic;

namespace Library_BLE_Xamarin.Controllers
{
    /// <summary>
    /// English texts by key; an unknown key returns the key itself.
    /// </summary>
    public class TranslatorController
    {
        /// <summary>
        /// Keys are compared case-sensitively, so "Rain" is found but "rain" comes back as itself.
        /// Each entry is added with Add, so a key repeated in this initializer would make
        /// construction throw. The two permission_location texts end and begin with a space so that
        /// a word can be placed between them.
        /// </summary>
        readonly Dictionary<string, string> texts = new Dictionary<string, string>
        {
            { "ble_unknow_state", "Bluetooth state unknown" },
            { "ble_not_avaible", "Bluetooth is not available" },
            { "ble_not_allowed", "Bluetooth is not allowed" },
            { "ble_warming_up", "Bluetooth is warming up" },
            { "ble_on", "Bluetooth is on" },
            { "ble_turning_off", "Bluetooth is turning off" },
            { "ble_off", "Bluetooth is off" },
            { "scanning", "Scanning" },
            { "scan_error", "Scan error" },
            { "select_device", "Select a device" },
            { "connecting", "Connecting" },
            { "connection_error", "Connection error" },
            { "connection_lost", "Connection lost" },
            { "device_connected", "Device connected" },
            { "disconnected", "Disconnected" },
            { "no_connected_device", "No connected device" },
            { "no_device_found", "No device found" },
            { "search_for_device_again", "Search again" },
            { "use_demo_mode", "Use demo mode" },
            { "demo_mode", "Demo mode" },
            { "writing", "Writing" },
            { "writing_error", "Writing error" },
            { "refresh", "Refreshing" },
            { "permission_location_1", "Allow the location permission, so that the " },
            { "permission_location_2", " can be found over Bluetooth." },
            { "help_brivitix_ph", "pH: the controller measures the water's pH and doses pH minus or pH plus to keep it at the set point. The green dot shows that the pump is running." },
            { "help_brivitix_orp", "ORP: the controller measures the redox potential in mV and runs the chlorinator to keep it at the set point. The green dot shows that it is running." },
            { "weather_sunrise", "Sunrise" },
            { "weather_sunset", "Sunset" },
            { "Thunderstorm", "Thunderstorm" },
            { "Drizzle", "Drizzle" },
            { "Rain", "Rain" },
            { "Snow", "Snow" },
            { "Mist", "Mist" },
            { "Smoke", "Smoke" },
            { "Haze", "Haze" },
            { "Dust", "Dust" },
            { "Fog", "Fog" },
            { "Sand", "Sand" },
            { "Ash", "Volcanic ash" },
            { "Squall", "Squalls" },
            { "Tornado", "Tornado" },
            { "Clear", "Clear sky" },
            { "Clouds", "Clouds" },
            { "settings", "Settings" },
            { "cancel", "Cancel" },
            { "theme_dark", "Dark theme" },
            { "theme_light", "Light theme" },
            { "theme_old", "Old theme" },
            { "theme_brownie", "Brownie theme" },
            { "theme_sugar", "Sugar theme" },
            { "theme_playa", "Playa theme" },
            { "stay_connected_background", "Stay connected in background" },
        };

        /// <summary>
        /// The null check comes first because TryGetValue throws on a null key, so a null key comes
        /// back as null. Example: this["ble_off"] gives "Bluetooth is off", while
        /// this["theme_blue"] gives "theme_blue".
        /// </summary>
        public string this[string key] => key != null && texts.TryGetValue(key, out var text) ? text : key;
    }
}
