/*
 * Describes one payment option by its numeric id, name and description.
 */
namespace BelviZa.Helpers.NorlelorRelated.ApiModel
{
    public class PaymentOptionViewModel
    {
        public int PaymentOptionId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
