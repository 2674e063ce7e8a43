/*
 * Posts a message dictionary as JSON to the Firebase Cloud Messaging send endpoint. Each call
 * builds a new HttpClient whose Authorization header carries the server key constant.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace BelviZa.Services
{
	public class FirebaseCloudMessagingApiService : IFirebaseCloudMessagingApiService
	{
		private string ApiBaseAddress = AppSettingsManager.Settings["FcmApiUrl"];
		private const string FcmServerKey = "key=YOUR_FCM_SERVER_KEY";

		private HttpClient CreateClient()
		{
			var client = new HttpClient
			{
				BaseAddress = new Uri(ApiBaseAddress)
			};

			client.DefaultRequestHeaders.Accept.Clear();
			// The "key=" value is added as a raw header string, unlike the typed bearer header in
			// BookingApiService.
			client.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", FcmServerKey);
			client.DefaultRequestHeaders.TryAddWithoutValidation("Content-Type", "application/json");
			client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
			return client;
		}

		public async Task<HttpResponseMessage> SendMessage(IDictionary<string, object> message)
		{
			HttpResponseMessage responseMessage = null;

			using (HttpClient httpClient = this.CreateClient())
			{
				// The dictionary is serialized as-is, so its keys become the top-level fields of
				// the request body.
				var json = JsonConvert.SerializeObject(message);
				// The leading slash resolves against the host root and drops any path in the base
				// address, so a base of host/a/ becomes host/fcm/send.
				responseMessage = await httpClient.PostAsync("/fcm/send", new StringContent(json, System.Text.Encoding.UTF8, "application/json")).ConfigureAwait(false);
			}

			return responseMessage;
		}
	}
}
