// Stand-in for the Xamarin.Forms.GoogleMaps package (Distance), which NuGet does not serve here.
namespace Xamarin.Forms.GoogleMaps
{
    /// <summary>
    /// Stores a length in metres; miles convert in at 1609.344 metres each.
    /// </summary>
    public struct Distance
    {
        const double MetersPerMile = 1609.344;

        public Distance(double meters)
        {
            Meters = meters;
        }

        public double Meters { get; }

        public double Kilometers
        {
            get { return Meters / 1000; }
        }

        public static Distance FromMeters(double meters)
        {
            return new Distance(meters);
        }

        public static Distance FromMiles(double miles)
        {
            return new Distance(miles * MetersPerMile);
        }
    }
}
