/*
 * Defines a status-and-message pair and a booking summary that embeds it. A booking's request
 * outcome therefore travels as one nested HttpStatus object rather than as flat strings. Pickup
 * and destination reuse LocationViewModel.
 */
namespace BelviZa.Helpers.NorlelorRelated.ApiModel
{
    public class HttpStatusViewModel
    {
        public string HttpStatus { get; set; }
        public string HttpMessage { get; set; }

    }
    public class BookingInfoViewModel
    {
        public HttpStatusViewModel HttpStatus { get; set; }
        public string PassengerName { get; set; }
        public string Drivername { get; set; }
        public int BookingID { get; set; }
        public string BookingReferenceNo { get; set; }
        public LocationViewModel PickupLocation { get; set; }
        public LocationViewModel DestinationLocation { get; set; }
        public string CarMake { get; set; }
        public string CarModel { get; set; }
        public string CarLicensePlateNo { get; set; }
    }
}
