// Stands in for the app's booking backend: login, registration, password management, driver account,
// profile photo and files, wallet, passengers, referral, cars, emergency contacts and friends.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using static Server.ServerApp;

namespace Server
{
    public static class AccountEndpoints
    {
        class LoginRequest { public string Email { get; set; } public string Password { get; set; } }
        class ForgotPasswordRequest { public string UserEmail { get; set; } }
        class ResetPasswordRequest { public string UserEmail { get; set; } public string TemporaryAccessCode { get; set; } public string NewPassword { get; set; } public string ReEnterNewPassword { get; set; } }
        class SearchRequest { public string SearchString { get; set; } public int StartNumber { get; set; } public int OffSetNumber { get; set; } public int CurrentDriverId { get; set; } }
        class ContactRequest { public string Name { get; set; } public string ContactPhone { get; set; } }

        public static void Map(WebApplication app)
        {
            var store = app.Services.GetService(typeof(Store)) as Store;
            var auth = app.Authorized();

            app.MapPost("/api/user/Login/DriverLogin", async (HttpRequest req) =>
            {
                var r = await Body<LoginRequest>(req);
                var d = store.Drivers.FirstOrDefault(x => string.Equals(x.Email, r?.Email?.Trim(), StringComparison.OrdinalIgnoreCase));
                if (d == null || d.Password != r.Password)
                    return Json(new { status = "Failed", HttpMessage = "Invalid e-mail or password" }, 401);
                var token = Guid.NewGuid().ToString("N") + store.NewCode(16, "abcdefghijklmnopqrstuvwxyz0123456789");
                store.Tokens[token] = d.Id;
                return Json(new { status = "Success", HttpMessage = d.IsActive ? "Login successful" : "Login successful; the account is not active yet", token, isActive = d.IsActive, Subscriptionid = d.SubscriptionId });
            });

            app.MapPost("/api/driver/Registration/Register", async (HttpRequest req) =>
            {
                var form = await req.ReadFormAsync();
                string F(string key) => form[key].ToString().Trim();
                var missing = new[] { "Name", "Email", "Password", "PhoneNo_1", "ICNumber" }.Where(k => F(k).Length == 0)
                    .Concat(new[] { "IC", "Socso", "PSV", "License" }.Where(k => form.Files.GetFile(k) == null)).ToList();
                if (missing.Count > 0)
                    return Failed("Missing: " + string.Join(", ", missing));
                if (store.Drivers.Any(x => string.Equals(x.Email, F("Email"), StringComparison.OrdinalIgnoreCase)))
                    return Failed("A driver with this e-mail is already registered", 409);
                var id = Store.NextId(store.Drivers, x => x.Id);
                var d = new Driver
                {
                    Id = id, Salutation = F("Salutation"), Name = F("Name"), NickName = F("NickName"), Email = F("Email"), Password = form["Password"].ToString(),
                    Phone = F("PhoneNo_1"), Phone2 = F("PhoneNo_2"), ICNumber = F("ICNumber"), JoinDate = DateTime.Now, SubscriptionId = (1000 + id).ToString(),
                    AccountName = F("AccountName"), AccountNumber = F("AccountNumber"), AccountType = F("AccountType"), EmergencyContact = F("EmergencyContact"),
                };
                d.Expiry["Socso"] = ParseDate(F("SocsoExpireDay"));
                d.Expiry["PSV"] = ParseDate(F("PsvExpireDate"));
                d.Expiry["License"] = ParseDate(F("LicenseExpireDate"));
                foreach (var key in new[] { "IC", "Socso", "PSV", "License" })
                    d.Files[key] = await Read(form.Files.GetFile(key));
                store.Drivers.Add(d);
                return Json(new { d.Salutation, d.Name, d.NickName, d.Email, PhoneNo_1 = d.Phone, PhoneNo_2 = d.Phone2, d.ICNumber, Subscriptionid = d.SubscriptionId, d.AccountName, d.AccountNumber, d.AccountType, d.EmergencyContact });
            });

            app.MapPost("/api/user/PasswordManagement/ForgotPassword", async (HttpRequest req) =>
            {
                var r = await Body<ForgotPasswordRequest>(req);
                var d = store.Drivers.FirstOrDefault(x => string.Equals(x.Email, r?.UserEmail?.Trim(), StringComparison.OrdinalIgnoreCase));
                if (d == null)
                    return Failed("No account uses this e-mail address", 404);
                var code = store.NewCode(6, "0123456789");
                store.ResetCodes[d.Email] = (code, DateTime.Now.AddMinutes(30));
                var mail = new Email { To = d.Email, Subject = "Your temporary access code", Body = $"Dear {d.Name}, your temporary access code is {code}. It is valid for 30 minutes.", Sent = DateTime.Now };
                store.Emails.Add(mail);
                Console.WriteLine($"[e-mail] To: {mail.To} | Subject: {mail.Subject} | {mail.Body}");
                return Status("Success", $"A temporary access code has been sent to {d.Email}");
            });

            app.MapPost("/api/user/PasswordManagement/ResetPassword", async (HttpRequest req) =>
            {
                var r = await Body<ResetPasswordRequest>(req);
                var d = store.Drivers.FirstOrDefault(x => string.Equals(x.Email, r?.UserEmail?.Trim(), StringComparison.OrdinalIgnoreCase));
                if (d == null || !store.ResetCodes.TryGetValue(d.Email, out var code) || code.Code != r.TemporaryAccessCode?.Trim() || code.Expiry < DateTime.Now)
                    return Failed("The e-mail or the temporary access code is not valid");
                if (string.IsNullOrEmpty(r.NewPassword) || r.NewPassword.Length < 6)
                    return Failed("The new password must have at least 6 characters");
                if (r.NewPassword != r.ReEnterNewPassword)
                    return Failed("The passwords do not match");
                d.Password = r.NewPassword;
                store.ResetCodes.Remove(d.Email);
                return Status("Success", "Your password has been reset");
            });

            auth.MapGet("/api/driver/DriverAccount/GetActivationStatus", (HttpContext ctx) =>
            {
                var d = ctx.Me();
                return Json(new { Status = d.IsActive ? "Active" : "Inactive", d.IsActive });
            });

            auth.MapGet("/api/driver/DriverAccount/GetWalletInfo", (HttpContext ctx) => Json(new { ctx.Me().Balance }));

            auth.MapGet("/api/driver/DriverAccount/GetWalletHistory", (HttpContext ctx) =>
            {
                var d = ctx.Me();
                return Json(store.Wallet.Where(w => w.DriverId == d.Id).OrderByDescending(w => w.Date).ThenByDescending(w => w.Id).Select(w =>
                {
                    var b = w.BookingId == null ? null : store.Booking(w.BookingId.Value);
                    return new
                    {
                        // DriverWalletTransactionViewModel, both of its shapes in the app.
                        w.Id, TransactionNumber = 100000 + w.Id, w.Amount, TotalBalance = w.Balance, w.Date, Type = w.Amount < 0 ? "Debit" : "Credit", w.Channel,
                        DriverFullName = d.Name, CustomerFullName = store.Passenger(b?.PassengerId)?.Name, JobReference = b?.ReferenceNo, Colour = w.Amount < 0 ? "#F44336" : "#4CAF50", w.Source,
                        DriverWalletTransactionId = w.Id, BookingId = w.BookingId ?? 0, BookingDateTime = b?.BookingDateTime ?? w.Date, BookingReferenceNo = b?.ReferenceNo,
                        ActualDriverId = b?.ActualDriverId ?? 0, IntroducerDriverId = b?.DefaultDriverId, w.TripFare,
                        IntroducerCommissionDebit = w.DriverType == "ActualDriver" ? w.IntroducerCommission : null,
                        DobgrossIncomeFromActualDriverDebit = w.PlatformFee,
                        IntroducerNetIncomeCredit = w.DriverType == "DefaultDriver" ? w.IntroducerCommission : null,
                        ReferrerDriverId = (int?)null, ReferrerRewardCredit = (decimal?)null,
                        CurrentDriverType = w.DriverType, CurrentDriverId = d.Id, CreatedDateTime = w.Date,
                    };
                }).ToList());
            });

            auth.MapGet("/api/driver/DriverAccount/GetMyPassenger", (HttpContext ctx) =>
            {
                var d = ctx.Me();
                return Json(store.Passengers.Where(p => p.DriverId == d.Id).OrderBy(p => p.Name)
                    .Select(p => new { PassengerID = p.PassengerId, PassengerName = p.Name, PassengerNickName = p.NickName, PhoneNo = p.Phone }).ToList());
            });

            auth.MapGet("/api/driver/DriverAccount/GetMyProfile", (HttpContext ctx) =>
            {
                var d = ctx.Me();
                var url = ctx.Request.BaseUrl() + "api/Driver/DriverAccount/GetMyFile?fileType=";
                string File(string type) => d.Files.ContainsKey(type) ? url + type : null;
                return Json(new
                {
                    DriverId = d.Id, d.Name, d.Email, d.Phone,
                    TotalTrips = store.Bookings.Count(b => b.ActualDriverId == d.Id && b.StatusCode == "SB08"),
                    DriverRating = d.Rating,
                    YearsActive = Math.Round((DateTime.Now - d.JoinDate).TotalDays / 365.25, 1),
                    d.EvpNumber, EvpNumberExpire = d.EvpExpire,
                    DriverActiveStatus = d.IsActive ? "Active" : "Inactive",
                    CarsList = store.Cars.Where(c => c.DriverId == d.Id).Select(c => CarInfo(c, ctx.Request.BaseUrl())).ToList(),
                    ProfileImageUrl = File("ProfilePhoto"), LicenseFileURL = File("License"), ICFileURL = File("IC"), PSVFileURL = File("PSV"), SocsoFileURL = File("Socso"),
                });
            });

            auth.MapPost("/api/driver/DriverAccount/UploadProfilePhoto", async (HttpContext ctx) =>
            {
                var d = ctx.Me();
                var file = (await ctx.Request.ReadFormAsync()).Files.GetFile("UploadedFile");
                if (file == null || file.Length == 0)
                    return Failed("No UploadedFile in the request");
                d.Files["ProfilePhoto"] = await Read(file);
                return Json(new { d.Name, d.Email, Subscriptionid = d.SubscriptionId });
            });

            auth.MapGet("/api/Driver/DriverAccount/GetMyFile", (HttpContext ctx, string fileType) =>
                ctx.Me().Files.TryGetValue(fileType ?? "", out var f) ? Results.File(f.Data, f.ContentType ?? "application/octet-stream", f.FileName) : Failed($"No {fileType} file", 404));

            auth.MapGet("/api/driver/DriverReferral/InvitePassenger", (HttpContext ctx) =>
            {
                var d = ctx.Me();
                string code;
                do code = "NL" + store.NewCode(6, "ABCDEFGHJKLMNPQRSTUVWXYZ23456789");
                while (store.Referrals.Any(x => x.ReferenceNo == code));
                var r = new Referral { Id = Store.NextId(store.Referrals, x => x.Id), DriverId = d.Id, ReferenceNo = code, Created = DateTime.Now, Expiry = DateTime.Now.AddDays(7), Status = "Pending" };
                store.Referrals.Add(r);
                return Json(new
                {
                    r.ReferenceNo, ReferenceExpiryDateString = r.Expiry.ToString("dd MMM yyyy", CultureInfo.InvariantCulture), DriverReferralId = r.Id, DriverId = d.Id, r.PassengerId,
                    ReferenceCreationDate = r.Created, ReferenceExpiryDate = r.Expiry, ReferenceActivationDate = r.ActivationDate, ReferenceActivationStatus = r.Status, IsValidReferenceNo = true,
                });
            });

            auth.MapPost("/api/driver/Car/RegisterCar", async (HttpContext ctx) =>
            {
                var d = ctx.Me();
                var form = await ctx.Request.ReadFormAsync();
                string F(string key) => form[key].ToString().Trim();
                int? N(string key) => int.TryParse(F(key), out var n) ? n : (int?)null;
                var fileKeys = new[] { "CarPhoto", "GrantFile", "InsuranceFile", "PuspakomInspectionFile", "RoadTaxFile" };
                var missing = new[] { "CarMake", "Model", "LicensePlateNo" }.Where(k => F(k).Length == 0).Concat(fileKeys.Where(k => form.Files.GetFile(k) == null)).ToList();
                if (missing.Count > 0)
                    return Failed("Missing: " + string.Join(", ", missing));
                var plate = F("LicensePlateNo").ToUpperInvariant();
                if (store.Cars.Any(c => string.Equals(c.LicensePlateNo.Replace(" ", ""), plate.Replace(" ", ""), StringComparison.OrdinalIgnoreCase)))
                    return Failed($"Car {plate} is already registered", 409);
                if (store.Cars.Count(c => c.DriverId == d.Id) >= 3)
                    return Failed("A driver can register at most 3 cars");
                var car = new Car
                {
                    CarId = Store.NextId(store.Cars, c => c.CarId), DriverId = d.Id, CarMake = F("CarMake"), Model = F("Model"), Color = F("Color"), LicensePlateNo = plate,
                    EngineCapacity = F("EngineCapacity"), CarTypeId = N("CarTypeId") ?? 0, TotalSeats = N("TotalSeats"), TotalLuggageCount = N("TotalLuggageCount"),
                    EvpNumber = F("EvpNumber"), EvpExpireDate = ParseDate(F("EvpExpireDate")), InsuranceNumber = F("InsuranceNumber"),
                    InsuranceExpireDate = ParseDate(F("InsuranceExpireDate")), GrantExpiryDate = ParseDate(F("GrantExpiryDate")),
                    PuspakomInspectionExpiryDate = ParseDate(F("PuspakomInspectionExpiryDate")), RoadTaxExpiryDate = ParseDate(F("RoadTaxExpiryDate")),
                };
                foreach (var key in fileKeys)
                    car.Files[key] = await Read(form.Files.GetFile(key));
                store.Cars.Add(car);
                return Json(new { HttpStatus = "Success", HttpMessage = $"Car {car.LicensePlateNo} registered", car.CarId, DriverId = d.Id });
            });

            auth.MapGet("/api/Driver/Car/GetCarFile", (HttpContext ctx, int carId, string fileType) =>
            {
                var car = store.Car(carId);
                if (car == null || car.DriverId != ctx.Me().Id)
                    return Failed("No such car of yours", 404);
                return car.Files.TryGetValue(fileType ?? "", out var f) ? Results.File(f.Data, f.ContentType ?? "application/octet-stream", f.FileName) : Failed($"No {fileType} file", 404);
            });

            auth.MapGet("/api/Driver/EmergencyContact/GetContactList", (HttpContext ctx) =>
            {
                var d = ctx.Me();
                var list = store.EmergencyContacts.Where(c => c.DriverId == d.Id).ToList();
                return Json(list.Select(c => new
                {
                    HttpStatus = "Success", HttpMessage = (string)null, EmergencyContactID = c.Id, c.Name, c.ContactPhone, CreateDate = (DateTime?)c.CreateDate, CreateBy = d.Email,
                    ModifyDate = (DateTime?)null, ModifyBy = (string)null, Selected = false, DriverId = d.Id, PassengerId = 0, UserType = "Driver", UserID = d.Id,
                    TotalEmergencyContact = list.Count, MaximumAllowedContacts = 3,
                }).ToList());
            });

            auth.MapPost("/api/Driver/EmergencyContact/Add", async (HttpContext ctx) =>
            {
                var d = ctx.Me();
                var r = await Body<ContactRequest>(ctx.Request);
                if (string.IsNullOrWhiteSpace(r?.Name) || string.IsNullOrWhiteSpace(r.ContactPhone))
                    return Json(new { status = "Failed", HttpMessage = "Name and phone are required" }, 400);
                if (store.EmergencyContacts.Count(c => c.DriverId == d.Id) >= 3)
                    return Json(new { status = "Failed", HttpMessage = "You have reached the maximum of 3 emergency contacts" }, 400);
                store.EmergencyContacts.Add(new EmergencyContact { Id = Store.NextId(store.EmergencyContacts, c => c.Id), DriverId = d.Id, Name = r.Name.Trim(), ContactPhone = r.ContactPhone.Trim(), CreateDate = DateTime.Now });
                return Json(new { status = "Success", HttpMessage = "Emergency contact added" });
            });

            auth.MapPost("/api/Driver/EmergencyContact/Delete", async (HttpContext ctx) =>
            {
                var id = await Body<int>(ctx.Request);
                var c = store.EmergencyContacts.FirstOrDefault(x => x.Id == id && x.DriverId == ctx.Me().Id);
                if (c == null)
                    return Json(new { status = "Failed", HttpMessage = "No such emergency contact" }, 404);
                store.EmergencyContacts.Remove(c);
                return Json(new { status = "Success", HttpMessage = "Emergency contact removed" });
            });

            auth.MapGet("/api/driver/Friends/GetAllFriends", (HttpContext ctx) =>
                Json(ctx.Me().Friends.Select(id => store.Driver(id)).Where(f => f != null).OrderBy(f => f.Name).Select(f => Friend(store, f)).ToList()));

            auth.MapPost("/api/driver/Friends/SearchDriver", async (HttpContext ctx) =>
            {
                var d = ctx.Me();
                var r = await Body<SearchRequest>(ctx.Request) ?? new SearchRequest();
                var found = store.Drivers.Where(x => x.Id != d.Id && !d.Friends.Contains(x.Id) && Matches(r.SearchString, x.Name, x.NickName, x.Email, x.Phone))
                    .OrderBy(x => x.Name).Skip(Math.Max(0, r.StartNumber - 1) * r.OffSetNumber); // StartNumber is the page (from 1), OffSetNumber the rows a page
                return Json((r.OffSetNumber > 0 ? found.Take(r.OffSetNumber) : found).Select(x => Friend(store, x)).ToList());
            });

            auth.MapPost("/api/driver/Friends/SearchFriend", async (HttpContext ctx) =>
            {
                var r = await Body<SearchRequest>(ctx.Request) ?? new SearchRequest();
                return Json(ctx.Me().Friends.Select(id => store.Driver(id)).Where(f => f != null && Matches(r.SearchString, f.Name, f.NickName, f.Email, f.Phone))
                    .OrderBy(f => f.Name).Select(f => Friend(store, f)).ToList());
            });

            auth.MapPost("/api/driver/Friends/AddFriend", async (HttpContext ctx) =>
            {
                var d = ctx.Me();
                var ids = await Body<List<int>>(ctx.Request) ?? new List<int>();
                var unknown = ids.Where(id => id == d.Id || store.Driver(id) == null).ToList();
                if (unknown.Count > 0)
                    return Json(new { status = "Failed", HttpMessage = "Not a driver you can add: " + string.Join(", ", unknown) }, 400);
                foreach (var f in ids.Distinct().Select(id => store.Driver(id)))
                {
                    if (!d.Friends.Contains(f.Id)) d.Friends.Add(f.Id);
                    if (!f.Friends.Contains(d.Id)) f.Friends.Add(d.Id);
                }
                return Json(new { status = "Success", HttpMessage = $"{ids.Distinct().Count()} friend(s) added" });
            });

            auth.MapPost("/api/driver/Friends/DeleteFriend", async (HttpContext ctx) =>
            {
                var d = ctx.Me();
                var ids = await Body<List<int>>(ctx.Request) ?? new List<int>();
                var notFriends = ids.Where(id => !d.Friends.Contains(id)).ToList();
                if (notFriends.Count > 0)
                    return Json(new { status = "Failed", HttpMessage = "Not your friend: " + string.Join(", ", notFriends) }, 400);
                foreach (var id in ids.Distinct())
                {
                    d.Friends.Remove(id);
                    store.Driver(id)?.Friends.Remove(d.Id);
                }
                return Json(new { status = "Success", HttpMessage = $"{ids.Distinct().Count()} friend(s) removed" });
            });
        }

        /// <summary>CarInfoViewModel without its MediaFile properties; file links only for files that exist.</summary>
        public static object CarInfo(Car c, string baseUrl)
        {
            string File(string type) => c.Files.ContainsKey(type) ? $"{baseUrl}api/Driver/Car/GetCarFile?carId={c.CarId}&fileType={type}" : null;
            return new
            {
                c.CarId, c.Model, c.Color, c.LicensePlateNo, c.CarMake, c.EvpNumber, EvpImageUrl = (string)null, c.EvpExpireDate,
                c.InsuranceNumber, InsuranceImageUrl = File("InsuranceFile"), c.InsuranceExpireDate, GrantImageUrl = File("GrantFile"), c.GrantExpiryDate,
                PuspakomInspectionFileUrl = File("PuspakomInspectionFile"), c.PuspakomInspectionExpiryDate, RoadTaxFileUrl = File("RoadTaxFile"), c.RoadTaxExpiryDate,
                CarPhotoURL = File("CarPhoto"), c.TotalSeats, c.TotalLuggageCount, c.EngineCapacity, c.DriverId, c.CarTypeId,
            };
        }

        /// <summary>DriverSearchViewModel for another driver: DriverID and FriendID are both that driver's id.</summary>
        public static object Friend(Store store, Driver f)
        {
            var photo = f.Files.TryGetValue("ProfilePhoto", out var p) ? p.Data : null;
            var carType = store.Cars.Where(c => c.DriverId == f.Id).Select(c => store.CarType(c.CarTypeId)?.Name).FirstOrDefault(n => n != null);
            return new
            {
                DriverID = f.Id, FriendID = f.Id, FriendSubscriptionId = f.SubscriptionId, DriverName = f.Name, FriendName = f.Name, CarType = carType,
                ProfileImageUrl = (string)null, f.Email, PhoneNo_1 = f.Phone, f.Rating,
                ProfilePhotoFile = photo, IsProfilePhotoExist = photo != null,
            };
        }

        public static bool Matches(string search, params string[] fields) =>
            string.IsNullOrWhiteSpace(search) || fields.Any(f => f != null && f.IndexOf(search.Trim(), StringComparison.OrdinalIgnoreCase) >= 0);

        static async Task<StoredFile> Read(IFormFile file)
        {
            using (var ms = new MemoryStream())
            {
                await file.CopyToAsync(ms);
                return new StoredFile { FileName = file.FileName, ContentType = file.ContentType, Data = ms.ToArray() };
            }
        }

        /// <summary>Dates come in the device's culture format; an unset one (DateTime.MinValue) is null.</summary>
        static DateTime? ParseDate(string s)
        {
            foreach (var culture in new[] { CultureInfo.InvariantCulture, CultureInfo.CurrentCulture, CultureInfo.GetCultureInfo("en-GB") })
                if (DateTime.TryParse(s, culture, DateTimeStyles.None, out var d))
                    return d == DateTime.MinValue ? (DateTime?)null : d;
            return null;
        }
    }
}
