/*
 * Sets up a walkthrough page from compiled XAML and binds it to a view model given the page's
 * Close and MoveNext methods.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms.Xaml;

namespace BelviZa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WalkthroughVariantPage : WalkthroughBasePage
    {
        public WalkthroughVariantPage()
        {
            InitializeComponent();

            // The view model receives these methods as callbacks, so it can call them without
            // knowing the page type.
            BindingContext = new WalkthroughViewModel(Close, MoveNext);
        }
    }
}
