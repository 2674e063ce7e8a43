namespace BelviZa
{
    /// <summary>
    /// Constants for assembly metadata of the UI kit.
    /// </summary>
    public static class AssemblyGlobal
    {
        public const string Company = "UXDivers";

        public const string ProductLine = "Grial UIKit";

        public const string Year = "2017";

        public const string Copyright = "UXDivers - 2017";

        public const string Configuration = "Release";
    }
}
