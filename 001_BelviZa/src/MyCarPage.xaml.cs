using BelviZa.Helpers.NorlelorRelated;
using BelviZa.Helpers.NorlelorRelated.ApiModel;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelviZa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyCarPage : ContentPage
    {
        DriverHelper driverHelper;
        DriverProfileViewModel driverProfileViewModelData;

        public MyCarPage()
        {
            InitializeComponent();

            driverHelper = new DriverHelper();
            // Neither load is awaited; the profile field stays null until this one completes, and
            // selection reads it.
            GetDriverProfileDataAsync();
            GetCarDataAsync();

            lstcars.RefreshCommand = new Command(() =>
            {
                GetCarDataAsync();
                // Runs before the reload finishes, because the call returns at its first await.
                lstcars.IsRefreshing = false;


            });

        }
        private async void GetDriverProfileDataAsync()
        {
            driverProfileViewModelData = await driverHelper.GetDriverProfile();

        }
        private async void GetCarDataAsync()
        {
            var data = await driverHelper.GetDriverProfile();
            // Cleared first so a null profile empties the list rather than keeping old cars.
            lstcars.ItemsSource = null;
            if (data != null)
            {
                lstcars.ItemsSource = data.CarsList;
            }

          
        }

        private async void btnGoBack(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }

        private async void Lstcars_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null) return;
            // This re-raises the handler with null, which the check above stops, and lets the same
            // car be tapped again.
            lstcars.SelectedItem = null;

            CarInfoViewModel carModel = (CarInfoViewModel)e.SelectedItem;
            carModel.EvpNumber = driverProfileViewModelData.EvpNumber;
            carModel.EvpExpireDate = driverProfileViewModelData.EvpNumberExpire.GetValueOrDefault();
            await Navigation.PushModalAsync(new MyCarDetailPage(carModel)
            {
                BindingContext = e.SelectedItem
            });
        }
    }
}
