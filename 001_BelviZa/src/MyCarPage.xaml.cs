/*
 * Shows the signed-in driver's cars, loaded from the driver profile that DriverHelper returns,
 * with pull-to-refresh to load them again. Adding a car is allowed only under a three-car limit
 * and after camera permission is granted, and then opens the registration page modally. Picking a
 * car copies the driver's EVP number and expiry onto that car's model and opens its detail page.
 * Both profile loads write the shared profile field that the selection handler reads.
 */
using BelviZa.Helpers.NorlelorRelated;
using BelviZa.Helpers.NorlelorRelated.ApiModel;
using System;
using System.Collections.Generic;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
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
            // Neither load is awaited; selection reads the profile field, which the car list's
            // load also fills from the profile that it lists the cars of.
            GetDriverProfileDataAsync();
            GetCarDataAsync();

            lstcars.RefreshCommand = new Command(() =>
            {
                // The refresh indicator is cleared at once, because the load runs on without being
                // awaited.
                GetCarDataAsync();
                lstcars.IsRefreshing = false;


            });

        }
        private async void GetDriverProfileDataAsync()
        {
            driverProfileViewModelData = await driverHelper.GetDriverProfile();

        }
        private async void GetCarDataAsync()
        {
            var driverProfile = await driverHelper.GetDriverProfile();
            // The list is emptied first, so a null profile leaves no rows rather than the previous
            // cars.
            lstcars.ItemsSource = null;
            if (driverProfile != null)
            {
                driverProfileViewModelData = driverProfile;
                lstcars.ItemsSource = driverProfile.CarsList;
            }

          
        }

        private async void AddCar(object sender, EventArgs e)
        {
            // Any exception thrown inside, from the profile load, permission calls or navigation,
            // ends the handler with no message because the catch discards it.
            try
            {
                var driverDetail = await driverHelper.GetDriverProfile();
                // A profile with an empty name counts as no driver data, just like a null profile.
                if (driverDetail == null || string.IsNullOrEmpty(driverDetail.Name))
                {

                    await DisplayAlert("ERROR!", "No Driver Data Found! Please Login Again.", "Thanks!");
                    return;
                }


                // Fewer than three cars passes: two cars goes on to the camera check, while three,
                // or a null car list, gets the limit warning.
                if (driverDetail.CarsList != null && driverDetail.CarsList.Count < 3)
                {
                    var cameraStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
                    if (cameraStatus !=
                        PermissionStatus.Granted)
                    {
                        // The explanation is shown only when the permission plugin reports that a
                        // rationale should be given.
                        if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission
                            .Camera))
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Need Camera!",
                                "We need that permission to serve you better",
                                "Thanks");
                        }

                        var results =
                            await CrossPermissions.Current.RequestPermissionsAsync(new[]
                                {Permission.Camera});
                        // The status from the request replaces the one that was checked, so the
                        // branch below acts on the user's answer.
                        cameraStatus = results[
                            Permission.Camera];
                    }


                    if (cameraStatus == PermissionStatus.Granted)
                    {
                        await Navigation.PushModalAsync(new CarRegistrationPage());
                    }
                    else if (cameraStatus != PermissionStatus.Unknown)
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(
                            "Camera Permission Denied!",
                            "Can not proceed, try again.",
                            "Thanks");
                    }
                }
                else
                {
                    await DisplayAlert("WARNING!", "You have reached the maximum car limit!",
                        "Thanks!");
                }
            }
            catch (Exception ex)
            {
                // ignored
            }
        }

        /// <summary>
        /// Closes this page, which expects to have been opened modally.
        /// </summary>
        private async void btnGoBack(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }

        private async void Lstcars_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null) return;
            // Clearing the selection raises this event again with a null item, which the check
            // above ignores, and lets the same row be chosen again.
            lstcars.SelectedItem = null;

            CarInfoViewModel carModel = (CarInfoViewModel)e.SelectedItem;
            carModel.EvpNumber = driverProfileViewModelData.EvpNumber;
            // A missing expiry becomes the default DateTime value.
            carModel.EvpExpireDate = driverProfileViewModelData.EvpNumberExpire.GetValueOrDefault();
            // The detail page gets the same car object both as its argument and as its binding
            // context.
            await Navigation.PushModalAsync(new MyCarDetailPage(carModel)
            {
                BindingContext = e.SelectedItem
            });
        }
    }
}
