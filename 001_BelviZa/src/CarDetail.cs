namespace BelviZa
{
    /// <summary>
    /// Stored car details as JSON text gives them; names follow the JSON keys.
    /// </summary>
    public class CarDetail
    {
        public string make { get; set; }
        public string model { get; set; }
        public string no_plat { get; set; }
        public string color { get; set; }
        public string engine_capacity { get; set; }
    }
}
