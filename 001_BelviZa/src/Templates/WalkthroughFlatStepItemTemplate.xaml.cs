using Xamarin.Forms.Xaml;

namespace BelviZa
{
	/// <summary>
	/// A walkthrough step in white on a flat colour background.
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class WalkthroughFlatStepItemTemplate : WalkthroughStepPage
	{
		public WalkthroughFlatStepItemTemplate()
		{
			InitializeComponent();
		}
	}
}
