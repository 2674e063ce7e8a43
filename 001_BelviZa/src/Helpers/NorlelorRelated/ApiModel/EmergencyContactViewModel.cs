/*
 * Holds one emergency contact: its name, phone, owner ids, user type and audit stamps. The same
 * object also carries HTTP status and message text, a selection flag, and a contact count next to
 * an allowed maximum.
 */
using System;

namespace BelviZa.Helpers.NorlelorRelated.ApiModel
{
    public class EmergencyContactViewModel 
    {
        public string HttpStatus { get; set; }
        public string HttpMessage { get; set; }

        public int EmergencyContactID { get; set; }
        public string Name { get; set; }
        public string ContactPhone { get; set; }
        public DateTime? CreateDate { get; set; }
        public string CreateBy { get; set; }
        public DateTime? ModifyDate { get; set; }
        public string ModifyBy { get; set; }
        public bool Selected { get; set; }
       public int DriverId { get; set; }
        public int PassengerId { get; set; }
        public string UserType { get; set; }
        public int UserID { get; set; }


        public int TotalEmergencyContact { get; set; }
        /// <summary>
        /// Starts at 3, so any path that never assigns this property keeps 3 as the maximum.
        /// </summary>
        public int MaximumAllowedContacts { get; set; } = 3;
    
       }
}
