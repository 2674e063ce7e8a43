using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelviZa
{
    /// <summary>
    /// One row of a driver's job list.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyTripsItemTemplate : ContentView
    {
        public MyTripsItemTemplate()
        {
            InitializeComponent();
        }
    }
}
