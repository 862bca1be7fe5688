// Stand-in for Xam.Plugin.Geolocator (not served here): the GPS switch and the fix that the
// person gives; with no fix the request times out.
using System;
using System.Threading.Tasks;

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public interface IGeolocator
    {
        bool IsGeolocationEnabled { get; }
        double DesiredAccuracy { get; set; }
        Task<Position> GetPositionAsync(int timeoutMilliseconds);
    }
}

namespace Plugin.Geolocator
{
    using Plugin.Geolocator.Abstractions;

    public class Geolocator : IGeolocator
    {
        public bool IsGeolocationEnabled { get; set; } = true;
        public double DesiredAccuracy { get; set; }

        /// <summary>The fix the device would report, or null when it has none.</summary>
        public Position Fix { get; set; }

        public Task<Position> GetPositionAsync(int timeoutMilliseconds)
        {
            if (!IsGeolocationEnabled || Fix == null)
                return Task.FromException<Position>(new TimeoutException("No location fix within " + timeoutMilliseconds + " ms"));
            return Task.FromResult(new Position { Latitude = Fix.Latitude, Longitude = Fix.Longitude });
        }
    }

    public static class CrossGeolocator
    {
        public static Geolocator Current { get; } = new Geolocator();
    }
}
