/*
 * Code, name and description for a booking type, as filled in BookingTypeConstant.
 */
namespace BelviZa.Helpers.NorlelorRelated.ApiModel
{
    public class BookingTypeViewModel
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
