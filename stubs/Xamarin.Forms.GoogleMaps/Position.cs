// Stand-in for the Xamarin.Forms.GoogleMaps package (Position), which NuGet does not serve here.
using System;

namespace Xamarin.Forms.GoogleMaps
{
    /// <summary>
    /// A point on the earth in degrees; the latitude is clamped to -90..90 and the longitude to
    /// -180..180.
    /// </summary>
    public struct Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = Math.Min(Math.Max(latitude, -90.0), 90.0);
            Longitude = Math.Min(Math.Max(longitude, -180.0), 180.0);
        }

        public double Latitude { get; }

        public double Longitude { get; }
    }
}
