/*
 * Runs the previewer on a simulated phone against a preview server through PreviewSession. Each
 * test writes a project folder of XAML, resx and JSON files, then checks what the phone shows or
 * what the server's Target received. Culture tests pick a culture in Settings and then tap
 * ShowPage to build the page again. Because the chosen culture is process-wide, each test uses
 * culture codes of its own. The small Label and NavigationPage subclasses give the tests types
 * from this test assembly, which was not among the assemblies handed to the previewer when the
 * session started.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xunit;

namespace UXDivers.Gorilla.Tests
{
    /// <summary>A navigation page class that only has a parameterless constructor.</summary>
    public class PlainNavigationPage : NavigationPage
    {
    }

    /// <summary>A label class of an assembly that the player was not given, and one derived from it.</summary>
    public class PlainLabel : Label
    {
    }

    /// <summary>
    /// Derives from PlainLabel so that its XAML template can have PlainLabel as its root, which
    /// must then be found in this test assembly.
    /// </summary>
    public class TitleLabel : PlainLabel
    {
    }

    /// <summary>
    /// The player's sessions share its process-wide state (the chosen culture): each test uses its own cultures.
    /// </summary>
    public class PlayerTests
    {
        /// <summary>
        /// Namespace declaration placed on each element of an app type, mapping the local prefix to
        /// the app assembly's namespace.
        /// </summary>
        const string Local = @" xmlns:local=""clr-namespace:BelviZa;assembly=BelviZa""";

        /// <summary>
        /// Builds on PreviewTests.Folder, which writes App.xaml and a Page.xaml with the body
        /// inside a StackLayout, then writes each extra file beside them. An extra file named
        /// App.xaml or Page.xaml overwrites the one already written.
        /// </summary>
        static string Folder(string body, params (string name, string text)[] files)
        {
            var folder = PreviewTests.Folder(body);
            foreach (var (name, text) in files)
                File.WriteAllText(Path.Combine(folder, name), text);
            return folder;
        }

        /// <summary>
        /// A minimal resource file with one Hello entry. The culture tests write it as Strings.resx
        /// and once more under a culture suffix.
        /// </summary>
        static string Resx(string hello) => $"<root><data name=\"Hello\"><value>{hello}</value></data></root>";

        [Fact]
        public void TheServerJudgesTheTypesThatThePlayerDescribed()
        {
            // RoundedLabel is taken from the app assembly and NoSuchView from nowhere, so one
            // error is expected. Target.Types must then list both the app assembly and
            // Xamarin.Forms.Core.
            var folder = Folder($@"<local:RoundedLabel{Local} x:Name=""Round"" Text=""Hi"" /><local:NoSuchView{Local} />");
            using (var s = new PreviewSession(folder, "Page.xaml"))
            {
                s.Connect();
                var screen = s.ShowWhen("Errors (1)");
                Assert.Contains("Type NoSuchView not found", screen);
                Assert.True(s.Target.Types.HasAssembly("BelviZa") && s.Target.Types.HasAssembly("Xamarin.Forms.Core"));
            }
        }

        [Fact]
        public void AnAssemblyThePlayerDidNotDescribeIsReportedAndThenUsed()
        {
            // Location is in Xamarin.Essentials, which was not among the assemblies given to the
            // previewer. Its constructor arguments make Latitude 3.5, which the binding must show
            // once that assembly is known.
            var folder = Folder(@"<StackLayout.Resources><ess:Location xmlns:ess=""clr-namespace:Xamarin.Essentials;assembly=Xamarin.Essentials"" x:Key=""Here"">
  <x:Arguments><x:Double>3.5</x:Double><x:Double>101.5</x:Double></x:Arguments></ess:Location></StackLayout.Resources>
  <Label x:Name=""Lat"" Text=""{Binding Latitude, Source={StaticResource Here}}"" />");
            using (var s = new PreviewSession(folder, "Page.xaml"))
            {
                s.Connect();
                Assert.Contains("label Lat: 3.5", s.ShowWhen("Lat: 3.5"));
                Assert.True(s.Target.Types.HasAssembly("Xamarin.Essentials"));
            }
        }

        [Fact]
        public void SampleDataFollowsTheChosenCulture()
        {
            // Page.json gives the default binding context and, per culture code, data for that
            // culture: Driver.Name is Ana by default and Ana (es) once es is picked.
            var folder = Folder(@"<Label x:Name=""Who"" Text=""{Binding Driver.Name}"" />",
                ("Strings.resx", Resx("Hello")), ("Strings.es.resx", Resx("Hola")),
                ("Page.json", @"{ ""bindingContext"": { ""Driver"": { ""Name"": ""Ana"" } }, ""cultures"": { ""es"": { ""Driver"": { ""Name"": ""Ana (es)"" } } } }"));
            using (var s = new PreviewSession(folder, "Page.xaml"))
            {
                s.Connect();
                Assert.Contains("label Who: Ana", s.ShowWhen("Who: Ana"));
                // The picker lists default plus es, the culture that has both its own resx and its
                // own sample data.
                Assert.Contains("picker Culture: default [default | es]", s.Do("tap Settings", "show"));
                // ShowPage must follow the pick for the page to be built again with the es data.
                Assert.Contains("label Who: Ana (es)", s.Do("pick Culture es", "tap ShowPage", "show"));
            }
        }

        /// <summary>
        /// Three preview.json cases: wrapping the page in a NavigationPage, wrapping it in a class
        /// named by its assembly-qualified name, and mapping Entry to Editor for forms clients. The
        /// last case leaves the page unwrapped and shows the field as an editor.
        /// </summary>
        [Theory]
        [InlineData(@"{ ""withinNavigationPage"": true }", "NavigationPage > ContentPage", "entry Field")]
        [InlineData(@"{ ""withinNavigationPage"": true, ""navigationPageClass"": ""UXDivers.Gorilla.Tests.PlainNavigationPage, UXDivers.Gorilla.Tests"" }", "PlainNavigationPage > ContentPage", "entry Field")]
        [InlineData(@"{ ""clients"": [ { ""kind"": ""forms"", ""mappings"": { ""Xamarin.Forms.Entry"": ""Xamarin.Forms.Editor"" } } ] }", "main page: ContentPage \"Sample\"", "editor Field")]
        public void PreviewOptionsWrapThePageAndMapTypes(string options, string page, string field)
        {
            using (var s = new PreviewSession(Folder(@"<Entry x:Name=""Field"" Text=""x"" />", ("preview.json", options)), "Page.xaml"))
            {
                var screen = s.Connect() + s.ShowWhen("Field");
                Assert.Contains(page, screen);
                Assert.Contains(field, screen);
            }
        }

        /// <summary>
        /// The app type's XAML file is read for its root. MyPassengerTemplate rooted at ContentView
        /// renders. Rooted at Grid, it gives a type mismatch. PinchToZoomContainer with a
        /// ContentView root gives the empty Content error.
        /// </summary>
        [Theory]
        [InlineData("MyPassengerTemplate", "ContentView", "label Shown")]
        [InlineData("MyPassengerTemplate", "Grid", "Types do not match")]
        [InlineData("PinchToZoomContainer", "ContentView", "ContentView.Content property can't be empty")]
        public void AProjectTypeMustStillBeWhatItsXamlSays(string type, string root, string expected)
        {
            var template = $@"<{root} xmlns=""http://xamarin.com/schemas/2014/forms"" xmlns:x=""http://schemas.microsoft.com/winfx/2009/xaml"" x:Class=""BelviZa.{type}""><Label Text=""T"" /></{root}>";
            // This App.xaml replaces the default one, so its resources hold a FontIcon label style
            // instead of the Greeting string.
            var app = @"<Application xmlns=""http://xamarin.com/schemas/2014/forms"" xmlns:x=""http://schemas.microsoft.com/winfx/2009/xaml"">
  <Application.Resources><Style x:Key=""FontIcon"" TargetType=""Label"" /></Application.Resources></Application>";
            // The Shown label is a marker: the first case waits for it, while the others wait for
            // their error text.
            var folder = Folder($@"<Label x:Name=""Shown"" Text=""ok"" /><local:{type}{Local} />", (type + ".xaml", template), ("App.xaml", app));
            using (var s = new PreviewSession(folder, "Page.xaml"))
            {
                s.Connect();
                Assert.Contains(expected, s.ShowWhen(expected));
            }
        }

        [Fact]
        public void AProjectTypeMayDeriveFromAnAssemblyThatLoadsByName()
        {
            // Maps the t prefix to this test assembly, which the previewer was not given, so its
            // types must be found by loading the assembly by name.
            const string tests = @" xmlns:t=""clr-namespace:UXDivers.Gorilla.Tests;assembly=UXDivers.Gorilla.Tests""";
            var template = $@"<t:PlainLabel{tests} xmlns:x=""http://schemas.microsoft.com/winfx/2009/xaml"" x:Class=""UXDivers.Gorilla.Tests.TitleLabel"" Text=""T"" />";
            var folder = Folder($@"<Label x:Name=""Shown"" Text=""ok"" /><t:TitleLabel{tests} />", ("TitleLabel.xaml", template));
            using (var s = new PreviewSession(folder, "Page.xaml"))
            {
                s.Connect();
                Assert.Contains("label Shown", s.ShowWhen("label Shown"));
            }
        }

        [Fact]
        public void AMissingImageShowsTheErrorImageUntilAGoodNameComes()
        {
            // The default data names a missing image, so the error image shows and the background
            // becomes #F0EFEF. Under fr the name is logo.png, which is written into the folder, so
            // the image loads and the red background returns.
            var folder = Folder(@"<Image x:Name=""Logo"" Source=""{Binding Photo}"" BackgroundColor=""Red"" />",
                ("Strings.resx", Resx("Hello")), ("Strings.fr.resx", Resx("Bonjour")),
                ("Page.json", @"{ ""bindingContext"": { ""Photo"": ""missing.png"" }, ""cultures"": { ""fr"": { ""Photo"": ""logo.png"" } } }"));
            // The file exists before the session starts, so only the culture switch decides which
            // name is asked for.
            File.WriteAllBytes(Path.Combine(folder, "logo.png"), Png);
            using (var s = new PreviewSession(folder, "Page.xaml"))
            {
                s.Connect();
                Assert.Contains("gorilla-error-image.png", s.ShowWhen("error-image"));
                Assert.Equal(Color.FromHex("#F0EFEF"), Logo().BackgroundColor);
                s.Do("tap Settings", "pick Culture fr", "tap ShowPage");
                var screen = s.ShowWhen("Logo: /");
                Assert.DoesNotContain("error-image", screen);
                Assert.Equal(Color.Red, Logo().BackgroundColor);
            }
        }

        [Fact]
        public void AFailedImageIsTriedAgainAfterTheSlotHadNoImage()
        {
            // The default Photo is null, and under it the name is late.png, a file not written
            // yet.
            var folder = Folder(@"<Image x:Name=""Logo"" Source=""{Binding Photo}"" />",
                ("Strings.resx", Resx("Hello")), ("Strings.it.resx", Resx("Ciao")),
                ("Page.json", @"{ ""bindingContext"": { ""Photo"": null }, ""cultures"": { ""it"": { ""Photo"": ""late.png"" } } }"));
            using (var s = new PreviewSession(folder, "Page.xaml"))
            {
                s.Connect();
                s.ShowWhen("error-image");
                // Switching to it makes late.png fail, and switching back to default leaves the
                // slot with no image. Once the file is written, picking it again must load it
                // rather than keep the earlier failure.
                s.Do("tap Settings", "pick Culture it", "tap ShowPage", "tap Settings", "pick Culture default", "tap ShowPage");
                File.WriteAllBytes(Path.Combine(folder, "late.png"), Png);
                s.Do("tap Settings", "pick Culture it", "tap ShowPage");
                // Waits for the image loader's line and requires that it is not the error image.
                Assert.DoesNotContain("error-image", s.ShowWhen("FFImageLoading"));
            }
        }

        /// <summary>
        /// Image bytes written out as logo.png and late.png for the image tests.
        /// </summary>
        static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVQI12P48ePHfwAJZAPMMqYE6wAAAABJRU5ErkJggg==");

        /// <summary>
        /// Finds the one Image in the main ContentPage's content. The cast throws if the main page
        /// is not a ContentPage, and Single throws if there is no Image or more than one.
        /// </summary>
        static Image Logo() => ((ContentPage)Application.Current.MainPage).Content.LogicalChildren.OfType<Image>().Single();

        [Fact]
        public void ReportsAndLogsReachTheServer()
        {
            // Page.xaml is replaced by a bare ResourceDictionary, whose root is neither a Page nor
            // a View. That error is shown on the phone and also reported to the server.
            var folder = Folder("");
            File.WriteAllText(Path.Combine(folder, "Page.xaml"), @"<ResourceDictionary xmlns=""http://xamarin.com/schemas/2014/forms"" />");
            using (var s = new PreviewSession(folder, "Page.xaml"))
            {
                s.Connect();
                s.ShowWhen("Errors (1)");
                // Reports arrive in the background, so the phone is let run until the server holds
                // at least one.
                s.Until(t => t.Reports.Count > 0);
                Assert.Contains(s.Target.Reports, r => r.Contains("neither a Page nor a View"));
                // The Log sent alert may already be in the taps' output, so that output is handed
                // to ShowWhen. The server must then hold a single, non-empty log.
                Assert.Contains("alert: Log | Log sent.", s.ShowWhen("Log sent.", s.Do("tap Settings", "tap SendLog")));
                Assert.NotEmpty(s.Target.Logs.Single());
            }
        }

        [Fact]
        public void AReportMadeOfflineIsSentOnTheNextConnect()
        {
            // Xamarin.Forms.Page is not a NavigationPage, so wrapping the page fails and an error
            // is shown.
            var options = @"{ ""withinNavigationPage"": true, ""navigationPageClass"": ""Xamarin.Forms.Page, Xamarin.Forms.Core"" }";
            using (var s = new PreviewSession(Folder(@"<Label Text=""x"" />", ("preview.json", options)), "Page.xaml"))
            {
                Assert.Contains("\"Error\"", s.Connect() + s.ShowWhen("Error"));
                s.Do("tap Status", "tap Disconnect");
                s.ShowWhen("ConnectionStatus: Disconnected");
                // ShowPage while disconnected builds the page again and repeats the error, so its
                // report is made with no connection; the wait gives it time.
                s.Do("tap Status", "tap ShowPage", "wait 500");
                var sent = s.Target.Reports.Count;
                // Taken after the offline report was made, so any newly received report stamped
                // earlier than this is one held back and sent on reconnect.
                var offline = DateTime.UtcNow;
                // Returns to the connection page so Connect can type the address again.
                s.Do("tap Status", "tap Connection");
                s.Connect();
                s.Until(t => t.Reports.Count > sent);
                Assert.Contains(s.Target.Reports.Skip(sent), r => JObject.Parse(r).Value<DateTime>("time") < offline);
            }
        }

        [Fact]
        public void SleepDisconnectsAndTheUserConnectsAgainOnWaking()
        {
            var folder = Folder(@"<Label x:Name=""Title"" Text=""Awake"" />");
            using (var s = new PreviewSession(folder, "Page.xaml"))
            {
                s.Connect();
                s.ShowWhen("Title: Awake");
                // Sleep, a pause, then wake ends the connection, and the phone stays on the
                // connection page.
                s.Do("sleep", "wait 500", "wake");
                Assert.Contains("ConnectionStatus: Disconnected", s.ShowWhen("ConnectionStatus: Disconnected"));
                // A plain tap of Connect, with no address typed again, must bring the page back.
                s.Do("tap Connect");
                Assert.Contains("Title: Awake", s.ShowWhen("Title: Awake"));
            }
        }

        [Fact]
        public void RecommendationsShowAfterThePage()
        {
            // Name sits at the top level of Page.json instead of under bindingContext, which the
            // previewer flags in a Recommendations alert after the page. The connect output is
            // passed in because it may already hold that alert.
            var folder = Folder(@"<Label x:Name=""Title"" Text=""{Binding Name}"" />", ("Page.json", @"{ ""Name"": ""Ana"" }"));
            using (var s = new PreviewSession(folder, "Page.xaml"))
            {
                Assert.Contains("alert: Recommendations | The sample data Page.json has no bindingContext.", s.ShowWhen("alert: Recommendations", s.Connect()));
            }
        }
    }
}
