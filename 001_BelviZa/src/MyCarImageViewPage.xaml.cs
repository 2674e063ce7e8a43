/*
 * Displays a car image handed over as a byte array and closes itself when the back button is
 * pressed. Each constructor builds the XAML layout, and the two that take bytes pass them to an
 * async loader that pauses briefly before setting the image source.
 */
using BelviZa.Helpers;
using BelviZa.Helpers.NorlelorRelated;
using BelviZa.Helpers.NorlelorRelated.ApiModel;
using Plugin.FirebasePushNotification;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelviZa {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyCarImageViewPage : ContentPage {
        DriverHelper driverHelper;
        byte[] carImageSelected;
        public MyCarImageViewPage() {
            InitializeComponent();
            driverHelper = new DriverHelper();


        }
        public MyCarImageViewPage(CarInfoViewModel selectedItem, byte[] carImageSelected) {
            InitializeComponent();
            driverHelper = new DriverHelper();
            GetSelectedCarImageAsync(carImageSelected);

        }
        public MyCarImageViewPage( byte[] carImageSelected) {
            InitializeComponent();
            GetSelectedCarImageAsync(carImageSelected);
        }
        /// <summary>
        /// Waits 100 ms before assigning the image, returning to the caller at the await; null
        /// bytes leave the image unset.
        /// </summary>
        async void GetSelectedCarImageAsync(byte[] carImageSelected) {
            await Task.Delay(100);
            if (carImageSelected != null) {
                // The factory wraps the same array in a new stream each time it runs, so the image
                // can be read again.
                CarImage.Source = ImageSource.FromStream(() => new System.IO.MemoryStream(carImageSelected));
            }
        }
        /// <summary>
        /// Copies the whole media stream into memory and returns it as bytes, disposing both
        /// streams on exit.
        /// </summary>
        private byte[] ConvertMediaFileToByteArray(MediaFile file) {
            using (var ms = new System.IO.MemoryStream()) {
                using (var stream = file.GetStream()) stream.CopyTo(ms);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Pops the top modal page, so this page must have been pushed modally.
        /// </summary>
        private async void btnGoBack(object sender, EventArgs e) {
            await Navigation.PopModalAsync();
        }
    }
}
