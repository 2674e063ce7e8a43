/*
 * Describes one job in a driver's list and derives its confirm and cancel button labels from the
 * booking status code. Both label getters test BookingStatusCode against the codes in
 * Constant.BookingStatus one by one and return the matching entry's button text. The label is
 * recomputed on every read and parked in a private field. Codes with no branch, such as SB09,
 * SB11, SB12 and SB21, fall to each getter's else case.
 */
using System;
using BelviZa.Helpers.NorlelorRelated.Constant;


namespace BelviZa.Helpers.NorlelorRelated.ApiModel
{
    public class DriverJobViewModel
    {
        /// <summary>
        /// Written by the ConfirmBtnText getter on every read and returned at once; no other code
        /// touches it.
        /// </summary>
        private string BtnText;
        /// <summary>
        /// Same role for CancelBtnText.
        /// </summary>
        private string BtnText_Cancel;

        public int BookingId { get; set; }
        public LocationViewModel PickupLocation { get; set; }
        public LocationViewModel DropoffLocation { get; set; }
        public DateTime BookingDateTime { get; set; }
        public string NoteToDriver { get; set; }
        public decimal Fare { get; set; }
        public string BookingReferenceNo { get; set; }
        public int DefaultDriverID { get; set; }
        public int? ActualDriverID { get; set; }
        public int PassengerID { get; set; }
        public decimal? DefaultDriverComission { get; set; }
        public int PaymentOptionId { get; set; }
        public string PaymentType { get; set; }
        /// <summary>
        /// Drives both button-label getters. The match uses ordinal, case-sensitive string
        /// equality, so sb01 matches nothing.
        /// </summary>
        public string BookingStatusCode { get; set; }
        public string BookingStatus { get; set; }
        public string PassengerBookingStatus { get; set; }
        public string DriverBookingStatus { get; set; }
        public string PassengerName { get; set; }
        public string PassengerPhone { get; set; }
        public string PassengerSubscriptionID { get; set; }
        public string DefaultDriverName { get; set; }
        public string ActualDriverName { get; set; }
        /// <summary>
        /// The status colours are plain strings; nothing in this class turns them into a Color.
        /// </summary>
        public string Passengerstatuscolor { get; set; }
        public string Driverstatuscolor { get; set; }
        /// <summary>
        /// A code with no match gives null. SB08 has no confirm text, so it gives null too.
        /// </summary>
        public string ConfirmBtnText
        {
            get
            {
                // The constant is the receiver of Equals, so a null BookingStatusCode fails every
                // test without throwing. It ends in the else branch.
                if (Constant.BookingStatus.SB01.StatusCode.Equals(BookingStatusCode))
                {
                    BtnText = Constant.BookingStatus.SB01.ConfirmButtonText;
                }
                else if (Constant.BookingStatus.SB02.StatusCode.Equals(BookingStatusCode))
                {
                    BtnText = Constant.BookingStatus.SB02.ConfirmButtonText;
                }
                else if (Constant.BookingStatus.SB03.StatusCode.Equals(BookingStatusCode))
                {
                    BtnText = Constant.BookingStatus.SB03.ConfirmButtonText;
                }
                else if (Constant.BookingStatus.SB04.StatusCode.Equals(BookingStatusCode))
                {
                    BtnText = Constant.BookingStatus.SB04.ConfirmButtonText;
                }
                else if (Constant.BookingStatus.SB05.StatusCode.Equals(BookingStatusCode))
                {
                    BtnText = Constant.BookingStatus.SB05.ConfirmButtonText;
                }
                else if (Constant.BookingStatus.SB06.StatusCode.Equals(BookingStatusCode))
                {
                    BtnText = Constant.BookingStatus.SB06.ConfirmButtonText;
                }
                else if (Constant.BookingStatus.SB07.StatusCode.Equals(BookingStatusCode))
                {
                    BtnText = Constant.BookingStatus.SB07.ConfirmButtonText;
                }
                else if (Constant.BookingStatus.SB08.StatusCode.Equals(BookingStatusCode))
                {
                    BtnText = Constant.BookingStatus.SB08.ConfirmButtonText;
                }
                else if (Constant.BookingStatus.SB20.StatusCode.Equals(BookingStatusCode))
                {
                    // Example: a job with code SB20, an open invitation, shows Accept here and
                    // Reject on the cancel button.
                    BtnText = Constant.BookingStatus.SB20.ConfirmButtonText;
                }
                else
                {
                    // Reached for SB09, SB11, SB12, SB21 and any code not defined in
                    // BookingStatus.
                    BtnText = null;
                }
                return BtnText;
            }
        }


        /// <summary>
        /// Mirrors ConfirmBtnText but has no SB08 branch, and its fallback is the literal Cancel
        /// instead of null. A completed booking (SB08) therefore shows Cancel. SB07 does match, but
        /// its constant sets no cancel text, so it returns null.
        /// </summary>
        public string CancelBtnText
        {
            get
            {
                if (Constant.BookingStatus.SB01.StatusCode.Equals(BookingStatusCode))
                {
                    BtnText_Cancel = Constant.BookingStatus.SB01.CancelButtonText;
                }
                else if (Constant.BookingStatus.SB02.StatusCode.Equals(BookingStatusCode))
                {
                    BtnText_Cancel = Constant.BookingStatus.SB02.CancelButtonText;
                }
                else if (Constant.BookingStatus.SB03.StatusCode.Equals(BookingStatusCode))
                {
                    BtnText_Cancel = Constant.BookingStatus.SB03.CancelButtonText;
                }
                else if (Constant.BookingStatus.SB04.StatusCode.Equals(BookingStatusCode))
                {
                    BtnText_Cancel = Constant.BookingStatus.SB04.CancelButtonText;
                }
                else if (Constant.BookingStatus.SB05.StatusCode.Equals(BookingStatusCode))
                {
                    BtnText_Cancel = Constant.BookingStatus.SB05.CancelButtonText;
                }
                else if (Constant.BookingStatus.SB06.StatusCode.Equals(BookingStatusCode))
                {
                    BtnText_Cancel = Constant.BookingStatus.SB06.CancelButtonText;
                }
                else if (Constant.BookingStatus.SB07.StatusCode.Equals(BookingStatusCode))
                {
                    BtnText_Cancel = Constant.BookingStatus.SB07.CancelButtonText;
                }
                else if (Constant.BookingStatus.SB20.StatusCode.Equals(BookingStatusCode))
                {
                    BtnText_Cancel = Constant.BookingStatus.SB20.CancelButtonText;
                }
                else
                {
                    // Any code without a branch gets this label, including null, SB08, SB09, SB11,
                    // SB12 and SB21.
                    BtnText_Cancel = "Cancel";
                }
                return BtnText_Cancel;
            }
        }



        // cartype
        public int? CarTypeID { get; set; }
        /// <summary>
        /// Car type ID is nullable here, unlike the non-nullable CarTypeID in
        /// DriverBookingViewModel.
        /// </summary>
        public string CarTypeName { get; set; }
        public string CarTypeDescription { get; set; }

        public string LicensePlateNo { get; set; }


        // flight number
        public string FlightNumber { get; set; }


        // book info
        public int? BookingInvitationID { get; set; }
        /// <summary>
        /// Kept apart from BookingStatusCode; neither button getter reads it.
        /// </summary>
        public string BookingInvitationStatusCode { get; set; }

    }
}
