using System.Collections.Generic;
using Newtonsoft.Json;

namespace BelviZa.Models
{
    /// <summary>
    /// Reply of the Directions web service; Routes is empty when no route was found.
    /// </summary>
    public class GoogleDirection
    {
        [JsonProperty("routes")]
        public List<GoogleRoute> Routes { get; set; }
    }

    public class GoogleRoute
    {
        [JsonProperty("overview_polyline")]
        public OverviewPolyline OverviewPolyline { get; set; }
    }

    /// <summary>
    /// The whole route as one encoded polyline.
    /// </summary>
    public class OverviewPolyline
    {
        [JsonProperty("points")]
        public string Points { get; set; }
    }
}
