/*
 * Shows an employee performance dashboard bound to a view model built from the given employee; its
 * detail handler pushes a profile page for the employee found on the sender's binding context.
 */
namespace BelviZa {
    using System;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    public partial class HomePage : global::Xamarin.Forms.ContentPage {
        public HomePage() : 
                this(default(FlowEmployeeData)) {
        }
        
        public HomePage(FlowEmployeeData employee) {
            this.InitializeComponent();
            this.BindingContext = new EmployeePerformanceDashboardViewModel(employee);
        }
        
        private async void OnDetail(object sender, System.EventArgs e) {
            // If the sender's binding context is not that view model, the profile page receives
            // null.
            EmployeeProfileDashboardPage detailPage = new EmployeeProfileDashboardPage((((BindableObject)sender).BindingContext as EmployeePerformanceDashboardViewModel)?.Employee);
            await Navigation.PushAsync(detailPage);
        }
    }
}
