/*
 * Shows car details for a driver: one constructor fills the EVP labels from a driver profile and
 * loads the first car's image, another loads a chosen car's image. Image loads run in async void
 * methods without being awaited. Once bytes arrive they are stored in CarImageSelected and shown
 * in CarImage. Tapping the image opens a full view with the stored car and bytes.
 */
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
        /// <summary>
        /// Only the selected-car constructor sets this, so after the other constructors the tap
        /// handler passes null.
        /// </summary>
        private CarInfoViewModel _carInfoViewModel = null;
        /// <summary>
        /// Stays null until an image load returns bytes, so a tap before then passes null onward.
        /// </summary>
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
            // A null expiry becomes DateTime's default value, shown as 01 Jan 0001.
            LblEvpExpireDate.Text = driverProfileViewModelData.EvpNumberExpire.GetValueOrDefault().ToString("dd MMM yyyy");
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
                CarImageSelected = imageByteArray;
                // The factory makes a new MemoryStream on each call, so the image can be reread
                // from the same bytes.
                CarImage.Source = ImageSource.FromStream(() => new System.IO.MemoryStream(imageByteArray));
            }
        }

        private async void GetCarImageAsync(List<CarInfoViewModel> carsList)
        {
            var imageByteArray = await driverHelper.GetFirstCarImg(carsList);
            if (imageByteArray != null)
            {
                CarImageSelected = imageByteArray;
                CarImage.Source = ImageSource.FromStream(() => new System.IO.MemoryStream(imageByteArray));
            }
        }

        private async void btnGoBack(object sender, EventArgs e)
        {
            // Assumes this page was pushed modally.
            await Navigation.PopModalAsync();
        }

        private async void CarImageTapped(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new MyCarImageViewPage(_carInfoViewModel, CarImageSelected));
        }
    }
}
