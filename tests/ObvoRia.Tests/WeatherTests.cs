/*
 * These tests drive the location controller held by MainController through the GPS_POSITION
 * environment variable. They wait for weather to load at the set position, fold and unfold the
 * Temperature view by tapping its named parts, and switch to a position where the lookup fails and
 * back again. With no position set, they check that the location settings screen is requested.
 * GPS_POSITION is process-wide, so each test that changes it sets it back to App.Paris before it
 * ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Library_BLE_Xamarin.Components;
using Library_BLE_Xamarin.Controllers;
using Xamarin.Forms;
using Xunit;

namespace ObvoRia.Tests
{
    public class WeatherTests
    {
        /// <summary>
        /// Reads MainController.Location on every access, so tests see whichever controller it
        /// holds at that moment.
        /// </summary>
        static LocationController Location => MainController.Location;

        [Fact]
        public async Task TheWeatherAtThePositionIsShown()
        {
            await App.Started;
            await App.WaitFor(() => Location.Weather.IsWeatherOk);
            // Status joins latitude and longitude with a comma and a space, as in "48.8566,
            // 2.3522".
            Assert.Equal(("48.8566", "2.3522", "48.8566, 2.3522", true), (Location.Latitude, Location.Longitude, Location.Status, Location.IsLocationOk));

            var weather = Location.Weather;
            Assert.Equal(("Paris", "18.5°C / 65.3°F", "63 %", "18 KmH / 11.2 MpH", "Clouds (scattered clouds)", "ic_03d"),
                (weather.Title, weather.Temperature, weather.Humidity, weather.Wind, weather.Visibility, weather.Icon));
            // Sunrise text starts with the local time of day taken from the Unix timestamp,
            // followed by a UTC offset; checking only the prefix keeps the test independent of how
            // the offset is written.
            Assert.StartsWith("Sunrise: " + DateTimeOffset.FromUnixTimeSeconds(1765696860).ToLocalTime().TimeOfDay + " (UTC ", weather.Sunrise);
            Assert.StartsWith("Sunset: " + DateTimeOffset.FromUnixTimeSeconds(1765726500).ToLocalTime().TimeOfDay + " (UTC ", weather.Sunset);
        }

        [Fact]
        public async Task TemperatureFoldsAndRefreshesWhereTheServerHasNoObservation()
        {
            await App.Started;
            var temperature = ((StackLayout)App.Page.Content).Children.OfType<Temperature>().Single();
            View Part(string name) => temperature.FindByName<View>(name);
            // Visibility of the four named parts, in the order listed, so each folding state can
            // be compared as one array.
            bool[] Folding() => new[] { "WeaterRefresh", "WeaterPart", "WeaterUnfold", "WeaterFold" }.Select(name => Part(name).IsVisible).ToArray();

            // Folded, only the unfold control shows; tapping the icon shows refresh, the weather
            // part and the fold control, and hides unfold.
            Assert.Equal(new[] { false, false, true, false }, Folding());
            await App.OnMain(() => App.Tap(Part("TemperatureIcon")));
            Assert.Equal(new[] { true, true, false, true }, Folding());

            // At 10,10 the server answers "city not found", weather is marked not OK, and Status
            // shows the coordinates to four decimals.
            Environment.SetEnvironmentVariable("GPS_POSITION", "10,10");
            await App.OnMain(() => App.Tap(Part("WeaterRefresh")));
            await App.WaitFor(() => Location.Weather.Title == "city not found");
            Assert.False(Location.Weather.IsWeatherOk);
            Assert.Equal("10.0000, 10.0000", Location.Status);

            Environment.SetEnvironmentVariable("GPS_POSITION", App.Paris);
            await App.OnMain(() => App.Tap(Part("WeaterRefresh")));
            await App.WaitFor(() => Location.Weather.Title == "Paris");
            // Tapping the weather part folds the view back to the state seen at the start.
            await App.OnMain(() => App.Tap(Part("TemperaturePart")));
            Assert.Equal(new[] { false, false, true, false }, Folding());
        }

        [Fact]
        public async Task WithGeolocationOffTheLocationSettingsOpen()
        {
            await App.Started;
            var statuses = new List<string>();
            // App.Output(mark) is read against this mark to find the settings request logged after
            // it.
            var mark = App.Mark();
            LocationController location = null;
            Environment.SetEnvironmentVariable("GPS_POSITION", null);
            // A fresh controller is built and queried on the main thread; its handler records
            // Status after every property change, so the first entry is the status set while no
            // position is available.
            await App.OnMain(async () =>
            {
                location = new LocationController();
                location.PropertyChanged += (sender, e) => statuses.Add(location.Status);
                await location.GetPosition();
            });
            Environment.SetEnvironmentVariable("GPS_POSITION", App.Paris);

            Assert.Equal("Geolocation is disabled", statuses.First());
            Assert.Contains("[android] start activity android.settings.LOCATION_SOURCE_SETTINGS", App.Output(mark));

            // Turned on later, the position is followed and its weather loaded, as none was yet.
            WeatherController.Refreshed = false;
            // The same controller is queried again now that the position is restored.
            await App.OnMain(() => location.GetPosition());
            await App.WaitFor(() => location.Weather.IsWeatherOk);
        }
    }
}
