/*
 * Lets the user search drivers and save the ones marked Selected as friends, from a page shown
 * modally. Typing three or more characters starts a search whose reply replaces the suggestion
 * list. The save handler later scans that list for entries with Selected set. A save that succeeds
 * closes the page.
 */
using BelviZa.Helpers.NorlelorRelated;
using BelviZa.Helpers.NorlelorRelated.ApiModel;
using FFImageLoading.Forms;
using System;
using System.Collections.Generic;
using UXDivers.Grial;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelviZa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddFriendsPage : ContentPage
    {
        DriverHelper driverHelper;
        public List<DriverSearchViewModel> suggestion = new List<DriverSearchViewModel>();
        /// <summary>
        /// One parameter object is reused by every search, and each call overwrites its fields.
        /// </summary>
        SearchDriverParameterModel SearchData = new SearchDriverParameterModel();

        public AddFriendsPage()
        {
            InitializeComponent();

            driverHelper = new DriverHelper();
            
            BindingContext = suggestion;
        }

        async void btnGoBack(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }

        async void SearchFriend_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Null text or text shorter than three characters only hides the list, so suggestion
            // keeps the last results and Save still counts their selections.
            if (SearchFriend.Text != null && SearchFriend.Text.Length >= 3)
            {
                // Clearing the list before the request leaves it empty while the search runs.
                lstFriends.ItemsSource = null;
                
               SearchData.SearchString = SearchFriend.Text.Trim();
                SearchData.StartNumber = 1; //page no
                SearchData.OffSetNumber = 10; //recordperpage

                // The search text is copied to a local because a later keystroke overwrites
                // SearchData.SearchString before this call's await returns.
                var searched = SearchData.SearchString;
                var found = await driverHelper.GetSearchDriverDataAsync(SearchData);
                // An answer for text that has changed since is dropped, so the list and the ticks
                // that Save counts stay those of the current text.
                if (searched != SearchFriend.Text?.Trim()) return;
                suggestion = found;
                
                lstFriends.ItemsSource = suggestion;
                lstFriends.IsVisible = true;
            }
            else
            {
                lstFriends.IsVisible = false;
            }
        }

        async void LstFriends_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem;
        }

        async void BtnSaveFriends_Clicked(object sender, EventArgs e)
        {
            List<int> SelectedDriverID = new List<int>();

            // A null suggestion, left by a null search reply, counts as an empty list and leads to
            // the warning below.
            foreach (var driver in suggestion ?? new List<DriverSearchViewModel>())
            {
                if (driver.Selected)
                {
                    SelectedDriverID.Add(driver.DriverID);
                }
            }

            if (SelectedDriverID.Count == 0)
            {
                await DisplayAlert("WARNING!", "You did not select any friend(s) to add!", "OK");
                return;
            }
            
            // A false reply shows the error and leaves the page open, with the ticked entries
            // kept, so the save can be repeated.
            if (await driverHelper.FriendsDataSavedAsync(SelectedDriverID))
            {
                await DisplayAlert("Success!", $"{SelectedDriverID.Count} Friend(s) added successfully!", "OK");
                await Navigation.PopModalAsync();
            }
            else
            {
                await DisplayAlert("ERROR!", "Something went wrong!! Friend(s) NOT added!", "OK");
            }
        }

        private void ChkFriendSelect_IsCheckedChanged(object sender, IsCheckedChangedEventArgs e)
        {
            var check = e.IsChecked;
        }
    }
}
