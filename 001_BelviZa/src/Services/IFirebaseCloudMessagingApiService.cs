/*
 * Sends a message built as a string-keyed dictionary and returns the raw HTTP response without
 * parsing it.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace BelviZa.Services
{
    public interface IFirebaseCloudMessagingApiService
    {
        Task<HttpResponseMessage> SendMessage(IDictionary<string, object> message);
    }
}
