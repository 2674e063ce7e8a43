/*
 * Search request data: a search string scoped to one booking and the current driver.
 */
namespace BelviZa.Helpers.NorlelorRelated.ApiModel
{
    public class BookingInvitationFriendSearchViewModel
    {
        public string SearchString { get; set; }
        public int BookingID { get; set; } 
        public int CurrentDriverID{ get; set; }
    }
}
