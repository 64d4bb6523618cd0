/*
 * Fetches current weather for a latitude and longitude from a public weather web service. It turns
 * the JSON reply into a Weather object with display strings for humidity, conditions, wind,
 * temperature, sunrise and sunset. GetDataFromService performs the request and parsing, and
 * returns null on any failure. GetWeather sets IsWeatherOk and the static Refreshed flag only
 * after every field has converted. Otherwise the title carries an error text.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Library_BLE_Xamarin.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace Library_BLE_Xamarin.Controllers
{
    public static class WeatherController
    {
        /// <summary>
        /// Set to true after a successful parse; nothing in this class clears it.
        /// </summary>
        public static bool Refreshed;

        // One client for every request, so each refresh does not leave a connection behind.
        static readonly HttpClient httpClient = new HttpClient();

        public static async Task<Weather> GetWeather(string lat, string lon)
        {
            Weather weather = new Weather();
            weather.IsWeatherOk = false;

            string key = "YOUR_OPENWEATHERMAP_API_KEY";
            // The request is awaited outside the try block, but GetDataFromService catches its own
            // errors and returns null, which the else branch below turns into an error title.
            JContainer weatherData = await GetDataFromService("http://api.openweathermap.org/data/2.5/weather?lat=" + lat + "&lon=" + lon + "&lang=" + ConfigurationController.lang + "&appid=" + key).ConfigureAwait(false);

            try
            {
                if (weatherData != null)
                {
                    if (weatherData["weather"] != null)
                    {
                        weather.Title = (string) weatherData["name"];
                        weather.Humidity = (string) weatherData["main"] ["humidity"] + " %";
                        // The main condition name is looked up in the translator. The description
                        // is used exactly as the service returns it, in the language sent with the
                        // request.
                        weather.Visibility = MainController.Translator[(string) weatherData["weather"][0] ["main"]] + " (" + (string) weatherData["weather"][0] ["description"] + ")";
                        weather.Icon = "ic_" + (string) weatherData["weather"][0]["icon"];

                        double wind_mps = (double) weatherData["wind"]["speed"];
                        // The service gives m/s: 5 m/s gives "18 KmH / 11.2 MpH".
                        double wind_mph = Math.Round((wind_mps*2.23694), 1);
                        double wind_kmh = Math.Round((wind_mps*3.6), 1);
                        weather.WindMpH = wind_mph.ToString();
                        weather.WindKmH = wind_kmh.ToString();
                        weather.Wind = wind_kmh + " KmH / " + wind_mph + " MpH";

                        // The temperature is read as kelvin: 293.15 K gives 20°C and 68°F.
                        double temp_kelvin = (double) weatherData["main"]["temp"];
                        double temp_fahrenheit = Math.Round(((temp_kelvin*(9.0 / 5)) - 459.67), 1);
                        double temp_celcius = Math.Round(temp_kelvin - 273.15, 1); 
                        weather.TemperatureCelsius = temp_celcius + "°C";
                        weather.TemperatureFahrenheit = temp_fahrenheit + "°F";
                        weather.Temperature = temp_celcius + "°C / " + temp_fahrenheit + "°F";

                        DateTime dt_unix = new System.DateTime(1970, 1, 1, 0, 0, 0, 0);
                        // Sunrise and sunset arrive as Unix seconds in UTC and are converted to
                        // device local time. The label shows the current offset in hours, such as
                        // "UTC 2".
                        DateTime dt_sunrise_UTC = dt_unix.AddSeconds((double) weatherData["sys"]["sunrise"]);
                        DateTime dt_sunset_UTC = dt_unix.AddSeconds((double) weatherData["sys"]["sunset"]);
                        TimeSpan ts = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now);
                        DateTime dt_sunrise = DateTime.SpecifyKind(dt_sunrise_UTC, DateTimeKind.Utc).ToLocalTime();
                        DateTime dt_sunset = DateTime.SpecifyKind(dt_sunset_UTC, DateTimeKind.Utc).ToLocalTime();
                        weather.Sunrise = MainController.Translator["weather_sunrise"] + ": " + dt_sunrise.TimeOfDay + " (UTC " + ts.TotalHours + ")";
                        weather.Sunset  = MainController.Translator["weather_sunset"]  + ": " + dt_sunset.TimeOfDay  + " (UTC " + ts.TotalHours + ")";

                        weather.IsWeatherOk = true;
                        Refreshed = true;
                    }
                    else 
                    {
                        // Without a weather array, the reply's message field becomes the title.
                        weather.Title = (string) weatherData["message"]; 
                    }
                }
                else 
                {
                    weather.Title = "Weather response error";
                }
            }
			catch (Exception exception) { weather.Title = "Weather response error"; MvvmCross.Platform.Mvx.Trace(exception.Message, "Weather response error"); }
            return weather;
        }

        public async static Task<JContainer> GetDataFromService(string queryString)
        {
            JContainer data = null;
            try
            {
                HttpResponseMessage response = await httpClient.GetAsync(queryString);
                if (response != null)
                {
                    // The body is read whatever the status code, so an error reply is still parsed
                    // and reaches GetWeather.
                    string jsonString = response.Content.ReadAsStringAsync().Result;
                    // The cast needs a JSON object or array; a bare value makes it throw, and the
                    // catch turns that into a toast and a null result.
                    data = (JContainer)JsonConvert.DeserializeObject(jsonString);
                }
            }
			catch (Exception exception) { MainController.UserDialogs.Toast("Get data from weather service error: " + exception.Message); }
            return data;
        }
    }
}
