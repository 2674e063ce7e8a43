/*
 * Holds one passenger's id, name, nickname and phone number as a flat record.
 */
namespace BelviZa.Helpers.NorlelorRelated.ApiModel
{
    public class MyPassengerViewModel
    {
        public int PassengerID { get; set; }
        public string PassengerName { get; set; }
        public string PassengerNickName { get; set; }
        public string PhoneNo { get; set; }
    }
}
