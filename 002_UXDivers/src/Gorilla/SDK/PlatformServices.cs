/*
 * Supplies the image-related platform services: screen-density folder names, the path of a
 * placeholder error image on disk, and the shared FFImageLoading service.
 */
using System.IO;
using System.Threading.Tasks;
using FFImageLoading;
using Xamarin.Forms;

namespace UXDivers.Gorilla.SDK
{
	/// <summary>
	/// Android screen densities; this device's own is xhdpi.
	/// </summary>
	public class EnvironmentInfo : IEnvironmentInfo
	{
		/// <summary>
		/// Indexed by the HostResolution value, so the two orders must match; for example, XHigh
		/// (3) gives "xhdpi".
		/// </summary>
		private static readonly string[] Densities = { "ldpi", "mdpi", "hdpi", "xhdpi", "xxhdpi", "xxxhdpi" };

		/// <summary>
		/// Any platform other than iOS is reported as Android.
		/// </summary>
		public HostPlatform PlatformType => Device.RuntimePlatform == Device.iOS ? HostPlatform.iOS : HostPlatform.Android;

		public string PlatformImagePostfix => GetPlatformImagePostfix(HostResolution.XHigh);

		public string GetPlatformImagePostfix(HostResolution resolution)
		{
			return Densities[(int)resolution];
		}
	}

	/// <summary>
	/// A one-pixel grey PNG written to the temporary folder.
	/// </summary>
	public class ErrorImage : IErrorImage
	{
		private const string Png = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVQI12P48ePHfwAJZAPMMqYE6wAAAABJRU5ErkJggg==";
		private readonly string _path = Path.Combine(Path.GetTempPath(), "gorilla-error-image.png");

		public Task Initialize()
		{
			// The file is written only when it is missing, so later runs reuse the copy already in
			// the temporary folder.
			return File.Exists(_path) ? Task.CompletedTask : File.WriteAllBytesAsync(_path, System.Convert.FromBase64String(Png));
		}

		public string GetErrorImagePath()
		{
			return _path;
		}
	}

	public class ImageServiceLocator : IImageServiceLocator
	{
		public IImageService Service => ImageService.Instance;
	}
}
