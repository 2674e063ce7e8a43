namespace BelviZa
{
    /// <summary>
    /// Binding context of the home dashboard; Employee may be null.
    /// </summary>
    public class EmployeePerformanceDashboardViewModel
    {
        public EmployeePerformanceDashboardViewModel(FlowEmployeeData employee)
        {
            Employee = employee;
        }

        public FlowEmployeeData Employee { get; }
    }
}
