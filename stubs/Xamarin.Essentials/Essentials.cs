// Stand-in for the Xamarin.Essentials package (its build for this runtime throws for every device feature); the device stand-in answers these.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Not in the package: the phone's hardware, played by the device stand-in (stubs/Device).
    /// </summary>
    public static class Hardware
    {
        /// <summary>The GPS fix; null until the device has one.</summary>
        public static Location Gps { get; private set; }

        public static event Action GpsMoved;

        public static NetworkAccess Network = NetworkAccess.Internet;

        /// <summary>The file that camera and gallery picks return; null cancels the pick.</summary>
        public static string Photo;

        /// <summary>The base address of the reverse geocoder's web service (the Google geocoding API), which the phone calls with its own key.</summary>
        public static string GeocoderUrl;

        /// <summary>Shows one line on the phone's screen outside the app (dialer, share sheet, maps app, dialogs).</summary>
        public static Action<string> Screen = s => { };

        public static void MoveTo(Location location)
        {
            Gps = location;
            if (location != null)
                GpsMoved?.Invoke();
        }
    }

    public enum NetworkAccess
    {
        None,
        Internet
    }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess => Hardware.Network;
    }

    public static class PhoneDialer
    {
        public static void Open(string number) => Hardware.Screen("dial: " + number);
    }

    public class ShareTextRequest
    {
        public string Text { get; set; }

        public string Uri { get; set; }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareTextRequest request)
        {
            Hardware.Screen("share: " + string.Join(" | ", new[] { request.Text, request.Uri }.Where(s => !string.IsNullOrEmpty(s)).Select(s => s.Trim().Replace("\n", " "))));
            return Task.CompletedTask;
        }
    }

    public enum DistanceUnits
    {
        Kilometers,
        Miles
    }

    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public double CalculateDistance(Location to, DistanceUnits units) =>
            CalculateDistance(Latitude, Longitude, to.Latitude, to.Longitude, units);

        /// <summary>Great-circle (haversine) distance on a sphere of the earth's mean radius.</summary>
        public static double CalculateDistance(double latitudeStart, double longitudeStart, double latitudeEnd, double longitudeEnd, DistanceUnits units)
        {
            double Rad(double degrees) => degrees * Math.PI / 180;
            var dLat = Rad(latitudeEnd - latitudeStart);
            var dLon = Rad(longitudeEnd - longitudeStart);
            var a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) +
                Math.Cos(Rad(latitudeStart)) * Math.Cos(Rad(latitudeEnd)) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            var km = 6371 * 2 * Math.Asin(Math.Sqrt(a));
            return units == DistanceUnits.Miles ? km / 1.609344 : km;
        }
    }

    public enum GeolocationAccuracy
    {
        High,
        Best
    }

    public class GeolocationRequest
    {
        public GeolocationRequest()
        {
        }

        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout)
        {
            DesiredAccuracy = accuracy;
            Timeout = timeout;
        }

        public GeolocationAccuracy DesiredAccuracy { get; set; }

        public TimeSpan Timeout { get; set; }
    }

    public static class Geolocation
    {
        /// <summary>The current fix, or null (as after a timeout) when the device has none.</summary>
        public static Task<Location> GetLocationAsync(GeolocationRequest request) => Task.FromResult(Hardware.Gps);

        public static Task<Location> GetLastKnownLocationAsync() => Task.FromResult(Hardware.Gps);
    }

    public class Placemark
    {
        public string CountryCode { get; set; }
    }

    public static class Geocoding
    {
        /// <summary>Asks the geocoding web service for the addresses at the location, as the platform geocoder does.</summary>
        public static async Task<IEnumerable<Placemark>> GetPlacemarksAsync(Location location)
        {
            if (location == null)
                throw new ArgumentNullException(nameof(location));
            using (var client = new HttpClient { BaseAddress = new Uri(Hardware.GeocoderUrl) })
            {
                var latlng = string.Format(CultureInfo.InvariantCulture, "{0},{1}", location.Latitude, location.Longitude);
                using (var json = JsonDocument.Parse(await client.GetStringAsync("maps/api/geocode/json?key=phone&latlng=" + latlng)))
                {
                    return json.RootElement.GetProperty("results").EnumerateArray().Select(result =>
                    {
                        var country = result.GetProperty("address_components").EnumerateArray()
                            .FirstOrDefault(c => c.GetProperty("types").EnumerateArray().Any(t => t.GetString() == "country"));
                        return new Placemark { CountryCode = country.ValueKind == JsonValueKind.Object ? country.GetProperty("short_name").GetString() : null };
                    }).ToList();
                }
            }
        }
    }

    public enum NavigationMode
    {
        None,
        Driving
    }

    public class MapLaunchOptions
    {
        public NavigationMode NavigationMode { get; set; }
    }

    public static class Map
    {
        public static Task OpenAsync(Location location, MapLaunchOptions options)
        {
            Hardware.Screen(string.Format(CultureInfo.InvariantCulture, "map: {0},{1} {2}", location.Latitude, location.Longitude, options.NavigationMode.ToString().ToLower()));
            return Task.CompletedTask;
        }
    }
}
