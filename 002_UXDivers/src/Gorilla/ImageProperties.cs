/*
 * Keeps per-element image state as Xamarin.Forms attached properties, so each BindableObject
 * carries its own values and this class holds none. Most concepts get five numbered slots:
 * requested image name, image property name, forced resolution, active download task, error flag,
 * original background color and last loaded image name. Each slot has its own typed getter and
 * setter, and index-based dispatchers map a 1-based index to the matching slot. An index outside 1
 * to 5 reads as a fixed fallback, and a write to it is dropped. Cancelling a download reads the
 * slot's task, cancels it through the image service if it is still running, then clears the slot.
 */
#region Using Directives
using System;
using FFImageLoading.Work;
using Xamarin.Forms;
#endregion

namespace UXDivers.Gorilla
{
	/// <summary>
	/// Has no instance members; every value is read from or written to the BindableObject passed
	/// in, so two elements never share a slot.
	/// </summary>
	public class ImageProperties
	{
		#region Constants

		/// <summary>
		/// Equals the number of numbered slots per concept. The index switches below hard-code
		/// cases 1 to 5 and do not read this constant, so raising it alone makes the new indices
		/// fall through to the fallback or no-op branch.
		/// </summary>
		internal const int MaxImageCount = 5;
		/// <summary>
		/// The ImageName properties are registered as this prefix plus the slot number. For
		/// example, "ImageName" followed by 3 gives "ImageName3".
		/// </summary>
		internal const string ImageNamePropertyPrefix = "ImageName";
		#endregion

		#region ImageName

		/// <summary>
		/// Typed object rather than string, so a binding can supply any value. The default is null,
		/// so an unset slot reads as null.
		/// </summary>
		public static readonly BindableProperty ImageName1Property =
			BindableProperty.CreateAttached($"{ImageNamePropertyPrefix}1", typeof(object),
				typeof(ImageProperties), null, BindingMode.OneWay);

		/// <summary>
		/// Returns the value stored on this element, or null if nothing was ever set or bound.
		/// </summary>
		public static object GetImageName1(BindableObject bo)
		{
			return bo.GetValue(ImageName1Property);
		}

		/// <summary>
		/// Stores the value on this element only; other elements keep their own slot 1.
		/// </summary>
		public static void SetImageName1(BindableObject bo, object value)
		{
			bo.SetValue(ImageName1Property, value);
		}

		/// <summary>
		/// Same shape as slot 1, registered as "ImageName2".
		/// </summary>
		public static readonly BindableProperty ImageName2Property =
			BindableProperty.CreateAttached($"{ImageNamePropertyPrefix}2", typeof(object),
				typeof(ImageProperties), null, BindingMode.OneWay);

		public static object GetImageName2(BindableObject bo)
		{
			return bo.GetValue(ImageName2Property);
		}

		public static void SetImageName2(BindableObject bo, object value)
		{
			bo.SetValue(ImageName2Property, value);
		}

		/// <summary>
		/// Same shape as slot 1, registered as "ImageName3".
		/// </summary>
		public static readonly BindableProperty ImageName3Property =
			BindableProperty.CreateAttached($"{ImageNamePropertyPrefix}3", typeof(object),
				typeof(ImageProperties), null, BindingMode.OneWay);

		public static object GetImageName3(BindableObject bo)
		{
			return bo.GetValue(ImageName3Property);
		}

		public static void SetImageName3(BindableObject bo, object value)
		{
			bo.SetValue(ImageName3Property, value);
		}

		/// <summary>
		/// Same shape as slot 1, registered as "ImageName4".
		/// </summary>
		public static readonly BindableProperty ImageName4Property =
			BindableProperty.CreateAttached($"{ImageNamePropertyPrefix}4", typeof(object),
				typeof(ImageProperties), null, BindingMode.OneWay);

		public static object GetImageName4(BindableObject bo)
		{
			return bo.GetValue(ImageName4Property);
		}

		public static void SetImageName4(BindableObject bo, object value)
		{
			bo.SetValue(ImageName4Property, value);
		}

		/// <summary>
		/// Same shape as slot 1, registered as "ImageName5", the last slot the index switches
		/// reach.
		/// </summary>
		public static readonly BindableProperty ImageName5Property =
			BindableProperty.CreateAttached($"{ImageNamePropertyPrefix}5", typeof(object),
				typeof(ImageProperties), null, BindingMode.OneWay);

		public static object GetImageName5(BindableObject bo)
		{
			return bo.GetValue(ImageName5Property);
		}

		public static void SetImageName5(BindableObject bo, object value)
		{
			bo.SetValue(ImageName5Property, value);
		}

		/// <summary>
		/// Maps a 1-based index to its numbered getter. Index 0 or 6 returns null, which is also
		/// what an unset slot returns, so a caller cannot tell an empty slot from a bad index.
		/// </summary>
		public static object GetImageName(BindableObject bo, int index)
		{
			switch (index)
			{
				case 1:
					return GetImageName1(bo);
				case 2:
					return GetImageName2(bo);
				case 3:
					return GetImageName3(bo);
				case 4:
					return GetImageName4(bo);
				case 5:
					return GetImageName5(bo);
				// Covers every index outside 1 to 5, including negatives.
				default:
					return null;
			}
		}

		/// <summary>
		/// Maps a 1-based index to its numbered setter. An index outside 1 to 5 matches no case, so
		/// the value is dropped without an exception.
		/// </summary>
		public static void SetImageName(BindableObject bo, int index, object value)
		{
			switch (index)
			{
				case 1:
					SetImageName1(bo, value);
					break;
				case 2:
					SetImageName2(bo, value);
					break;
				case 3:
					SetImageName3(bo, value);
					break;
				case 4:
					SetImageName4(bo, value);
					break;
				case 5:
					SetImageName5(bo, value);
					break;
			}
		}

		#endregion

		#region ImagePropertyName

		/// <summary>
		/// Registered with literal names, not with the prefix constant, and typed string. Default
		/// null.
		/// </summary>
		public static readonly BindableProperty ImagePropertyName1Property =
			BindableProperty.CreateAttached("ImagePropertyName1", typeof(string),
				typeof(ImageProperties), null, BindingMode.OneWay);

		/// <summary>
		/// The cast cannot fail on an unset slot because the default is null. A non-string value in
		/// the slot would throw here.
		/// </summary>
		public static string GetImagePropertyName1(BindableObject bo)
		{
			return (string)bo.GetValue(ImagePropertyName1Property);
		}

		/// <summary>
		/// Writes only slot 1; the other four property-name slots are untouched.
		/// </summary>
		public static void SetImagePropertyName1(BindableObject bo, string value)
		{
			bo.SetValue(ImagePropertyName1Property, value);
		}

		/// <summary>
		/// Same shape as slot 1, registered as "ImagePropertyName2".
		/// </summary>
		public static readonly BindableProperty ImagePropertyName2Property =
			BindableProperty.CreateAttached("ImagePropertyName2", typeof(string),
				typeof(ImageProperties), null, BindingMode.OneWay);

		public static string GetImagePropertyName2(BindableObject bo)
		{
			return (string)bo.GetValue(ImagePropertyName2Property);
		}

		public static void SetImagePropertyName2(BindableObject bo, string value)
		{
			bo.SetValue(ImagePropertyName2Property, value);
		}

		/// <summary>
		/// Same shape as slot 1, registered as "ImagePropertyName3".
		/// </summary>
		public static readonly BindableProperty ImagePropertyName3Property =
			BindableProperty.CreateAttached("ImagePropertyName3", typeof(string),
				typeof(ImageProperties), null, BindingMode.OneWay);

		public static string GetImagePropertyName3(BindableObject bo)
		{
			return (string)bo.GetValue(ImagePropertyName3Property);
		}

		public static void SetImagePropertyName3(BindableObject bo, string value)
		{
			bo.SetValue(ImagePropertyName3Property, value);
		}

		/// <summary>
		/// Same shape as slot 1, registered as "ImagePropertyName4".
		/// </summary>
		public static readonly BindableProperty ImagePropertyName4Property =
			BindableProperty.CreateAttached("ImagePropertyName4", typeof(string),
				typeof(ImageProperties), null, BindingMode.OneWay);

		public static string GetImagePropertyName4(BindableObject bo)
		{
			return (string)bo.GetValue(ImagePropertyName4Property);
		}

		public static void SetImagePropertyName4(BindableObject bo, string value)
		{
			bo.SetValue(ImagePropertyName4Property, value);
		}

		/// <summary>
		/// Same shape as slot 1, registered as "ImagePropertyName5".
		/// </summary>
		public static readonly BindableProperty ImagePropertyName5Property =
			BindableProperty.CreateAttached("ImagePropertyName5", typeof(string),
				typeof(ImageProperties), null, BindingMode.OneWay);

		public static string GetImagePropertyName5(BindableObject bo)
		{
			return (string)bo.GetValue(ImagePropertyName5Property);
		}

		public static void SetImagePropertyName5(BindableObject bo, string value)
		{
			bo.SetValue(ImagePropertyName5Property, value);
		}

		/// <summary>
		/// Index 1 to 5 returns that slot's string. Any other index returns null, the same value as
		/// an unset slot.
		/// </summary>
		public static string GetImagePropertyName(BindableObject bo, int index)
		{
			switch (index)
			{
				case 1:
					return GetImagePropertyName1(bo);
				case 2:
					return GetImagePropertyName2(bo);
				case 3:
					return GetImagePropertyName3(bo);
				case 4:
					return GetImagePropertyName4(bo);
				case 5:
					return GetImagePropertyName5(bo);
				default:
					return null;
			}
		}

		/// <summary>
		/// An index outside 1 to 5 is ignored, so nothing is stored.
		/// </summary>
		public static void SetImagePropertyName(BindableObject bo, int index, string value)
		{
			switch (index)
			{
				case 1:
					SetImagePropertyName1(bo, value);
					break;
				case 2:
					SetImagePropertyName2(bo, value);
					break;
				case 3:
					SetImagePropertyName3(bo, value);
					break;
				case 4:
					SetImagePropertyName4(bo, value);
					break;
				case 5:
					SetImagePropertyName5(bo, value);
					break;
			}
		}

		#endregion

		#region ForceResolution

		/// <summary>
		/// Typed int with default -1, so a slot with no forced resolution reads as -1 rather than
		/// 0.
		/// </summary>
		public static readonly BindableProperty ForceResolution1Property = BindableProperty.CreateAttached(
			"ForceResolution1", typeof(int), typeof(ImageProperties), -1, BindingMode.OneWay);

		/// <summary>
		/// Unboxing to int works on an unset slot because the registered default is the int -1,
		/// never null.
		/// </summary>
		public static int GetForceResolution1(BindableObject bo)
		{
			return (int)bo.GetValue(ForceResolution1Property);
		}

		public static void SetForceResolution1(BindableObject bo, int value)
		{
			bo.SetValue(ForceResolution1Property, value);
		}

		/// <summary>
		/// Same shape as slot 1, default -1.
		/// </summary>
		public static readonly BindableProperty ForceResolution2Property = BindableProperty.CreateAttached(
			"ForceResolution2", typeof(int), typeof(ImageProperties), -1, BindingMode.OneWay);

		public static int GetForceResolution2(BindableObject bo)
		{
			return (int)bo.GetValue(ForceResolution2Property);
		}

		public static void SetForceResolution2(BindableObject bo, int value)
		{
			bo.SetValue(ForceResolution2Property, value);
		}

		/// <summary>
		/// Same shape as slot 1, default -1.
		/// </summary>
		public static readonly BindableProperty ForceResolution3Property = BindableProperty.CreateAttached(
			"ForceResolution3", typeof(int), typeof(ImageProperties), -1, BindingMode.OneWay);

		public static int GetForceResolution3(BindableObject bo)
		{
			return (int)bo.GetValue(ForceResolution3Property);
		}

		public static void SetForceResolution3(BindableObject bo, int value)
		{
			bo.SetValue(ForceResolution3Property, value);
		}

		/// <summary>
		/// Same shape as slot 1, default -1.
		/// </summary>
		public static readonly BindableProperty ForceResolution4Property = BindableProperty.CreateAttached(
			"ForceResolution4", typeof(int), typeof(ImageProperties), -1, BindingMode.OneWay);

		public static int GetForceResolution4(BindableObject bo)
		{
			return (int)bo.GetValue(ForceResolution4Property);
		}

		public static void SetForceResolution4(BindableObject bo, int value)
		{
			bo.SetValue(ForceResolution4Property, value);
		}

		/// <summary>
		/// Same shape as slot 1, default -1.
		/// </summary>
		public static readonly BindableProperty ForceResolution5Property = BindableProperty.CreateAttached(
			"ForceResolution5", typeof(int), typeof(ImageProperties), -1, BindingMode.OneWay);

		public static int GetForceResolution5(BindableObject bo)
		{
			return (int)bo.GetValue(ForceResolution5Property);
		}

		public static void SetForceResolution5(BindableObject bo, int value)
		{
			bo.SetValue(ForceResolution5Property, value);
		}

		/// <summary>
		/// An out-of-range index returns -1, the same as the registered default. For example, index
		/// 7 and an unset slot 2 both yield -1.
		/// </summary>
		public static int GetForceResolution(BindableObject bo, int index)
		{
			switch (index)
			{
				case 1:
					return GetForceResolution1(bo);
				case 2:
					return GetForceResolution2(bo);
				case 3:
					return GetForceResolution3(bo);
				case 4:
					return GetForceResolution4(bo);
				case 5:
					return GetForceResolution5(bo);
				default:
					// Keeps the fallback equal to the unset default, so callers can test for -1
					// alone.
					return -1;
			}
		}

		/// <summary>
		/// Out-of-range indices store nothing, so a later read of that index still returns -1.
		/// </summary>
		public static void SetForceResolution(BindableObject bo, int index, int value)
		{
			switch (index)
			{
				case 1:
					SetForceResolution1(bo, value);
					break;
				case 2:
					SetForceResolution2(bo, value);
					break;
				case 3:
					SetForceResolution3(bo, value);
					break;
				case 4:
					SetForceResolution4(bo, value);
					break;
				case 5:
					SetForceResolution5(bo, value);
					break;
			}
		}

		#endregion

		#region ActiveDownloadTask

		/// <summary>
		/// Internal slot holding the loader task currently working for image slot 1. Default null
		/// means no task is recorded.
		/// </summary>
		internal static readonly BindableProperty ActiveDownloadTask1Property =
			BindableProperty.CreateAttached("ActiveDownloadTask1", typeof(IImageLoaderTask),
				typeof(ImageProperties), null, BindingMode.OneWay);

		/// <summary>
		/// Returns null when no task was recorded or after the slot was cleared by the cancel
		/// method.
		/// </summary>
		internal static IImageLoaderTask GetActiveDownloadTask1(BindableObject bo)
		{
			return (IImageLoaderTask)bo.GetValue(ActiveDownloadTask1Property);
		}

		/// <summary>
		/// Overwrites any task already recorded without cancelling it. Call
		/// CancelAnyActiveDownloadTaskFor first if the old task must stop.
		/// </summary>
		internal static void SetActiveDownloadTask1(BindableObject bo, IImageLoaderTask value)
		{
			bo.SetValue(ActiveDownloadTask1Property, value);
		}

		/// <summary>
		/// Same shape as slot 1 for image slot 2.
		/// </summary>
		internal static readonly BindableProperty ActiveDownloadTask2Property =
			BindableProperty.CreateAttached("ActiveDownloadTask2", typeof(IImageLoaderTask),
				typeof(ImageProperties), null, BindingMode.OneWay);

		internal static IImageLoaderTask GetActiveDownloadTask2(BindableObject bo)
		{
			return (IImageLoaderTask)bo.GetValue(ActiveDownloadTask2Property);
		}

		internal static void SetActiveDownloadTask2(BindableObject bo, IImageLoaderTask value)
		{
			bo.SetValue(ActiveDownloadTask2Property, value);
		}

		/// <summary>
		/// Same shape as slot 1 for image slot 3.
		/// </summary>
		internal static readonly BindableProperty ActiveDownloadTask3Property =
			BindableProperty.CreateAttached("ActiveDownloadTask3", typeof(IImageLoaderTask),
				typeof(ImageProperties), null, BindingMode.OneWay);

		internal static IImageLoaderTask GetActiveDownloadTask3(BindableObject bo)
		{
			return (IImageLoaderTask)bo.GetValue(ActiveDownloadTask3Property);
		}

		internal static void SetActiveDownloadTask3(BindableObject bo, IImageLoaderTask value)
		{
			bo.SetValue(ActiveDownloadTask3Property, value);
		}

		/// <summary>
		/// Same shape as slot 1 for image slot 4.
		/// </summary>
		internal static readonly BindableProperty ActiveDownloadTask4Property =
			BindableProperty.CreateAttached("ActiveDownloadTask4", typeof(IImageLoaderTask),
				typeof(ImageProperties), null, BindingMode.OneWay);

		internal static IImageLoaderTask GetActiveDownloadTask4(BindableObject bo)
		{
			return (IImageLoaderTask)bo.GetValue(ActiveDownloadTask4Property);
		}

		internal static void SetActiveDownloadTask4(BindableObject bo, IImageLoaderTask value)
		{
			bo.SetValue(ActiveDownloadTask4Property, value);
		}

		/// <summary>
		/// Same shape as slot 1 for image slot 5.
		/// </summary>
		internal static readonly BindableProperty ActiveDownloadTask5Property =
			BindableProperty.CreateAttached("ActiveDownloadTask5", typeof(IImageLoaderTask),
				typeof(ImageProperties), null, BindingMode.OneWay);

		internal static IImageLoaderTask GetActiveDownloadTask5(BindableObject bo)
		{
			return (IImageLoaderTask)bo.GetValue(ActiveDownloadTask5Property);
		}

		internal static void SetActiveDownloadTask5(BindableObject bo, IImageLoaderTask value)
		{
			bo.SetValue(ActiveDownloadTask5Property, value);
		}

		/// <summary>
		/// An out-of-range index returns null, indistinguishable from a slot with no task.
		/// </summary>
		internal static IImageLoaderTask GetActiveDownloadTask(BindableObject bo, int index)
		{
			switch (index)
			{
				case 1:
					return GetActiveDownloadTask1(bo);
				case 2:
					return GetActiveDownloadTask2(bo);
				case 3:
					return GetActiveDownloadTask3(bo);
				case 4:
					return GetActiveDownloadTask4(bo);
				case 5:
					return GetActiveDownloadTask5(bo);
				default:
					return null;
			}
		}

		/// <summary>
		/// An out-of-range index drops the task, so it is never recorded and the cancel method
		/// cannot reach it.
		/// </summary>
		internal static void SetActiveDownloadTask(BindableObject bo, int index, IImageLoaderTask value)
		{
			switch (index)
			{
				case 1:
					SetActiveDownloadTask1(bo, value);
					break;
				case 2:
					SetActiveDownloadTask2(bo, value);
					break;
				case 3:
					SetActiveDownloadTask3(bo, value);
					break;
				case 4:
					SetActiveDownloadTask4(bo, value);
					break;
				case 5:
					SetActiveDownloadTask5(bo, value);
					break;
			}
		}

		/// <summary>
		/// Stops and forgets the task recorded for one slot. Running tasks are cancelled, finished
		/// ones are only cleared, and any failure is logged rather than thrown. With an index
		/// outside 1 to 5 or an empty slot it does nothing.
		/// </summary>
		internal static void CancelAnyActiveDownloadTaskFor(BindableObject bo, int index)
		{
			try
			{
				// Uses the same 1 to 5 mapping as GetActiveDownloadTask. Other indices yield null,
				// which skips all the work below.
				var activeDownloadTask = index switch
				{
					1 => GetActiveDownloadTask1(bo),
					2 => GetActiveDownloadTask2(bo),
					3 => GetActiveDownloadTask3(bo),
					4 => GetActiveDownloadTask4(bo),
					5 => GetActiveDownloadTask5(bo),
					_ => null,
				};
				
				// An empty slot needs neither cancellation nor clearing.
				if (activeDownloadTask != null)
				{
					// Only an unfinished task is handed to the image service for cancellation. A
					// completed one has nothing left to stop.
					if (!activeDownloadTask.Completed)
					{
						Logger.LogVerbose("[Img] Cancelling active image download.");
						// Cancellation goes through the shared image service, not the task object,
						// so it must be the same service that started the task.
						ImageDownloader.ImageService.CancelWorkFor(activeDownloadTask);
					}
					else
						Logger.LogVerbose("[Img] Skip active image download cancellation since it already completed.");

					// Clears the slot whether or not the task was cancelled, so a finished task is
					// not kept and a second call on the same slot finds nothing to do.
					switch (index)
					{
						case 1:
							SetActiveDownloadTask1(bo, null);
							break;
						case 2:
							SetActiveDownloadTask2(bo, null);
							break;
						case 3:
							SetActiveDownloadTask3(bo, null);
							break;
						case 4:
							SetActiveDownloadTask4(bo, null);
							break;
						case 5:
							SetActiveDownloadTask5(bo, null);
							break;
					}
				}
			}
			catch (Exception e)
			{
				// Swallows the exception so callers continue. If the throw happened before the
				// clearing switch, the slot still holds the task.
				Logger.LogError(e, "Cancelling active image download");
			}
		}

		#endregion

		#region ErrorOccurred
		/// <summary>
		/// Internal per-slot flag, default false, so a slot reads as error-free until it is set.
		/// </summary>
		internal static readonly BindableProperty ErrorOccurred1Property = BindableProperty.CreateAttached(
			"ErrorOccurred1", typeof(bool), typeof(ImageProperties), false, BindingMode.OneWay);

		/// <summary>
		/// Unboxing is safe on an unset slot because the default is the bool false.
		/// </summary>
		internal static bool GetErrorOccurred1(BindableObject bo)
		{
			return (bool)bo.GetValue(ErrorOccurred1Property);
		}

		internal static void SetErrorOccurred1(BindableObject bo, bool value)
		{
			bo.SetValue(ErrorOccurred1Property, value);
		}

		/// <summary>
		/// Same shape as slot 1 for image slot 2.
		/// </summary>
		internal static readonly BindableProperty ErrorOccurred2Property = BindableProperty.CreateAttached(
			"ErrorOccurred2", typeof(bool), typeof(ImageProperties), false, BindingMode.OneWay);

		internal static bool GetErrorOccurred2(BindableObject bo)
		{
			return (bool)bo.GetValue(ErrorOccurred2Property);
		}

		internal static void SetErrorOccurred2(BindableObject bo, bool value)
		{
			bo.SetValue(ErrorOccurred2Property, value);
		}

		/// <summary>
		/// Same shape as slot 1 for image slot 3.
		/// </summary>
		internal static readonly BindableProperty ErrorOccurred3Property = BindableProperty.CreateAttached(
			"ErrorOccurred3", typeof(bool), typeof(ImageProperties), false, BindingMode.OneWay);

		internal static bool GetErrorOccurred3(BindableObject bo)
		{
			return (bool)bo.GetValue(ErrorOccurred3Property);
		}

		internal static void SetErrorOccurred3(BindableObject bo, bool value)
		{
			bo.SetValue(ErrorOccurred3Property, value);
		}

		/// <summary>
		/// Same shape as slot 1 for image slot 4.
		/// </summary>
		internal static readonly BindableProperty ErrorOccurred4Property = BindableProperty.CreateAttached(
			"ErrorOccurred4", typeof(bool), typeof(ImageProperties), false, BindingMode.OneWay);

		internal static bool GetErrorOccurred4(BindableObject bo)
		{
			return (bool)bo.GetValue(ErrorOccurred4Property);
		}

		internal static void SetErrorOccurred4(BindableObject bo, bool value)
		{
			bo.SetValue(ErrorOccurred4Property, value);
		}

		/// <summary>
		/// Same shape as slot 1 for image slot 5.
		/// </summary>
		internal static readonly BindableProperty ErrorOccurred5Property = BindableProperty.CreateAttached(
			"ErrorOccurred5", typeof(bool), typeof(ImageProperties), false, BindingMode.OneWay);

		internal static bool GetErrorOccurred5(BindableObject bo)
		{
			return (bool)bo.GetValue(ErrorOccurred5Property);
		}

		internal static void SetErrorOccurred5(BindableObject bo, bool value)
		{
			bo.SetValue(ErrorOccurred5Property, value);
		}

		/// <summary>
		/// An out-of-range index reports false, the same as a slot with no error.
		/// </summary>
		internal static bool GetErrorOccurred(BindableObject bo, int index)
		{
			switch (index)
			{
				case 1:
					return GetErrorOccurred1(bo);
				case 2:
					return GetErrorOccurred2(bo);
				case 3:
					return GetErrorOccurred3(bo);
				case 4:
					return GetErrorOccurred4(bo);
				case 5:
					return GetErrorOccurred5(bo);
				default:
					return false;
			}
		}

		/// <summary>
		/// An out-of-range index records nothing, so the flag cannot be raised for it.
		/// </summary>
		internal static void SetErrorOccurred(BindableObject bo, int index, bool value)
		{
			switch (index)
			{
				case 1:
					SetErrorOccurred1(bo, value);
					break;
				case 2:
					SetErrorOccurred2(bo, value);
					break;
				case 3:
					SetErrorOccurred3(bo, value);
					break;
				case 4:
					SetErrorOccurred4(bo, value);
					break;
				case 5:
					SetErrorOccurred5(bo, value);
					break;
			}
		}

		#endregion

		#region OriginalBackgroundColor
		/// <summary>
		/// Internal per-slot color. An unset slot reads as default(Color), the zero-initialised
		/// struct.
		/// </summary>
		internal static readonly BindableProperty OriginalBackgroundColor1Property =
			BindableProperty.CreateAttached("OriginalBackgroundColor1", typeof(Color),
				typeof(ImageProperties), default(Color), BindingMode.OneWay);

		/// <summary>
		/// Unboxing works on an unset slot because the registered default is a Color value, not
		/// null.
		/// </summary>
		internal static Color GetOriginalBackgroundColor1(BindableObject bo)
		{
			return (Color)bo.GetValue(OriginalBackgroundColor1Property);
		}

		internal static void SetOriginalBackgroundColor1(BindableObject bo, Color value)
		{
			bo.SetValue(OriginalBackgroundColor1Property, value);
		}

		/// <summary>
		/// Same shape as slot 1 for image slot 2.
		/// </summary>
		internal static readonly BindableProperty OriginalBackgroundColor2Property =
			BindableProperty.CreateAttached("OriginalBackgroundColor2", typeof(Color),
				typeof(ImageProperties), default(Color), BindingMode.OneWay);

		internal static Color GetOriginalBackgroundColor2(BindableObject bo)
		{
			return (Color)bo.GetValue(OriginalBackgroundColor2Property);
		}

		internal static void SetOriginalBackgroundColor2(BindableObject bo, Color value)
		{
			bo.SetValue(OriginalBackgroundColor2Property, value);
		}

		/// <summary>
		/// Same shape as slot 1 for image slot 3.
		/// </summary>
		internal static readonly BindableProperty OriginalBackgroundColor3Property =
			BindableProperty.CreateAttached("OriginalBackgroundColor3", typeof(Color),
				typeof(ImageProperties), default(Color), BindingMode.OneWay);

		internal static Color GetOriginalBackgroundColor3(BindableObject bo)
		{
			return (Color)bo.GetValue(OriginalBackgroundColor3Property);
		}

		internal static void SetOriginalBackgroundColor3(BindableObject bo, Color value)
		{
			bo.SetValue(OriginalBackgroundColor3Property, value);
		}

		/// <summary>
		/// Same shape as slot 1 for image slot 4.
		/// </summary>
		internal static readonly BindableProperty OriginalBackgroundColor4Property =
			BindableProperty.CreateAttached("OriginalBackgroundColor4", typeof(Color),
				typeof(ImageProperties), default(Color), BindingMode.OneWay);

		internal static Color GetOriginalBackgroundColor4(BindableObject bo)
		{
			return (Color)bo.GetValue(OriginalBackgroundColor4Property);
		}

		internal static void SetOriginalBackgroundColor4(BindableObject bo, Color value)
		{
			bo.SetValue(OriginalBackgroundColor4Property, value);
		}

		/// <summary>
		/// Same shape as slot 1 for image slot 5.
		/// </summary>
		internal static readonly BindableProperty OriginalBackgroundColor5Property =
			BindableProperty.CreateAttached("OriginalBackgroundColor5", typeof(Color),
				typeof(ImageProperties), default(Color), BindingMode.OneWay);

		internal static Color GetOriginalBackgroundColor5(BindableObject bo)
		{
			return (Color)bo.GetValue(OriginalBackgroundColor5Property);
		}

		internal static void SetOriginalBackgroundColor5(BindableObject bo, Color value)
		{
			bo.SetValue(OriginalBackgroundColor5Property, value);
		}

		/// <summary>
		/// Index 1 to 5 returns that slot's stored color or its default(Color). Any other index
		/// returns Color.Default instead.
		/// </summary>
		internal static Color GetOriginalBackgroundColor(BindableObject bo, int index)
		{
			switch (index)
			{
				case 1:
					return GetOriginalBackgroundColor1(bo);
				case 2:
					return GetOriginalBackgroundColor2(bo);
				case 3:
					return GetOriginalBackgroundColor3(bo);
				case 4:
					return GetOriginalBackgroundColor4(bo);
				case 5:
					return GetOriginalBackgroundColor5(bo);
				default:
					return Color.Default;
			}
		}

		/// <summary>
		/// An out-of-range index stores nothing, so there is no color to read back later.
		/// </summary>
		internal static void SetOriginalBackgroundColor(BindableObject bo, int index, Color value)
		{
			switch (index)
			{
				case 1:
					SetOriginalBackgroundColor1(bo, value);
					break;
				case 2:
					SetOriginalBackgroundColor2(bo, value);
					break;
				case 3:
					SetOriginalBackgroundColor3(bo, value);
					break;
				case 4:
					SetOriginalBackgroundColor4(bo, value);
					break;
				case 5:
					SetOriginalBackgroundColor5(bo, value);
					break;
			}
		}

		#endregion

		#region LastLoadedImageName
		/// <summary>
		/// Internal per-slot string, default null, so a slot reads as null until a name is stored.
		/// </summary>
		internal static readonly BindableProperty LastLoadedImageName1Property = BindableProperty.CreateAttached(
			"LastLoadedImageName1", typeof(string), typeof(ImageProperties), null, BindingMode.OneWay);

		/// <summary>
		/// The cast to string succeeds on an unset slot because the default is null.
		/// </summary>
		internal static string GetLastLoadedImageName1(BindableObject bo)
		{
			return (string)bo.GetValue(LastLoadedImageName1Property);
		}

		internal static void SetLastLoadedImageName1(BindableObject bo, string value)
		{
			bo.SetValue(LastLoadedImageName1Property, value);
		}

		/// <summary>
		/// Same shape as slot 1 for image slot 2.
		/// </summary>
		internal static readonly BindableProperty LastLoadedImageName2Property = BindableProperty.CreateAttached(
			"LastLoadedImageName2", typeof(string), typeof(ImageProperties), null, BindingMode.OneWay);

		internal static string GetLastLoadedImageName2(BindableObject bo)
		{
			return (string)bo.GetValue(LastLoadedImageName2Property);
		}

		internal static void SetLastLoadedImageName2(BindableObject bo, string value)
		{
			bo.SetValue(LastLoadedImageName2Property, value);
		}

		/// <summary>
		/// Same shape as slot 1 for image slot 3.
		/// </summary>
		internal static readonly BindableProperty LastLoadedImageName3Property = BindableProperty.CreateAttached(
			"LastLoadedImageName3", typeof(string), typeof(ImageProperties), null, BindingMode.OneWay);

		internal static string GetLastLoadedImageName3(BindableObject bo)
		{
			return (string)bo.GetValue(LastLoadedImageName3Property);
		}

		internal static void SetLastLoadedImageName3(BindableObject bo, string value)
		{
			bo.SetValue(LastLoadedImageName3Property, value);
		}

		/// <summary>
		/// Same shape as slot 1 for image slot 4.
		/// </summary>
		internal static readonly BindableProperty LastLoadedImageName4Property = BindableProperty.CreateAttached(
			"LastLoadedImageName4", typeof(string), typeof(ImageProperties), null, BindingMode.OneWay);

		internal static string GetLastLoadedImageName4(BindableObject bo)
		{
			return (string)bo.GetValue(LastLoadedImageName4Property);
		}

		internal static void SetLastLoadedImageName4(BindableObject bo, string value)
		{
			bo.SetValue(LastLoadedImageName4Property, value);
		}

		/// <summary>
		/// Same shape as slot 1 for image slot 5.
		/// </summary>
		internal static readonly BindableProperty LastLoadedImageName5Property = BindableProperty.CreateAttached(
			"LastLoadedImageName5", typeof(string), typeof(ImageProperties), null, BindingMode.OneWay);

		internal static string GetLastLoadedImageName5(BindableObject bo)
		{
			return (string)bo.GetValue(LastLoadedImageName5Property);
		}

		internal static void SetLastLoadedImageName5(BindableObject bo, string value)
		{
			bo.SetValue(LastLoadedImageName5Property, value);
		}

		/// <summary>
		/// An out-of-range index returns null, the same as a slot where nothing was stored.
		/// </summary>
		internal static string GetLastLoadedImageName(BindableObject bo, int index)
		{
			switch (index)
			{
				case 1:
					return GetLastLoadedImageName1(bo);
				case 2:
					return GetLastLoadedImageName2(bo);
				case 3:
					return GetLastLoadedImageName3(bo);
				case 4:
					return GetLastLoadedImageName4(bo);
				case 5:
					return GetLastLoadedImageName5(bo);
				default:
					return null;
			}
		}

		/// <summary>
		/// An out-of-range index is ignored, leaving every slot unchanged.
		/// </summary>
		internal static void SetLastLoadedImageName(BindableObject bo, int index, string value)
		{
			switch (index)
			{
				case 1:
					SetLastLoadedImageName1(bo, value);
					break;
				case 2:
					SetLastLoadedImageName2(bo, value);
					break;
				case 3:
					SetLastLoadedImageName3(bo, value);
					break;
				case 4:
					SetLastLoadedImageName4(bo, value);
					break;
				case 5:
					SetLastLoadedImageName5(bo, value);
					break;
			}
		}

		#endregion

		#region ImageProject
		
		/// <summary>
		/// A single public string per element, not split into numbered slots, so all five image
		/// slots on an element share one value. Default null.
		/// </summary>
		public static readonly BindableProperty ImageProjectProperty =
			BindableProperty.CreateAttached("ImageProject", typeof(string),
				typeof(ImageProperties), null, BindingMode.OneWay);

		/// <summary>
		/// Returns null when no value was set or bound on this element.
		/// </summary>
		public static string GetImageProject(BindableObject bo)
		{
			return (string)bo.GetValue(ImageProjectProperty);
		}

		public static void SetImageProject(BindableObject bo, string value)
		{
			bo.SetValue(ImageProjectProperty, value);
		}

		#endregion

		#region PageMonitor
		
		/// <summary>
		/// A single internal slot holding a PageRemovalObserver for the element, default null.
		/// Setting it replaces any observer already stored without other action.
		/// </summary>
		internal static readonly BindableProperty PageMonitorProperty = BindableProperty.CreateAttached(
			"PageMonitor", typeof(PageRemovalObserver), typeof(ImageProperties), null, BindingMode.OneWay);

		/// <summary>
		/// The cast succeeds on an unset element because the default is null.
		/// </summary>
		internal static PageRemovalObserver GetPageMonitor(BindableObject bo)
		{
			return (PageRemovalObserver)bo.GetValue(PageMonitorProperty);
		}

		internal static void SetPageMonitor(BindableObject bo, PageRemovalObserver value)
		{
			bo.SetValue(PageMonitorProperty, value);
		}
		#endregion
	}
}
