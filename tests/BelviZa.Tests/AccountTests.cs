/*
 * Drives the phone through the sign-in, registration and password recovery screens with text
 * commands, then checks what the phone printed and what the server's store holds. Each test opens
 * its own AppSession, starts the app and issues commands. A command can return before the server
 * answers, so Until keeps waiting until the expected alert or page shows. Restart reopens the app
 * on the same data folder, which shows whether a sign-in was kept. RequestCode and
 * RegistrationForm hold command sequences that several tests share, and Photos writes the image
 * files that the form picks.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace BelviZa.Tests
{
    public class AccountTests
    {
        [Fact]
        public void SignInOpensTheHomePageAndTheNextStartSkipsIt()
        {
            using (var s = new AppSession())
            {
                s.Start();
                // SignIn can return before the server answers, so Until waits for the home page
                // before the assertion.
                Assert.Contains("pushed modal: TabControlCustomSamplePage", Until(s, "TabControlCustomSamplePage", s.SignIn()));
                // Restart keeps the data folder, so opening straight on the home page shows that
                // the sign-in was stored and the login page is skipped.
                Assert.Contains("main page: NavigationPage > TabControlCustomSamplePage", s.Restart());
            }
        }

        /// <summary>
        /// A value of "" is passed with its quotes, so that field is typed empty.
        /// </summary>
        [Theory]
        [InlineData("faizal@norlelor.test", "wrong1!", "alert: ERROR! | Login Failed! Please retry |")]
        [InlineData("\"\"", "Driver1!", "alert: Error | Please Enter Email ID. |")]
        [InlineData("faizal@norlelor.test", "\"\"", "alert: Error | Please Enter Password. |")]
        public void SignInIsRefused(string email, string password, string alert)
        {
            using (var s = new AppSession())
            {
                s.Start();
                var output = Until(s, "alert:", s.SignIn(email, password));
                Assert.Contains(alert, output);
                Assert.DoesNotContain("TabControlCustomSamplePage", output);
                // A refused sign-in stores nothing, so the restarted app opens on the login page
                // again.
                Assert.Contains("main page: NavigationPage > LoginDriver", s.Restart());
            }
        }

        [Fact]
        public void RegisteredDriverCanSignIn()
        {
            using (var s = new AppSession())
            {
                s.Start();
                // The test opens the terms page and goes back to the form before filling it.
                var output = s.Do("tap lblClickRegistration", "tap LblNameTermsCondition", "back");
                Assert.Contains("pushed modal: NavigationPage > SignUpDriver", output);
                Assert.Contains("pushed modal: TermsCondition", output);
                var photos = Photos();

                // Until waits after the form and the register tap for the server's answer alert.
                output = Until(s, "alert:", s.Do(RegistrationForm(photos)) + s.Do("tap btnRegister"));
                Assert.Contains("alert: Great! | Your Registration is Successfull |", output);
                var d = s.Store.Drivers.Single(x => x.Email == "ali@norlelor.test");
                // The name and nickname are typed in lower case and expected in upper case. The
                // account name keeps its two spaces, and Phone takes driverPhone1.
                Assert.Equal(new[] { "Mr", "ALI BIN ABU", "ALI", "900101-14-5555", "0123456789", "- PUBLIC  BANK", "Savings Account" },
                    new[] { d.Salutation, d.Name, d.NickName, d.ICNumber, d.Phone, d.AccountName, d.AccountType });
                // Each stored file must hold the bytes of the photo named just before its pick,
                // whether that pick used the camera or the gallery option.
                foreach (var key in new[] { "IC", "Socso", "PSV", "License" })
                    Assert.Equal(File.ReadAllBytes(Path.Combine(photos, key + ".jpg")), d.Files[key].Data);
                // The picker's yyyy-MM-dd text is expected as a midnight DateTime; only the
                // licence and Socso expiries are checked.
                Assert.Equal(new DateTime(2029, 3, 31), d.Expiry["License"]);
                Assert.Equal(new DateTime(2028, 2, 14), d.Expiry["Socso"]);

                // Answering the success alert leads to the login page, where the new account's
                // credentials are then tried.
                Assert.Contains("pushed modal: LoginDriver", s.Do("answer OK"));
                Assert.Contains("pushed modal: TabControlCustomSamplePage", Until(s, "TabControlCustomSamplePage", s.SignIn("ali@norlelor.test", "Secret9")));
            }
        }

        /// <summary>
        /// skipped is the prefix of one form command to drop; email replaces the form's address
        /// with one that an existing driver already uses.
        /// </summary>
        [Theory]
        [InlineData("pick psvPhoto", null, "alert: Error | Please take a photo of PSV. |")]
        [InlineData("check CheckBoxAgreement", null, "alert: Error | Please check the box to accept NORLELOR terms and conditions |")]
        [InlineData(null, "siti@norlelor.test", "alert: ERROR! | Registration Failed! Please Contact Admin! |")]
        public void RegistrationIsRefused(string skipped, string email, string alert)
        {
            using (var s = new AppSession())
            {
                s.Start();
                var count = s.Store.Drivers.Count;
                // For "pick psvPhoto" only the pick is dropped and its photo command stays, so no
                // PSV photo is attached.
                var form = RegistrationForm(Photos()).Where(c => skipped == null || !c.StartsWith(skipped))
                    .Select(c => email != null && c.StartsWith("type driverEmail") ? "type driverEmail " + email : c);
                var output = Until(s, "alert:", s.Do("tap lblClickRegistration") + s.Do(form.ToArray()) + s.Do("tap btnRegister"));
                Assert.Contains(alert, output);
                // A refused form adds no driver.
                Assert.Equal(count, s.Store.Drivers.Count);
            }
        }

        [Fact]
        public void RecoveredPasswordReplacesTheOldOne()
        {
            using (var s = new AppSession())
            {
                s.Start();
                // RequestCode leaves the app on the reset page, which the next commands fill.
                var code = RequestCode(s, "siti@norlelor.test");
                var output = Until(s, "alert:", s.Do("type Email siti@norlelor.test", "type NewPassword NewPass7", "type ConfirmPassword NewPass7", "type ResetCode " + code, "tap btnSubmit"));
                Assert.Contains("alert: Reset Done! | Password reset done! Please try login |", output);
                Assert.Contains("popped modal: PasswordResetPage", s.Do("answer Thanks!"));

                // The old password must now fail. Answering its alert clears the alert before the
                // next sign-in.
                Assert.Contains("Login Failed!", Until(s, "alert:", s.SignIn("siti@norlelor.test", "Driver2!")));
                s.Do("answer OK");
                Assert.Contains("pushed modal: TabControlCustomSamplePage", Until(s, "TabControlCustomSamplePage", s.SignIn("siti@norlelor.test", "NewPass7")));
            }
        }

        /// <summary>
        /// Suffix "1" appends a digit, so the code no longer matches. The other rows keep the right
        /// code and break the passwords instead: one row makes them unequal, the other makes them
        /// shorter than six characters.
        /// </summary>
        [Theory]
        [InlineData("1", "NewPass7", "NewPass7", "alert: Failed | The e-mail or the temporary access code is not valid |")]
        [InlineData("", "NewPass7", "NewPass8", "alert: Password Mismatch! | New password & reconfirm did not match! Please try again |")]
        [InlineData("", "abc", "abc", "alert: Failed | The new password must have at least 6 characters |")]
        public void PasswordResetIsRefused(string codeSuffix, string password, string confirm, string alert)
        {
            using (var s = new AppSession())
            {
                s.Start();
                var code = RequestCode(s, "siti@norlelor.test") + codeSuffix;
                var output = Until(s, "alert:", s.Do("type Email siti@norlelor.test", "type NewPassword " + password, "type ConfirmPassword " + confirm, "type ResetCode " + code, "tap btnSubmit"));
                Assert.Contains(alert, output);
                // Driver 2 is Siti's account, and a refused reset must leave her seeded password
                // in place.
                Assert.Equal("Driver2!", s.Store.Drivers.Single(d => d.Id == 2).Password);
            }
        }

        [Fact]
        public void RecoveryForAnUnknownEmailShowsTheServersMessage()
        {
            using (var s = new AppSession())
            {
                s.Start();
                var output = Until(s, "alert:", s.Do("tap ForgotButton", "type Email nobody@norlelor.test", "tap BtnRecoveryEmail"));
                Assert.Contains("alert: Failed | No account uses this e-mail address |", output);
                // The refusal comes from the server, and the store holds no e-mail because none
                // was sent.
                Assert.Empty(s.Store.Emails);
            }
        }

        /// <summary>Asks for a reset code on the recovery page; returns the code from the e-mail that the server sent.</summary>
        static string RequestCode(AppSession s, string email)
        {
            var output = Until(s, "alert:", s.Do("tap ForgotButton", "type Email " + email, "tap BtnRecoveryEmail"));
            Assert.Contains("alert: Reset Code Sent! | Please check your email for the reset code |", output);
            Assert.Contains("pushed modal: PasswordResetPage", s.Do("answer OK"));
            // Last picks the newest message to that address. The code is the digit run after "code
            // is " in its body, and an empty string if the body has none.
            return Regex.Match(s.Store.Emails.Last(m => m.To == email).Body, @"code is (\d+)").Groups[1].Value;
        }

        /// <summary>Adds what the phone prints until the output holds the text (a server call can outlast the command that starts it).</summary>
        static string Until(AppSession s, string text, string output)
        {
            // The loop sends at most 100 "wait 100" commands and stops as soon as the text
            // appears. If the text never appears, the output is returned anyway, so the caller's
            // assertion fails and shows everything that was printed.
            for (var i = 0; i < 100 && !output.Contains(text); i++)
                output += s.Do("wait 100");
            return output;
        }

        /// <summary>The four document photos, as small image files in a temp folder.</summary>
        static string Photos()
        {
            // A new GUID-named folder is made on each call, under the same temp root that the
            // sessions use for phone data.
            var dir = Path.Combine(Path.GetTempPath(), "belviza-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var names = new[] { "IC", "Socso", "PSV", "License" };
            for (var i = 0; i < names.Length; i++)
                File.WriteAllBytes(Path.Combine(dir, names[i] + ".jpg"), new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, (byte)i, 0xFF, 0xD9 });
            return dir;
        }

        /// <summary>
        /// The commands are in form order, and each photo command comes just before the pick that
        /// returns its file. Quoted values hold spaces.
        /// </summary>
        static string[] RegistrationForm(string photos) => new[]
        {
            "pick pickSalutation Mr", "type NickName ali", "type driverName ali bin abu", "type driverIC 900101-14-5555",
            "type driverEmail ali@norlelor.test", "type driverPassword Secret9", "type driverPhone1 0123456789", "type driverPhone2 0198765432",
            "pick driverAccName \"- PUBLIC  BANK\"", "type driverAccNumber 1234567890", "pick driverAccType \"Savings Account\"", "type driverEmergencyContact 0111111111",
            $"photo {photos}/IC.jpg", "pick icPhoto Open Camera", $"photo {photos}/Socso.jpg", "pick socsoPhoto Browse File",
            $"photo {photos}/PSV.jpg", "pick psvPhoto Browse File", $"photo {photos}/License.jpg", "pick licensePhoto Open Camera",
            "pick dtLicenseExpiry 2029-03-31", "pick dtSocsoExpiry 2028-02-14", "pick dtPsvExpiry 2027-12-20", "check CheckBoxAgreement on",
        };
    }
}
