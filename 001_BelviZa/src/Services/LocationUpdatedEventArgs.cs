/*
 * Holds one location update for a booking: the booking id, latitude, longitude and an on-board
 * flag, all fixed at construction.
 */
namespace BelviZa.Services
{
    public class LocationUpdatedEventArgs : ILocationUpdatedEventArgs
    {
        public LocationUpdatedEventArgs(string bookingId, double latitude, double longitude, bool onBoard)
        {
            BookingId = bookingId;
            Latitude = latitude;
            Longitude = longitude;
            OnBoard = onBoard;
        }

		public string BookingId { get; }
		public double Latitude { get; }
		public double Longitude { get; }
		public bool OnBoard { get; }
    }
}
