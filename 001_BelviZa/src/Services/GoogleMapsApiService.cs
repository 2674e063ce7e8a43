/*
 * Builds request paths for the Places autocomplete and details, geocoding and directions web
 * services, appending the settings key, and sends each through Get, which turns the JSON reply
 * into the asked type. Details are read by hand from a JObject: formatted_address and
 * geometry.location's lat and lng.
 */
using BelviZa.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace BelviZa.Services
{
	/// <summary>
	/// Calls the Google Maps web services at the address and with the key of the app settings.
	/// A reply with a non-success status gives null.
	/// </summary>
	public class GoogleMapsApiService : IGoogleMapsApiService
	{
		private string ApiBaseAddress = AppSettingsManager.Settings["GoogleMapsApiUrl"];
		private string ApiKey = AppSettingsManager.Settings["GoogleMapsApiKey"];

		public Task<GooglePlaceAutoCompleteResult> GetPlaces(string text, string countryCode)
		{
			// The search text is escaped so that spaces or an & stay inside the input value.
			return Get<GooglePlaceAutoCompleteResult>($"maps/api/place/autocomplete/json?input={Uri.EscapeDataString(text)}&components=country:{countryCode}&key={ApiKey}");
		}

		/// <summary>
		/// Null when the place is unknown: the details reply then has no "result".
		/// </summary>
		public async Task<GooglePlace> GetPlaceDetails(string placeId)
		{
			// A non-success status gives null from Get, so the ?. turns both that and a reply
			// without "result" into null.
			var result = (await Get<JObject>($"maps/api/place/details/json?placeid={Uri.EscapeDataString(placeId)}&key={ApiKey}"))?["result"];
			if (result == null)
				return null;

			var location = result["geometry"]["location"];
			return new GooglePlace
			{
				FormattedAddress = (string)result["formatted_address"],
				Latitude = (double)location["lat"],
				Longitude = (double)location["lng"]
			};
		}

		public Task<GoogleGeocodingResult> GetAddresses(double latitude, double longitude)
		{
			// Invariant formatting keeps '.' as the decimal separator under any device culture,
			// e.g. "52.5,13.4" rather than "52,5,13,4".
			return Get<GoogleGeocodingResult>(FormattableString.Invariant($"maps/api/geocode/json?latlng={latitude},{longitude}&key={ApiKey}"));
		}

		public Task<GoogleDirection> GetDirections(string originLatitude, string originLongitude, string destinationLatitude, string destinationLongitude)
		{
			return Get<GoogleDirection>($"maps/api/directions/json?origin={originLatitude},{originLongitude}&destination={destinationLatitude},{destinationLongitude}&key={ApiKey}");
		}

		private async Task<T> Get<T>(string path) where T : class
		{
			// Each call makes its own client based at the settings address and disposes it when
			// the reply is read.
			using (var httpClient = new HttpClient { BaseAddress = new Uri(ApiBaseAddress) })
			{
				var response = await httpClient.GetAsync(path).ConfigureAwait(false);
				if (!response.IsSuccessStatusCode)
					return null;

				return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
			}
		}
	}
}
