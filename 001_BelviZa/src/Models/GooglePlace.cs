namespace BelviZa.Models
{
    /// <summary>
    /// Address and coordinates of one place, taken from the Places details reply.
    /// </summary>
    public class GooglePlace
    {
        public string FormattedAddress { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
