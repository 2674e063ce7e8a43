/*
 * Holds a named location whose id, latitude and longitude are all strings, not numbers.
 */
namespace BelviZa.Helpers.NorlelorRelated.ApiModel
{
    public class LocationViewModel
    {
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public string LocationID { get; set; }
        public string LocationName { get; set; }
    }


}
