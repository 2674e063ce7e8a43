using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace UXDivers.Gorilla
{
	/// <summary>
	/// What the Coordinator asks of the application that hosts the player: its pages and alerts.
	/// </summary>
	public interface IAppConnector
	{
		bool IsConnectionPageDisplayed();

		void PresentConnectionPage();

		/// <summary>
		/// userRequested is false when the player switches to the status page because of issues.
		/// </summary>
		void PresentStatusPage(bool userRequested);

		void PresentSettingsPage();

		void PresentEmptyPage();

		void PresentErrorPage(Exception exception);

		void PresentErrorPage(string message, Exception exception);

		/// <summary>
		/// Shows the previewed page, then calls back with null, or with the exception that
		/// showing it raised.
		/// </summary>
		void Show(Page page, Action<Exception> completed);

		Page GetCurrentPage();

		/// <summary>
		/// Puts the resources of the previewed App.xaml in place of the application's; null
		/// clears them.
		/// </summary>
		void SetAppXaml(ResourceDictionary resources);

		Task DisplayAlert(string title, string message, string cancel);
	}
}
