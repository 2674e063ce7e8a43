using System;
using System.Runtime.ExceptionServices;

namespace UXDivers.Gorilla
{
	/// <summary>
	/// A failure the player cannot go on after, such as a missing platform service. Handlers
	/// that catch every exception rethrow these through ElevateIfCritical.
	/// </summary>
	public class GorillaCriticalException : Exception
	{
		public GorillaCriticalException(string message)
			: base(message)
		{
		}

		public static void ElevateIfCritical(Exception exception)
		{
			if (exception is GorillaCriticalException || exception is OutOfMemoryException)
				ExceptionDispatchInfo.Capture(exception).Throw();
		}
	}
}
