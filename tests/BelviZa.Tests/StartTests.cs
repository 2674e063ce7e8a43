/*
 * Starts the app in a fresh AppSession and checks that the sign-in page, LoginDriver with its
 * btnLogin button, comes first. With the network turned off before Start, the "NO Internet!" alert
 * shows and that page is still reached.
 */
using Xunit;

namespace BelviZa.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartsOnTheSignInPage()
        {
            using (var s = new AppSession())
            {
                var screen = s.Start() + s.Do("show");
                Assert.Contains("LoginDriver", screen);
                Assert.Contains("btnLogin", screen);
            }
        }

        [Fact]
        public void WithTheNetworkOffTheNoInternetAlertShows()
        {
            using (var s = new AppSession())
            {
                s.Do("network off");
                var output = s.Start();
                Assert.Contains("alert: NO Internet!", output);
                Assert.Contains("LoginDriver", output);
            }
        }
    }
}
