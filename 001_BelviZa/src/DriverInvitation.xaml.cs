using System;
using UXDivers.Grial;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelviZa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ShareApp : ContentPage
    {
        public ShareApp()
        {
            InitializeComponent();
            this.BindingContext = new ChatMainViewModel();
        }
        /// <summary>
        /// Back icon's Tapped handler; renaming it requires changing Tapped in ShareApp.xaml.
        /// </summary>
        async void btnGoBack(System.Object sender, System.EventArgs e)
        {
            // Assumes this page was opened with PushModalAsync.
            await Navigation.PopModalAsync();
        }
    }
}
