using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelviZa
{
    /// <summary>
    /// A navigation row led by the item's round image.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NavigationListWithImagesItemTemplate : ContentView
    {
        public NavigationListWithImagesItemTemplate()
        {
            InitializeComponent();
        }
    }
}
