/*
 * Pairs a search string with the current driver's id.
 */
namespace BelviZa.Helpers.NorlelorRelated.ApiModel
{
    public class SearchFriendParameterModel
    {
        public string SearchString { get; set; }
        public int CurrentDriverId { get; set; }
    }
}
