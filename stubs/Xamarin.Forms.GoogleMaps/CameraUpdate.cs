// Stand-in for the Xamarin.Forms.GoogleMaps package (CameraUpdate, CameraUpdateFactory), which NuGet does not serve here.
namespace Xamarin.Forms.GoogleMaps
{
    /// <summary>A move of the map's camera.</summary>
    public sealed class CameraUpdate
    {
        internal CameraUpdate(Position position)
        {
            Position = position;
        }

        internal Position Position { get; }
    }

    public static class CameraUpdateFactory
    {
        /// <summary>Centres the camera on position, keeping the zoom.</summary>
        public static CameraUpdate NewPosition(Position position)
        {
            return new CameraUpdate(position);
        }
    }
}
