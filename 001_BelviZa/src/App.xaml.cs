/*
 * Sets up the app's string resources, service address, first page and push notification handlers,
 * then on start subscribes this device to notification topics. The constructor stores the service
 * address globally before choosing the main page. GetMainPage picks the first page from internet
 * state and a stored token. OnStart subscribes to a platform topic and, when a subscriber id is
 * stored, to that driver's own topic.
 */
using BelviZa.Helpers.NorlelorRelated;
using BelviZa.Resx;
using Plugin.FirebasePushNotification;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelviZa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();

            Resources["DefaultStringResources"] = new AppResources();
            // This is set before GetMainPage runs, so any page built there already has the service
            // address.
            NorlelorGlobalClass.API_BaseURL = AppSettingsManager.Settings["Service"];

            MainPage = GetMainPage();
            CrossFirebasePushNotification.Current.OnNotificationOpened += (s, p) =>
            {
                foreach (var data in p.Data)
                {
                }
            };
            CrossFirebasePushNotification.Current.OnNotificationAction += (s, p) =>
            {
                if (!string.IsNullOrEmpty(p.Identifier))
                {
                    foreach (var data in p.Data)
                    {
                    }
                }
            };
        }



        protected override void OnStart()
        {
            // Handle when your app starts
            base.OnStart();
            if (!NorlelorGlobalClass.IsInternetOn())
            {
                // While offline, no topic subscription is made during this start.
                MainPage.DisplayAlert("NO Internet!", "You have NO Internet conneciton! Please check your network conneciton.", "Thank you");
            }
            else
            {
                // The topic is the lowercased platform name, so "Android" becomes "android".
                CrossFirebasePushNotification.Current.Subscribe(Device.RuntimePlatform.ToLower());
                // The key check avoids a missing-key lookup, and the empty check stops a bare
                // "driver_" topic.
                if (Current.Properties.ContainsKey("subscriber_id") && !string.IsNullOrEmpty(Current.Properties["subscriber_id"].ToString()))
                {
                    var driverTopics = CrossFirebasePushNotification.Current.SubscribedTopics.Where(s => s.StartsWith("driver_"));
                    // Topics of a driver who signed in before are dropped, so only the stored id's
                    // driver gets notifications on this device.
                    CrossFirebasePushNotification.Current.Unsubscribe(driverTopics.ToArray());
                    CrossFirebasePushNotification.Current.Subscribe("driver_" + Current.Properties["subscriber_id"]);
                }
            }
        }

        /// <summary>
        /// The tab page opens only with internet and a stored, non-empty Token. Offline, even a
        /// signed-in driver gets the login page.
        /// </summary>
        public static Page GetMainPage()
        {
            if (NorlelorGlobalClass.IsInternetOn())
            {
                if (Current.Properties.ContainsKey("Token") && !string.IsNullOrEmpty(Current.Properties["Token"].ToString()))
                    return new NavigationPage(new TabControlCustomSamplePage());
                else
                    return new NavigationPage(new LoginDriver());
            }

            return new NavigationPage(new LoginDriver());
        }
    }
}
