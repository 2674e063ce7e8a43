using System;
using International;
using System.ComponentModel;
using Xamarin.Forms;
using Plugin.Permissions;
using Plugin.Media;
using Plugin.Media.Abstractions;
using BelviZa.Models;
using System.Diagnostics;
using Acr.UserDialogs;
using FFImageLoading.Work;
using BelviZa.CustomRenderer;
using BelviZa.Helpers;
using FFImageLoading.Forms;
using System.Net.Http;
using Rg.Plugins.Popup.Extensions;

namespace BelviZa
{
    public partial class SignUpDriver : ContentPage
    {
        /// <summary>
        /// Driver registration page. It validates every entry, then registers the driver and
        /// uploads the four document photos, which wait for admin approval.
        /// </summary>
        public SignUpDriver()
        {
            InitializeComponent();
        }

        // driver photo
        MediaFile photoFile;
        string photoStatus;

        // IC
        MediaFile iCFile;
        string iCPhotoStatus;
        string expireDateIC;

        // License
        MediaFile licenseFile;
        string licensePhotoStatus;
        string expireDateLicense;

        // Socso
        MediaFile socsoFile;
        string socsoPhotoStatus;
        string expireDateSoso;

        // PSV
        MediaFile psvFile;
        string psvPhotoStatus;
        string expireDatePSV;

        /// <summary>
        /// Checks run in screen order and stop at the first failure. Entry failures show an alert
        /// and scroll to the field. Picker, photo and checkbox failures only show an alert.
        /// </summary>
        async void BtnRegister_Clicked(object sender, EventArgs e)
        {

            var NicknameReq = this.FindByName<Entry>("NickName");
            if (NicknameReq.Text == null || NicknameReq.Text == "" || string.IsNullOrWhiteSpace(NicknameReq.Text))
            {
                UniversalLib.PopAlert("Error", "Please Enter Your Nickname!", "Ok");
                await AnimateScroll(NicknameReq);
                return;
            }
            // This inner check always passes, because the check above has already returned on
            // null.
            if (NicknameReq.Text != null)
            {
                if (NicknameReq.Text.Length < 5)
                {
                    UniversalLib.PopAlert("Error", "Your Nickname Should be at least 5 characters! ", "Ok");
                    await AnimateScroll(NicknameReq);
                    return;
                }
            }


            var DriverName = this.FindByName<Entry>("driverName");
            if (DriverName.Text == null || DriverName.Text == "" || string.IsNullOrWhiteSpace(DriverName.Text))
            {
                UniversalLib.PopAlert("Error", "Please Enter Driver Name!", "Ok");
                await AnimateScroll(DriverName);
                return;
            }

            if(PhoneNoRegex(driverPhone1.Text) == false)
            {
                // Invalid
                UniversalLib.PopAlert("Error", "Invalid phone number format: 012-345-6789 or 01-2291 1234!", "Ok");
                await AnimateScroll(driverPhone1);
                return;
            }

            var DriverIC = this.FindByName<Entry>("driverIC");
            if (DriverIC.Text == null || DriverIC.Text == "" || string.IsNullOrWhiteSpace(DriverIC.Text))
            {
                UniversalLib.PopAlert("Error", "Please Enter Driver's IC!", "Ok");
                await AnimateScroll(DriverIC);
                return;
            }

            // The length check comes before parsing, so TryParse only ever sees exactly 12
            // characters. Twelve digits fit easily within a long, so a numeric entry can't
            // overflow.
            if (DriverIC.Text.Length != 12)
            {
                UniversalLib.PopAlert("Error", "Invalid IC Number!", "Ok");
                await AnimateScroll(DriverIC);
                return;
            }

            if(!long.TryParse(DriverIC.Text, out long NewValue))
            {
                UniversalLib.PopAlert("Error", "Invalid IC Number!", "Ok");
                await AnimateScroll(DriverIC);
                return;
            }

            var DriverEmail = this.FindByName<Entry>("driverEmail");
            if (DriverEmail.Text == null || DriverEmail.Text == "" || string.IsNullOrWhiteSpace(DriverEmail.Text))
            {
                UniversalLib.PopAlert("Error", "Please Enter Driver Email!", "Ok");
                await AnimateScroll(DriverEmail);
                return;
            }

            if(EmaillRedEx(driverEmail.Text) == false)
            {
                UniversalLib.PopAlert("Error", "Invalid email format: abc@example.com!", "Ok");
                await AnimateScroll(DriverEmail);
                return;
            }

            var DriverPassword = this.FindByName<Entry>("driverPassword");
            if (DriverPassword.Text == null || DriverPassword.Text == "" || string.IsNullOrWhiteSpace(DriverPassword.Text))
            {
                UniversalLib.PopAlert("Error", "Please Enter Driver Password! at least 8 characters", "Ok");
                await AnimateScroll(DriverPassword);
                return;
            }

            // Already non-null here, because the check above returned on null or blank input.
            if (DriverPassword.Text != null)
            {
                if (DriverPassword.Text.Length < 8)
                {
                    UniversalLib.PopAlert("Error", "Your Password Should be at Least 8 characters!", "Ok");
                    await AnimateScroll(DriverPassword);
                    return;
                }
            }

            var accNo = this.FindByName<Entry>("driverAccNumber");
            if (accNo.Text == null || accNo.Text == "" || string.IsNullOrWhiteSpace(accNo.Text))
            {
                UniversalLib.PopAlert("Error", "Please Enter Account Number!", "Ok");
                await AnimateScroll(accNo);
                return;
            }

            if (driverEmergencyContact.Text == null || driverEmergencyContact.Text == "" || string.IsNullOrWhiteSpace(driverEmergencyContact.Text))
            {
                UniversalLib.PopAlert("Error", "Please Enter Emergency Contact Number!", "Ok");
                await AnimateScroll(driverEmergencyContact);
                return;
            }

            // A SelectedIndex below zero means the picker has no selection. The Items lookups in
            // the registration call depend on this being at least zero.
            var accName = this.FindByName<Picker>("driverAccName");
            if (accName.SelectedIndex < 0)
            {
                UniversalLib.PopAlert("Error", "Please Choose Account Name!", "Ok");
                return;
            }

            var accType = this.FindByName<Picker>("driverAccType");
            if (accType.SelectedIndex < 0)
            {
                UniversalLib.PopAlert("Error", "Please Choose Account Type!", "Ok");
                return;
            }

            // image status
            if (iCFile == null)
            {
                UniversalLib.PopAlert("Error", "Please Take a Photo, or Upload Your IC Copy!", "Ok");
                return;
            }

            if (licenseFile == null)
            {
                UniversalLib.PopAlert("Error", "Please Take a Photo, or Upload Your IC Copy!", "Ok");
                return;
            }

            if (psvFile == null)
            {
                UniversalLib.PopAlert("Error", "Please Take a Photo, or Upload Your IC Copy!", "Ok");
                return;
            }

            if (socsoFile == null)
            {
                UniversalLib.PopAlert("Error", "Please Take a Photo, or Upload Your IC Copy!", "Ok");
                return;
            }

            // check checkbox state
            var cbState = CheckBoxAgreement.IsChecked;
            // The terms checkbox is checked last, just before the progress dialog opens.
            if (cbState == false)
            {
                UniversalLib.PopAlert("Error", "Please Accept the Terms and Condition!", "Ok");
                return;
            }

            // send the display for loading
            CrossProgressDialog.Current.Show("Registration", "Please Wait...");

            // insert data to postgresSQL
            UniversalLib uLib = new UniversalLib();

            // The arguments are positional, so their order must match DriverSignUP. Date of birth
            // is sent as "-" because this form has no field for it. Expiry dates are sent as
            // yyyy-MM-dd, whatever the dd/MM/yyyy display format; for example, day 5 of month 3
            // becomes "...-03-05". Phone 2 is optional, so null is sent as an empty string.
            var driverRegisInfo = await uLib.DriverSignUP(
                NickName.Text.ToString(),
                driverName.Text.ToString(),
                // date of birth
                "-",
                driverIC.Text.ToString(),
                pickSalutation.Items[pickSalutation.SelectedIndex].ToString(),
                driverPhone1.Text.ToString(),
                driverEmail.Text.ToString(),
                driverPassword.Text.ToString(),
                driverAccName.Items[driverAccName.SelectedIndex].ToString(),
                driverAccType.Items[driverAccType.SelectedIndex].ToString(),
                driverAccNumber.Text.ToString(),
                "0",
                "NRIC",
                driverIC.Text.ToString(),
                expireDateIC,
                dtLicenseExpiry.Date.ToString("yyyy-MM-dd"),
                dtPsvExpiry.Date.ToString("yyyy-MM-dd"),
                dtSocsoExpiry.Date.ToString("yyyy-MM-dd"),
                driverEmergencyContact.Text.ToString(),
                driverPhone2.Text ?? "" );

            // IC
            await uLib.DriverICAdd(driverIC.Text, driverRegisInfo.driverid, iCFile.GetStream(), expireDateIC);
            // License
            await uLib.DriverLicenseAdd(driverIC.Text, driverRegisInfo.driverid, licenseFile.GetStream(), dtLicenseExpiry.Date.ToString("yyyy-MM-dd"));
            // Commercial PSV
            await uLib.DriverDrivingPermitAdd(driverIC.Text, driverRegisInfo.driverid, psvFile.GetStream(), dtPsvExpiry.Date.ToString("yyyy-MM-dd"), "010"); // Driving Permit No
            // Socso
            await uLib.DriverSocsoAdd(driverIC.Text, driverRegisInfo.driverid, socsoFile.GetStream(), dtSocsoExpiry.Date.ToString("yyyy-MM-dd"));

            // close progress dialog
            CrossProgressDialog.Current.Dismiss();

            // A non-null driverid is the only sign of success. Otherwise the user stays on this
            // page after the dialog closes.
            if (driverRegisInfo.driverid != null) // meaning sucessfull
            {
                this.DisplayAlert("Registration Successful", "Your registration is complete. please wait for admin approval", "OK");
                var page = new LandingSignInSignUpPage();
                Application.Current.MainPage = new NavigationPage(page);
            }
        }

        /// <summary>
        /// The close button opens the registration options as a popup over this page instead of
        /// navigating away.
        /// </summary>
        async void OnCloseButtonClicked(object sender, EventArgs e)
        {
            var pageName = new RegistrationOptions();
            await Navigation.PushPopupAsync(pageName);
        }

        /// <summary>
        /// The terms page opens modally on the app's main page navigation.
        /// </summary>
        void LabelTermsCondition(object sender, EventArgs e)
        {
            var pageName = new TCandPriPolicyPage();

            App.Current.MainPage.Navigation.PushModalAsync(pageName);
        }

        // Event changes
        // drivers - Name
        void DriverName_TextChanged(object sender, TextChangedEventArgs e)
        {
            // This rejects a name that parses whole as an int. For example, typing "5" into an
            // empty field fires this, "5" parses, and the last character is removed, leaving "".
            // Mixed text such as "A5" does not parse and is kept.
            var text = e.NewTextValue;
            int NewValue;

            bool isEmpty = string.IsNullOrEmpty(text) ? true : false;

            if (isEmpty == false)
            {
                if (!int.TryParse(text, out NewValue))
                {
                    var CurrentVal = e.NewTextValue;
                    ((Entry)sender).Text = CurrentVal;
                    return;
                }

                // remove the character
                ((Entry)sender).Text = text.Remove(text.Length - 1);
            }
        }

        // drivers - Phone 1
        void driverPhone1_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Each of these numeric fields passes its own text through ValidatedIntiger, and the
            // result is written back.
            driverPhone1.Text = ValidatedIntiger(driverPhone1.Text, driverPhone1);
        }

        // drivers - Phone 2
        void driverPhone2_TextChanged(object sender, TextChangedEventArgs e)
        {
            driverPhone2.Text = ValidatedIntiger(driverPhone2.Text, driverPhone2);
        }

        // drivers - IC
        void DriverIC_TextChanged(object sender, TextChangedEventArgs e)
        {
            // driver ic

            var text = e.NewTextValue;
            // This uses a long instead of an int because a 12-digit IC number is too large for an
            // int.
            long NewValue;

            bool isEmpty = string.IsNullOrEmpty(text) ? true : false;

            if (isEmpty == false)
            {
                // If the text goes past 12 characters, the previous value is restored, so the
                // field never holds more than 12. Setting Text raises TextChanged again with the
                // restored value.
                if (text.Length > 12)
                {
                    driverIC.Text = e.OldTextValue;
                    return;
                }

                // Text that is all digits is accepted unchanged. Anything else loses its last
                // typed character. The resulting Text change fires this handler again.
                if (long.TryParse(text, out NewValue))
                {
                    return;
                }
                // remove the character
                ((Entry)sender).Text = text.Remove(text.Length - 1);
                return;
            }
        }

        // driveres - Account Number
        void driverAccNumber_TextChanged(object sender, TextChangedEventArgs e)
        {
            driverAccNumber.Text = ValidatedIntiger(driverAccNumber.Text, driverAccNumber);
        }

        // driveres - Emergency Contact Number
        void driverEmergencyContact_TextChanged(object sender, TextChangedEventArgs e)
        {
            driverEmergencyContact.Text = ValidatedIntiger(driverEmergencyContact.Text, driverEmergencyContact);
        }

        // event on IC Photo
        public void icPhoto_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Item 0 opens the camera and item 1 browses for a file. The same pattern is used for
            // the licence, SOCSO and PSV pickers.
            var getSelected = (Picker)sender;
            int selectedIndex = getSelected.SelectedIndex;

            // Resetting SelectedIndex to -1 below fires this event again. This guard makes that
            // second call do nothing.
            if (selectedIndex != -1)
            {
                if (selectedIndex == 0)
                {
                    Debug.WriteLine("Selected IC Check Box: " + getSelected.Items[selectedIndex]);
                    TakeDriverPhoto();
                }

                if (selectedIndex == 1)
                {
                    Debug.WriteLine("Selected File Check Box: " + getSelected.Items[selectedIndex]);
                    BrowseDriverPhoto();
                }
                // Clearing the selection lets the user pick the same option again later. Without
                // it, choosing the same item twice would raise no event.
                getSelected.SelectedIndex = -1;
            }
        }

        // event on License Photo
        public void licensePhoto_SelectedIndexChanged(object sender, EventArgs e)
        {
            var getSelected = (Picker)sender;
            int selectedIndex = getSelected.SelectedIndex;

            if (selectedIndex != -1)
            {
                if (selectedIndex == 0)
                {
                    Debug.WriteLine("Selected Picker Check Box: " + getSelected.Items[selectedIndex]);
                    TakeLicensePhoto();
                }

                if (selectedIndex == 1)
                {
                    Debug.WriteLine("Selected Picker Check Box: " + getSelected.Items[selectedIndex]);
                    BrowseLicensePhoto();
                }

                // This reset works the same way as for the IC picker, so the same option can be
                // chosen again.
                getSelected.SelectedIndex = -1;
            }
        }

        // event on socsoPhoto
        public void socsoPhoto_SelectedIndexChanged(object sender, EventArgs e)
        {
            var getSelected = (Picker)sender;
            int selectedIndex = getSelected.SelectedIndex;

            if (selectedIndex != -1)
            {
                if (selectedIndex == 0)
                {
                    Debug.WriteLine("Selected Picker Check Box: " + getSelected.Items[selectedIndex]);
                    TakeSocsoPhoto();
                }

                if (selectedIndex == 1)
                {
                    Debug.WriteLine("Selected Picker Check Box: " + getSelected.Items[selectedIndex]);
                    BrowseSocsoPhoto();
                }

                // This reset works the same way as for the IC picker, so the same option can be
                // chosen again.
                getSelected.SelectedIndex = -1;
            }
        }

        // event on PSV photo
        public void psvPhoto_SelectedIndexChanged(object sender, EventArgs e)
        {
            var getSelected = (Picker)sender;
            int selectedIndex = getSelected.SelectedIndex;

            if (selectedIndex != -1)
            {
                if (selectedIndex == 0)
                {
                    Debug.WriteLine("Selected Picker Check Box: " + getSelected.Items[selectedIndex]);
                    TakePsvPhoto();
                }

                if (selectedIndex == 1)
                {
                    Debug.WriteLine("Selected Picker Check Box: " + getSelected.Items[selectedIndex]);
                    BrowsePsvPhoto();
                }

                // This reset works the same way as for the IC picker, so the same option can be
                // chosen again.
                getSelected.SelectedIndex = -1;
            }
        }

        // Event on Nickname of driver
        void NickName_TextChanged(object sender, TextChangedEventArgs e)
        {
            // A leading space is removed. Setting Text fires this handler again, so several
            // leading spaces are removed one per pass. Spaces inside or after the text are kept.
            var text = e.NewTextValue;

            bool isEmpty = string.IsNullOrEmpty(text) ? true : false;

            // if first letter then remove it
            if (isEmpty == false)
            {
                try
                {
                    // Substring(0, 1) is safe here, because empty text never reaches this line.
                    if (text.Substring(0, 1) == " ")
                    {
                        ((Entry)sender).Text = text.Remove(0, 1);
                        return;
                    }
                }
                catch { }
            }
        }
        /// <summary>
        /// This is a tap handler for the driver's own photo. It uses the same camera path as item 0
        /// of the IC picker.
        /// </summary>
        void OnClickOpenCamera(object sender, EventArgs e)
        {
            TakeDriverPhoto();
        }
        void DriverPickedPhoto(object sender, EventArgs e)
        {
            BrowseDriverPhoto();
        }
    }
}
