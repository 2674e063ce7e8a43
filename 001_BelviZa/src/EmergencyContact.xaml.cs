/*
 * Shows the emergency contacts that DriverHelper returns, lets the user dial one, and removes one
 * ticked contact through the same helper. The loaded list is kept in contactData, which is
 * replaced on each load and pull-to-refresh, and whose Selected flags drive both the remove
 * button's visibility and the remove action.
 */
using BelviZa.Helpers.NorlelorRelated;
using BelviZa.Helpers.NorlelorRelated.ApiModel;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelviZa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmergencyContact : ContentPage
    {
        DriverHelper driverHelper;
        private List<EmergencyContactViewModel> contactData = new List<EmergencyContactViewModel>();
        public EmergencyContact()
        {
            InitializeComponent();
            driverHelper = new DriverHelper();
            GetEmergencyContactsDataAsync();
            LstEmergencyContacts.RefreshCommand = new Command(() =>
            {
                GetEmergencyContactsDataAsync();
                LstEmergencyContacts.IsRefreshing = false;
            });
        }
        private async void GetEmergencyContactsDataAsync()
        {
            // A null result becomes an empty list, so the loops over contactData never meet null.
            contactData = await driverHelper.GetEmergencyContacts() ?? new List<EmergencyContactViewModel>();
            // Clearing ItemsSource before assigning makes the list view drop the old items and
            // bind to the new list.
            LstEmergencyContacts.ItemsSource = null;
            LstEmergencyContacts.ItemsSource = contactData;
        }
        private void BtnCall(object sender, EventArgs e)
        {
            // The button's CommandParameter must be the row's EmergencyContactViewModel, or the
            // cast throws.
            PhoneDialer.Open((((EmergencyContactViewModel)((Button)sender).CommandParameter)).ContactPhone);
        }

        async private void btnGoBack(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }

        private void ChkFriendSelect_IsCheckedChanged(object sender, UXDivers.Grial.IsCheckedChangedEventArgs e)
        {
            // Counts ticked contacts so the remove button shows only while at least one is ticked.
            int rowCount = 0;
            foreach (var item in contactData)
            {
                if (item.Selected == true)
                {
                    rowCount = rowCount + 1;
                }

            }
            if (rowCount > 0)
            {
                btnRemoveContact.IsVisible = true;
            }
            else
            {
                btnRemoveContact.IsVisible = false;
            }

        }

        async private void BtnRemoveContact_Clicked(object sender, EventArgs e)
        {
            int selectedContact = 0;
            int rowCount = 0;
            foreach (var item in contactData)
            {
                if (item.Selected == true)
                {
                    // Keeps the ID of the last ticked contact, which is used only when exactly one
                    // is ticked.
                    selectedContact = item.EmergencyContactID;
                    rowCount = rowCount + 1;
                }

            }
            
            // For example, two ticked contacts give rowCount 2, so the user is warned and nothing
            // is removed.
            if (rowCount > 1)
            {
                await DisplayAlert("WARNING!", "You select more than one contact! Please select one contact at a time!", "Thank you");
            }
            else if (selectedContact == 0)
            {
                await DisplayAlert("WARNING!", "You did not select any contact to remove!", "OK");
            }
            else
            {
                //API call to remove Contact
                bool statusContact = await driverHelper.ContactRemovedAsync(selectedContact);

                if (statusContact == true)
                {
                    await DisplayAlert("Success!", "Selected Contact removed successfully!", "OK");
                    // On success the page closes instead of reloading the list.
                    await Navigation.PopModalAsync();
                }
                else
                {
                    await DisplayAlert("ERROR!", "Something went wrong!! Contact NOT removed!", "OK");
                }
            }
        }
    }
}
