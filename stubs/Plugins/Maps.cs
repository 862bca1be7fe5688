// Stand-in for Xamarin.Forms.Maps (not served here): a map view that holds its region and pins
// without drawing them.
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Xamarin.Forms.Maps
{
    public struct Position
    {
        public Position(double latitude, double longitude)
        {
            // Kept as given; Xamarin.Forms.Maps clamps latitude to ±90 and wraps longitude.
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }

    public struct Distance
    {
        const double MetersPerMile = 1609.344;

        Distance(double meters)
        {
            Meters = meters;
        }

        public double Meters { get; }

        public static Distance FromMiles(double miles) => new Distance(miles * MetersPerMile);
    }

    public class MapSpan
    {
        public MapSpan(Position center, Distance radius)
        {
            Center = center;
            Radius = radius;
        }

        public Position Center { get; }
        public Distance Radius { get; }

        public static MapSpan FromCenterAndRadius(Position center, Distance radius) => new MapSpan(center, radius);
    }

    public enum PinType
    {
        Generic, Place, SavedPin, SearchResult
    }

    public class Pin
    {
        public PinType Type { get; set; }
        public Position Position { get; set; }
        public string Label { get; set; }

        public event EventHandler Clicked;

        public void SendTap() => Clicked?.Invoke(this, EventArgs.Empty);
    }

    public class Map : View
    {
        public Map(MapSpan region)
        {
            LastMoveToRegion = region;
        }

        public MapSpan LastMoveToRegion { get; }
        public bool IsShowingUser { get; set; }
        public IList<Pin> Pins { get; } = new List<Pin>();
    }
}
