using System;
using Xamarin.Forms.Xaml;

namespace UXDivers.Gorilla
{
	/// <summary>
	/// Records the errors that the XAML loader reports while it builds the page as player issues
	/// of the payload being processed, with their line and column when the loader knows them.
	/// </summary>
	internal class PayloadErrorTracker
	{
		private readonly UpdatePayload _payload;

		public PayloadErrorTracker(UpdatePayload payload)
		{
			_payload = payload;
		}

		public void Add(Exception exception)
		{
			Logger.LogError(exception, "[XAML] Error while loading the page.");

			var issue = Coordinator.CreateIssue(string.Format("XAML: {0}", exception.Message), exception.ToString(), Coordinator.AreaXaml, Coordinator.ScopePlayer, _payload.targetId, Coordinator.Instance.TargetPath);
			var info = (exception as XamlParseException)?.XmlInfo;
			if (issue.position != null && info != null && info.HasLineInfo())
			{
				issue.position.line = info.LineNumber;
				issue.position.column = info.LinePosition;
			}

			_payload.errors = Coordinator.AddRuntimeError(_payload.errors, issue);
		}
	}
}
