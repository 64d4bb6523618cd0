/*
 * Keeps the device's latitude, longitude, a status line and the latest weather as bindable
 * properties. GetPosition is the entry point: it runs Setup when no geolocator exists yet, or when
 * location is now enabled but nothing is listening. It then requests one position and writes the
 * result or the failure into the properties on the captured scheduler. Position-change events call
 * GetPosition again and request weather until WeatherController reports a successful refresh.
 * Errors in these steps are shown as alerts.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Library_BLE_Xamarin.DependencyServices;
using Library_BLE_Xamarin.ViewModels;
using XLabs.Ioc;
using XLabs.Platform.Services.Geolocation;
using Xamarin.Forms;

namespace Library_BLE_Xamarin.Controllers
{
    public class LocationController : BaseViewModel
    {
        #region public

        /// <summary>
        /// This text is shown until the first position request finishes, and is then replaced by
        /// coordinates or an error text.
        /// </summary>
        private string _status = "Searching for position...";
        private bool _isLocationOk = false;
        private string _latitude = "";
        private string _longitude = "";
        /// <summary>
        /// Starts as an empty Weather, so bindings see an object before any fetch completes.
        /// </summary>
        private Models.Weather _weather = new Models.Weather();

        public string Status {
            get { return _status; }
            // Each setter raises PropertyChanged only when the value actually changes, so storing
            // the same coordinates again does not notify bindings.
            set { if (value != _status) { _status = value; RaisePropertyChanged(() => Status); } }
        }
        public bool IsLocationOk {
            get { return _isLocationOk; }
            set { if (value != _isLocationOk) { _isLocationOk = value; RaisePropertyChanged(() => IsLocationOk); } }
        }
        public string Latitude {
            get { return _latitude; }
            set { if (value != _latitude) { _latitude = value; RaisePropertyChanged(() => Latitude); } }
        }
        public string Longitude {
            get { return _longitude; }
            set { if (value != _longitude) { _longitude = value; RaisePropertyChanged(() => Longitude); } }
        }
        public Models.Weather Weather {
            get { return _weather; }
            set { if (value != _weather) { _weather = value; RaisePropertyChanged(() => Weather); } }
        }

        #endregion


        /// <summary>
        /// Picks the geolocator for the current platform once, then subscribes to position updates
        /// or asks the platform to turn location on; GetPosition runs it again once location is on.
        /// </summary>
        private void Setup()
        {
            try
            {
                if (geolocator == null)                      
                {
                    // iOS resolves the geolocator through the XLabs container and Android through
                    // the Forms DependencyService. On any other platform it stays null and the
                    // rest of the setup is skipped.
                    if (Device.OS == TargetPlatform.iOS) geolocator = Resolver.Resolve<IGeolocator>();                          
                    else if (Device.OS == TargetPlatform.Android) geolocator = DependencyService.Get<IGeolocator>();        
                }

                if (geolocator != null)
                {
                    if (geolocator.IsGeolocationEnabled)
                    {
                        // Handlers are attached only when geolocation is enabled; if it is
                        // disabled here, a later call subscribes once it is turned on.
                        geolocator.PositionError  += OnListeningError;
                        geolocator.PositionChanged += OnPositionChanged;
                        geolocator.StartListening(30000, 0, true);   
                        // This flag stops GetPosition from calling Setup again, which would attach
                        // both handlers a second time.
                        isListening = true;
                    }
                    else 
                    {
                        Status = "Geolocation is disabled";
                        if (Device.OS == TargetPlatform.iOS) Resolver.Resolve<ILocationManagerZALLAZO>().EnableGPS();  
                        else if (Device.OS == TargetPlatform.Android) DependencyService.Get<ILocationManagerZALLAZO>().EnableGPS();	
                    }
                }
            }
			catch (Exception e) { MainController.UserDialogs.Alert(e.Message, "Setup location error"); }
        }

        async void OnPositionChanged(object sender, PositionEventArgs e)
        {
            try
            {
                await GetPosition();
                // Refreshed is static and set by the weather controller only after a successful
                // parse, so later position changes stop requesting weather.
                if (!WeatherController.Refreshed)
                {
                    Weather = await WeatherController.GetWeather(Latitude, Longitude);
                }
            }
			catch (Exception exception) { MainController.UserDialogs.Alert(exception.Message, "Position changed error"); }
        }

        private static void OnListeningError(object sender, PositionErrorEventArgs e)
        {
        }

        /// <summary>
        /// The scheduler is captured from the thread that constructs the controller. The
        /// continuation in GetPosition runs there, so its property changes reach bindings on that
        /// context.
        /// </summary>
        private readonly TaskScheduler scheduler = TaskScheduler.FromCurrentSynchronizationContext();
        private CancellationTokenSource cancelSource;
        private IGeolocator geolocator;
        private bool isListening;
        public async Task GetPosition()
        {
            // For example, if location was off at the first call, Setup only asked to enable it.
            // Once location is on, this condition runs Setup again to subscribe.
            if (geolocator == null || (!isListening && geolocator.IsGeolocationEnabled))
            {
                Setup();
            }

            try
            {
                cancelSource = new CancellationTokenSource();

                if (geolocator != null)
                {
                    // The continuation handles the fault, cancel and success cases itself, so
                    // awaiting it does not rethrow a failed position request.
                    await geolocator.GetPositionAsync(10000, cancelSource.Token, true).ContinueWith(t =>
                    {
                        if (t.IsFaulted)
                        {
                            // The inner exception is cast to GeolocationException. If it is
                            // another type the cast throws, which faults the continuation so the
                            // catch below shows an alert.
                            Status = ((GeolocationException)t.Exception.InnerException).Error.ToString();
                            IsLocationOk = false;
                        }
                        else if (t.IsCanceled)
                        {
                            Status = "Canceled";
                            IsLocationOk = false;
                        }
                        else
                        {
                            // N4 keeps four decimals, and the replacement turns a comma decimal
                            // separator into a dot, so 48.85661 gives "48.8566" in any culture.
                            // These strings are passed straight into the weather query.
                            Latitude = t.Result.Latitude.ToString("N4").Replace(",", ".");
                            Longitude = t.Result.Longitude.ToString("N4").Replace(",", ".");
                            Status = Latitude + ", " + Longitude;
                            IsLocationOk = true;
                        }
                    }, scheduler);
                }
            }
			catch (Exception e) { MainController.UserDialogs.Alert(e.Message, "Get position error"); }
        }

    }
}
