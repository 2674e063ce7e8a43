using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace UXDivers.Gorilla
{
	/// <summary>
	/// Hands server messages to the dispatcher one at a time, in arrival order, on the UI
	/// thread. The task Queue returns completes when the message has been dispatched.
	/// </summary>
	internal class DispatchQueue
	{
		private readonly Action<ServerMessage> _dispatcher;
		private readonly object _lock = new object();
		private Task _tail = Task.CompletedTask;

		public DispatchQueue(Action<ServerMessage> dispatcher)
		{
			_dispatcher = dispatcher;
		}

		public Task Queue(ServerMessage message)
		{
			lock (_lock)
			{
				_tail = _tail.ContinueWith(_ => Dispatch(message), TaskScheduler.Default).Unwrap();
				return _tail;
			}
		}

		private Task Dispatch(ServerMessage message)
		{
			var done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
			Device.BeginInvokeOnMainThread(() =>
			{
				try
				{
					_dispatcher(message);
				}
				catch (Exception ex)
				{
					Logger.LogError(ex, "[Dispatch] Message processing failed.");
				}
				done.SetResult(true);
			});
			return done.Task;
		}
	}
}
