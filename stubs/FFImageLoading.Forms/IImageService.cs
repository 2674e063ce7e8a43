// Stand-in for the FFImageLoading package (FFImageLoading.IImageService), which NuGet does not serve here.
using FFImageLoading.Config;
using FFImageLoading.Work;

namespace FFImageLoading
{
	public interface IImageService
	{
		void Initialize(Configuration configuration);

		TaskParameter LoadUrl(string url);

		IImageLoaderTask LoadNow(TaskParameter parameters);

		void CancelWorkFor(IImageLoaderTask task);
	}
}
