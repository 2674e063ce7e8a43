using System;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelviZa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookedCarImageView : ContentPage
    {
        /// <summary>
        /// Shows the booked car's photo, zoomable; a null photo leaves the image empty.
        /// </summary>
        public BookedCarImageView(byte[] carPhotoFile)
        {
            InitializeComponent();
            if (carPhotoFile != null)
            {
                // A new stream over the same bytes each time the image is loaded.
                CarImage.Source = ImageSource.FromStream(() => new MemoryStream(carPhotoFile));
            }
        }

        /// <summary>
        /// Opened with PushModalAsync by BookedCarDriverProfile.
        /// </summary>
        private async void btnGoBack(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }
    }
}
