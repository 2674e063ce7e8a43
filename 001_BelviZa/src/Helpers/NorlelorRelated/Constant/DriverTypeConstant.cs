/*
 * Defines the driver role names as shared string constants, so code compares against one spelling
 * instead of retyping literals.
 */
namespace BelviZa.Helpers.NorlelorRelated.Constant
{
    public static class DriverTypeConstant
    {
        public const string DriverType_DefaultDriver = "DefaultDriver";
        public const string DriverType_ActualDriver = "ActualDriver";
        public const string DriverType_ReferrerDriver = "ReferrerDriver";
    }
}
