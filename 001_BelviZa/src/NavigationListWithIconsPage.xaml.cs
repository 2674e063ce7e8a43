/*
 * Builds the page from its compiled XAML and binds it to a NavigationViewModel.
 */
using BelviZa;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelviZa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NavigationListWithIconsPage : ContentPage
    {
        public NavigationListWithIconsPage()
        {
            InitializeComponent();
            // The view model receives the string "NavigationListWithIconsPage.xaml".
            BindingContext = new NavigationViewModel(GetType().Name + ".xaml");

        }
    }
}
