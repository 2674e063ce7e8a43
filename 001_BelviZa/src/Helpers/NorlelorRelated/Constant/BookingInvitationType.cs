/*
 * Defines the two invitation types, all drivers and selected friends only, as static instances
 * whose Status holds the display label.
 */
using System.Collections.Generic;
using BelviZa.Helpers.NorlelorRelated.ApiModel;

namespace BelviZa.Helpers.NorlelorRelated.Constant
{
    public class BookingInvitationType
    {
        public BookingInvitationType()
        {
        }

        public static BookingInvitationTypeViewModel BIT01 = new BookingInvitationTypeViewModel()
        {
            Code = "BIT01",
            Description = "Invitation for all drivers",
            Status = "All Drivers",
        };

        public static BookingInvitationTypeViewModel BIT02 = new BookingInvitationTypeViewModel()
        {
            Code = "BIT02",
            Description = "Invitation for selected friends only",
            Status ="Friends",
        };

        /// <summary>
        /// Static field initializers run in textual order, so BIT01 and BIT02 are already built
        /// here. Moving this line above them would fill the list with nulls.
        /// </summary>
        public static List<BookingInvitationTypeViewModel> bookingInvitationTypeList = new List<BookingInvitationTypeViewModel> { BIT01, BIT02 };

    }
}
