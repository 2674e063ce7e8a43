using System.Threading.Tasks;
using FFImageLoading;

namespace UXDivers.Gorilla
{
	/// <summary>
	/// Parses JSON text into the objects that sample data binds to.
	/// </summary>
	public interface IJsonLoader
	{
		object LoadObject(string json);
	}

	/// <summary>
	/// Reads a named member of an object that IJsonLoader returned; null when it has none.
	/// </summary>
	public interface IJsonInspector
	{
		object GetProperty(object obj, string name);
	}

	public interface IDeviceSleep
	{
		void PreventAutoSleep();
	}

	public enum HostPlatform
	{
		Android,
		iOS,
		UWP
	}

	/// <summary>
	/// Screen densities, in the order of ImageProperties' ForceResolution values 0 to 5.
	/// </summary>
	public enum HostResolution
	{
		Low,
		Medium,
		High,
		XHigh,
		XXHigh,
		XXXHigh
	}

	/// <summary>
	/// The platform and screen of the device, as image paths name them.
	/// </summary>
	public interface IEnvironmentInfo
	{
		HostPlatform PlatformType { get; }

		/// <summary>
		/// The postfix for this device's own screen density.
		/// </summary>
		string PlatformImagePostfix { get; }

		string GetPlatformImagePostfix(HostResolution resolution);
	}

	/// <summary>
	/// The image shown where an image could not be loaded.
	/// </summary>
	public interface IErrorImage
	{
		Task Initialize();

		string GetErrorImagePath();
	}

	public interface IImageServiceLocator
	{
		IImageService Service { get; }
	}
}
