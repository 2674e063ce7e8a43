// Stand-in for the Xamarin.Forms.GoogleMaps package (Pin, PinType, BitmapDescriptor, BitmapDescriptorFactory), which NuGet does not serve here.
namespace Xamarin.Forms.GoogleMaps
{
    public enum PinType
    {
        Place
    }

    public class Pin
    {
        public PinType Type { get; set; }

        public Position Position { get; set; }

        public string Label { get; set; }

        public string Address { get; set; }

        public object Tag { get; set; }

        /// <summary>The marker image; null shows the default marker.</summary>
        public BitmapDescriptor Icon { get; set; }
    }

    /// <summary>A marker image.</summary>
    public sealed class BitmapDescriptor
    {
        internal BitmapDescriptor(string bundleName)
        {
            BundleName = bundleName;
        }

        /// <summary>The image's file name in the app's resources.</summary>
        public string BundleName { get; }
    }

    public static class BitmapDescriptorFactory
    {
        public static BitmapDescriptor FromBundle(string bundleName)
        {
            return new BitmapDescriptor(bundleName);
        }
    }
}
