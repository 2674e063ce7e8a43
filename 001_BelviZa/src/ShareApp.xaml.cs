/*
 * A modal page with two share buttons: the passenger button requests an invitation from
 * DriverHelper and passes its reference number and a configured download link to the platform
 * share sheet, while the driver button only shows an alert.
 */
using System;
using BelviZa.Helpers.NorlelorRelated;
using UXDivers.Grial;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelviZa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ShareApp : ContentPage
    {
        public ShareApp()
        {
            InitializeComponent();
            // The page binds to a fresh ChatMainViewModel on each construction.
            this.BindingContext = new ChatMainViewModel();
        }
        async void btnGoBack(System.Object sender, System.EventArgs e)
        {
            await Navigation.PopModalAsync();
        }

        /// <summary>
        /// The driver tab's Share Link; answers as the home page's driver link does.
        /// </summary>
        async void BtnLinkShare_Clicked(object sender, EventArgs e)
        {
            await DisplayAlert("Coming Soon!", "Driver link share is coming soon!", "Thank you");
        }

        /// <summary>
        /// The passenger tab's Share Link; shares as the home page's Invite tab does.
        /// </summary>
        async void BtnLinkSharePassenger_Clicked(object sender, EventArgs e)
        {
            // Disabling the button first stops repeated taps from starting a second invitation
            // request while the first one is awaited.
            BtnLinkSharePassenger.IsEnabled = false;
            var passengerInvitation = await new DriverHelper().InvitePassenger();
            // When no invitation comes back, nothing is shared and the button is just enabled
            // again.
            if (passengerInvitation != null)
            {
                // The Uri field holds a label prefix followed by the "PassengerLink" setting, not
                // a bare link.
                await Share.RequestAsync(new ShareTextRequest
                {
                    Text = $"Referral code: {passengerInvitation.ReferenceNo}{"\n"}",
                    Uri = $"NORLELOR Passenger App Download Link: {AppSettingsManager.Settings["PassengerLink"]}"
                });
            }
            BtnLinkSharePassenger.IsEnabled = true;
        }
    }
}
