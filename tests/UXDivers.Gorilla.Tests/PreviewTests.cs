/*
 * Tests the preview connection end to end through PreviewSession. It covers connecting and
 * disconnecting, showing a page of the app's source folder with its App.xaml resources, and
 * following edits of the previewed file on disk. It also covers showing and then clearing a parse
 * error, and leaving the status page when the server pushes an update itself. Folder and Page
 * build a throwaway project for these tests and for PlayerTests: a fresh folder under the temp
 * directory holding App.xaml and a ContentPage whose body sits inside a StackLayout.
 */
using System;
using System.IO;
using Microsoft.AspNetCore.SignalR;
using Newtonsoft.Json;
using Xunit;

namespace UXDivers.Gorilla.Tests
{
    public class PreviewTests
    {
        /// <summary>
        /// The default App.xaml defines a Greeting string, so a page using it shows that App
        /// resources reach the preview.
        /// </summary>
        const string App = @"<Application xmlns=""http://xamarin.com/schemas/2014/forms"" xmlns:x=""http://schemas.microsoft.com/winfx/2009/xaml"" x:Class=""T.App"">
  <Application.Resources><x:String x:Key=""Greeting"">Hello from App.xaml</x:String></Application.Resources>
</Application>";

        /// <summary>
        /// The page's Title is Sample, which the Entry-to-Editor case of PlayerTests expects on its
        /// main page line.
        /// </summary>
        internal static string Page(string body) => @"<ContentPage xmlns=""http://xamarin.com/schemas/2014/forms"" xmlns:x=""http://schemas.microsoft.com/winfx/2009/xaml"" x:Class=""T.Page"" Title=""Sample"">
  <StackLayout>" + body + @"</StackLayout>
</ContentPage>";

        /// <summary>A project folder with App.xaml and Page.xaml written by the test.</summary>
        internal static string Folder(string pageBody, string app = App)
        {
            // A new GUID per call keeps the tests from sharing files.
            var folder = Path.Combine(Path.GetTempPath(), "gorilla-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "App.xaml"), app);
            File.WriteAllText(Path.Combine(folder, "Page.xaml"), Page(pageBody));
            return folder;
        }

        [Fact]
        public void ConnectsAndDisconnects()
        {
            using (var s = new PreviewSession(PreviewSession.BelviZaSrc, "LoginDriver.xaml"))
            {
                // Before Connect, the phone sits on the connection page and is disconnected.
                Assert.Contains("ConnectionStatus: Disconnected", s.Do("show"));
                s.Connect();
                s.ShowWhen("btnLogin");
                s.Do("tap Status", "tap Disconnect");
                var screen = s.ShowWhen("ConnectionStatus: Disconnected");
                Assert.Contains("Connect to the preview server", screen);
                Assert.Contains("ConnectionStatus: Disconnected", screen);
            }
        }

        [Fact]
        public void PreviewsAnAppPageWithTheAppResources()
        {
            using (var s = new PreviewSession(PreviewSession.BelviZaSrc, "LoginDriver.xaml"))
            {
                s.Connect();
                var screen = s.ShowWhen("btnLogin");
                Assert.Contains("entry DriverEmail", screen);
                Assert.Contains("label: Driver Login", screen);
            }
        }

        [Fact]
        public void AnEditOfTheFileUpdatesThePage()
        {
            var folder = Folder(@"<Label x:Name=""Title"" Text=""{StaticResource Greeting}"" />");
            using (var s = new PreviewSession(folder, "Page.xaml"))
            {
                s.Connect();
                Assert.Contains("label Title: Hello from App.xaml", s.ShowWhen("Title"));
                // Rewriting the file while connected is enough: the new page arrives without any
                // command from the phone.
                File.WriteAllText(Path.Combine(folder, "Page.xaml"), Page(@"<Label x:Name=""Title"" Text=""Edited"" />"));
                Assert.Contains("label Title: Edited", s.ShowWhen("Title: Edited"));
            }
        }

        [Fact]
        public void ABrokenFileShowsTheErrorUntilItIsMended()
        {
            var folder = Folder(@"<Label x:Name=""Title"" Text=""Fine"" />");
            using (var s = new PreviewSession(folder, "Page.xaml"))
            {
                s.Connect();
                s.ShowWhen("Title: Fine");
                // Without the closing slash the Label is never closed, so the XAML is malformed.
                // The status page then names the file and counts one error.
                File.WriteAllText(Path.Combine(folder, "Page.xaml"), Page(@"<Label x:Name=""Title"" Text=""Fine"" >"));
                var screen = s.ShowWhen("Errors (1)");
                Assert.Contains("\"Status\"", screen);
                Assert.Contains("Page.xaml", screen);
                File.WriteAllText(Path.Combine(folder, "Page.xaml"), Page(@"<Label x:Name=""Title"" Text=""Mended"" />"));
                Assert.Contains("label Title: Mended", s.ShowWhen("Title: Mended"));
            }
        }

        [Fact]
        public void AnUpdateWithoutAnErrorListLeavesTheStatusPage()
        {
            // The file starts malformed, so the phone waits on the status page.
            var folder = Folder(@"<Label x:Name=""Title"" Text=""Fine"" >");
            using (var s = new PreviewSession(folder, "Page.xaml"))
            {
                s.Connect();
                s.ShowWhen("Errors (1)");
                // A hand-built update is marked statusOk with new XAML but carries no error list.
                // It is sent over the SignalR hub as targetUpdated, and null fields are dropped
                // from the JSON, so the message lacks the list entirely.
                var update = new PreviewServer.Payload { targetId = 1000, processedFiles = new[] { s.Target.File }, xamlAffected = true, statusOk = true,
                    xaml = @"<ContentPage xmlns=""http://xamarin.com/schemas/2014/forms""><Label Text=""Mended"" /></ContentPage>" };
                s.Target.Hub.Clients.All.SendAsync("targetUpdated", JsonConvert.SerializeObject(update, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore })).Wait();
                Assert.Contains("label: Mended", s.ShowWhen("label: Mended"));
            }
        }
    }
}
