/*
 * Xamarin.Forms page whose view is built from compiled XAML, with a back-button handler that
 * closes it by popping the modal stack.
 */
using BelviZa.Helpers.NorlelorRelated;
using BelviZa.Helpers.NorlelorRelated.ApiModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelviZa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyWalletDetailsPage : ContentPage
    {
        DriverHelper driverHelper;
        /// <summary>
        /// Starts as an empty list rather than null, as does the wallet info model below.
        /// </summary>
        List<DriverWalletTransactionViewModel> myWalletData = new List<DriverWalletTransactionViewModel>();
        DriverWalletInfoViewModel driverWalletInfoViewModel = new DriverWalletInfoViewModel();
        
        public MyWalletDetailsPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This is async void because XAML event handlers must return void; it expects the page to
        /// have been pushed modally.
        /// </summary>
        async void btnGoBack(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }
    }
}
