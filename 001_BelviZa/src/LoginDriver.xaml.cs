/*
 * Drives the driver sign-in screen. A login tap first checks connectivity, then requires a
 * non-empty email and password, trims them into a LoginViewModel and passes it to the DriverHelper
 * for verification, opening the tabbed page modally on success. While a login runs, the button is
 * disabled and the activity indicator spins, and every path past the connectivity check restores
 * both. Separate taps open password recovery, or request location and camera permissions before
 * opening sign-up inside a navigation page.
 */
using BelviZa.Helpers.NorlelorRelated;
using BelviZa.Helpers.NorlelorRelated.ApiModel;
using System;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelviZa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginDriver : ContentPage
    {
        /// <summary>
        /// Created once in the constructor and reused for every login attempt on this page.
        /// </summary>
        BelviZa.Helpers.NorlelorRelated.DriverHelper driverHelper;

        public LoginDriver()
        {
            InitializeComponent();
            driverHelper = new BelviZa.Helpers.NorlelorRelated.DriverHelper();
        }

        async void OnCloseButtonClicked(object sender, EventArgs args)
        {
            await Navigation.PopModalAsync();
        }

        /**************** Login  part  start ********************/
        async void LoginButton(object sender, EventArgs args)
        {
            // Runs before the button is disabled and the indicator started, so returning here
            // leaves both untouched.
            if (!NorlelorGlobalClass.IsInternetOn())
            {
                await DisplayAlert("NO Internet!", "You have NO Internet conneciton! Please check your network conneciton.", "Thank you");
                return;
            }
            btnLogin.IsEnabled = false;
            actInd.IsRunning = true;
            // The emptiness checks use the raw text and trimming happens only when the model is
            // built, so whitespace-only input passes both checks.
            if (string.IsNullOrEmpty(DriverEmail.Text))
            {
                btnLogin.IsEnabled = true;
                await DisplayAlert("Error", "Please Enter Email ID.", "OK");
                DriverEmail.Focus();
                actInd.IsRunning=false;
                return;
            }

            if (string.IsNullOrEmpty(DriverPass.Text))
            {
                btnLogin.IsEnabled = true;
                await DisplayAlert("Error", "Please Enter Password.", "OK");
                DriverPass.Focus();
                actInd.IsRunning = false;
                return;
            }
            var login = new LoginViewModel
            {
                Email = DriverEmail.Text.Trim(),
                Password = DriverPass.Text.Trim()
            };
            // On success the tab page is pushed first and the indicator is stopped after the push
            // completes; either branch then falls through to the shared reset below.
            if (await driverHelper.DriverVerificationAsync(login))
            {
                await Navigation.PushModalAsync(new TabControlCustomSamplePage());
                actInd.IsRunning = false;
            }
            else
            {
                await DisplayAlert("ERROR!", "Login Failed! Please retry", "OK");
            }
            actInd.IsRunning = false;
            btnLogin.IsEnabled = true;
        }
        /**************** Login  part - End ********************/

        private async void ForgotPassTap(object sender, EventArgs e)
        {
            // The whole page is disabled so repeated taps cannot push a second recovery page while
            // this push is in progress.
            this.IsEnabled= false; ;
            await Navigation.PushModalAsync(new PassRecoveryPage());
            this.IsEnabled = true; ;

        }

        private async void RegisterTap(object sender, EventArgs e)
        {
            this.IsEnabled = false; ;
            // A request is made only when the permission is not yet granted; its result replaces
            // the status only if the returned dictionary holds a location entry, otherwise the
            // checked status is kept.
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location);
            if (status != PermissionStatus.Granted)
            {
                if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Location))
                {
                    await DisplayAlert("Need location", "Gunna need that location", "OK");
                }

                var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Location);
                //Best practice to always check that the key exists
                if (results.ContainsKey(Permission.Location))
                    status = results[Permission.Location];
            }

            // A denied location only shows an alert and the flow continues to the camera check; an
            // Unknown status skips the alert.
            if (status == PermissionStatus.Granted)
            {
            }
            else if (status != PermissionStatus.Unknown)
            {
                await DisplayAlert("Location Denied", "C'mon man! Turn on the freaking Location!", "OK");
            }

            var camStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
            if (camStatus != PermissionStatus.Granted)
            {
                if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Camera))
                {
                    await DisplayAlert("Need Camera", "Gunna need that Camera", "OK");
                }

                var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Camera);
                //Best practice to always check that the key exists
                if (results.ContainsKey(Permission.Camera))
                    camStatus = results[Permission.Camera];
            }

            // Unlike location, a camera status other than Granted or Unknown re-enables the page
            // and returns without opening sign-up.
            if (camStatus == PermissionStatus.Granted)
            {
            }
            else if (camStatus != PermissionStatus.Unknown)
            {
                await DisplayAlert("Camera Denied", "C'mon man! Turn on the freaking Camera!", "OK");
                this.IsEnabled = true;
                return;
            }

            // The page is re-enabled before the push, so it is interactive again by the time
            // sign-up is shown.
            this.IsEnabled = true; 
            await Navigation.PushModalAsync(new NavigationPage(new SignUpDriver()));
            this.IsEnabled = true; 

        }

    }
}
