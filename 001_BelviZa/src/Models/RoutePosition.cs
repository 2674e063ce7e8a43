namespace BelviZa.Models
{
    /// <summary>
    /// A point of the route with its distance in kilometres from the driver's reported location.
    /// </summary>
    public class RoutePosition
    {
        public RoutePosition(double latitude, double longitude, double distance)
        {
            Latitude = latitude;
            Longitude = longitude;
            Distance = distance;
        }

        public double Latitude { get; }
        public double Longitude { get; }
        public double Distance { get; }
    }
}
