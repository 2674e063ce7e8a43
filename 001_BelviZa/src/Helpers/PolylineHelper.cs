using System.Collections.Generic;
using Xamarin.Forms.GoogleMaps;

namespace BelviZa.Helpers
{
    public static class PolylineHelper
    {
        /// <summary>
        /// Decodes an encoded polyline: each value is a zigzag-encoded, 1e5-scaled difference from
        /// the previous one, written as 5-bit chunks plus 63, with 0x20 marking "more chunks".
        /// Latitude and longitude alternate, e.g. "_p~iF~ps|U" is (38.5, -120.2).
        /// </summary>
        public static IEnumerable<Position> Decode(string encodedPoints)
        {
            int index = 0;
            int latitude = 0;
            int longitude = 0;

            while (index < encodedPoints.Length)
            {
                latitude += NextValue(encodedPoints, ref index);
                longitude += NextValue(encodedPoints, ref index);
                yield return new Position(latitude / 1E5, longitude / 1E5);
            }
        }

        private static int NextValue(string encodedPoints, ref int index)
        {
            int result = 0;
            int shift = 0;
            int chunk;
            do
            {
                chunk = encodedPoints[index++] - 63;
                result |= (chunk & 0x1F) << shift;
                shift += 5;
            } while (chunk >= 0x20);

            return (result & 1) != 0 ? ~(result >> 1) : result >> 1;
        }
    }
}
