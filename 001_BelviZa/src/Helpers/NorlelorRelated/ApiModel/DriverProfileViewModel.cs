/*
 * Driver profile data: identity, trip count, a nullable rating, years active as a double, the EVP
 * number and its expiry, and the driver's cars as CarInfoViewModel entries. The profile photo
 * exists both as a picked MediaFile and as a URL. The licence, IC, PSV and SOCSO documents are
 * held as URLs only.
 */
using System;
using System.Collections.Generic;
using Plugin.Media.Abstractions;

namespace BelviZa.Helpers.NorlelorRelated.ApiModel
{
    public class DriverProfileViewModel
    {
        public int DriverId { get; set; }
        public MediaFile ProfilePhoto { get; set; } 
        public string Name { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public int TotalTrips { get; set; }
        public decimal? DriverRating { get; set; }
        public double YearsActive { get; set; }
        public string EvpNumber { get; set; }
        public DateTime? EvpNumberExpire { get; set; }
        public string DriverActiveStatus { get; set; }
        public List<CarInfoViewModel> CarsList { get; set; }
        public string ProfileImageUrl { get; set; }
        public string LicenseFileURL { set; get; }
        public string ICFileURL { set; get; }
        public string PSVFileURL { set; get; }
        public string SocsoFileURL { set; get; }
         
    }
}
