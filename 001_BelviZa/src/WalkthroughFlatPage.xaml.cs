/*
 * Loads this walkthrough page's compiled XAML, then binds it to a view model that is given Close
 * and MoveNext.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelviZa
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class WalkthroughFlatPage : WalkthroughBasePage
	{
		public WalkthroughFlatPage ()
		{
			InitializeComponent ();

			BindingContext = new WalkthroughViewModel(Close, MoveNext);
		}
	}
}
