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
		/// YES, NO and the close icon all call this; none records an answer.
		/// </summary>
		void OnClose(object sender, EventArgs e)
		{
			PopupNavigation.Instance.PopAsync(true);
		}
	}
}
