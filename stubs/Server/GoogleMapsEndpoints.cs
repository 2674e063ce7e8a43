// Stands in for the Google Maps web API (Places autocomplete and details, reverse geocoding, Directions),
// computed from the places in places.json; paths and JSON as Google's web service has them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using static Server.ServerApp;

namespace Server
{
    public static class GoogleMapsEndpoints
    {
        const double EarthRadius = 6371000;

        public static void Map(WebApplication app)
        {
            var store = app.Services.GetService(typeof(Store)) as Store;

            app.MapGet("/maps/api/place/autocomplete/json", async (string input, string components, string key) =>
            {
                if (input != null && store.SlowSearches.TryGetValue(input, out var slow))
                    await slow;
                // Any non-empty key is accepted by all four endpoints, so only a missing key gets
                // REQUEST_DENIED. Google also denies a key it does not know or that is not enabled
                // for the API.
                if (string.IsNullOrEmpty(key))
                    return Denied(new { predictions = new object[0] });
                if (string.IsNullOrWhiteSpace(input))
                    return Json(new { predictions = new object[0], status = "INVALID_REQUEST" });
                var countries = (components ?? "").Split('|').Where(c => c.StartsWith("country:", StringComparison.OrdinalIgnoreCase)).Select(c => c.Substring(8)).ToList();
                var words = input.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
                // Only places from places.json are searched. A place matches when its "name,
                // address" contains every input word anywhere, case-insensitively, and the first
                // five matches in file order are returned. Google predicts from its whole index
                // and ranks its results.
                var predictions = countries.Count > 0 && !countries.Contains(store.CountryCode, StringComparer.OrdinalIgnoreCase) ? new List<object>()
                    : store.Places.Select(p => new { p, description = p.name + ", " + p.address })
                        .Where(x => words.All(w => x.description.IndexOf(w, StringComparison.OrdinalIgnoreCase) >= 0))
                        .Take(5).Select(x => (object)new
                        {
                            x.description,
                            matched_substrings = words.Select(w => new { length = w.Length, offset = x.description.IndexOf(w, StringComparison.OrdinalIgnoreCase) }).ToList(),
                            x.p.place_id,
                            reference = x.p.place_id,
                            structured_formatting = new { main_text = x.p.name, secondary_text = x.p.address },
                            terms = x.description.Split(", ").Select((t, i) => new { offset = x.description.IndexOf(t, StringComparison.Ordinal), value = t }).ToList(),
                            types = new[] { "establishment", "point_of_interest" },
                        }).ToList();
                return Json(new { predictions, status = predictions.Count > 0 ? "OK" : "ZERO_RESULTS" });
            });

            app.MapGet("/maps/api/place/details/json", (string placeid, string place_id, string key) =>
            {
                if (string.IsNullOrEmpty(key))
                    return Denied(new { html_attributions = new object[0] });
                var id = placeid ?? place_id;
                if (string.IsNullOrEmpty(id))
                    return Json(new { html_attributions = new object[0], status = "INVALID_REQUEST" });
                var p = store.Places.FirstOrDefault(x => x.place_id == id);
                return p == null
                    ? Json(new { html_attributions = new object[0], status = "NOT_FOUND" })
                    : Json(new { html_attributions = new object[0], result = Result(store, p), status = "OK" });
            });

            // Reverse geocoding returns up to five places.json entries within 50 km of the point.
            // Google returns street addresses, routes and administrative areas for a point.
            app.MapGet("/maps/api/geocode/json", (string latlng, string key) =>
            {
                if (string.IsNullOrEmpty(key))
                    return Denied(new { results = new object[0] });
                if (!TryPoint(latlng, out var lat, out var lng))
                    return Json(new { results = new object[0], status = "INVALID_REQUEST" });
                // The nearest places within 50 km, nearest first.
                var results = store.Places.Select(p => new { p, d = Distance(lat, lng, p.lat, p.lng) }).Where(x => x.d <= 50000).OrderBy(x => x.d).Take(5)
                    .Select(x => Result(store, x.p)).ToList();
                return Json(new { results, status = results.Count > 0 ? "OK" : "ZERO_RESULTS" });
            });

            app.MapGet("/maps/api/directions/json", (string origin, string destination, string key) =>
            {
                if (string.IsNullOrEmpty(key))
                    return Denied(new { routes = new object[0], geocoded_waypoints = new object[0] });
                if (!TryEndpoint(store, origin, out var a) || !TryEndpoint(store, destination, out var b))
                    return Json(new { geocoded_waypoints = new object[0], routes = new object[0], status = "NOT_FOUND" });
                // The route is the straight span between the two ends with one leg and one step,
                // and its duration comes from a fixed speed. Google's Directions follows the road
                // network and can return several steps, with durations from road speeds.
                var meters = Distance(a.lat, a.lng, b.lat, b.lng);
                // Points every 250 m along the great circle (at most 100); one point when the ends are within 20 m.
                var count = meters < 20 ? 1 : Math.Min(100, Math.Max(2, (int)Math.Ceiling(meters / 250) + 1));
                // Intermediate points are interpolated linearly in latitude and longitude between
                // the ends. With count 5, for example, the fractions are 0, 0.25, 0.5, 0.75 and 1.
                var points = Enumerable.Range(0, count).Select(i => count == 1 ? (a.lat, a.lng) : Between(a.lat, a.lng, b.lat, b.lng, (double)i / (count - 1))).ToList();
                var polyline = Encode(points);
                // Driving time at 40 km/h.
                var seconds = (int)Math.Round(meters / (40000.0 / 3600));
                var distance = new { text = meters >= 1000 ? (meters / 1000).ToString("0.0", CultureInfo.InvariantCulture) + " km" : Math.Round(meters) + " m", value = (int)Math.Round(meters) };
                var minutes = Math.Max(1, (int)Math.Round(seconds / 60.0));
                var duration = new { text = minutes + (minutes == 1 ? " min" : " mins"), value = seconds };
                var start = new { a.lat, a.lng };
                var end = new { b.lat, b.lng };
                return Json(new
                {
                    geocoded_waypoints = new[] { new { geocoder_status = "OK", a.place_id }, new { geocoder_status = "OK", b.place_id } },
                    routes = new[]
                    {
                        new
                        {
                            bounds = new { northeast = new { lat = Math.Max(a.lat, b.lat), lng = Math.Max(a.lng, b.lng) }, southwest = new { lat = Math.Min(a.lat, b.lat), lng = Math.Min(a.lng, b.lng) } },
                            copyrights = "Map data",
                            legs = new[]
                            {
                                new
                                {
                                    distance, duration, start_address = a.address, end_address = b.address, start_location = start, end_location = end,
                                    steps = new[] { new { distance, duration, start_location = start, end_location = end, polyline = new { points = polyline }, travel_mode = "DRIVING", html_instructions = "Head to " + b.name } },
                                },
                            },
                            overview_polyline = new { points = polyline },
                            summary = a.name + " to " + b.name,
                            warnings = new string[0],
                            waypoint_order = new int[0],
                        },
                    },
                    status = "OK",
                });
            });
        }

        static IResult Denied(object empty)
        {
            var reply = Newtonsoft.Json.Linq.JObject.FromObject(empty);
            reply["error_message"] = "The provided API key is invalid.";
            reply["status"] = "REQUEST_DENIED";
            return Json(reply);
        }

        static object Result(Store store, Place p) => new
        {
            address_components = new object[]
            {
                new { long_name = p.name, short_name = p.name, types = new[] { "point_of_interest", "establishment" } },
                new { long_name = store.CountryName, short_name = store.CountryCode.ToUpperInvariant(), types = new[] { "country", "political" } },
            },
            formatted_address = p.address,
            geometry = new
            {
                location = new { p.lat, p.lng },
                location_type = "ROOFTOP",
                viewport = new { northeast = new { lat = p.lat + 0.0014, lng = p.lng + 0.0014 }, southwest = new { lat = p.lat - 0.0014, lng = p.lng - 0.0014 } },
            },
            p.name,
            p.place_id,
            types = new[] { "establishment", "point_of_interest" },
        };

        static bool TryPoint(string text, out double lat, out double lng)
        {
            lat = lng = 0;
            var parts = (text ?? "").Split(',');
            return parts.Length == 2
                && double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out lat)
                && double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out lng)
                && Math.Abs(lat) <= 90 && Math.Abs(lng) <= 180;
        }

        /// <summary>"lat,lng" (named after the nearest place within 1 km) or "place_id:ID".</summary>
        static bool TryEndpoint(Store store, string text, out Place place)
        {
            place = null;
            if (text != null && text.StartsWith("place_id:"))
                return (place = store.Places.FirstOrDefault(p => p.place_id == text.Substring(9))) != null;
            if (!TryPoint(text, out var lat, out var lng))
                return false;
            var near = store.Places.OrderBy(p => Distance(lat, lng, p.lat, p.lng)).FirstOrDefault(p => Distance(lat, lng, p.lat, p.lng) <= 1000);
            var coords = lat.ToString(CultureInfo.InvariantCulture) + "," + lng.ToString(CultureInfo.InvariantCulture);
            place = new Place { lat = lat, lng = lng, name = near?.name ?? coords, address = near?.address ?? coords, place_id = near?.place_id };
            return true;
        }

        /// <summary>Great-circle distance in metres.</summary>
        public static double Distance(double lat1, double lng1, double lat2, double lng2)
        {
            double r(double deg) => deg * Math.PI / 180;
            var h = Math.Pow(Math.Sin(r(lat2 - lat1) / 2), 2) + Math.Cos(r(lat1)) * Math.Cos(r(lat2)) * Math.Pow(Math.Sin(r(lng2 - lng1) / 2), 2);
            return 2 * EarthRadius * Math.Asin(Math.Min(1, Math.Sqrt(h)));
        }

        static (double, double) Between(double lat1, double lng1, double lat2, double lng2, double f) => (lat1 + (lat2 - lat1) * f, lng1 + (lng2 - lng1) * f);

        /// <summary>Google's encoded polyline algorithm: deltas of 1e-5 degrees, zig-zag, 5-bit chunks plus 63.</summary>
        public static string Encode(IEnumerable<(double lat, double lng)> points)
        {
            var sb = new StringBuilder();
            long lastLat = 0, lastLng = 0;
            foreach (var (lat, lng) in points)
            {
                long la = (long)Math.Round(lat * 1e5), ln = (long)Math.Round(lng * 1e5);
                Chunk(sb, la - lastLat);
                Chunk(sb, ln - lastLng);
                lastLat = la;
                lastLng = ln;
            }
            return sb.ToString();
        }

        static void Chunk(StringBuilder sb, long value)
        {
            var v = value < 0 ? ~(value << 1) : value << 1;
            while (v >= 0x20)
            {
                sb.Append((char)((0x20 | (v & 0x1f)) + 63));
                v >>= 5;
            }
            sb.Append((char)(v + 63));
        }
    }
}
