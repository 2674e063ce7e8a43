// Stand-in for the FFImageLoading package (FFImageLoading.Work: IScheduledWork, IImageLoaderTask,
// ImageInformation, LoadingResult, ITransformation), which NuGet does not serve here.
namespace FFImageLoading.Work
{
	public interface IScheduledWork
	{
		void Cancel();
	}

	public interface IImageLoaderTask : IScheduledWork
	{
		/// <summary>True once the work has succeeded or failed.</summary>
		bool Completed { get; }
	}

	public class ImageInformation
	{
		/// <summary>The file that holds the loaded image.</summary>
		public string FilePath { get; internal set; }
	}

	public enum LoadingResult
	{
		Internet,
		DiskCache
	}

	public interface ITransformation
	{
		string Key { get; }
	}
}
