/*
 * Defines the five booking invitation states as shared static instances. Each holds a code, a
 * short status name and a description, covering open, accepted, cancelled, rejected and withdrawn.
 * The instance constructor does nothing, and callers read the static fields directly. These fields
 * are public and not readonly, so an assignment or property edit anywhere changes the value seen
 * by every reader. Unlike the other constant classes, this one builds no list of its entries.
 */
using BelviZa.Helpers.NorlelorRelated.ApiModel;

namespace BelviZa.Helpers.NorlelorRelated.Constant
{
    public class BookingInvitationStatus
    {
        public BookingInvitationStatus()
        {
        }

        public static BookingInvitationStatusViewModel BIS01 = new BookingInvitationStatusViewModel()
        {
            Code = "BIS01",
            Status = "Open",
            Description = "Invitation is open for invitee to accept",
        };

        public static BookingInvitationStatusViewModel BIS02 = new BookingInvitationStatusViewModel()
        {
            Code = "BIS02",
            Status = "Accepted",
            Description = "Invitation is accepted by an invitee",
        };

        public static BookingInvitationStatusViewModel BIS03 = new BookingInvitationStatusViewModel()
        {
            Code = "BIS03",
            Status = "Cancelled",
            Description = "Invitation is cancelled by inviter",
        };

        public static BookingInvitationStatusViewModel BIS04 = new BookingInvitationStatusViewModel()
        {
            Code = "BIS04",
            Status = "Rejected",
            Description = "Invitation is rejected by invitee",
        };

        /// <summary>
        /// Its Status is the single token WithdrawnByIntroducer rather than a spaced phrase like
        /// the others.
        /// </summary>
        public static BookingInvitationStatusViewModel BIS05 = new BookingInvitationStatusViewModel()
        {
            Code = "BIS05",
            Status = "WithdrawnByIntroducer",
            Description = "Invitation is withdrawn by introducer driver",
        };
    }
}
