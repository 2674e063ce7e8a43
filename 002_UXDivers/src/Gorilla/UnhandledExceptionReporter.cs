/*
 * Builds a JSON report from a message and an optional exception and passes it to the coordinator,
 * keeping failed reports in a shared list that a later CheckForPendingExceptions call drains and
 * retries.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace UXDivers.Gorilla
{
	/// <summary>
	/// Sends exceptions the player caught to the server as JSON reports. Reports that cannot be
	/// sent (no connection) are kept and sent once connected again.
	/// </summary>
	internal static class UnhandledExceptionReporter
	{
		private const int MaxPending = 20;
		private static readonly List<string> _pending = new List<string>();

		public static async Task ReportException(string message, Exception exception)
		{
			var report = JsonConvert.SerializeObject(new
			{
				message,
				type = exception?.GetType().FullName,
				exceptionMessage = exception?.Message,
				stackTrace = exception?.ToString(),
				time = DateTime.UtcNow
			});

			if (!await Send(report))
			{
				lock (_pending)
				{
					_pending.Add(report);
					// The oldest report goes once the list passes MaxPending, so adding a 21st
					// report drops the first.
					if (_pending.Count > MaxPending)
						_pending.RemoveAt(0);
				}
			}
		}

		public static async Task CheckForPendingExceptions()
		{
			string[] reports;
			// The list is copied and cleared under the lock so that the sends can run outside it.
			// A report that fails again is appended after any reports queued meanwhile.
			lock (_pending)
			{
				reports = _pending.ToArray();
				_pending.Clear();
			}

			foreach (var report in reports)
				if (!await Send(report))
					lock (_pending)
						_pending.Add(report);
		}

		private static async Task<bool> Send(string report)
		{
			try
			{
				// Until the coordinator is initialized, nothing is sent and the report counts as
				// unsent.
				return Coordinator.IsInitialized && await Coordinator.Instance.ReportError(report);
			}
			catch (Exception ex)
			{
				Logger.LogError(ex, "Sending exception report");
				return false;
			}
		}
	}
}
