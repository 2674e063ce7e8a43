/*
 * Shows the driver's passengers in a pull-to-refresh list with a count label, loading them through
 * DriverHelper when the page is built and on each refresh. Tapping a passenger opens AddJobPage
 * for that passenger as a modal page, and the back button pops this modal page.
 */
using System;
using System.Collections.Generic;
using BelviZa.Helpers.NorlelorRelated;
using BelviZa.Helpers.NorlelorRelated.ApiModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelviZa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyPassengerPage : ContentPage
    {
        DriverHelper driverHelper;
        List<MyPassengerViewModel> myPassengerData = new List<MyPassengerViewModel>();
        public MyPassengerPage()
        {
            InitializeComponent();
            driverHelper = new DriverHelper();
            PassengerCount.Text = "";
            // The load is not awaited, so the constructor returns before any data arrives.
            GetPassengerDataAsync();
            MyPassengerList.RefreshCommand = new Command(() =>
            {
                GetPassengerDataAsync();
                // The refresh spinner is cleared at once, before the unawaited load finishes.
                MyPassengerList.IsRefreshing = false;
            });
        }

        private async void GetPassengerDataAsync()
        {
            myPassengerData = await driverHelper.GetMyAllPassengerDataAsync();
            // On a null result the count and list keep their previous values.
            if (myPassengerData != null)
            {
                PassengerCount.Text = myPassengerData.Count.ToString();
                MyPassengerList.ItemsSource = null;
                MyPassengerList.ItemsSource = myPassengerData;
            }
        }

        private async void btnGoBack(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }

        private async void MyPassengerList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                // Clearing the selection lets the same row be tapped again; it raises this event
                // once more with a null item, which the check above ignores.
                MyPassengerList.SelectedItem = null;
                var passenger = (MyPassengerViewModel)e.SelectedItem;
                await Navigation.PushModalAsync(new AddJobPage(passenger));
            }
        }
    }
}
