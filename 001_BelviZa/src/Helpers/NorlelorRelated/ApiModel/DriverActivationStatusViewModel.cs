/*
 * Pairs a driver's status text with a boolean active flag.
 */
namespace BelviZa.Helpers.NorlelorRelated.ApiModel
{
    public class DriverActivationStatusViewModel
    {
        public string Status { get; set; }
        public bool IsActive { get; set; }

    }
}
