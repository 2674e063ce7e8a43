/*
 * Loads the page's compiled XAML, then binds a NavigationViewModel to it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelviZa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NavigationCardsListPage : ContentPage
    {
        #region Constructor
        public NavigationCardsListPage()
        {
            InitializeComponent();
            // GetType gives the runtime type, so this passes "NavigationCardsListPage.xaml".
            this.BindingContext = new NavigationViewModel(this.GetType().Name + ".xaml");
        }
        #endregion
    }
}
