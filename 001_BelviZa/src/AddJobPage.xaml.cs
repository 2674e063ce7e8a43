/*
 * Lets a driver create a booking for a passenger from a modal page. The constructors make a
 * DriverBookingViewModel the binding context and start loading predefined info, which fills the
 * car type picker and the payment options. The passenger comes from a typed search or from a
 * passed-in MyPassengerViewModel. Pickup and drop-off come back through OnPlacePicked after
 * FromTap or ToTap push a place page that holds this page as its IPlacePicker.
 * BtnBookingConfirm_Clicked checks the required fields in a fixed order, sends the booking through
 * DriverHelper, may push FCM messages to the passenger, and then closes the page.
 */
namespace BelviZa {
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using FFImageLoading.Forms;
    using Newtonsoft.Json;
    using Plugin.Geolocator;
    using Plugin.Geolocator.Abstractions;
    using UXDivers.Grial;
    using Xamarin.Forms;
    using BelviZa.Helpers.NorlelorRelated;
    using BelviZa.Helpers.NorlelorRelated.ApiModel;
    using BelviZa.Models;
    using BelviZa.Services;
    using BelviZa.ViewModels.Maps;
    using Acr.UserDialogs;
    using Plugin.Permissions;
    using Plugin.Permissions.Abstractions;

    public partial class AddJobPage : global::Xamarin.Forms.ContentPage, IPlacePicker {

        private bool loading;
        /// <summary>
        /// Set by OnPlacePicked for the Origin target and copied into the view model's
        /// PickupLocation at the same time.
        /// </summary>
        private Place _originPlace;
        /// <summary>
        /// Set by OnPlacePicked for the Destination target and copied into DropoffLocation at the
        /// same time.
        /// </summary>
        private Place _destinationPlace;
        private IGoogleMapsApiService googleMapsApiService;
        private DriverBookingViewModel driverBookingViewModel;
        private DriverHelper driverHelper;
        private IFirebaseCloudMessagingApiService fcmApiService;
        /// <summary>
        /// Stays null until GetPredefinedInfo's call returns. CarTypePicker_SelectedIndexChanged
        /// reads its CarTypeList to turn a picker index into an ID.
        /// </summary>
        private BookingPreDefinedInfo bookingPreDefinedInfo;

        /// <summary>
        /// Replaced by each passenger search of three or more characters. It becomes null when the
        /// helper returns null.
        /// </summary>
        private List<PassengerSearchViewModel> passengerSearchViewModel = new List<PassengerSearchViewModel>();
        private ObservableCollection<PaymentOptionViewModel> _paymentOptions = new ObservableCollection<PaymentOptionViewModel>();
        #region "Properties"
        /// <summary>
        /// The setter raises PropertyChanged only when a different collection is assigned. Items
        /// added later notify through the ObservableCollection itself. Index 0 is used as the
        /// booking's payment type.
        /// </summary>
        public ObservableCollection<PaymentOptionViewModel> PaymentOptions {
            get { return _paymentOptions; }
            set {
                if (object.Equals(_paymentOptions, value)) return;
                _paymentOptions = value;
                OnPropertyChanged("PaymentOptions");
            }
        }
        #endregion
        /// <summary>
        /// Used only for the wording of the confirmation alert. It stays empty until a car type is
        /// picked.
        /// </summary>
        private string selectedCarType = "";

        #region "constructors" 
        /// <summary>
        /// Used when no passenger is preset, so the passenger must be found through the search box.
        /// </summary>
        public AddJobPage() {
            InitializeComponent();
            driverBookingViewModel = new DriverBookingViewModel();
            BindingContext = this.driverBookingViewModel;

            googleMapsApiService = new GoogleMapsApiService();
            fcmApiService = new FirebaseCloudMessagingApiService();
            driverHelper = new DriverHelper();

            // Only dates from one hour ahead of now can be picked, so after 23:00 the earliest
            // selectable date is already the next day.
            dtPicker.SetValue(DatePicker.MinimumDateProperty, DateTime.Now.AddHours(1));
            tmPicker.Time = DateTime.Now.TimeOfDay;
            txtFare.Text = null;
            // The method is async void and is not awaited here, so the picker and payment options
            // fill in after the page is built.
            GetPredefinedInfo();
        }

        /// <summary>
        /// Presets the passenger, both on the model and in the name and phone fields, before the
        /// predefined info starts loading. Search text below three characters later clears this
        /// passenger.
        /// </summary>
        public AddJobPage(MyPassengerViewModel myPassengerViewModel) {
            InitializeComponent();
            driverBookingViewModel = new DriverBookingViewModel();
            BindingContext = this.driverBookingViewModel;

            googleMapsApiService = new GoogleMapsApiService();
            fcmApiService = new FirebaseCloudMessagingApiService();
            driverHelper = new DriverHelper();

            dtPicker.SetValue(DatePicker.MinimumDateProperty, DateTime.Now.AddHours(1));
            tmPicker.Time = DateTime.Now.TimeOfDay;
            txtFare.Text = null;

            driverBookingViewModel.PassengerId = myPassengerViewModel.PassengerID;
            driverBookingViewModel.PassengerContactNumber = myPassengerViewModel.PhoneNo;
            PassengerName.Text = myPassengerViewModel.PassengerName;
            PassengerPhone.Text = myPassengerViewModel.PhoneNo;

            GetPredefinedInfo();
        }
        #endregion

        /// <summary>
        /// Fetches the booking options for this page. Car types whose code is ct001, compared
        /// without case, are left out of the picker. On a null result it alerts and returns before
        /// any payment option is added, so confirming keeps showing the "Please Wait!" alert.
        /// </summary>
        private async void GetPredefinedInfo() {
            bookingPreDefinedInfo = await driverHelper.GetAllPredefinedInfo();
            if (bookingPreDefinedInfo != null) {
                foreach (var c in bookingPreDefinedInfo.CarTypeList) {
                    if (!c.Code.Equals("ct001", StringComparison.OrdinalIgnoreCase))
                        CarTypePicker.Items.Add(c.Name);
                }
            } else {
                await DisplayAlert("Driver not found!", "User could not be found, please login & try again", "Thanks");
                return;
            }

            // Options are appended in the order the service returns them. The first one becomes
            // the payment type on confirm and in the push message.
            foreach (var p in bookingPreDefinedInfo.PaymentOptionList) {
                PaymentOptions.Add(p);
            }
        }

        /// <summary>
        /// Reverse-geocodes a position and returns the first result. It returns null when the
        /// service gives no response or no results, or when it throws.
        /// </summary>
        public async Task<GoogleResult> GetPlacemark(Position position) {
            try {
                var result = await googleMapsApiService?.GetAddresses(position.Latitude, position.Longitude);
                return result?.Results?.FirstOrDefault();
            } catch (Exception) { }
            return null;
        }

        /// <summary>
        /// Reads the selected list item as ArticleCommentData and shows its author's name in an
        /// alert.
        /// </summary>
        public void OnItemTapped(object sender, EventArgs e) {
            var comment = (ArticleCommentData)((ListView)sender).SelectedItem;
            DisplayAlert(Resx.AppResources.StringMessageTapped,
                String.Format(Resx.AppResources.StringTappedOnAuthorMessage, comment.From.Name),
                Resx.AppResources.StringOK);
        }

        /// <summary>
        /// Closes this modal page without saving anything.
        /// </summary>
        async void btnGoBack(object sender, EventArgs e) {
            await Navigation.PopModalAsync();
        }

        /// <summary>
        /// Same as btnGoBack: it pops this modal page and discards the form.
        /// </summary>
        async void BtnCancel(object sender, EventArgs e) {
            await Navigation.PopModalAsync();
        }

        /// <summary>
        /// Called back through IPlacePicker by FromPage or ToPage. It first pops that place page,
        /// then stores the place and copies it into the view model. Coordinates become strings
        /// through ToString, which uses the current culture. Target types other than Origin and
        /// Destination are ignored.
        /// </summary>
        public async void OnPlacePicked(PlaceTargetType type, Place place) {
            await Navigation.PopModalAsync();
            switch (type) {
                case PlaceTargetType.Origin:
                    fromLabel.Text = place.Name;
                    _originPlace = place;
                    driverBookingViewModel.PickupLocation = new LocationViewModel {
                        Latitude = _originPlace.Latitude.ToString(),
                        Longitude = _originPlace.Longitude.ToString(),
                        LocationName = _originPlace.Name
                    };
                    break;
                case PlaceTargetType.Destination:
                    toLabel.Text = place.Name;
                    _destinationPlace = place;
                    driverBookingViewModel.DropoffLocation = new LocationViewModel {
                        Latitude = _destinationPlace.Latitude.ToString(),
                        Longitude = _destinationPlace.Longitude.ToString(),
                        LocationName = _destinationPlace.Name
                    };
                    break;
            }
        }

        /// <summary>
        /// Checks the LocationAlways permission. If it is not granted, it shows a rationale alert
        /// when the platform asks for one, then requests the permission. When granted, it opens
        /// FromPage, whose pick returns as Origin. Any other status except Unknown gets a denial
        /// alert. Exceptions are swallowed, so the tap then does nothing.
        /// </summary>
        async void FromTap(object sender, EventArgs e) {
            try {
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.LocationAlways);
                if (status != PermissionStatus.Granted) {
                    if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.LocationAlways)) {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Need Location Permission!", "We need that permission to serve you better", "Thanks");
                    }

                    var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.LocationAlways });
                    status = results[Permission.LocationAlways];
                }
                if (status == PermissionStatus.Granted) {
                    await Navigation.PushModalAsync(new FromPage(this));
                } else if (status != PermissionStatus.Unknown) {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Location Denied!", "Can not proceed, try again.", "Thanks");
                }
            } catch (Exception) {
            }
        }

        /// <summary>
        /// Returns true only when the geolocator plugin is supported on this platform and reports
        /// geolocation as available.
        /// </summary>
        public bool IsLocationAvailable() {
            if (!CrossGeolocator.IsSupported) return false;
            return CrossGeolocator.Current.IsGeolocationAvailable;
        }

        /// <summary>
        /// Same flow as FromTap, but it pushes ToPage, so the picked place arrives in OnPlacePicked
        /// as Destination.
        /// </summary>
        async void ToTap(object sender, EventArgs e) {
            try {
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.LocationAlways);
                if (status != PermissionStatus.Granted) {
                    if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.LocationAlways)) {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Need Location Permission!", "We need that permission to serve you better", "Thanks");
                    }

                    var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.LocationAlways });
                    status = results[Permission.LocationAlways];
                }
                if (status == PermissionStatus.Granted) {
                    await Navigation.PushModalAsync(new ToPage(this));
                } else if (status != PermissionStatus.Unknown) {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Location Denied!", "Can not proceed, try again.", "Thanks");
                }
            } catch (Exception) {
            }
        }
        private async void SearchPassenger_TextChanged(object sender, TextChangedEventArgs e) {
            // The length is measured on the untrimmed text, while the query itself is trimmed.
            if (SearchPassenger.Text.Length >= 3) {
                // Clears the list before awaiting, so the results of an older query are not shown
                // while a new one runs.
                lstPassengers.ItemsSource = null;
                PassengerSearchViewModel pUser = new PassengerSearchViewModel {
                    SearchString = SearchPassenger.Text.Trim()
                };
                // If the call returns null, or the text has changed since, the list stays as it is,
                // with no message shown.
                passengerSearchViewModel = await driverHelper.GetSearchPassengerDataAsync(pUser);
                // For example, typing "ann" and then "anna": if the "ann" reply arrives after the
                // box reads "anna", it fails this check, and only the "anna" reply fills the list.
                if (passengerSearchViewModel != null && pUser.SearchString == SearchPassenger.Text.Trim()) {
                    lstPassengers.ItemsSource = passengerSearchViewModel;
                    this.lstPassengers.IsVisible = true;
                }
            } else {
                // Below three characters, the list is hidden and the chosen passenger, the
                // displayed name and phone, and the fare are all cleared.
                lstPassengers.ItemsSource = null;
                this.lstPassengers.IsVisible = false;
                driverBookingViewModel.PassengerId = null;
                PassengerName.Text = null;
                PassengerPhone.Text = null;
                txtFare.Text = null;
            }
        }
        private void LstPassengers_ItemSelected(object sender, SelectedItemChangedEventArgs e) {
            // Ignores the null selection that ListView raises when a selection is cleared.
            if (e.SelectedItem != null) {
                var selectedPassenger = e.SelectedItem as PassengerSearchViewModel;
                this.lstPassengers.IsVisible = false;
                PassengerName.Text = selectedPassenger.PassengerName;
                PassengerPhone.Text = selectedPassenger.PhoneNo;
                driverBookingViewModel.PassengerId = selectedPassenger.PassengerID;
            }
        }
        /// <summary>
        /// Reads the model back from BindingContext and sets its booking time. It then checks, in
        /// this order, loaded payment options, passenger, pickup, drop-off, fare text, contact
        /// number and car type. The first failed check alerts, focuses the matching control and
        /// stops.
        /// </summary>
        private async void BtnBookingConfirm_Clicked(object sender, EventArgs e) {
            driverBookingViewModel = this.BindingContext as DriverBookingViewModel;
            // Formatting with "yyyy-MM-dd HH:mm" and parsing again drops the seconds, so a picked
            // time of 14:05:30 is stored as 14:05.
            var combineDateTime = Convert.ToDateTime($"{dtPicker.Date.ToString("yyyy-MM-dd")} {tmPicker.Time}");
            var newbookingDateTime = combineDateTime.ToString("yyyy-MM-dd HH:mm");

            driverBookingViewModel.BookingDateTime = Convert.ToDateTime(newbookingDateTime);
            // The payment type is always the first loaded option. Until the predefined info has
            // loaded with a payment option, the booking waits.
            if (PaymentOptions.Count == 0) {
                await DisplayAlert("Please Wait!", "Booking options are not loaded yet, please try again.", "OK");
                return;
            }
            driverBookingViewModel.PaymentType = new PaymentType { Id = PaymentOptions[0].PaymentOptionId, Name = PaymentOptions[0].Name };

            // A null or negative PassengerId fails; zero passes.
            if (driverBookingViewModel.PassengerId == null || driverBookingViewModel.PassengerId < 0) {
                await DisplayAlert("Passenger Required!", "You did not select any passenger yet!", "Thank you");
                SearchPassenger.Focus();
                return;
            }

            if (driverBookingViewModel.PickupLocation == null || String.IsNullOrEmpty(driverBookingViewModel.PickupLocation.LocationName)) {
                await DisplayAlert("Pickup Location Please!", "You have not select pick up locaiton yet!", "OK");
                fromLabel.Focus();
                return;
            }

            if (driverBookingViewModel.DropoffLocation == null || String.IsNullOrEmpty(driverBookingViewModel.DropoffLocation.LocationName)) {
                await DisplayAlert("Destination Please!", "You have not select destination locaiton yet!", "OK");
                toLabel.Focus();
                return;
            }

            if (String.IsNullOrEmpty(txtFare.Text)) {
                await DisplayAlert("Fare Is Required!", "Please enter a fare for this trip.", "Thank you");
                txtFare.Focus();
                return;
            }

            if (String.IsNullOrEmpty(driverBookingViewModel.PassengerContactNumber?.ToString())) {
                await DisplayAlert("Passenger Contact Number!", "Please enter passenger phone number.", "Thank you");
                PassengerPhone.Focus();
                return;
            }

            // A CarTypeID of zero or below means no car type has been picked.
            if (driverBookingViewModel.CarTypeID <= 0) {
                await DisplayAlert("Car Selection!", "Please select a car type.", "Thank you");
                CarTypePicker.Focus();
                return;
            }

            // Names the chosen car type before the booking is sent; sending goes ahead after the
            // alert is dismissed.
            await DisplayAlert("Car Selected", "You select " + selectedCarType + " for this booking.", "Thanks!");
            UserDialogs.Instance.ShowLoading("Wait a moment...creating new booking");

            // The helper's reply replaces the local model, and the push and success alert read
            // from it. A null reply means the booking failed, so the loading dialog is hidden and
            // the method stops.
            driverBookingViewModel = await driverHelper.SendDriverBookingInfoAsync(driverBookingViewModel);
            if (driverBookingViewModel == null) {
                UserDialogs.Instance.HideLoading();
                await DisplayAlert("Error!", "Driver Booking NOT Valid! Please book again","OK");
                return;
            }

            // SendPushToPassenger is async void and not awaited, so the success alert and page
            // close do not wait for the messages.
            if(!String.IsNullOrEmpty(driverBookingViewModel.PassengerSubscriptionID))
                SendPushToPassenger();

            UserDialogs.Instance.HideLoading();
            await DisplayAlert("Booking Done!", "Your recent booking for "+ PassengerName.Text + " is sucessful", "Thanks!");

            await Navigation.PopModalAsync();
        }

        /// <summary>
        /// A cleared or empty selection resets the index to -1 and leaves the previous CarTypeID
        /// and name on the model.
        /// </summary>
        private void CarTypePicker_SelectedIndexChanged(object sender, EventArgs e) {
            if(CarTypePicker.SelectedIndex != -1 && !string.IsNullOrEmpty(CarTypePicker.SelectedItem.ToString())) {
                // The stored ID is the CarTypeId of the chosen entry. The picker was filled
                // without the entries whose code is ct001, so keep this in step with
                // GetPredefinedInfo.
                driverBookingViewModel.CarTypeID = bookingPreDefinedInfo.CarTypeList.Where(c => !c.Code.Equals("ct001", StringComparison.OrdinalIgnoreCase)).ElementAt(CarTypePicker.SelectedIndex).CarTypeId;
                selectedCarType = CarTypePicker.SelectedItem.ToString();
            }else
                CarTypePicker.SelectedIndex = -1; //Choose the nil value
        }

        /// <summary>
        /// Runs on a thread-pool task and sends two FCM messages for the same booking. The first is
        /// data-only and targets the 'android' and passenger_&lt;id&gt; topics. The second adds a
        /// notification block with the default sound and targets 'ios'. Name, payment and fare are
        /// read from the model returned by the booking call, and a null name or payment is sent as
        /// an empty string.
        /// </summary>
        private async void SendPushToPassenger() {
            await Task.Run(async () => {
                var name = driverBookingViewModel.PassengerName;
                var payment = PaymentOptions[0].Name;
                var fare = driverBookingViewModel.Fare.ToString();
                //send notification only for android
                var AndroidResponse = await fcmApiService.SendMessage(new Dictionary<string, object> {
                    { "data", new Dictionary<string, string> {
                        { "title", "Driver Booking" },
                        { "message", "Hi "+name+"! Your driver create a booking for you. Thank you" },
                        { "booking_id", driverBookingViewModel.BookingReferenceNo },
                        { "passenger", name ?? ""},
                        { "payment", payment ?? ""},
                        { "fare", fare},
                        { "action", "driverbooking"},
                    }},
                    { "condition", "'android' in topics && 'passenger_"+driverBookingViewModel.PassengerSubscriptionID+"' in topics" },
                });
                //send notification for ios
                await fcmApiService.SendMessage(new Dictionary<string, object> {
                    {
                        "data", new Dictionary<string, string> {
                            { "title", "Driver Booking" },
                            { "message", "Hi "+name+"! Your driver create a booking for you. Thank you" },
                            { "booking_id", driverBookingViewModel.BookingReferenceNo },
                            { "passenger", name ?? "" },
                            { "payment", payment ?? ""},
                            { "fare", fare},
                            { "action", "driverbooking"},
                        }
                    },
                    {
                        "notification",new Dictionary<string,string>
                        {
                            {"title","Driver Booking" },
                            {"body","Hi "+name+"! Your driver create a booking for you" },
                            { "sound","default" },
                        }
                    },
                    { "condition", "'ios' in topics && 'passenger_"+driverBookingViewModel.PassengerSubscriptionID+"' in topics" },
                });
                // The Android response is read only here, and the iOS response is not kept.
                if (AndroidResponse.IsSuccessStatusCode) {
                } else {
                    JsonConvert.SerializeObject(AndroidResponse);
                }
            });
        }
    }
}
