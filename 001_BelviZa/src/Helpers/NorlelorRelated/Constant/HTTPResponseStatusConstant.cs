/*
 * Provides string labels for describing the outcome of an HTTP call, kept in one place so every
 * check uses the same text.
 */
namespace BelviZa.Helpers.NorlelorRelated.Constant
{
    public static class HTTPResponseStatusConstant
    {
        public const string HTTPResponse_Success = "Success";
        public const string HTTPResponse_Failed = "Failed";
        public const string HTTPResponse_Error = "Error";
        /// <summary>
        /// This is the only label with a space, so comparisons must match it exactly.
        /// </summary>
        public const string HTTPResponse_NoDataFound = "No Data Found";
        public const string HTTPResponse_Unauthorized = "Unauthorized";
    }
}
