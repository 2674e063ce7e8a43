/*
 * Collects a commission amount for a booking, records an invitation for the chosen friends through
 * DriverHelper, then pushes a job invitation to friend drivers over Firebase Cloud Messaging. The
 * constructor stores the booking, the friend ids and the friend list handed in by the caller.
 * BtnConfirm_Clicked validates the entry and calls the invitation API. Only when that call returns
 * a non-null result does it loop over the friend list, calling SendPushToAssignDriver for each
 * friend to notify. Each push call is awaited in turn, and the popup closes itself once all of
 * them finish; on a null result it stays open with an error.
 */
using BelviZa.Helpers.NorlelorRelated;
using BelviZa.Helpers.NorlelorRelated.ApiModel;
using BelviZa.Services;
using Acr.UserDialogs;
using Rg.Plugins.Popup.Pages;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelviZa
{
    public partial class IntroducerCommission : PopupPage
    {
        #region Private field
        /// <summary>
        /// Created in the constructor; the result of its SendInvitationToFriendsAsync decides
        /// whether any push is sent.
        /// </summary>
        private DriverHelper driverHelper;
        /// <summary>
        /// The empty list is replaced by the caller's list in the constructor.
        /// </summary>
        private List<DriverSearchViewModel> _friendsDriverData = new List<DriverSearchViewModel>();
        /// <summary>
        /// The booking being offered: its BookingId goes into the invitation request and its trip
        /// details into each push.
        /// </summary>
        private DriverJobViewModel _driverJobViewModel;
        private BookingInviteViewModel bookingInviteViewModel;
        /// <summary>
        /// Created once in the constructor and shared by every push call made from this popup.
        /// </summary>
        private IFirebaseCloudMessagingApiService fcmApiService;
        private HashSet<int> _selectedFriend;
        private Boolean _sendToAll;

        #endregion
        /// <summary>
        /// selectedFriendID goes to the invitation API, while friendsDriverData decides who
        /// gets a push. When sendToAll is true every entry in that list is notified;
        /// otherwise only entries with Selected set.
        /// </summary>
        public IntroducerCommission(DriverJobViewModel driverJobViewModel, HashSet<int> selectedFriendID, List<DriverSearchViewModel> friendsDriverData, Boolean sendToAll)
        {
            //call child intilization first
            InitializeComponent();
            _driverJobViewModel = driverJobViewModel;
            _selectedFriend = selectedFriendID;
            _friendsDriverData = friendsDriverData;
            _sendToAll = sendToAll;
            driverHelper = new DriverHelper();
            fcmApiService = new FirebaseCloudMessagingApiService();
            // Puts the cursor in the commission entry as soon as the popup is built.
            EnterCommission.Focus();

        }
        #region btnGoBack_Event of introducer commission popup
        async void btnGoBack(object sender, EventArgs e)
        {
            // Closes the popup by popping the modal stack without calling the invitation API.
            await Navigation.PopModalAsync();
        }
        #endregion


        #region BtnConfirm_clicked event of introducer commission popup
        /// <summary>
        /// Empty text, or text that is not a number, stops here. A number is parsed with the
        /// current culture, e.g. "12.5" becomes 12.5 where '.' is the decimal separator.
        /// </summary>
        async void BtnConfirm_Clicked(object sender, EventArgs e)
        {
            //Check Validation for Introducer Commission
            if (string.IsNullOrEmpty(EnterCommission.Text) || !decimal.TryParse(EnterCommission.Text, out decimal commission))
            {
                await DisplayAlert("Warning", "Please Enter Commission & Confirm!", "Thank you!");
                // Refocuses the entry so the user can correct the value and confirm again.
                EnterCommission.Focus();
                return;
            }

            // The loading dialog stays up across the API call and every push until one of the
            // branches below hides it.
            UserDialogs.Instance.ShowLoading("Just a moment...sending invitation to friend(s)...", null);
            //Set bookingInviteViewModel
            bookingInviteViewModel = new BookingInviteViewModel()
            {
                BookingId = _driverJobViewModel.BookingId,
                SelectedFriendList = this._selectedFriend,
                BookingInvitationType = Helpers.NorlelorRelated.Constant.BookingInvitationType.BIT02.Code,
                DefaultDriverCommission = commission
            };

            // Any non-null result counts as success, whatever its content; null is the only
            // failure signal checked here.
            var sendInvitationToFriendsData = await driverHelper.SendInvitationToFriendsAsync(bookingInviteViewModel);

            if (sendInvitationToFriendsData != null)
            {

                // Each send is awaited before the next starts, so with three friends to notify,
                // three pairs of messages go out strictly one friend after another.
                foreach (var item in _friendsDriverData)
                {
                    // With sendToAll true the Selected flag is ignored. For example, of five
                    // friends with two selected, all five are notified; with sendToAll false only
                    // those two are.
                    if (_sendToAll)
                    {
                        await SendPushToAssignDriver(item, _driverJobViewModel);
                    }
                    else
                    {
                        if (item.Selected)
                        {
                            await SendPushToAssignDriver(item, _driverJobViewModel);
                        }
                    }
                }

                // Cleared after a successful send, so any later confirm on this same instance
                // notifies only Selected entries.
                _sendToAll = false;

                // The loading dialog is hidden before the alert so the alert is not shown
                // underneath it.
                UserDialogs.Instance.HideLoading();
                // A null HttpMessage shows the alert with an empty body.
                await DisplayAlert("Job Invitation Sent!", sendInvitationToFriendsData.HttpMessage ?? "", "OK");

                await Navigation.PopModalAsync();
            }
            else //Check booking confirmation data if not get any data from api
            {
                UserDialogs.Instance.HideLoading();
                // The popup is left open on failure, so the user can press confirm again with the
                // same or a new commission.
                await DisplayAlert("ERROR!", "Something went wrong!! Job invitation sends failed! Please contact admin", "OK");

            }

        }
        #endregion

        #region SendPushToAssignDriver
        /// <summary>
        /// Sends two FCM messages per friend, one data-only to the 'android' topic and one with a
        /// notification block to the 'ios' topic. Each condition also needs
        /// 'driver_&lt;FriendSubscriptionId&gt;', e.g. 'driver_42' for id 42.
        /// </summary>
        private async Task SendPushToAssignDriver(DriverSearchViewModel friend, DriverJobViewModel driverJobViewModel)
        {
            // The body runs on a thread pool thread. The caller awaits the returned task, so this
            // method completes only after both messages have been sent.
            await Task.Run(async () =>
            {
                string passengerName = driverJobViewModel.PassengerName;
                string driverName = driverJobViewModel.DefaultDriverName;
                string message = $"{driverName} sends a job for you. Thank kyou";
                // PickupLocation and DropoffLocation are dereferenced directly; only a null
                // LocationName falls back to an empty string.
                string pickupLocation = driverJobViewModel.PickupLocation.LocationName ?? "";
                string bookingID = driverJobViewModel.BookingReferenceNo;
                string dropOffLocation = driverJobViewModel.DropoffLocation.LocationName ?? "";
                string passengerFrom = passengerName ?? "";
                string driverFrom = driverName ?? "";
                string paymentType = driverJobViewModel.PaymentType;
                // Fare is read from the page's stored job, which is the same object the confirm
                // handler passes in as the parameter.
                var fare = _driverJobViewModel.Fare;
                // When NoteToDriver is null it is set to an empty string on the job itself, so the
                // model is changed as a side effect of sending.
                string notes = driverJobViewModel.NoteToDriver ?? (driverJobViewModel.NoteToDriver = string.Empty);

                // Both payloads carry the same data fields, all as strings, since FCM data values
                // are strings. For that reason fare is converted with ToString under the current
                // culture.
                var pushNotificationAndroidPayload = new Dictionary<string, object>
                {
                    ///Send to android
                    {
                        "data", new Dictionary<string, string> {

                            {"title","Roger Pickup!"},
                            {"message",message},
                            {"pickup",pickupLocation},
                            {"booking_id",bookingID},
                            {"destination",dropOffLocation},
                            {"passenger",passengerFrom},
                            {"driver",driverFrom},
                            {"payment",paymentType ?? ""},
                            {"fare",fare.ToString()},
                            {"notes",notes},
                            {"action","jobinvitation"}
                        }
                    },
                    {
                        "condition",
                        $"'android' in topics && 'driver_{friend.FriendSubscriptionId}' in topics"
                    }
                };

                //For Android Push Notification
                HttpResponseMessage AndroidResponse = await fcmApiService.SendMessage(pushNotificationAndroidPayload);


                //Push Notification with notification portion
                await fcmApiService.SendMessage(new Dictionary<string, object>
                {
                    {
                        "data", new Dictionary<string, string> {

                            {"title","Roger Pickup!"},
                            {"message",message},
                            {"pickup",pickupLocation},
                            {"booking_id",bookingID},
                            {"destination",dropOffLocation},
                            {"passenger",passengerFrom},
                            {"driver",driverFrom},
                            {"payment",paymentType ?? ""},
                            {"fare",fare.ToString()},
                            {"notes",notes},
                            {"action","jobinvitation"}
                        }
                    },
                    {
                        "notification", new Dictionary<string, string> {

                            {"title","Roger Pickup!"},
                            {"body",message},
                            {"sound","default"},
                        }
                    },
                    {
                        "condition",
                        $"'ios' in topics && 'driver_{friend.FriendSubscriptionId}' in topics"
                    }
                });
                if (!AndroidResponse.IsSuccessStatusCode)
                {
                    var content = Newtonsoft.Json.JsonConvert.SerializeObject(AndroidResponse);
                }

            });
        }

        #endregion
    }
}
