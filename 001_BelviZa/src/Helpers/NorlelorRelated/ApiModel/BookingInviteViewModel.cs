/*
 * Request data for inviting drivers to a booking. Friend IDs sit in a HashSet, so a duplicate ID
 * is kept once.
 */
using System.Collections.Generic;

namespace BelviZa.Helpers.NorlelorRelated.ApiModel
{
    public class BookingInviteViewModel
    {
        public int BookingId { get; set; }
        public HashSet<int> SelectedFriendList { get; set; }
        public string BookingInvitationType { get; set; }
        public decimal DefaultDriverCommission { get; set; }

    }
}
