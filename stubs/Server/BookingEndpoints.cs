// Stands in for the app's booking backend: jobs, incoming jobs, the booking process, booking invitations,
// payment and booking info. Statuses follow the app's Constant classes (SB01.., BIS01.., BIT01..).
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using static Server.ServerApp;

namespace Server
{
    /// <summary>
    /// Registers booking, invitation and payment routes that read and change bookings, invitations
    /// and wallets in the one Store taken from the services in Map; every route except
    /// GetBookingInfo goes through the authorized group. Execute moves a booking one step along the
    /// Previous chain, or cancels it to SB09 from SB01 to SB06. Invite and AcceptJob let other
    /// drivers take an SB03 booking, which moves it to SB04. Reaching SB08, by an action or by
    /// paying an SB07 booking, calls Complete, which posts the platform fee and any introducer
    /// commission.
    /// </summary>
    public static class BookingEndpoints
    {
        class ActionRequest
        {
            public int BookingID { get; set; }
            public string BookingReference { get; set; }
            public string StatusCode { get; set; }
            public decimal TripFare { get; set; }
            public int SelectedCarID { get; set; }
            public int JobTakeDriverID { get; set; }
        }
        class JobRequest { public int BookingId { get; set; } public string BookingReferenceNo { get; set; } }
        class PaymentTypeRequest { public int Id { get; set; } }
        class DriverBookingRequest
        {
            public int? PassengerId { get; set; }
            public string PassengerContactNumber { get; set; }
            public DateTime BookingDateTime { get; set; }
            public Location PickupLocation { get; set; }
            public Location DropoffLocation { get; set; }
            public decimal Fare { get; set; }
            public int CarTypeID { get; set; }
            public string Remarks { get; set; }
            public PaymentTypeRequest PaymentType { get; set; }
        }
        class SearchRequest { public string SearchString { get; set; } public int BookingID { get; set; } }
        class InviteRequest { public int BookingId { get; set; } public HashSet<int> SelectedFriendList { get; set; } public string BookingInvitationType { get; set; } public decimal DefaultDriverCommission { get; set; } }
        class AcceptRequest { public int BookingID { get; set; } public int BookingInvitationID { get; set; } }

        /// <summary>The status each action moves from; cancellations are handled apart.</summary>
        static readonly Dictionary<string, string> Previous = new Dictionary<string, string>
        {
            ["SB02"] = "SB01", ["SB03"] = "SB02", ["SB04"] = "SB03", ["SB05"] = "SB04", ["SB06"] = "SB05", ["SB07"] = "SB06", ["SB08"] = "SB07", ["SB12"] = "SB06",
        };

        public static void Map(WebApplication app)
        {
            var store = app.Services.GetService(typeof(Store)) as Store;
            var auth = app.Authorized();

            auth.MapGet("/api/driver/DriverJob/GetMyJob", (HttpContext ctx) =>
            {
                var d = ctx.Me();
                return Json(store.Bookings.Where(b => b.DefaultDriverId == d.Id || b.ActualDriverId == d.Id).OrderByDescending(b => b.BookingDateTime)
                    .Select(b => store.Job(b, store.Invitations.LastOrDefault(i => i.BookingId == b.BookingId && (i.InviteeId == d.Id || i.InviterId == d.Id)))).ToList());
            });

            auth.MapGet("/api/driver/DriverJob/GetIncomingJob", (HttpContext ctx) =>
            {
                var d = ctx.Me();
                return Json(store.Invitations.Where(i => i.InviteeId == d.Id && (i.StatusCode == Store.InvitationOpen || i.StatusCode == Store.InvitationAccepted))
                    .OrderByDescending(i => i.Created).Select(i => store.Job(store.Booking(i.BookingId), i)).ToList());
            });

            auth.MapGet("/api/Booking/BookingProcess/GetBookingPreDefinedInfo", () =>
                Json(new { CarTypeList = store.CarTypes, PaymentOptionList = store.PaymentOptions }));

            auth.MapPost("/api/Booking/BookingProcess/ExecuteBookingAction", async (HttpContext ctx) =>
            {
                var me = ctx.Me();
                var r = await Body<ActionRequest>(ctx.Request);
                var b = store.Booking(r.BookingID, r.BookingReference);
                object Reply(string status, string message) => new
                {
                    HttpStatus = status, HttpMessage = message, BookingID = b?.BookingId ?? r.BookingID, BookingReference = b?.ReferenceNo ?? r.BookingReference,
                    StatusCode = b?.StatusCode ?? r.StatusCode, TripFare = b?.Fare ?? r.TripFare, SelectedCarID = b?.SelectedCarId ?? 0,
                    JobTaker = store.Driver(b?.ActualDriverId)?.Name, JobTakeDriverID = b?.ActualDriverId ?? 0,
                };
                if (b == null)
                    return Json(Reply("Failed", "Booking not found"), 404);
                var error = Execute(store, me, b, r);
                return error == null
                    ? Json(Reply("Success", $"Booking {b.ReferenceNo}: {Store.Statuses[b.StatusCode].Description}"))
                    : Json(Reply("Failed", error), 400);
            });

            auth.MapPost("/api/Booking/BookingProcess/GetActualDriverInfo", async (HttpContext ctx) =>
            {
                var r = await Body<JobRequest>(ctx.Request);
                var b = store.Booking(r.BookingId, r.BookingReferenceNo);
                var d = store.Driver(b?.ActualDriverId);
                if (d == null)
                    return Failed("The booking has no actual driver yet", 404);
                var car = store.Car(b.SelectedCarId) ?? store.Cars.FirstOrDefault(c => c.DriverId == d.Id && c.CarTypeId == b.CarTypeId) ?? store.Cars.FirstOrDefault(c => c.DriverId == d.Id);
                return Json(new
                {
                    BookingID = b.BookingId, car?.Model, car?.Color, car?.LicensePlateNo, car?.TotalSeats, car?.TotalLuggageCount,
                    CarPhotoUrl = car != null && car.Files.ContainsKey("CarPhoto") ? $"{ctx.Request.BaseUrl()}api/Driver/Car/GetCarFile?carId={car.CarId}&fileType=CarPhoto" : null,
                    CarPhotoFile = car != null && car.Files.TryGetValue("CarPhoto", out var cp) ? cp.Data : null,
                    ActualDriverName = d.Name, ActualDriverEmail = d.Email, ActualDriverPhone = d.Phone, ActualDriverRating = d.Rating ?? 0,
                    ActualDriverProfilePhotoURL = (string)null,
                    ActualDriverProfilePhotoFile = d.Files.TryGetValue("ProfilePhoto", out var pp) ? pp.Data : null,
                });
            });

            auth.MapPost("/api/Booking/BookingProcess/DriverBooking", async (HttpContext ctx) =>
            {
                var me = ctx.Me();
                var r = await Body<DriverBookingRequest>(ctx.Request);
                var p = store.Passenger(r.PassengerId);
                var option = store.PaymentOption(r.PaymentType?.Id ?? 0);
                var error = p == null ? "Passenger not found"
                    : string.IsNullOrWhiteSpace(r.PickupLocation?.LocationName) ? "Pick up location is required"
                    : string.IsNullOrWhiteSpace(r.DropoffLocation?.LocationName) ? "Drop off location is required"
                    : store.CarType(r.CarTypeID) == null ? "Unknown car type"
                    : option == null ? "Unknown payment type"
                    : r.Fare < 0 ? "The fare cannot be negative" : null;
                if (error != null)
                    return Json(new { HttpStatus = "Failed", HttpMessage = error }, 400);
                var id = Store.NextId(store.Bookings, x => x.BookingId);
                var b = new Booking
                {
                    BookingId = id, ReferenceNo = $"BK{id:D4}", BookingTypeCode = "BT03", PassengerId = p.PassengerId, DefaultDriverId = me.Id, CarTypeId = r.CarTypeID,
                    PaymentOptionId = option.PaymentOptionId, StatusCode = "SB02", Pickup = r.PickupLocation, Dropoff = r.DropoffLocation,
                    BookingDateTime = r.BookingDateTime == default ? DateTime.Now : r.BookingDateTime, Fare = r.Fare, NoteToDriver = r.Remarks,
                };
                store.Bookings.Add(b);
                return Json(new
                {
                    PassengerId = p.PassengerId, PassengerName = p.Name, PassengerContactNumber = string.IsNullOrWhiteSpace(r.PassengerContactNumber) ? p.Phone : r.PassengerContactNumber,
                    b.BookingDateTime, PickupLocation = b.Pickup, DropoffLocation = b.Dropoff, b.Fare, CarTypeID = b.CarTypeId, Remarks = b.NoteToDriver,
                    BookingId = b.BookingId, DriverBookingID = b.BookingId, PaymentType = new { Id = option.PaymentOptionId, option.Name, option.Description },
                    BookingReferenceNo = b.ReferenceNo, DefaultDriverID = me.Id, ActualDriverID = b.ActualDriverId, PassengerSubscriptionID = p.SubscriptionId,
                    HttpStatus = "Success", HttpMessage = $"Booking {b.ReferenceNo} created",
                });
            });

            auth.MapPost("/api/Booking/BookingProcess/PassengerSearch", async (HttpContext ctx) =>
            {
                var r = await Body<SearchRequest>(ctx.Request) ?? new SearchRequest();
                return Json(store.Passengers.Where(p => AccountEndpoints.Matches(r.SearchString, p.Name, p.NickName, p.Phone)).OrderBy(p => p.Name)
                    .Select(p => new { r.SearchString, PassengerID = p.PassengerId, PassengerName = p.Name, PassengerNickName = p.NickName, PhoneNo = p.Phone }).ToList());
            });

            auth.MapPost("/api/Booking/BookingInvitation/SearchFriendBookingInvitation", async (HttpContext ctx) =>
            {
                var me = ctx.Me();
                var r = await Body<SearchRequest>(ctx.Request) ?? new SearchRequest();
                var b = store.Booking(r.BookingID);
                // Friends who are active and drive a car of the booking's type.
                return Json(me.Friends.Select(id => store.Driver(id)).Where(f => f != null && f.IsActive
                        && (b?.CarTypeId == null || store.Cars.Any(c => c.DriverId == f.Id && c.CarTypeId == b.CarTypeId))
                        && AccountEndpoints.Matches(r.SearchString, f.Name, f.NickName, f.Email, f.Phone))
                    .OrderBy(f => f.Name).Select(f => AccountEndpoints.Friend(store, f)).ToList());
            });

            auth.MapPost("/api/Booking/BookingInvitation/Invite", async (HttpContext ctx) =>
            {
                var me = ctx.Me();
                var r = await Body<InviteRequest>(ctx.Request);
                var b = store.Booking(r.BookingId);
                List<int> invitees = r.BookingInvitationType == Store.InviteFriends ? (r.SelectedFriendList ?? new HashSet<int>()).ToList()
                    : r.BookingInvitationType == Store.InviteAllDrivers ? store.Drivers.Where(x => x.Id != me.Id && x.IsActive).Select(x => x.Id).ToList() : null;
                var error = b == null ? "Booking not found"
                    : b.DefaultDriverId != me.Id ? "Only the booking's driver can invite"
                    : b.StatusCode != "SB03" || b.ActualDriverId != null ? $"Booking {b.ReferenceNo} is not waiting for a driver"
                    : invitees == null ? "Unknown invitation type"
                    : invitees.Count == 0 ? "No driver to invite"
                    : r.BookingInvitationType == Store.InviteFriends && invitees.Any(id => !me.Friends.Contains(id)) ? "You can only invite your friends"
                    : r.DefaultDriverCommission < 0 || r.DefaultDriverCommission > b.Fare ? "The commission must be between 0 and the fare" : null;
                if (error != null)
                    return Failed(error);
                foreach (var id in invitees)
                {
                    var inv = store.Invitations.FirstOrDefault(i => i.BookingId == b.BookingId && i.InviteeId == id && i.StatusCode == Store.InvitationOpen);
                    if (inv == null)
                        store.Invitations.Add(inv = new Invitation { Id = Store.NextId(store.Invitations, i => i.Id), BookingId = b.BookingId, InviterId = me.Id, InviteeId = id, StatusCode = Store.InvitationOpen, Created = DateTime.Now });
                    inv.TypeCode = r.BookingInvitationType;
                    inv.Commission = r.DefaultDriverCommission;
                }
                b.Commission = r.DefaultDriverCommission;
                return Status("Success", $"Booking {b.ReferenceNo} sent to {invitees.Count} driver(s) with a commission of {r.DefaultDriverCommission:0.00}");
            });

            auth.MapPost("/api/Booking/BookingInvitation/AcceptJob", async (HttpContext ctx) =>
            {
                var me = ctx.Me();
                var r = await Body<AcceptRequest>(ctx.Request);
                var b = store.Booking(r.BookingID);
                var inv = store.Invitations.FirstOrDefault(i => i.BookingId == r.BookingID && i.InviteeId == me.Id && i.StatusCode == Store.InvitationOpen
                    && (r.BookingInvitationID == 0 || i.Id == r.BookingInvitationID));
                var error = b == null ? "Booking not found"
                    : inv == null ? "You have no open invitation for this booking"
                    : b.StatusCode != "SB03" || b.ActualDriverId != null ? $"Booking {b.ReferenceNo} has already been taken"
                    : !me.IsActive ? "Your account is not active"
                    : me.Balance <= 0 ? "Your wallet balance is not enough" : null;
                if (error != null)
                    return Failed(error);
                inv.StatusCode = Store.InvitationAccepted;
                b.ActualDriverId = me.Id;
                b.Commission = inv.Commission;
                b.StatusCode = "SB04";
                return Status("Success", $"You have accepted booking {b.ReferenceNo}");
            });

            auth.MapPost("/api/Booking/BookingInvitation/WithdrawInvitation", async (HttpContext ctx) =>
            {
                var me = ctx.Me();
                var r = await Body<AcceptRequest>(ctx.Request);
                var b = store.Booking(r.BookingID);
                if (b == null)
                    return Failed("Booking not found");
                var live = store.Invitations.Where(i => i.BookingId == b.BookingId && (i.StatusCode == Store.InvitationOpen || i.StatusCode == Store.InvitationAccepted)
                    && (r.BookingInvitationID == 0 || i.Id == r.BookingInvitationID)).ToList();
                // The introducer withdraws the invitations; an invitee withdraws only their own, as a rejection.
                var mine = b.DefaultDriverId == me.Id ? live : live.Where(i => i.InviteeId == me.Id).ToList();
                if (mine.Count == 0)
                    return Failed("No invitation to withdraw");
                if (mine.Any(i => i.StatusCode == Store.InvitationAccepted) && b.StatusCode != "SB04")
                    return Failed($"Booking {b.ReferenceNo} is already under way");
                foreach (var inv in mine)
                {
                    if (inv.StatusCode == Store.InvitationAccepted)
                    {
                        b.ActualDriverId = null;
                        b.StatusCode = "SB03";
                    }
                    inv.StatusCode = b.DefaultDriverId == me.Id ? Store.InvitationWithdrawn : Store.InvitationRejected;
                }
                return Status("Success", $"{mine.Count} invitation(s) for booking {b.ReferenceNo} withdrawn");
            });

            auth.MapPost("/api/Payment/Pay", async (HttpContext ctx) =>
            {
                var me = ctx.Me();
                var r = await Body<ActionRequest>(ctx.Request);
                var b = store.Booking(r.BookingID, r.BookingReference);
                var driver = store.Driver(b?.ActualDriverId);
                var error = b == null ? "Booking not found"
                    : b.DefaultDriverId != me.Id && b.ActualDriverId != me.Id ? "Not your booking"
                    : b.StatusCode != "SB07" && b.StatusCode != "SB08" ? $"Booking {b.ReferenceNo} cannot be paid yet"
                    : b.Paid ? $"Booking {b.ReferenceNo} is already paid" : null;
                object Reply(string status, string message) => new
                {
                    HttpStatus = status, HttpMessage = message, BookingID = b?.BookingId ?? r.BookingID, BookingReference = b?.ReferenceNo ?? r.BookingReference,
                    StatusCode = b?.StatusCode, TripFare = b?.Fare ?? 0, SelectedCarID = b?.SelectedCarId ?? 0, JobTaker = driver?.Name, JobTakeDriverID = driver?.Id ?? 0,
                };
                if (error != null)
                    return Json(Reply("Failed", error), 400);
                b.Paid = true;
                store.Post(driver, b.Fare, store.PaymentOption(b.PaymentOptionId)?.Name ?? "Payment", "Trip payment", "Driver", b);
                // Paying a trip with the customer on board completes it.
                if (b.StatusCode == "SB07")
                {
                    b.StatusCode = "SB08";
                    Complete(store, b);
                }
                return Json(Reply("Success", $"Payment of {b.Fare:0.00} for booking {b.ReferenceNo} received"));
            });

            app.MapGet("/api/RideSharing/RideShare/GetBookingInfo", (string bookingReferenceNo) =>
            {
                var b = store.Bookings.FirstOrDefault(x => string.Equals(x.ReferenceNo, bookingReferenceNo, StringComparison.OrdinalIgnoreCase));
                if (b == null)
                    return Json(new { HttpStatus = new { HttpStatus = "Failed", HttpMessage = $"No booking {bookingReferenceNo}" } }, 404);
                var car = store.Car(b.SelectedCarId);
                // BookingInfoViewModel and DriverJobViewModel read this same reply.
                var reply = Newtonsoft.Json.Linq.JObject.FromObject(store.Job(b));
                reply["HttpStatus"] = Newtonsoft.Json.Linq.JObject.FromObject(new { HttpStatus = "Success", HttpMessage = (string)null });
                reply["Drivername"] = store.Driver(b.ActualDriverId ?? b.DefaultDriverId)?.Name;
                reply["DestinationLocation"] = reply["DropoffLocation"];
                reply["CarMake"] = car?.CarMake;
                reply["CarModel"] = car?.Model;
                reply["CarLicensePlateNo"] = car?.LicensePlateNo;
                return Json(reply);
            });
        }

        /// <summary>Moves the booking to the requested status, or says why it cannot.</summary>
        static string Execute(Store store, Driver me, Booking b, ActionRequest r)
        {
            var to = r.StatusCode;
            bool isDefault = b.DefaultDriverId == me.Id, isActual = b.ActualDriverId == me.Id;
            if (to == "SB09")
            {
                if (!isDefault && !isActual)
                    return "Not your booking";
                if (!new[] { "SB01", "SB02", "SB03", "SB04", "SB05", "SB06" }.Contains(b.StatusCode))
                    return $"Booking {b.ReferenceNo} can no longer be cancelled";
                foreach (var inv in store.Invitations.Where(i => i.BookingId == b.BookingId && i.StatusCode == Store.InvitationOpen))
                    inv.StatusCode = Store.InvitationCancelled;
                b.StatusCode = to;
                return null;
            }
            if (to == null || !Previous.TryGetValue(to, out var from))
                return $"Unknown action {to}";
            if (b.StatusCode != from)
                return $"Booking {b.ReferenceNo} is {Store.Statuses[b.StatusCode].Description}, not {Store.Statuses[from].Description}";
            switch (to)
            {
                case "SB02":
                    if (!isDefault) return "Not your booking";
                    if (r.TripFare <= 0) return "The fare must be more than 0";
                    b.Fare = r.TripFare;
                    break;
                case "SB03":
                    // The passenger's fare confirmation, taken on their behalf by the booking's driver.
                    if (!isDefault) return "Not your booking";
                    break;
                case "SB04":
                    if (!isDefault) return "Not your booking";
                    var taker = store.Driver(r.JobTakeDriverID > 0 ? r.JobTakeDriverID : me.Id);
                    if (taker == null || (taker.Id != me.Id && !me.Friends.Contains(taker.Id))) return "The driver must be you or one of your friends";
                    if (!taker.IsActive) return $"{taker.Name}'s account is not active";
                    if (taker.Balance <= 0) return $"{taker.Name}'s wallet balance is not enough";
                    b.ActualDriverId = taker.Id;
                    break;
                case "SB05":
                    if (!isActual) return "Only the booking's actual driver can do this";
                    var car = store.Car(r.SelectedCarID);
                    if (car == null || car.DriverId != me.Id) return "Choose one of your own cars";
                    b.SelectedCarId = car.CarId;
                    break;
                default:
                    if (!isActual) return "Only the booking's actual driver can do this";
                    break;
            }
            b.StatusCode = to;
            if (to == "SB08")
                Complete(store, b);
            return null;
        }

        /// <summary>
        /// A completed trip charges the actual driver the platform fee and, when someone else introduced the booking,
        /// the introducer's commission, which goes to the introducer's wallet.
        /// </summary>
        static void Complete(Store store, Booking b)
        {
            var actual = store.Driver(b.ActualDriverId);
            var introducer = store.Driver(b.DefaultDriverId);
            var fee = Math.Round(b.Fare * store.PlatformFeePercent / 100, 2);
            var commission = introducer != null && introducer.Id != actual.Id ? b.Commission ?? 0 : 0;
            store.Post(actual, -(fee + commission), "Trip", "Platform fee" + (commission > 0 ? " and introducer commission" : ""), "ActualDriver", b, commission, fee);
            if (commission > 0)
                store.Post(introducer, commission, "Trip", "Introducer commission", "DefaultDriver", b, commission);
        }
    }
}
