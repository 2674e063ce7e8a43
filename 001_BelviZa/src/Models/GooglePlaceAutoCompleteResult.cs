using System.Collections.Generic;
using Newtonsoft.Json;

namespace BelviZa.Models
{
    /// <summary>
    /// Reply of the Places autocomplete web service.
    /// </summary>
    public class GooglePlaceAutoCompleteResult
    {
        [JsonProperty("predictions")]
        public List<GooglePlaceAutoCompletePrediction> AutoCompletePlaces { get; set; }
    }

    public class GooglePlaceAutoCompletePrediction
    {
        [JsonProperty("place_id")]
        public string PlaceId { get; set; }

        [JsonProperty("structured_formatting")]
        public StructuredFormatting StructuredFormatting { get; set; }
    }

    /// <summary>
    /// The place name (MainText) and the rest of its address (SecondaryText).
    /// </summary>
    public class StructuredFormatting
    {
        [JsonProperty("main_text")]
        public string MainText { get; set; }

        [JsonProperty("secondary_text")]
        public string SecondaryText { get; set; }
    }
}
