/*
 * Filters messages against a settable minimum severity, formats each one with a time, its level
 * and an optional exception, and writes it to the debug output and to a queue capped at MaxLines.
 * Write and GetLines lock the same queue, so the lines can be read while other threads are
 * logging.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace UXDivers.Gorilla
{
	/// <summary>
	/// The order matters because Write compares levels numerically. None sorts above every level,
	/// and no method writes at None, so a threshold of None silences the log.
	/// </summary>
	public enum LogLevel
	{
		Verbose,
		Info,
		Warning,
		Error,
		None
	}

	/// <summary>
	/// The player's log. Lines at or above LogLevel go to the debug output and to a bounded
	/// in-memory buffer, which the settings page can send to the server (Coordinator.DumpLog).
	/// </summary>
	public static class Logger
	{
		private const int MaxLines = 1000;
		private static readonly Queue<string> _lines = new Queue<string>();

		public static LogLevel LogLevel { get; set; } = LogLevel.Info;

		public static List<string> GetLines()
		{
			lock (_lines)
				return new List<string>(_lines);
		}

		public static void LogVerbose(string format, params object[] args)
		{
			Write(LogLevel.Verbose, null, format, args);
		}

		public static void LogInfo(string format, params object[] args)
		{
			Write(LogLevel.Info, null, format, args);
		}

		public static void LogWarning(string format, params object[] args)
		{
			Write(LogLevel.Warning, null, format, args);
		}

		public static void LogError(string format, params object[] args)
		{
			Write(LogLevel.Error, null, format, args);
		}

		public static void LogError(Exception ex, string format, params object[] args)
		{
			Write(LogLevel.Error, ex, format, args);
		}

		private static void Write(LogLevel level, Exception ex, string format, object[] args)
		{
			// With the default Info threshold, LogVerbose calls are dropped here before any
			// formatting is done.
			if (level < LogLevel)
				return;

			// With no arguments the format is used as it stands, so braces in a plain message are
			// not parsed as placeholders.
			var message = args == null || args.Length == 0 ? format : string.Format(format, args);
			var line = string.Format("{0:HH:mm:ss.fff} [{1}] {2}{3}", DateTime.Now, level, message, ex == null ? string.Empty : Environment.NewLine + ex);
			Debug.WriteLine(line);

			lock (_lines)
			{
				_lines.Enqueue(line);
				// The count can go over the cap by at most one, because each Enqueue is followed
				// by this check under the same lock.
				if (_lines.Count > MaxLines)
					_lines.Dequeue();
			}
		}
	}
}
