// Stands in for FCM's legacy send API (POST /fcm/send) and for the dobhub SignalR hub that relays tracking messages.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.SignalR;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using static Server.ServerApp;

namespace Server
{
    public static class FcmEndpoints
    {
        static readonly Regex TopicTerm = new Regex(@"'[a-zA-Z0-9\-_.~%]+'\s+in\s+topics");

        public static void Map(WebApplication app)
        {
            var store = app.Services.GetService(typeof(Store)) as Store;

            app.MapPost("/fcm/send", async (HttpRequest req) =>
            {
                // Any Authorization header that starts with "key=" and has something after it is
                // accepted. FCM's legacy API checks the server key itself and answers 401 to a
                // wrong one.
                if (!req.Headers.Authorization.ToString().StartsWith("key=") || req.Headers.Authorization.ToString().Length <= 4)
                    return Results.Text("Unauthorized", "text/plain", null, 401);
                string body;
                using (var reader = new StreamReader(req.Body))
                    body = await reader.ReadToEndAsync();
                JObject message;
                try
                {
                    message = JObject.Parse(body);
                }
                catch (JsonException e)
                {
                    return Results.Text("JSON_PARSING_ERROR: " + e.Message, "text/plain", null, 400);
                }
                var to = (string)message["to"];
                var condition = (string)message["condition"];
                var ids = message["registration_ids"]?.ToObject<List<string>>();
                if (to == null && condition == null && ids == null)
                    return Results.Text("Must use either \"registration_ids\" field or \"to\" field or \"condition\" field", "text/plain", null, 400);
                if (condition != null && !ValidCondition(condition))
                    return Json(new { error = "InvalidParameters: Invalid condition expression provided." }, 400);

                var id = (long)store.FcmMessages.Count + 1;
                var kept = new FcmMessage
                {
                    MessageId = (6000000000000000000 + id).ToString(), To = to, Condition = condition, RegistrationIds = ids,
                    Data = (message["data"] as JObject)?.Properties().ToDictionary(p => p.Name, p => p.Value.Type == JTokenType.String ? (string)p.Value : p.Value.ToString(Formatting.None)),
                    Notification = (message["notification"] as JObject)?.Properties().ToDictionary(p => p.Name, p => (string)p.Value),
                    Json = body,
                };
                store.FcmMessages.Add(kept);
                Console.WriteLine($"[fcm] {condition ?? to ?? string.Join(",", ids)}: {message["data"]?.ToString(Formatting.None)}");

                // Topics and conditions get a message id; device tokens get FCM's multicast reply.
                if (condition != null || to.StartsWith("/topics/"))
                    return Json(new { message_id = 6000000000000000000 + id });
                // Every token is reported as a success, with failure always 0. FCM instead reports
                // each unknown or malformed token as a failure, with an error such as
                // NotRegistered or InvalidRegistration in its results entry.
                var tokens = ids ?? new List<string> { to };
                return Json(new
                {
                    multicast_id = 7000000000000000000 + id,
                    success = tokens.Count,
                    failure = 0,
                    canonical_ids = 0,
                    results = tokens.Select((t, i) => new { message_id = $"0:{1700000000000 + id}%{i:x8}" }).ToList(),
                });
            });
        }

        /// <summary>FCM's topic conditions: up to five "'topic' in topics" terms joined by &amp;&amp; and ||, with parentheses.</summary>
        static bool ValidCondition(string condition)
        {
            var terms = TopicTerm.Matches(condition).Count;
            var rest = Regex.Replace(TopicTerm.Replace(condition, "T"), @"[\s()]", "");
            return terms > 0 && terms <= 5 && Regex.IsMatch(rest, @"^!?T((&&|\|\|)!?T)*$");
        }
    }

    /// <summary>Relays SendMessage(user, message) to the other clients as ReceiveMessage(message).</summary>
    public class DobHub : Hub
    {
        readonly Store store;

        public DobHub(Store store)
        {
            this.store = store;
        }

        public async Task SendMessage(string user, string message)
        {
            await store.Gate.WaitAsync();
            try
            {
                store.HubMessages.Add(new HubMessage { User = user, Message = message });
            }
            finally
            {
                store.Gate.Release();
            }
            await Clients.Others.SendAsync("ReceiveMessage", message);
        }
    }
}
