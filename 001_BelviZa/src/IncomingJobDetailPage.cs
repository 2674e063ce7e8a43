/*
 * Shows one incoming booking to a driver and lets the driver accept it. The constructor binds the
 * job, shows the flight section if there is a flight number, and builds car options to pick the
 * car image. It then starts two loads without awaiting them: activation status goes into a global
 * flag and wallet balance goes into DriverEnoughBalance. The confirm handler checks both flags, so
 * a tap before the loads finish sees the global's earlier value and a false balance flag. On
 * acceptance it reloads the driver's jobs, pushes an Android and an iOS message to the passenger,
 * shows the server's message and closes the modal.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using BelviZa.Helpers.NorlelorRelated;
using BelviZa.Helpers.NorlelorRelated.ApiModel;
using BelviZa.Models;
using BelviZa.Resx;
using BelviZa.Services;
using Acr.UserDialogs;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Application = Xamarin.Forms.Application;
using CarTypeImage = BelviZa.Helpers.NorlelorRelated.Constant.CarTypeImage;


namespace BelviZa
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IncomingJobDetailPage : ContentPage
    {
        /// <summary>
        /// The job shown on the page, set in the constructor and used as the binding context, for
        /// the car image and for acceptance.
        /// </summary>
        IncomingJobViewModel incomingJobViewModel;
        private DriverHelper driverHelper;

        /// <summary>
        /// Written only by GetLatestBalance and false until that call completes, so confirming is
        /// refused until a positive balance has loaded.
        /// </summary>
        private bool DriverEnoughBalance;

        private IFirebaseCloudMessagingApiService fcmApiService;
        /// <summary>
        /// May be null, in which case SetCarOptions adds no options.
        /// </summary>
        BookingPreDefinedInfo _bookingPreDefinedInfo;
        IBookingApiService bookingApiService = new BookingApiService();
        RealtimeTrackingService trackingService = new RealtimeTrackingService();
        DriverWalletInfoViewModel driverWalletInfoViewModel = new DriverWalletInfoViewModel();

        #region [+++++++++++++++ IDS AND CAR TYPE OPTIONS FOR SLIDER +++++++++++++++]
        private ObservableCollection<CarOption> _CarOptions = new ObservableCollection<CarOption>();
        public ObservableCollection<CarOption> CarOptions
        {
            get
            {
                return _CarOptions;
            }

            set
            {
                // The setter raises a change only when a different collection instance is
                // assigned; SetCarOptions adds items to the existing collection without going
                // through it.
                if (object.Equals(_CarOptions, value))
                    return;
                _CarOptions = value;
                OnPropertyChanged(nameof(CarOptions));
            }
        }
        #endregion  
        
        #region [+++++++++++++++ INIT PAGE WITH DATA +++++++++++++++]
        public IncomingJobDetailPage(IncomingJobViewModel incomingJob, BookingPreDefinedInfo bookingPreDefinedInfo)
        {
            InitializeComponent();
            driverHelper = new DriverHelper();
            fcmApiService = new FirebaseCloudMessagingApiService();
            trackingService.Init(NorlelorGlobalClass.API_BaseURL, true);
            incomingJobViewModel = incomingJob;
            _bookingPreDefinedInfo = bookingPreDefinedInfo;
            BindingContext = incomingJobViewModel;
            InfoVisible(incomingJobViewModel);
            SetCarOptions(_bookingPreDefinedInfo);
            // CarTypeID is checked for null and for being positive, so a job with no car type or
            // an id of 0 leaves the image unset.
            if (incomingJobViewModel.CarTypeID != null && incomingJobViewModel.CarTypeID > 0)
            {
                // The image is the one of the option whose CarTypeId is the job's. If no predefined
                // info was passed, CarOptions is empty and the page shows no car image.
                CarTypeImageForBooking.Source = ImageSource.FromFile(CarOptions.FirstOrDefault(c => c.CarTypeId == incomingJobViewModel.CarTypeID)?.Image);
            }
            // Both calls are async void and not awaited, so the constructor returns while they are
            // still running.
            GetDriverAccountActivationStatus();
            GetLatestBalance();
        }

        private async void GetDriverAccountActivationStatus()
        {
            DriverActivationStatusViewModel driverActivationStatus = await driverHelper.GetDriverActivationStatus();
            // A null result leaves IsDriverActive at whatever value it already held.
            if (driverActivationStatus != null)
            {
                NorlelorGlobalClass.IsDriverActive = driverActivationStatus.IsActive;
            }
        }

        private async void GetLatestBalance()
        {
            driverWalletInfoViewModel = await driverHelper.GetLatestBalanceData();

            if (driverWalletInfoViewModel != null)
            {
                // A balance of exactly 0 counts as not enough, for example 0 gives false and 0.01
                // gives true; a null wallet result also gives false.
                if (driverWalletInfoViewModel.Balance <= 0)
                {
                    DriverEnoughBalance = false;
                }
                else
                {
                    DriverEnoughBalance = true;
                }
            }
            else
            {
                DriverEnoughBalance = false;
            }
        }

        private void SetCarOptions(BookingPreDefinedInfo bookingPreDefinedInfo)
        {
            if (bookingPreDefinedInfo != null)
            {
                int i = 0;
                // Each car type takes the image at the same position in CarTypeImageList, so the
                // pairing follows list order rather than the car type id.
                foreach (CarTypeViewModel carType in bookingPreDefinedInfo.CarTypeList)
                {
                    CarOptions.Add(new CarOption
                    {
                        CarTypeId = carType.CarTypeId,
                        Name = carType.Name,
                        CarTypeCode = carType.Code,
                        Image = CarTypeImage.CarTypeImageList[i++]

                    });
                }
            }
        }


        private void InfoVisible(IncomingJobViewModel incomingJobViewModel)
        {
            // This only ever shows the section and never hides it; an empty flight number is still
            // non-null and shows it.
            if (incomingJobViewModel.FlightNumber != null)
            {
                StackFlightCode.IsVisible = true;
            }
        }
        #endregion

        #region [+++++++++++++++ CHECK BUTTON TEXT +++++++++++++++]
        private void SetButtonTextAction(DriverJobViewModel driverJobViewModel)
        {
            // The text is compared case-insensitively, so "DISABLED" also blanks and disables the
            // cancel button; any other value leaves the button unchanged.
            if (!string.IsNullOrEmpty(driverJobViewModel.CancelBtnText) && driverJobViewModel.CancelBtnText.Equals("Disabled", StringComparison.OrdinalIgnoreCase))
            {
                BtnBookingCancel.Text = "";
                BtnBookingCancel.IsEnabled = false;
            }
        }
        #endregion

        #region [+++++++++++++++++ CANCEL BOOKING CONTEXT MENU +++++++++++++++++++++]
        /// <summary>
        /// This only closes the modal page; no request is made here.
        /// </summary>
        private async void CancelBooking(object sender, EventArgs args)
        {
            await Navigation.PopModalAsync();

        }
        #endregion  
        
        #region [+++++++++++++++++++++++++ CONTEXT BUTTON CALL BACK +++++++++++++++++++++++]
        public void OnPrimaryActionButtonClicked(object sender, EventArgs e)
        {
            
            // The returned task is not awaited, so the handler returns while the alert is still
            // open.
            DisplayAlert(
    AppResources.StringButtonTapped,
    AppResources.ButtonAddComment,
    AppResources.StringOK);

        }
        #endregion

        #region [++++++++++++++ GO BACK ++++++++++++++]
        async void btnGoBack(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }
        #endregion 
        
        #region [+++++++++++++++++++++ CONFIRM BUTTON CLICK HANDLER +++++++++++++++++++++]
        async void BtnConfirm_Clicked(object sender, EventArgs e)
        {
            // A blank confirm button text makes the tap do nothing.
            if (string.IsNullOrEmpty(BtnConfirm.Text))
            {
                return;
            }

            // Activation is checked before balance, so a deactivated driver sees only the
            // deactivation alert.
            if (!NorlelorGlobalClass.IsDriverActive)
            {
                await Application.Current.MainPage.DisplayAlert("Your account is deactivated!", "Please contact NORLELOR admin to check your account.", "Thanks");
                return;
            }

            if (!DriverEnoughBalance)
            {
                await Application.Current.MainPage.DisplayAlert("No Enough Balance!", "Please contact NORLELOR admin", "Thanks");
                return;
            }

            // The loading indicator is shown only after the guards, so the early returns above
            // never leave it on screen.
            UserDialogs.Instance.ShowLoading("Just a moment...");

            BookingAcceptanceViewModel driverJobViewModel = new BookingAcceptanceViewModel
            {
                BookingID = incomingJobViewModel.BookingId
            };

            GenericHttpStatusViewModel responseMsg = await driverHelper.SendJobAcceptanceAsync(driverJobViewModel);

            // Any non-null response counts as accepted, whatever its HttpMessage says; null is the
            // only failure path.
            if (responseMsg != null)
            {
                //Get Driver New Jobs
                await driverHelper.GetDriverAllJobs();

                // This is awaited, so the success alert appears only after both push sends have
                // finished.
                await SendPushToPassenger_assignDriverFriend(incomingJobViewModel);

                UserDialogs.Instance.HideLoading();
                await DisplayAlert("INFO", responseMsg.HttpMessage + "!", "OK");

                await Navigation.PopModalAsync();
            }
            else
            {
                UserDialogs.Instance.HideLoading();
                await DisplayAlert("ERROR!", "Something went wrong!! Job acceptance failed! Please contact admin", "OK");
            }

            // HideLoading runs again here after either branch has already hidden the indicator.
            UserDialogs.Instance.HideLoading();
        }
        /// <summary>
        /// Runs on a thread-pool task and sends two messages with the same data payload. Each
        /// condition targets devices subscribed to both a platform topic and the passenger_ topic
        /// built from the passenger's subscription id. The iOS message adds a notification block
        /// with title, body and default sound.
        /// </summary>
        private async Task SendPushToPassenger_assignDriverFriend(IncomingJobViewModel incomingJob)
        {
            await Task.Run(async () =>
            {
                var passengerName = incomingJob.PassengerName;
                var driverName = incomingJob.ActualDriverName;

                HttpResponseMessage AndroidResponse = await fcmApiService.SendMessage(new Dictionary<string, object>
                {
                    //Send Separately for Android and IOS push condition
                    {
                        "data", new Dictionary<string, string>
                        {
                            { "title", "A Driver is assigned!" },
                            { "message", driverName+" is assigned for you. Thank you" },
                            { "booking_id", incomingJob.BookingReferenceNo },
                            { "passenger", $"{passengerName}" },
                            { "driver", $"{driverName}" },
                            { "action", "driverassigned" },
                        }
                    },
                    { "condition", "'android' in topics && 'passenger_" + incomingJob.PassengerSubscriptionID + "' in topics" },
                });

                await fcmApiService.SendMessage(new Dictionary<string, object>
                {
                    {
                        "data", new Dictionary<string, string>
                        {
                            { "title", "A Driver is assigned!" },
                            { "message", driverName+" is assigned for you. Thank you" },
                            { "booking_id", incomingJob.BookingReferenceNo },
                            { "passenger", $"{passengerName}" },
                            { "driver", $"{driverName}" },
                            { "action", "driverassigned" },
                        }
                    },
                    {
                        "notification", new Dictionary<string, string>
                        {
                            { "title", "A Driver is assigned!" },
                            { "body", passengerName+", a driver is assigned for you." },
                            { "sound", "default" }
                        }
                    },
                    { "condition", "'ios' in topics && 'passenger_" + incomingJob.PassengerSubscriptionID + "' in topics" },
                });

                // Only the Android response is inspected, and a failed status ends the task
                // without an error, so the caller still shows the success alert.
                if (!AndroidResponse.IsSuccessStatusCode)
                {
                    var responseJson = JsonConvert.SerializeObject(AndroidResponse);
                    return;
                }
            });
        }


        #endregion
    }
}
