using Xamarin.Essentials;

namespace BelviZa.Helpers.NorlelorRelated
{
    /// <summary>
    /// State shared by every page: the backend address and the driver's activation flag.
    /// </summary>
    public static class NorlelorGlobalClass
    {
        /// <summary>
        /// Base address of the backend, ending in '/', so that relative paths can be appended.
        /// </summary>
        public static string API_BaseURL { get; set; }

        /// <summary>
        /// Last activation status the server reported; false until one arrives.
        /// </summary>
        public static bool IsDriverActive { get; set; }

        public static bool IsInternetOn()
        {
            return Connectivity.NetworkAccess == NetworkAccess.Internet;
        }
    }
}
