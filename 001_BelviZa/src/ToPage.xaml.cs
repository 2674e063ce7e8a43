/*
 * Runs a destination search: once at least three characters are typed, it asks
 * GoogleMapsApiService for place predictions limited to the device's country and shows them in
 * LstDestination. The constructor starts a location lookup, and each search reuses that result. If
 * the lookup hasn't finished, the search falls back to the last known location. Each search either
 * replaces or clears Results, and the list is bound to it once the query returns. Any exception
 * during a search ends in a GPS alert.
 */
using BelviZa.Models;
using BelviZa.Services;
using BelviZa.ViewModels.Maps;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelviZa
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ToPage : ContentPage
    {
        /// <summary>
        /// Change notification fires only when a different collection is assigned, so bindings
        /// refresh once per replaced result set.
        /// </summary>
        public ObservableCollection<GooglePlaceAutoCompletePrediction> Results { get => results; set {
                if (Equals(results, value)) return;
                results = value;
                OnPropertyChanged(nameof(Results));
            } }

        private IGoogleMapsApiService googleApiService;
        Location currentLocation;
        private ObservableCollection<GooglePlaceAutoCompletePrediction> results;

        #region Constructor
        public ToPage(IPlacePicker placePicker)
		{
			InitializeComponent();
            BindingContext = new ToPageViewModel(placePicker);
            googleApiService = new GoogleMapsApiService();
            Results = new ObservableCollection<GooglePlaceAutoCompletePrediction>();

            // This is not awaited, so a search can start before currentLocation is set; GetResults
            // then uses the last known location.
            LoadLocation();

        }
        #endregion

        #region To Focus When Page Appears
        protected override void OnAppearing()
        {
            base.OnAppearing();
            ToEntry.Focus();
        }
        #endregion

        #region To Load Current Location
        private async Task LoadLocation()
        {
            // This asks for high accuracy with a five-second timeout.
            var request = new GeolocationRequest(GeolocationAccuracy.High, TimeSpan.FromSeconds(5));
            currentLocation = await Geolocation.GetLocationAsync(request);
        }
        #endregion

        #region On Text Change Seach Place Function
        async void ToEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Text shorter than three characters, such as "Ro", sends no request and leaves the
            // current list unchanged.
            if (ToEntry.Text.Length >= 3)
            {
                // The list is detached during the request and reassigned afterwards, because
                // GetResults may swap Results for a new collection.
                LstDestination.ItemsSource = null;
                var input = ToEntry.Text.Trim();
                await GetResults(input);
                LstDestination.ItemsSource = Results;
                LstDestination.IsVisible = true;
            }
        }
        #endregion

        #region Get Result From Google Api According To Current Country
        async Task GetResults(string inputText)
        {
            try
            {
                if (currentLocation == null)
                    currentLocation = await Geolocation.GetLastKnownLocationAsync();

                // The first placemark's country code, lowercased (for example "IT" becomes "it"),
                // restricts the autocomplete search.
                var placemarks = await Geocoding.GetPlacemarksAsync(currentLocation);

                var placemark = placemarks.FirstOrDefault();

                var places = await googleApiService.GetPlaces(inputText, placemark.CountryCode.ToLower());
                // An answer for text that has changed since is dropped; the newer search fills the list.
                if (inputText != ToEntry.Text?.Trim()) return;
                // Only a non-empty List replaces Results; any other answer clears the existing
                // collection so the list shows nothing.
                if (places.AutoCompletePlaces is List<GooglePlaceAutoCompletePrediction> data && data.Any())
                {
                    Results = new ObservableCollection<GooglePlaceAutoCompletePrediction>(data);
                    return;
                }
                Results.Clear();
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("GPS Or Location Denied!", "Please turn on GPS & try again.", "Thanks");

            }
        }
        #endregion
    }
}
