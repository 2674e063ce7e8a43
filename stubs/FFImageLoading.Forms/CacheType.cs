// Stand-in for the FFImageLoading package (FFImageLoading.Cache.CacheType), which NuGet does not serve here.
namespace FFImageLoading.Cache
{
	public enum CacheType
	{
		/// <summary>An image already in the disk cache is read from there instead of being downloaded.</summary>
		Disk
	}
}
