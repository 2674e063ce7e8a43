using Xamarin.Forms.Xaml;

namespace BelviZa
{
	/// <summary>
	/// A walkthrough step on the page's own background: icon, header, text and the step's button.
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class WalkthroughStepItemTemplate : WalkthroughStepPage
	{
		public WalkthroughStepItemTemplate()
		{
			InitializeComponent();
		}
	}
}
