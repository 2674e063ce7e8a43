using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelviZa
{
    /// <summary>
    /// A flat navigation row: title and description over a separator line.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NavigationListItemTemplate : ContentView
    {
        public NavigationListItemTemplate()
        {
            InitializeComponent();
        }
    }
}
