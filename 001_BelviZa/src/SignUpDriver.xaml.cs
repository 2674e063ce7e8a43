/*
 * Collects a driver's sign-up details on a Xamarin.Forms page, checks them and submits them
 * through DriverHelper. The constructor limits the three expiry date pickers and creates the view
 * model and helper. Each photo picker sends its choice to GetImageAsync, which gets a file from
 * the gallery or the camera and passes it to AssignFileToModel to store it in the shared
 * registrationViewModel. The register button then checks the pickers, photos, agreement, name and
 * IC in a fixed order, copies the form into that same view model and saves it; on success it opens
 * the driver login page.
 */
using BelviZa.Helpers.NorlelorRelated;
using BelviZa.Helpers.NorlelorRelated.ApiModel;
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelviZa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignUpDriver : ContentPage
    {
        /// <summary>
        /// Lives as long as the page, so photos attached before the register tap stay in it. A
        /// failed save keeps them too, so the user can retry without picking photos again.
        /// </summary>
        DriverRegistrationViewModel registrationViewModel;
        DriverHelper driverHelper;
        NorlelorModel norlelorModel;

        public SignUpDriver()
        {
            InitializeComponent();
            // The minimum is one month after the page was built and is set only once, so the user
            // cannot pick an expiry date earlier than that.
            dtLicenseExpiry.SetValue(DatePicker.MinimumDateProperty, DateTime.Now.AddMonths(1));
            dtSocsoExpiry.SetValue(DatePicker.MinimumDateProperty, DateTime.Now.AddMonths(1));
            dtPsvExpiry.SetValue(DatePicker.MinimumDateProperty, DateTime.Now.AddMonths(1));
            registrationViewModel = new DriverRegistrationViewModel();
            driverHelper = new DriverHelper();
            norlelorModel = new NorlelorModel();
        }

        /// <summary>
        /// The category is matched in lower case, so "IC" and "ic" both work, and an unknown
        /// category is ignored. The label shows the text after the last '/', so "/storage/x/ic.jpg"
        /// shows "ic.jpg". A path with no '/' gives LastIndexOf -1, then +1 = 0, so the whole path
        /// is shown.
        /// </summary>
        private void AssignFileToModel(Plugin.Media.Abstractions.MediaFile file, string photoCategory)
        {
            switch (photoCategory.ToLower())
            {
                case "ic":
                    registrationViewModel.ICFilePath = file.Path.ToString();
                    registrationViewModel.IC = file;
                    lblIcPhoto.Text = file.Path.Substring(file.Path.LastIndexOf('/') + 1);
                    break;
                case "socso":
                    registrationViewModel.SocsoFilePath = file.Path.ToString();
                    registrationViewModel.Socso = file;
                    lblSocsoPhoto.Text = file.Path.Substring(file.Path.LastIndexOf('/') + 1);
                    break;
                case "psv":
                    registrationViewModel.PsvFilePath = file.Path.ToString();
                    registrationViewModel.PSV = file;
                    lblPsvPhoto.Text = file.Path.Substring(file.Path.LastIndexOf('/') + 1);
                    break;
                case "license":
                    registrationViewModel.LicenseFilePath = file.Path.ToString();
                    registrationViewModel.License = file;
                    lblLicensePhoto.Text = file.Path.Substring(file.Path.LastIndexOf('/') + 1);
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// Reads the whole photo stream into one byte array sized to the stream's length and
        /// returns it Base64-encoded. The using declaration disposes the stream when the method
        /// returns.
        /// </summary>
        private async Task<string> ImgToBase64Convert(Plugin.Media.Abstractions.MediaFile file)
        {
            using Stream stream = file.GetStream();
            byte[] bytes = new byte[stream.Length];
            await stream.ReadAsync(bytes, 0, (int)stream.Length);
            return Convert.ToBase64String(bytes);
        }

        /// <summary>
        /// The button is disabled first so repeated taps cannot start a second save. Every early
        /// return turns it back on before showing its alert. Only the first failed check is
        /// reported.
        /// </summary>
        private async void BtnRegister_Clicked(object sender, EventArgs e)
        {
            btnRegister.IsEnabled = false;
            // An index of -1 means nothing is selected. It must be checked before
            // SelectedItem.ToString(), because SelectedItem is null in that case.
            if (pickSalutation.SelectedIndex == -1)
            {
                btnRegister.IsEnabled = true;
                await DisplayAlert("Error", "Please select Salutation.", "OK");
                pickSalutation.Focus();
                return;
            }
            registrationViewModel.Salutation = pickSalutation.SelectedItem.ToString();

            // Null or empty text becomes an empty string, and any other text is trimmed. So an
            // entry of "   " also ends up as "", which the name check below catches.
            registrationViewModel.Name = string.IsNullOrEmpty(driverName.Text) ? string.Empty : driverName.Text.Trim();
            registrationViewModel.NickName = string.IsNullOrEmpty(NickName.Text) ? string.Empty : NickName.Text.Trim();
            registrationViewModel.ICNumber = string.IsNullOrEmpty(driverIC.Text) ? string.Empty : driverIC.Text.Trim();
            registrationViewModel.Email = string.IsNullOrEmpty(driverEmail.Text) ? string.Empty : driverEmail.Text.Trim();
            registrationViewModel.Password = string.IsNullOrEmpty(driverPassword.Text) ? string.Empty : driverPassword.Text.Trim();
            registrationViewModel.PhoneNo_1 = string.IsNullOrEmpty(driverPhone1.Text) ? string.Empty : driverPhone1.Text.Trim();
            registrationViewModel.PhoneNo_2 = string.IsNullOrEmpty(driverPhone2.Text) ? string.Empty : driverPhone2.Text.Trim();

            if (driverAccName.SelectedIndex == -1)
            {
                btnRegister.IsEnabled = true;
                await DisplayAlert("Error", "Please select a Bank Name.", "OK");
                driverAccName.Focus();
                return;
            }
            registrationViewModel.AccountName = driverAccName.SelectedItem.ToString();
            registrationViewModel.AccountNumber = string.IsNullOrEmpty(driverAccNumber.Text) ? string.Empty : driverAccNumber.Text.Trim();

            if (driverAccType.SelectedIndex == -1)
            {
                btnRegister.IsEnabled = true;
                await DisplayAlert("Error", "Please select a account type.", "OK");
                driverAccType.Focus();
                return;
            }
            registrationViewModel.AccountType = driverAccType.SelectedItem.ToString();

            registrationViewModel.EmergencyContact = string.IsNullOrEmpty(driverEmergencyContact.Text) ? string.Empty : driverEmergencyContact.Text.Trim();

            // The photos are checked in the order IC, SOCSO, PSV, License. Each one is set only by
            // AssignFileToModel.
            if (registrationViewModel.IC == null)
            {
                btnRegister.IsEnabled = true;
                await DisplayAlert("Error", "Please take a photo of IC.", "OK");
                return;
            }
            if (registrationViewModel.Socso == null)
            {
                btnRegister.IsEnabled = true;
                await DisplayAlert("Error", "Please take a photo of SOCSO.", "OK");
                return;
            }
            if (registrationViewModel.PSV == null)
            {
                btnRegister.IsEnabled = true;
                await DisplayAlert("Error", "Please take a photo of PSV.", "OK");
                return;
            }
            if (registrationViewModel.License == null)
            {
                btnRegister.IsEnabled = true;
                await DisplayAlert("Error", "Please take a photo of Driving License.", "OK");
                return;
            }
            if (!CheckBoxAgreement.IsChecked)
            {
                btnRegister.IsEnabled = true;
                await DisplayAlert("Error", "Please check the box to accept NORLELOR terms and conditions", "OK");
                return;
            }
            // The license expiry is stored as a "yyyy-MM-dd" string. The SOCSO and PSV expiries
            // are stored as DateTime values of the picked day, rebuilt from that same formatted
            // text.
            registrationViewModel.LicenseExpireDate = dtLicenseExpiry.Date.ToString("yyyy-MM-dd");
            registrationViewModel.SocsoExpireDay = Convert.ToDateTime(dtSocsoExpiry.Date.ToString("yyyy-MM-dd"));
            registrationViewModel.PsvExpireDate = Convert.ToDateTime(dtPsvExpiry.Date.ToString("yyyy-MM-dd"));
            // The name and IC checks run only after the photos and the agreement have passed. A
            // name made only of spaces was trimmed to empty above, so it fails here.
            if (registrationViewModel.Name == string.Empty)
            {
                btnRegister.IsEnabled = true;
                await DisplayAlert("No Name Found!", "Please enter a name", "OK");
                return;
            }
            else if (string.IsNullOrEmpty(registrationViewModel.ICNumber))
            {
                btnRegister.IsEnabled = true;
                await DisplayAlert("No IC Found!", "Please enter your IC number", "OK");
                return;
            }
            // On success, the login page is pushed modally on top of this page. On failure, the
            // form keeps its data. Either way, the button is turned back on at the end.
            if (await driverHelper.SaveDriverRegItemAsync(registrationViewModel, true))
            {
                await DisplayAlert("Great!", "Your Registration is Successfull", "OK");
                await Navigation.PushModalAsync(new LoginDriver());
            }
            else
            {
                await DisplayAlert("ERROR!", "Registration Failed! Please Contact Admin!", "OK");
            }
            btnRegister.IsEnabled = true;
        }
        /// <summary>
        /// This handler and the ones below rewrite the entry in upper case on every change. Fields
        /// made only of digits, such as phone numbers, are not changed by ToUpper.
        /// </summary>
        private void NickName_TextChanged(object sender, TextChangedEventArgs e)
        {
            NickName.Text = e.NewTextValue.ToUpper();
        }

        private void DriverName_TextChanged(object sender, TextChangedEventArgs e)
        {
            driverName.Text = e.NewTextValue.ToUpper();
        }

        private void DriverIC_TextChanged(object sender, TextChangedEventArgs e)
        {
            driverIC.Text = e.NewTextValue.ToUpper();
        }

        private void driverPhone1_TextChanged(object sender, TextChangedEventArgs e)
        {
            driverPhone1.Text = e.NewTextValue.ToUpper();
        }

        private void driverPhone2_TextChanged(object sender, TextChangedEventArgs e)
        {
            driverPhone2.Text = e.NewTextValue.ToUpper();
        }

        private void driverAccNumber_TextChanged(object sender, TextChangedEventArgs e)
        {
            driverAccNumber.Text = e.NewTextValue.ToUpper();
        }

        private void driverEmergencyContact_TextChanged(object sender, TextChangedEventArgs e)
        {
            driverEmergencyContact.Text = e.NewTextValue.ToUpper();
        }

        /// <summary>
        /// Closes this page by popping it from the modal stack it was pushed onto.
        /// </summary>
        private async void btnGoBack(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }

        private async void OnCloseButtonClicked(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }

        /// <summary>
        /// The picker works as an action menu. It is reset to -1 afterwards so the same option can
        /// be chosen again. That reset fires this handler again, which then stops at the early
        /// return.
        /// </summary>
        private async void icPhoto_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (icPhoto.SelectedIndex == -1 || string.IsNullOrEmpty(icPhoto.SelectedItem.ToString()))
            {
                icPhoto.SelectedIndex = -1;
                return;
            }
            await GetImageAsync(icPhoto.SelectedItem.ToString(), "ic");
            icPhoto.SelectedIndex = -1;
        }

        /// <summary>
        /// The selection is compared in lower case with the two menu texts, and any other text does
        /// nothing. The gallery is used only when the platform supports picking, and the image is
        /// resized to at most 350 px with quality 90.
        /// </summary>
        private async Task GetImageAsync(string selection, string photoCategory)
        {
            if (selection.ToLower() == "browse file")
            {
                if (Plugin.Media.CrossMedia.Current.IsPickPhotoSupported)
                {
                    var galleryFile = await Plugin.Media.CrossMedia.Current.PickPhotoAsync(new Plugin.Media.Abstractions.PickMediaOptions()
                    {
                        PhotoSize = Plugin.Media.Abstractions.PhotoSize.MaxWidthHeight,
                        CompressionQuality = 90,
                        MaxWidthHeight = 350,
                    });
                    // A null file means nothing was picked, so the photo already stored for this
                    // category stays as it is.
                    if (galleryFile == null)
                        return;
                    AssignFileToModel(galleryFile, photoCategory);
                }
            }
            else if (selection.ToLower() == "open camera")
            {
                // Camera capture is handled by driverHelper for the given category. A null result
                // leaves the model unchanged, just as for the gallery.
                var cameraFile = await driverHelper.GetPhotoDataAsync(photoCategory);
                if (cameraFile == null)
                    return;
                AssignFileToModel(cameraFile, photoCategory);
            }
        }

        /// <summary>
        /// Same flow as the IC picker, but stores the result under the license category.
        /// </summary>
        private async void licensePhoto_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (licensePhoto.SelectedIndex == -1 || string.IsNullOrEmpty(licensePhoto.SelectedItem.ToString()))
            {
                licensePhoto.SelectedIndex = -1;
                return;
            }
            await GetImageAsync(licensePhoto.SelectedItem.ToString(), "license");
            licensePhoto.SelectedIndex = -1;
        }

        /// <summary>
        /// Same flow as the IC picker, but stores the result under the SOCSO category.
        /// </summary>
        private async void socsoPhoto_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (socsoPhoto.SelectedIndex == -1 || string.IsNullOrEmpty(socsoPhoto.SelectedItem.ToString()))
            {
                socsoPhoto.SelectedIndex = -1;
                return;
            }
            await GetImageAsync(socsoPhoto.SelectedItem.ToString(), "socso");
            socsoPhoto.SelectedIndex = -1;
        }

        /// <summary>
        /// Same flow as the IC picker, but stores the result under the PSV category.
        /// </summary>
        private async void psvPhoto_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (psvPhoto.SelectedIndex == -1 || string.IsNullOrEmpty(psvPhoto.SelectedItem.ToString()))
            {
                psvPhoto.SelectedIndex = -1;
                return;
            }
            await GetImageAsync(psvPhoto.SelectedItem.ToString(), "psv");
            psvPhoto.SelectedIndex = -1;
        }

        /// <summary>
        /// Asks for confirmation and ends the current process only if the user answers Yes.
        /// </summary>
        private async void OnAlertYesNoClicked()
        {

            bool answer = await DisplayAlert("Exit Application", "Are you sure?", "Yes", "No");
            if (answer)
            {
                System.Diagnostics.Process.GetCurrentProcess().Kill();
            }
        }

        /// <summary>
        /// Opens the terms and conditions modally over this page, so closing them returns here with
        /// the form still filled in.
        /// </summary>
        private async void LabelTermsCondition(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new TermsCondition());
        }
    }
}
