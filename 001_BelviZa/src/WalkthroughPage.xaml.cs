/*
 * Walkthrough page that loads its compiled XAML layout and binds it to a view model.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelviZa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WalkthroughPage : WalkthroughBasePage
    {
        public WalkthroughPage()
        {
            InitializeComponent();

            // Close and MoveNext are passed as callbacks, so the view model can call these page
            // methods.
            BindingContext = new WalkthroughViewModel(Close, MoveNext);
        }
    }
}
