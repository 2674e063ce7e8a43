using System.Collections.Generic;
using Newtonsoft.Json;

namespace BelviZa.Models
{
    /// <summary>
    /// Reply of the reverse geocoding web service; the most precise address comes first.
    /// </summary>
    public class GoogleGeocodingResult
    {
        [JsonProperty("results")]
        public List<GoogleResult> Results { get; set; }
    }

    public class GoogleResult
    {
        [JsonProperty("formatted_address")]
        public string FormattedAddress { get; set; }
    }
}
