/*
 * Follows a driver for one booking. Location updates from a realtime tracking service are filtered
 * by booking id and compared with the points of the current route. Each update then either moves
 * along that route or triggers a request for a new one from the maps service. Until the rider is
 * on board, the route leads from the driver to the origin place; after that, it leads to the
 * destination. Decoded route points are kept in Positions and handed out through
 * CalculateRouteCommand. UpdatePositionCommand receives the nearest route point on each ordinary
 * update. The constructor creates only CompleteRouteCommand; CalculateRouteCommand and
 * UpdatePositionCommand are executed without a null check, so they must be assigned before updates
 * arrive, while EndTripCommand is optional.
 */
using BelviZa.Helpers;
using BelviZa.Helpers.NorlelorRelated;
using BelviZa.Models;
using BelviZa.Services;
using Plugin.FirebasePushNotification;
using Plugin.FirebasePushNotification.Abstractions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;

namespace BelviZa.ViewModels.Maps
{
    public class TrackTripViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Distance in kilometres, so 0.05 means 50 m. If the driver's closest route point is
        /// farther than this, the route is recomputed.
        /// </summary>
        const double ReferenceKM = 0.05f;
        /// <summary>
        /// Starts true so that the first matching update always fetches a route; Positions is empty
        /// at that point, and the distance test can't trigger one.
        /// </summary>
        bool needToCalculateRoute = true;
        /// <summary>
        /// Set on the first update with OnBoard, and never cleared here, so the destination leg is
        /// used from then on.
        /// </summary>
        private bool onBoard;

        /// <summary>
        /// Points of the latest route, replaced whenever the directions response holds at least one
        /// route.
        /// </summary>
        List<Position> Positions = new List<Position>();
        IGoogleMapsApiService googleMapsApi = new GoogleMapsApiService();
        RealtimeTrackingService trackingService = new RealtimeTrackingService();

        public event PropertyChangedEventHandler PropertyChanged;

        ICommand calculateRouteCommand;
        public ICommand CalculateRouteCommand
        {
            get { return calculateRouteCommand; }
            set
            {
                if (object.Equals(calculateRouteCommand, value)) return;
                calculateRouteCommand = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(CalculateRouteCommand)));
            }
        }

        ICommand updatePositionCommand;
        public ICommand UpdatePositionCommand
        {
            get { return updatePositionCommand; }
            set
            {
                if (object.Equals(updatePositionCommand, value)) return;
                updatePositionCommand = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(UpdatePositionCommand)));
            }
        }
        ICommand completeRouteCommand;
        public ICommand CompleteRouteCommand
        {
            get { return completeRouteCommand; }
            set
            {
                if (object.Equals(completeRouteCommand, value)) return;
                completeRouteCommand = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(CompleteRouteCommand)));
            }
        }

        ICommand endTripCommand;
        public ICommand EndTripCommand
        {
            get { return endTripCommand; }
            set
            {
                if (object.Equals(endTripCommand, value)) return;
                endTripCommand = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(EndTripCommand)));
            }
        }

        /// <summary>
        /// Set to true before each route request, and to false once a route with two or more points
        /// is decoded.
        /// </summary>
        private bool notTracking = true;

        public bool NotTracking
        {
            get => notTracking;
            set
            {
                if (notTracking == value) return;
                notTracking = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(NotTracking)));
            }
        }

        string _bookingId;
        Place _originPlace;
        Place _destinationPlace;
        string message = "Locating Driver";

        public string Message
        {
            get => message;
            set
            {
                if (string.Equals(message, value, StringComparison.Ordinal)) return;
                message = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Message)));
            }
        }

        /// <summary>
        /// The handler is attached after ConnectAsync is started without being awaited.
        /// </summary>
        public TrackTripViewModel(string bookingId, Place originPlace, Place destinationPlace)
        {
            _bookingId = bookingId;
            _originPlace = originPlace;
            _destinationPlace = destinationPlace;
            CompleteRouteCommand = new Command(OnRouteCompleted);

            trackingService.Init(NorlelorGlobalClass.API_BaseURL, true);
            trackingService.ConnectAsync();
            trackingService.OnLocationUpdated += TrackingService_OnLocationUpdated;
        }

        ~TrackTripViewModel()
        {
            trackingService.DisconnectAsync();
            trackingService.OnLocationUpdated -= TrackingService_OnLocationUpdated;
        }

        private void TrackingService_OnLocationUpdated(object sender, LocationUpdatedEventArgs e)
        {
            // Updates carrying another booking id are ignored.
            if (_bookingId != e.BookingId)
                return;

            // With Positions empty, FirstOrDefault gives null and the distance test is skipped.
            // Otherwise, a driver 0.08 km from the closest point exceeds 0.05 and triggers
            // rerouting, while one 0.03 km away does not.
            var nearestPosition = GetNearestPositions(e.Latitude, e.Longitude, Positions).FirstOrDefault();
            if (nearestPosition != null && nearestPosition.Distance > ReferenceKM)
            {
                Message = "Rerouting...";
                needToCalculateRoute = true;
            }

            // Only the first on-board update switches legs and forces a new route; later updates
            // with OnBoard still set fall through.
            if (e.OnBoard && !onBoard)
            {
                Message = "On board. Calculating destination route..";
                needToCalculateRoute = true;
                onBoard = true;
            }



            if (needToCalculateRoute)
            {
                // Marks tracking as off while the new route is fetched.
                NotTracking = true;
                if (!onBoard)
                {
                    LoadRoute(e.Latitude, e.Longitude, _originPlace.Latitude, _originPlace.Longitude);
                }
                else
                {
                    LoadRoute(e.Latitude, e.Longitude, _destinationPlace.Latitude, _destinationPlace.Longitude);
                }
                // Cleared as soon as the unawaited LoadRoute starts, so updates arriving meanwhile
                // are measured against the previous Positions; LoadRoute sets it again when no
                // route comes back.
                needToCalculateRoute = false;
            }
            else
                UpdatePositionCommand.Execute(nearestPosition);
        }

        /// <summary>
        /// Push-notification variant of the tracking handler. It parses latitude and longitude from
        /// the data dictionary with the invariant culture, so "-34.9011" reads correctly under any
        /// locale. It applies the same nearest-point test, but checks no booking id, sets no
        /// Message and doesn't detect boarding.
        /// </summary>
        private void Current_OnNotificationReceived(object source, FirebasePushNotificationDataEventArgs e)
        {
            if (e.Data.ContainsKey("action")
                && e.Data["action"].Equals("location_update"))
            {
                var nearestPosition = GetNearestPositions(double.Parse($"{e.Data["latitude"]}", CultureInfo.InvariantCulture), double.Parse($"{e.Data["longitude"]}", CultureInfo.InvariantCulture), Positions).FirstOrDefault();
                if (nearestPosition != null && nearestPosition.Distance > ReferenceKM)
                {
                    needToCalculateRoute = true;
                }


                if (needToCalculateRoute)
                {
                    if (!onBoard)
                    {
                        LoadRoute(double.Parse($"{e.Data["latitude"]}", CultureInfo.InvariantCulture), double.Parse($"{e.Data["longitude"]}", CultureInfo.InvariantCulture), _originPlace.Latitude, _originPlace.Longitude);
                    }
                    else
                    {
                        LoadRoute(double.Parse($"{e.Data["latitude"]}", CultureInfo.InvariantCulture), double.Parse($"{e.Data["longitude"]}", CultureInfo.InvariantCulture), _destinationPlace.Latitude, _destinationPlace.Longitude);
                    }
                    needToCalculateRoute = false;
                }
                else
                    UpdatePositionCommand.Execute(nearestPosition);
            }
        }

        /// <summary>
        /// Runs when LoadRoute decodes fewer than two points. Before boarding it does nothing;
        /// after boarding it awaits the disconnect and then runs EndTripCommand if one is set.
        /// </summary>
        private async void OnRouteCompleted()
        {
            if (onBoard)
            {
                await trackingService.DisconnectAsync();

                EndTripCommand?.Execute(null);
            }
        }

        /// <summary>
        /// Pairs each route point with its distance in kilometres from the given coordinates and
        /// sorts the pairs in ascending order, so the first entry is the closest. A null list gives
        /// null.
        /// </summary>
        private IList<RoutePosition> GetNearestPositions(double latitude, double longitude, IList<Position> list)
        {
            return list?.Select(r => new RoutePosition(r.Latitude, r.Longitude, new Location(latitude, longitude).CalculateDistance(new Location(r.Latitude, r.Longitude), DistanceUnits.Kilometers)))?.OrderBy(o => o.Distance)?.ToList();
        }

        /// <summary>
        /// Coordinates are formatted with the invariant culture so that decimals use a dot whatever
        /// the device locale.
        /// </summary>
        public async Task LoadRoute(double originLatitude, double originLongitude, double destinationLatitude, double destinationLongitude)
        {
            GoogleDirection directions = null;
            // Any request failure is swallowed and handled like a response with no routes.
            try
            {
                directions = await googleMapsApi.GetDirections(originLatitude.ToString(CultureInfo.InvariantCulture), originLongitude.ToString(CultureInfo.InvariantCulture), destinationLatitude.ToString(CultureInfo.InvariantCulture), destinationLongitude.ToString(CultureInfo.InvariantCulture));
            }
            catch (Exception)
            {
            }


            // With no route returned (or a failed request), Positions and NotTracking keep their
            // previous values and the next update asks for a route again.
            if (directions?.Routes != null && directions.Routes.Count > 0)
            {
                // Only the first route's overview polyline is used; its encoded string is decoded
                // into positions.
                var positions = PolylineHelper.Decode(directions.Routes.First().OverviewPolyline.Points).ToList();
                Positions = positions;
                // Two or more points are drawn as a route. One point or none is treated as
                // arrival, which after boarding ends the trip through OnRouteCompleted.
                if (positions.Count > 1)
                {
                    NotTracking = false;
                    CalculateRouteCommand.Execute(positions);
                }
                else
                    CompleteRouteCommand.Execute(positions);
            }
            else
                needToCalculateRoute = true;
        }

        /// <summary>
        /// Raises PropertyChanged for the given args, if any handler is attached.
        /// </summary>
        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            PropertyChanged?.Invoke(this, eventArgs);
        }
    }
}
