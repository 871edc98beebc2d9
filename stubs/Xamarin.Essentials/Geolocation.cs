// Stands in for Xamarin.Essentials Geolocation and Geocoding: the device stands at one place of a small table.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum GeolocationAccuracy { Default, Lowest, Low, Medium, High, Best }

    public class GeolocationRequest
    {
        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout)
        {
            DesiredAccuracy = accuracy;
            Timeout = timeout;
        }

        public GeolocationAccuracy DesiredAccuracy { get; }
        public TimeSpan Timeout { get; }
    }

    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }

    public class Placemark
    {
        public Location Location { get; set; }
        public string SubLocality { get; set; }
        public string Locality { get; set; }
        public string SubAdminArea { get; set; }
    }

    public static class Geolocation
    {
        static Location current = Geocoding.Places[0].Location;

        // Test-only: the place the device reports next (null: no fix).
        public static void SetLocation(Location location) => current = location;

        /// <summary>
        /// Ignores the request's accuracy and timeout and the token, and returns the last set
        /// location at once. Xamarin.Essentials asks the device and honours them.
        /// </summary>
        public static Task<Location> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken) => Task.FromResult(current);
    }

    public static class Geocoding
    {
        /// <summary>
        /// A fixed table, matched by a box of 0.09 degrees latitude and 0.15 longitude.
        /// Xamarin.Essentials geocodes through the platform's service instead.
        /// </summary>
        internal static readonly Placemark[] Places =
        {
            new Placemark { Location = new Location(51.5007, -0.1246), SubLocality = "Westminster", Locality = "London", SubAdminArea = "Greater London" },
            new Placemark { Location = new Location(53.4808, -2.2426), Locality = "Manchester", SubAdminArea = "Greater Manchester" },
            new Placemark { Location = new Location(53.3498, -6.2603), Locality = "Dublin", SubAdminArea = "County Dublin" },
            new Placemark { Location = new Location(54.0470, -2.8010), SubAdminArea = "Lancashire" },
        };

        // The places within 10 km of the location.
        public static Task<IEnumerable<Placemark>> GetPlacemarksAsync(Location location) =>
            Task.FromResult<IEnumerable<Placemark>>(Places.Where(p => Math.Abs(p.Location.Latitude - location.Latitude) < 0.09
                && Math.Abs(p.Location.Longitude - location.Longitude) < 0.15).ToList());
    }
}
