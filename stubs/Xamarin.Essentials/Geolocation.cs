// Stand-in for Xamarin.Essentials.Geolocation: the position fix comes from SCIR_LOCATION "lat,lon"; no fix when unset.
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum GeolocationAccuracy { Best }

    public class GeolocationRequest
    {
        // The fix has one accuracy, so the one asked for changes nothing.
        public GeolocationRequest(GeolocationAccuracy accuracy) { }
    }

    public class Location
    {
        public Location() { }

        public Location(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }

        public double Latitude { get; }
        public double Longitude { get; }
        public double? Altitude { get; }
    }

    public static class Geolocation
    {
        /// <summary>
        /// The request and the cancellation token are ignored and the fix comes back at once,
        /// unlike Xamarin.Essentials, which can cancel the request.
        /// </summary>
        public static Task<Location> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken) => Task.FromResult(Fix());

        public static Task<Location> GetLastKnownLocationAsync() => Task.FromResult(Fix());

        static Location Fix()
        {
            var v = Environment.GetEnvironmentVariable("SCIR_LOCATION");
            if (string.IsNullOrEmpty(v))
                return null;
            var p = v.Split(',');
            return new Location(double.Parse(p[0], CultureInfo.InvariantCulture), double.Parse(p[1], CultureInfo.InvariantCulture));
        }
    }

    public class FeatureNotEnabledException : InvalidOperationException { }
}
