/*
 * Loads the flat list page's compiled XAML and binds a NavigationViewModel named after that XAML
 * file.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelviZa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NavigationFlatListPage : ContentPage
    {
        #region Constructor
        public NavigationFlatListPage()
        {
            InitializeComponent();
            // Here the name passed is "NavigationFlatListPage.xaml".
            this.BindingContext = new NavigationViewModel(this.GetType().Name + ".xaml");
        }
        #endregion
    }
}
