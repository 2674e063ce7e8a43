/*
 * Fetches booking details from the ride-sharing API by reference number. Each request builds a new
 * HttpClient that asks for JSON and carries a bearer token read from the application's stored
 * properties.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BelviZa.Services
{
	public class BookingApiService : IBookingApiService
	{
		private string ApiBaseAddress = AppSettingsManager.Settings["Service"];

		private HttpClient CreateClient()
		{
			// The token must already be stored under "Token" before any request, because it is
			// read each time a client is built.
			var client = new HttpClient
			{
				BaseAddress = new Uri(ApiBaseAddress),
				DefaultRequestHeaders =
					{
						Authorization = new AuthenticationHeaderValue(
							"Bearer",
							Application.Current.Properties["Token"].ToString())
					}
			};

			client.DefaultRequestHeaders.Accept.Clear();
			client.DefaultRequestHeaders.TryAddWithoutValidation("Content-Type", "application/json");
			client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
			return client;
		}

		public async Task<HttpResponseMessage> GetBookingInfo(string bookingReferenceNo)
		{
			HttpResponseMessage responseMessage = null;

			using (HttpClient httpClient = this.CreateClient())        
			{
				// The reference number goes into the query string unescaped. The caller gets the
				// response unread and must check its status itself.
				responseMessage = await httpClient.GetAsync($"api/RideSharing/RideShare/GetBookingInfo?bookingReferenceNo={bookingReferenceNo}").ConfigureAwait(false);
			}
			
			return responseMessage;
		}
	}
}
