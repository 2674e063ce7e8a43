/*
 * Shape of each BookingStatus entry: a code, a description, an optional log format string, a sort
 * order and two button labels.
 */
namespace BelviZa.Helpers.NorlelorRelated.ApiModel
{
    public class BookingStatusViewModel
    {
        public string StatusCode { get; set; }
        public string Description { get; set; }
        public string LogDescription { get; set; }
        public int StatusOrder { get; set; }

        public string ConfirmButtonText { get; set; }
        public string CancelButtonText { get; set; }
    }
}
