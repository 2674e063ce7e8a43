/*
 * Lists the driver's cars in a popup and, once one is picked, moves the booking to status SB05
 * with that car, then starts live location sharing and opens the device map. The constructor loads
 * the cars and wires pull-to-refresh to the same loader. On a successful status change, the
 * selection handler follows a fixed order: it reloads the jobs, fires the passenger push, closes
 * the popup, connects tracking, re-subscribes the geolocator and navigates. Each later GPS fix
 * goes through Current_PositionChanged to this instance's tracking connection. A rejected change
 * closes both the popup and the modal page beneath it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using BelviZa.Helpers.NorlelorRelated;
using BelviZa.Helpers.NorlelorRelated.ApiModel;
using BelviZa.Services;
using Microsoft.AspNetCore.SignalR.Client;
using Newtonsoft.Json;
using Plugin.FirebasePushNotification;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Constant = BelviZa.Helpers.NorlelorRelated.Constant;

namespace BelviZa {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChooseCar : PopupPage {

        /// <summary>
        /// Used only by NavigateToMap, to fetch the booking's coordinates by reference number.
        /// </summary>
        IBookingApiService bookingApiService = new BookingApiService();
        DriverJobViewModel _driverJobViewModel;
        DriverHelper driverHelper;
        BookingActionExecutionViewModel bookingActionExecutionViewModel;
        /// <summary>
        /// One connection per popup: Init runs in the constructor, ConnectAsync runs after a car is
        /// picked, and the finalizer starts the disconnect.
        /// </summary>
        RealtimeTrackingService trackingService = new RealtimeTrackingService();
        IFirebaseCloudMessagingApiService fcmApiService;
        /// <summary>
        /// Sent with every location update and used by NavigateToMap to pick between the pickup and
        /// the destination.
        /// </summary>
        bool onBoard;
        /// <summary>
        /// The handler of the popup where a car was picked last; shared, so a later popup can remove it.
        /// </summary>
        static EventHandler<PositionEventArgs> positionChanged;

        public ChooseCar(DriverJobViewModel driverJobViewModel) {
            InitializeComponent();

            _driverJobViewModel = driverJobViewModel;
            driverHelper = new DriverHelper();
            fcmApiService = new FirebaseCloudMessagingApiService();

            // Init has to run before the ConnectAsync call in the selection handler.
            trackingService.Init(NorlelorGlobalClass.API_BaseURL, true);
            // Not awaited, so the popup shows at once and the list fills when the profile arrives.
            GetCarDataAsync();
            // GetCarDataAsync turns IsRefreshing false once the car list has reloaded.
            lstcars.RefreshCommand = new Command(GetCarDataAsync);
        }

        /// <summary>
        /// Runs only when the garbage collector finalizes the popup, and the returned disconnect
        /// task is not awaited.
        /// </summary>
        ~ChooseCar() {
            trackingService.DisconnectAsync();
        }

        /// <summary>
        /// Shared by the constructor and pull-to-refresh, so the refresh spinner is cleared here on
        /// both outcomes.
        /// </summary>
        private async void GetCarDataAsync() {
            var driverProfileViewModel = await driverHelper.GetDriverProfile();

            // Cleared first, so a null profile leaves an empty list rather than the cars from the
            // last load.
            lstcars.ItemsSource = null;
            if (driverProfileViewModel != null) {
                lstcars.ItemsSource = driverProfileViewModel.CarsList;
            }
            lstcars.IsRefreshing = false;
        }

        void OnClose(object sender, EventArgs e) {
            PopupNavigation.Instance.PopAsync(true);
        }

        async void Lstcars_ItemSelected(object sender, SelectedItemChangedEventArgs e) {
            if(e.SelectedItem != null) {

                Acr.UserDialogs.UserDialogs.Instance.ShowLoading("Loading");
                // Clearing the selection raises this event again with a null item, which the check
                // above ignores; it also lets the same car be tapped again.
                lstcars.SelectedItem = null;
                var carSelected = (CarInfoViewModel)e.SelectedItem;

                // Combines the job's booking, fare and driver with the chosen car's id under
                // status SB05.
                bookingActionExecutionViewModel = new BookingActionExecutionViewModel() {
                    BookingID = _driverJobViewModel.BookingId,
                    BookingReference = _driverJobViewModel.BookingReferenceNo,
                    StatusCode = Constant.BookingStatus.SB05.StatusCode,
                    TripFare = _driverJobViewModel.Fare,
                    JobTakeDriverID = Convert.ToInt32(_driverJobViewModel.ActualDriverID),
                    SelectedCarID = carSelected.CarId
                };

                // Anything but a "Success" reply means the status change to SB05 was rejected or
                // failed; the job list is then stale, so the driver is sent back to refresh it.
                if ((await driverHelper.PostDataBookingProcessAction(bookingActionExecutionViewModel))?.HttpStatus == "Success") {

                    // Awaited, so the job reload finishes before the popup closes.
                    await driverHelper.GetDriverAllJobs();
                    // Not awaited, so the passenger push runs alongside the popup close and
                    // tracking setup, and its failure stays in the returned task and does not stop
                    // the driver flow.
                    SendPushToPassenger();

                    await PopupNavigation.Instance.PopAsync(true);

                    await trackingService.ConnectAsync();
                    // Unsubscribing the last popup's handler before subscribing keeps exactly one
                    // handler attached even if a car is picked again on another popup, so each
                    // position is sent to the booking once rather than once per selection.
                    CrossGeolocator.Current.PositionChanged -= positionChanged;
                    positionChanged = Current_PositionChanged;

                    // Stopping first means the listener always restarts with the settings below,
                    // even if it was already running from an earlier selection.
                    await CrossGeolocator.Current.StopListeningAsync();
                    CrossGeolocator.Current.PositionChanged += positionChanged;

                    // Requests a fix at most every 3 seconds, with no minimum distance, heading
                    // included, and updates allowed in the background.
                    await CrossGeolocator.Current.StartListeningAsync(TimeSpan.FromSeconds(3), 0.0, true, new ListenerSettings() {
                        AllowBackgroundUpdates = true,
                        ActivityType = ActivityType.AutomotiveNavigation
                    });

                    // NavigateToMap hides the loading dialog on both its success and failure
                    // paths.
                    await NavigateToMap();
                } else {
                    // The loading dialog is hidden before the alert so the alert is not covered.
                    Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                    await DisplayAlert("Something Wrong!", "Please refresh your job list & try again", "Thanks!");
                    // Pops this popup first and then the modal page under it, returning the driver
                    // to the job list.
                    await PopupNavigation.Instance.PopAsync(true);
                    await Navigation.PopModalAsync();
                }
            }
        }

        /// <summary>
        /// Sends two FCM messages with the same data. Android gets data only, and iOS also gets a
        /// notification block for the system alert. Each is targeted by a condition on both a
        /// platform topic and the passenger's topic, and the whole send runs on the thread pool
        /// through Task.Run.
        /// </summary>
        private async Task SendPushToPassenger() {
            await System.Threading.Tasks.Task.Run(async () => {
                var passengerName = _driverJobViewModel.PassengerName;
                var driverName = _driverJobViewModel.ActualDriverName;
                var paymentType = _driverJobViewModel.PaymentType;

                // With PassengerSubscriptionID 42 the condition reads 'android' in topics &&
                // 'passenger_42' in topics. Null names, payment type and location names become
                // empty strings, while the booking reference is passed as is.
                var AndroidResponse = await fcmApiService.SendMessage(new Dictionary<string, object>() {
                    { "data", new Dictionary<string, string> {
                        {"title", "Driver is on the way"},
                        {"message", "Driver is on the way to pick you. Thank you"},
                        {"pickup", _driverJobViewModel.PickupLocation.LocationName ?? "" },
                        {"booking_id", _driverJobViewModel.BookingReferenceNo },
                        {"destination", _driverJobViewModel.DropoffLocation.LocationName ?? "" },
                        {"passenger", passengerName ?? "" },
                        {"driver", driverName ?? "" },
                        {"payment", paymentType ?? "" },
                        {"action", "request" }
                    }},
                    { "condition", $"'android' in topics && 'passenger_{_driverJobViewModel.PassengerSubscriptionID}' in topics" }
                });

                // When passengerName is null the interpolated body becomes ", Driver is on the way
                // to pick you.", because interpolation writes null as empty.
                var iOSResponse = await fcmApiService.SendMessage(new Dictionary<string, object>() {
                    { "data", new Dictionary<string, string> {
                        {"title", "Driver is on the way"},
                        {"message", "Driver is on the way to pick you. Thank you"},
                        {"pickup", _driverJobViewModel.PickupLocation.LocationName ?? "" },
                        {"booking_id", _driverJobViewModel.BookingReferenceNo },
                        {"destination", _driverJobViewModel.DropoffLocation.LocationName ?? "" },
                        {"passenger", passengerName ?? "" },
                        {"driver", driverName ?? "" },
                        {"payment", paymentType ?? "" },
                        {"action", "request" }
                    }},
                    { "notification", new Dictionary<string, string> {
                        {"title", "Driver is on the way"},
                        {"body", $"{ passengerName }, Driver is on the way to pick you."},
                        {"sound", "default" }
                    }},
                    { "condition", $"'ios' in topics && 'passenger_{_driverJobViewModel.PassengerSubscriptionID}' in topics" }
                });

                if (!AndroidResponse.IsSuccessStatusCode) {
                    var jsonAndroidString = JsonConvert.SerializeObject(AndroidResponse);
                }
            });
        }

        /// <summary>
        /// Looks up the booking by reference number and launches driving navigation to one of its
        /// stored points. A non-OK reply only hides the loading dialog, so no map is opened.
        /// </summary>
        private async Task NavigateToMap() {
            var BookingResponse = await bookingApiService.GetBookingInfo(_driverJobViewModel.BookingReferenceNo);

            if (BookingResponse.StatusCode == HttpStatusCode.OK) {
                var jsonBookingString = await BookingResponse.Content.ReadAsStringAsync();
                var bookingInfo = JsonConvert.DeserializeObject<BookingInfoViewModel>(jsonBookingString);

                // The dialog hide and the map launch are put on the main thread, because the
                // awaited HTTP call may resume elsewhere.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    Acr.UserDialogs.UserDialogs.Instance.HideLoading();

                    // onBoard is never set in this class, so it stays false and navigation targets
                    // the pickup; when true, the destination is used instead. Coordinates arrive
                    // as strings and are parsed with the invariant culture, as they are sent.
                    var location = onBoard ? 
                    new Location(double.Parse(bookingInfo.DestinationLocation.Latitude, CultureInfo.InvariantCulture), double.Parse(bookingInfo.DestinationLocation.Longitude, CultureInfo.InvariantCulture)) :
                    new Location(double.Parse(bookingInfo.PickupLocation.Latitude, CultureInfo.InvariantCulture), double.Parse(bookingInfo.PickupLocation.Longitude, CultureInfo.InvariantCulture));

                    var options = new MapLaunchOptions { NavigationMode = NavigationMode.Driving };
                    // Hands the location to the platform map app in driving mode. The driver
                    // leaves this app, while location updates keep flowing through the background
                    // listener.
                    await Map.OpenAsync(location, options);
                });
            }
            else {
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Invoked on every geolocator fix once a car is chosen, sending the booking reference, the
        /// coordinates and onBoard. Because it is async void, only InvalidOperationException is
        /// caught here.
        /// </summary>
        private async void Current_PositionChanged(object sender, PositionEventArgs e) {
            // Between a dropped connection and its reconnect the position is not sent.
            try {
                await trackingService.SendLocationUpdateAsync(_driverJobViewModel.BookingReferenceNo, e.Position.Latitude, e.Position.Longitude, onBoard);
            } catch (InvalidOperationException) {
            }
        }
    }
}
