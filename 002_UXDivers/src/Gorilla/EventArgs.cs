/*
 * Event argument types the player raises, plus PlayerVisualStatus naming the screen it shows. Each
 * argument object is set once in its constructor and exposes only getters. The communication
 * arguments copy values out of the backend's own argument objects, so subscribers get the statuses
 * and exception without holding those objects.
 */
using System;
using Xamarin.Forms;

namespace UXDivers.Gorilla
{
	public enum PlayerVisualStatus
	{
		None,
		ConnectionPage,
		StatusPage,
		StatusPageWaitingIssuesFixes,
		Page,
		ErrorPage
	}

	public class TargetUpdatedEventArgs : EventArgs
	{
		public TargetUpdatedEventArgs(Page page)
		{
			Page = page;
		}

		/// <summary>
		/// The page as shown, within its navigation page when the options ask for one.
		/// </summary>
		public Page Page { get; }
	}

	public class ProcessingIssuesOccurredEventArgs : EventArgs
	{
		/// <summary>
		/// The arrays are stored as passed: not copied and not checked for null.
		/// </summary>
		public ProcessingIssuesOccurredEventArgs(Issue[] errors, Issue[] warnings, bool fullRefresh)
		{
			Errors = errors;
			Warnings = warnings;
			FullRefresh = fullRefresh;
		}

		public Issue[] Errors { get; }

		public Issue[] Warnings { get; }

		public bool FullRefresh { get; }
	}

	public class PlayerStatusChangedEventArgs : EventArgs
	{
		public PlayerStatusChangedEventArgs(PlayerVisualStatus oldStatus, PlayerVisualStatus newStatus)
		{
			OldStatus = oldStatus;
			NewStatus = newStatus;
		}

		public PlayerVisualStatus OldStatus { get; }

		public PlayerVisualStatus NewStatus { get; }
	}

	public class CommunicationStatusChangedEventArgs : EventArgs
	{
		/// <summary>
		/// backendArgs must not be null, since its statuses are read here; the server address is
		/// added because the backend's arguments lack it.
		/// </summary>
		public CommunicationStatusChangedEventArgs(Uri serverAddress, BackendStatusChangedEventArgs backendArgs)
		{
			ServerAddress = serverAddress;
			OldStatus = backendArgs.OldStatus;
			NewStatus = backendArgs.NewStatus;
		}

		public Uri ServerAddress { get; }

		public BackendStatus OldStatus { get; }

		public BackendStatus NewStatus { get; }
	}

	public class CommunicationErrorEventArgs : EventArgs
	{
		public CommunicationErrorEventArgs(BackendErrorEventArgs backendArgs)
		{
			Exception = backendArgs.Exception;
		}

		public Exception Exception { get; }
	}

	public class CultureChangedEventArgs : EventArgs
	{
		public CultureChangedEventArgs(string culture, bool isDefault)
		{
			Culture = culture;
			IsDefault = isDefault;
		}

		/// <summary>
		/// Null when the default culture is picked and no resx culture is marked default, as
		/// CultureManager.GetCurrentLanguage reports it; IsDefault is then true.
		/// </summary>
		public string Culture { get; }

		public bool IsDefault { get; }
	}
}
