/*
 * Modal page for resetting a password: the user enters an email, a new password, its confirmation
 * and a reset code, all bound through a ResetPasswordViewModel set as the binding context. On
 * submit the fields are checked in a fixed order and the first problem is reported, with focus
 * moved to its entry. A complete form is sent through DriverHelper; any non-null reply is shown
 * and the page closes, while a null reply leaves the page open for another try.
 */
using System;
using BelviZa.Helpers.NorlelorRelated;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;
using BelviZa.Helpers.NorlelorRelated.ApiModel;

namespace BelviZa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PasswordResetPage : ContentPage
    {
        DriverHelper driverHelper;
        public PasswordResetPage ()
		{
			InitializeComponent ();
            driverHelper = new DriverHelper();
            BindingContext = new ResetPasswordViewModel();
        }

        /// <summary>
        /// Closes the modal without sending anything.
        /// </summary>
        private async void btnGoBack(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }

        private async void BtnSubmit_Clicked(object sender, EventArgs e)
        {
            var passwordReset = (ResetPasswordViewModel)BindingContext;
            // Disabled up front so further taps can't start a second submission while alerts or
            // the request are pending; each early validation return turns it back on.
            btnSubmit.IsEnabled = false;
            if (string.IsNullOrEmpty(passwordReset.UserEmail))
            {
                btnSubmit.IsEnabled = true;
                await DisplayAlert("Error", "Please Enter Email ID.", "OK");
                Email.Focus();
                return;
            }
            if (string.IsNullOrEmpty(passwordReset.NewPassword))
            {
                btnSubmit.IsEnabled = true;
                await DisplayAlert("Error", "Please Enter New Password.", "OK");
                NewPassword.Focus();
                return;
            }
            if (string.IsNullOrEmpty(passwordReset.ReEnterNewPassword))
            {
                btnSubmit.IsEnabled = true;
                await DisplayAlert("Error", "Please Enter Reconfirm Password.", "OK");
                ConfirmPassword.Focus();
                return;
            }

            // Case-sensitive comparison, reached only once both password fields are known to be
            // non-empty.
            if (passwordReset.NewPassword != passwordReset.ReEnterNewPassword)
            {
                btnSubmit.IsEnabled = true;
                await DisplayAlert("Password Mismatch!", "New password & reconfirm did not match! Please try again", "Thanks");
                NewPassword.Focus();
                return;
            }
            if (string.IsNullOrEmpty(passwordReset.TemporaryAccessCode))
            {
                btnSubmit.IsEnabled = true;
                await DisplayAlert("Error", "Please Enter reset code which was sent to your email.", "OK");
                ResetCode.Focus();
                return;
            }
            // The loading overlay goes up before the await, and every branch below hides it.
            UserDialogs.Instance.ShowLoading("Just a moment...");
            GenericHttpStatusViewModel resetRequest = await driverHelper.SendDataForPasswordReset(passwordReset);
            if (resetRequest !=null)
            {
                // Only the exact text "Success" counts as done; any other status, even one
                // differing only in case, goes to the else branch.
                if (resetRequest.HttpStatus.Equals("Success"))
                {
                    UserDialogs.Instance.HideLoading();
                    await DisplayAlert("Reset Done!", "Password reset done! Please try login", "Thanks!");
                    await Navigation.PopModalAsync();
                }
                else
                {
                    UserDialogs.Instance.HideLoading();
                    // The status becomes the alert title, and a null message is shown as an empty
                    // body; the page closes after this alert as well.
                    await DisplayAlert(resetRequest.HttpStatus, resetRequest.HttpMessage == null ? "":resetRequest.HttpMessage, "OK");
                    await Navigation.PopModalAsync();
                }
            }
            else
            {
               // A null reply gets no alert; the overlay is hidden and the button re-enabled so
               // the user can submit again.
               UserDialogs.Instance.HideLoading();
               btnSubmit.IsEnabled = true;
            }


        }


    }
}
