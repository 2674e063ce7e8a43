/*
 * Declares asynchronous place queries: text autocomplete within a country, place details by id,
 * address lookup from coordinates, and directions between two points.
 */
using BelviZa.Models;
using System.Threading.Tasks;

namespace BelviZa.Services
{
    public interface IGoogleMapsApiService
    {
        Task<GooglePlaceAutoCompleteResult> GetPlaces(string text, string countryCode);
        Task<GooglePlace> GetPlaceDetails(string placeId);
        Task<GoogleGeocodingResult> GetAddresses(double latitude, double longitude);
        /// <summary>
        /// These coordinates are strings, while GetAddresses takes doubles.
        /// </summary>
        Task<GoogleDirection> GetDirections(string originLatitude, string originLongitude, string destinationLatitude, string destinationLongitude);
    }
}
