/*
 * A resource dictionary filled from its compiled XAML when the constructor calls
 * InitializeComponent.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelviZa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SegmentedTabResources : ResourceDictionary
    {
        public SegmentedTabResources()
        {
            InitializeComponent();
        }
    }
}
