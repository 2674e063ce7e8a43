/*
 * Describes one booking job: its pickup and dropoff locations, time, fare, reference, the people
 * involved, payment, statuses, car type, plate and flight number. Two read-only properties turn
 * BookingStatusCode into button labels. Each one checks the code against the constants in
 * BookingStatus in a fixed order and writes the label to a private field before returning it. The
 * confirm label has no fallback, while the cancel label falls back to "Cancel". The cancel label
 * also covers fewer codes, so the two labels can differ in coverage for the same job.
 */
using System;
using BelviZa.Helpers.NorlelorRelated.Constant;

namespace BelviZa.Helpers.NorlelorRelated.ApiModel
{
    public class IncomingJobViewModel
    {
        #region Public Properties
        public int BookingId { get; set; }
        public LocationViewModel PickupLocation { get; set; }
        public LocationViewModel DropoffLocation { get; set; }
        public DateTime BookingDateTime { get; set; }
        public string NoteToDriver { get; set; }
        public decimal Fare { get; set; }
        public string BookingReferenceNo { get; set; }
        public int DefaultDriverID { get; set; }
        /// <summary>
        /// This is nullable, unlike DefaultDriverID, so a job can have no actual driver while still
        /// naming a default one.
        /// </summary>
        public int? ActualDriverID { get; set; }
        public int PassengerID { get; set; }
        public int PaymentOptionId { get; set; }
        public string PaymentType { get; set; }
        public string BookingStatusCode { get; set; }
        public string BookingStatus { get; set; }
        public string PassengerBookingStatus { get; set; }
        public string DriverBookingStatus { get; set; }
        public string PassengerName { get; set; }
        public string PassengerPhone { get; set; }
        public string DefaultDriverName { get; set; }
        public string ActualDriverName { get; set; }
        public decimal? DefaultDriverComission { get; set; }
        /// <summary>
        /// Returns the ConfirmButtonText of the first constant, among SB01–SB08 and SB20, whose
        /// StatusCode equals BookingStatusCode. For example, a code equal to SB03.StatusCode yields
        /// SB03.ConfirmButtonText.
        /// </summary>
        public string ConfirmBtnText {
            get {
                // The constant's StatusCode is the receiver of Equals, and BookingStatusCode is
                // only passed as the argument, so it is never dereferenced here.
                if (BelviZa.Helpers.NorlelorRelated.Constant.BookingStatus.SB01.StatusCode.Equals(this.BookingStatusCode)) { BtnText = BelviZa.Helpers.NorlelorRelated.Constant.BookingStatus.SB01.ConfirmButtonText; }
                else if (BelviZa.Helpers.NorlelorRelated.Constant.BookingStatus.SB02.StatusCode.Equals(this.BookingStatusCode)) { BtnText = BelviZa.Helpers.NorlelorRelated.Constant.BookingStatus.SB02.ConfirmButtonText; }
                else if (BelviZa.Helpers.NorlelorRelated.Constant.BookingStatus.SB03.StatusCode.Equals(this.BookingStatusCode)) { BtnText = BelviZa.Helpers.NorlelorRelated.Constant.BookingStatus.SB03.ConfirmButtonText; }
                else if (BelviZa.Helpers.NorlelorRelated.Constant.BookingStatus.SB04.StatusCode.Equals(this.BookingStatusCode)) { BtnText = BelviZa.Helpers.NorlelorRelated.Constant.BookingStatus.SB04.ConfirmButtonText; }
                else if (BelviZa.Helpers.NorlelorRelated.Constant.BookingStatus.SB05.StatusCode.Equals(this.BookingStatusCode)) { BtnText = BelviZa.Helpers.NorlelorRelated.Constant.BookingStatus.SB05.ConfirmButtonText; }
                else if (BelviZa.Helpers.NorlelorRelated.Constant.BookingStatus.SB06.StatusCode.Equals(this.BookingStatusCode)) { BtnText = BelviZa.Helpers.NorlelorRelated.Constant.BookingStatus.SB06.ConfirmButtonText; }
                else if (BelviZa.Helpers.NorlelorRelated.Constant.BookingStatus.SB07.StatusCode.Equals(this.BookingStatusCode)) { BtnText = BelviZa.Helpers.NorlelorRelated.Constant.BookingStatus.SB07.ConfirmButtonText; }
                else if (BelviZa.Helpers.NorlelorRelated.Constant.BookingStatus.SB08.StatusCode.Equals(this.BookingStatusCode)) { BtnText = BelviZa.Helpers.NorlelorRelated.Constant.BookingStatus.SB08.ConfirmButtonText; }
                else if (BelviZa.Helpers.NorlelorRelated.Constant.BookingStatus.SB20.StatusCode.Equals(this.BookingStatusCode)) { BtnText = BelviZa.Helpers.NorlelorRelated.Constant.BookingStatus.SB20.ConfirmButtonText; }
                // There is no else branch, so with no match BtnText keeps its earlier value. That
                // is null on a fresh object, or the label from a status code the object held
                // before.
                return BtnText;
            }
           }

        /// <summary>
        /// Does the same lookup for the cancel label over fewer codes: SB01, SB04–SB07 and SB20.
        /// SB02, SB03, SB08 and any unmatched code give "Cancel". For example, an SB02 job shows
        /// SB02's confirm text beside "Cancel".
        /// </summary>
        public string CancelBtnText { 

            get {
                if (BelviZa.Helpers.NorlelorRelated.Constant.BookingStatus.SB01.StatusCode.Equals(this.BookingStatusCode)) { BtnText_Cancel = BelviZa.Helpers.NorlelorRelated.Constant.BookingStatus.SB01.CancelButtonText; }
                else if (BelviZa.Helpers.NorlelorRelated.Constant.BookingStatus.SB04.StatusCode.Equals(this.BookingStatusCode)) { BtnText_Cancel = BelviZa.Helpers.NorlelorRelated.Constant.BookingStatus.SB04.CancelButtonText; }
                else if (BelviZa.Helpers.NorlelorRelated.Constant.BookingStatus.SB05.StatusCode.Equals(this.BookingStatusCode)) { BtnText_Cancel = BelviZa.Helpers.NorlelorRelated.Constant.BookingStatus.SB05.CancelButtonText; }
                else if (BelviZa.Helpers.NorlelorRelated.Constant.BookingStatus.SB06.StatusCode.Equals(this.BookingStatusCode)) { BtnText_Cancel = BelviZa.Helpers.NorlelorRelated.Constant.BookingStatus.SB06.CancelButtonText; }
                else if (BelviZa.Helpers.NorlelorRelated.Constant.BookingStatus.SB07.StatusCode.Equals(this.BookingStatusCode)) { BtnText_Cancel = BelviZa.Helpers.NorlelorRelated.Constant.BookingStatus.SB07.CancelButtonText; }
                else if (BelviZa.Helpers.NorlelorRelated.Constant.BookingStatus.SB20.StatusCode.Equals(this.BookingStatusCode)) { BtnText_Cancel = BelviZa.Helpers.NorlelorRelated.Constant.BookingStatus.SB20.CancelButtonText; }
                else { BtnText_Cancel = "Cancel"; }
                // Unlike BtnText, this field is overwritten on every read, so it never returns a
                // label left over from an earlier status.
                return BtnText_Cancel;
            }
        
        }
        public string Passengerstatuscolor { get; set; }
        public string Driverstatuscolor { get; set; }

        public string PassengerSubscriptionID { get; set; }

        public string BookingTypeCode { get; set; }
        public string BookingTypeName { get; set; }
        public string BookingTypeDescription { get; set; }

        public int? CarTypeID { get; set; }
        public string CarTypeName { get; set; }
        public string CarTypeDescription { get; set; }

        public string LicensePlateNo { get; set; }
        public string FlightNumber { get; set; }

        /// <summary>
        /// Only ConfirmBtnText writes this field, just before returning it. Its value lasts between
        /// reads and across changes to BookingStatusCode.
        /// </summary>
        private string BtnText;
        private string BtnText_Cancel;
        #endregion
    }
}
