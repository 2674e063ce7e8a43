/*
 * Holds a reply's status, message, token, active flag and subscription id; the property names keep
 * their mixed casing.
 */
namespace BelviZa.Helpers.NorlelorRelated.ApiModel
{
    public class ResponseModel
    {
        public string status { get; set; }
        public string HttpMessage { get; set; }
        public string token { get; set; }
        public bool isActive { get; set; }
        public string Subscriptionid { get; set; }
    }
}
