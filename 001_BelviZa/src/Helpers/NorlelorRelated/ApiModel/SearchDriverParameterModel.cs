/*
 * Holds a search string and two integers, start and offset, for a driver search.
 */
namespace BelviZa.Helpers.NorlelorRelated.ApiModel
{
    public class SearchDriverParameterModel
    {
        public string SearchString { get; set; }
        public int StartNumber { get; set; }
        public int OffSetNumber { get; set; }
    }
}
