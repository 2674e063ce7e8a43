/*
 * Puts a search string beside one passenger's id, name, nickname and phone number in a single
 * object.
 */
namespace BelviZa.Helpers.NorlelorRelated.ApiModel
{
    public class PassengerSearchViewModel
    {
        public string SearchString { get; set; }

        public int PassengerID { get; set; }
        public string PassengerName { get; set; }
        public string PassengerNickName { get; set; }
        public string PhoneNo { get; set; }
    }
}
