// Device stand-in: the console phone's entry point, one command a line on standard input.
using System;
using System.IO;
using Xamarin.Forms;

namespace Device
{
    /// <summary>Runs a Phone over standard input and output, one command a line.</summary>
    public static class Program
    {
        /// <summary>
        /// The app that the phone starts: BelviZa.App, or the previewer's application with --preview.
        /// </summary>
        static Application CreateApp(bool preview) => preview
            ? new UXDivers.Gorilla.SDK.PreviewApp(null, typeof(BelviZa.App).Assembly, typeof(UXDivers.Grial.TabControl).Assembly,
                typeof(FFImageLoading.Forms.CachedImage).Assembly, typeof(Rg.Plugins.Popup.Pages.PopupPage).Assembly,
                typeof(Xamarin.Forms.GoogleMaps.Map).Assembly)
            : (Application)new BelviZa.App();

        public static void Main(string[] args)
        {
            var preview = Array.IndexOf(args, "--preview") >= 0;
            using (var phone = new Phone(Path.Combine(AppContext.BaseDirectory, preview ? "preview-data" : "phone-data")))
            {
                Console.Write(phone.Start(() => CreateApp(preview)));
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    Console.Write(phone.Do(line));
                    if (line.Trim() == "quit")
                        break;
                }
            }
        }
    }
}
