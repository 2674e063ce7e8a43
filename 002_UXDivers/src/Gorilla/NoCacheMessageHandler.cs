using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace UXDivers.Gorilla
{
	/// <summary>
	/// Asks servers and proxies on the way for a fresh answer: previewed images change while the
	/// user edits them under the same URL.
	/// </summary>
	internal class NoCacheMessageHandler : DelegatingHandler
	{
		public NoCacheMessageHandler()
			: base(new HttpClientHandler())
		{
		}

		protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
		{
			request.Headers.CacheControl = new CacheControlHeaderValue { NoCache = true, NoStore = true };
			request.Headers.Pragma.ParseAdd("no-cache");
			return base.SendAsync(request, cancellationToken);
		}
	}
}
