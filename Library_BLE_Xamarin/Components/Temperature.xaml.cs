/*
 * Builds a foldable weather panel: tapping the temperature part or icon flips four elements'
 * visibility, and tapping refresh shows a loading dialog, updates the location's position, then
 * fetches weather for its coordinates and stores it on that location.
 */
using System;
using Xamarin.Forms;
using Library_BLE_Xamarin.Controllers;
using Library_BLE_Xamarin.ViewModels;
using Library_BLE_Xamarin.Models;

namespace Library_BLE_Xamarin.Components
{	
	public partial class Temperature : BaseGrid
	{
		public Temperature()
		{
			InitializeComponent ();

			var tapFold = new TapGestureRecognizer ();

			tapFold.NumberOfTapsRequired = 1;
			// Each visibility is inverted rather than set, so the four elements keep whatever
			// pairing the XAML gives them at start.
			tapFold.Tapped += (object sender, EventArgs args) => {
				WeaterRefresh.IsVisible = !WeaterRefresh.IsVisible;
				WeaterPart.IsVisible  = !WeaterPart.IsVisible;
				WeaterUnfold.IsVisible = !WeaterUnfold.IsVisible;
				WeaterFold.IsVisible = !WeaterFold.IsVisible;
			};

			TemperaturePart.GestureRecognizers.Add(tapFold);
			TemperatureIcon.GestureRecognizers.Add(tapFold);

			var tapRefresh = new TapGestureRecognizer();

			tapRefresh.NumberOfTapsRequired = 1;
			tapRefresh.Tapped += async (object sender, EventArgs args) => {	
				MainController.UserDialogs.ShowLoading(MainController.Translator["refresh"]);
				// The position is awaited first so the weather request uses the fresh latitude and
				// longitude.
				await bindingContext.Location.GetPosition();
				bindingContext.Location.Weather = await WeatherController.GetWeather(bindingContext?.Location?.Latitude, bindingContext?.Location?.Longitude);		
				MainController.UserDialogs.HideLoading();
			};

			WeaterRefresh.GestureRecognizers.Add(tapRefresh);

		}
	}
}
