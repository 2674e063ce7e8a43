using System;
using System.Collections.Generic;
using System.Linq;
using BelviZa.Helpers.NorlelorRelated;
using BelviZa.Helpers.NorlelorRelated.ApiModel;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelviZa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyCarDetailPage : ContentPage
    {
        private DriverHelper driverHelper;
        private CarInfoViewModel _carInfoViewModel = null;
        byte[] CarImageSelected;
        public MyCarDetailPage()
        {
            InitializeComponent();

            driverHelper = new DriverHelper();
        }

        public MyCarDetailPage(DriverProfileViewModel driverProfileViewModelData, List<CarInfoViewModel> carsList)
        {
            InitializeComponent();

            driverHelper = new DriverHelper();
            LblEvpNumber.Text = driverProfileViewModelData.EvpNumber;
            // A null expiry becomes DateTime.MinValue. Setting Text here replaces the XAML binding
            // and its two-digit-year format.
            LblEvpExpireDate.Text = driverProfileViewModelData.EvpNumberExpire.GetValueOrDefault().ToString("dd MMM yyyy");
            // Constructors can't await, so the photo appears once this load finishes.
            GetCarImageAsync(carsList);
        }

        public MyCarDetailPage(CarInfoViewModel selectedItem)
        {
            InitializeComponent();

            driverHelper = new DriverHelper();
            _carInfoViewModel = selectedItem;
            GetSelectedCarImageAsync(selectedItem);
        }

        private async void GetSelectedCarImageAsync(CarInfoViewModel selectedCar)
        {
            var imageByteArray = await driverHelper.GetSelectedCarImg(selectedCar);
            if (imageByteArray != null)
            {
                // Kept for the enlarged view; until this runs, a tap passes null.
                CarImageSelected = imageByteArray;
                // The factory opens a fresh stream over the same bytes each time the image is
                // read.
                CarImage.Source = ImageSource.FromStream(() => new System.IO.MemoryStream(imageByteArray));
            }
        }

        private async void GetCarImageAsync(List<CarInfoViewModel> carsList)
        {
            var imageByteArray = await driverHelper.GetCars(carsList);
            if (imageByteArray != null)
            {
                CarImageSelected = imageByteArray;
                CarImage.Source = ImageSource.FromStream(() => new System.IO.MemoryStream(imageByteArray));
            }
        }

        private async void AddCar(object sender, EventArgs e)
        {
            try
            {
                var driverDetail = await driverHelper.GetDriverProfile();
                // A missing profile or empty name stops here, before any camera prompt.
                if (driverDetail == null || string.IsNullOrEmpty(driverDetail.Name))
                {

                    await DisplayAlert("ERROR!", "No Driver Data Found! Please Login Again.", "Thanks!");
                    return;
                }


                // Fewer than three cars lets the driver go on to registration; three or more shows
                // the limit warning.
                if (driverDetail.CarsList != null && driverDetail.CarsList.Count < 3)
                {
                    var getStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
                    if (getStatus !=
                        PermissionStatus.Granted)
                    {
                        // The explanation shows only when the platform asks for one, and always
                        // before the request.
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
                        // The user's answer replaces the checked status, so the Granted test below
                        // sees the outcome of this request.
                        getStatus = results[
                            Permission.Camera];
                    }


                    if (getStatus == PermissionStatus.Granted)
                    {
                        await Navigation.PushModalAsync(new CarRegistrationPage());
                    }
                    else if (getStatus != PermissionStatus.Unknown)
                    {
                        // Unknown falls through silently; only a definite non-granted answer shows
                        // this alert.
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

        private async void btnGoBack(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }

        private async void CarImageTapped(object sender, EventArgs e)
        {
            // This is null when the page was opened through the profile constructor.
            await Navigation.PushModalAsync(new MyCarImageViewPage(_carInfoViewModel, CarImageSelected));
        }
    }
}
