using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelviZa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmployeeProfileDashboardPage : ContentPage
    {
        /// <summary>
        /// Shows the given employee; a null employee leaves the fields empty.
        /// </summary>
        public EmployeeProfileDashboardPage(FlowEmployeeData employee)
        {
            InitializeComponent();
            BindingContext = employee;
        }
    }
}
