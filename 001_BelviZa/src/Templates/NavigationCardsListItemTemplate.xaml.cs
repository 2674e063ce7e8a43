using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelviZa
{
    /// <summary>
    /// A navigation row drawn as a card with the item's icon.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NavigationCardsListItemTemplate : ContentView
    {
        public NavigationCardsListItemTemplate()
        {
            InitializeComponent();
        }
    }
}
