/*
 * Holds the player's user-facing texts as compile-time constants; the ones holding {0} or {1} are
 * composite-format templates that must be filled with string.Format before they are shown.
 */
namespace UXDivers.Gorilla
{
	/// <summary>
	/// The player's user-facing strings.
	/// </summary>
	internal static class SR
	{
		public const string AlertOkCaption = "OK";
		/// <summary>
		/// Template with one placeholder: {0} takes the name of the platform service that was not
		/// found.
		/// </summary>
		public const string PlatformSpecificServiceNotFound = "Platform specific service '{0}' not found. Register it with DependencyService before initializing the player.";
		/// <summary>
		/// Template with one placeholder: {0} takes the name of the dependency service that was
		/// looked up.
		/// </summary>
		public const string MissingDependencyService = "Dependency service '{0}' not found.";
		public const string UnableToStoreLastConnectedAddress = "Unable to store the last connected server address.";
		public const string BuildingContextInformationResponseError = "Error building the known assemblies information for the server.";
		public const string PreviewOptionsDeserializationError = "Unable to read the preview options sent by the server.";
		public const string SampleDataDeserializationError = "Unable to read the sample data (design time data) sent by the server.";
		public const string PreviewResxDataDeserializationError = "Unable to read the resources (resx) data sent by the server.";
		public const string PageRenderingError = "An error occurred while rendering the page.";
		public const string ParseTargetChangedPayloadError = "Unable to process the target changed message sent by the server.";
		public const string ParseTargetUpdatedPayloadError = "Unable to process the target updated message sent by the server.";
		public const string ParseIssuesMessagePayloadError = "Unable to process the issues message sent by the server.";
		/// <summary>
		/// {0} is the server's protocol version and {1} the player's; swapping the arguments would
		/// make the message state the versions the wrong way round.
		/// </summary>
		public const string IncompatibleServer = "The server speaks protocol version {0}; this player speaks version {1}.";
		public const string RecommendationsTitle = "Recommendations";
	}
}
