/*
 * A car type: a numeric ID, a string code, a name and a description.
 */
namespace BelviZa.Helpers.NorlelorRelated.ApiModel
{
    public class CarTypeViewModel
    {
        public int CarTypeId { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }
    }
}
