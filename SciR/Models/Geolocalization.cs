/*
 * A position with latitude and longitude, and an altitude that may be absent.
 */
namespace SciR.Models
{
    public class Geolocalization
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double? Altitude { get; set; }
    }
}
