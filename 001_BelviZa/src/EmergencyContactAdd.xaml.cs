/*
 * Modal page that adds an emergency contact: the form binds to a new view model, and the add
 * button fetches existing contacts, saves the bound model only when fewer than three exist, then
 * alerts the result, closing the modal on success.
 */
using BelviZa.Helpers.NorlelorRelated;
using BelviZa.Helpers.NorlelorRelated.ApiModel;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelviZa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmergencyContactAdd : ContentPage
    {
        DriverHelper driverHelper;
        public EmergencyContactAdd()
        {
            InitializeComponent();
            driverHelper = new DriverHelper();
            BindingContext = new EmergencyContactViewModel();
        }
        async void btnGoBack(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }

        async void BtnAddNewContact_Clicked(object sender, EventArgs e)
        {
            // check if emergency contant are already 3 ...
            var existingContacts = await driverHelper.GetEmergencyContacts(); 
            // With two existing contacts the save proceeds; with three or more it is refused with
            // a warning.
            if (existingContacts.Count < 3)
            {
                // The cast relies on the constructor having set this view model type as
                // BindingContext.
                var emerContactVModel = (EmergencyContactViewModel)BindingContext;
                var checkIfContactOK = await driverHelper.EmergencyContactDataSavedAsync(emerContactVModel);
                if (checkIfContactOK)
                {
                    await DisplayAlert("Success!", "Emergency contact added successfully!", "OK");
                    await Navigation.PopModalAsync();
                }
                else
                {
                    // On failure the page stays open with the entered data still bound, so the
                    // user can retry.
                    await DisplayAlert("ERROR!", "Something went wrong!! Emergency contact NOT added!", "OK");
                }
            }
            else
            {
                await DisplayAlert("WARNING", "You have reached maximum of 3 emergency contacts", "Thanks");
            }
            
        }
    }
}
