/*
 * Wraps the driver side of the backend's REST API for the app: registration and login, profile and
 * car uploads, friends and emergency contacts, wallet data, jobs and booking actions, plus a
 * camera helper. Most calls follow one path. They check connectivity and show an alert when
 * offline, copy the saved Token from Application.Current.Properties into the shared client's
 * bearer header, build the URI from NorlelorGlobalClass.API_BaseURL, send JSON or multipart data,
 * and deserialize the JSON reply. On a non-success status most of them return null or false.
 * DriverVerificationAsync is what stores Token and subscriber_id, so the token-bearing calls
 * depend on a successful login first. The three image getters replace the shared client with a new
 * one, and every later call on the instance then uses it.
 */
using BelviZa.Helpers.NorlelorRelated.ApiModel;
using Newtonsoft.Json;
using Plugin.FirebasePushNotification;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BelviZa.Helpers.NorlelorRelated
{
    /// <summary>
    /// Thin client over the backend's REST API. Each public call checks connectivity, builds an
    /// absolute URI from NorlelorGlobalClass.API_BaseURL and deserializes the JSON reply. Every
    /// call shares one HttpClient per instance. Authorization is stored on the client's
    /// DefaultRequestHeaders, so a bearer token set by one call stays in place for every later call
    /// on the same instance until it is overwritten.
    /// </summary>
    public class DriverHelper
    {
        /// <summary>
        /// Besides the constructor, GetMyPhoto, GetSelectedCarImg and GetFirstCarImg assign a new
        /// client here. The bearer header they set then lives on that new client, and the earlier
        /// instance is no longer referenced by this helper.
        /// </summary>
        private HttpClient _client;

        public DriverHelper()
        {
            // Each DriverHelper starts with its own client and no Authorization header. Calls that
            // never set the header, such as GetBookingInfo, the login or the password-reset posts,
            // send whatever an earlier call on this instance left in place.
            _client = new HttpClient();
        }

        /// <summary>
        /// Registers a driver with four document images and the profile fields in one multipart
        /// POST. On success it stores the returned subscription id and subscribes to its push
        /// topic. It returns false when offline (after the user dismisses the alert), when
        /// isNewItem is false, or when the server answers with a non-success status.
        /// </summary>
        public async Task<bool> SaveDriverRegItemAsync(DriverRegistrationViewModel item, bool isNewItem = false)
        {
            if (!NorlelorGlobalClass.IsInternetOn())
            {
                await Application.Current.MainPage.DisplayAlert("NO Internet!", "You have NO Internet conneciton! Please check your network conneciton.", "Thank you");
                return false;
            }
            string ServicePackPostURL = "api/driver/Registration/Register";

            // string.Format only replaces a {0} placeholder with an empty string, so a URL with no
            // braces passes through unchanged, while a stray brace would make Format throw.
            // API_BaseURL must be absolute and end with '/', because the path is simply appended:
            // a base ending in "/v1" would give ".../v1api/driver/...".
            Uri uri = new Uri(string.Format(NorlelorGlobalClass.API_BaseURL + ServicePackPostURL, string.Empty));

            // A fresh MultipartFormDataContent picks its own boundary. The helper below fills it
            // in place with four file parts and the profile text fields.
            MultipartFormDataContent contentMultiPartData = new MultipartFormDataContent();

            // The four file streams are opened here, while the parts are built, before isNewItem
            // is checked. They are read only when PostAsync sends the request.
            AddAllDataFilesToMultiPartData(item, ref contentMultiPartData);

            HttpResponseMessage response = null;

            // The POST is only made when isNewItem is true; the parameter defaults to false, and
            // then nothing is sent and false is returned.
            if (isNewItem)
            {
                // This call sets no bearer token of its own, but a header left by an earlier call
                // on this instance is still sent. A network failure surfaces as an exception from
                // PostAsync, not as a false result.
                response = await _client.PostAsync(uri, contentMultiPartData);
            }
            else
            {
                return false;
            }

            DriverRegistrationViewModel returnedModel = new DriverRegistrationViewModel();

            // response is non-null here, because the only path past the isNewItem check runs
            // through PostAsync.
            if (response.IsSuccessStatusCode)
            {
                // The reply's Subscriptionid becomes the subscriber_id property.
                // SavePropertiesAsync persists the properties so the value outlives the current
                // app session.
                returnedModel = JsonConvert.DeserializeObject<DriverRegistrationViewModel>(await response.Content.ReadAsStringAsync());
                Application.Current.Properties["subscriber_id"] = returnedModel.Subscriptionid;
                await Application.Current.SavePropertiesAsync();

                // Every topic starting with "driver_" is dropped before the new one is added, so
                // the device follows one driver topic at a time. For example, with topics
                // driver_12 and news and a Subscriptionid of 40, driver_12 is removed, news stays
                // and driver_40 is added.
                CrossFirebasePushNotification.Current.Unsubscribe(Array.FindAll(CrossFirebasePushNotification.Current.SubscribedTopics, s => s.StartsWith("driver_")));
                CrossFirebasePushNotification.Current.Subscribe("driver_" + returnedModel.Subscriptionid);

                return true;
            }
            else
            {

                // On failure the error body is read and false is returned, so the server's message
                // does not reach the caller.
                var e = await response.Content.ReadAsStringAsync();
                return false;
            }
        }

        /// <summary>
        /// Fetches one job by its booking reference with a GET and returns it as a
        /// DriverJobViewModel. It sets no token itself and relies on a header left by an earlier
        /// call on this instance. It returns null when offline or on a non-success status.
        /// </summary>
        internal async Task<DriverJobViewModel> GetBookingInfo(string bookingReferenceNo)
        {
            // The alert is awaited on Application.Current.MainPage, so null comes back only after
            // the user closes it. A MainPage must already be set when any method with this check
            // runs offline.
            if (!NorlelorGlobalClass.IsInternetOn())
            {
                await Application.Current.MainPage.DisplayAlert("NO Internet!", "You have NO Internet conneciton! Please check your network conneciton.", "Thank you");
                return null;
            }
            // The reference is appended without escaping, so it must hold only URL-safe
            // characters. An '&' would start a new query parameter and a '#' would cut the query
            // short.
            string ServicePackGetURL = "api/RideSharing/RideShare/GetBookingInfo?bookingReferenceNo=" + bookingReferenceNo;

            Uri uri = new Uri(string.Format(NorlelorGlobalClass.API_BaseURL + ServicePackGetURL, string.Empty));

            HttpResponseMessage response = null;
            response = await _client.GetAsync(uri);

            if (response.IsSuccessStatusCode)

            {
                // Newtonsoft returns null for an empty body, so null can also mean a 2xx reply
                // with no content, which looks the same as a failure to the caller.
                return JsonConvert.DeserializeObject<DriverJobViewModel>(await response.Content.ReadAsStringAsync());
            }
            else
            {
                var e = await response.Content.ReadAsStringAsync();
                return null;
            }
        }

        /// <summary>
        /// Posts the ForgotPasswordViewModel as JSON without setting a token. Unlike most calls
        /// here, a non-success status still yields the server's GenericHttpStatusViewModel, so
        /// callers should read that model instead of testing for null. Null comes back only when
        /// offline, or when the body is empty or the JSON literal null.
        /// </summary>
        internal async Task<GenericHttpStatusViewModel> SendEmailForPasswordReset(ForgotPasswordViewModel emailData)
        {
            if (!NorlelorGlobalClass.IsInternetOn())
            {
                await Application.Current.MainPage.DisplayAlert("NO Internet!", "You have NO Internet conneciton! Please check your network conneciton.", "Thank you");
                return null;
            }

            string ServicePackPostURL = "api/user/PasswordManagement/ForgotPassword";

            Uri uri = new Uri(string.Format(NorlelorGlobalClass.API_BaseURL + ServicePackPostURL, string.Empty));

            HttpResponseMessage response = null;

            // The body goes out as UTF-8 JSON with Content-Type application/json. Every JSON POST
            // in this class builds its content the same way.
            HttpContent content = new StringContent(JsonConvert.SerializeObject(emailData), Encoding.UTF8, "application/json");

            response = await _client.PostAsync(uri, content);

            GenericHttpStatusViewModel returnedModel = new GenericHttpStatusViewModel();

            if (response.IsSuccessStatusCode)
            {
                returnedModel = JsonConvert.DeserializeObject<GenericHttpStatusViewModel>(await response.Content.ReadAsStringAsync());
                return returnedModel;
            }
            else
            {

                var e = await response.Content.ReadAsStringAsync();
                // The error body is parsed into the same model type as on success. For example, a
                // 400 whose body carries a failure status reaches the caller as that populated
                // model, not as null.
                returnedModel = JsonConvert.DeserializeObject<GenericHttpStatusViewModel>(await response.Content.ReadAsStringAsync());
                return returnedModel;
            }
        }

        /// <summary>
        /// Uploads one profile photo as multipart data under the bearer token and returns true on a
        /// success status. It is the only method in the class that catches exceptions from sending,
        /// so an unreachable host or a timeout returns false instead of propagating.
        /// </summary>
        public async Task<bool> SaveProfilePhotoAsync(FileUploadViewModel profileImgViewModel)
        {
            if (!NorlelorGlobalClass.IsInternetOn())
            {
                await Application.Current.MainPage.DisplayAlert("NO Internet!", "You have NO Internet conneciton! Please check your network conneciton.", "Thank you");
                return false;
            }

            string profilePhotoPostURL = "api/driver/DriverAccount/UploadProfilePhoto";

            Uri uri = new Uri(string.Format(NorlelorGlobalClass.API_BaseURL + profilePhotoPostURL, string.Empty));


           MultipartFormDataContent contentMultiPartData = new MultipartFormDataContent();

            AddProfileImageFilesToMultiPartData(profileImgViewModel, ref contentMultiPartData);

            HttpResponseMessage response = null;

            #region Add Token to Http Header
            // Needs a Token entry in Application.Current.Properties, which DriverVerificationAsync
            // writes on a successful login. The IDictionary indexer throws KeyNotFoundException
            // when the key is absent, and that happens outside the try block below.
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Application.Current.Properties["Token"].ToString());
            #endregion

            try
            {
                // Only this send is inside the try. Failures while building the multipart parts or
                // setting the header reach the caller as exceptions.
                response = await _client.PostAsync(uri, contentMultiPartData);
            }
            catch (Exception ex)
            {
                return false;
            }

            DriverRegistrationViewModel returnedModel = new DriverRegistrationViewModel();

            if (response.IsSuccessStatusCode)
            {
                // The reply is parsed as a DriverRegistrationViewModel, but only the status
                // decides the result. A success body that is not valid JSON makes the call throw
                // rather than return false.
                returnedModel = JsonConvert.DeserializeObject<DriverRegistrationViewModel>(await response.Content.ReadAsStringAsync());
                return true;
            }
            else
            {

                var e = await response.Content.ReadAsStringAsync();
                return false;
            }
        }


        /// <summary>
        /// Posts the search criteria and returns the matching drivers. It uses the same endpoint,
        /// input type and result type as GetAssignFriendsDataAsync. Null means offline or a
        /// non-success status, while a JSON [] reply gives an empty list, meaning no match.
        /// </summary>
        internal async Task<List<DriverSearchViewModel>> GetBookingInvitationFriendSearchDataAsync(BookingInvitationFriendSearchViewModel searchData)
        {
            if (!NorlelorGlobalClass.IsInternetOn())
            {
                await Application.Current.MainPage.DisplayAlert("NO Internet!", "You have NO Internet conneciton! Please check your network conneciton.", "Thank you");
                return null;
            }

            #region Add Token to Http Header
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Application.Current.Properties["Token"].ToString());
            #endregion

            string ServicePackPostURL = "api/Booking/BookingInvitation/SearchFriendBookingInvitation";
        
            Uri uri = new Uri(string.Format(NorlelorGlobalClass.API_BaseURL + ServicePackPostURL, string.Empty));

            HttpResponseMessage response = null;

            HttpContent content = new StringContent(JsonConvert.SerializeObject(searchData), Encoding.UTF8, "application/json");

            response = await _client.PostAsync(uri, content);

           List<DriverSearchViewModel> returnedModel = new List<DriverSearchViewModel>();

            if (response.IsSuccessStatusCode)
            {
                // A JSON null reply also yields null here, the same value a failure returns.
                returnedModel = JsonConvert.DeserializeObject<List<DriverSearchViewModel>>(await response.Content.ReadAsStringAsync());
                return returnedModel;
            }
            else
            {
                var e = await response.Content.ReadAsStringAsync();
                return null;
            }
        }

        /// <summary>
        /// GETs the wallet history with no parameters. Only the bearer token goes with the request,
        /// and no driver id is sent. It returns null when offline or on a non-success status.
        /// </summary>
        internal async Task<List<DriverWalletTransactionViewModel>> GetTrxRecordsAsync()
        {
            if (!NorlelorGlobalClass.IsInternetOn())
            {
                await Application.Current.MainPage.DisplayAlert("NO Internet!", "You have NO Internet conneciton! Please check your network conneciton.", "Thank you");
                return null;
            }

            #region Add Token to Http Header
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Application.Current.Properties["Token"].ToString());
            #endregion

            string ServicePackGetURL = "api/driver/DriverAccount/GetWalletHistory";

            Uri uri = new Uri(string.Format(NorlelorGlobalClass.API_BaseURL + ServicePackGetURL, string.Empty));

            HttpResponseMessage response = null;
            response = await _client.GetAsync(uri);

            if (response.IsSuccessStatusCode)

            {
                return JsonConvert.DeserializeObject<List<DriverWalletTransactionViewModel>>(await response.Content.ReadAsStringAsync());
            }
            else
            {
                var e = await response.Content.ReadAsStringAsync();
                return null;
            }
        }

        /// <summary>
        /// Returns the wallet summary from GetWalletInfo, or null when offline or on failure. Like
        /// GetTrxRecordsAsync, it sends nothing beyond the token.
        /// </summary>
        internal async Task<DriverWalletInfoViewModel> GetLatestBalanceData()
        {
            if (!NorlelorGlobalClass.IsInternetOn())
            {
                await Application.Current.MainPage.DisplayAlert("NO Internet!", "You have NO Internet conneciton! Please check your network conneciton.", "Thank you");
                return null;
            }

            #region Add Token to Http Header
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Application.Current.Properties["Token"].ToString());
            #endregion

            string ServicePackGetURL = "api/driver/DriverAccount/GetWalletInfo";

            Uri uri = new Uri(string.Format(NorlelorGlobalClass.API_BaseURL + ServicePackGetURL, string.Empty));

            HttpResponseMessage response = null;

            response = await _client.GetAsync(uri);

            if (response.IsSuccessStatusCode)

            {
                return JsonConvert.DeserializeObject<DriverWalletInfoViewModel>(await response.Content.ReadAsStringAsync());
            }
            else
            {
                var e = await response.Content.ReadAsStringAsync();
                return null;
            }
        }

        /// <summary>
        /// Lists passengers from GetMyPassenger with a bare GET carrying only the bearer token. It
        /// returns null when offline or on a non-success status, and an empty list when the server
        /// replies [].
        /// </summary>
        internal async Task<List<MyPassengerViewModel>> GetMyAllPassengerDataAsync()
        {
            if (!NorlelorGlobalClass.IsInternetOn())
            {
                await Application.Current.MainPage.DisplayAlert("NO Internet!", "You have NO Internet conneciton! Please check your network conneciton.", "Thank you");
                return null;
            }

            #region Add Token to Http Header
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Application.Current.Properties["Token"].ToString());
            #endregion

            string ServicePackGetURL = "api/driver/DriverAccount/GetMyPassenger";

            Uri uri = new Uri(string.Format(NorlelorGlobalClass.API_BaseURL + ServicePackGetURL, string.Empty));

            HttpResponseMessage response = null;
            response = await _client.GetAsync(uri);

            if (response.IsSuccessStatusCode)

            {
                return JsonConvert.DeserializeObject<List<MyPassengerViewModel>>(await response.Content.ReadAsStringAsync());
            }
            else
            {
                var e = await response.Content.ReadAsStringAsync();
                return null;
            }
        }

        /// <summary>
        /// Posts an invitation and returns the server's status model on a success status. On any
        /// other status it returns null, whatever the error body holds, so a rejection and being
        /// offline look alike to the caller.
        /// </summary>
        internal async Task<GenericHttpStatusViewModel> SendInvitationToFriendsAsync(BookingInviteViewModel bookingInviteViewModel)
        {
            if (!NorlelorGlobalClass.IsInternetOn())
            {
                await Application.Current.MainPage.DisplayAlert("NO Internet!", "You have NO Internet conneciton! Please check your network conneciton.", "Thank you");
                return null;
            }

             #region Add Token to Http Header
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Application.Current.Properties["Token"].ToString());
            #endregion

            string ServicePackPostURL = "api/Booking/BookingInvitation/Invite";

            Uri uri = new Uri(string.Format(NorlelorGlobalClass.API_BaseURL + ServicePackPostURL, string.Empty));

            HttpResponseMessage response = null;

            HttpContent content = new StringContent(JsonConvert.SerializeObject(bookingInviteViewModel), Encoding.UTF8, "application/json");

            response = await _client.PostAsync(uri, content);

            GenericHttpStatusViewModel returnedResult = new GenericHttpStatusViewModel();

            if (response.IsSuccessStatusCode)
            {
                returnedResult = JsonConvert.DeserializeObject<GenericHttpStatusViewModel>(await response.Content.ReadAsStringAsync());
                return returnedResult;
            }
            else
            {
                returnedResult = JsonConvert.DeserializeObject<GenericHttpStatusViewModel>(await response.Content.ReadAsStringAsync());
                return null;
            }
        }


        /// <summary>
        /// Reads the activation status with a token-only GET. Null covers being offline and every
        /// non-success status, including 401, so the caller cannot tell them apart by the return
        /// value.
        /// </summary>
        internal async Task<DriverActivationStatusViewModel> GetDriverActivationStatus()
        {
            if (!NorlelorGlobalClass.IsInternetOn())
            {
                await Application.Current.MainPage.DisplayAlert("NO Internet!", "You have NO Internet conneciton! Please check your network conneciton.", "Thank you");
                return null;
            }

            #region Add Token to Http Header
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Application.Current.Properties["Token"].ToString());
            #endregion


            string ServicePackGetURL = "api/driver/DriverAccount/GetActivationStatus";

            Uri uri = new Uri(string.Format(NorlelorGlobalClass.API_BaseURL + ServicePackGetURL, string.Empty));

            HttpResponseMessage response = null;

            response = await _client.GetAsync(uri);

            if (response.IsSuccessStatusCode)

            {
                return JsonConvert.DeserializeObject<DriverActivationStatusViewModel>(await response.Content.ReadAsStringAsync());
            }
            else
            {
                var e = await response.Content.ReadAsStringAsync();
                return null;
            }
        }


        /// <summary>
        /// Adds one emergency contact. The result depends only on the status code. The success body
        /// is still parsed as a ResponseModel, so a 2xx reply whose body is not valid JSON throws
        /// instead of returning true.
        /// </summary>
        internal async Task<bool> EmergencyContactDataSavedAsync(EmergencyContactViewModel contactData)
        {
            if (!NorlelorGlobalClass.IsInternetOn())
            {
                await Application.Current.MainPage.DisplayAlert("NO Internet!", "You have NO Internet conneciton! Please check your network conneciton.", "Thank you");
                return false;
            }

            #region Add Token to Http Header
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Application.Current.Properties["Token"].ToString());
            #endregion

            string ServicePackPostURL = "api/Driver/EmergencyContact/Add";

            Uri uri = new Uri(string.Format(NorlelorGlobalClass.API_BaseURL + ServicePackPostURL, string.Empty));

            HttpResponseMessage response = null;

            HttpContent content = new StringContent(JsonConvert.SerializeObject(contactData), Encoding.UTF8, "application/json");

            response = await _client.PostAsync(uri, content);

            if (response.IsSuccessStatusCode)
            {
                var result = JsonConvert.DeserializeObject<ResponseModel>(await response.Content.ReadAsStringAsync());
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Sends the same request as GetDriverAllJobs but deserializes straight into an
        /// ObservableCollection. The result raises change notifications when items are later added
        /// or removed. It returns null when offline or on failure.
        /// </summary>
        internal async Task<ObservableCollection<DriverJobViewModel>> GetDriverAllJobsObservable()
        {
            if (!NorlelorGlobalClass.IsInternetOn())
            {
                await Application.Current.MainPage.DisplayAlert("NO Internet!", "You have NO Internet conneciton! Please check your network conneciton.", "Thank you");
                return null;
            }
            #region Add Token to Http Header
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Application.Current.Properties["Token"].ToString());
            #endregion

            string ServicePackGetURL = "api/driver/DriverJob/GetMyJob";
           
            Uri uri = new Uri(string.Format(NorlelorGlobalClass.API_BaseURL + ServicePackGetURL, string.Empty));

            HttpResponseMessage response = null;
           
            response = await _client.GetAsync(uri);

            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<ObservableCollection<DriverJobViewModel>>(await response.Content.ReadAsStringAsync());
            }
            else
            {
                var e = await response.Content.ReadAsStringAsync();
                return null;
            }
        }

        /// <summary>
        /// Adds a single part named UploadedFile, labeled image/jpeg, to the caller's multipart
        /// content. The stream from GetStream is read only when the request is sent, so the
        /// MediaFile must stay undisposed until SaveProfilePhotoAsync's PostAsync finishes.
        /// </summary>
        private void AddProfileImageFilesToMultiPartData(FileUploadViewModel profileImgViewModel, ref MultipartFormDataContent contentMultiPartData)
        {
            // The position of the last '/' is taken from UploadedFile.Path but applied to
            // ProfilePhotoFilePath. The resulting name is the bare file name only when both
            // strings share the same directory prefix. For example, with
            // "/storage/NORLELOR/p1.jpg" in both, the index is 17 and the name is "p1.jpg".
            HttpContent profilePhotoContent = new StreamContent(profileImgViewModel.UploadedFile.GetStream());
            profilePhotoContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
            {
                Name = "UploadedFile",
                FileName = profileImgViewModel.ProfilePhotoFilePath.Substring(profileImgViewModel.UploadedFile.Path.LastIndexOf('/') + 1)
            };
            // The part is always labeled image/jpeg, whatever format the underlying file actually
            // holds.
            profilePhotoContent.Headers.ContentType = new MediaTypeHeaderValue("image/jpeg");
            contentMultiPartData.Add(profilePhotoContent);
        }

        /// <summary>
        /// Posts the whole DriverJobViewModel as JSON to GetActualDriverInfo and returns the
        /// BookedCarInfoViewModel built from the reply. It returns null when offline or on any
        /// non-success status.
        /// </summary>
        internal async Task<BookedCarInfoViewModel> GetActualDriverProfile(DriverJobViewModel driverJobViewModel)
        {
            if (!NorlelorGlobalClass.IsInternetOn())
            {
                await Application.Current.MainPage.DisplayAlert("NO Internet!", "You have NO Internet conneciton! Please check your network conneciton.", "Thank you");
                return null;
            }
            #region Add Token to Http Header
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Application.Current.Properties["Token"].ToString());
            #endregion

            string ActualDriverBasicInfoPostURL = "api/Booking/BookingProcess/GetActualDriverInfo";

            Uri uri = new Uri(string.Format(NorlelorGlobalClass.API_BaseURL + ActualDriverBasicInfoPostURL, string.Empty));

            HttpResponseMessage response = null;

            HttpContent content = new StringContent(JsonConvert.SerializeObject(driverJobViewModel), Encoding.UTF8, "application/json");

            response = await _client.PostAsync(uri, content);

            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<BookedCarInfoViewModel>(await response.Content.ReadAsStringAsync());
            }
            else
            {
                var e = await response.Content.ReadAsStringAsync();
                return null;
            }
        }


        /// <summary>
        /// Posts a DriverBookingViewModel and returns a new instance deserialized from the reply.
        /// Fields the server fills in appear only in the returned object, and the argument is not
        /// updated. It returns null when offline or on failure.
        /// </summary>
        internal async Task<DriverBookingViewModel> SendDriverBookingInfoAsync(DriverBookingViewModel driverBookingViewModel)
        {
            if (!NorlelorGlobalClass.IsInternetOn())
            {
                await Application.Current.MainPage.DisplayAlert("NO Internet!", "You have NO Internet conneciton! Please check your network conneciton.", "Thank you");
                return null;
            }
            #region Add Token to Http Header
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Application.Current.Properties["Token"].ToString());
            #endregion

            string ServicePackPostURL = "api/Booking/BookingProcess/DriverBooking";
          
            Uri uri = new Uri(string.Format(NorlelorGlobalClass.API_BaseURL + ServicePackPostURL, string.Empty));

            HttpResponseMessage response = null;

            HttpContent content = new StringContent(JsonConvert.SerializeObject(driverBookingViewModel), Encoding.UTF8, "application/json");

            response = await _client.PostAsync(uri, content);

            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<DriverBookingViewModel>(await response.Content.ReadAsStringAsync());
            }
            else
            {
                var e = await response.Content.ReadAsStringAsync();
                return null;
            }
        }

        /// <summary>
        /// The criteria and the results share the PassengerSearchViewModel type: one instance goes
        /// out as JSON and a list of that type comes back. It returns null when offline or on a
        /// non-success status.
        /// </summary>
        internal async Task<List<PassengerSearchViewModel>> GetSearchPassengerDataAsync(PassengerSearchViewModel searchData)
        {
            if (!NorlelorGlobalClass.IsInternetOn())
            {
                await Application.Current.MainPage.DisplayAlert("NO Internet!", "You have NO Internet conneciton! Please check your network conneciton.", "Thank you");
                return null;
            }
            #region Add Token to Http Header
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Application.Current.Properties["Token"].ToString());
            #endregion

            string ServicePackPostURL = "api/Booking/BookingProcess/PassengerSearch";
          
            Uri uri = new Uri(string.Format(NorlelorGlobalClass.API_BaseURL + ServicePackPostURL, string.Empty));

            HttpResponseMessage response = null;

            HttpContent content = new StringContent(JsonConvert.SerializeObject(searchData), Encoding.UTF8, "application/json");

            response = await _client.PostAsync(uri, content);

            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<List<PassengerSearchViewModel>>(await response.Content.ReadAsStringAsync());
            }
            else
            {
                var e = await response.Content.ReadAsStringAsync();
                return null;
            }
        }

        /// <summary>
        /// A token-only GET to the referral endpoint. It returns the InvitePassengerViewModel the
        /// server builds, or null when offline or on failure.
        /// </summary>
        internal async Task<InvitePassengerViewModel> InvitePassenger()
        {
            if (!NorlelorGlobalClass.IsInternetOn())
            {
                await Application.Current.MainPage.DisplayAlert("NO Internet!", "You have NO Internet conneciton! Please check your network conneciton.", "Thank you");
                return null;
            }
            #region Add Token to Http Header
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Application.Current.Properties["Token"].ToString());
            #endregion

            string ServicePackGetURL = "api/driver/DriverReferral/InvitePassenger";

            Uri uri = new Uri(string.Format(NorlelorGlobalClass.API_BaseURL + ServicePackGetURL, string.Empty));

            HttpResponseMessage response = null;

            response = await _client.GetAsync(uri);

            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<InvitePassengerViewModel>(await response.Content.ReadAsStringAsync());
            }
            else
            {
                var e = await response.Content.ReadAsStringAsync();
                return null;
            }
        }

        /// <summary>
        /// Posts the reset data as JSON without setting a token. Like SendEmailForPasswordReset, it
        /// hands back the server's model on failure too, so the caller reads the outcome from that
        /// model. Null means offline or an empty error body.
        /// </summary>
        internal async Task<GenericHttpStatusViewModel> SendDataForPasswordReset(ResetPasswordViewModel _PasswordResetData)
        {
            if (!NorlelorGlobalClass.IsInternetOn())
            {
                await Application.Current.MainPage.DisplayAlert("NO Internet!", "You have NO Internet conneciton! Please check your network conneciton.", "Thank you");
                return null;
            }
            string ServicePackPostURL = "api/user/PasswordManagement/ResetPassword";

            Uri uri = new Uri(string.Format(NorlelorGlobalClass.API_BaseURL + ServicePackPostURL, string.Empty));

            HttpResponseMessage response = null;

            HttpContent content = new StringContent(JsonConvert.SerializeObject(_PasswordResetData), Encoding.UTF8, "application/json");

            response = await _client.PostAsync(uri, content);

            GenericHttpStatusViewModel returnedModel = new GenericHttpStatusViewModel();

            if (response.IsSuccessStatusCode)
            {
                returnedModel = JsonConvert.DeserializeObject<GenericHttpStatusViewModel>(await response.Content.ReadAsStringAsync());
                return returnedModel;
            }
            else
            {

                var e = await response.Content.ReadAsStringAsync();
                returnedModel = JsonConvert.DeserializeObject<GenericHttpStatusViewModel>(await response.Content.ReadAsStringAsync());
                return returnedModel;
            }
        }


        /// <summary>
        /// Downloads one of the driver's files, chosen by FileType, as raw bytes. There is no
        /// connectivity check, so a network failure arrives as an exception from GetAsync. Every
        /// non-success status, 401 or otherwise, ends in null.
        /// </summary>
        internal async Task<byte[]> GetMyPhoto(string FileType)
        {
            // With a fresh client, this request carries only the header set below. The new client
            // then serves every later call on this instance.
            _client = new HttpClient();

            string itemPhotoPath = NorlelorGlobalClass.API_BaseURL + "api/Driver/DriverAccount/GetMyFile";

            // FileType is placed in the query unescaped. For example, a FileType of abc gives
            // GetMyFile?fileType=abc.
            Uri uri = new Uri(string.Format(itemPhotoPath + $"?fileType={FileType}", string.Empty));

            var token = Application.Current.Properties["Token"].ToString();
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token ?? string.Empty);
            
            HttpResponseMessage response = await _client.GetAsync(uri);

            if (response.IsSuccessStatusCode)
            {
                // The body is returned as received. Turning the bytes into an image is left to the
                // caller.
                return await response.Content.ReadAsByteArrayAsync();
            }
            else
            {
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    var error = response.Content.ReadAsStringAsync().Result;
                }
                else
                {
                    var e = await response.Content.ReadAsStringAsync();
                    var error = response.Content.ReadAsStringAsync().Result;
                }

                return null;
            }
        }

        /// <summary>
        /// Fetches the jobs from GetMyJob as a List. GetDriverAllJobsObservable calls the same
        /// endpoint and differs only in the collection type. It returns null when offline or on
        /// failure.
        /// </summary>
        public async Task<List<DriverJobViewModel>> GetDriverAllJobs()
        {
            if (!NorlelorGlobalClass.IsInternetOn())
            {
                await Application.Current.MainPage.DisplayAlert("NO Internet!", "You have NO Internet conneciton! Please check your network conneciton.", "Thank you");
                return null;
            }

             #region Add Token to Http Header
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Application.Current.Properties["Token"].ToString());
            #endregion

            string ServicePackGetURL = "api/driver/DriverJob/GetMyJob";

            Uri uri = new Uri(string.Format(NorlelorGlobalClass.API_BaseURL + ServicePackGetURL, string.Empty));

            HttpResponseMessage response = null;
           
            response = await _client.GetAsync(uri);

            if (response.IsSuccessStatusCode)

            {
                return JsonConvert.DeserializeObject<List<DriverJobViewModel>>(await response.Content.ReadAsStringAsync());
            }
            else
            {
                var e = await response.Content.ReadAsStringAsync();
                return null;
            }
        }

        /// <summary>
        /// Posts the acceptance and returns the server's status model on success. On any
        /// non-success status it returns null, so no error detail from the body reaches the caller.
        /// </summary>
        internal async Task<GenericHttpStatusViewModel> SendJobAcceptanceAsync(BookingAcceptanceViewModel bookingAcceptanceViewModel)
        {
            if (!NorlelorGlobalClass.IsInternetOn())
            {
                await Application.Current.MainPage.DisplayAlert("NO Internet!", "You have NO Internet conneciton! Please check your network conneciton.", "Thank you");
                return null;
            }

            #region Add Token to Http Header
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Application.Current.Properties["Token"].ToString());
            #endregion

            string ServicePackPostURL = "api/Booking/BookingInvitation/AcceptJob";

            Uri uri = new Uri(string.Format(NorlelorGlobalClass.API_BaseURL + ServicePackPostURL, string.Empty));

            HttpResponseMessage response = null;

            HttpContent content = new StringContent(JsonConvert.SerializeObject(bookingAcceptanceViewModel), Encoding.UTF8, "application/json");

            response = await _client.PostAsync(uri, content);

            GenericHttpStatusViewModel returnedResult = new GenericHttpStatusViewModel();

            if (response.IsSuccessStatusCode)
            {
                returnedResult = JsonConvert.DeserializeObject<GenericHttpStatusViewModel>(await response.Content.ReadAsStringAsync());
                return returnedResult;
            }
            else
            {
                returnedResult = JsonConvert.DeserializeObject<GenericHttpStatusViewModel>(await response.Content.ReadAsStringAsync());
                return null;
            }
        }

        /// <summary>
        /// Takes the same BookingAcceptanceViewModel as SendJobAcceptanceAsync but posts it to
        /// WithdrawInvitation. The returns follow the same rules: the server's model on success,
        /// null when offline or on failure.
        /// </summary>
        internal async Task<GenericHttpStatusViewModel> SendJobWithdrawInvitation(BookingAcceptanceViewModel bookingAcceptanceViewModel)
        {
            if (!NorlelorGlobalClass.IsInternetOn())
            {
                await Application.Current.MainPage.DisplayAlert("NO Internet!", "You have NO Internet conneciton! Please check your network conneciton.", "Thank you");
                return null;
            }

             #region Add Token to Http Header
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Application.Current.Properties["Token"].ToString());
            #endregion

            string ServicePackPostURL = "api/Booking/BookingInvitation/WithdrawInvitation";

            Uri uri = new Uri(string.Format(NorlelorGlobalClass.API_BaseURL + ServicePackPostURL, string.Empty));

            HttpResponseMessage response = null;

            HttpContent content = new StringContent(JsonConvert.SerializeObject(bookingAcceptanceViewModel), Encoding.UTF8, "application/json");

            response = await _client.PostAsync(uri, content);

            GenericHttpStatusViewModel returnedResult = new GenericHttpStatusViewModel();

            if (response.IsSuccessStatusCode)
            {
                returnedResult = JsonConvert.DeserializeObject<GenericHttpStatusViewModel>(await response.Content.ReadAsStringAsync());
                return returnedResult;
            }
            else
            {
                returnedResult = JsonConvert.DeserializeObject<GenericHttpStatusViewModel>(await response.Content.ReadAsStringAsync());
                return null;
            }
        }

        /// <summary>
        /// Returns items from GetIncomingJob as IncomingJobViewModel, a different shape from the
        /// DriverJobViewModel list of GetDriverAllJobs. It returns null when offline or on a
        /// non-success status.
        /// </summary>
        public async Task<List<IncomingJobViewModel>> GetDriverIncomingJobs()
        {
            if (!NorlelorGlobalClass.IsInternetOn())
            {
                await Application.Current.MainPage.DisplayAlert("NO Internet!", "You have NO Internet conneciton! Please check your network conneciton.", "Thank you");
                return null;
            }

             #region Add Token to Http Header
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Application.Current.Properties["Token"].ToString());
            #endregion

            string ServicePackGetURL = "api/driver/DriverJob/GetIncomingJob";

            Uri uri = new Uri(string.Format(NorlelorGlobalClass.API_BaseURL + ServicePackGetURL, string.Empty));

            HttpResponseMessage response = null;
           
            response = await _client.GetAsync(uri);

            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<List<IncomingJobViewModel>>(await response.Content.ReadAsStringAsync());
            }
            else
            {
                var e = await response.Content.ReadAsStringAsync();
                return null;
            }
        }

        /// <summary>
        /// Downloads the CarPhoto file of one car as raw bytes. Like GetMyPhoto, it replaces the
        /// shared client, skips the connectivity check and returns null on any non-success status.
        /// </summary>
        internal async Task<byte[]> GetSelectedCarImg(CarInfoViewModel selectedCar)
        {
            _client = new HttpClient();

            string itemPhotoPath = NorlelorGlobalClass.API_BaseURL + "api/Driver/Car/GetCarFile";

            // The file type is fixed to CarPhoto. For example, a CarId of 7 gives
            // GetCarFile?carId=7&fileType=CarPhoto.
            Uri uri = new Uri(string.Format(itemPhotoPath + $"?carId={selectedCar.CarId}&fileType=CarPhoto", string.Empty));

            var token = Application.Current.Properties["Token"].ToString();
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token ?? string.Empty);
           
            HttpResponseMessage response = await _client.GetAsync(uri);

            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAsByteArrayAsync();
            }
            else
            {
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    var error = response.Content.ReadAsStringAsync().Result;
                }
                else
                {
                    var e = await response.Content.ReadAsStringAsync();
                    var error = response.Content.ReadAsStringAsync().Result;
                }

                return null;
            }
        }

        /// <summary>
        /// Sends the same request as GetSelectedCarImg, but only for the first car in the list.
        /// carsList must hold at least one item: an empty list throws ArgumentOutOfRangeException
        /// at carsList[0], and a null list throws NullReferenceException.
        /// </summary>
        internal async Task<byte[]> GetFirstCarImg(List<CarInfoViewModel> carsList)
        {
            _client = new HttpClient();

            string itemPhotoPath = NorlelorGlobalClass.API_BaseURL + "api/Driver/Car/GetCarFile";

            Uri uri = new Uri(string.Format(itemPhotoPath + $"?carId={carsList[0].CarId}&fileType=CarPhoto", string.Empty));

            var token = Application.Current.Properties["Token"].ToString();
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token ?? string.Empty);
          

            HttpResponseMessage response = await _client.GetAsync(uri);

            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAsByteArrayAsync();
            }
            else
            {
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    var error = response.Content.ReadAsStringAsync().Result;
                }
                else
                {
                    var e = await response.Content.ReadAsStringAsync();
                    var error = response.Content.ReadAsStringAsync().Result;
                }

                return null;
            }
        }

        /// <summary>
        /// Logs a driver in with the posted credentials. On success it stores the returned token
        /// and subscription id in Application.Current.Properties, persists them, and moves the push
        /// subscription to the driver's topic. It returns false when offline or on a non-success
        /// status and leaves the stored values as they were.
        /// </summary>
        internal async Task<bool> DriverVerificationAsync(LoginViewModel driverLoginData)
        {
            if (!NorlelorGlobalClass.IsInternetOn())
            {
                await Application.Current.MainPage.DisplayAlert("NO Internet!", "You have NO Internet conneciton! Please check your network conneciton.", "Thank you");
                return false;
            }

            string driverLoginURL = "api/user/Login/DriverLogin";

            Uri uri = new Uri(string.Format(NorlelorGlobalClass.API_BaseURL + driverLoginURL, string.Empty));

            // The credentials go out as JSON from the LoginViewModel. The same postData variable
            // is later reused to hold the reply text.
            string postData = JsonConvert.SerializeObject(driverLoginData);

            HttpContent content = new StringContent(postData, Encoding.UTF8, "application/json");

            HttpResponseMessage response = null;

            response = await _client.PostAsync(uri, content);

            if (response.IsSuccessStatusCode)
            {
                postData = await response.Content.ReadAsStringAsync();

                var result = JsonConvert.DeserializeObject<ResponseModel>(postData);
                // The token is only stored here, not put on the client. Each later call copies it
                // into the Authorization header itself.
                Application.Current.Properties["Token"] = result.token;

                // subscriber_id is overwritten on every successful login, replacing any value
                // stored during registration.
                Application.Current.Properties["subscriber_id"] = result.Subscriptionid;
                await Application.Current.SavePropertiesAsync();

                // Performs the same topic switch as registration: every driver_ topic is dropped,
                // then driver_ plus the new Subscriptionid is added.
                CrossFirebasePushNotification.Current.Unsubscribe(Array.FindAll(CrossFirebasePushNotification.Current.SubscribedTopics, s => s.StartsWith("driver_")));
                CrossFirebasePushNotification.Current.Subscribe("driver_" + result.Subscriptionid);

                return true;
            }
            else
            {
                return false;
            }
        }

        private void AddAllDataFilesToMultiPartData(DriverRegistrationViewModel item, ref MultipartFormDataContent contentMultiPartData)
        {
            // Each file name is derived the same way as in AddProfileImageFilesToMultiPartData:
            // the index comes from the MediaFile's Path and is applied to the matching ...FilePath
            // string, so both must share the same directory prefix.
            // GetStream opens a stream that StreamContent reads only when the request is sent. All
            // four MediaFiles must stay undisposed until PostAsync finishes.
            HttpContent icContent = new StreamContent(item.IC.GetStream());
            // The Name values IC, Socso, PSV and License are the form keys the server receives.
            // Renaming one changes the field the upload lands in.
            icContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
            {
                Name = "IC",
                FileName = item.ICFilePath.Substring(item.IC.Path.LastIndexOf('/') + 1)
            };
            icContent.Headers.ContentType = new MediaTypeHeaderValue("image/jpeg");
            contentMultiPartData.Add(icContent);

            HttpContent socsoContent = new StreamContent(item.Socso.GetStream());
            socsoContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
            {
                Name = "Socso",
                FileName = item.SocsoFilePath.Substring(item.Socso.Path.LastIndexOf('/') + 1)
            };

            socsoContent.Headers.ContentType = new MediaTypeHeaderValue("image/jpeg");
            contentMultiPartData.Add(socsoContent);

            HttpContent psvContent = new StreamContent(item.PSV.GetStream());
            psvContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
            {
                Name = "PSV",
                FileName = item.PsvFilePath.Substring(item.PSV.Path.LastIndexOf('/') + 1)
            };

            psvContent.Headers.ContentType = new MediaTypeHeaderValue("image/jpeg");
            contentMultiPartData.Add(psvContent);

            HttpContent licenseContent = new StreamContent(item.License.GetStream());
            licenseContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
            {
                Name = "License",
                FileName = item.LicenseFilePath.Substring(item.License.Path.LastIndexOf('/') + 1)
            };

            licenseContent.Headers.ContentType = new MediaTypeHeaderValue("image/jpeg");
            contentMultiPartData.Add(licenseContent);

            // Text fields follow the four files, each as a named form-data part in a fixed order.
            // Each string here must be non-null, because StringContent throws
            // ArgumentNullException for a null string. That would abort the registration before
            // anything is sent.
            contentMultiPartData.Add(new StringContent(item.Salutation), "Salutation");
            contentMultiPartData.Add(new StringContent(item.Name), "Name");
            contentMultiPartData.Add(new StringContent(item.NickName), "NickName");
            contentMultiPartData.Add(new StringContent(item.Email), "Email");
            contentMultiPartData.Add(new StringContent(item.Password), "Password");
            contentMultiPartData.Add(new StringContent(item.PhoneNo_1), "PhoneNo_1");
            contentMultiPartData.Add(new StringContent(item.PhoneNo_2), "PhoneNo_2");
            contentMultiPartData.Add(new StringContent(item.ICNumber), "ICNumber");
            // The full local paths are sent as text, and they also supply each file part's
            // FileName.
            contentMultiPartData.Add(new StringContent(item.ICFilePath), "ICFilePath");
            contentMultiPartData.Add(new StringContent(item.SocsoFilePath), "SocsoFilePath");
            // Date-like values go out as ToString() text. For a DateTime that text follows the
            // device's current culture, so the same date can be formatted differently on two
            // phones.
            contentMultiPartData.Add(new StringContent(item.SocsoExpireDay.ToString()), "SocsoExpireDay");
            contentMultiPartData.Add(new StringContent(item.PsvFilePath), "PsvFilePath");
            contentMultiPartData.Add(new StringContent(item.PsvExpireDate.ToString()), "PsvExpireDate");
            contentMultiPartData.Add(new StringContent(item.LicenseFilePath), "LicenseFilePath");
            contentMultiPartData.Add(new StringContent(item.LicenseExpireDate.ToString()), "LicenseExpireDate");
            contentMultiPartData.Add(new StringContent(item.AccountName), "AccountName");
            contentMultiPartData.Add(new StringContent(item.AccountNumber), "AccountNumber");
            contentMultiPartData.Add(new StringContent(item.AccountType), "AccountType");
            contentMultiPartData.Add(new StringContent(item.EmergencyContact), "EmergencyContact");
        }

        /// <summary>
        /// Registers a car with five document images and its details. It sends the bearer token, so
        /// the driver must be logged in first. Like SaveDriverRegItemAsync, it only posts when
        /// isNewItem is true, and otherwise returns false.
        /// </summary>
        public async Task<bool> SaveCarRegItemAsync(CarRegistrationViewModel carRegistrationViewModel, bool isNewItem = false)
        {
            if (!NorlelorGlobalClass.IsInternetOn())
            {
                await Application.Current.MainPage.DisplayAlert("NO Internet!", "You have NO Internet conneciton! Please check your network conneciton.", "Thank you");
                return false;
            }
            string ServicePackPostURL = "api/driver/Car/RegisterCar";

            Uri uri = new Uri(string.Format(NorlelorGlobalClass.API_BaseURL + ServicePackPostURL, string.Empty));

            MultipartFormDataContent contentMultiPartData = new MultipartFormDataContent();

            AddCarImageFilesToMultiPartData(carRegistrationViewModel, ref contentMultiPartData);

            HttpResponseMessage response = null;

            // The token is set before isNewItem is checked, so even a call that returns false
            // leaves this header on the client for later calls.
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Application.Current.Properties["Token"].ToString());

            if (isNewItem)
            {
                // A network failure surfaces as an exception from PostAsync rather than as false.
                response = await _client.PostAsync(uri, contentMultiPartData);
            }
            else
            {
                return false;
            }

            if (response.IsSuccessStatusCode)
            {
                // The reply is parsed as a DriverRegistrationViewModel and not returned. Only the
                // status code decides between true and false.
                var result = JsonConvert.DeserializeObject<DriverRegistrationViewModel>(await response.Content.ReadAsStringAsync());
                return true;
            }
            else
            {

                var e = await response.Content.ReadAsStringAsync();
                return false;
            }
        }

        /// <summary>
        /// Builds five JPEG parts (CarPhoto, GrantFile, InsuranceFile, PuspakomInspectionFile and
        /// RoadTaxFile), followed by the car's text fields. Each FileName takes the position of the
        /// last '/' from the MediaFile's Path and cuts the matching ...Url or ...FilePath string
        /// there, so both strings need the same directory prefix. All five MediaFiles must be
        /// non-null and stay undisposed until the POST finishes.
        /// </summary>
        private void AddCarImageFilesToMultiPartData(CarRegistrationViewModel carRegistrationViewModel, ref MultipartFormDataContent contentMultiPartData)
        {
            HttpContent carPhotoContent = new StreamContent(carRegistrationViewModel.CarPhoto.GetStream());
            carPhotoContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
            {
                Name = "CarPhoto",
                FileName = carRegistrationViewModel.CarPhotoFilePath.Substring(carRegistrationViewModel.CarPhoto.Path.LastIndexOf('/') + 1)
            };
            carPhotoContent.Headers.ContentType = new MediaTypeHeaderValue("image/jpeg");
            contentMultiPartData.Add(carPhotoContent);

            HttpContent grantFileContent = new StreamContent(carRegistrationViewModel.GrantFile.GetStream());
            grantFileContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
            {
                Name = "GrantFile",
                FileName = carRegistrationViewModel.GrantImageUrl.Substring(carRegistrationViewModel.GrantFile.Path.LastIndexOf('/') + 1)
            };

            grantFileContent.Headers.ContentType = new MediaTypeHeaderValue("image/jpeg");
            contentMultiPartData.Add(grantFileContent);


            HttpContent insuranceFileContent = new StreamContent(carRegistrationViewModel.InsuranceFile.GetStream());
            insuranceFileContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
            {
                Name = "InsuranceFile",
                FileName = carRegistrationViewModel.InsuranceImageUrl.Substring(carRegistrationViewModel.InsuranceFile.Path.LastIndexOf('/') + 1)
            };

            insuranceFileContent.Headers.ContentType = new MediaTypeHeaderValue("image/jpeg");
            contentMultiPartData.Add(insuranceFileContent);


            HttpContent puspakomInspectionFileContent = new StreamContent(carRegistrationViewModel.PuspakomInspectionFile.GetStream());
            puspakomInspectionFileContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
            {
                Name = "PuspakomInspectionFile",
                FileName = carRegistrationViewModel.PuspakomInspectionFileUrl.Substring(carRegistrationViewModel.PuspakomInspectionFile.Path.LastIndexOf('/') + 1)
            };

            puspakomInspectionFileContent.Headers.ContentType = new MediaTypeHeaderValue("image/jpeg");
            contentMultiPartData.Add(puspakomInspectionFileContent);


            HttpContent roadTaxfileContent = new StreamContent(carRegistrationViewModel.RoadTaxFile.GetStream());
            roadTaxfileContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
            {
                Name = "RoadTaxFile",
                FileName = carRegistrationViewModel.RoadTaxFileUrl.Substring(carRegistrationViewModel.RoadTaxFile.Path.LastIndexOf('/') + 1)
            };

            roadTaxfileContent.Headers.ContentType = new MediaTypeHeaderValue("image/jpeg");
            contentMultiPartData.Add(roadTaxfileContent);


            // Every string field must be non-null for StringContent. The four expiry values are
            // sent through ToString(), with the same culture rule as in driver registration.
            contentMultiPartData.Add(new StringContent(carRegistrationViewModel.CarMake), "CarMake");
            contentMultiPartData.Add(new StringContent(carRegistrationViewModel.Model), "Model");
            contentMultiPartData.Add(new StringContent(carRegistrationViewModel.LicensePlateNo), "LicensePlateNo");
            contentMultiPartData.Add(new StringContent(carRegistrationViewModel.Color), "Color");
            contentMultiPartData.Add(new StringContent(carRegistrationViewModel.EngineCapacity), "EngineCapacity");
            contentMultiPartData.Add(new StringContent(carRegistrationViewModel.CarPhotoFilePath), "CarPhotoFilePath");
            contentMultiPartData.Add(new StringContent(carRegistrationViewModel.InsuranceImageUrl), "InsuranceImageUrl");
            contentMultiPartData.Add(new StringContent(carRegistrationViewModel.InsuranceExpireDate.ToString()), "InsuranceExpireDate");
            contentMultiPartData.Add(new StringContent(carRegistrationViewModel.GrantImageUrl), "GrantImageUrl");
            contentMultiPartData.Add(new StringContent(carRegistrationViewModel.GrantExpiryDate.ToString()), "GrantExpiryDate");
            contentMultiPartData.Add(new StringContent(carRegistrationViewModel.PuspakomInspectionFileUrl), "PuspakomInspectionFileUrl");
            contentMultiPartData.Add(new StringContent(carRegistrationViewModel.PuspakomInspectionExpiryDate.ToString()), "PuspakomInspectionExpiryDate");
            contentMultiPartData.Add(new StringContent(carRegistrationViewModel.RoadTaxFileUrl), "RoadTaxFileUrl");
            contentMultiPartData.Add(new StringContent(carRegistrationViewModel.RoadTaxExpiryDate.ToString()), "RoadTaxExpiryDate");


        }

        /// <summary>
        /// Copies a MediaFile's whole content into memory and returns it as one array, so the array
        /// is as large as the file.
        /// </summary>
        private byte[] GetFileToByteArray(MediaFile imgFile)
        {
            // The using block disposes the MemoryStream only after ToArray has copied its bytes
            // out, so the returned array stays valid.
            using (MemoryStream ms = new MemoryStream())
            {

                imgFile.GetStream().CopyTo(ms);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Opens the camera on the rear lens through CrossMedia and returns the captured MediaFile.
        /// That file exposes the Path and GetStream that the multipart helpers read.
        /// </summary>
        public async Task<Plugin.Media.Abstractions.MediaFile> GetPhotoDataAsync(string sPickPhoto)
        {
            // The photo is saved to the device album under a NORLELOR folder. It is scaled so its
            // longer side is at most 350 pixels and compressed at quality 90.
            var mediaOptions = new Plugin.Media.Abstractions.StoreCameraMediaOptions()
            {

                Directory = "NORLELOR",
                SaveToAlbum = true,
                CompressionQuality = 90,
                PhotoSize = Plugin.Media.Abstractions.PhotoSize.MaxWidthHeight,
                MaxWidthHeight = 350,

                DefaultCamera = Plugin.Media.Abstractions.CameraDevice.Rear
            };


            return await CrossMedia.Current.TakePhotoAsync(mediaOptions);
        }

        /// <summary>
        /// Unlike the other getters, a non-success status yields an empty DriverProfileViewModel
        /// rather than null, and null comes back only when offline. Callers must check the fields,
        /// not just null, to detect a failed load.
        /// </summary>
        public async Task<DriverProfileViewModel> GetDriverProfile()
        {

            if (!NorlelorGlobalClass.IsInternetOn())
            {

                await Application.Current.MainPage.DisplayAlert("NO Internet!", "You have NO Internet conneciton! Please check your network conneciton.", "Thank you");
                return null;
            }
             #region Add Token to Http Header
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Application.Current.Properties["Token"].ToString());
            #endregion

            string ServicePackGetURL = "api/driver/DriverAccount/GetMyProfile";
          
            Uri uri = new Uri(string.Format(NorlelorGlobalClass.API_BaseURL + ServicePackGetURL, string.Empty));

            HttpResponseMessage response = null;

            response = await _client.GetAsync(uri);

            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<DriverProfileViewModel>(await response.Content.ReadAsStringAsync());
                
            }
            else
            {
                var e = await response.Content.ReadAsStringAsync();

            }

            return new DriverProfileViewModel();
        }

        /// <summary>
        /// Posts to SearchFriendBookingInvitation exactly as
        /// GetBookingInvitationFriendSearchDataAsync does, with the same null and list rules. The
        /// two differ only in visibility.
        /// </summary>
        public async Task<List<DriverSearchViewModel>> GetAssignFriendsDataAsync(BookingInvitationFriendSearchViewModel bookingInvitationFriendSearchViewModel)
        {
            if (!NorlelorGlobalClass.IsInternetOn())
            {
                await Application.Current.MainPage.DisplayAlert("NO Internet!", "You have NO Internet conneciton! Please check your network conneciton.", "Thank you");
                return null;
            }
            #region Add Token to Http Header
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Application.Current.Properties["Token"].ToString());
            #endregion

            string ServicePackPostURL = "api/Booking/BookingInvitation/SearchFriendBookingInvitation";

            Uri uri = new Uri(string.Format(NorlelorGlobalClass.API_BaseURL + ServicePackPostURL, string.Empty));

            HttpResponseMessage response = null;

            HttpContent content = new StringContent(JsonConvert.SerializeObject(bookingInvitationFriendSearchViewModel), Encoding.UTF8, "application/json");

            response = await _client.PostAsync(uri, content);

            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<List<DriverSearchViewModel>>(await response.Content.ReadAsStringAsync());
            }
            else
            {
                var e = await response.Content.ReadAsStringAsync();
                return null;
            }
        }

        /// <summary>
        /// Lists friends from GetAllFriends with a token-only GET. It returns null when offline or
        /// on any non-success status.
        /// </summary>
        public async Task<List<DriverSearchViewModel>> GetFriendsDataAsync()
        {
            if (!NorlelorGlobalClass.IsInternetOn())
            {
                await Application.Current.MainPage.DisplayAlert("NO Internet!", "You have NO Internet conneciton! Please check your network conneciton.", "Thank you");
                return null;
            }
            #region Add Token to Http Header
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Application.Current.Properties["Token"].ToString());
            #endregion
            
            string ServicePackGetURL = "api/driver/Friends/GetAllFriends";
            Uri uri = new Uri(string.Format(NorlelorGlobalClass.API_BaseURL + ServicePackGetURL, string.Empty));

            HttpResponseMessage response = null;
            response = await _client.GetAsync(uri);

            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<List<DriverSearchViewModel>>(await response.Content.ReadAsStringAsync());
            }
            else
            {
                var e = await response.Content.ReadAsStringAsync();
                return null;
            }
        }

        /// <summary>
        /// Posts a SearchDriverParameterModel to SearchDriver and returns a DriverSearchViewModel
        /// list. GetSearchDriverFriendDataAsync returns the same type from SearchFriend. Null means
        /// offline or failure.
        /// </summary>
        public async Task<List<DriverSearchViewModel>> GetSearchDriverDataAsync(SearchDriverParameterModel searchData)
        {
            if (!NorlelorGlobalClass.IsInternetOn())
            {
                await Application.Current.MainPage.DisplayAlert("NO Internet!", "You have NO Internet conneciton! Please check your network conneciton.", "Thank you");
                return null;
            }
            #region Add Token to Http Header
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Application.Current.Properties["Token"].ToString());
            #endregion

            string ServicePackPostURL = "api/driver/Friends/SearchDriver";
            Uri uri = new Uri(string.Format(NorlelorGlobalClass.API_BaseURL + ServicePackPostURL, string.Empty));

            HttpResponseMessage response = null;

            HttpContent content = new StringContent(JsonConvert.SerializeObject(searchData), Encoding.UTF8, "application/json");

            response = await _client.PostAsync(uri, content);

            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<List<DriverSearchViewModel>>(await response.Content.ReadAsStringAsync());
            }
            else
            {
                var e = await response.Content.ReadAsStringAsync();
                return null;
            }
        }

        /// <summary>
        /// Posts a SearchFriendParameterModel to SearchFriend. It returns the same list type as
        /// GetSearchDriverDataAsync, and null when offline or on a non-success status.
        /// </summary>
        public async Task<List<DriverSearchViewModel>> GetSearchDriverFriendDataAsync(SearchFriendParameterModel searchData)
        {
            if (!NorlelorGlobalClass.IsInternetOn())
            {
                await Application.Current.MainPage.DisplayAlert("NO Internet!", "You have NO Internet conneciton! Please check your network conneciton.", "Thank you");
                return null;
            }
            #region Add Token to Http Header
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Application.Current.Properties["Token"].ToString());
            #endregion

            string ServicePackPostURL = "api/driver/Friends/SearchFriend";
            Uri uri = new Uri(string.Format(NorlelorGlobalClass.API_BaseURL + ServicePackPostURL, string.Empty));

            HttpResponseMessage response = null;

            HttpContent content = new StringContent(JsonConvert.SerializeObject(searchData), Encoding.UTF8, "application/json");

            response = await _client.PostAsync(uri, content);

            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<List<DriverSearchViewModel>>(await response.Content.ReadAsStringAsync());
            }
            else
            {
                var e = await response.Content.ReadAsStringAsync();
                return null;
            }
        }

        /// <summary>
        /// Adds friends by id in one request. The list goes out as a bare JSON array: ids 3 and 7
        /// give the body [3,7], and an empty list sends []. The result reflects only the status
        /// code.
        /// </summary>
        internal async Task<bool> FriendsDataSavedAsync(List<int> SelectedID)
        {
            if (!NorlelorGlobalClass.IsInternetOn())
            {
                await Application.Current.MainPage.DisplayAlert("NO Internet!", "You have NO Internet conneciton! Please check your network conneciton.", "Thank you");
                return false;
            }

             #region Add Token to Http Header
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Application.Current.Properties["Token"].ToString());
            #endregion

            string ServicePackPostURL = $"api/driver/Friends/AddFriend";

            Uri uri = new Uri(string.Format(NorlelorGlobalClass.API_BaseURL + ServicePackPostURL, string.Empty));

            HttpResponseMessage response = null;

            HttpContent content = new StringContent(JsonConvert.SerializeObject(SelectedID), Encoding.UTF8, "application/json");

            response = await _client.PostAsync(uri, content);

            if (response.IsSuccessStatusCode)
            {
                var result = JsonConvert.DeserializeObject<ResponseModel>(await response.Content.ReadAsStringAsync());
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Mirrors FriendsDataSavedAsync for DeleteFriend, with the same bare array body and the
        /// same true/false rule based on the status code.
        /// </summary>
        internal async Task<bool> FriendsRemovedAsync(List<int> SelectedFriendID)
        {
            if (!NorlelorGlobalClass.IsInternetOn())
            {
                await Application.Current.MainPage.DisplayAlert("NO Internet!", "You have NO Internet conneciton! Please check your network conneciton.", "Thank you");
                return false;
            }

             #region Add Token to Http Header
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Application.Current.Properties["Token"].ToString());
            #endregion

            string ServicePackPostURL = $"api/driver/Friends/DeleteFriend";

            Uri uri = new Uri(string.Format(NorlelorGlobalClass.API_BaseURL + ServicePackPostURL, string.Empty));

            HttpResponseMessage response = null;

            HttpContent content = new StringContent(JsonConvert.SerializeObject(SelectedFriendID), Encoding.UTF8, "application/json");

            response = await _client.PostAsync(uri, content);

            if (response.IsSuccessStatusCode)
            {
                var result = JsonConvert.DeserializeObject<ResponseModel>(await response.Content.ReadAsStringAsync());
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Deletes one emergency contact. The id is serialized as a bare JSON number, so 5 becomes
        /// the body 5, not an object with a named field.
        /// </summary>
        internal async Task<bool> ContactRemovedAsync(int SelectedContactID)
        {
            if (!NorlelorGlobalClass.IsInternetOn())
            {
                await Application.Current.MainPage.DisplayAlert("NO Internet!", "You have NO Internet conneciton! Please check your network conneciton.", "Thank you");
                return false;
            }

             #region Add Token to Http Header
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Application.Current.Properties["Token"].ToString());
            #endregion

            string ServicePackPostURL = $"api/Driver/EmergencyContact/Delete";

            Uri uri = new Uri(string.Format(NorlelorGlobalClass.API_BaseURL + ServicePackPostURL, string.Empty));

            HttpResponseMessage response = null;

            HttpContent content = new StringContent(JsonConvert.SerializeObject(SelectedContactID), Encoding.UTF8, "application/json");

            response = await _client.PostAsync(uri, content);

            if (response.IsSuccessStatusCode)
            {
                var result = JsonConvert.DeserializeObject<ResponseModel>(await response.Content.ReadAsStringAsync());
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Runs a booking action and returns the server's model on success. On failure the caller
        /// gets either a model marked "Failed" or null, and null is also returned when offline.
        /// </summary>
        internal async Task<BookingActionExecutionViewModel> PostDataBookingProcessAction(BookingActionExecutionViewModel bookingActionExecutionViewModel)
        {
            if (!NorlelorGlobalClass.IsInternetOn())
            {
                await Application.Current.MainPage.DisplayAlert("NO Internet!", "You have NO Internet conneciton! Please check your network conneciton.", "Thank you");
                return null;
            }

             #region Add Token to Http Header
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Application.Current.Properties["Token"].ToString());
            #endregion

            string ServicePackPostURL = "api/Booking/BookingProcess/ExecuteBookingAction";
          
            Uri uri = new Uri(string.Format(NorlelorGlobalClass.API_BaseURL + ServicePackPostURL, string.Empty));

            HttpResponseMessage response = null;

            HttpContent content = new StringContent(JsonConvert.SerializeObject(bookingActionExecutionViewModel), Encoding.UTF8, "application/json");

            response = await _client.PostAsync(uri, content);

            BookingActionExecutionViewModel returnedModel = new BookingActionExecutionViewModel();

            if (response.IsSuccessStatusCode)
            {
                returnedModel = JsonConvert.DeserializeObject<BookingActionExecutionViewModel>(await response.Content.ReadAsStringAsync());
                return returnedModel;
            }
            else
            {
                // This deserializes the error body. An empty body or "null" yields a null model,
                // and then null is returned.
                returnedModel = JsonConvert.DeserializeObject<BookingActionExecutionViewModel>(await response.Content.ReadAsStringAsync());

                // Only a model whose HttpStatus equals "Failed" is handed back. For example, a 400
                // body with HttpStatus "Failed" returns that model, while any other status text,
                // or none, gives null.
                if (returnedModel?.HttpStatus != null && returnedModel.HttpStatus.Equals("Failed"))
                {
                    return returnedModel;
                }

                return null;
            }
        }

        /// <summary>
        /// Posts the booking action to the payment endpoint. There is no connectivity check, so a
        /// network failure arrives as an exception. Success and failure both return the
        /// deserialized body, so the caller must read the model to learn the outcome. Null appears
        /// only for an empty or null body.
        /// </summary>
        internal async Task<BookingActionExecutionViewModel> PayDriver(BookingActionExecutionViewModel bookingActionExecutionViewModel)
        {
             #region Add Token to Http Header
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Application.Current.Properties["Token"].ToString());
            #endregion

            string ServicePackPostURL = "api/Payment/Pay";

            Uri uri = new Uri(string.Format(NorlelorGlobalClass.API_BaseURL + ServicePackPostURL, string.Empty));

            HttpResponseMessage response = null;

            HttpContent content = new StringContent(JsonConvert.SerializeObject(bookingActionExecutionViewModel), Encoding.UTF8, "application/json");

            response = await _client.PostAsync(uri, content);

            BookingActionExecutionViewModel returnedModel = new BookingActionExecutionViewModel();

            if (response.IsSuccessStatusCode)
            {
                returnedModel = JsonConvert.DeserializeObject<BookingActionExecutionViewModel>(await response.Content.ReadAsStringAsync());
                return returnedModel;
            }
            else
            {
                returnedModel = JsonConvert.DeserializeObject<BookingActionExecutionViewModel>(await response.Content.ReadAsStringAsync());
                return returnedModel;
            }
        }

        /// <summary>
        /// Fetches the emergency contacts without a connectivity check, so a network failure
        /// arrives as an exception from GetAsync. A non-success status gives null.
        /// </summary>
        public async Task<List<EmergencyContactViewModel>> GetEmergencyContacts()
        {
             #region Add Token to Http Header
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Application.Current.Properties["Token"].ToString());
            #endregion

            string ServicePackGetURL = "api/Driver/EmergencyContact/GetContactList";
          
            Uri uri = new Uri(string.Format(NorlelorGlobalClass.API_BaseURL + ServicePackGetURL, string.Empty));

            HttpResponseMessage response = null;
           
            response = await _client.GetAsync(uri);

            if (response.IsSuccessStatusCode)

            {
                return JsonConvert.DeserializeObject<List<EmergencyContactViewModel>>(await response.Content.ReadAsStringAsync());
            }
            else
            {
                var e = await response.Content.ReadAsStringAsync();
            }

            // Reached only on a non-success status, because the success branch has already
            // returned.
            return null;
        }

        /// <summary>
        /// Loads the BookingPreDefinedInfo from GetBookingPreDefinedInfo with a token-only GET. It
        /// returns null when offline or on any non-success status.
        /// </summary>
        internal async Task<BookingPreDefinedInfo> GetAllPredefinedInfo()
        {
            if (!NorlelorGlobalClass.IsInternetOn())
            {
                await Application.Current.MainPage.DisplayAlert("NO Internet!", "You have NO Internet conneciton! Please check your network conneciton.", "Thank you");
                return null;
            }

             #region Add Token to Http Header
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Application.Current.Properties["Token"].ToString());
            #endregion

            string ServicePackGetURL = "api/Booking/BookingProcess/GetBookingPreDefinedInfo";
           
            Uri uri = new Uri(string.Format(NorlelorGlobalClass.API_BaseURL + ServicePackGetURL, string.Empty));

            HttpResponseMessage response = null;

            response = await _client.GetAsync(uri);

            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<BookingPreDefinedInfo>(await response.Content.ReadAsStringAsync());
            }
            else
            {
                var e = await response.Content.ReadAsStringAsync();
                return null;
            }
        }
    }
}
