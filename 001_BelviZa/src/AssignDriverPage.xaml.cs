/*
 * Lists the friends a driver can hand a booking to, lets the user tick some or all of them, and
 * narrows the list with a text search. The load and the search each replace friendsDriverData,
 * which is the single list that the tick counter and both send handlers read. Either send path
 * closes this modal and opens IntroducerCommission with the job, the chosen friend IDs and the
 * current list. The final flag is false for ticked friends and true for send-to-all.
 */
using BelviZa.Helpers.NorlelorRelated;
using BelviZa.Helpers.NorlelorRelated.ApiModel;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelviZa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AssignDriverPage : ContentPage
    {
        DriverHelper driverHelper;
        BookingInvitationFriendSearchViewModel SearchData;
        DriverJobViewModel _driverJobViewModel;
        DriverProfileViewModel _driverProfileViewModelData;
        public AssignDriverPage()
        {
            InitializeComponent();
            driverHelper = new DriverHelper();
            // With no job given, an empty job and profile stand in, so the load and the search have a
            // booking to name.
            _driverJobViewModel = new DriverJobViewModel();
            _driverProfileViewModelData = new DriverProfileViewModel();
            GetFriendsDataAsync();
            // GetFriendsDataAsync is async void, so the spinner is switched off as soon as the
            // load starts, not when it finishes.
            lstFriends.RefreshCommand = new Command(() =>
            {
                GetFriendsDataAsync();
                lstFriends.IsRefreshing = false;
            });
        }
        public AssignDriverPage(DriverJobViewModel driverJobViewModel, DriverProfileViewModel driverProfileViewModelData)
        {
            InitializeComponent();
            driverHelper = new DriverHelper();
            _driverJobViewModel = driverJobViewModel;
            _driverProfileViewModelData = driverProfileViewModelData;
            GetFriendsDataAsync();
            lstFriends.RefreshCommand = new Command(() =>
            {
                GetFriendsDataAsync();
                lstFriends.IsRefreshing = false;
            });
        }
        /// <summary>
        /// Starts empty rather than null, so the handlers can loop over it before any load or
        /// search has returned.
        /// </summary>
        List<DriverSearchViewModel> friendsDriverData = new List<DriverSearchViewModel>();
        /// <summary>
        /// Loads every matching friend for the booking with an empty search string and replaces the
        /// list the tick and send handlers read; a failed load keeps the list they read before.
        /// </summary>
        async void GetFriendsDataAsync()
        {
            BookingInvitationFriendSearchViewModel friendSearch = new BookingInvitationFriendSearchViewModel()
            {
                SearchString = "",
                BookingID = _driverJobViewModel.BookingId,
            };

            friendsDriverData = await driverHelper.GetAssignFriendsDataAsync(friendSearch) ?? friendsDriverData;
            // A first load that returns nothing still leaves the non-null empty list, so this
            // falls through to the alert.
            if (friendsDriverData != null && friendsDriverData.Count > 0)
            {
                // Clearing first makes the ListView rebind even when the ?? above handed back the
                // same list instance.
                lstFriends.ItemsSource = null;
                lstFriends.ItemsSource = friendsDriverData;
            }
            else
            {
                await DisplayAlert("INFO!", "There is no friend which car type matching on this booking!", "Thank you");
            }
        }
        async void btnGoBack(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }

        async void BtnAssignFriends_Clicked(object sender, EventArgs e)
        {
            // A set, so a friend listed twice is sent only once.
            HashSet<int> SelectedFriendID = new HashSet<int>();
            foreach (DriverSearchViewModel friend in friendsDriverData)
            {
                if (friend.Selected == true)
                {
                    SelectedFriendID.Add(friend.FriendID);
                }
            }
            if (SelectedFriendID.Count > 0)
            {
                // The current modal is popped before the next page is pushed, so the commission
                // page takes this page's place rather than stacking above it.
                await Xamarin.Forms.Application.Current.MainPage.Navigation.PopModalAsync();
                // false marks a hand-picked assignment; the send-to-all path passes true.
                await Xamarin.Forms.Application.Current.MainPage.Navigation.PushModalAsync(new IntroducerCommission(_driverJobViewModel, SelectedFriendID, friendsDriverData, false));
            }
            else
            {
                await DisplayAlert("WARNING!", "You did not select any friend(s) to assign!", "OK");
            }
        }

        void ChkFriendSelect_IsCheckedChanged(object sender, UXDivers.Grial.IsCheckedChangedEventArgs e)
        {
            // Recounts the whole list on every tick change, so the assign button is shown exactly
            // while at least one item has Selected set.
            int count = 0;
            foreach (DriverSearchViewModel friend in friendsDriverData)
            {
                if (friend.Selected == true)
                {
                    count++;
                }
            }
            if (count > 0)
            {
                btnrAssignFriends.IsVisible = true;
            }
            else
            {
                btnrAssignFriends.IsVisible = false;
            }
        }
        async void LstFriends_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                // Resetting the selection lets the same row be tapped again, because ItemSelected
                // fires only when the selection changes.
                lstFriends.SelectedItem = null;
                await Navigation.PushModalAsync(new FriendProfilePage { BindingContext = e.SelectedItem });
            }
        }

        async void BtnSendToAll_Clicked(object sender, EventArgs e)
        {
            if (await DisplayAlert("Assign All Friends!", "Are you sure to send this job to all your friends?", "Yes", "No"))
            {
                HashSet<int> SelectAllFriendID = new HashSet<int>();
                foreach (DriverSearchViewModel friend in friendsDriverData)
                {
                    SelectAllFriendID.Add(friend.FriendID);
                }
                // Empty only when the last load or search returned no friends.
                if (SelectAllFriendID.Count > 0)
                {
                    await Xamarin.Forms.Application.Current.MainPage.Navigation.PopModalAsync();
                    await Xamarin.Forms.Application.Current.MainPage.Navigation.PushModalAsync(new IntroducerCommission(_driverJobViewModel, SelectAllFriendID, friendsDriverData, true));
                }
                else
                {
                    await DisplayAlert("WARNING!", "No friends have found to assign!", "OK");
                }
            }
        }
        async void SearchFriend_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Searching starts at three characters. For example, "ab" only blanks the list, while
            // "abc" calls the search with the trimmed text.
            if (SearchFriend.Text.Length >= 3)
            {
                lstFriends.ItemsSource = null;
                SearchData = new BookingInvitationFriendSearchViewModel();
                {
                    SearchData.SearchString = SearchFriend.Text.Trim();
                    // Unlike the full load, the search also sends the current driver's ID.
                    SearchData.CurrentDriverID = _driverProfileViewModelData.DriverId;
                    SearchData.BookingID = _driverJobViewModel.BookingId;
                };

                // A null reply becomes an empty list, so the handlers that loop over
                // friendsDriverData still work.
                friendsDriverData = await driverHelper.GetBookingInvitationFriendSearchDataAsync(SearchData) ?? new List<DriverSearchViewModel>();
                lstFriends.ItemsSource = friendsDriverData;
                lstFriends.IsVisible = true;
                // Send-to-all is hidden while results are filtered, so it is offered only when the
                // full list is shown.
                BtnSendToAll.IsVisible = false;
            }
            else
            {
                lstFriends.ItemsSource = null;
                btnrAssignFriends.IsVisible = false;
            }
            // An empty box also runs the else branch above first, then reloads the full list and
            // brings back send-to-all.
            if (SearchFriend.Text.Length == 0)
            {
                GetFriendsDataAsync();
                btnrAssignFriends.IsVisible = false;
                BtnSendToAll.IsVisible = true;
            }
        }
    }
}
