// Stands in for the app's booking backend, the Google Maps web API, FCM's send API and the dobhub SignalR hub:
// one ASP.NET Core program on http://127.0.0.1:5080 (or --urls), usable in-process by tests through ServerApp.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace Server
{
    public static class ServerApp
    {
        /// <summary>
        /// Builds the server with fresh state from the seed. Tests pass e.g. --urls http://127.0.0.1:0, start it,
        /// then read Address(app) and Store(app).
        /// </summary>
        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            if (string.IsNullOrEmpty(builder.Configuration["urls"]))
                builder.WebHost.UseUrls("http://127.0.0.1:5080");
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            builder.Services.AddSingleton(Server.Store.Load());
            builder.Services.AddSignalR();

            var app = builder.Build();
            var store = app.Services.GetRequiredService<Store>();
            app.Use(async (ctx, next) =>
            {
                if (!ctx.Request.Path.StartsWithSegments("/api") && !ctx.Request.Path.StartsWithSegments("/fcm"))
                {
                    await next();
                    return;
                }
                await store.Gate.WaitAsync();
                try
                {
                    await next();
                }
                catch (JsonException e)
                {
                    await Json(new { HttpStatus = "Failed", HttpMessage = "Invalid request body: " + e.Message }, 400).ExecuteAsync(ctx);
                }
                finally
                {
                    store.Gate.Release();
                }
            });

            AccountEndpoints.Map(app);
            BookingEndpoints.Map(app);
            GoogleMapsEndpoints.Map(app);
            FcmEndpoints.Map(app);
            app.MapHub<DobHub>("/dobhub");
            return app;
        }

        /// <summary>The address the started server listens on (the real port when started on port 0).</summary>
        public static string Address(WebApplication app) =>
            app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();

        public static Store Store(WebApplication app) => app.Services.GetRequiredService<Store>();

        /// <summary>Newtonsoft with the C# property names, as the app's callers parse.</summary>
        public static IResult Json(object value, int status = 200) =>
            Results.Text(JsonConvert.SerializeObject(value), "application/json", Encoding.UTF8, status);

        public static IResult Status(string status, string message, int code = 200) =>
            Json(new { HttpStatus = status, HttpMessage = message }, code);

        public static IResult Failed(string message, int code = 400) => Status("Failed", message, code);

        /// <summary>Reads a JSON body; Newtonsoft binds the keys case-insensitively.</summary>
        public static async Task<T> Body<T>(HttpRequest request)
        {
            using (var reader = new StreamReader(request.Body))
                return JsonConvert.DeserializeObject<T>(await reader.ReadToEndAsync());
        }

        /// <summary>The driver that the request's Bearer token belongs to, or null.</summary>
        public static Driver Me(this HttpContext ctx)
        {
            var store = ctx.RequestServices.GetRequiredService<Store>();
            var header = ctx.Request.Headers.Authorization.ToString();
            if (!header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
                return null;
            return store.Tokens.TryGetValue(header.Substring(7).Trim(), out var id) ? store.Driver(id) : null;
        }

        /// <summary>Endpoints of this group answer 401 without a valid Bearer token.</summary>
        public static RouteGroupBuilder Authorized(this WebApplication app) =>
            app.MapGroup("").AddEndpointFilter(async (context, next) =>
                context.HttpContext.Me() == null
                    ? Json(new { HttpStatus = "Unauthorized", HttpMessage = "Please login first" }, 401)
                    : await next(context));

        /// <summary>The server's own base URL as the caller reached it, for file links.</summary>
        public static string BaseUrl(this HttpRequest request) => $"{request.Scheme}://{request.Host}/";
    }

    public static class Program
    {
        public static void Main(string[] args) => ServerApp.Build(args).Run();
    }
}
