/*
 * Shows the driver's wallet balance and transaction history. The constructor starts two async-void
 * loads that run without being awaited: one fills the balance label, the other fills the list.
 * Pull-to-refresh re-runs only the list load. Tapping a row opens a details page modally, and the
 * withdraw, transfer and terms buttons show the same placeholder alert.
 */
using BelviZa.Helpers.NorlelorRelated;
using BelviZa.Helpers.NorlelorRelated.ApiModel;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelviZa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyWalletPage : ContentPage
    {
        DriverHelper driverHelper;
        
        List<DriverWalletTransactionViewModel> myWalletData = new List<DriverWalletTransactionViewModel>();
        DriverWalletInfoViewModel driverWalletInfoViewModel = new DriverWalletInfoViewModel();

        public MyWalletPage()
        {
            InitializeComponent();
            driverHelper = new DriverHelper();
            // The label stays blank until GetLatestBalance finishes, because the constructor does
            // not wait for it.
            LatestWalletBalance.Text = "";
            GetLatestBalance();
            GetWalletTrxRecordsDataAsync();
            // GetWalletTrxRecordsDataAsync stops the spinner once the fetch has come back.
            ListMyWallet.RefreshCommand = new Command(() =>
            {
                GetWalletTrxRecordsDataAsync();
            });
        }
        private async void GetLatestBalance()
        {
            driverWalletInfoViewModel = await driverHelper.GetLatestBalanceData();
            if (driverWalletInfoViewModel != null)
            {
                // The "0.00" format always shows two decimals, so 12.5 becomes "12.50"; a null
                // result falls through to "0.0" instead.
                LatestWalletBalance.Text = driverWalletInfoViewModel.Balance.ToString("0.00");
            }
            else
            {
                LatestWalletBalance.Text = "0.0";
            }
        }

        private async void GetWalletTrxRecordsDataAsync()
        {
            myWalletData = await driverHelper.GetTrxRecordsAsync();
            // The spinner is cleared before the null check, so a null result still stops the
            // refresh and leaves the old rows on screen.
            ListMyWallet.IsRefreshing = false;
            if (myWalletData != null)
            {
                // Setting a bindable property to the value it already holds raises no change, so
                // clearing it first makes the list rebind even when the same list instance comes
                // back.
                ListMyWallet.ItemsSource = null;
                ListMyWallet.ItemsSource = myWalletData;
            }
        }

        private async void btnGoBack(object sender, EventArgs e)
        {
            // Pops the top modal page, so this page must have been opened with PushModalAsync.
            await Navigation.PopModalAsync();
        }

        private async void ListMyWallet_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null) return;
            // Cleared so the same row can be chosen again; that re-raises this handler with null.
            ListMyWallet.SelectedItem = null;
            await Navigation.PushModalAsync(new MyWalletDetailsPage());
        }

        private async void Withdraw_Clicked(object sender, EventArgs e)
        {
            await DisplayAlert("Coming Soon!", "This option will be available soon", "OK");
        }

        private async void Transfer_Clicked(object sender, EventArgs e)
        {
            await DisplayAlert("Coming Soon!", "This option will be available soon", "OK");
        }

        private async void Terms_Clicked(object sender, EventArgs e)
        {
            await DisplayAlert("Coming Soon!", "This option will be available soon", "OK");
        }
    }
}
