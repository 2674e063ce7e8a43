/*
 * Describes one registered car: identity, seat and luggage counts, engine capacity, and its
 * documents. For each document it holds a URL, a MediaFile picked through the media plugin, and a
 * nullable expiry date. Nullable dates and counts let a missing value stay null instead of taking
 * the type's default.
 */
using System;
using Plugin.Media.Abstractions;

namespace BelviZa.Helpers.NorlelorRelated.ApiModel
{
    public class CarInfoViewModel
    {
        public int CarId { get; set; }
        public string Model { get; set; }
        public string Color { get; set; }
        public string LicensePlateNo { get; set; }
        public string CarMake { get; set; }

        public string EvpNumber { get; set; }
        public string EvpImageUrl { get; set; }
        public MediaFile EVPFile { get; set; }
        public DateTime? EvpExpireDate { get; set; }
        public string InsuranceNumber { get; set; }
        public string InsuranceImageUrl { get; set; }
        public DateTime? InsuranceExpireDate { get; set; }
        public MediaFile InsuranceFile { get; set; }
        public string GrantImageUrl { get; set; }
        public MediaFile GrantFile { get; set; }
        public DateTime? GrantExpiryDate { get; set; }
        public MediaFile PuspakomInspectionFile { get; set; }
        public string PuspakomInspectionFileUrl { get; set; }
        public DateTime? PuspakomInspectionExpiryDate { get; set; }

        public MediaFile RoadTaxFile { get; set; }
        public string RoadTaxFileUrl { get; set; }
        public DateTime? RoadTaxExpiryDate { get; set; }
        public MediaFile CarPhoto { get; set; }
        public string CarPhotoURL { get; set; }
        /// <summary>
        /// The car photo appears three ways: a MediaFile, a URL and this string of file data.
        /// </summary>
        public string CarPhotoFileData { get; set; }
        public int? TotalSeats { get; set; }
        public int? TotalLuggageCount { get; set; }
        public string EngineCapacity { get; set; }
        public int DriverId { get; set; }
        public int CarTypeId { get; set; }
        /// <summary>
        /// Nullable int; nothing in this class sets or reads it.
        /// </summary>
        public int? Expire { get; set; }
    }
}
