/*
 * Carries only a status string and a message string, both as plain text.
 */
namespace BelviZa.Helpers.NorlelorRelated.ApiModel
{
    public class GenericHttpStatusViewModel
    {
        public string HttpStatus { get; set; }
        public string HttpMessage { get; set; }
    }
}
