/*
 * Suggests places while the user types into an entry, using the country of the device's current
 * position to scope each search. The constructor binds a FromPageViewModel to the place picker,
 * creates the maps service and an empty Results collection, and starts a location fetch. Each text
 * change of three or more characters runs GetResults, which replaces or clears Results, and then
 * binds the list to it. Any failure in locating, geocoding or searching ends in the same GPS
 * alert.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using BelviZa.Models;
using BelviZa.Services;
using BelviZa.ViewModels.Maps;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelviZa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FromPage : ContentPage
    {
        private ObservableCollection<GooglePlaceAutoCompletePrediction> results;

        private IGoogleMapsApiService googleApiService;

        private Location currentLocation;
        
        public ObservableCollection<GooglePlaceAutoCompletePrediction> Results
        {
            get => this.results;
            set
            {
                // Assigning the same collection again raises no change notification.
                if (object.Equals(this.results, value)) return;
                this.results = value;
                this.OnPropertyChanged(nameof(this.Results));
            }
        }

        public FromPage(IPlacePicker placePicker)
        {
            InitializeComponent();
            this.BindingContext = new FromPageViewModel(placePicker);
            googleApiService = new GoogleMapsApiService();
            Results = new ObservableCollection<GooglePlaceAutoCompletePrediction>();
            // The fetch is not awaited, so currentLocation can still be null at the first search;
            // GetResults then falls back to the last known location.
            LoadLocation();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            FromEntry.Focus();
        }
        private async Task LoadLocation()
        {
            currentLocation = await Geolocation.GetLocationAsync(new GeolocationRequest
            {
                DesiredAccuracy = GeolocationAccuracy.Best,
                Timeout = TimeSpan.FromSeconds(5)
            });
        }

        private async void FromEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Shorter text leaves the previous suggestions shown unchanged.
            if (FromEntry.Text.Length >= 3)
            {
                // The list is detached before the search and reattached after it because
                // GetResults may swap Results for a new collection instance.
                LstPickup.ItemsSource = null;
                string input = FromEntry.Text.Trim();
                await GetResults(input);
                LstPickup.ItemsSource = Results;
                LstPickup.IsVisible = true;
            }
        }

        private async Task GetResults(string inputText)
        {
            try
            {
                if (currentLocation == null)
                {
                    currentLocation = await Geolocation.GetLastKnownLocationAsync();
                }
                // An empty placemark list makes currentPlace null, and the CountryCode access then
                // throws into the catch, which shows the location alert.
                var currentPlace = (await Geocoding.GetPlacemarksAsync(currentLocation)).FirstOrDefault();
                // The placemark's country code is lowercased before it is sent, so "US" goes out
                // as "us".
                var allPlaces = await googleApiService.GetPlaces(inputText, currentPlace.CountryCode.ToLower());
                // An answer for text that has changed since is dropped; the newer search fills the list.
                if (inputText != FromEntry.Text?.Trim()) return;
                var places = allPlaces.AutoCompletePlaces;
                if (places != null && places.Any())
                {
                    Results = new ObservableCollection<GooglePlaceAutoCompletePrediction>(places);
                }
                else
                {
                    // Clearing keeps the existing instance, so the list bound after the search
                    // simply shows no items.
                    this.Results.Clear();
                }

            }
            catch (System.Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.Message);
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("GPS Or Location Denied!", "Please turn on GPS & try again.", "Thanks");
            }
        }

    }
}
