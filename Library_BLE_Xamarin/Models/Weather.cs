/*
 * Plain holder of weather texts already formatted for display, with Celsius and Fahrenheit and
 * km/h and mph variants beside Temperature and Wind. It computes nothing, and IsWeatherOk is one
 * more settable flag.
 */
namespace Library_BLE_Xamarin.Models
{
    /// <summary>
    /// The weather at the phone's position, as texts ready to show.
    /// </summary>
    public class Weather
    {
        public bool IsWeatherOk { get; set; }
        public string Title { get; set; }
        public string Temperature { get; set; }
        public string TemperatureCelsius { get; set; }
        public string TemperatureFahrenheit { get; set; }
        public string Humidity { get; set; }
        public string Visibility { get; set; }
        public string Icon { get; set; }
        public string Wind { get; set; }
        public string WindKmH { get; set; }
        public string WindMpH { get; set; }
        public string Sunrise { get; set; }
        public string Sunset { get; set; }
    }
}
