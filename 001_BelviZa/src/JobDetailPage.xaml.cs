using System;
using BelviZa.Helpers.NorlelorRelated.ApiModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelviZa
{
    /// <summary>
    /// Details of one job, bound to the job it is given. The confirm and cancel buttons show the
    /// labels of the job's status (DriverJobViewModel.ConfirmBtnText and CancelBtnText).
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JobDetailPage : ContentPage
    {
        DriverJobViewModel _driverJobViewModel;
        BookingPreDefinedInfo _bookingPreDefinedInfo;
        DriverProfileViewModel _driverProfileViewModel;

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
    }
}
