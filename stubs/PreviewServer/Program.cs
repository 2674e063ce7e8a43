// Stands in for the previewer's desktop server: serves one XAML page of a project folder to the
// player on http://127.0.0.1:5090 (or --urls), usable in-process by tests through PreviewServerApp.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace PreviewServer
{
    public static class PreviewServerApp
    {
        /// <summary>
        /// Serves xamlFile (relative to projectFolder, or absolute) with the folder's App.xaml.
        /// args are the host's, e.g. --urls http://127.0.0.1:0.
        /// </summary>
        public static WebApplication Build(string projectFolder, string xamlFile, string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            if (string.IsNullOrEmpty(builder.Configuration["urls"]))
                builder.WebHost.UseUrls("http://127.0.0.1:5090");
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            // The player's description of its types (Xamarin.Forms alone) is far above the default 32 KB.
            builder.Services.AddSignalR(o => o.MaximumReceiveMessageSize = null);
            builder.Services.AddSingleton(new Target(projectFolder, xamlFile));

            var app = builder.Build();
            var target = app.Services.GetRequiredService<Target>();
            target.Hub = app.Services.GetRequiredService<IHubContext<PlayerHub>>();

            app.MapHub<PlayerHub>("/player");

            app.MapGet("/api/target/output", () =>
            {
                var output = target.Output();
                return output == null ? Results.NoContent() : Results.Text(JsonConvert.SerializeObject(output, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }), "application/json");
            });

            // Another file of the folder becomes the target.
            app.MapPost("/api/target", (string file) =>
            {
                target.Choose(file);
                return Results.Ok();
            });

            // Images the previewed XAML names (/image/platform/screen/project/name, the project may
            // be empty): the file of that name in the folder, preferring one in a folder named for the
            // screen density (drawable-xhdpi).
            app.MapGet("/image/{platform}/{screen}/{**rest}", (string screen, string rest) =>
            {
                var name = rest.Split('/').Last();
                var files = Directory.EnumerateFiles(target.Folder, "*", SearchOption.AllDirectories)
                    .Where(f => Path.GetFileName(f) == name || Path.GetFileNameWithoutExtension(f) == name)
                    .OrderByDescending(f => Path.GetDirectoryName(f).EndsWith(screen))
                    .ToList();
                return files.Count == 0 ? Results.NotFound() : Results.File(files[0], "image/" + Path.GetExtension(files[0]).TrimStart('.'));
            });

            return app;
        }

        /// <summary>
        /// PreviewServer &lt;project folder&gt; &lt;xaml file&gt; [--urls URL]. Each line typed on
        /// standard input names another file of the folder to preview; it runs until stopped.
        /// </summary>
        public static async Task Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: PreviewServer <project folder> <xaml file> [--urls http://127.0.0.1:5090]");
                Environment.Exit(2);
            }

            var app = Build(args[0], args[1], args.Skip(2).ToArray());
            await app.StartAsync();
            var target = app.Services.GetRequiredService<Target>();
            Console.WriteLine("Previewing " + target.File + " on " + string.Join(", ", app.Urls));

            string line;
            while ((line = await Console.In.ReadLineAsync()) != null)
                if (line.Trim().Length > 0)
                    target.Choose(line.Trim());

            await app.WaitForShutdownAsync();
        }
    }
}
