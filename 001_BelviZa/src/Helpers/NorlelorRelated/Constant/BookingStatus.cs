/*
 * Defines booking statuses as shared static instances. Each has a code, a description, a sort
 * order and, for states a driver acts on, the button labels that DriverJobViewModel reads. SB01 to
 * SB07 carry orders 1 to 7 as a trip advances. Completed and cancelled take 99 and 98, so they
 * sort after every live state. Two lists collect the main statuses and their codes; the invitation
 * states SB20 and SB21 are in neither.
 */
using BelviZa.Helpers.NorlelorRelated.ApiModel;
using System.Collections.Generic;

namespace BelviZa.Helpers.NorlelorRelated.Constant
{
    public class BookingStatus
    {
        public BookingStatus()
        {
        }

        public static BookingStatusViewModel SB01 = new BookingStatusViewModel()
        {
            StatusCode = "SB01",
            Description = "Pending driver acknowledgement",
            StatusOrder = 1,
            ConfirmButtonText = "Acknowledge",
            CancelButtonText = "Reject",
        };

        public static BookingStatusViewModel SB02 = new BookingStatusViewModel()
        {
            StatusCode = "SB02",
            Description = "Pending confirm fare",
            StatusOrder = 2,
            ConfirmButtonText = "Pending Passenger",
            CancelButtonText = "Cancel Booking",
        };

        public static BookingStatusViewModel SB03 = new BookingStatusViewModel()
        {
            StatusCode = "SB03",
            Description = "Booking confirmed",
            StatusOrder = 3,
            ConfirmButtonText = "Assign Driver",
            CancelButtonText = "Cancel Booking",
        };

        public static BookingStatusViewModel SB04 = new BookingStatusViewModel()
        {
            StatusCode = "SB04",
            Description = "Assigned to driver",
            StatusOrder = 4,
            ConfirmButtonText = "On the Way",
            CancelButtonText = "Cancel Booking",
        };

        public static BookingStatusViewModel SB05 = new BookingStatusViewModel()
        {
            StatusCode = "SB05",
            Description = "Driver on the way",
            StatusOrder = 5,
            ConfirmButtonText = "Arrived",
            CancelButtonText = "Cancel Booking",
        };

        public static BookingStatusViewModel SB06 = new BookingStatusViewModel()
        {
            StatusCode = "SB06",
            Description = "Driver at pick up point",
            StatusOrder = 6,
            ConfirmButtonText = "Customer On Board",
            CancelButtonText = "No Show",
        };

        /// <summary>
        /// No cancel text, so a job at SB07 gets Completed as its confirm label and null as its
        /// cancel label.
        /// </summary>
        public static BookingStatusViewModel SB07 = new BookingStatusViewModel()
        {
            StatusCode = "SB07",
            Description = "Customer on board",
            StatusOrder = 7,
            ConfirmButtonText = "Completed",
        };

        /// <summary>
        /// No button text at all. DriverJobViewModel shows a null confirm label and falls back to
        /// Cancel for the cancel label.
        /// </summary>
        public static BookingStatusViewModel SB08 = new BookingStatusViewModel()
        {
            StatusCode = "SB08",
            Description = "Completed",
            StatusOrder = 99,
        };

        public static BookingStatusViewModel SB09 = new BookingStatusViewModel()
        {
            StatusCode = "SB09",
            Description = "Cancelled",
            StatusOrder = 98,
        };
        /// <summary>
        /// LogDescription is a composite format string with four slots: driver, booking number,
        /// passenger and date fill {0} to {3} in that order. SB11 and SB12 leave StatusOrder at the
        /// int default of 0, below SB01.
        /// </summary>
        public static BookingStatusViewModel SB11 = new BookingStatusViewModel()
        {
            StatusCode = "SB11",
            Description = "Driver No Show",
            LogDescription = "Driver {0} did not show up for Booking No.: {1}, reported by Passenger {2} on {3}.",
        };

        public static BookingStatusViewModel SB12 = new BookingStatusViewModel()
        {
            StatusCode = "SB12",
            Description = "Passenger No Show",
            LogDescription = "Passenger {0} did not show up for Booking No.: {1}, reported by Driver {2} on {3}.",
        };

        /// <summary>
        /// No StatusOrder, so it stays 0. This status and SB21 are left out of both lists below.
        /// </summary>
        public static BookingStatusViewModel SB20 = new BookingStatusViewModel()
        {
            StatusCode = "SB20",
            Description = "Open Invitation",
            ConfirmButtonText = "Accept",
            CancelButtonText = "Reject",
        };

        public static BookingStatusViewModel SB21 = new BookingStatusViewModel()
        {
            StatusCode = "SB21",
            Description = "Invitee Accepted Invitation",
        };

        /// <summary>
        /// Eleven entries: SB01 to SB09 plus SB11 and SB12; no SB10 is defined in this class.
        /// </summary>
        public static List<BookingStatusViewModel> BookingStatusList = new List<BookingStatusViewModel> 
        {
            SB01,
            SB02,
            SB03,
            SB04,
            SB05,
            SB06,
            SB07,
            SB08,
            SB09,
            SB11,
            SB12,
        };

        /// <summary>
        /// Lists the same statuses in the same order as BookingStatusList, so index i matches
        /// across both; adding a status means editing both. Initializers run top to bottom, so the
        /// SB fields must stay above this list. If one sat below, it would still be null here and
        /// reading its StatusCode would throw while the type initializes.
        /// </summary>
        public static List<string> StatusCodeList = new List<string>
        {
            SB01.StatusCode,
            SB02.StatusCode,
            SB03.StatusCode,
            SB04.StatusCode,
            SB05.StatusCode,
            SB06.StatusCode,
            SB07.StatusCode,
            SB08.StatusCode,
            SB09.StatusCode,
            SB11.StatusCode,
            SB12.StatusCode,
        };
    }
}
