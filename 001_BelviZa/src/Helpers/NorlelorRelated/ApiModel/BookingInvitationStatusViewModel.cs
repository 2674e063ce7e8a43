/*
 * Code, status name and description; BookingInvitationStatus fills these for each invitation
 * state.
 */
namespace BelviZa.Helpers.NorlelorRelated.ApiModel
{
    public class BookingInvitationStatusViewModel
    {
        public string Code { get; set; }
        public string Status { get; set; }
        public string Description { get; set; }

    }
}
