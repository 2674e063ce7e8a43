using System;
using System.Globalization;
using System.Threading.Tasks;
using Acr.UserDialogs;
using BelviZa.Helpers.NorlelorRelated;
using BelviZa.Helpers.NorlelorRelated.ApiModel;
using BelviZa.Helpers.NorlelorRelated.Constant;
using BelviZa.Models;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelviZa
{
    /// <summary>
    /// Details of one job, bound to the job it is given. The confirm and cancel buttons show the
    /// labels of the job's status (DriverJobViewModel.ConfirmBtnText and CancelBtnText) and take
    /// the step that the label names.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JobDetailPage : ContentPage
    {
        DriverJobViewModel _driverJobViewModel;
        BookingPreDefinedInfo _bookingPreDefinedInfo;
        DriverProfileViewModel _driverProfileViewModel;
        DriverHelper driverHelper = new DriverHelper();

        /// <summary>
        /// Shows a sample article, view only; a null article leaves the fields empty.
        /// </summary>
        public JobDetailPage(ArticleData article)
        {
            InitializeComponent();
            BindingContext = article;
            Title = article?.Title;
            StackButtons.IsVisible = false;
        }

        public JobDetailPage(DriverJobViewModel driverJobViewModel, BookingPreDefinedInfo bookingPreDefinedInfo, DriverProfileViewModel driverProfileViewModel)
        {
            InitializeComponent();
            _driverJobViewModel = driverJobViewModel;
            _bookingPreDefinedInfo = bookingPreDefinedInfo;
            _driverProfileViewModel = driverProfileViewModel;
            BindingContext = _driverJobViewModel;
            // Only null hides the flight row, as on the incoming job page.
            StackFlightCode.IsVisible = _driverJobViewModel.FlightNumber != null;
            // The trip can be followed while it is under way, from "On the Way" to "Completed".
            var statusCode = _driverJobViewModel.BookingStatusCode;
            BtnTrackTrip.IsVisible = statusCode == BookingStatus.SB05.StatusCode || statusCode == BookingStatus.SB06.StatusCode || statusCode == BookingStatus.SB07.StatusCode;
            BtnWithdrawInvitation.IsVisible = _driverJobViewModel.BookingInvitationStatusCode == BookingInvitationStatus.BIS01.Code;
        }

        /// <summary>
        /// The job history opens finished jobs with viewMode "VO" (view only): nothing is left to
        /// confirm or cancel, so the buttons are hidden.
        /// </summary>
        public JobDetailPage(DriverJobViewModel driverJobViewModel, string viewMode, BookingPreDefinedInfo bookingPreDefinedInfo)
            : this(driverJobViewModel, bookingPreDefinedInfo, null)
        {
            StackButtons.IsVisible = viewMode != "VO";
        }

        /// <summary>
        /// Every caller opens this page with PushModalAsync.
        /// </summary>
        private async void btnGoBack(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }

        /// <summary>
        /// Acknowledge, Assign Driver and On the Way open the page that takes their step; Arrived
        /// and Customer On Board move the job on here; Completed asks first and then takes the
        /// payment. Pending Passenger waits for the passenger's answer, and an empty label (a status
        /// with no step) ignores the tap.
        /// </summary>
        private async void BtnConfirm_Clicked(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(BtnConfirm.Text))
            {
                return;
            }

            var statusCode = _driverJobViewModel.BookingStatusCode;
            if (statusCode == BookingStatus.SB01.StatusCode)
            {
                await PopupNavigation.Instance.PushAsync(new EnterActualFare(_driverJobViewModel));
            }
            else if (statusCode == BookingStatus.SB03.StatusCode)
            {
                await Navigation.PushModalAsync(new AssignDriverPage(_driverJobViewModel, _driverProfileViewModel));
            }
            else if (statusCode == BookingStatus.SB04.StatusCode)
            {
                await PopupNavigation.Instance.PushAsync(new ChooseCar(_driverJobViewModel));
            }
            else if (statusCode == BookingStatus.SB05.StatusCode)
            {
                await ExecuteBookingAction(BookingStatus.SB06.StatusCode);
            }
            else if (statusCode == BookingStatus.SB06.StatusCode)
            {
                await ExecuteBookingAction(BookingStatus.SB07.StatusCode);
            }
            else if (statusCode == BookingStatus.SB07.StatusCode)
            {
                var confirmation = new DriverConfirmation();
                confirmation.Confirmed += PayAndComplete;
                await PopupNavigation.Instance.PushAsync(confirmation);
            }
        }

        /// <summary>
        /// "No Show" at the pick-up point reports the passenger missing (SB12); Reject and Cancel
        /// Booking cancel the job (SB09).
        /// </summary>
        private async void BtnBookingCancel_Clicked(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(BtnBookingCancel.Text))
            {
                return;
            }

            await ExecuteBookingAction(_driverJobViewModel.BookingStatusCode == BookingStatus.SB06.StatusCode ? BookingStatus.SB12.StatusCode : BookingStatus.SB09.StatusCode);
        }

        private async Task ExecuteBookingAction(string statusCode)
        {
            UserDialogs.Instance.ShowLoading("Just a moment...");
            var result = await driverHelper.PostDataBookingProcessAction(NewBookingAction(statusCode));
            UserDialogs.Instance.HideLoading();
            await ShowResult(result);
        }

        /// <summary>
        /// The driver answered YES to "arrived and received the payment": the payment completes
        /// the trip.
        /// </summary>
        private async void PayAndComplete(object sender, EventArgs e)
        {
            UserDialogs.Instance.ShowLoading("Just a moment...");
            var result = await driverHelper.PayDriver(NewBookingAction(BookingStatus.SB08.StatusCode));
            UserDialogs.Instance.HideLoading();
            await ShowResult(result);
        }

        private BookingActionExecutionViewModel NewBookingAction(string statusCode)
        {
            return new BookingActionExecutionViewModel
            {
                BookingID = _driverJobViewModel.BookingId,
                BookingReference = _driverJobViewModel.BookingReferenceNo,
                StatusCode = statusCode,
                TripFare = _driverJobViewModel.Fare,
                JobTakeDriverID = Convert.ToInt32(_driverJobViewModel.ActualDriverID)
            };
        }

        /// <summary>
        /// A done step closes the page, so the job lists show the job's new status once refreshed;
        /// a failed one shows the server's reason and keeps the page.
        /// </summary>
        private async Task ShowResult(BookingActionExecutionViewModel result)
        {
            if (result?.HttpStatus == "Success")
            {
                await DisplayAlert("INFO", result.HttpMessage, "OK");
                await Navigation.PopModalAsync();
            }
            else
            {
                await DisplayAlert("ERROR!", result?.HttpMessage ?? "Something went wrong! Please refresh your job list & try again", "OK");
            }
        }

        /// <summary>
        /// Withdraws the job's invitations; offered while an invitation is still open.
        /// </summary>
        private async void BtnWithdrawInvitation_Clicked(object sender, EventArgs e)
        {
            var result = await driverHelper.SendJobWithdrawInvitation(new BookingAcceptanceViewModel { BookingID = _driverJobViewModel.BookingId });
            if (result != null)
            {
                await DisplayAlert("INFO", result.HttpMessage, "OK");
                await Navigation.PopModalAsync();
            }
            else
            {
                await DisplayAlert("ERROR!", "Something went wrong!! Invitation withdrawal failed!", "OK");
            }
        }

        /// <summary>
        /// Follows the driver from the pick-up to the drop-off; the tracking hub names the job by
        /// its booking reference.
        /// </summary>
        private async void BtnTrackTrip_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new TripTrackPage(_driverJobViewModel.BookingReferenceNo, ToPlace(_driverJobViewModel.PickupLocation), ToPlace(_driverJobViewModel.DropoffLocation)));
        }

        private static Place ToPlace(LocationViewModel location)
        {
            return new Place
            {
                Name = location.LocationName,
                Latitude = double.Parse(location.Latitude, CultureInfo.InvariantCulture),
                Longitude = double.Parse(location.Longitude, CultureInfo.InvariantCulture)
            };
        }

        /// <summary>
        /// A job driven by another driver shows that driver and car.
        /// </summary>
        private async void ActualDriver_Tapped(object sender, EventArgs e)
        {
            if (_driverJobViewModel.ActualDriverID == null || _driverJobViewModel.ActualDriverID == _driverProfileViewModel?.DriverId)
            {
                return;
            }

            var actualDriver = await driverHelper.GetActualDriverProfile(_driverJobViewModel);
            if (actualDriver != null)
            {
                await Navigation.PushModalAsync(new BookedCarDriverProfile(actualDriver) { BindingContext = actualDriver });
            }
        }
    }
}
