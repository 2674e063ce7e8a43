using System;
using System.Reflection;
using Xamarin.Forms;

namespace UXDivers.Gorilla
{
	public enum SwitchStatusPageBehavior
	{
		Never,
		OnError,
		OnErrorOrWarning
	}

	public enum SwitchBackToPageBehavior
	{
		Never,
		ErrorsCleared,
		ErrorAndWarningCleared
	}

	/// <summary>
	/// Transports the backend may use; Any lets it negotiate.
	/// </summary>
	[Flags]
	public enum Transports
	{
		Any = 0,
		WebSockets = 1,
		ServerSentEvents = 2,
		LongPolling = 4
	}

	/// <summary>
	/// How the player is set up: where it connects, which assemblies the previewed XAML may use
	/// and how it reacts to issues.
	/// </summary>
	public class Config
	{
		internal const string LastConnectedServerAddressKey = "GP_LastConnectedServerAddress";

		public bool AutoConnect { get; set; } = true;

		public bool AutoDiscovery { get; set; }

		/// <summary>
		/// The address connected to when none was remembered.
		/// </summary>
		public Uri ServerAddress { get; set; }

		public bool RememberLastConnectedServerAddress { get; set; } = true;

		public Transports ForceTransports { get; set; }

		/// <summary>
		/// The assemblies whose types the previewed XAML may name, besides Xamarin.Forms.
		/// </summary>
		public Assembly[] KnownAssemblies { get; set; } = new Assembly[0];

		public Func<PropertyInfo, bool> IsImagePropertyDiscriminator { get; set; }

		public bool UseIsImagePropertyHeuristic { get; set; }

		public Func<Page, Page> CustomPageWrapper { get; set; }

		public SwitchStatusPageBehavior SwitchToStatusPageBehavior { get; set; } = SwitchStatusPageBehavior.OnError;

		public SwitchBackToPageBehavior SwitchBackToPageBehavior { get; set; } = SwitchBackToPageBehavior.ErrorsCleared;

		/// <summary>
		/// Picks this player's entry among the clients of the preview options.
		/// </summary>
		public string ClientKindId { get; set; } = "forms";

		/// <summary>
		/// ServerAddress when set, else the last address connected to when it is remembered.
		/// </summary>
		public Uri GetMostLikelyServerAddress()
		{
			Uri last;
			if (ServerAddress == null && RememberLastConnectedServerAddress &&
				Uri.TryCreate(Preferences.GetValue(LastConnectedServerAddressKey), UriKind.Absolute, out last))
				return last;

			return ServerAddress;
		}
	}
}
