/*
 * Opens the driver's own record pages the way a user does, after signing in through
 * HomeTests.Home, and checks both what the phone printed and what the server store holds. Steps
 * pass through HomeTests.Go, each followed by a 400 ms pause. A step written as "command => text"
 * names the text it waits for. Photo writes a fixed byte array to a temp file that the "photo"
 * step hands to the phone's pickers, and uploads are then compared byte for byte with the store.
 * Some tests change the store before or during a test to steer the pages.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace BelviZa.Tests
{
    /// <summary>
    /// The driver's own records, each page opened from the home page's Menu tab as a user does.
    /// </summary>
    public class RecordsTests
    {
        /// <summary>
        /// Fixed content for every photo file. The store's copy of an upload is compared with it
        /// directly.
        /// </summary>
        static readonly byte[] PhotoBytes = { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3, 4, 0xFF, 0xD9 };

        /// <summary>Signs in as driver 1 and opens a page from the Menu tab; returns what the phone printed.</summary>
        static string Open(AppSession s, string menuItem)
        {
            HomeTests.Home(s);
            // The item is quoted because menu labels such as "Driver Profile" contain spaces.
            return Do(s, "tap Menu", $"tap \"{menuItem}\"");
        }

        /// <summary>
        /// Runs the steps as HomeTests.Go does, each followed by a pause: the phone settles on its UI work only,
        /// so a step whose server answer is needed waits for its text.
        /// </summary>
        static string Do(AppSession s, params string[] steps) => string.Concat(steps.Select(step => HomeTests.Go(s, step, "wait 400")));

        static string Photo(string name)
        {
            // One path per name under the temp folder, so each test that asks for "profile"
            // rewrites the same file. CreateDirectory does nothing if the folder already exists.
            var path = Path.Combine(Path.GetTempPath(), "belviza-tests", name + ".jpg");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, PhotoBytes);
            return path;
        }

        [Fact]
        public void ANewProfilePhotoIsUploadedAndShown()
        {
            using (var s = new AppSession())
            {
                var photo = Photo("profile");
                // Gives car 1 a stored photo, so the profile's DefaultCarImg loads as a stream
                // image.
                s.Store.Car(1).Files["CarPhoto"] = new Server.StoredFile { FileName = "myvi.jpg", ContentType = "image/jpeg", Data = PhotoBytes };
                // The phone tap dials the driver's number, the photo step chooses the file, and
                // picking "Browse File" uploads it and waits for the Great! alert.
                var output = Open(s, "Driver Profile") + Do(s, "show => image DefaultCarImg: StreamImageSource", "tap lblDriverPhone1", "photo " + photo, "tap MyProfileImage",
                    "pick MyPhoto \"Browse File\" => alert: Great!", "answer OK", "show => image MyProfileImage: StreamImageSource");
                Assert.Contains("dial: +60123456701", output);
                Assert.Contains("label: faizal@norlelor.test", output);
                Assert.Contains("image DefaultCarImg: StreamImageSource", output);
                Assert.Contains("alert: Great! | Your Profile picture is saved!", output);
                Assert.Contains("image MyProfileImage: StreamImageSource", output);
                Assert.Equal(PhotoBytes, s.Store.Driver(1).Files["ProfilePhoto"].Data);

                // Vehicle Details shows car 1's plate and photo.
                output = Do(s, "tap \"Vehicle Details\"", "show => image CarImage: StreamImageSource");
                Assert.Contains("label: WXY 1234", output);
                Assert.Contains("image CarImage: StreamImageSource", output);
            }
        }

        [Fact]
        public void AProfilePhotoUploadThatCannotReachTheServerIsReportedAsFailed()
        {
            using (var s = new AppSession())
            {
                var output = Open(s, "Driver Profile") + Do(s, "show => label: faizal@norlelor.test");
                // The server stops only after the profile has loaded, so only the upload meets the
                // failure. The test is synchronous, so it blocks on StopAsync.
                s.Server.StopAsync().GetAwaiter().GetResult();
                output = Do(s, "photo " + Photo("profile"), "tap MyProfileImage", "pick MyPhoto \"Browse File\" => alert: ERROR!");
                Assert.Contains("alert: ERROR! | Profile Picture Uploading Failed! Please Contact Admin!", output);
            }
        }

        [Fact]
        public void ARegisteredCarShowsInTheListWithItsPhotoAndAFourthIsRefused()
        {
            using (var s = new AppSession())
            {
                var photo = Photo("car");
                // Two years ahead, so every expiry date is in the future whenever the test runs.
                var year = DateTime.Now.Year + 2;
                Open(s, "My Car");
                // One photo file fills all five pickers, whether through Browse File or Open
                // Camera. The values are typed in lower case on purpose.
                var output = Do(s, "tap \"Add Car\" => pushed modal: CarRegistrationPage", "photo " + photo,
                    "pick CarPhoto \"Browse File\"", "pick insurancePhoto \"Open Camera\"", "pick PuspakomPhoto \"Browse File\"", "pick RoadTaxPhoto \"Browse File\"", "pick cargrantPhoto \"Browse File\"",
                    $"pick dtCarInsurannceExpiry {year}-01-02", $"pick dtPuspakomExpiryDate {year}-02-03", $"pick dtRoadTaxExpiryDate {year}-03-04", $"pick dtCarGrantExpiryDate {year}-04-05",
                    "pick PickCarMake HONDA", "type CarModel civic", "type CarPlateNumber wqe 42", "pick CarColor RED", "type CarEngineCapacity 1.8l",
                    "tap Save => alert: Great!", "answer OK", "refresh lstcars", "show => list lstcars: 3 rows");
                Assert.Contains("alert: Great! | Your Car Registration is Successfull.", output);
                Assert.Contains("list lstcars: 3 rows", output);
                // The plate typed as "wqe 42" is stored in upper case, and so are make, model,
                // colour and engine.
                var car = s.Store.Cars.Single(c => c.LicensePlateNo == "WQE 42");
                Assert.Equal(new[] { "HONDA", "CIVIC", "RED", "1.8L" }, new[] { car.CarMake, car.Model, car.Color, car.EngineCapacity });
                Assert.Equal(new DateTime(year, 3, 4), car.RoadTaxExpiryDate);
                // One stored file for each of the five pickers.
                Assert.Equal(5, car.Files.Count);

                output = Do(s, "select lstcars \"WQE 42\"", "show => image CarImage: StreamImageSource", "tap CarImage", "show");
                Assert.Contains("pushed modal: MyCarDetailPage", output);
                Assert.Contains("label: CIVIC", output);
                Assert.Contains("pushed modal: MyCarImageViewPage", output);
                // The car image shows twice: once on the detail page and once on the image view
                // page.
                Assert.Equal(2, output.Split("image CarImage: StreamImageSource").Length - 1);

                // Two backs return to the car list, which now holds three cars, so Add Car warns
                // instead of opening.
                output = Do(s, "back", "back", "tap \"Add Car\" => alert: WARNING!");
                Assert.Contains("alert: WARNING! | You have reached the maximum car limit!", output);
            }
        }

        [Fact]
        public void FriendsAreAddedSearchedAndRemoved()
        {
            using (var s = new AppSession())
            {
                // The seed driver starts with one friend, driver 2.
                var output = Open(s, "Friends") + Do(s, "show => lblTotalFriends: 1");
                Assert.Contains("label lblTotalFriends: 1", output);

                output = Do(s, "tap \"Add Friend\"", "type SearchFriend test", "show => Rajesh Kumar");
                Assert.Contains("Lim Wei Jie", output);
                Assert.Contains("Rajesh Kumar", output);
                output = Do(s, "check chkFriendSelect on", "tap btnSaveFriends => alert: Success!", "answer OK", "refresh lstFriends", "show => lblTotalFriends: 2");
                Assert.Contains("alert: Success! | 1 Friend(s) added successfully!", output);
                Assert.Contains("label lblTotalFriends: 2", output);
                // Sorted first, because the order of the store's friend list is not part of the
                // check. Adding driver 4 gives {2, 4}.
                Assert.Equal(new[] { 2, 4 }, s.Store.Driver(1).Friends.OrderBy(i => i));

                // Selecting a friend opens their profile, where the phone label dials. Searching
                // "wei" then narrows the list to one row.
                output = Do(s, "select lstFriends Lim", "tap lblDriverPhone1", "back", "type SearchFriend wei", "show => list lstFriends: 1 rows");
                Assert.Contains("pushed modal: FriendProfilePage", output);
                Assert.Contains("dial: +60123456704", output);
                Assert.Contains("list lstFriends: 1 rows", output);
                output = Do(s, "check CheckBoxSelectFreinds on", "tap btnrRemoveFriends", "answer Yes => alert: Success!", "answer OK");
                Assert.Contains("alert: Success! | 1 Friend(s) removed successfully!", output);
                // Removing the friend who was ticked leaves only driver 2.
                Assert.Equal(new[] { 2 }, s.Store.Driver(1).Friends);
            }
        }

        [Fact]
        public void AFailedRemovalSaysNotRemovedAndAFailedReloadKeepsTheList()
        {
            using (var s = new AppSession())
            {
                Open(s, "Friends");
                Do(s, "show => lblTotalFriends: 1");
                // Siti stops being a friend on the server while the list still shows her.
                s.Store.Driver(1).Friends.Clear();
                // The server no longer has driver 2 as a friend, so the removal fails and says so.
                var output = Do(s, "check CheckBoxSelectFreinds on", "tap btnrRemoveFriends", "answer Yes => alert: ERROR!");
                Assert.Contains("alert: ERROR! | Something went wrong!! Friend(s) NOT removed!", output);

                // A reload that fails keeps the rows on screen and the list behind them.
                s.Store.Driver(1).Friends.Add(2);
                // The reload fails with the network off and "Thank you" dismisses its alert.
                // Remove All then still finds the row, and the server removes it.
                output = Do(s, "answer OK", "network off", "refresh lstFriends", "answer \"Thank you\"", "network on",
                    "check CheckBoxSelectFreinds off", "tap BtnRemoveAll", "answer Yes => alert: Success!");
                Assert.Contains("alert: Success! | 1 Friend(s) removed successfully!", output);
                Assert.Empty(s.Store.Driver(1).Friends);
            }
        }

        [Fact]
        public void AnEmergencyContactIsAddedCalledAndRemovedAndAFourthIsRefused()
        {
            using (var s = new AppSession())
            {
                // Emergency is tapped from the home page itself, not from the Menu tab, so this
                // uses Home instead of Open.
                HomeTests.Home(s);
                var output = Do(s, "tap Emergency", "tap BtnAdNumber => pushed modal: EmergencyContactAdd", "type Name Aisyah", "type \"Phone Number\" 0123334444",
                    "tap \"Add Now\" => alert: Success!", "answer OK");
                Assert.Contains("alert: Success! | Emergency contact added successfully!", output);
                // Adds two contacts straight to the store, with ids from Store.NextId, which makes
                // three in all. That is enough for BtnAdNumber to warn.
                foreach (var name in new[] { "Ben", "Chong" })
                    s.Store.EmergencyContacts.Add(new Server.EmergencyContact { Id = Server.Store.NextId(s.Store.EmergencyContacts, c => c.Id), DriverId = 1, Name = name, ContactPhone = "011" });
                output = Do(s, "tap BtnAdNumber => alert: WARNING!");
                Assert.Contains("alert: WARNING! | You have reached the maximum emergency contact limit!", output);

                // The contact added through the page is removed, which leaves the two added to the
                // store, in order.
                output = Do(s, "answer Thanks!", "tap NameEmergencyContact => Aisyah", "tap \"Call Now\"", "check chkFriendSelect on", "tap btnRemoveContact => alert: Success!", "answer OK");
                Assert.Contains("dial: 0123334444", output);
                Assert.Contains("alert: Success! | Selected Contact removed successfully!", output);
                Assert.Equal(new[] { "Ben", "Chong" }, s.Store.EmergencyContacts.Select(c => c.Name));
            }
        }

        [Fact]
        public void APassengerOpensAddJobFilledIn()
        {
            using (var s = new AppSession())
            {
                var output = Open(s, "My Passengers") + Do(s, "show => PassengerCount: 2");
                Assert.Contains("label PassengerCount: 2", output);

                // Selecting a passenger opens AddJobPage with that passenger's name and phone
                // already filled in.
                output = Do(s, "select MyPassengerList \"Nurul Huda\"", "show");
                Assert.Contains("pushed modal: AddJobPage", output);
                Assert.Contains("PassengerName: \"Nurul Huda\"", output);
                Assert.Contains("PassengerPhone: \"+60198765401\"", output);

                // Create Booking also opens AddJobPage with a passenger already filled in.
                output = Do(s, "back", "tap \"Create Booking\"", "show");
                Assert.Contains("pushed modal: AddJobPage", output);
                Assert.Contains("PassengerName: \"John Tan\"", output);
            }
        }

        [Fact]
        public void TheWalletShowsTheServersBalanceAndRows()
        {
            using (var s = new AppSession())
            {
                // Posts a 3 commission to driver 1 against booking 2. The balance of 153.00
                // expected below is therefore the seed balance plus 3.
                s.Store.Post(s.Store.Driver(1), 3m, "Commission", "Introducer commission", "DefaultDriver", s.Store.Booking(2), 3m);
                var output = Open(s, "My Wallet") + Do(s, "show => LatestWalletBalance: 153.00", "show => list ListMyWallet: 2 rows");
                Assert.Contains("label LatestWalletBalance: 153.00", output);
                Assert.Contains("list ListMyWallet: 2 rows", output);
                Assert.Contains("label: BK0002", output);
                Assert.Contains("label: Fare: RM 25.00", output);
                // A credit prints with a plus sign and no decimals: 3m shows as "+ 3".
                Assert.Contains("label: + 3", output);

                // Row 0 is the new commission. Its detail page shows the description with each
                // word capitalised.
                output = Do(s, "select ListMyWallet 0", "show");
                Assert.Contains("pushed modal: MyWalletDetailsPage", output);
                Assert.Contains("label: Introducer Commission", output);
            }
        }

        [Fact]
        public void ATripWithoutIntroducerShowsThePlatformFeeDebit()
        {
            using (var s = new AppSession())
            {
                s.Store.Post(s.Store.Driver(1), -2.5m, "Trip", "Platform fee", "ActualDriver", s.Store.Booking(2), null, 2.5m);
                var output = Open(s, "My Wallet") + Do(s, "show => list ListMyWallet: 2 rows");
                // The debit of -2.5 prints as a minus sign, a space and the amount: "- 2.5".
                Assert.Contains("label: - 2.5", output);
            }
        }

        [Fact]
        public void ShareAppSharesThePassengerLinkAndAnswersForTheDriverLink()
        {
            using (var s = new AppSession())
            {
                // The driver link only answers with an alert. After Passenger is chosen, the share
                // holds the referral code that the store keeps for driver 1.
                var output = Open(s, "Refer a Friend") + Do(s, "tap \"Share Link\"", "answer \"Thank you\"", "tap Passenger", "tap \"Share Link\" => share:");
                Assert.Contains("pushed modal: ShareApp", output);
                Assert.Contains("alert: Coming Soon! | Driver link share is coming soon!", output);
                var code = s.Store.Referrals.Single(r => r.DriverId == 1).ReferenceNo;
                Assert.Contains("Referral code: " + code, output);
            }
        }
    }
}
