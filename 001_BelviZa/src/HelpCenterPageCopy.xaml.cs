/*
 * Code-behind for a Xamarin.Forms page whose whole layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelviZa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HelpCenterPageCopy : ContentPage
    {
        public HelpCenterPageCopy()
        {
            // Loads the XAML content; named elements are null until it runs.
            InitializeComponent();
        }
    }
}
