/*
 * Looks up a booking by reference number and returns the raw HTTP response without parsing it.
 */
using System.Net.Http;
using System.Threading.Tasks;

namespace BelviZa.Services
{
    public interface IBookingApiService
    {
        Task<HttpResponseMessage> GetBookingInfo(string bookingReferenceNo);
    }
}
