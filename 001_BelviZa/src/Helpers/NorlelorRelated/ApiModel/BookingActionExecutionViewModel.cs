/*
 * Data holder for the outcome of a booking action: HTTP status and message as strings, plus
 * reference, status code, fare, chosen car and taking driver.
 */
namespace BelviZa.Helpers.NorlelorRelated.ApiModel
{
    public class BookingActionExecutionViewModel
    {
        public string HttpStatus { get; set; }
        public string HttpMessage { get; set; }
        public int BookingID { get; set; }
        public string BookingReference { get; set; }
        public string StatusCode { get; set; }
        public decimal TripFare { get; set; }
        public int SelectedCarID { get; set; }
        public string JobTaker { get; set; }
        public int JobTakeDriverID { get; set; }
    }
}
