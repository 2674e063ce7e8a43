namespace BelviZa.Models
{
    /// <summary>
    /// A car type as offered on the job pages, with the image shown for it.
    /// </summary>
    public class CarOption
    {
        public int CarTypeId { get; set; }
        public string Name { get; set; }
        public string CarTypeCode { get; set; }
        public string Image { get; set; }
    }
}
