/*
 * Sends a password-reset email from a modal page and moves the user on to the reset page. The
 * constructor binds a ForgotPasswordViewModel, and the send button handler reads the entered email
 * back from it. That handler passes the view model to DriverHelper, closes this modal and, on
 * success, opens PasswordResetPage.
 */
using System;
using BelviZa.Helpers.NorlelorRelated;
using BelviZa.Helpers.NorlelorRelated.ApiModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;

namespace BelviZa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PassRecoveryPage : ContentPage

    {
        DriverHelper driverHelper;

        public PassRecoveryPage()
        {

            InitializeComponent();
            driverHelper = new DriverHelper();
            // RecoveryEmailBtn casts BindingContext back to ForgotPasswordViewModel, so it must
            // stay that type.
            this.BindingContext = new ForgotPasswordViewModel();
        }


        async void RecoveryEmailBtn(object sender, System.EventArgs e)
        {

            var viewmodel = (ForgotPasswordViewModel)base.BindingContext;
            // Disabled to block repeat taps; re-enabled only when the email is empty or the result
            // is null.
            BtnRecoveryEmail.IsEnabled = false;
            if (string.IsNullOrEmpty(viewmodel.UserEmail))
            {
                BtnRecoveryEmail.IsEnabled = true;
                await DisplayAlert("Error", "Please Enter Email ID.", "OK");
                Email.Focus();
                return;

            }
            UserDialogs.Instance.ShowLoading("Just a moment...");
            var httpResult = await driverHelper.SendEmailForPasswordReset(viewmodel);

            if (httpResult != null)
            {

                // Only the exact, case-sensitive status "Success" counts as sent.
                if (httpResult.HttpStatus.Equals("Success"))
                {
                    UserDialogs.Instance.HideLoading();
                    await DisplayAlert("Reset Code Sent!", "Please check your email for the reset code", "OK");
                    // This modal is popped first, then the reset page is pushed through the main
                    // page's navigation.
                    await Navigation.PopModalAsync();
                    await Application.Current.MainPage.Navigation.PushModalAsync(new PasswordResetPage());
                }
                else
                {


                    UserDialogs.Instance.HideLoading();
                    // A null message is shown as an empty alert body.
                    await DisplayAlert(httpResult.HttpStatus, httpResult.HttpMessage ?? "", "OK");
                    await Navigation.PopModalAsync();


                }

            }
            else
            {
                // A null result shows no alert; the button is re-enabled so the user can retry.
                UserDialogs.Instance.HideLoading();
                BtnRecoveryEmail.IsEnabled = true;

            }


        }

        async void btnGoBack(object sender, System.EventArgs e)
        {

            await Navigation.PopModalAsync();
        }


        /// <summary>
        /// Opens the reset page without sending an email.
        /// </summary>
        private async void BtnResetPassword_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
            await Application.Current.MainPage.Navigation.PushModalAsync(new PasswordResetPage());
        }
    }
}
