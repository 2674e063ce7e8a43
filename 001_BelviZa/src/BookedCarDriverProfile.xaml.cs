/*
 * Shows a booked car's driver as a modal page that dials the displayed phone number on tap, opens
 * the car photo in another modal page, and pops itself to go back.
 */
using BelviZa.Helpers.NorlelorRelated.ApiModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelviZa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookedCarDriverProfile : ContentPage
    {
        BookedCarInfoViewModel _bookedCarInfoViewModel = new BookedCarInfoViewModel();
        public BookedCarDriverProfile(BookedCarInfoViewModel actualDriver)
        {
            InitializeComponent();
            // Stored so a tap on the car image can pass its CarPhotoFile on.
            _bookedCarInfoViewModel = actualDriver;
        }

        async void btnGoBack(object sender, System.EventArgs e)
        {
            await Navigation.PopModalAsync();
        }

        void TapGestureRecognizer_Tapped(object sender, System.EventArgs e)
        {
            // Dials the label's text as it reads at tap time.
            PhoneDialer.Open(lblActualDriverPhone.Text);
        }

        async void CarImageTapped(object sender, System.EventArgs e)
        {
            await Navigation.PushModalAsync(new BookedCarImageView(_bookedCarInfoViewModel.CarPhotoFile));
        }
    }
}
