/*
 * A resource dictionary whose entries come from its compiled XAML, loaded on construction.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelviZa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AndroidTabResources : ResourceDictionary
    {
        public AndroidTabResources()
        {
            InitializeComponent();
        }
    }
}
