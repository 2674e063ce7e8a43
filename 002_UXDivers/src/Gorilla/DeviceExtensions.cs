using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace UXDivers.Gorilla
{
	internal static class DeviceExtensions
	{
		/// <summary>
		/// Runs the action on the UI thread: at once when already there, else queued.
		/// </summary>
		public static void InvokeOnMainThread(Action action)
		{
			if (Device.IsInvokeRequired)
				Device.BeginInvokeOnMainThread(action);
			else
				action();
		}

		/// <summary>
		/// Runs the action on the UI thread and waits until it has run; its exception is
		/// rethrown to the caller.
		/// </summary>
		public static void InvokeOnMainThreadWaiting(Action action)
		{
			if (!Device.IsInvokeRequired)
			{
				action();
				return;
			}

			var done = new TaskCompletionSource<bool>();
			Device.BeginInvokeOnMainThread(() =>
			{
				try
				{
					action();
					done.SetResult(true);
				}
				catch (Exception ex)
				{
					done.SetException(ex);
				}
			});
			done.Task.GetAwaiter().GetResult();
		}
	}
}
