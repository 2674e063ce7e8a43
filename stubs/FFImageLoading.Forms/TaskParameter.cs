// Stand-in for the FFImageLoading package (FFImageLoading.Work.TaskParameter), which NuGet does not serve here.
using System;
using FFImageLoading.Cache;

namespace FFImageLoading.Work
{
	/// <summary>
	/// What to load and the callbacks to report to; each method returns this parameter so calls chain.
	/// </summary>
	public class TaskParameter
	{
		internal TaskParameter(string path)
		{
			Path = path;
		}

		internal string Path { get; }

		internal CacheType? CacheType { get; private set; }

		internal Action<ImageInformation, LoadingResult> OnSuccess { get; private set; }

		internal Action<Exception> OnError { get; private set; }

		internal Action<IScheduledWork> OnFinish { get; private set; }

		public TaskParameter WithCache(CacheType cacheType)
		{
			CacheType = cacheType;
			return this;
		}

		public TaskParameter Success(Action<ImageInformation, LoadingResult> action)
		{
			OnSuccess = action;
			return this;
		}

		public TaskParameter Error(Action<Exception> action)
		{
			OnError = action;
			return this;
		}

		public TaskParameter Finish(Action<IScheduledWork> action)
		{
			OnFinish = action;
			return this;
		}
	}
}
