/*
 * A reusable passenger view: clicking its button opens a modal booking page for the passenger
 * bound to that button.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelviZa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyPassengerTemplate : ContentView
    {
        public MyPassengerTemplate()
        {
            InitializeComponent();
        }

        private async void BtnCreateBooking_Clicked(object sender, EventArgs e)
        {
            var btn = (Button)sender;
            // The button's CommandParameter must hold this view model; any other non-null type
            // makes the cast throw.
            Helpers.NorlelorRelated.ApiModel.MyPassengerViewModel passenger = (Helpers.NorlelorRelated.ApiModel.MyPassengerViewModel)btn.CommandParameter;
            await Application.Current.MainPage.Navigation.PushModalAsync(new AddJobPage(passenger));
        }
    }
}
