/*
 * Sign-up data for a new driver: contact details, password, bank account, emergency contact and
 * the first car. IC, SOCSO, PSV, licence, car grant and insurance each have a MediaFile from the
 * media plugin and a file path string. Expiry types differ. SOCSO and PSV use DateTime, which is
 * DateTime.MinValue until set. Licence and car insurance expiry are plain strings, so this class
 * does no date checking on them.
 */
using System;
using Plugin.Media.Abstractions;

namespace BelviZa.Helpers.NorlelorRelated.ApiModel
{
    public class DriverRegistrationViewModel
    {
        public string Salutation { get; set; }
        public string Name { get; set; }
        public string NickName { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public string PhoneNo_1 { get; set; }
        public string PhoneNo_2 { get; set; }

        public string ICNumber { get; set; }
        public string ICFilePath { get; set; }
        public MediaFile IC { get; set; }


        public string SocsoFilePath { get; set; }
        public MediaFile Socso { get; set; }
        public DateTime SocsoExpireDay { get; set; }


        public string PsvFilePath { get; set; }
        public MediaFile PSV { get; set; }
        public DateTime PsvExpireDate { get; set; }


        public string LicenseFilePath { get; set; }
        public MediaFile License { get; set; }
        public string LicenseExpireDate { get; set; }


        public string Subscriptionid { get; set; }
        public string AccountName { get; set; }
        public string AccountNumber { get; set; }
        public string AccountType { get; set; }
        public string EmergencyContact { get; set; }

        public string CarRegistration { get; set; }
        public string CarColor { get; set; }
        public string CarGrantFilePath { get; set; }
        public MediaFile CarGrant { get; set; }
        public string CarInsuranceExpireDate { get; set; }
        public MediaFile CarInsurance { get; set; }
        public string CarInsuranceFilePath { get; set; }
    }
}
