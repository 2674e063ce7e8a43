// Stands in for the app's booking backend: the state that the calls build, in memory, seeded from seed.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
    public class Location
    {
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public string LocationID { get; set; }
        public string LocationName { get; set; }
    }

    public class StoredFile
    {
        public string FileName { get; set; }
        public string ContentType { get; set; }
        public byte[] Data { get; set; }
    }

    public class Driver
    {
        public int Id { get; set; }
        public string Salutation { get; set; }
        public string Name { get; set; }
        public string NickName { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public string Phone { get; set; }
        public string Phone2 { get; set; }
        public string ICNumber { get; set; }
        public bool IsActive { get; set; }
        public decimal Balance { get; set; }
        public decimal? Rating { get; set; }
        public DateTime JoinDate { get; set; }
        public string EvpNumber { get; set; }
        public DateTime? EvpExpire { get; set; }
        public string SubscriptionId { get; set; }
        public string AccountName { get; set; }
        public string AccountNumber { get; set; }
        public string AccountType { get; set; }
        public string EmergencyContact { get; set; }
        public List<int> Friends { get; set; } = new List<int>();
        public Dictionary<string, DateTime?> Expiry { get; set; } = new Dictionary<string, DateTime?>(StringComparer.OrdinalIgnoreCase);
        public Dictionary<string, StoredFile> Files { get; set; } = new Dictionary<string, StoredFile>(StringComparer.OrdinalIgnoreCase);
    }

    public class Car
    {
        public int CarId { get; set; }
        public int DriverId { get; set; }
        public string CarMake { get; set; }
        public string Model { get; set; }
        public string Color { get; set; }
        public string LicensePlateNo { get; set; }
        public string EngineCapacity { get; set; }
        public int CarTypeId { get; set; }
        public int? TotalSeats { get; set; }
        public int? TotalLuggageCount { get; set; }
        public string EvpNumber { get; set; }
        public DateTime? EvpExpireDate { get; set; }
        public string InsuranceNumber { get; set; }
        public DateTime? InsuranceExpireDate { get; set; }
        public DateTime? GrantExpiryDate { get; set; }
        public DateTime? PuspakomInspectionExpiryDate { get; set; }
        public DateTime? RoadTaxExpiryDate { get; set; }
        public Dictionary<string, StoredFile> Files { get; set; } = new Dictionary<string, StoredFile>(StringComparer.OrdinalIgnoreCase);
    }

    public class Passenger
    {
        public int PassengerId { get; set; }
        public string Name { get; set; }
        public string NickName { get; set; }
        public string Phone { get; set; }
        public string SubscriptionId { get; set; }
        /// <summary>The driver whose passenger this is (by referral or back office).</summary>
        public int? DriverId { get; set; }
    }

    public class CarType
    {
        public int CarTypeId { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }

    public class PaymentOption
    {
        public int PaymentOptionId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }

    public class Booking
    {
        public int BookingId { get; set; }
        public string ReferenceNo { get; set; }
        public string BookingTypeCode { get; set; }
        public int PassengerId { get; set; }
        public int DefaultDriverId { get; set; }
        public int? ActualDriverId { get; set; }
        public int? CarTypeId { get; set; }
        public int? SelectedCarId { get; set; }
        public int PaymentOptionId { get; set; }
        public string StatusCode { get; set; }
        public Location Pickup { get; set; }
        public Location Dropoff { get; set; }
        public DateTime BookingDateTime { get; set; }
        public decimal Fare { get; set; }
        public string NoteToDriver { get; set; }
        public string FlightNumber { get; set; }
        /// <summary>Commission that the default (introducer) driver gets from the actual driver.</summary>
        public decimal? Commission { get; set; }
        public bool Paid { get; set; }
    }

    public class Invitation
    {
        public int Id { get; set; }
        public int BookingId { get; set; }
        public int InviterId { get; set; }
        public int InviteeId { get; set; }
        public string TypeCode { get; set; }
        public string StatusCode { get; set; }
        public decimal Commission { get; set; }
        public DateTime Created { get; set; }
    }

    public class WalletEntry
    {
        public int Id { get; set; }
        public int DriverId { get; set; }
        public decimal Amount { get; set; }
        public decimal Balance { get; set; }
        public DateTime Date { get; set; }
        public string Channel { get; set; }
        public string Source { get; set; }
        public string DriverType { get; set; }
        public int? BookingId { get; set; }
        public decimal TripFare { get; set; }
        public decimal? IntroducerCommission { get; set; }
        public decimal? PlatformFee { get; set; }
    }

    public class EmergencyContact
    {
        public int Id { get; set; }
        public int DriverId { get; set; }
        public string Name { get; set; }
        public string ContactPhone { get; set; }
        public DateTime CreateDate { get; set; }
    }

    public class Referral
    {
        public int Id { get; set; }
        public int DriverId { get; set; }
        public string ReferenceNo { get; set; }
        public DateTime Created { get; set; }
        public DateTime Expiry { get; set; }
        public int? PassengerId { get; set; }
        public DateTime? ActivationDate { get; set; }
        public string Status { get; set; }
    }

    /// <summary>An e-mail that the backend would have sent.</summary>
    public class Email
    {
        public string To { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public DateTime Sent { get; set; }
    }

    /// <summary>A message posted to FCM's send API, as kept by the stand-in.</summary>
    public class FcmMessage
    {
        public string MessageId { get; set; }
        public string To { get; set; }
        public string Condition { get; set; }
        public List<string> RegistrationIds { get; set; }
        public Dictionary<string, string> Data { get; set; }
        public Dictionary<string, string> Notification { get; set; }
        public string Json { get; set; }
    }

    /// <summary>A message relayed by the dobhub hub.</summary>
    public class HubMessage
    {
        public string User { get; set; }
        public string Message { get; set; }
    }

    public class Place
    {
        public string place_id { get; set; }
        public string name { get; set; }
        public string address { get; set; }
        public double lat { get; set; }
        public double lng { get; set; }
    }

    public class Store
    {
        // Booking, invitation and booking type tables as the app's Constant classes define them.
        public static readonly Dictionary<string, (string Description, int Order)> Statuses = new Dictionary<string, (string, int)>
        {
            ["SB01"] = ("Pending driver acknowledgement", 1), ["SB02"] = ("Pending confirm fare", 2),
            ["SB03"] = ("Booking confirmed", 3), ["SB04"] = ("Assigned to driver", 4),
            ["SB05"] = ("Driver on the way", 5), ["SB06"] = ("Driver at pick up point", 6),
            ["SB07"] = ("Customer on board", 7), ["SB08"] = ("Completed", 99), ["SB09"] = ("Cancelled", 98),
            ["SB11"] = ("Driver No Show", 0), ["SB12"] = ("Passenger No Show", 0),
            ["SB20"] = ("Open Invitation", 0), ["SB21"] = ("Invitee Accepted Invitation", 0),
        };
        public static readonly Dictionary<string, (string Name, string Description)> BookingTypes = new Dictionary<string, (string, string)>
        {
            ["BT01"] = ("Regular Ride", "Regular Booking"), ["BT02"] = ("Airport Transfer", "Airport Booking"), ["BT03"] = ("Driver Booking", "Booking created by driver"),
        };
        public const string InvitationOpen = "BIS01", InvitationAccepted = "BIS02", InvitationCancelled = "BIS03", InvitationRejected = "BIS04", InvitationWithdrawn = "BIS05";
        public const string InviteAllDrivers = "BIT01", InviteFriends = "BIT02";

        public decimal PlatformFeePercent { get; set; }
        public List<CarType> CarTypes { get; set; } = new List<CarType>();
        public List<PaymentOption> PaymentOptions { get; set; } = new List<PaymentOption>();
        public List<Driver> Drivers { get; set; } = new List<Driver>();
        public List<Car> Cars { get; set; } = new List<Car>();
        public List<Passenger> Passengers { get; set; } = new List<Passenger>();
        public List<Booking> Bookings { get; set; } = new List<Booking>();
        public List<Invitation> Invitations { get; set; } = new List<Invitation>();
        public List<WalletEntry> Wallet { get; set; } = new List<WalletEntry>();
        public List<EmergencyContact> EmergencyContacts { get; set; } = new List<EmergencyContact>();
        public List<Referral> Referrals { get; set; } = new List<Referral>();

        // What the stand-in kept of its outside effects, for tests to read.
        public List<Email> Emails { get; } = new List<Email>();
        public List<FcmMessage> FcmMessages { get; } = new List<FcmMessage>();
        public List<HubMessage> HubMessages { get; } = new List<HubMessage>();

        public string CountryCode { get; private set; }
        public string CountryName { get; private set; }
        public List<Place> Places { get; private set; }

        /// <summary>Bearer token to driver id.</summary>
        public Dictionary<string, int> Tokens { get; } = new Dictionary<string, int>();
        /// <summary>E-mail to the temporary access code sent by ForgotPassword.</summary>
        public Dictionary<string, (string Code, DateTime Expiry)> ResetCodes { get; } = new Dictionary<string, (string, DateTime)>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Every /api, /fcm and hub call runs alone under this gate.</summary>
        public SemaphoreSlim Gate { get; } = new SemaphoreSlim(1, 1);
        /// <summary>Place autocomplete inputs answered only once their task completes, as a slow reply is.</summary>
        public Dictionary<string, Task> SlowSearches { get; } = new Dictionary<string, Task>();
        public Random Random { get; } = new Random();

        public static Store Load()
        {
            var store = JsonConvert.DeserializeObject<Store>(Resource("seed.json"));
            var places = JObject.Parse(Resource("places.json"));
            store.CountryCode = (string)places["country"];
            store.CountryName = (string)places["country_name"];
            store.Places = places["places"].ToObject<List<Place>>();
            // The opening balances become the first wallet entries, so history and balance agree.
            foreach (var d in store.Drivers.Where(d => d.Balance != 0))
                store.Wallet.Add(new WalletEntry { Id = store.Wallet.Count + 1, DriverId = d.Id, Amount = d.Balance, Balance = d.Balance, Date = d.JoinDate, Channel = "Top Up", Source = "Back office", DriverType = "Driver" });
            return store;
        }

        static string Resource(string name)
        {
            using (var reader = new StreamReader(typeof(Store).Assembly.GetManifestResourceStream("Server." + name)))
                return reader.ReadToEnd();
        }

        public Driver Driver(int? id) => Drivers.FirstOrDefault(d => d.Id == id);
        public Passenger Passenger(int? id) => Passengers.FirstOrDefault(p => p.PassengerId == id);
        public Car Car(int? id) => Cars.FirstOrDefault(c => c.CarId == id);
        public Booking Booking(int id, string reference = null) => Bookings.FirstOrDefault(b => b.BookingId == id || (reference != null && string.Equals(b.ReferenceNo, reference, StringComparison.OrdinalIgnoreCase)));
        public CarType CarType(int? id) => CarTypes.FirstOrDefault(c => c.CarTypeId == id);
        public PaymentOption PaymentOption(int id) => PaymentOptions.FirstOrDefault(p => p.PaymentOptionId == id);

        public static int NextId<T>(IEnumerable<T> items, Func<T, int> id) => items.Select(id).DefaultIfEmpty(0).Max() + 1;

        public string NewCode(int length, string alphabet) => new string(Enumerable.Range(0, length).Select(_ => alphabet[Random.Next(alphabet.Length)]).ToArray());

        /// <summary>Adds a signed amount to a driver's wallet and records it.</summary>
        public WalletEntry Post(Driver d, decimal amount, string channel, string source, string driverType, Booking b = null, decimal? commission = null, decimal? fee = null)
        {
            d.Balance += amount;
            var e = new WalletEntry { Id = NextId(Wallet, w => w.Id), DriverId = d.Id, Amount = amount, Balance = d.Balance, Date = DateTime.Now, Channel = channel, Source = source, DriverType = driverType, BookingId = b?.BookingId, TripFare = b?.Fare ?? 0, IntroducerCommission = commission, PlatformFee = fee };
            Wallet.Add(e);
            return e;
        }

        /// <summary>A booking in the shape of the app's DriverJobViewModel and IncomingJobViewModel (one superset).</summary>
        public object Job(Booking b, Invitation inv = null)
        {
            var p = Passenger(b.PassengerId);
            var status = Statuses.TryGetValue(b.StatusCode, out var s) ? s.Description : b.StatusCode;
            var type = BookingTypes.TryGetValue(b.BookingTypeCode ?? "", out var t) ? t : default;
            var carType = CarType(b.CarTypeId);
            var color = b.StatusCode == "SB08" ? "#4CAF50" : b.StatusCode == "SB09" || b.StatusCode == "SB11" || b.StatusCode == "SB12" ? "#F44336" : b.StatusCode == "SB01" || b.StatusCode == "SB02" ? "#FF9800" : "#2196F3";
            return new
            {
                BookingId = b.BookingId,
                PickupLocation = b.Pickup,
                DropoffLocation = b.Dropoff,
                b.BookingDateTime,
                b.NoteToDriver,
                b.Fare,
                BookingReferenceNo = b.ReferenceNo,
                DefaultDriverID = b.DefaultDriverId,
                ActualDriverID = b.ActualDriverId,
                PassengerID = b.PassengerId,
                DefaultDriverComission = inv?.Commission ?? b.Commission,
                b.PaymentOptionId,
                PaymentType = PaymentOption(b.PaymentOptionId)?.Name,
                BookingStatusCode = b.StatusCode,
                BookingStatus = status,
                PassengerBookingStatus = status,
                DriverBookingStatus = inv != null && inv.StatusCode == InvitationOpen ? Statuses["SB20"].Description : status,
                PassengerName = p?.Name,
                PassengerPhone = p?.Phone,
                PassengerSubscriptionID = p?.SubscriptionId,
                DefaultDriverName = Driver(b.DefaultDriverId)?.Name,
                ActualDriverName = Driver(b.ActualDriverId)?.Name,
                Passengerstatuscolor = color,
                Driverstatuscolor = color,
                BookingTypeCode = b.BookingTypeCode,
                BookingTypeName = type.Name,
                BookingTypeDescription = type.Description,
                CarTypeID = b.CarTypeId,
                CarTypeName = carType?.Name,
                CarTypeDescription = carType?.Description,
                LicensePlateNo = Car(b.SelectedCarId)?.LicensePlateNo,
                b.FlightNumber,
                BookingInvitationID = inv?.Id,
                BookingInvitationStatusCode = inv?.StatusCode,
            };
        }
    }
}
