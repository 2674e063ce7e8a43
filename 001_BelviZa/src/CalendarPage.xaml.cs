/*
 * Builds a XAML-compiled page whose data bindings resolve against the page itself.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using UXDivers.Grial;

namespace BelviZa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalendarPage : ContentPage
    {
        #region Constructors
        public CalendarPage()
        {
            InitializeComponent();
            // XAML bindings on this page read properties of this page instance.
            BindingContext = this;
        }
        #endregion
    }
}
