/*
 * Flat record of a booking as a driver sees it: passenger contact, pickup and drop-off, fare,
 * payment type, and the default and actual driver IDs. PassengerId and ActualDriverID are
 * nullable, so an absent passenger or an unassigned driver stays null. HTTP status and message
 * ride along as strings.
 */
using System;

namespace BelviZa.Helpers.NorlelorRelated.ApiModel
{
    public class DriverBookingViewModel
    {
        public int? PassengerId { get; set; }
        public string PassengerName { get; set; }
        public string PassengerContactNumber { get; set; }
        public DateTime BookingDateTime { get; set; }
        public LocationViewModel PickupLocation { get; set; }
        public LocationViewModel DropoffLocation { get; set; }
        public decimal Fare { get; set; }
        public int CarTypeID { get; set; }
        public string Remarks { get; set; }
        public int BookingId { get; set; }
        public int DriverBookingID { get; set; }
        /// <summary>
        /// Typed as PaymentType, whereas DriverJobViewModel keeps its payment type as a string.
        /// </summary>
        public PaymentType PaymentType { get; set; }
        public string BookingReferenceNo { get; set; }
        public int DefaultDriverID { get; set; }
        public int? ActualDriverID { get; set; }
        public string PassengerSubscriptionID { get; set; }
        public string HttpStatus { get; set; }
        public string HttpMessage { get; set; }
    }
}
