/*
 * Shows a friend's profile from a driver search view model: the constructor binds the page to the
 * model and loads its photo bytes into the image, the back button closes this modal page, and the
 * call button dials the number in the phone label.
 */
using BelviZa.Helpers.NorlelorRelated.ApiModel;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace BelviZa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FriendProfilePage : ContentPage
    {
        DriverSearchViewModel _driverSearchViewModel;
        public FriendProfilePage()
        {
            InitializeComponent();
        }

        public FriendProfilePage(DriverSearchViewModel driverSearchViewModel)
        {
            InitializeComponent();
            _driverSearchViewModel = driverSearchViewModel;
            if (_driverSearchViewModel.ProfileImage != null)
            {
                // The factory makes a fresh stream over the byte array each time the image loads.
                FriendProfileImage.Source = ImageSource.FromStream(() => new MemoryStream(_driverSearchViewModel.ProfilePhotoFile));
            }
            this.BindingContext = _driverSearchViewModel;
        }

        private async void btnGoBack(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }
        void OnCallUser(object sender, EventArgs e)
        {
            // The label text is trimmed of surrounding whitespace before dialing.
            PhoneDialer.Open(lblDriverPhone1.Text.Trim());
        }
    }
}
