/*
 * Loads the image list page's compiled XAML and sets a NavigationViewModel as its binding context.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelviZa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NavigationListWithImagesPage : ContentPage
    {
        #region Constructor
        public NavigationListWithImagesPage()
        {
            InitializeComponent();
            // Passes "NavigationListWithImagesPage.xaml"; a subclass would pass its own type name.
            this.BindingContext = new NavigationViewModel(this.GetType().Name + ".xaml");
        }
        #endregion
    }
}
