using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelviZa
{
    /// <summary>
    /// One row of the wallet's transaction list.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyWalletTemplate : ContentView
    {
        public MyWalletTemplate()
        {
            InitializeComponent();
        }
    }
}
