/*
 * Holds one driver referral code and its creation, expiry and activation details. It also carries
 * the inviting driver's id, an optional passenger id and a validity flag.
 */
using System;

namespace BelviZa.Helpers.NorlelorRelated.ApiModel
{
    public class InvitePassengerViewModel
    {
        public string ReferenceNo { get; set; }
        /// <summary>
        /// The expiry appears both as text here and as a nullable date below. Nothing in this type
        /// keeps the two in step.
        /// </summary>
        public string ReferenceExpiryDateString { get; set; }
        public int DriverReferralId { get; set; }
        public int DriverId { get; set; }
        public int? PassengerId { get; set; }
        public DateTime ReferenceCreationDate { get; set; }
        public DateTime? ReferenceExpiryDate { get; set; }
        public DateTime? ReferenceActivationDate { get; set; }
        public string ReferenceActivationStatus { get; set; }
        public bool IsValidReferenceNo { get; set; }
    }
}
