/*
 * Fills the numbered image slots of a visual element as a Xamarin.Forms behavior. On attach it
 * resolves every slot from 1 to MaxImageCount, then listens for property changes named with the
 * image-name prefix plus a slot number. Each slot value becomes an absolute URI, a server URL
 * built from platform, resolution postfix, project and name, or an ImageSource used as is. Remote
 * images download through a lazily configured FFImageLoading service with disk cache, and results
 * are written by reflection onto the holder's target property on the main thread. Per-slot state
 * kept in ImageProperties lets repeated names be skipped, superseded downloads be canceled and
 * error styling be undone.
 */
using System;
using System.Net.Http;
using System.Reflection;
using FFImageLoading;
using FFImageLoading.Config;
using FFImageLoading.Cache;
using FFImageLoading.Helpers;
using FFImageLoading.Work;
using Xamarin.Forms;

namespace UXDivers.Gorilla
{
	public class ImageDownloader : Behavior<VisualElement>
	{
		private static IEnvironmentInfo _Host;
		private static IErrorImage _ErrorImage;
		private static IImageService _ImageService;
		
		/// <summary>
		/// Resolved on first access and cached for every instance; if DependencyService has no
		/// implementation the error is logged and null is returned, so the lookup is retried on the
		/// next access.
		/// </summary>
		static IEnvironmentInfo Host
		{
			get
			{
				if (_Host == null)
				{
					_Host = DependencyService.Get<IEnvironmentInfo>();
					if (_Host == null)
					{
						Logger.LogError(SR.MissingDependencyService, "IEnvironmentInfo");
					}
				}
				return _Host;
			}
		}

		/// <summary>
		/// Same lazy lookup as Host; Initialize is started only when the implementation is first
		/// found and is not awaited.
		/// </summary>
		static IErrorImage ErrorImage
		{
			get
			{
				if (_ErrorImage == null)
				{
					_ErrorImage = DependencyService.Get<IErrorImage>();
					if (_ErrorImage == null)
					{
						Logger.LogError(SR.MissingDependencyService, "IErrorImage");
					}
					else
					{
						_ErrorImage.Initialize().Forget();
					}
				}
				return _ErrorImage;
			}
		}

		/// <summary>
		/// Configured once on first successful lookup: transparency channel on, library logging
		/// routed through LoggerIntegration, and an HttpClient built over NoCacheMessageHandler; a
		/// missing locator logs and yields null until a later access finds one.
		/// </summary>
		internal static IImageService ImageService
		{
			get
			{
				if (_ImageService == null)
				{
					var locator = DependencyService.Get<IImageServiceLocator>();
					if (locator == null)
					{
						Logger.LogError(SR.MissingDependencyService, "IImageServiceLocator");
					}
					else
					{
						_ImageService = locator.Service;

						var configuration = new Configuration()
						{
							LoadWithTransparencyChannel = true,
							Logger = new LoggerIntegration()
						};
						configuration.HttpClient = new HttpClient(new NoCacheMessageHandler());
						_ImageService.Initialize(configuration);
					}
				}
				return _ImageService;
			}
		}

		protected override void OnAttachedTo(VisualElement bindable)
		{
			base.OnAttachedTo(bindable);
			// Values set before attachment raised no change event this behavior could see, so all
			// slots are resolved here first.
			SetupLoading(bindable);
			bindable.PropertyChanged += ImageHolder_PropertyChanged;
			InitPageMonitor(bindable);
		}

		protected override void OnDetachingFrom(VisualElement bindable)
		{
			base.OnDetachingFrom(bindable);
			bindable.PropertyChanged -= ImageHolder_PropertyChanged;
			// Clearing the monitor lets a later attach create a fresh one through InitPageMonitor.
			CheckAndDetachMonitor(bindable);
		}

		static void ImageHolder_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			var imageHolder = sender as VisualElement;

			const string imageNameProperty = ImageProperties.ImageNamePropertyPrefix;
			int index;
			// Only the prefix followed by an integer triggers a reload, so the prefix plus "2"
			// reloads slot 2; other properties and non-numeric suffixes are ignored.
			if (imageHolder == null ||
				!e.PropertyName.StartsWith(imageNameProperty, StringComparison.Ordinal) ||
				!int.TryParse(e.PropertyName.Substring(imageNameProperty.Length), out index))
			{
				return;
			}

			ImageDownloader.SetupLoading(imageHolder, index);			
		}

		private static void SetupLoading(VisualElement imageHolder)
		{
			for (int index = 1; index <= ImageProperties.MaxImageCount; ++index) 
			{
				SetupLoading(imageHolder, index);
			}
		}

		private static void SetupLoading(VisualElement imageHolder, int index)
		{
			var imagePropertyName = ImageProperties.GetImagePropertyName(imageHolder, index);
			// Slots with no configured target property are skipped entirely.
			if (String.IsNullOrEmpty(imagePropertyName))
			{
				return;
			}

			ImageSource source;
			string name;
			bool isFileSystem;
			var path = ResolveImage(imageHolder, index, out name, out isFileSystem, out source);
			if (path != null)
			{
				Logger.LogVerbose("[Img] Requesting image {0} download with uri {1}.", name, path);

				// A request for the same name as the last one leaves the current image or
				// in-flight download alone.
				if (name == ImageProperties.GetLastLoadedImageName(imageHolder, index))
				{
					Logger.LogVerbose("[Img] Image {0} is the last downloaded image ({1}).", name, path);
					return;
				}

				// Canceling first keeps a late completion of an older download from overwriting
				// the newer image.
				ImageProperties.CancelAnyActiveDownloadTaskFor(imageHolder, index);

				// File URIs are shown straight from disk with no download.
				if (isFileSystem)
				{
					Device.BeginInvokeOnMainThread(() => ShowImage(imageHolder, index, path));
				}
				else
				{
					var imageLoader = ImageService
						.LoadUrl(path)
						.WithCache(CacheType.Disk)
						.Success((info, result) => ProcessOnSuccess(imageHolder, index, info, result))
						.Error((ex) => ProcessOnError(imageHolder, index, ex))
						.Finish((sw) => ProcessOnFinish(imageHolder, index, sw));

					var task = ImageService.LoadNow(imageLoader);
					// Stored so a later request can cancel it; ProcessOnFinish clears it when
					// done.
					ImageProperties.SetActiveDownloadTask(imageHolder, index, task);
				}

				// Recorded at request time rather than on success; ShowErrorImage resets it on
				// failure so the same name can be retried.
				ImageProperties.SetLastLoadedImageName(imageHolder, index, name);
			}
			else if (source != null)
			{
				ImageProperties.CancelAnyActiveDownloadTaskFor(imageHolder, index);
				// Clearing the name means a later string value equal to the previous one is loaded
				// again.
				ImageProperties.SetLastLoadedImageName(imageHolder, index, null);
				Device.BeginInvokeOnMainThread(() => ShowImage(imageHolder, index, source));
			}
			else
			{
				ImageProperties.CancelAnyActiveDownloadTaskFor(imageHolder, index);
				// Reached when the value is neither a string nor an ImageSource, such as null;
				// unlike the other branches it runs on the calling thread.
				ShowErrorImage(imageHolder, index);
			}
		}

        private static void ProcessOnSuccess(VisualElement imageHolder, int index, ImageInformation info, LoadingResult result)
		{
			if (Logger.LogLevel == LogLevel.Verbose)
			{
				var name = ImageProperties.GetImageName(imageHolder, index);
				Logger.LogVerbose("[Img] Image '{0}' successfully downloaded.", name);
			}
			// FilePath is the local file FFImageLoading produced, which ShowImage turns into a
			// file-based source.
			Device.BeginInvokeOnMainThread(() => ShowImage(imageHolder, index, info.FilePath));
		}

		private static void ProcessOnError(VisualElement imageHolder, int index, Exception ex)
		{
			if (Logger.LogLevel == LogLevel.Verbose)
			{
				var name = ImageProperties.GetImageName(imageHolder, index);
				Logger.LogError(ex, "[Img] Error ocurred downloading '{0}'.", name);
			}
			else
			{
				Logger.LogError(ex, "[Img] Failed to download image.");
			}
			Device.BeginInvokeOnMainThread(() => ShowErrorImage(imageHolder, index));
		}

		private static void ProcessOnFinish(VisualElement imageHolder, int index, IScheduledWork sw)
		{
			if (Logger.LogLevel == LogLevel.Verbose)
			{
				var name = ImageProperties.GetImageName(imageHolder, index);
				Logger.LogVerbose("[Img] Image '{0}' processing finished.", name);
			}
			// Finish runs after both success and error, so the slot's active task is cleared in
			// either case, unless a newer download has taken its place.
			if (ImageProperties.GetActiveDownloadTask(imageHolder, index) == sw)
				ImageProperties.SetActiveDownloadTask(imageHolder, index, null);
		}

		/// <summary>
		/// If the slot was in the error state, the flag is cleared and an Image holder gets back
		/// the background color ShowErrorImage saved.
		/// </summary>
		private static void ShowImage(VisualElement imageHolder, int index, string path)
		{			
			SetImageProperty(imageHolder, index, path);

			if (ImageProperties.GetErrorOccurred(imageHolder, index))
			{
				ImageProperties.SetErrorOccurred(imageHolder, index, false);

				var imageView = imageHolder as Image;
				if (imageView != null)
				{
					imageView.BackgroundColor = ImageProperties.GetOriginalBackgroundColor(imageHolder, index);
				}
			}
		}

		private static void ShowImage(VisualElement imageHolder, int index, ImageSource source)
		{
			SetImageProperty(imageHolder, index, source);

			if (ImageProperties.GetErrorOccurred(imageHolder, index))
			{
				ImageProperties.SetErrorOccurred(imageHolder, index, false);

				var imageView = imageHolder as Image;
				if (imageView != null)
				{
					imageView.BackgroundColor = ImageProperties.GetOriginalBackgroundColor(imageHolder, index);
				}
			}
		}

		private static void ShowErrorImage(VisualElement imageHolder, int index)
		{
			ImageProperties.SetLastLoadedImageName(imageHolder, index, null);
			// The flag guard stops repeated failures from saving the error color as the original
			// background.
			if (!ImageProperties.GetErrorOccurred(imageHolder, index))
			{
				ImageProperties.SetErrorOccurred(imageHolder, index, true);
				
				SetImageProperty(imageHolder, index, ErrorImage.GetErrorImagePath());

				var imageView = imageHolder as Image;
				if (imageView != null)
				{
					ImageProperties.SetOriginalBackgroundColor(imageHolder, index, imageView.BackgroundColor);
					imageView.BackgroundColor = Color.FromHex("#F0EFEF");
				}
			}
		}

		/// <summary>
		/// The path is converted by target type: FileImageSource or ImageSource properties get
		/// ImageSource.FromFile, string properties get the raw path, other types are only logged;
		/// any exception is logged so it does not escape the dispatched callback.
		/// </summary>
		private static void SetImageProperty(VisualElement imageHolder, int index, string filePath)
		{
			try
			{
				var type = imageHolder.GetType();
				var imagePropertyName = ImageProperties.GetImagePropertyName(imageHolder, index);
				if (imagePropertyName == null)
				{
					Logger.LogError("Missing ImagePropertyName form image holder of type {0}.",
						type.FullName);
					return;
				}

				var property = type.GetRuntimeProperty(imagePropertyName);
				if (property == null)
				{
					Logger.LogError("Image holder target property {0} not found within type {1}.",
						imagePropertyName, type.FullName);
					return;
				}

				var propertyType = property.PropertyType;
				if (propertyType == typeof(FileImageSource) ||
					propertyType == typeof(ImageSource))
				{
					property.SetValue(imageHolder, ImageSource.FromFile(filePath));
				}
				else if (propertyType == typeof(string))
				{
					property.SetValue(imageHolder, filePath);
				}
				else
				{
					Logger.LogError("Unsupported image holder property type {0} found in property {1} of type {2}.",
						propertyType.FullName, imagePropertyName, type.FullName);
				}
			}
			catch (Exception e)
			{
				Logger.LogError(e, "Error occurred while setting image on the image holder.");
			}
		}

		/// <summary>
		/// The source is assigned without checking the property type, so a mismatch surfaces as an
		/// exception that is logged below.
		/// </summary>
		private static void SetImageProperty(VisualElement imageHolder, int index, ImageSource imageSource)
		{
			try
			{
				var type = imageHolder.GetType();
				var imagePropertyName = ImageProperties.GetImagePropertyName(imageHolder, index);

				if (imagePropertyName == null)
				{
					Logger.LogError("Missing ImagePropertyName form image holder of type {0}.",
						type.FullName);
					return;
				}

				var property = type.GetRuntimeProperty(imagePropertyName);
				if (property == null)
				{
					Logger.LogError("Image holder target property {0} not found within type {1}.",
						imagePropertyName, type.FullName);
					return;
				}

				property.SetValue(imageHolder, imageSource);
			}
			catch (Exception e)
			{
				Logger.LogError(e, "Error occurred while setting image on the image holder.");
			}
		}

		private static void InitPageMonitor(VisualElement element)
		{
			if (ImageProperties.GetPageMonitor(element) == null)
			{
				ImageProperties.SetPageMonitor(element, new PageRemovalObserver(element));
			}
		}

		private static void CheckAndDetachMonitor(VisualElement element)
		{
			var monitor = ImageProperties.GetPageMonitor(element);
			if (monitor != null)
			{
				monitor.Detach();
				ImageProperties.SetPageMonitor(element, null);
			}
		}

		/// <summary>
		/// Returns a URL or path only for string values; for an ImageSource it returns null with
		/// source set, and for anything else null with both outputs null.
		/// </summary>
		private static string ResolveImage(VisualElement imageHolder, int index, out string imageName, out bool isFileSystem, out ImageSource source)
		{
			isFileSystem = false;
			var value = ImageProperties.GetImageName(imageHolder, index);
			source = value as ImageSource;
			imageName = value as string;
			if (imageName != null)
			{
				Uri uri;
				// Any absolute URI, web or file, is used unchanged; isFileSystem is true only for
				// file URIs.
				if (Uri.TryCreate(imageName, UriKind.Absolute, out uri)) 
				{
					isFileSystem = uri.IsFile;
					return imageName;
				}

				string project = ImageProperties.GetImageProject(imageHolder);

				var platform = Host.PlatformImagePostfix;
				var forcedResolution = ImageProperties.GetForceResolution(imageHolder, index);
				// Values 0 to 5 are cast to HostResolution; anything else, such as -1, keeps the
				// host's default postfix unless the holder is a Page whose target property is
				// Icon.
				if (forcedResolution >= 0 && forcedResolution <= 5)
				{
					platform = Host.GetPlatformImagePostfix((HostResolution)forcedResolution);
					Logger.LogVerbose("Forcing {0} resolution for image {1}", platform, imageName);
				}
				else if (imageHolder is Page && ImageProperties.GetImagePropertyName(imageHolder, index) == "Icon")
				{
					platform = Host.GetPlatformImagePostfix(HostResolution.High);
					Logger.LogVerbose("Forcing @1x resolution for image {0}", imageName);
				}

				return BuildImage(Coordinator.Instance.BaseServerUri, imageName, project, Host.PlatformType.ToString(), platform);
			}
			return null;
		}
		
		static string BuildImage(Uri baseUri, string imageName, string project, string platform, string screen)
		{
			var imgPath = string.Format("{0}/{1}/{2}/{3}", Uri.EscapeDataString(platform), Uri.EscapeDataString(screen), project, Uri.EscapeDataString(imageName));
			var uri = new Uri(baseUri, imgPath);
			return uri.AbsoluteUri;
		}

		/// <summary>
		/// Forwards FFImageLoading log output to Logger, mapping debug messages to verbose.
		/// </summary>
		class LoggerIntegration : IMiniLogger
		{
			public void Debug(string message)
			{
				Logger.LogVerbose(message);
			}

			public void Error(string errorMessage)
			{
				Logger.LogError(errorMessage);
			}

			public void Error(string errorMessage, Exception ex)
			{
				Logger.LogError(ex, errorMessage);
			}
		}
	}
}
