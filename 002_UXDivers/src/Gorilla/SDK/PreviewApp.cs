/*
 * Builds the player's own pages (connection, status, settings, empty and error) in code and swaps
 * them in as MainPage for the Coordinator, which drives the app through IAppConnector. Coordinator
 * events can arrive off the UI thread, so every handler is moved to the main thread before it
 * touches a page. _shownPage holds the previewed page given to Show, and each of the player's own
 * pages clears it. Each page goes through SetMainPage, which adds the shared menu.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using UXDivers.Xaml;
using UXDivers.Xaml.Platform;
using Xamarin.Forms;

namespace UXDivers.Gorilla.SDK
{
	/// <summary>
	/// The player application: it registers the platform services, starts the Coordinator and
	/// gives it its pages. The previewed XAML may name the types of Xamarin.Forms and of the
	/// known assemblies handed in (the previewed app's assembly and the libraries its XAML uses).
	/// With a server address it connects at once; otherwise the user enters one on the
	/// connection page.
	/// </summary>
	public class PreviewApp : Application, IAppConnector
	{
		/// <summary>
		/// Built once and reused, unlike the status and settings pages, which are rebuilt on each
		/// call.
		/// </summary>
		private ContentPage _connectionPage;
		private ContentPage _statusPage;
		private Entry _addressEntry;
		private Label _connectionStatus;
		/// <summary>
		/// The last page given to Show; null while one of the player's own pages is on screen.
		/// </summary>
		private Page _shownPage;

		public PreviewApp(Uri serverAddress, params Assembly[] knownAssemblies)
		{
			// The services are registered before the Coordinator is created, so they can be
			// resolved from its first use onward.
			DependencyService.Register<IBackend, SignalRBackend>();
			DependencyService.Register<ITransformationManager, TransformManager>();
			DependencyService.Register<IJsonLoader, JsonLoader>();
			DependencyService.Register<IJsonInspector, JsonInspector>();
			DependencyService.Register<IEnvironmentInfo, EnvironmentInfo>();
			DependencyService.Register<IErrorImage, ErrorImage>();
			DependencyService.Register<IImageServiceLocator, ImageServiceLocator>();

			var config = new Config
			{
				ServerAddress = serverAddress,
				KnownAssemblies = knownAssemblies
			};

			Coordinator.Initialize(this, config);
			// Each handler is queued on the main thread because it updates controls or MainPage.
			Coordinator.Instance.CommunicationStatusChanged += (s, e) => Device.BeginInvokeOnMainThread(() => ShowConnectionStatus(e.NewStatus));
			Coordinator.Instance.CommunicationError += (s, e) => Device.BeginInvokeOnMainThread(() => _connectionStatus.Text = e.Exception.Message);
			Coordinator.Instance.ProcessingIssuesOccurred += (s, e) => Device.BeginInvokeOnMainThread(RefreshStatusPage);
			Coordinator.Instance.TargetChanged += (s, e) => Device.BeginInvokeOnMainThread(RefreshStatusPage);
			Coordinator.Instance.IncompatibleServer += (s, e) => Device.BeginInvokeOnMainThread(() => DisplayAlert("Incompatible server", string.Format(SR.IncompatibleServer, e.ServerProtocol, e.PlayerProtocol), SR.AlertOkCaption).Forget());
		}

		protected override void OnSleep()
		{
			// Application lifecycle events are forwarded so the Coordinator can pause and resume
			// its work.
			Coordinator.Instance.Sleep();
		}

		protected override void OnResume()
		{
			Coordinator.Instance.WakeUp();
		}

		public bool IsConnectionPageDisplayed()
		{
			// False until PresentConnectionPage has built the page at least once.
			return _connectionPage != null && MainPage == _connectionPage;
		}

		public void PresentConnectionPage()
		{
			// This page replaces any previewed page, so GetCurrentPage returns null from here on.
			_shownPage = null;
			if (_connectionPage == null)
			{
				_addressEntry = new Entry { StyleId = "ServerAddress", Placeholder = "http://host:port/" };
				_connectionStatus = new Label { StyleId = "ConnectionStatus" };
				var connect = new Button { StyleId = "Connect", Text = "Connect" };
				connect.Clicked += ConnectClicked;
				_connectionPage = new ContentPage
				{
					Title = "Connect to the preview server",
					Content = new StackLayout { Children = { new Label { Text = "Server address" }, _addressEntry, connect, _connectionStatus } }
				};
			}

			// The entry is refilled on every visit. A null address leaves it empty.
			_addressEntry.Text = Coordinator.Instance.Config.GetMostLikelyServerAddress()?.AbsoluteUri;
			ShowConnectionStatus(Coordinator.Instance.CommunicationStatus);
			SetMainPage(_connectionPage);
		}

		private void ConnectClicked(object sender, EventArgs e)
		{
			Uri address;
			if (!Uri.TryCreate(_addressEntry.Text?.Trim(), UriKind.Absolute, out address))
			{
				_connectionStatus.Text = "Enter the server address, such as http://127.0.0.1:5090/";
				return;
			}

			// Set before Connect, so the setting already holds while the connection is being made.
			Coordinator.Instance.Config.AutoConnect = true;
			// A false result from Connect is shown to the user as a connection already in
			// progress.
			if (!Coordinator.Instance.Connect(address, true))
				_connectionStatus.Text = "Already connecting.";
		}

		private void ShowConnectionStatus(BackendStatus status)
		{
			// Status changes can come before the connection page has been built, when this label
			// does not exist yet.
			if (_connectionStatus != null)
				_connectionStatus.Text = status.ToString();
		}

		/// <summary>
		/// The errors and warnings of the target; userRequested is false when issues brought the
		/// player here, and then the page comes back once they are fixed.
		/// </summary>
		public void PresentStatusPage(bool userRequested)
		{
			// Each call builds a new page and stores it in _statusPage, so RefreshStatusPage
			// compares MainPage with the latest one.
			var coordinator = Coordinator.Instance;
			var layout = new StackLayout();
			layout.Children.Add(new Label { StyleId = "Target", Text = coordinator.TargetName ?? "No target" });
			AddIssues(layout, "Errors", coordinator.Errors.ToArray());
			AddIssues(layout, "Warnings", coordinator.Warnings.ToArray());

			var recommendations = coordinator.Recommendations?.Recommendations;
			if (recommendations != null && recommendations.Count > 0)
				AddIssues(layout, "Recommendations", recommendations.ToArray());

			// Show page is offered only when the Coordinator has a page to show.
			if (coordinator.CanShowCurrentPage)
				layout.Children.Add(CreateButton("ShowPage", "Show page", coordinator.ShowCurrentPage));
			layout.Children.Add(CreateButton("Settings", "Settings", PresentSettingsPage));
			// The last button depends on the connection: Connection leads to the connection page,
			// and Disconnect closes the connection at the user's request.
			if (coordinator.CommunicationStatus == BackendStatus.Disconnected)
				layout.Children.Add(CreateButton("Connection", "Connection", PresentConnectionPage));
			else
				layout.Children.Add(CreateButton("Disconnect", "Disconnect", () => coordinator.Disconnect(true)));

			_statusPage = new ContentPage { Title = "Status", Content = new ScrollView { Content = layout } };
			SetMainPage(_statusPage);
		}

		/// <summary>
		/// The status page on screen shows the issues as they come.
		/// </summary>
		private void RefreshStatusPage()
		{
			// Refreshes only while the status page is on screen; issues that arrive while another
			// page is shown do not pull the user away from it.
			if (MainPage != null && MainPage == _statusPage)
				PresentStatusPage(false);
		}

		/// <summary>
		/// Takes plain objects so that issues and recommendations can share it. Each item is shown
		/// through ToString, under a heading with the count, such as "Errors (2)".
		/// </summary>
		private static void AddIssues(StackLayout layout, string title, object[] issues)
		{
			layout.Children.Add(new Label { StyleId = title, Text = string.Format("{0} ({1})", title, issues.Length), FontAttributes = FontAttributes.Bold });
			foreach (var issue in issues)
				layout.Children.Add(new Label { Text = issue.ToString() });
		}

		/// <summary>
		/// The culture of the preview, sending the log to the server, and disconnecting.
		/// </summary>
		public void PresentSettingsPage()
		{
			var coordinator = Coordinator.Instance;
			var layout = new StackLayout();

			var cultures = CultureManager.Instance.Cultures.ToList();
			// The culture picker appears only when the project supplies resx cultures.
			if (cultures.Count > 0)
			{
				string current;
				bool isDefault;
				CultureManager.Instance.GetCurrentLanguage(out current, out isDefault);
				var picker = new Picker { StyleId = "Culture", Title = "Culture", ItemsSource = cultures, SelectedItem = current };
				// Choosing an item sets the culture for the preview right away.
				picker.SelectedIndexChanged += (s, e) => CultureManager.Instance.SetCurrentLanguage(picker.SelectedItem as string);
				layout.Children.Add(picker);
			}

			// Sends a snapshot of the log taken at click time, then reports the true/false result
			// from the server in an alert.
			layout.Children.Add(CreateButton("SendLog", "Send log", async () =>
				await DisplayAlert("Log", await coordinator.DumpLog(Logger.GetLines()) ? "Log sent." : "The log could not be sent.", SR.AlertOkCaption)));
			layout.Children.Add(CreateButton("Status", "Status", () => PresentStatusPage(true)));
			if (coordinator.CanShowCurrentPage)
				layout.Children.Add(CreateButton("ShowPage", "Show page", coordinator.ShowCurrentPage));
			layout.Children.Add(CreateButton("Disconnect", "Disconnect", () => coordinator.Disconnect(true)));

			SetMainPage(new ContentPage { Title = "Settings", Content = layout });
		}

		public void PresentEmptyPage()
		{
			// As with the other player pages, any previewed page is forgotten.
			_shownPage = null;
			SetMainPage(new ContentPage { Title = Coordinator.Instance.TargetName, Content = new Label { StyleId = "Empty", Text = "The page is empty." } });
		}

		public void PresentErrorPage(Exception exception)
		{
			PresentErrorPage(SR.PageRenderingError, exception);
		}

		public void PresentErrorPage(string message, Exception exception)
		{
			_shownPage = null;
			var layout = new StackLayout
			{
				Children =
				{
					new Label { StyleId = "Message", Text = message },
					new Label { StyleId = "Exception", Text = exception?.Message },
					CreateButton("Status", "Status", () => PresentStatusPage(true))
				}
			};
			SetMainPage(new ContentPage { Title = "Error", Content = layout });
		}

		/// <summary>
		/// Calls completed exactly once: with the exception if SetMainPage throws, otherwise with
		/// null. _shownPage changes only after the page has been set.
		/// </summary>
		public void Show(Page page, Action<Exception> completed)
		{
			try
			{
				SetMainPage(page);
				_shownPage = page;
			}
			catch (Exception ex)
			{
				completed(ex);
				return;
			}
			completed(null);
		}

		public Page GetCurrentPage()
		{
			return _shownPage;
		}

		public void SetAppXaml(ResourceDictionary resources)
		{
			// A null dictionary is replaced by an empty one, so the previous App.xaml resources
			// are cleared rather than kept.
			Resources = resources ?? new ResourceDictionary();
		}

		Task IAppConnector.DisplayAlert(string title, string message, string cancel)
		{
			return DisplayAlert(title, message, cancel);
		}

		private Task DisplayAlert(string title, string message, string cancel)
		{
			// Shown on whatever page is MainPage at that moment.
			return MainPage.DisplayAlert(title, message, cancel);
		}

		/// <summary>
		/// Every page shown gets the player's menu (ActionManager) as secondary toolbar items.
		/// </summary>
		private void SetMainPage(Page page)
		{
			// A menu item is skipped when the page already has one with that name, so showing the
			// same page object again, such as the reused connection page, adds no duplicates.
			foreach (var option in ActionManager.MenuOptions)
				if (!page.ToolbarItems.Any(t => t.Text == option.Name))
				{
					var item = new ToolbarItem { Text = option.Name, Order = ToolbarItemOrder.Secondary };
					item.Clicked += (s, e) => option.Invoke();
					page.ToolbarItems.Add(item);
				}

			MainPage = page;
		}

		private static Button CreateButton(string name, string text, Action action)
		{
			var button = new Button { StyleId = name, Text = text };
			button.Clicked += (s, e) => action();
			return button;
		}
	}
}
