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
        public GeolocationRequest(GeolocationAccuracy accuracy) { DesiredAccuracy = accuracy; }

        public GeolocationAccuracy DesiredAccuracy { get; }
    }

    public class Location
    {
        public Location() { }

        public Location(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double? Altitude { get; set; }
    }

    public static class Geolocation
    {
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
