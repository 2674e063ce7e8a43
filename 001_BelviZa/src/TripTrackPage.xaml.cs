/*
 * Shows a trip on a Google map and exposes three bindable commands for drawing and tracking it.
 * The constructor centres the map on the origin at a 250 m radius, creates the view model, and
 * sets CalculateCommand and UpdateCommand. Calculate replaces the map's route and pins with a
 * polyline built from a list of positions, then frames it. Update moves the first pin to each
 * reported position and follows it with the camera; once no pin is left, it clears the route and
 * runs CompleteCommand. All map changes are run on the main thread.
 */
using BelviZa.Models;
using BelviZa.ViewModels.Maps;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Essentials;
using System.Windows.Input;
using Xamarin.Forms.Xaml;
using System;

namespace BelviZa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TripTrackPage : ContentPage
    {
        /// <summary>
        /// Only _originPlace is read after construction, to centre the first map view.
        /// </summary>
        private Place _originPlace;
        private Place _destinationPlace;

        /// <summary>
        /// Backing store for CalculateCommand; the default is null.
        /// </summary>
        public static readonly BindableProperty CalculateCommandProperty =
                        BindableProperty.Create(
                                nameof(CalculateCommand),
                                typeof(ICommand),
                                typeof(TripTrackPage),
                                default(ICommand));

        public static readonly BindableProperty UpdateCommandProperty =
                        BindableProperty.Create(
                                nameof(UpdateCommand),
                                typeof(ICommand),
                                typeof(TripTrackPage),
                                default(ICommand));

        public static readonly BindableProperty CompleteCommandProperty =
                        BindableProperty.Create(
                                nameof(CompleteCommand),
                                typeof(ICommand),
                                typeof(TripTrackPage),
                                default(ICommand));

        public ICommand CalculateCommand
        {
            get { return (ICommand)GetValue(CalculateCommandProperty); }
            set
            {
                // Skips SetValue and the change notification when the same command instance is
                // assigned again.
                if (Equals(CalculateCommand, value))
                    return;

                SetValue(CalculateCommandProperty, value);
                OnPropertyChanged();
            }
        }

        public ICommand UpdateCommand
        {
            get { return (ICommand)GetValue(UpdateCommandProperty); }
            set
            {
                if (Equals(UpdateCommand, value))
                    return;

                SetValue(UpdateCommandProperty, value);
                OnPropertyChanged();
            }
        }

        public ICommand CompleteCommand
        {
            get { return (ICommand)GetValue(CompleteCommandProperty); }
            set
            {
                if (Equals(CompleteCommand, value))
                    return;

                SetValue(CompleteCommandProperty, value);
                OnPropertyChanged();
            }
        }

        public TripTrackPage(string bookingId, Place originPlace, Place destinationPlace)
        {
            _originPlace = originPlace;
            _destinationPlace = destinationPlace;
            InitializeComponent();
            BindingContext = new TrackTripViewModel(bookingId, originPlace, destinationPlace);
            // map is a XAML element, so this call has to come after InitializeComponent has
            // created it.
            map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(_originPlace.Latitude, _originPlace.Longitude), Distance.FromMeters(250)), true);
            CalculateCommand = new Command<List<Position>>(Calculate);
            // CompleteCommand is not set here, so Update's completion step does nothing until a
            // command is assigned.
            UpdateCommand = new Command<RoutePosition>(Update);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        private void Update(RoutePosition position)
        {
            Device.BeginInvokeOnMainThread(async () =>
             {
                 // With exactly one pin and more than one polyline, the update is ignored.
                 if (map.Pins.Count == 1 && map.Polylines != null)
                 {
                     if (map.Polylines?.Count > 1)
                         return;
                 }

                 // After Calculate, the first pin is the car pin at the route start, so this moves
                 // the car.
                 var pin = map.Pins?.FirstOrDefault();
                 if (pin != null)
                 {
                     pin.Position = new Position(position.Latitude, position.Longitude);
                     pin.Icon = BitmapDescriptorFactory.FromBundle("ic_car.png");
                     await map.MoveCamera(CameraUpdateFactory.NewPosition(new Position(position.Latitude, position.Longitude)));
                 }
                 else
                 {
                     // With no pins left, the route is treated as finished: the first polyline is
                     // emptied and the completion command runs.
                     map.Polylines?.FirstOrDefault()?.Positions?.Clear();
                     Execute(CompleteCommand);
                 }
             });
        }

        /// <summary>
        /// Does nothing for a null command or when CanExecute(null) is false; otherwise it executes
        /// with a null parameter.
        /// </summary>
        public static void Execute(ICommand command)
        {
            if (command == null)
            {
                return;
            }
            if (command.CanExecute(null))
            {
                command.Execute(null);
            }
        }

        private void Calculate(List<Position> list)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Existing routes and pins are removed first, so repeated calculations replace the
                // drawing instead of stacking up.
                map.Polylines.Clear();
                map.Pins?.Clear();

                var line = new Polyline
                {
                    StrokeWidth = 2.5f
                };

                foreach (var p in list)
                {
                    line.Positions.Add(p);
                }

                map.Polylines.Add(line);

                // The list must hold at least one position, because First() and Last() throw on an
                // empty polyline. A single position puts both pins on the same spot.
                var firstPin = new Pin
                {
                    Type = PinType.Place,
                    Position = new Position(line.Positions.First().Latitude, line.Positions.First().Longitude),
                    Label = "First",
                    Address = "First",
                    Tag = string.Empty,
                    Icon = BitmapDescriptorFactory.FromBundle("ic_car.png"),
                };

                map.Pins.Add(firstPin);

                var lastPin = new Pin
                {
                    Type = PinType.Place,
                    Position = new Position(line.Positions.Last().Latitude, line.Positions.Last().Longitude),
                    Label = "Last",
                    Address = "Last",
                    Tag = string.Empty,
                };

                map.Pins.Add(lastPin);


                var firstLatitude = firstPin.Position.Latitude;
                var firstLongitude = firstPin.Position.Longitude;
                var lastLatitude = lastPin.Position.Latitude;
                var lastLongitude = lastPin.Position.Longitude;
                // This is the straight-line distance between the route ends, not the length along
                // the polyline.
                var distance = Location.CalculateDistance(firstLatitude, firstLongitude, lastLatitude, lastLongitude, DistanceUnits.Miles);

                var centerPosition = GetMiddlePosition(line.Positions);
                // The end-to-end distance becomes the radius. For example, ends 3 miles apart give
                // a 3-mile radius around the middle point, which leaves margin around the route.
                map.MoveToRegion(MapSpan.FromCenterAndRadius(centerPosition, Distance.FromMiles(distance)), true);
            });

        }

        /// <summary>
        /// Picks the middle element by index, not a geographic midpoint. For 5 positions it returns
        /// index 2; for 4 positions it returns index 1, the lower of the two middle entries.
        /// </summary>
        private Position GetMiddlePosition(IList<Position> positions)
        {
            if (positions.Count % 2 == 1) // Odd
            {
                return positions[positions.Count / 2];
            }
            else // Even
            {
                return positions[(positions.Count / 2) - 1];
            }
        }

        /// <summary>
        /// Closes the page by popping the modal navigation stack.
        /// </summary>
        private async void btnGoBack(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }
    }
}
