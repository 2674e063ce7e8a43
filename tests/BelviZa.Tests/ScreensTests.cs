/*
 * Drives the app on a simulated phone through AppSession: a test signs in with HomeTests.Home,
 * opens screens from the Menu tab's list, and checks the text the phone prints. Each command
 * passed to Do returns what the phone printed, and "show" prints the current screen. A test
 * therefore reads a screen's content by issuing "show" after the commands that navigate. Every
 * test here creates its AppSession in a using block, so the session is disposed even when an
 * assertion fails.
 */
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace BelviZa.Tests
{
    /// <summary>
    /// The screens reached through the Menu tab's list, the walkthroughs, the job board's articles,
    /// the photo picker popup and the terms document of the registration form.
    /// </summary>
    public class ScreensTests
    {
        /// <summary>Signs in, opens the Menu tab and chooses each row in turn; returns what the phone printed.</summary>
        static string OpenFromMenu(AppSession s, params string[] rows)
        {
            // Signing in first means the Menu tab tapped below is the one in the signed-in tabs.
            HomeTests.Home(s);
            // Builds a single command list. For rows "Walkthroughs", "Walkthrough" it becomes tap
            // Menu, select list Walkthroughs, select list Walkthrough. With no rows, only the Menu
            // tab is tapped.
            return s.Do(new[] { "tap Menu" }.Concat(rows.Select(r => "select list " + r)).ToArray());
        }

        /// <summary>
        /// Each case gives the text the navigation output must contain (the pushed screen or
        /// popup), then the text the following show must contain, then the menu rows picked in
        /// order. With one row the opened item is a list page; with two it is a screen or popup
        /// reached from that list.
        /// </summary>
        [Theory]
        [InlineData("NavigationFlatListPage \"Flat List\"", "The tour over background images", "Walkthroughs")]
        [InlineData("WalkthroughPage > WalkthroughStepItemTemplate", "Welcome to the driver app.", "Walkthroughs", "Walkthrough")]
        [InlineData("WalkthroughFlatPage > WalkthroughFlatStepItemTemplate", "Welcome to the driver app.", "Walkthroughs", "Walkthrough Flat")]
        [InlineData("WalkthroughVariantPage > WalkthroughVariantStepItemTemplate", "image: walkthrough_phone.png", "Walkthroughs", "Walkthrough Variant")]
        [InlineData("NavigationCardsListPage \"Cards List\"", "Your bookings by date", "Jobs and News")]
        [InlineData("JobPage \"Job Page\"", "list: 2 rows", "Jobs and News", "Job Page")]
        [InlineData("Newsfeed \"Articles\"", "Nothing to show", "Jobs and News", "Newsfeed")]
        [InlineData("HomePage \"NORLELOR\"", "tabs: *[Myself]* [Pendings] [Assigned] [Incoming]", "Jobs and News", "Home")]
        [InlineData("CalendarPage \"Calendar View\"", "screen: CalendarPage", "Jobs and News", "Calendar View")]
        [InlineData("NavigationListWithIconsPage \"Account\"", "Your completed and cancelled trips", "Jobs and News", "Account")]
        [InlineData("popup: PhotoPicker", "picker pickPhoto: (Choose option to upload) [Open Camera | Browse File]", "Jobs and News", "Photo Picker")]
        [InlineData("NavigationListWithImagesPage \"List with Images\"", "image: office.png", "Help Center")]
        [InlineData("HelpCenterPage \"Help Center\"", "Just walk in (No Appointment)", "Help Center", "Help Center")]
        [InlineData("HelpCenterPageCopy \"Help Center\"", "helpdesk@company.example", "Help Center", "Contact Us")]
        public void EachScreenOpensFromTheMenuAndShowsItsContent(string opened, string content, params string[] rows)
        {
            using (var s = new AppSession())
            {
                var output = OpenFromMenu(s, rows);
                Assert.Contains(opened, output);
                // "show" is a separate call so the content is read from the screen as it stands
                // after navigating, not from the navigation output.
                Assert.Contains(content, s.Do("show"));
            }
        }

        /// <summary>
        /// Two Next taps reach the step with Finish. Finishing pops the modal named after the row
        /// without its spaces, so "Walkthrough Flat" expects WalkthroughFlatPage, and the list page
        /// is on screen again.
        /// </summary>
        [Theory]
        [InlineData("Walkthrough")]
        [InlineData("Walkthrough Flat")]
        [InlineData("Walkthrough Variant")]
        public void AWalkthroughStepsThroughToItsEnd(string walkthrough)
        {
            using (var s = new AppSession())
            {
                OpenFromMenu(s, "Walkthroughs", walkthrough);
                Assert.Contains("label: Save time", s.Do("tap Next", "show"));
                Assert.Contains("button: [Finish]", s.Do("tap Next", "show"));
                var output = s.Do("tap Finish", "show");
                Assert.Contains("popped modal: " + walkthrough.Replace(" ", "") + "Page", output);
                Assert.Contains("screen: NavigationFlatListPage", output);
            }
        }

        [Fact]
        public void AStepsCloseIconEndsTheWalkthrough()
        {
            using (var s = new AppSession())
            {
                OpenFromMenu(s, "Walkthroughs", "Walkthrough");
                var output = s.Do("tap Next", "tap \u2715", "show");
                Assert.Contains("popped modal: WalkthroughPage", output);
                Assert.Contains("screen: NavigationFlatListPage", output);
            }
        }

        [Fact]
        public void AJobArticleOpensItsDetailPage()
        {
            using (var s = new AppSession())
            {
                OpenFromMenu(s, "Jobs and News", "Job Page");
                // The job list row is chosen by number here rather than by title, and opens its
                // article as a modal detail page carrying the article's title.
                Assert.Contains("pushed modal: JobDetailPage \"Long trips pay more\"", s.Do("select list 1"));
            }
        }

        [Fact]
        public void ThePhotoPickerClosesOnAChoiceAndOpensAgain()
        {
            using (var s = new AppSession())
            {
                OpenFromMenu(s, "Jobs and News", "Photo Picker");
                // pick chooses the Browse File option of the picker named pickPhoto. The popup
                // closes and the list page behind it shows again.
                var output = s.Do("pick pickPhoto Browse File", "show");
                Assert.Contains("popup closed: PhotoPicker", output);
                Assert.Contains("screen: NavigationCardsListPage", output);
                // The menu clears its selection, so the same row opens the picker again.
                Assert.Contains("popup: PhotoPicker", s.Do("select list Photo Picker"));
            }
        }

        [Fact]
        public void TheRegistrationFormsTermsShowTheShippedDocument()
        {
            using (var s = new AppSession())
            {
                // Start without signing in: the registration form is reached from the sign-in
                // page's lblClickRegistration label.
                s.Start();
                var output = s.Do("tap lblClickRegistration", "tap LblNameTermsCondition", "show");
                Assert.Contains("pushed modal: TermsCondition", output);
                Assert.Contains("web: BelviZa.pdf", output);
                // Opens the PDF embedded in the app's assembly, the file the web view names, and
                // checks its header and heading. ASCII decoding suffices because both checked
                // strings are plain ASCII.
                using (var document = typeof(App).Assembly.GetManifestResourceStream("BelviZa.BelviZa.pdf"))
                using (var reader = new StreamReader(document, Encoding.ASCII))
                {
                    var text = reader.ReadToEnd();
                    Assert.StartsWith("%PDF-", text);
                    Assert.Contains("Terms and Conditions", text);
                }
            }
        }
    }
}
