/*
 * Code-behind for a page that builds its XAML-defined view and closes itself when its back handler
 * runs.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelviZa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HelpCenterPage : ContentPage
    {
        public HelpCenterPage()
        {
            InitializeComponent();
        }
        async void btnGoBack(object sender, EventArgs e)
        {
            // Removes the top page of the modal stack, so it assumes this page was pushed modally.
            await Navigation.PopModalAsync();
        }
    }
}
