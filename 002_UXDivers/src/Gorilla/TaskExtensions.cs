using System;
using System.Threading.Tasks;

namespace UXDivers.Gorilla
{
	internal static class TaskExtensions
	{
		/// <summary>
		/// Lets a task run on without awaiting it; a failure is logged instead of lost.
		/// </summary>
		public static void Forget(this Task task)
		{
			task.ContinueWith(t => Logger.LogError(t.Exception, "Background task failed."), TaskContinuationOptions.OnlyOnFaulted);
		}
	}
}
