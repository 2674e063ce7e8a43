/*
 * Drives a place-search screen. Setting InputText to a non-empty value runs LoadResultsCommand,
 * which finds the device's country from its location, asks the maps service for autocomplete
 * predictions and fills Results. Setting PlaceSelected to a non-null prediction runs
 * SelectItemCommand, which fetches that place's details and passes a Place to the subclass through
 * OnSelectedItem. Both setters call Execute without a null check, so the constructor creates the
 * commands first and then starts an unawaited location lookup. Any failure to get a location,
 * geocode it or run the search ends in the same alert.
 */
using BelviZa.Models;
using BelviZa.Services;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelviZa.ViewModels.Maps
{
    public abstract class BasePlaceSearchViewModel : INotifyPropertyChanged
    {
        IGoogleMapsApiService googleApiService;

        public event PropertyChangedEventHandler PropertyChanged;

        private ICommand _loadResultsCommand;
        public ICommand LoadResultsCommand
        {
            get { return _loadResultsCommand; }
            set
            {
                if (object.Equals(_loadResultsCommand, value)) return;
                _loadResultsCommand = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(LoadResultsCommand)));
            }
        }

        private ICommand _selectItemCommand;
        public ICommand SelectItemCommand
        {
            get { return _selectItemCommand; }
            set
            {
                if (object.Equals(_selectItemCommand, value)) return;
                _selectItemCommand = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SelectItemCommand)));
            }
        }

        private ObservableCollection<GooglePlaceAutoCompletePrediction> _results;
        public ObservableCollection<GooglePlaceAutoCompletePrediction> Results
        {
            get { return _results; }
            set
            {
                if (object.Equals(_results, value)) return;
                _results = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Results)));
            }
        }

        private GooglePlaceAutoCompletePrediction _placeSelected;
        public GooglePlaceAutoCompletePrediction PlaceSelected
        {
            get => _placeSelected;
            set
            {
                if (object.Equals(_placeSelected, value)) return;
                _placeSelected = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(PlaceSelected)));
                // A null selection is stored and announced, but no command runs and no details are
                // fetched.
                if (_placeSelected != null)
                    SelectItemCommand.Execute(_placeSelected);
            }
        }


        private string _inputText;

        public string InputText
        {
            get { return _inputText; }
            set
            {
                if (string.Equals(_inputText, value, StringComparison.Ordinal)) return;
                _inputText = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(InputText)));
                // Null or empty text runs no search, so Results keeps whatever the last search put
                // there.
                if (!string.IsNullOrEmpty(_inputText))
                    LoadResultsCommand.Execute(_inputText);
            }
        }
        private Location currentLocation;
        public BasePlaceSearchViewModel()
        {
            googleApiService = new GoogleMapsApiService();
            Results = new ObservableCollection<GooglePlaceAutoCompletePrediction>();
            LoadResultsCommand = new Command<string>(async p => await GetResults(p));
            SelectItemCommand = new Command<GooglePlaceAutoCompletePrediction>(async p => await SelectItem(p));
            // Not awaited: the constructor returns at once, and currentLocation stays null until
            // this request completes.
            LoadLocation();
        }

        /// <summary>
        /// Receives a Place built from the prediction's main text and from the fetched details'
        /// address and coordinates.
        /// </summary>
        protected abstract void OnSelectedItem(Place place);

        private async Task LoadLocation()
        {
            var location = await Geolocation.GetLocationAsync(new GeolocationRequest
            {
                DesiredAccuracy = GeolocationAccuracy.High,
                Timeout = TimeSpan.FromSeconds(5)
            });

            currentLocation = location;
        }

        /// <summary>
        /// When no details come back for the prediction's PlaceId, the user sees an alert and
        /// OnSelectedItem is not called.
        /// </summary>
        private async Task SelectItem(GooglePlaceAutoCompletePrediction prediction)
        {
            var place = await googleApiService.GetPlaceDetails(prediction.PlaceId);
            if (place != null)
            {
                OnSelectedItem(new Place
                {
                    Name = prediction.StructuredFormatting.MainText,
                    Address = place.FormattedAddress,
                    Latitude = place.Latitude,
                    Longitude = place.Longitude
                });

            }
            else
            {
                await Application.Current.MainPage.DisplayAlert(":(", "No route found", "Ok");
            }
        }

        private async Task GetResults(string inputText)
        {
            try
            {
                // Falls back to the last cached fix while the constructor's lookup is still
                // pending. This fallback can itself be null, which leads to the alert in the catch
                // block.
                if (currentLocation == null)
                {
                    currentLocation = await Geolocation.GetLastKnownLocationAsync();
                }

                // Only the first placemark is used. Its country code is lowercased, for example
                // "ES" becomes "es", and passed to GetPlaces with the typed text.
                var placeMark = (await Geocoding.GetPlacemarksAsync(currentLocation)).FirstOrDefault();

                var places = await googleApiService.GetPlaces(inputText, placeMark.CountryCode.ToLower());
                // An answer for text that has changed since is dropped; the newer search fills Results.
                if (inputText != InputText) return;

                var predictions = places.AutoCompletePlaces;
                // A non-empty list replaces the collection and raises PropertyChanged for Results.
                // A null or empty list clears the existing collection in place, so bindings see a
                // collection change instead.
                if (predictions != null && predictions.Any())
                    Results = new ObservableCollection<GooglePlaceAutoCompletePrediction>(predictions);

                else
                    Results.Clear();
            }
            catch (Exception ex)
            {
                // Unable to get location
                await Application.Current.MainPage.DisplayAlert("GPS Or Location Denied!", "Please turn on GPS & try again.", "Thanks");
                return;
            }
        }

        /// <summary>
        /// Protected so that subclasses can raise notifications for their own properties.
        /// </summary>
        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            PropertyChanged?.Invoke(this, eventArgs);
        }
    }
}
