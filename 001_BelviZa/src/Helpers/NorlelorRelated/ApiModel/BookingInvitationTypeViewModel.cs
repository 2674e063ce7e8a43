/*
 * Same code, status and description shape; BookingInvitationType puts a display label in Status.
 */
namespace BelviZa.Helpers.NorlelorRelated.ApiModel
{
    public class BookingInvitationTypeViewModel
    {
        public string Code { get; set; }
        public string Status { get; set; }
        public string Description { get; set; }
    }
}
