namespace BelviZa.Models
{
    /// <summary>
    /// A picked pickup or drop-off point.
    /// </summary>
    public class Place
    {
        public string Name { get; set; }
        public string Address { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
