// Stand-in for the FFImageLoading package (its image loader task), which NuGet does not serve here.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using FFImageLoading.Cache;
using FFImageLoading.Config;

namespace FFImageLoading.Work
{
	/// <summary>
	/// Loads one URL on a worker thread and reports success or error, then finish, through the
	/// task parameter's callbacks. A cancelled task reports nothing.
	/// </summary>
	class ImageLoaderTask : IImageLoaderTask
	{
		readonly TaskParameter _parameters;
		readonly Configuration _configuration;
		readonly string _diskCachePath;
		readonly CancellationTokenSource _cancellation = new CancellationTokenSource();

		internal ImageLoaderTask(TaskParameter parameters, Configuration configuration, string diskCachePath)
		{
			_parameters = parameters;
			_configuration = configuration;
			_diskCachePath = diskCachePath;
		}

		public bool Completed { get; private set; }

		public void Cancel()
		{
			_cancellation.Cancel();
		}

		internal void Start()
		{
			Task.Run(RunAsync);
		}

		async Task RunAsync()
		{
			var token = _cancellation.Token;
			try
			{
				var info = new ImageInformation { FilePath = Path.Combine(_diskCachePath, CacheKey(_parameters.Path)) };
				LoadingResult result;
				if (_parameters.CacheType == CacheType.Disk && File.Exists(info.FilePath))
				{
					_configuration.Logger?.Debug("Image loaded from disk cache: " + _parameters.Path);
					result = LoadingResult.DiskCache;
				}
				else
				{
					_configuration.Logger?.Debug("Downloading image: " + _parameters.Path);
					using (var response = await _configuration.HttpClient.GetAsync(_parameters.Path, token).ConfigureAwait(false))
					{
						response.EnsureSuccessStatusCode();
						var bytes = await response.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false);
						Directory.CreateDirectory(_diskCachePath);
						// Written aside and moved in, so a concurrent load of the same URL never reads half a file.
						var partial = info.FilePath + "." + Guid.NewGuid().ToString("N");
						await File.WriteAllBytesAsync(partial, bytes, token).ConfigureAwait(false);
						File.Move(partial, info.FilePath, true);
					}
					result = LoadingResult.Internet;
				}
				token.ThrowIfCancellationRequested();
				Completed = true;
				_parameters.OnSuccess?.Invoke(info, result);
			}
			catch (OperationCanceledException) when (token.IsCancellationRequested)
			{
				_configuration.Logger?.Debug("Image loading cancelled: " + _parameters.Path);
				return;
			}
			catch (Exception ex)
			{
				Completed = true;
				_configuration.Logger?.Error("Image loading failed: " + _parameters.Path, ex);
				_parameters.OnError?.Invoke(ex);
			}
			_parameters.OnFinish?.Invoke(this);
		}

		static string CacheKey(string url)
		{
			return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(url)));
		}
	}
}
