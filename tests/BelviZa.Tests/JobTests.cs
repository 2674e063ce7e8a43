/*
 * Drives an AppSession through the driver app's job pages with scripted phone commands. Each test
 * puts the store's booking 2 (or the seed's booking 1) into the state it needs, then checks both
 * what the phone printed and what the store now holds. The helpers build on each other: SignIn
 * starts the session and logs in, OpenJob uses it and then taps a home tab and selects the
 * booking, and Until polls the output so that server calls have time to finish. Culture changes
 * the process-wide culture and is disposed after the nested AppSession. The tracking tests add a
 * second RealtimeTrackingService, which plays the other driver's phone.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using BelviZa.Services;
using Xunit;

namespace BelviZa.Tests
{
    /// <summary>
    /// A job's life on the job detail page: each status step, invitations, the driver of another's job,
    /// history, the booking notification and trip tracking. The seed's BK0002 (KL Sentral to Mid Valley,
    /// car type 1, fare 25) is put at the status that a test needs.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// Sets the status, actual driver and selected car of booking 2 in the store and returns
        /// the booking for later checks. actualDriver defaults to 1 and car to null, so Job(s,
        /// "SB04") gives driver 1's job with no car chosen yet, which is the state On the Way
        /// starts from. Job(s, "SB03", null) gives a job with no driver, which lists under Pending.
        /// </summary>
        static Server.Booking Job(AppSession s, string status, int? actualDriver = 1, int? car = null)
        {
            var b = s.Store.Booking(2);
            b.StatusCode = status;
            b.ActualDriverId = actualDriver;
            b.SelectedCarId = car;
            return b;
        }

        /// <summary>
        /// Runs the commands, then lets the phone go on until it printed the text: a step's network calls
        /// may outlast the phone's settling.
        /// </summary>
        static string Until(AppSession s, string text, params string[] commands)
        {
            var output = s.Do(commands);
            // The commands run only once. After that each round only waits 250 ms and prints the
            // screen, for at most 40 rounds, about 10 s of waiting. Nothing is asserted here: if
            // the text never appears, the collected output is still returned and the caller's
            // Assert reports the miss.
            for (var i = 0; i < 40 && !output.Contains(text); i++)
                output += s.Do("wait 250", "show");
            // The result holds everything printed since the commands, not just the last screen, so
            // callers can assert on alerts that have already closed.
            return output;
        }

        static void SignIn(AppSession s, string email = "faizal@norlelor.test", string password = "Driver1!")
        {
            // Waits for TabControlCustomSamplePage to be pushed as a modal, which these tests take
            // as the sign that sign-in finished. The default credentials are driver 1's, the
            // driver that Job puts on the job unless told otherwise.
            s.Start();
            Until(s, "pushed modal: TabControlCustomSamplePage", $"type DriverEmail {email}", $"type DriverPass {password}", "tap btnLogin");
        }

        /// <summary>Signs in and opens the job from the home page's tab that lists it.</summary>
        static string OpenJob(AppSession s, string tab, string reference = "BK0002", string email = "faizal@norlelor.test", string password = "Driver1!")
        {
            // Maps a tab's label to the list view that shows its jobs. First throws for a label
            // that is not in the table, so a misspelt tab fails the test at once.
            var list = new[] { ("New Job", "ListNewJobs"), ("My Job", "ListAllJobs"), ("Pending", "ListPendingJobs"), ("Assigned", "ListAssignedJobs"), ("Incoming", "ListIncomingJobs") }
                .First(t => t.Item1 == tab).Item2;
            SignIn(s, email, password);
            // The tab's list fills once the home page has the driver's profile and the jobs.
            var output = "";
            // Each round taps the tab again and replaces the output instead of adding to it, so
            // the check only looks at the latest screen. After 20 rounds the helper carries on
            // even if the reference never showed, and the select step decides the outcome.
            for (var i = 0; i < 20 && !output.Contains(reference); i++)
                output = s.Do("wait 250", $"tap {tab}", "wait 250", "show");
            // The returned output ends at the detail page's title, so tests can look in it for
            // that page's buttons, labels and images.
            return Until(s, "JobDetailPage \"Job Details\"", $"select {list} {reference}", "wait 250", "show");
        }

        /// <summary>
        /// Puts the test, the phone's UI thread and the pool in the named culture until disposed ("" keeps the
        /// machine's).
        /// </summary>
        sealed class Culture : IDisposable
        {
            /// <summary>
            /// Field initializers run before the constructor body, so the four values saved here
            /// are the ones in force before the switch. The two thread defaults may be null, and
            /// putting null back gives new threads the system culture again.
            /// </summary>
            readonly CultureInfo current = CultureInfo.CurrentCulture, currentUi = CultureInfo.CurrentUICulture,
                threads = CultureInfo.DefaultThreadCurrentCulture, threadsUi = CultureInfo.DefaultThreadCurrentUICulture;

            public Culture(string name)
            {
                // An empty name changes nothing, so the "" rows run under the machine's culture.
                // The "de-DE" rows run where the decimal separator is a comma, which checks that
                // coordinates such as 3.15 still come out with dots.
                if (name != "")
                    CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo(name);
            }

            /// <summary>
            /// Restores the two current cultures first, then the defaults for new threads. Because
            /// the using blocks are nested, this runs only after the AppSession inside them is
            /// disposed.
            /// </summary>
            public void Dispose()
            {
                (CultureInfo.CurrentCulture, CultureInfo.CurrentUICulture) = (current, currentUi);
                (CultureInfo.DefaultThreadCurrentCulture, CultureInfo.DefaultThreadCurrentUICulture) = (threads, threadsUi);
            }
        }

        /// <summary>
        /// Uses the seed's booking 1 as it is, without calling Job, because it already lists under
        /// New Job with the Acknowledge button.
        /// </summary>
        [Fact]
        public void AcknowledgeSendsTheActualFareAndPushesThePassenger()
        {
            using (var s = new AppSession())
            {
                Assert.Contains("button BtnConfirm: [Acknowledge]", OpenJob(s, "New Job", "BK0001"));
                // A popup that closes is the sign that the server took the fare. A refused fare
                // keeps the popup open, as the next test shows.
                var output = Until(s, "popup closed", "tap Acknowledge", "type ActualFare 80", "tap btnConfirm");

                Assert.Contains("popup closed: EnterActualFare", output);
                Assert.Equal("SB02", s.Store.Booking(1).StatusCode);
                Assert.Equal(80m, s.Store.Booking(1).Fare);
                // The push is addressed by a condition over the platform topic and the passenger's
                // topic, and it carries the fare as the string "80".
                Assert.Contains(s.Store.FcmMessages, m => m.Condition == "'android' in topics && 'passenger_2001' in topics" && m.Data["fare"] == "80");
            }
        }

        [Fact]
        public void ARefusedFareKeepsThePopupAndPushesNobody()
        {
            using (var s = new AppSession())
            {
                OpenJob(s, "New Job", "BK0001");
                // This uses a fixed 1000 ms wait instead of Until: the expected outcome is that
                // nothing changes, so there is no text to wait for.
                var output = s.Do("tap Acknowledge", "type ActualFare 0", "tap btnConfirm", "wait 1000", "show");

                Assert.DoesNotContain("popup closed", output);
                Assert.Contains("screen: EnterActualFare", output);
                Assert.Equal("SB01", s.Store.Booking(1).StatusCode);
                Assert.Empty(s.Store.FcmMessages);
            }
        }

        /// <summary>
        /// Each row gives the starting status, the actual driver, the tab that lists the job, the
        /// button to tap and the status the server should then hold. For example, SB06 with driver
        /// 1 in My Job and No Show gives SB12.
        /// </summary>
        [Theory]
        [InlineData("SB01", null, "New Job", "Reject", "SB09")]
        [InlineData("SB03", null, "Pending", "Cancel Booking", "SB09")]
        [InlineData("SB05", 1, "My Job", "Arrived", "SB06")]
        [InlineData("SB06", 1, "My Job", "Customer On Board", "SB07")]
        [InlineData("SB06", 1, "My Job", "No Show", "SB12")]
        public void EachStepMovesTheJobOnTheServer(string status, int? actualDriver, string tab, string button, string next)
        {
            using (var s = new AppSession())
            {
                // A car is selected only when a driver is given, so the driverless rows (New Job,
                // Pending) also have no car.
                var b = Job(s, status, actualDriver, actualDriver == null ? (int?)null : 1);
                OpenJob(s, tab);
                var output = Until(s, "alert: INFO", $"tap {button}");

                Assert.Contains("alert: INFO | Booking BK0002", output);
                Assert.Equal(next, b.StatusCode);
                // Answering OK on the INFO alert closes the detail page.
                Assert.Contains("popped modal: JobDetailPage", s.Do("answer OK"));
            }
        }

        [Fact]
        public void AFailedStatusChangeIsReportedAsFailed()
        {
            using (var s = new AppSession())
            {
                var b = Job(s, "SB04");
                OpenJob(s, "My Job");
                // The gps command sets the phone's position before On the Way opens the car list.
                // Waiting for the plate WXY 1234 means the list is on screen.
                Until(s, "WXY 1234", "gps 3.1343 101.6865", "tap On the Way", "show");
                // The passenger cancels while the driver chooses a car.
                b.StatusCode = "SB09";
                // Choosing the car is the step that asks the server for the status change.
                var output = Until(s, "alert: Something Wrong!", "select lstcars WXY 1234");

                Assert.Contains("alert: Something Wrong!", output);
                Assert.Equal("SB09", b.StatusCode);
                // Together these asserts require that a failed change sends no push, no hub
                // position and no map, so the steps after it do not run.
                Assert.Empty(s.Store.FcmMessages);
                Assert.Empty(s.Store.HubMessages);
                Assert.DoesNotContain("map:", output);
            }
        }

        [Theory]
        [InlineData("")]
        [InlineData("de-DE")]
        public void OnTheWaySendsTheCarTheLocationAndOpensTheMapsApp(string culture)
        {
            using (new Culture(culture))
            using (var s = new AppSession())
            {
                // On the Way runs twice, once under the machine's culture and once under de-DE.
                var b = Job(s, "SB04");
                OpenJob(s, "My Job");
                Until(s, "WXY 1234", "gps 3.15 101.7", "tap On the Way", "show");
                var output = Until(s, "map:", "select lstcars WXY 1234");

                Assert.Equal("SB05", b.StatusCode);
                Assert.Equal(1, b.SelectedCarId);
                Assert.Contains(s.Store.FcmMessages, m => m.Condition == "'ios' in topics && 'passenger_2002' in topics" && m.Data["title"] == "Driver is on the way");
                // Fields are separated by semicolons: the action, the booking reference, latitude,
                // longitude, and the flag that SendLocationUpdateAsync takes as its last argument.
                // The numbers use dots even under de-DE, where 3.15 would otherwise print as
                // "3,15".
                Assert.Contains(s.Store.HubMessages, m => m.Message == "location_update;BK0002;3.15;101.7;False");
                // The map's target is not the gps position 3.15,101.7, so it comes from the job
                // and not from the phone.
                Assert.Contains("map: 3.1343,101.6865 driving", output);
            }
        }

        [Fact]
        public void OnTheWayGoesOnWhenThePushCannotBeSent()
        {
            using (var s = new AppSession())
            {
                var b = Job(s, "SB04");
                OpenJob(s, "My Job");
                // FCM cannot be reached, as when the phone's connection drops during the send.
                AppSettingsManager.Settings["FcmApiUrl"] = "http://127.0.0.1:1/";
                Until(s, "WXY 1234", "gps 3.15 101.7", "tap On the Way", "show");
                // The extra 500 ms gives a failed send time to show up as a crash in the output.
                var output = Until(s, "map:", "select lstcars WXY 1234", "wait 500");

                Assert.Equal("SB05", b.StatusCode);
                Assert.Contains("map: 3.1343,101.6865 driving", output);
                Assert.DoesNotContain("crash:", output);
            }
        }

        [Fact]
        public void OnTheWayForASecondJobSendsEachPositionForThatJobOnly()
        {
            using (var s = new AppSession())
            {
                Job(s, "SB04");
                var first = s.Store.Booking(1);
                (first.StatusCode, first.ActualDriverId) = ("SB04", 1);
                OpenJob(s, "My Job");
                Until(s, "WXY 1234", "gps 3.15 101.7", "tap On the Way", "show");
                Until(s, "map:", "select lstcars WXY 1234");
                Until(s, "BK0001", "back", "tap My Job", "show");
                Until(s, "JobDetailPage \"Job Details\"", "select ListAllJobs BK0001", "show");
                Until(s, "VBA 5678", "tap On the Way", "show");
                Until(s, "map:", "select lstcars VBA 5678");
                // The first position after both jobs are on their way. Only BK0001 should report
                // it.
                s.Do("gps 3.16 101.71");
                // Polls for up to 40 × 250 ms until the hub records BK0001's update at
                // 3.16,101.71.
                for (var i = 0; i < 40 && !s.Store.HubMessages.Any(m => m.Message == "location_update;BK0001;3.16;101.71;False"); i++)
                    s.Do("wait 250");
                // The extra wait lets any late BK0002 update arrive before the test asserts that
                // there is none.
                s.Do("wait 500");

                Assert.Contains(s.Store.HubMessages, m => m.Message == "location_update;BK0001;3.16;101.71;False");
                Assert.DoesNotContain(s.Store.HubMessages, m => m.Message.StartsWith("location_update;BK0002;3.16;"));
            }
        }

        [Fact]
        public void CompletedAsksAndOnYesPaysAndCompletesTheTrip()
        {
            using (var s = new AppSession())
            {
                var b = Job(s, "SB07", 1, 1);
                OpenJob(s, "My Job");
                // YES is the answer in the DriverConfirmation popup that Completed opens.
                var output = Until(s, "alert: INFO", "tap Completed", "tap YES");

                Assert.Contains("popup: DriverConfirmation", output);
                // 25.00 is the seed fare of 25 printed with two decimals.
                Assert.Contains("alert: INFO | Payment of 25.00 for booking BK0002 received", output);
                Assert.Equal("SB08", b.StatusCode);
                Assert.True(b.Paid);
            }
        }

        [Fact]
        public void AssignDriverInvitesTheFriendWhoAcceptsTheJob()
        {
            using (var s = new AppSession())
            {
                // With no driver and status SB03, the job lists under Pending.
                var b = Job(s, "SB03", null);
                OpenJob(s, "Pending");
                var output = Until(s, "Siti Aminah", "tap Assign Driver", "show");
                // Ticks the friend who was just listed, invites them with a commission of 5 and
                // waits for the confirmation alert.
                output += Until(s, "alert: Job Invitation Sent!", "check chkFriendSelect on", "tap btnrAssignFriends", "type EnterCommission 5", "tap btnConfirm");

                Assert.Contains("Siti Aminah", output);
                Assert.Contains("alert: Job Invitation Sent!", output);
                var invitation = Assert.Single(s.Store.Invitations);
                Assert.Equal((2, "BIS01", 5m), (invitation.InviteeId, invitation.StatusCode, invitation.Commission));
                // Assert.Equal compares the two sequences in order: the android push first, then
                // the ios push, both for driver 2's topic.
                Assert.Equal(new[] { "'android' in topics && 'driver_1002' in topics", "'ios' in topics && 'driver_1002' in topics" },
                    s.Store.FcmMessages.Select(m => m.Condition));

                // The friend signs in on the phone and takes the job from the Incoming list.
                s.Do("answer OK");
                // The first driver's token is emptied from the application properties before the
                // restart, and OpenJob then signs in as driver 2.
                Xamarin.Forms.Application.Current.Properties["Token"] = "";
                s.Restart();
                output = OpenJob(s, "Incoming", email: "siti@norlelor.test", password: "Driver2!");
                // This is the image the page shows for car type 1, the job's car type.
                Assert.Contains("image: CompactBudget.png", output);
                output = Until(s, "alert: INFO", "wait 500", "tap Accept");

                Assert.Contains("alert: INFO | You have accepted booking BK0002!", output);
                // Accepting makes driver 2 the actual driver and moves the job to SB04, the status
                // On the Way starts from.
                Assert.Equal((2, "SB04"), (b.ActualDriverId, b.StatusCode));
            }
        }

        [Fact]
        public void SendToAllAfterAFailedFriendsLookupWarnsAndACommissionThatIsNoNumberIsRefused()
        {
            using (var s = new AppSession())
            {
                Job(s, "SB03", null);
                OpenJob(s, "Pending");
                // With the network off the friends lookup fails, so Send to All finds nobody.
                var output = Until(s, "alert: INFO!", "network off", "tap Assign Driver", "answer \"Thank you\"");
                // The network is back on before Send to All, yet the friends list was loaded while
                // it was off, so the warning follows.
                output += Until(s, "alert: WARNING!", "answer \"Thank you\"", "network on", "tap BtnSendToAll", "answer Yes");
                Assert.Contains("alert: WARNING! | No friends have found to assign!", output);

                // Opening Assign Driver again with the network on loads the friends.
                output = Until(s, "Siti Aminah", "answer OK", "back", "tap Assign Driver", "show");
                // A commission of "abc" cannot be read as a number, so the warning alert follows
                // and no invitation is stored.
                output += Until(s, "alert: Warning", "check chkFriendSelect on", "tap btnrAssignFriends", "type EnterCommission abc", "tap btnConfirm");
                Assert.Contains("alert: Warning | Please Enter Commission & Confirm!", output);
                Assert.DoesNotContain("crash:", output);
                Assert.Empty(s.Store.Invitations);
            }
        }

        [Fact]
        public void AnIncomingJobShowsTheImageOfItsOwnCarType()
        {
            using (var s = new AppSession())
            {
                // Car type ids need not follow their places in the list: the van is type 10, the 8th entry.
                s.Store.CarTypes.Last().CarTypeId = 10;
                // The job's car type is 10, so the page must find the image by car type id and not
                // by the type's place in the list.
                Job(s, "SB03", null).CarTypeId = 10;
                // An open invitation (BIS01) from driver 1 to driver 2 lists the job under driver
                // 2's Incoming tab without going through Assign Driver.
                s.Store.Invitations.Add(new Server.Invitation { Id = 1, BookingId = 2, InviterId = 1, InviteeId = 2, TypeCode = "BIT02", StatusCode = "BIS01", Commission = 5 });

                Assert.Contains("image: Van.png", OpenJob(s, "Incoming", email: "siti@norlelor.test", password: "Driver2!"));
            }
        }

        [Fact]
        public void AnIncomingJobOfACarTypeNoLongerOfferedStillOpens()
        {
            using (var s = new AppSession())
            {
                // The job's car type 1 is no longer among the car types, so the page has no image for it.
                s.Store.CarTypes.RemoveAll(c => c.CarTypeId == 1);
                Job(s, "SB03", null);
                s.Store.Invitations.Add(new Server.Invitation { Id = 1, BookingId = 2, InviterId = 1, InviteeId = 2, TypeCode = "BIT02", StatusCode = "BIS01", Commission = 5 });

                var output = OpenJob(s, "Incoming", email: "siti@norlelor.test", password: "Driver2!");
                // The page still opens, even though no car type matches the job.
                Assert.Contains("pushed modal: IncomingJobDetailPage", output);
                Assert.DoesNotContain("crash:", output);
            }
        }

        [Fact]
        public void AnOpenInvitationCanBeWithdrawn()
        {
            using (var s = new AppSession())
            {
                Job(s, "SB03", null);
                var invitation = new Server.Invitation { Id = 1, BookingId = 2, InviterId = 1, InviteeId = 2, TypeCode = "BIT02", StatusCode = "BIS01", Commission = 5 };
                s.Store.Invitations.Add(invitation);
                OpenJob(s, "Pending");
                // Withdrawing moves each open invitation of the booking to BIS05. Here there is
                // one, so the alert reports 1.
                var output = Until(s, "alert: INFO", "tap Withdraw Invitation");

                Assert.Contains("alert: INFO | 1 invitation(s) for booking BK0002 withdrawn", output);
                Assert.Equal("BIS05", invitation.StatusCode);
            }
        }

        [Fact]
        public void AJobDrivenByAnotherDriverShowsThatDriverAndCar()
        {
            using (var s = new AppSession())
            {
                // Driver 2 with car 3 is on the job, so it lists under driver 1's Assigned tab.
                Job(s, "SB05", 2, 3);
                OpenJob(s, "Assigned");
                // BNM 2468 is the plate shown for car 3.
                var output = Until(s, "BNM 2468", "tap Driver", "show");

                Assert.Contains("pushed modal: BookedCarDriverProfile", output);
                Assert.Contains("Siti Aminah", output);
                Assert.Contains("BNM 2468", output);
                Assert.Contains("pushed modal: BookedCarImageView", s.Do("tap DefaultCarImg"));
            }
        }

        [Fact]
        public void HistoryOpensAFinishedJobReadOnly()
        {
            using (var s = new AppSession())
            {
                // SB08 is the status that Completed leaves a paid job in.
                Job(s, "SB08", 1, 1);
                SignIn(s);
                Until(s, "BK0002", "wait 300", "tap Menu", "select Job History", "show");
                var output = Until(s, "JobDetailPage \"Job Details\"", "select ListJobHistory BK0002", "show");

                Assert.Contains("pushed modal: JobDetailPage", output);
                Assert.Contains("label: BK0002", output);
                // No BtnConfirm on the page means the finished job offers no step to take.
                Assert.DoesNotContain("BtnConfirm", output);
            }
        }

        [Fact]
        public void ABookingRequestNotificationOpensTheJob()
        {
            using (var s = new AppSession())
            {
                SignIn(s);
                // The push command plays an incoming notification. Until waits for the detail page
                // to show BK0001.
                var output = Until(s, "label: BK0001", "wait 300", BookingRequest, "show");

                Assert.Contains("pushed modal: JobDetailPage", output);
                Assert.Contains("label: BK0001", output);
                Assert.Contains("button BtnConfirm: [Acknowledge]", output);
            }
        }

        /// <summary>
        /// A bookingrequest action for BK0001 with the fields that the job detail page shows.
        /// </summary>
        const string BookingRequest = "push action=bookingrequest booking_id=BK0001 pickup=\"Petronas Twin Towers\" destination=\"KL Sentral\" BookingDateTime=2027-01-05T09:30:00 passenger=\"Nurul Huda\" driver=\"Ahmad Faizal\" notes=none payment=Cash";

        [Fact]
        public void AfterSigningOutAndInAgainANotificationOpensTheJobOnce()
        {
            using (var s = new AppSession())
            {
                SignIn(s);
                // Back from the home page pops it and returns to sign-in. The credentials are
                // still typed, so tapping btnLogin alone signs in again.
                Until(s, "popped modal: TabControlCustomSamplePage", "wait 300", "back");
                Until(s, "pushed modal: TabControlCustomSamplePage", "tap btnLogin");
                // The extra 500 ms gives a second page time to be pushed before counting.
                var output = Until(s, "label: BK0001", "wait 300", BookingRequest, "show") + s.Do("wait 500");

                // Exactly one JobDetailPage push, not one for each time the driver signed in.
                Assert.Single(System.Text.RegularExpressions.Regex.Matches(output, "pushed modal: JobDetailPage"));
            }
        }

        [Fact]
        public void AnotherDriverSigningInLeavesThePreviousDriversNotifications()
        {
            using (var s = new AppSession())
            {
                SignIn(s);
                Until(s, "popped modal: TabControlCustomSamplePage", "wait 300", "back");
                Until(s, "pushed modal: TabControlCustomSamplePage", "type DriverEmail siti@norlelor.test", "type DriverPass Driver2!", "tap btnLogin");

                // Topics come from the Firebase push plugin's current instance: driver 2's topic
                // must be present and driver 1's must be gone.
                var topics = Plugin.FirebasePushNotification.CrossFirebasePushNotification.Current.SubscribedTopics;
                Assert.Contains("driver_1002", topics);
                Assert.DoesNotContain("driver_1001", topics);
            }
        }

        [Theory]
        [InlineData("")]
        [InlineData("de-DE")]
        public async Task TrackingDrawsTheRouteAndMovesTheCar(string culture)
        {
            using (new Culture(culture))
            using (var s = new AppSession())
            {
                Job(s, "SB05", 2, 3);
                OpenJob(s, "Assigned");
                // Driver 1 tracks driver 2's trip on BK0002.
                s.Do("tap Track Trip");

                // The friend's phone reports its position through the hub, as ChooseCar does, until the
                // page has joined the hub and drawn the route from there to the pick-up.
                var friend = new RealtimeTrackingService();
                friend.Init(null, true);
                await friend.ConnectAsync();
                var route = "";
                // The page may join the hub after the first sends, so the same position is sent
                // again each round, up to 20 rounds, until a polyline is drawn.
                for (var i = 0; i < 20 && !route.Contains("polyline"); i++)
                {
                    await friend.SendLocationUpdateAsync("BK0002", 3.1579, 101.7116, false);
                    route = s.Do("wait 250", "show");
                }
                // A second position. Only the car's pin should move to it.
                await friend.SendLocationUpdateAsync("BK0002", 3.1343, 101.6865, false);
                var moved = Until(s, "pin \"First\" 3.1343,101.6865;", "show");
                await friend.DisconnectAsync();

                // The pins print with dots under de-DE too.
                Assert.Contains("pin \"First\" 3.1579,101.7116;", route);
                Assert.Contains("polyline", route);
                Assert.Contains("pin \"First\" 3.1343,101.6865;", moved);
            }
        }

        [Fact]
        public async Task AFinishedTripStopsFollowingTheCar()
        {
            using (var s = new AppSession())
            {
                Job(s, "SB07", 2, 3);
                OpenJob(s, "Assigned");
                s.Do("tap Track Trip");

                // The passenger is on board at the drop-off, so the trip ends there and the page leaves the hub.
                var friend = new RealtimeTrackingService();
                friend.Init(null, true);
                await friend.ConnectAsync();
                var ended = "";
                for (var i = 0; i < 20 && !ended.Contains("On board"); i++)
                {
                    // The flag true with the drop-off position ends the trip. Rounds repeat until
                    // "On board" shows, at most 20 of them.
                    await friend.SendLocationUpdateAsync("BK0002", 3.1185, 101.6775, true);
                    ended = s.Do("wait 250", "show");
                }
                // Later positions, past the longest wait before a reconnect, draw no route.
                var later = "";
                // Up to 30 rounds, about 7.5 s of waiting. The loop only stops early if a polyline
                // appears, and the Assert then fails.
                for (var i = 0; i < 30 && !later.Contains("polyline"); i++)
                {
                    await friend.SendLocationUpdateAsync("BK0002", 3.1343, 101.6865, true);
                    later = s.Do("wait 250", "show");
                }
                await friend.DisconnectAsync();

                Assert.Contains("On board", ended);
                Assert.DoesNotContain("polyline", later);
            }
        }
    }
}
