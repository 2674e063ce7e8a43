/*
 * Pairs a booking ID with the booking invitation ID being accepted.
 */
namespace BelviZa.Helpers.NorlelorRelated.ApiModel
{
    public class BookingAcceptanceViewModel
    {
        public int BookingID { get; set; }
        public int BookingInvitationID { get; set; }

    }
}
