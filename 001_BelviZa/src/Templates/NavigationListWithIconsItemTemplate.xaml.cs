using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelviZa
{
    /// <summary>
    /// A navigation row: the item's icon, title and description.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NavigationListWithIconsItemTemplate : ContentView
    {
        public NavigationListWithIconsItemTemplate()
        {
            InitializeComponent();
        }
    }
}
