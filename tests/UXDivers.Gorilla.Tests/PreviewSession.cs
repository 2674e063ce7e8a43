using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using PreviewServer;
using UXDivers.Gorilla;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace UXDivers.Gorilla.Tests
{
    /// <summary>
    /// The preview server stand-in on a free loopback port, serving a file of a folder, and a fresh
    /// phone running the previewer with the app's assemblies known, as the device's --preview does.
    /// </summary>
    public sealed class PreviewSession : IDisposable
    {
        public static readonly string BelviZaSrc = Path.GetFullPath(Path.Combine(Here(), "../../../001_BelviZa/src"));

        public WebApplication Server { get; }
        public Target Target => Server.Services.GetRequiredService<Target>();
        public string Address { get; }
        public global::Device.Phone Phone { get; }

        public PreviewSession(string folder, string file)
        {
            Server = PreviewServerApp.Build(folder, file, new[] { "--urls", "http://127.0.0.1:0" });
            Server.StartAsync().GetAwaiter().GetResult();
            Address = Server.Urls.First() + "/";
            Phone = new global::Device.Phone(Path.Combine(Path.GetTempPath(), "gorilla-tests", Guid.NewGuid().ToString("N")));
            Phone.Start(() => new SDK.PreviewApp(null, typeof(BelviZa.App).Assembly, typeof(Grial.TabControl).Assembly,
                typeof(FFImageLoading.Forms.CachedImage).Assembly, typeof(Rg.Plugins.Popup.Pages.PopupPage).Assembly,
                typeof(Xamarin.Forms.GoogleMaps.Map).Assembly));
        }

        /// <summary>Types the server's address on the connection page and taps Connect, then waits for the page.</summary>
        public string Connect() => Do($"type ServerAddress {Address}", "tap Connect", "wait 1500");

        /// <summary>Runs the commands one by one and returns all that the phone printed.</summary>
        public string Do(params string[] commands) => string.Concat(commands.Select(Phone.Do));

        /// <summary>
        /// Waits (up to 20 s) until the screen shows the text, or the phone printed it, and returns that; the
        /// output of the commands that started the work is given where the text may already be in it.
        /// </summary>
        public string ShowWhen(string text, string output = "")
        {
            var screen = output;
            for (var i = 0; i < 40 && !screen.Contains(text); i++)
                screen = Do("wait 500", "show");
            return screen;
        }

        /// <summary>Lets the phone go on (up to 20 s) until the server holds what the player sent in the background.</summary>
        public void Until(Func<Target, bool> received)
        {
            for (var i = 0; i < 40 && !received(Target); i++)
                Do("wait 500");
        }

        static string Here([CallerFilePath] string path = null) => path;

        public void Dispose()
        {
            // The Coordinator lives as long as the process: the next session starts disconnected.
            Coordinator.Instance?.Disconnect(true);
            Phone.Do("wait 500");
            Phone.Dispose();
            Server.StopAsync().GetAwaiter().GetResult();
            Server.DisposeAsync().AsTask().GetAwaiter().GetResult();
        }
    }
}
