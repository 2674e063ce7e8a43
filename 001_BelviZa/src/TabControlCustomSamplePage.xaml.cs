/*
 * Runs a driver's tabbed job screen. It loads the driver profile, the predefined booking info and
 * the activation status through DriverHelper. It fills five job lists (new, all, pending, assigned
 * and incoming) by filtering fetched jobs on booking status codes and driver IDs, and opens detail
 * or add pages as modals. The loaders are async void and are not awaited; the ones that match on
 * the driver's ID first await the shared profileLoaded task. A Firebase push with action
 * "bookingrequest" builds a job from the push data, reloads the all-jobs list and opens that job's
 * detail page. Pull-to-refresh and tab taps rerun the matching loader.
 */
using BelviZa.Helpers.NorlelorRelated;
using BelviZa.Helpers.NorlelorRelated.ApiModel;
using BelviZa.Helpers.NorlelorRelated.Constant;
using Plugin.FirebasePushNotification;
using Plugin.FirebasePushNotification.Abstractions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using UXDivers.Grial;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelviZa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabControlCustomSamplePage : ContentPage
    {
        private readonly DriverHelper driverHelper;
        private ObservableCollection<DriverJobViewModel> jobDataList;
        private BookingPreDefinedInfo bookingPreDefinedInfo;
        private DriverProfileViewModel driverProfileViewModelData;
        /// <summary>
        /// Task of the single profile load started in the constructor. Filters that need
        /// driverProfileViewModelData await it; awaiting a finished task again returns at once, so
        /// every refresh can await it.
        /// </summary>
        private Task profileLoaded;
        /// <summary>
        /// Set by a "bookingrequest" push and cleared right away in the same handler, so it only
        /// marks that one push call.
        /// </summary>
        private bool bNewPush;
        /// <summary>
        /// Static, so a later page instance can detach the handler that an earlier instance
        /// attached.
        /// </summary>
        private static FirebasePushNotificationResponseEventHandler notificationOpened;

        public ObservableCollection<DriverJobViewModel> GetjobDataList
        {
            get { return jobDataList; }
            set
            {
                // Equals here compares references, so PropertyChanged is raised only when a
                // different collection instance is assigned.
                if (Equals(jobDataList, value))
                    return;
                jobDataList = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The job that a push last built. The push handler replaces it and passes it to
        /// JobDetailPage.
        /// </summary>
        public DriverJobViewModel driverJobView = new DriverJobViewModel();
        private DriverActivationStatusViewModel driverActivationStatus = new DriverActivationStatusViewModel();

        public TabControlCustomSamplePage()
        {
            InitializeComponent();
            driverHelper = new DriverHelper();
            // The base URL is set here, before any of the loaders below are started.
            NorlelorGlobalClass.API_BaseURL = AppSettingsManager.Settings["Service"];
            // These loaders are not awaited. The profile, the predefined info and the job lists
            // fill in whatever order their calls finish; the lists that filter on this driver
            // wait for profileLoaded first.
            profileLoaded = GetDriverProfileDataAsync();
            GetAllNewJobsDataAsync();
            GetPredefinedInfo();

            // The handlers are attached in the constructor. Each new instance of this page first
            // removes the opened handler of the previous one from the shared
            // CrossFirebasePushNotification.Current, so one notification opens one page.
            CrossFirebasePushNotification.Current.OnNotificationOpened -= notificationOpened;
            CrossFirebasePushNotification.Current.OnNotificationOpened += notificationOpened = async (s, p) =>
            {
                // Only pushes whose action is "bookingrequest" build a job. Any other push leaves
                // bNewPush false, so nothing opens.
                if (p.Data.ContainsKey("action") && p.Data["action"].Equals("bookingrequest"))
                {
                    bNewPush = true;
                    // Runs on the main thread. The navigation block below is posted after this one
                    // and reads the driverJobView it assigns.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        driverJobView = new DriverJobViewModel
                        {
                            BookingReferenceNo = $"{p.Data["booking_id"]}",
                            Driverstatuscolor = driverJobView?.Driverstatuscolor,
                            BookingStatusCode = "SB01",
                            PickupLocation = new LocationViewModel
                            {
                                LocationName = $"{p.Data["pickup"]}"
                            },
                            DropoffLocation = new LocationViewModel
                            {
                                LocationName = $"{p.Data["destination"]}"
                            },
                            BookingDateTime = Convert.ToDateTime($"{p.Data["BookingDateTime"]}"),
                            PassengerName = $"{p.Data["passenger"]}",
                            DefaultDriverName = $"{p.Data["driver"]}",
                            NoteToDriver = $"{p?.Data["notes"]}",
                            PaymentType = $"{p.Data["payment"]}"
                        };
                    });
                }
                if (bNewPush)
                {
                    bNewPush = false;


                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        // Starts a reload of the all-jobs list without awaiting it, so the detail
                        // page opens while the list is still loading.
                        GetAllJobsDataAsync();
                        await Application.Current.MainPage.Navigation.PushModalAsync(
                            new JobDetailPage(driverJobView, bookingPreDefinedInfo, driverProfileViewModelData) { BindingContext = driverJobView });
                    });
                }
            };
            CrossFirebasePushNotification.Current.OnNotificationReceived += async (s, p) => { };

            // Not awaited. When a status comes back, it copies IsActive into the global flag; a
            // null result leaves the flag unchanged.
            GetDriverAccountActivationStatus();

            // At construction, only the new and all-jobs lists are loaded. The pending, assigned
            // and incoming lists first load on a tab tap or a refresh.
            GetAllJobsDataAsync();
            ListNewJobs.RefreshCommand = new Command(() =>
            {
                GetAllNewJobsDataAsync();
                // The loaders are async void, so the refresh indicator is cleared at once and not
                // when the data arrives.
                ListNewJobs.IsRefreshing = false;
            });
            ListAllJobs.RefreshCommand = new Command(() =>
            {
                GetAllJobsDataAsync();
                ListAllJobs.IsRefreshing = false;
            });
            ListPendingJobs.RefreshCommand = new Command(() =>
            {
                GetAllPendingJobsDataAsync();
                ListPendingJobs.IsRefreshing = false;
            });
            ListAssignedJobs.RefreshCommand = new Command(() =>
            {
                GetAllAssignedJobsDataAsync();
                ListAssignedJobs.IsRefreshing = false;
            });
            ListIncomingJobs.RefreshCommand = new Command(() =>
            {
                GetAllIncomingJobsDataAsync();
                ListIncomingJobs.IsRefreshing = false;
            });
        }

        private async void GetDriverAccountActivationStatus()
        {
            driverActivationStatus = await driverHelper.GetDriverActivationStatus();
            if (driverActivationStatus != null)
            {
                NorlelorGlobalClass.IsDriverActive = driverActivationStatus.IsActive;
            }
        }

        private async void GetPredefinedInfo()
        {
            // Stays null until this call returns. AddJob treats null as "driver not found".
            bookingPreDefinedInfo = await driverHelper.GetAllPredefinedInfo();
        }

        private async Task GetDriverProfileDataAsync()
        {
            driverProfileViewModelData = await driverHelper.GetDriverProfile();
        }

        private void BtnPolice(object sender, EventArgs e)
        {
            // Opens the phone dialer through Xamarin.Essentials with this fixed number.
            PhoneDialer.Open("999");
        }

        private async void AddJob(object sender, EventArgs args)
        {
            // Null means the predefined info has not loaded yet or came back empty.
            if (bookingPreDefinedInfo == null)
            {
                await DisplayAlert("Driver not found!", "User could not be found, please login & try again", "Thanks");
            }
            else
            {
                // Disabling the whole page while the modal push runs blocks a second tap from
                // pushing a second page.
                IsEnabled = false;
                await Navigation.PushModalAsync(new AddJobPage());
                IsEnabled = true;
            }
        }


        private async void BtnAdContact(object sender, EventArgs e)
        {
            BtnAdNumber.IsEnabled = false;
            var allContacts = await driverHelper.GetEmergencyContacts();
            // Allows at most three contacts. For example, with 2 saved the add page opens; with 3
            // the warning shows instead.
            if (allContacts.Count < 3)
                await Navigation.PushModalAsync(new EmergencyContactAdd());
            else
                await DisplayAlert("WARNING!", "You have reached the maximum emergency contact limit!", "Thanks!");
            BtnAdNumber.IsEnabled = true;
        }

        private async void BtnEmContacts(object sender, EventArgs e)
        {
            NameEmergencyContact.IsEnabled = false;
            await Navigation.PushModalAsync(new EmergencyContact());
            NameEmergencyContact.IsEnabled = true;
        }
        //One Tab
        private void TabAllJobs_Tapped(object sender, EventArgs e)
        {
            GetAllJobsDataAsync();
        }

        private void TabNewJobs_Tapped(object sender, EventArgs e)
        {
            GetAllNewJobsDataAsync();
        }

        private async void GetAllJobsDataAsync()
        {
            try
            {
                // Setting the property raises PropertyChanged only if the helper returns a new
                // collection instance.
                GetjobDataList = await driverHelper.GetDriverAllJobsObservable();
                if (GetjobDataList != null)
                {
                    ListAllJobs.ItemsSource = null;

                    // This reads driverProfileViewModelData.DriverId, so it waits for the profile
                    // that the constructor started loading. If the profile could not be loaded,
                    // the throw is caught below and the list is cleared.
                    await profileLoaded;
                    // Keeps only jobs whose actual driver is this driver. A null profile throws on
                    // DriverId here, and the catch below clears the list.
                    var data = GetjobDataList.Where(e => e.ActualDriverID.Equals(driverProfileViewModelData.DriverId)).ToList();
                    // Keeps statuses SB02 to SB07, compared without regard to case.
                    data = data.Where(e =>
                            e.BookingStatusCode.Equals(BookingStatus.SB02.StatusCode, StringComparison.OrdinalIgnoreCase) ||
                            e.BookingStatusCode.Equals(BookingStatus.SB03.StatusCode, StringComparison.OrdinalIgnoreCase) ||
                            e.BookingStatusCode.Equals(BookingStatus.SB04.StatusCode, StringComparison.OrdinalIgnoreCase) ||
                            e.BookingStatusCode.Equals(BookingStatus.SB05.StatusCode, StringComparison.OrdinalIgnoreCase) ||
                            e.BookingStatusCode.Equals(BookingStatus.SB06.StatusCode, StringComparison.OrdinalIgnoreCase) ||
                            e.BookingStatusCode.Equals(BookingStatus.SB07.StatusCode, StringComparison.OrdinalIgnoreCase)).ToList();


                    // Sorting by boolean keys in descending order puts matches first. Status SB02
                    // therefore comes first, then SB03 and so on to SB07. For example, jobs with
                    // statuses SB05, SB02 and SB04 are shown as SB02, SB04, SB05.
                    ListAllJobs.ItemsSource = data.OrderByDescending(e => e.BookingStatusCode == BookingStatus.SB01.StatusCode).ThenByDescending(e => e.BookingStatusCode == BookingStatus.SB02.StatusCode)
                    .ThenByDescending(e => e.BookingStatusCode == BookingStatus.SB03.StatusCode).ThenByDescending(e => e.BookingStatusCode == BookingStatus.SB04.StatusCode)
                    .ThenByDescending(e => e.BookingStatusCode == BookingStatus.SB05.StatusCode).ThenByDescending(e => e.BookingStatusCode == BookingStatus.SB06.StatusCode)
                    .ThenByDescending(e => e.BookingStatusCode == BookingStatus.SB07.StatusCode);
                }
            }
            catch (Exception)
            {
                // Any failure, whether from the fetch or from the profile, leaves the all-jobs
                // list empty instead of showing stale rows.
                ListAllJobs.ItemsSource = null;
            }
        }
        private void MenuTab_Tapped(object sender, EventArgs e)
        {
            // Replaces the page's BindingContext with a navigation view model, which uses this
            // page's Navigation.
            BindingContext = new ViewModelWrapper<NavigationViewModel>(new NavigationViewModel("NavigationListWithIconsPage.xaml", Navigation));
        }
        private async void ListAllJobs_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                ListAllJobs.IsEnabled = false;
                ListPendingJobs.IsEnabled = false;
                ListAssignedJobs.IsEnabled = false;
                // Clearing the selection lets the same row be tapped again. The clear fires
                // ItemSelected once more with null, and the check above ignores that call.
                ListAllJobs.SelectedItem = null;
                ListPendingJobs.SelectedItem = null;
                ListAssignedJobs.SelectedItem = null;
                // All three lists stay disabled only until the modal push completes, which blocks
                // a double tap from opening two detail pages.
                await Navigation.PushModalAsync(new JobDetailPage((DriverJobViewModel)e.SelectedItem, bookingPreDefinedInfo, driverProfileViewModelData));
                ListAllJobs.IsEnabled = true;
                ListPendingJobs.IsEnabled = true;
                ListAssignedJobs.IsEnabled = true;
            }
        }

        //Two Tab
        private void TabPendingJobs_Tapped(object sender, EventArgs e)
        {
            GetAllPendingJobsDataAsync();
        }

        private async void GetAllPendingJobsDataAsync()
        {
            var driverJobViewModelList = await driverHelper.GetDriverAllJobs();
            // The jobs are fetched first, and the profile is awaited only afterwards because it is
            // needed for the driver-ID filter below.
            await profileLoaded;
            // Cleared before the null check, so a failed fetch (null) leaves the list empty.
            ListPendingJobs.ItemsSource = null;

            if (driverJobViewModelList != null)
            {
                // Pending means jobs where this driver is the default driver and no actual driver
                // is set yet, with status SB02 or SB03. When the profile could not be loaded, no
                // job matches and the list stays empty.
                var data = driverJobViewModelList.Where(e => e.DefaultDriverID.Equals(driverProfileViewModelData?.DriverId)
                && e.ActualDriverID is null).ToList();
                // Compares status codes with ==, which is ordinal and case-sensitive, unlike the
                // all-jobs filter.
                data = data.Where(p => p.BookingStatusCode == BookingStatus.SB02.StatusCode || p.BookingStatusCode == BookingStatus.SB03.StatusCode).ToList();
                ListPendingJobs.ItemsSource = data;
            }
        }

        //Three Tab
        private void TabAssignedJobs_Tapped(object sender, EventArgs e)
        {
            GetAllAssignedJobsDataAsync();
        }

        private async void GetAllAssignedJobsDataAsync()
        {
            var driverJobViewModelList = await driverHelper.GetDriverAllJobs();
            await profileLoaded;
            ListAssignedJobs.ItemsSource = null;

            if (driverJobViewModelList != null)
            {
                // Keeps jobs where this driver is the default driver and the actual driver is not
                // this driver (either none or someone else). The && stops before DriverId is read
                // when the first test fails.
                IEnumerable<DriverJobViewModel> data = driverJobViewModelList.Where(e => e.DefaultDriverID.Equals(driverProfileViewModelData?.DriverId) && e.ActualDriverID != driverProfileViewModelData.DriverId).ToList();
                // Keeps statuses SB04, SB05, SB06 and SB07. The result stays a lazy query that the
                // list enumerates when it binds.
                data = data.Where(p => p.BookingStatusCode == BookingStatus.SB04.StatusCode || p.BookingStatusCode == BookingStatus.SB05.StatusCode || p.BookingStatusCode == BookingStatus.SB06.StatusCode 
                || p.BookingStatusCode == BookingStatus.SB07.StatusCode);
                ListAssignedJobs.ItemsSource = data;
            }
        }

        //New Job Tab
        private async void GetAllNewJobsDataAsync()
        {
            var driverJobViewModelList = await driverHelper.GetDriverAllJobs();
            // Does not wait for the profile, because new jobs are chosen by status SB01 alone and
            // not by driver.
            ListNewJobs.ItemsSource = null;

            if (driverJobViewModelList != null)
            {
                // Lazy query. The Where runs each time the list enumerates ItemsSource.
                IEnumerable<DriverJobViewModel> data = driverJobViewModelList.Where(p => p.BookingStatusCode == BookingStatus.SB01.StatusCode);
                ListNewJobs.ItemsSource = data;
            }
        }

        private async void ListNewJobs_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                ListNewJobs.IsEnabled = false;
                // Clears selection in all three lists so the same row can be picked again. The
                // null check above ignores the re-fired event.
                ListNewJobs.SelectedItem = null;
                ListPendingJobs.SelectedItem = null;
                ListAssignedJobs.SelectedItem = null;
                await Navigation.PushModalAsync(new JobDetailPage((DriverJobViewModel)e.SelectedItem, bookingPreDefinedInfo, driverProfileViewModelData));
                ListNewJobs.IsEnabled = true;
            }
        }

        //Incoming Job Tab
        private void TabIncomingJobs_Tapped(object sender, EventArgs e)
        {
            GetAllIncomingJobsDataAsync();
        }

        private async void GetAllIncomingJobsDataAsync()
        {
            var driverJobViewModelList = await driverHelper.GetDriverIncomingJobs();
            ListIncomingJobs.ItemsSource = null;

            if (driverJobViewModelList != null)
            {
                // distinct jobs on this property  Booking Id
                var distinctJobs = driverJobViewModelList.GroupBy(u => u.BookingId).Select(u => u.First()).ToList();

                // Only jobs with status SB03 are listed as incoming, and the filter runs after the
                // duplicates are removed.
                ListIncomingJobs.ItemsSource = distinctJobs.Where(p => p.BookingStatusCode == BookingStatus.SB03.StatusCode).ToList();
            }
        }

        private async void ListIncomingJobs_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                ListIncomingJobs.SelectedItem = null;
                // The selected row is cast to IncomingJobViewModel, the item type this list is
                // bound to, and is passed to the incoming detail page with the predefined info.
                await Navigation.PushModalAsync(new IncomingJobDetailPage((IncomingJobViewModel)e.SelectedItem, bookingPreDefinedInfo));
            }
        }

        private async void BtnLinkShare_Clicked(object sender, EventArgs e)
        {
            await DisplayAlert("Coming Soon!", "Driver link share is coming soon!", "Thank you");
        }
        private async void BtnLinkSharePassenger_Clicked(object sender, EventArgs e)
        {
            BtnLinkSharePassenger.IsEnabled = false;
            // A null invitation shows no share sheet, and the button is still enabled again
            // afterwards.
            var passengerInvitation = await driverHelper.InvitePassenger();
            if (passengerInvitation != null)
            {
                // The text holds the referral number and a newline. Uri carries a label plus the
                // passenger link from settings.
                await Share.RequestAsync(new ShareTextRequest
                {
                    Text = $"Referral code: {passengerInvitation.ReferenceNo}{"\n"}",
                    Uri = $"NORLELOR Passenger App Download Link: {AppSettingsManager.Settings["PassengerLink"]}"
                });
            }
            BtnLinkSharePassenger.IsEnabled = true;
        }
    }
}
