/*
 * Shows the user's friend list, fetched through DriverHelper, and lets the user search it, open a
 * friend's profile, and remove ticked friends or all listed friends. The friendsDriverData field
 * is shared state: the load and search methods replace it, and the checkbox handler and both
 * remove handlers read it. Because a search swaps in its results, later checkbox counts and
 * removals act on the results shown rather than the full list. A successful removal closes this
 * modal page instead of reloading the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BelviZa.Helpers.NorlelorRelated;
using BelviZa.Helpers.NorlelorRelated.ApiModel;
using Acr.UserDialogs;


namespace BelviZa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FriendsPage : ContentPage
    {
        DriverHelper driverHelper;
        /// <summary>
        /// The list bound to lstFriends. Each item's Selected flag decides whether the remove
        /// button is visible and which FriendIDs are removed. It starts as an empty list so the
        /// fallback in GetFriendsDataAsync has something to keep.
        /// </summary>
        List<DriverSearchViewModel> friendsDriverData = new List<DriverSearchViewModel>();
        SearchFriendParameterModel SearchData;

        public FriendsPage()
        {
            InitializeComponent();
            driverHelper = new DriverHelper();
            // The call is async void and not awaited, so the constructor returns first and the
            // list fills in once the fetch completes.
            GetFriendsDataAsync();
            lstFriends.RefreshCommand = new Command(() =>
            {
                GetFriendsDataAsync();
                // The spinner is turned off right away, before the un-awaited fetch finishes, not
                // when the new data arrives.
                lstFriends.IsRefreshing = false;
            });
            

        }
        /// <summary>
        /// Returns void, so callers cannot await it or know when the list has been refreshed.
        /// </summary>
        private async void GetFriendsDataAsync()
        {
            friendsDriverData = await driverHelper.GetFriendsDataAsync() ?? friendsDriverData;
            // When no data comes back, the list read before is kept, and the count label and the
            // list show it again.
            if(friendsDriverData!=null)
            {
                lblTotalFriends.Text = friendsDriverData.Count.ToString();
                // Clearing the source first makes the ListView rebind even when the same list
                // instance is assigned again, as happens when the fallback keeps the old list.
                lstFriends.ItemsSource = null;
                lstFriends.ItemsSource = friendsDriverData;
               
               }
          
        }

        private async void btnGoBack(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }

        private async void btnAddfriend(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new AddFriendsPage());
        }

        private async void BtnRemoveFriends_Clicked(object sender, EventArgs e)
        {
            if (await DisplayAlert("Remove Friend(s)!", "Are you sure to remove your friend(s) from the list?", "Yes", "No"))
            {
                UserDialogs.Instance.ShowLoading("Just a moment...removing selected friend(s)...");
                List<int> SelectedFriendID = new List<int>();
                // Only ticked items give their FriendID. The null fallback lets the loop run over
                // nothing when no list is held.
                foreach (DriverSearchViewModel friend in friendsDriverData ?? new List<DriverSearchViewModel>())
                {
                    if (friend.Selected)
                    {
                        SelectedFriendID.Add(friend.FriendID);
                    }
                }
                // With nothing ticked, the spinner is hidden before the warning so the two do not
                // overlap.
                if(SelectedFriendID.Count==0)
                {
                    UserDialogs.Instance.HideLoading();
                    await DisplayAlert("WARNING!", "You did not select any friend(s) to remove!", "OK");
                    return;
                }
                else
                {
                    if (await driverHelper.FriendsRemovedAsync(SelectedFriendID))
                    {
                        UserDialogs.Instance.HideLoading();
                        await DisplayAlert("Success!", $"{SelectedFriendID.Count} Friend(s) removed successfully!", "OK");
                        await Navigation.PopModalAsync();
                    }
                    else
                    {
                        UserDialogs.Instance.HideLoading();
                        await DisplayAlert("ERROR!", "Something went wrong!! Friend(s) NOT removed!", "OK");
                    }
                }
                
              
            }
            else
            {
                UserDialogs.Instance.HideLoading();
                return;
            }
            UserDialogs.Instance.HideLoading();
        }

        /// <summary>
        /// Recounts the ticked items on every checkbox change. For example, two ticked items give i
        /// = 2 and show the button, and unticking both gives 0 and hides it.
        /// </summary>
        private void ChkFriendSelect_IsCheckedChanged(object sender, UXDivers.Grial.IsCheckedChangedEventArgs e)
        {
            int i = 0;
            foreach (DriverSearchViewModel friend in friendsDriverData ?? new List<DriverSearchViewModel>())
            {
                if (friend.Selected)
                {
                    i++;
                }
            }
            if(i>0)
            {
                btnrRemoveFriends.IsVisible = true;
            }
            else
            {
                btnrRemoveFriends.IsVisible = false;
            }
        }

        private async void LstFriends_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                // Clearing the selection lets the same row be tapped again. The null SelectedItem
                // this raises re-enters the handler and is skipped by the check above.
                lstFriends.SelectedItem = null;
                var item = (DriverSearchViewModel)e.SelectedItem;
                await Navigation.PushModalAsync(new FriendProfilePage(item));
               
            }
        }

        private async void SearchFriend_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The search runs only from three characters upward. With "ab" the list is cleared and
            // the remove button hidden; with "abc" the trimmed text is sent as the search string.
            if (SearchFriend.Text.Length >= 3)
            {
                lstFriends.ItemsSource = null;
                SearchData = new SearchFriendParameterModel
                {
                    SearchString = SearchFriend.Text.Trim()
                };
                // This replaces the shared list with the search results, so ticks and both remove
                // buttons now work on those results.
                friendsDriverData = await driverHelper.GetSearchDriverFriendDataAsync(SearchData);
                lstFriends.ItemsSource = friendsDriverData;
                lstFriends.IsVisible = true;
                // Remove All is hidden while results are shown and returns only when the search
                // text is emptied.
                BtnRemoveAll.IsVisible = false;
            }
            else
            {
                lstFriends.ItemsSource = null;
                btnrRemoveFriends.IsVisible = false;
            }
            // An empty box, after the branch above has cleared the list, reloads the full friend
            // list and restores Remove All.
            if (SearchFriend.Text.Length == 0)
            {
                GetFriendsDataAsync();
                btnrRemoveFriends.IsVisible = false;
                BtnRemoveAll.IsVisible = true;
            }
        }

        private async void BtnRemoveAll_Clicked(object sender, EventArgs e)
        {
            if (await DisplayAlert("Remove All!!", "Are you sure to remove all of your friends from the list?", "Yes", "No"))
            {
                UserDialogs.Instance.ShowLoading("Just a moment...removing all friends...");
                List<int> SelectedFriendID = new List<int>();
                // Every listed friend is added whether or not it is ticked, so after a search only
                // the matching friends are removed.
                foreach (DriverSearchViewModel friend in friendsDriverData ?? new List<DriverSearchViewModel>())
                {
                    SelectedFriendID.Add(friend.FriendID);                
                }
                if (SelectedFriendID.Count == 0)
                {
                    UserDialogs.Instance.HideLoading();
                    await DisplayAlert("WARNING!", "There is no friend to remove!", "Thank you");
                    return;
                }
                else
                {
                    if (await driverHelper.FriendsRemovedAsync(SelectedFriendID))
                    {
                        UserDialogs.Instance.HideLoading();
                        await DisplayAlert("Success!", $"{SelectedFriendID.Count} Friend(s) removed successfully!", "OK");
                        await Navigation.PopModalAsync();
                    }
                    else
                    {
                        UserDialogs.Instance.HideLoading();
                        await DisplayAlert("ERROR!", "Something went wrong!! Friend(s) NOT removed!", "OK");
                    }
                }


            }
            else
            {
                UserDialogs.Instance.HideLoading();
                return;
            }
            UserDialogs.Instance.HideLoading();
        }
    }
}
