using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using UXDivers.Grial;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

namespace BelviZa
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DriverConfirmation : PopupPage
	{
		public DriverConfirmation()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Raised when the driver answers YES.
		/// </summary>
		public event EventHandler Confirmed;

		/// <summary>
		/// NO and the close icon call this; YES calls it after raising Confirmed.
		/// </summary>
		void OnClose(object sender, EventArgs e)
		{
			PopupNavigation.Instance.PopAsync(true);
		}

		void OnYes(object sender, EventArgs e)
		{
			Confirmed?.Invoke(this, EventArgs.Empty);
			OnClose(sender, e);
		}
	}
}
