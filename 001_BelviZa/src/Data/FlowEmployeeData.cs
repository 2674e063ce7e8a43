namespace BelviZa
{
    /// <summary>
    /// An employee shown on the dashboard pages.
    /// </summary>
    public class FlowEmployeeData
    {
        public string Name { get; set; }
        public string Position { get; set; }
    }
}
