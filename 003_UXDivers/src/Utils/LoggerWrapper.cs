using System;
using UXDivers.Gorilla;

namespace UXDivers.Utils
{
	/// <summary>
	/// Routes the XAML engine's log output into the player's Logger.
	/// </summary>
	internal class LoggerWrapper : ILogger
	{
		public void VerboseFormat (string format, params object[] args)
		{
			Logger.LogVerbose (format, args);
		}

		public void WarnFormat (string format, params object[] args)
		{
			Logger.LogWarning (format, args);
		}

		public void Warn (Exception ex, string message)
		{
			Logger.LogWarning ("{0} {1}", message, ex);
		}
	}
}
