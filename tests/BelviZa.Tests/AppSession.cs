using System;
using System.IO;
using Microsoft.AspNetCore.Builder;
using Server;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BelviZa.Tests
{
    /// <summary>
    /// The server stand-in on a free loopback port and a fresh phone whose app settings point at it.
    /// </summary>
    public sealed class AppSession : IDisposable
    {
        public WebApplication Server { get; }
        public Store Store => ServerApp.Store(Server);
        public global::Device.Phone Phone { get; private set; }
        readonly string dataDir = Path.Combine(Path.GetTempPath(), "belviza-tests", Guid.NewGuid().ToString("N"));

        public AppSession()
        {
            Server = ServerApp.Build(new[] { "--urls", "http://127.0.0.1:0" });
            Server.StartAsync().GetAwaiter().GetResult();
            var url = ServerApp.Address(Server) + "/";
            foreach (var key in new[] { "Service", "GoogleMapsApiUrl", "FcmApiUrl" })
                AppSettingsManager.Settings[key] = url;
            Xamarin.Essentials.Hardware.GeocoderUrl = url;
            Xamarin.Essentials.Hardware.Network = Xamarin.Essentials.NetworkAccess.Internet;
            Phone = new global::Device.Phone(dataDir);
        }

        public string Start() => Phone.Start(() => new App());

        /// <summary>Closes the phone and opens the app again on the same data, as a user restarting it.</summary>
        public string Restart()
        {
            Phone.Dispose();
            Phone = new global::Device.Phone(dataDir);
            return Start();
        }

        /// <summary>Runs the commands one by one and returns all that the phone printed.</summary>
        public string Do(params string[] commands)
        {
            var output = "";
            foreach (var command in commands)
                output += Phone.Do(command);
            return output;
        }

        public string SignIn(string email = "faizal@norlelor.test", string password = "Driver1!") =>
            Do($"type DriverEmail {email}", $"type DriverPass {password}", "tap btnLogin");

        public void Dispose()
        {
            Phone.Dispose();
            Server.StopAsync().GetAwaiter().GetResult();
            Server.DisposeAsync().AsTask().GetAwaiter().GetResult();
        }
    }
}
