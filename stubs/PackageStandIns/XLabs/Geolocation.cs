// Stand-in for XLabs' resolver and geolocator (packages not served here). The GPS is a device: its
// position comes from the GPS_POSITION setting ("latitude,longitude"); without it, geolocation is off.
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace XLabs.Ioc
{
    public static class Resolver
    {
        /// <summary>
        /// The type is looked up in Xamarin.Forms' DependencyService rather than in the resolver
        /// that XLabs sets through Resolver.SetResolver.
        /// </summary>
        public static T Resolve<T>() where T : class => DependencyService.Get<T>();
    }
}

namespace XLabs.Platform.Services.Geolocation
{
    public class Position
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class PositionEventArgs : EventArgs
    {
        public PositionEventArgs(Position position)
        {
            Position = position;
        }

        public Position Position { get; }
    }

    public enum GeolocationError
    {
        PositionUnavailable,
        Unauthorized
    }

    public class PositionErrorEventArgs : EventArgs
    {
        public PositionErrorEventArgs(GeolocationError error)
        {
            Error = error;
        }

        public GeolocationError Error { get; }
    }

    public class GeolocationException : Exception
    {
        public GeolocationException(GeolocationError error) : base("A geolocation error occured: " + error)
        {
            Error = error;
        }

        public GeolocationError Error { get; }
    }

    public interface IGeolocator
    {
        event EventHandler<PositionErrorEventArgs> PositionError;
        event EventHandler<PositionEventArgs> PositionChanged;
        bool IsGeolocationEnabled { get; }
        Task<Position> GetPositionAsync(int timeout, CancellationToken? cancelToken, bool includeHeading = false);
        void StartListening(uint minTime, double minDistance, bool includeHeading = false);
    }

    public class Geolocator : IGeolocator
    {
        public event EventHandler<PositionErrorEventArgs> PositionError;
        public event EventHandler<PositionEventArgs> PositionChanged;

        public bool IsGeolocationEnabled => ReadPosition() != null;

        static Position ReadPosition()
        {
            var setting = Environment.GetEnvironmentVariable("GPS_POSITION");
            if (string.IsNullOrEmpty(setting))
                return null;
            var parts = setting.Split(',');
            return new Position { Latitude = double.Parse(parts[0], CultureInfo.InvariantCulture), Longitude = double.Parse(parts[1], CultureInfo.InvariantCulture) };
        }

        public Task<Position> GetPositionAsync(int timeout, CancellationToken? cancelToken, bool includeHeading = false)
        {
            // timeout and cancelToken are ignored and the answer comes at once, while XLabs waits
            // up to timeout for a fix.
            var position = ReadPosition();
            if (position == null)
                return Task.FromException<Position>(new GeolocationException(GeolocationError.PositionUnavailable));
            return Task.FromResult(position);
        }

        /// <summary>
        /// Reports the first fix at once, then every change (or the loss of the fix) seen at each
        /// minTime interval.
        /// </summary>
        public void StartListening(uint minTime, double minDistance, bool includeHeading = false)
        {
            Position last = null;
            // minDistance and includeHeading are ignored, and check always returns true, so the
            // timer never stops. XLabs ends updates through StopListening.
            Func<bool> check = () =>
            {
                var position = ReadPosition();
                if (position == null)
                    PositionError?.Invoke(this, new PositionErrorEventArgs(GeolocationError.PositionUnavailable));
                else if (last == null || position.Latitude != last.Latitude || position.Longitude != last.Longitude)
                {
                    last = position;
                    PositionChanged?.Invoke(this, new PositionEventArgs(position));
                }
                return true;
            };
            Device.BeginInvokeOnMainThread(() => check());
            Device.StartTimer(TimeSpan.FromMilliseconds(minTime), check);
        }
    }
}
