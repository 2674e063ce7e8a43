/*
 * A popup where a driver enters the actual trip fare. On confirm, the text is checked and parsed
 * as a decimal, then posted through DriverHelper as a booking action with status SB02 carrying
 * that fare. If the reply is "Success", a fare-confirmation push goes to the passenger and the
 * popup closes. The push step builds two Firebase Cloud Messaging payloads: a data-only one for
 * Android and one with an added notification block for iOS. Each is addressed by a condition that
 * combines the platform topic with the passenger's own topic. The job view model given to the
 * constructor supplies the booking id, reference, passenger name, payment type and subscription
 * id.
 */
using BelviZa.Helpers.NorlelorRelated;
using BelviZa.Helpers.NorlelorRelated.ApiModel;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Constant = BelviZa.Helpers.NorlelorRelated.Constant;

namespace BelviZa
{
	public partial class EnterActualFare : PopupPage
	{
		/// <summary>
		/// The job this fare belongs to. It is read both when posting the booking action and when
		/// building the push payloads.
		/// </summary>
		DriverJobViewModel _driverJobViewModel;
		BookingActionExecutionViewModel bookingActionExecutionViewModel;
		DriverHelper driverHelper;
		Services.IFirebaseCloudMessagingApiService fcmApiService;
		public EnterActualFare(DriverJobViewModel driverJobViewModel)
		{
			InitializeComponent();

            _driverJobViewModel = driverJobViewModel;
            driverHelper = new DriverHelper();
            fcmApiService = new Services.FirebaseCloudMessagingApiService();
		}
		public EnterActualFare()
		{
			InitializeComponent();
            
        }

        #region Button Events

        void OnClose(object sender, EventArgs e)
		{
            PopupNavigation.Instance.PopAsync(true);
        }

        /// <summary>
        /// Empty text and non-numeric text get the same alert and refocus the field. For example, "
        /// 12.50 " trims to "12.50" and parses as 12.50, while "12x" fails TryParse.
        /// </summary>
        private async void BtnConfirm_Clicked (object sender, EventArgs e)
		{
            if (string.IsNullOrEmpty(ActualFare.Text))
            {
                await DisplayAlert("Warning", "Please Enter Fare & Confirm!", "Thank you!");

                ActualFare.Focus();
                return;
            }
            // Whitespace-only text passes the first check but fails this one, so the method ends
            // with no alert.
            if (!string.IsNullOrEmpty(ActualFare.Text.Trim()))
            {
                decimal tripFare;
                if (!decimal.TryParse(ActualFare.Text.Trim(), out tripFare))
                {
                    await DisplayAlert("Warning", "Please Enter Fare & Confirm!", "Thank you!");

                    ActualFare.Focus();
                    return;
                }

                bookingActionExecutionViewModel = new BookingActionExecutionViewModel()
                {
                    BookingID = _driverJobViewModel.BookingId,
                    BookingReference = _driverJobViewModel.BookingReferenceNo,
                    StatusCode = Constant.BookingStatus.SB02.StatusCode,
                    TripFare = tripFare
                };

                // The null-conditional check means a null reply is treated like any reply that is
                // not "Success".
                var confirmFareResult = await driverHelper.PostDataBookingProcessAction(bookingActionExecutionViewModel);
                // Unless the reply says "Success", the popup stays open, no push is sent and no
                // message is shown.
                if (confirmFareResult?.HttpStatus == "Success")
                {
                    // The popup is popped right after starting the push, without waiting for the
                    // sends to finish.
                    SendPushToPassenger();
                    await PopupNavigation.Instance.PopAsync(true);
                }
            }
        }

        #endregion

        private async Task SendPushToPassenger()
        {
            // The async lambda runs on the thread pool, and the two sends run one after the other
            // inside it.
            await Task.Run(async () =>
            {
                string passengerName = _driverJobViewModel.PassengerName;
                string paymentType = _driverJobViewModel.PaymentType;
                // The same trimmed text that parsed successfully is sent as a string, so "12.50"
                // arrives in the payload as "12.50".
                string fare = ActualFare.Text.Trim();

                //Android
                var messageAndroid = new Dictionary<string, object>
                {
                    { "data" , new Dictionary<string , string> {
                            { "title" , "Fare Confirmation"},
                            { "message" , "The fare for your trip is confirmed by driver. Please confirm or cancel the trip. Thank you"},
                            { "booking_id", _driverJobViewModel.BookingReferenceNo},
                            { "passenger" , passengerName ?? ""},
                            { "payment" , paymentType ?? "" },
                            { "fare" , fare},
                            { "action" , "request"}
                        }
                    },
                    { "condition","'android' in topics && 'passenger_"+_driverJobViewModel.PassengerSubscriptionID+"' in topics" }
                };
                // The condition reaches only devices subscribed to both topics. For example,
                // subscription id 42 targets Android devices on topic passenger_42.
                HttpResponseMessage AndroidResponse = await fcmApiService.SendMessage(messageAndroid);

                //iOS
                var messageIOS = new Dictionary<string, object>
                {
                    { "data" , new Dictionary<string , string> {
                            { "title" , "Fare Confirmation"},
                            { "message" , "The fare for your trip booked is in the following. Please confirm or cancel the trip. Thank you"},
                            { "booking_id", _driverJobViewModel.BookingReferenceNo},
                            { "passenger" , passengerName ?? ""},
                            { "payment" , paymentType ?? "" },
                            { "fare" , fare},
                            { "action" , "request"}
                        }
                    },
                    {
                        "notification" , new Dictionary<string , string> {
                            { "title" , "Fare Confirmation"},
                            { "body" , passengerName+", confirm trip fare"},
                            { "sound" , "default"}
                        }
                    },
                    { "condition","'ios' in topics && 'passenger_"+_driverJobViewModel.PassengerSubscriptionID+"' in topics" }
                };
                // The notification block lets iOS show a title, the body "<name>, confirm trip
                // fare" and the default sound. A null name leaves the body as ", confirm trip
                // fare".
                HttpResponseMessage IOsResponse = await fcmApiService.SendMessage(messageIOS);
                if (!AndroidResponse.IsSuccessStatusCode)
                {
                    var responseJson = JsonConvert.SerializeObject(AndroidResponse);
                }
            });
        }

        /// <summary>
        /// Closes the popup with animation, as OnClose does.
        /// </summary>
        private void btnGoBack (object sender, EventArgs e)
        {
            PopupNavigation.Instance.PopAsync(true);
        }
    }
}
