// Stand-in for the Xamarin.Forms.GoogleMaps package (MapSpan), which NuGet does not serve here.
using System;

namespace Xamarin.Forms.GoogleMaps
{
    /// <summary>
    /// A region of the map: its centre and how many degrees of latitude and longitude it spans,
    /// on a sphere with the earth's mean radius.
    /// </summary>
    public sealed class MapSpan
    {
        const double EarthRadiusKm = 6371;
        const double EarthCircumferenceKm = EarthRadiusKm * 2 * Math.PI;
        /// <summary>One metre of latitude, the smallest span kept.</summary>
        const double MinimumRangeDegrees = 0.001 / EarthCircumferenceKm * 360;

        public MapSpan(Position center, double latitudeDegrees, double longitudeDegrees)
        {
            Center = center;
            LatitudeDegrees = Math.Min(Math.Max(latitudeDegrees, MinimumRangeDegrees), 90.0);
            LongitudeDegrees = Math.Min(Math.Max(longitudeDegrees, MinimumRangeDegrees), 180.0);
        }

        public Position Center { get; }

        public double LatitudeDegrees { get; }

        public double LongitudeDegrees { get; }

        /// <summary>Half of the shorter side of the region.</summary>
        public Distance Radius
        {
            get
            {
                var latKm = LatitudeDegrees / 360 * EarthCircumferenceKm;
                var lngKm = LongitudeDegrees / 360 * LatitudeCircumferenceKm(Center);
                return Distance.FromMeters(1000 * Math.Min(latKm, lngKm) / 2);
            }
        }

        /// <summary>The region centred on center whose sides are twice radius.</summary>
        public static MapSpan FromCenterAndRadius(Position center, Distance radius)
        {
            return new MapSpan(center,
                2 * radius.Kilometers / EarthCircumferenceKm * 360,
                2 * radius.Kilometers / LatitudeCircumferenceKm(center) * 360);
        }

        static double LatitudeCircumferenceKm(Position position)
        {
            return EarthCircumferenceKm * Math.Cos(position.Latitude * Math.PI / 180.0);
        }
    }
}
