/*
 * Tests the pages reached after sign-in by running phone commands through Go, which watches the
 * screen for an expected text after a command, and then checks the printed output and the server's
 * store. Home starts the app and signs in. Session adds a booking taken by Siti and an open
 * invitation to the seeded store, so each job list tested has one row. Some tests change the store
 * before Home so the first load sees the change; PullToRefresh changes it after the list has
 * loaded, to test the refresh.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Server;
using Xunit;

namespace BelviZa.Tests
{
    /// <summary>The home page after sign-in: its job lists, Add Job, and the Invite, Emergency and Menu tabs.</summary>
    public class HomeTests
    {
        /// <summary>
        /// BK0001 is new and BK0002 waits for a driver (both Faizal's); BK0003, also Faizal's, is taken by Siti,
        /// to whom BK0002 is offered too.
        /// </summary>
        static AppSession Session()
        {
            var s = new AppSession();
            // BK0003 copies BK0002's pickup and drop-off. ActualDriverId 2 gives the job to Siti,
            // while DefaultDriverId 1 keeps it Faizal's.
            var offered = s.Store.Booking(2);
            s.Store.Bookings.Add(new Booking
            {
                BookingId = 3, ReferenceNo = "BK0003", BookingTypeCode = "BT01", PassengerId = 2, DefaultDriverId = 1, ActualDriverId = 2, CarTypeId = 2,
                PaymentOptionId = 1, StatusCode = "SB04", Pickup = offered.Pickup, Dropoff = offered.Dropoff, BookingDateTime = new DateTime(2027, 1, 7, 8, 0, 0), Fare = 40,
            });
            // An open invitation from driver 1 to driver 2 offers BK0002 to Siti, which puts it in
            // her incoming list.
            s.Store.Invitations.Add(new Invitation { Id = 1, BookingId = 2, InviterId = 1, InviteeId = 2, StatusCode = Store.InvitationOpen, TypeCode = Store.InviteFriends, Created = DateTime.Now });
            return s;
        }

        /// <summary>Starts the app and signs in; returns once the home page shows and has had time to load what it needs.</summary>
        internal static void Home(AppSession s, string email = "faizal@norlelor.test", string password = "Driver1!")
        {
            s.Start();
            s.SignIn(email, password);
            // Home first waits for [Home] on the screen, then sends "wait 500" so the lists can
            // load.
            Go(s, "show => [Home]", "wait 500");
        }

        /// <summary>
        /// Runs each step, a command optionally followed by " => " and a text that it is waited for (the screen is
        /// looked at until that text shows or was printed); returns all that the phone printed and showed.
        /// </summary>
        internal static string Go(AppSession s, params string[] steps)
        {
            var output = "";
            foreach (var step in steps)
            {
                // Each step splits on " => " into the command and the text to wait for; a step
                // without the arrow runs once with no waiting. For example, "tap New Job =>
                // BK0001" taps and then repeats show until BK0001 appears.
                var parts = step.Split(" => ");
                var o = s.Do(parts[0]);
                // At most 60 show commands are sent. If the text never appears, the output is
                // still returned and the caller's assertion reports it.
                for (var i = 0; parts.Length > 1 && !o.Contains(parts[1]) && i < 60; i++)
                    o += s.Do("show");
                output += o;
            }
            return output;
        }

        /// <summary>
        /// Each row signs in, opens a tab, waits for the reference, expects one row and selects it.
        /// Siti's offered BK0002 opens the incoming detail page, while the other rows open
        /// JobDetailPage.
        /// </summary>
        [Theory]
        [InlineData("faizal@norlelor.test", "Driver1!", "New Job", "ListNewJobs", "BK0001", "JobDetailPage")]
        [InlineData("faizal@norlelor.test", "Driver1!", "Pending", "ListPendingJobs", "BK0002", "JobDetailPage")]
        [InlineData("faizal@norlelor.test", "Driver1!", "Assigned", "ListAssignedJobs", "BK0003", "JobDetailPage")]
        [InlineData("siti@norlelor.test", "Driver2!", "My Job", "ListAllJobs", "BK0003", "JobDetailPage")]
        [InlineData("siti@norlelor.test", "Driver2!", "Incoming", "ListIncomingJobs", "BK0002", "IncomingJobDetailPage")]
        public void EachJobListShowsItsJobAndOpensIt(string email, string password, string tab, string list, string reference, string detailPage)
        {
            using (var s = Session())
            {
                Home(s, email, password);
                var shown = Go(s, $"tap {tab} => {reference}");
                // Exactly one row shows that the list holds only its own booking.
                Assert.Contains($"list {list}: 1 rows", shown);
                Assert.Contains($"pushed modal: {detailPage}", Go(s, $"select {list} {reference} => pushed modal"));
            }
        }

        [Fact]
        public void PullToRefreshShowsAJobThatCameAfterTheListLoaded()
        {
            using (var s = Session())
            {
                Home(s);
                // The list loads before BK0004 exists, so only the refresh can bring it in.
                Go(s, "tap New Job => BK0001");
                var b = s.Store.Booking(1);
                // BK0004 is added for driver 1 with BK0001's places and status code, so the
                // refreshed New Job list must count two rows.
                s.Store.Bookings.Add(new Booking
                {
                    BookingId = 4, ReferenceNo = "BK0004", BookingTypeCode = "BT01", PassengerId = 4, DefaultDriverId = 1, CarTypeId = 3, PaymentOptionId = 1,
                    StatusCode = "SB01", Pickup = b.Pickup, Dropoff = b.Dropoff, BookingDateTime = new DateTime(2027, 1, 8, 10, 0, 0),
                });
                Assert.Contains("list ListNewJobs: 2 rows", Go(s, "refresh ListNewJobs => BK0004"));
            }
        }

        [Fact]
        public void AddJobBooksTheFoundPassengerWithThePickedPlaces()
        {
            using (var s = new AppSession())
            {
                // The back office has retired a car type, so the offered types' positions no longer follow their ids.
                s.Store.CarTypes.RemoveAll(c => c.Code == "ct004");
                // A fresh session is used rather than Session(), so the store holds only the two
                // seeded bookings.
                Home(s);
                // gps sets the device fix before Add Job opens. Each search step waits for its
                // suggestion, and each selected place must show on its label before the next step
                // runs.
                var output = Go(s, "gps 3.1390 101.6869", "tap \\ue9d1 => Standard MPV", "type SearchPassenger Nur => Nurul Huda", "select lstPassengers Nurul Huda",
                    "tap fromLabel => FromEntry", "type FromEntry Petro => Petronas Twin Towers", "select LstPickup Petronas Twin Towers => fromLabel: Petronas",
                    "tap toLabel => ToEntry", "type ToEntry Mid => Mid Valley Megamall", "select LstDestination Mid Valley Megamall => toLabel: Mid Valley",
                    "pick dtPicker 2027-02-01", "pick tmPicker 07:45", "type txtFare 30", "pick CarTypePicker Standard MPV", "type txtRemark Two bags",
                    "tap Confirm => alert: Car Selected", "answer Thanks! => alert: Booking Done!", "answer Thanks! => popped modal");
                Assert.Contains("alert: Booking Done!", output);
                Assert.Contains("popped modal: AddJobPage", output);

                // The store held two bookings, so the new booking gets id 3.
                var b = s.Store.Bookings.Single(x => x.BookingId == 3);
                Assert.Equal((1, 1, "Petronas Twin Towers", "3.1579", "Mid Valley Megamall"), (b.PassengerId, b.DefaultDriverId, b.Pickup.LocationName, b.Pickup.Latitude, b.Dropoff.LocationName));
                // Standard MPV must store CarTypeId 5 even though removing ct004 moved it in the
                // picker. The date and time pickers combine into BookingDateTime, and the typed
                // fare becomes 30m.
                Assert.Equal((5, 30m, "Two bags", new DateTime(2027, 2, 1, 7, 45, 0)), (b.CarTypeId, b.Fare, b.NoteToDriver, b.BookingDateTime));
                // The push messages are counted only after a wait.
                Go(s, "wait 300");
                // Exactly two messages must target the passenger's topic and carry the new
                // booking's reference.
                Assert.Equal(2, s.Store.FcmMessages.Count(m => m.Condition.Contains("'passenger_2001' in topics") && m.Data["booking_id"] == b.ReferenceNo));
                // The new booking joins BK0002 in Faizal's pending list.
                Assert.Contains("list ListPendingJobs: 2 rows", Go(s, $"tap Pending => {b.ReferenceNo}"));
            }
        }

        /// <summary>
        /// Steps are joined by "|". The empty row leaves the passenger unset, and the second row
        /// fills the passenger and both places but no fare.
        /// </summary>
        [Theory]
        [InlineData("", "alert: Passenger Required!")]
        [InlineData("type SearchPassenger John => John Tan|select lstPassengers John Tan|tap fromLabel => FromEntry|type FromEntry KL S => KL Sentral|select LstPickup KL Sentral => fromLabel: KL"
            + "|tap toLabel => ToEntry|type ToEntry Batu => Batu Caves|select LstDestination Batu Caves => toLabel: Batu", "alert: Fare Is Required!")]
        public void AddJobStopsAtTheFirstMissingField(string steps, string alert)
        {
            using (var s = new AppSession())
            {
                Home(s);
                Go(s, "gps 3.1390 101.6869", "tap \\ue9d1 => Standard MPV");
                // RemoveEmptyEntries turns the empty row into no steps at all.
                Go(s, steps.Split('|', StringSplitOptions.RemoveEmptyEntries));
                Assert.Contains(alert, Go(s, $"tap Confirm => {alert}"));
                // Nothing is booked, so the store keeps its two seeded bookings.
                Assert.Equal(2, s.Store.Bookings.Count);
            }
        }

        [Fact]
        public void AddJobConfirmedBeforeItsOptionsLoadAsksToWait()
        {
            using (var s = new AppSession())
            {
                Home(s);
                // The gate is held while Add Job opens and Confirm is tapped. The finally block
                // releases it even when the assertion throws, before the using block disposes the
                // session.
                s.Store.Gate.Wait();
                try
                {
                    Assert.Contains("alert: Please Wait!", Go(s, "tap \\ue9d1 => pushed modal: AddJobPage", "tap Confirm => alert: Please Wait!"));
                }
                finally { s.Store.Gate.Release(); }
            }
        }

        [Fact]
        public void APlaceSearchAnsweredLateLeavesTheListOfTheLatestText()
        {
            using (var s = new AppSession())
            {
                // The search for "Bandar" is held until late completes, while the text typed next
                // is answered at once.
                var late = new TaskCompletionSource();
                s.Store.SlowSearches["Bandar"] = late.Task;
                Home(s);
                // The first type step is not waited on, so its search is still pending when
                // "Bandar Utama" is typed and answered.
                Go(s, "gps 3.1390 101.6869", "tap \\ue9d1 => Standard MPV", "tap toLabel => ToEntry", "type ToEntry Bandar", "type ToEntry Bandar Utama => 1 Utama Shopping Centre");
                // The older answer arrives only after the newer list shows; after the wait, the
                // list must still hold the single "Bandar Utama" row.
                late.SetResult();
                Assert.Contains("list LstDestination: 1 rows", Go(s, "wait 500", "show"));
            }
        }

        [Fact]
        public void CreateBookingOnAPassengerOpensAddJobWithThePassenger()
        {
            using (var s = new AppSession())
            {
                Home(s);
                // Selecting the My Passengers row waits until its Create Booking action shows.
                Go(s, "tap Menu", "select list My Passengers => Create Booking");
                var shown = Go(s, "tap Create Booking => PassengerPhone");
                Assert.Contains("pushed modal: AddJobPage", shown);
                // The passenger's name and phone come prefilled from the chosen passenger.
                Assert.Contains("entry PassengerName: \"John Tan\"", shown);
                Assert.Contains("entry PassengerPhone: \"+60198765402\"", shown);
            }
        }

        [Fact]
        public void ShareLinkSharesTheReferralCodeAndThePassengerLink()
        {
            using (var s = new AppSession())
            {
                Home(s);
                var output = Go(s, "tap Invite", "tap Share Link => share:");
                // Last takes driver 1's newest referral, whose code the shared text must carry.
                var code = s.Store.Referrals.Last(r => r.DriverId == 1).ReferenceNo;
                Assert.Contains($"share: Referral code: {code} | NORLELOR Passenger App Download Link: {AppSettingsManager.Settings["PassengerLink"]}", output);
            }
        }

        [Fact]
        public void PoliceDials999()
        {
            using (var s = new AppSession())
            {
                Home(s);
                Assert.Contains("dial: 999", Go(s, "tap Emergency", "tap Police"));
            }
        }

        [Theory]
        [InlineData(2, "pushed modal: EmergencyContactAdd")]
        [InlineData(3, "alert: WARNING! | You have reached the maximum emergency contact limit!")]
        public void AddContactOpensOnlyBelowThreeContacts(int contacts, string expected)
        {
            using (var s = new AppSession())
            {
                // Contacts go into the store before sign-in so the Emergency tab loads them. With
                // three, adding is refused with the warning.
                for (var i = 1; i <= contacts; i++)
                    s.Store.EmergencyContacts.Add(new Server.EmergencyContact { Id = i, DriverId = 1, Name = $"Contact {i}", ContactPhone = $"+6011000000{i}" });
                Home(s);
                Assert.Contains(expected, Go(s, "tap Emergency", "tap BtnAdNumber => " + expected));
            }
        }

        [Fact]
        public void EachMenuRowOpensItsPage()
        {
            using (var s = new AppSession())
            {
                Home(s);
                // The test waits for Help Center, the last row, so the whole menu list has loaded.
                Go(s, "tap Menu => Help Center");
                foreach (var (row, page) in new[] { ("Driver Profile", "DriverProfile"), ("My Car", "MyCarPage"), ("Friends", "FriendsPage"), ("Emergency Contact", "EmergencyContact"),
                    ("My Passengers", "MyPassengerPage"), ("My Wallet", "MyWalletPage"), ("Job History", "JobHistoryPage"), ("Refer a Friend", "ShareApp"),
                    ("Walkthroughs", "NavigationFlatListPage"), ("Jobs and News", "NavigationCardsListPage"), ("Help Center", "NavigationListWithImagesPage") })
                {
                    // The space after the page name stops, for example, EmergencyContact from
                    // matching EmergencyContactAdd.
                    Assert.Contains($"pushed modal: {page} ", Go(s, $"select list {row} => pushed modal"));
                    // Each page is closed before the next row is selected, so each push is matched
                    // to its own row.
                    Assert.Contains($"popped modal: {page} ", Go(s, "back => popped modal"));
                }
            }
        }
    }
}
