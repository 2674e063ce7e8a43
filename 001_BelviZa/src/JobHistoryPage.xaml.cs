/*
 * Loads the driver's jobs into a pull-to-refresh list, shows only those whose status code matches
 * SB08 or SB09, and opens a job's detail page when a row is tapped. The job list and the
 * predefined booking info are fetched by fire-and-forget async calls started in the constructor,
 * and the refresh command re-runs the job fetch. The predefined info is held in a field and passed
 * to each detail page opened.
 */
using System;
using System.Linq;
using BelviZa.Helpers.NorlelorRelated;
using BelviZa.Helpers.NorlelorRelated.ApiModel;
using BelviZa.Helpers.NorlelorRelated.Constant;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelviZa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JobHistoryPage : ContentPage
    {
        DriverHelper driverHelper;
        /// <summary>
        /// Filled by GetPredefinedInfo when its fetch returns; until then it is null, and whatever
        /// it holds at selection time goes to JobDetailPage.
        /// </summary>
        private BookingPreDefinedInfo bookingPreDefinedInfo;

        public JobHistoryPage()
        {
            InitializeComponent();
            driverHelper = new DriverHelper();
            GetAllJobsDataAsync();

            // GetAllJobsDataAsync clears the spinner once the reload has come back.
            ListJobHistory.RefreshCommand = new Command(() =>
            {
                GetAllJobsDataAsync();
            });

            GetPredefinedInfo();
        }

        private async void GetPredefinedInfo()
        {
            //GetAllPredefined Information
            bookingPreDefinedInfo = await driverHelper.GetAllPredefinedInfo();
        }

        private async void GetAllJobsDataAsync()
        {
            var allJobs = await driverHelper.GetDriverAllJobs();
            // Runs before the null check, so the refresh spinner stops even when no job list comes
            // back.
            ListJobHistory.IsRefreshing = false;

            if (allJobs != null)
            {
                ListJobHistory.ItemsSource = null;

                // Status codes are compared case-insensitively; jobs with any other status are
                // left out.
                var finishedJobs = allJobs.Where(e =>
                                    e.BookingStatusCode.Equals(BookingStatus.SB08.StatusCode, StringComparison.OrdinalIgnoreCase) || 
                                    e.BookingStatusCode.Equals(BookingStatus.SB09.StatusCode, StringComparison.OrdinalIgnoreCase)).ToList();

                ListJobHistory.ItemsSource = finishedJobs;
            }
        }

        private async void btnGoBack(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }

        private async void ListJobHistory_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {

            if (e.SelectedItem != null)
            {
                ListJobHistory.IsEnabled = false;
                var selectedJob = (DriverJobViewModel)e.SelectedItem;

                //Deselect the selected
                this.ListJobHistory.SelectedItem = null;
                //navigate to job detail page
                await Navigation.PushModalAsync(new JobDetailPage(selectedJob,"VO", bookingPreDefinedInfo));
                ListJobHistory.IsEnabled = true;
            }
        }
    }
}
