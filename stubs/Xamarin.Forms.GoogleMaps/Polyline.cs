// Stand-in for the Xamarin.Forms.GoogleMaps package (Polyline), which NuGet does not serve here.
using System.Collections.Generic;

namespace Xamarin.Forms.GoogleMaps
{
    /// <summary>A line drawn on the map through its positions.</summary>
    public class Polyline
    {
        public IList<Position> Positions { get; } = new List<Position>();

        public float StrokeWidth { get; set; } = 1f;
    }
}
