/*
 * Car registration data that pairs each document (insurance, grant, inspection, road tax) with a
 * picked MediaFile and a URL or path. Unlike CarInfoViewModel, most expiry dates here are
 * non-nullable DateTime. An unset one therefore holds DateTime.MinValue rather than null.
 */
using System;
using Plugin.Media.Abstractions;

namespace BelviZa.Helpers.NorlelorRelated.ApiModel
{
public class CarRegistrationViewModel
    {
        public int DriverId { get; set; }
        public int Id { get; set; }
        public MediaFile CarPhoto { get; set; }
        public string CarPhotoFilePath { get; set; }
        public MediaFile InsuranceFile { get; set; }
        public string InsuranceImageUrl { get; set; }
        public string InsuranceNumber { get; set; }
        public DateTime InsuranceExpireDate { get; set; }
        public MediaFile GrantFile { get; set; }
        public string GrantImageUrl { get; set; }
        public DateTime GrantExpiryDate { get; set; }
        public string CarMake { get; set; }
        public string Model { get; set; }
        public string LicensePlateNo { get; set; }
        public string Color { get; set; }
        public MediaFile PuspakomInspectionFile { get; set; }
        public string PuspakomInspectionFileUrl { get; set; }
        public DateTime PuspakomInspectionExpiryDate { get; set; }
        public MediaFile RoadTaxFile { get; set; }
        public string RoadTaxFileUrl { get; set; }
        public DateTime RoadTaxExpiryDate { get; set; }
        public int? TotalSeats { get; set; }
        public int? TotalLuggageCount { get; set; }
        public int CarTypeId { get; set; }
        /// <summary>
        /// Plain DateTime with no default set here, so it is DateTime.MinValue until assigned.
        /// </summary>
        public DateTime ProcessTime { get; set; }
        public int? Expire { get; set; }
        public string EvpNumber { get; set; }
        public string EvpImageUrl { get; set; }
        /// <summary>
        /// The only nullable expiry date in this class, so a car without an EVP can leave it null.
        /// </summary>
        public DateTime? EvpExpireDate { get; set; }
        public string EngineCapacity { get; set; }
    }
}
