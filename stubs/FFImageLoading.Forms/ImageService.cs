// Stand-in for the FFImageLoading package (FFImageLoading.ImageService), which NuGet does not serve here.
using System;
using System.IO;
using FFImageLoading.Config;
using FFImageLoading.Work;

namespace FFImageLoading
{
	/// <summary>
	/// Downloads images with the configured HttpClient into a disk cache folder, one file per URL.
	/// </summary>
	public class ImageService : IImageService
	{
		public static IImageService Instance { get; } = new ImageService();

		readonly string _diskCachePath;
		Configuration _configuration = new Configuration();

		/// <param name="diskCachePath">Folder of the disk cache; by default a folder under the temp path.</param>
		public ImageService(string diskCachePath = null)
		{
			_diskCachePath = diskCachePath ?? Path.Combine(Path.GetTempPath(), "FFImageLoading");
		}

		public void Initialize(Configuration configuration)
		{
			_configuration = configuration;
		}

		public TaskParameter LoadUrl(string url)
		{
			return new TaskParameter(url);
		}

		public IImageLoaderTask LoadNow(TaskParameter parameters)
		{
			var task = new ImageLoaderTask(parameters, _configuration, _diskCachePath);
			task.Start();
			return task;
		}

		public void CancelWorkFor(IImageLoaderTask task)
		{
			task.Cancel();
		}
	}
}
