/*
 * Shows a terms page, compiled from XAML, that a button handler closes by popping the top page off
 * the modal navigation stack.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace BelviZa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TermsCondition : ContentPage
    {
        public TermsCondition()
        {
            InitializeComponent();
            // Bindings in the XAML resolve against this page itself.
            BindingContext = this;
        }
        private async void btnGoBack(object sender, EventArgs e)
        {
            // Only works if this page was pushed modally.
            await Navigation.PopModalAsync();
        }
    }
}
