using System;

namespace UXDivers.Utils
{
	/// <summary>
	/// The logging surface of the XAML engine and the type system.
	/// </summary>
	internal interface ILogger
	{
		void VerboseFormat (string format, params object[] args);

		void WarnFormat (string format, params object[] args);

		void Warn (Exception ex, string message);
	}
}
