// Stand-in for the agency's web API (catalogue, push tokens, licences, payments) and for the
// payment gateway's page. Start: dotnet run --project stubs/Backend -- --urls http://127.0.0.1:5080
// (optionally --data FILE). Tests start it in-process with Backend.Build.
using System.Globalization;
using System.Net;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using DrataTo.TO;

namespace DrataTo.Backend
{
    public static class Backend
    {
        public static void Main(string[] args) => Build(args).Run();

        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.ClearProviders();
            var dataFile = builder.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "data.json");
            var store = new Store(dataFile);
            builder.Services.AddSingleton(store);
            var app = builder.Build();
            Map(app, store);
            return app;
        }

        static IResult Page<T>(IEnumerable<T> items, int page, int pageSize) =>
            Results.Json(items.Skip(Math.Max(page - 1, 0) * pageSize).Take(pageSize).ToList());

        static async Task<T> Body<T>(HttpRequest request)
        {
            try
            {
                return await JsonSerializer.DeserializeAsync<T>(request.Body, Store.Json);
            }
            catch (JsonException)
            {
                return default;
            }
        }

        static bool Has(string text, string term) => text != null && text.Contains(term, StringComparison.OrdinalIgnoreCase);

        static string Gateway(HttpRequest request, Payment payment) => $"{request.Scheme}://{request.Host}/gateway/{payment.Reference}";

        static void Map(WebApplication app, Store store)
        {
            var data = store.Data;

            // ---- catalogue ----
            app.MapGet("/api/marineparks/{id:int}", (int id) =>
                data.Parks.FirstOrDefault(p => p.Id == id) is ParkTO park ? Results.Json(park) : Results.NotFound());

            app.MapGet("/api/marineparks", (int page, int pageSize) => Page(data.Parks, page, pageSize));

            app.MapGet("/api/marinenearPark", (string lat, string lng) =>
            {
                if (!double.TryParse(lat, NumberStyles.Float, CultureInfo.InvariantCulture, out var la) ||
                    !double.TryParse(lng, NumberStyles.Float, CultureInfo.InvariantCulture, out var ln))
                    return Results.BadRequest();
                var nearest = data.Parks.OrderBy(p => Store.Distance(la, ln, p.Lat, p.Lng)).FirstOrDefault();
                return nearest == null ? Results.NotFound() : Results.Json(nearest);
            });

            app.MapGet("/api/marinenews", (int page, int pageSize) => Page(data.News, page, pageSize));

            app.MapGet("/api/marinecatalogue/{id:int}", (int id) =>
                data.Entries.FirstOrDefault(e => e.Id == id) is Entry entry ? Results.Json(entry) : Results.NotFound());

            app.MapGet("/api/marineorders/{type:int}", (int type) =>
            {
                var used = data.Entries.Where(e => type == 0 || e.Flora == (type == 1)).Select(e => e.OrderId).ToHashSet();
                return Results.Json(data.Orders.Where(o => used.Contains(o.Id)).ToList());
            });

            IEnumerable<Entry> Search(int type, int order, string term, int? phylum) =>
                data.Entries
                    .Where(e => type == 0 || e.Flora == (type == 1))
                    .Where(e => order == -1 || e.OrderId == order)
                    .Where(e => phylum == null || e.PhylumId == phylum)
                    .Where(e => string.IsNullOrEmpty(term) || Has(e.Name, term) || Has(e.Namemt, term) || Has(e.Scientificname, term))
                    .OrderBy(e => e.Name, StringComparer.OrdinalIgnoreCase);

            app.MapGet("/api/marinesearch/{term?}", (string term, int type, int order, int page, int pageSize) =>
                Page(Search(type, order, term, null), page, pageSize));

            app.MapGet("/api/marinesearchbyphylum", (string term, int type, int phylymid, int page, int pageSize) =>
                Page(Search(type, -1, term, phylymid), page, pageSize));

            // ---- push tokens ----
            app.MapPost("/api/tokens", async (HttpRequest request) =>
            {
                var token = await Body<JsonElement>(request);
                if (token.ValueKind != JsonValueKind.Object || !token.TryGetProperty("token", out var value) || string.IsNullOrEmpty(value.GetString()))
                    return Results.BadRequest();
                lock (store)
                    store.Tokens[value.GetString()] = token.TryGetProperty("devicetype", out var device) ? device.GetInt32() : 0;
                return Results.Ok();
            });

            app.MapDelete("/api/tokens/{token}", (string token) =>
            {
                lock (store)
                    return store.Tokens.Remove(token) ? Results.Ok() : Results.NotFound();
            });

            // ---- licences ----
            app.MapGet("/api/v1/marine/recreationallicenseperiod", () =>
            {
                var year = DateTime.Now.Year;
                var s = data.Seasons;
                return Results.Json(new
                {
                    From = s["Tuna"].Start(year), To = s["Tuna"].End(year),
                    AlongiRecFrom = s["Albacore"].Start(year), AlongiRecTo = s["Albacore"].End(year),
                    LampukiRecFrom = s["DolphinFish"].Start(year), LampukiRecTo = s["DolphinFish"].End(year)
                });
            });

            app.MapGet("/api/v1/marine/vesselverification/{vesselReg}/{type:int}", (string vesselReg, int type) =>
                data.Vessels.Any(v => string.Equals(v.Reg, vesselReg, StringComparison.OrdinalIgnoreCase) && v.FormTypes.Contains(type))
                    ? Results.Ok() : Results.NotFound());

            app.MapPost("/api/v1/marine/formImage", async (HttpRequest request) =>
            {
                var photo = await Body<JsonElement>(request);
                byte[] bytes;
                try
                {
                    bytes = Convert.FromBase64String(photo.GetProperty("Data").GetString());
                }
                catch (Exception)
                {
                    return Results.BadRequest();
                }
                var id = Guid.NewGuid().ToString("N");
                lock (store)
                    store.Photos[id] = bytes;
                return Results.Json(new { PhotoId = id });
            });

            app.MapPost("/api/v1/marine/recreationallicense", async (HttpRequest request) =>
            {
                var license = await Body<RecreationalLicense>(request);
                if (license == null || string.IsNullOrEmpty(license.IdCard))
                    return Results.BadRequest();
                lock (store)
                {
                    // Licences of VALLETTA (2) and S (3) boats come with the ID card and licence photos.
                    if ((license.Type == 2 || license.Type == 3) &&
                        !(license.IdCardPhotoFront != null && store.Photos.ContainsKey(license.IdCardPhotoFront) &&
                          license.TmLicensePhoto != null && store.Photos.ContainsKey(license.TmLicensePhoto)))
                        return Results.BadRequest();
                    if (store.Licenses.Any(l => string.Equals(l.IdCard, license.IdCard, StringComparison.OrdinalIgnoreCase) && l.LicenseType == license.LicenseType))
                        return Results.Conflict();
                    license.Token = Guid.NewGuid().ToString("N");
                    license.AmountDue = store.Fee(license.LicenseType);
                    license.Paid = license.AmountDue == 0;
                    store.Licenses.Add(license);
                    var payment = store.NewPayment(license.Token, 0, license.AmountDue);
                    if (!license.Paid)
                        Console.WriteLine("(e-mail to " + license.Email + ") pay for your licence: govmtdratato://open?token=" + license.Token);
                    return Results.Json(new { url = Gateway(request, payment), orderID = 0 });
                }
            });

            app.MapGet("/api/v1/marine/receationallicense/{token}", (string token) =>
            {
                lock (store)
                    return store.Licenses.FirstOrDefault(l => l.Token == token) is RecreationalLicense license
                        ? Results.Json(license) : Results.NotFound();
            });

            app.MapGet("/api/v1/marine/licensebuylink/{lang}/{token}", (HttpRequest request, string lang, string token) =>
            {
                lock (store)
                {
                    if (!(store.Licenses.FirstOrDefault(l => l.Token == token) is RecreationalLicense license))
                        return Results.NotFound();
                    if (license.Paid)
                        return Results.Conflict();
                    return Results.Json(new { url = Gateway(request, store.NewPayment(token, 0, license.AmountDue)), orderID = 0 });
                }
            });

            app.MapPost("/api/v1/marine/marinelicense", async (HttpRequest request) =>
            {
                var license = await Body<MarineLicenseTO>(request);
                if (license == null || string.IsNullOrEmpty(license.IdCard))
                    return Results.BadRequest();
                lock (store)
                {
                    if (store.MarineLicenses.Any(l => string.Equals(l.IdCard, license.IdCard, StringComparison.OrdinalIgnoreCase) && l.Type == license.Type))
                        return Results.Conflict();
                    store.MarineLicenses.Add(license);
                    return Results.Json(new { url = "", orderID = store.NewOrderId() });
                }
            });

            app.MapPost("/api/v1/marine/professionallicense", async (HttpRequest request) =>
            {
                var renewal = await Body<Renewal>(request);
                if (renewal == null || string.IsNullOrEmpty(renewal.RenewalRefNo))
                    return Results.BadRequest();
                lock (store)
                {
                    if (store.Renewals.Any(r => r.RenewalRefNo == renewal.RenewalRefNo))
                        return Results.Conflict();
                    renewal.OrderId = store.NewOrderId();
                    store.Renewals.Add(renewal);
                    var payment = store.NewPayment(null, renewal.OrderId, renewal.AmountDue);
                    return Results.Json(new { url = Gateway(request, payment), orderID = renewal.OrderId });
                }
            });

            app.MapGet("/api/v1/marine/proflicensebuylink/{lang}/{orderid:int}", (HttpRequest request, string lang, int orderid) =>
            {
                lock (store)
                {
                    if (!(store.Renewals.FirstOrDefault(r => r.OrderId == orderid) is Renewal renewal))
                        return Results.NotFound();
                    if (renewal.Paid)
                        return Results.Conflict();
                    return Results.Json(new { url = Gateway(request, store.NewPayment(null, orderid, renewal.AmountDue)), orderID = orderid });
                }
            });

            app.MapPost("/api/v1/marine/fishingquotaLog", async (HttpRequest request) =>
            {
                var log = await Body<FishingQuoteLogTO>(request);
                if (log == null || string.IsNullOrEmpty(log.Vessel))
                    return Results.BadRequest();
                lock (store)
                {
                    if (store.QuotaLogs.Any(q => string.Equals(q.Vessel, log.Vessel, StringComparison.OrdinalIgnoreCase) && q.ReportDate.Date == log.ReportDate.Date && q.Species == log.Species))
                        return Results.Conflict();
                    store.QuotaLogs.Add(log);
                    return Results.Ok();
                }
            });

            // ---- payments ----
            app.MapGet("/api/v1/marine/paymentstatus/{reference}", (string reference) =>
            {
                lock (store)
                    return store.Payments.TryGetValue(reference, out var payment)
                        ? Results.Json(new { status = (int)payment.State, payment = payment.Paid })
                        : Results.NotFound();
            });

            app.MapGet("/gateway/{reference}", (string reference) =>
            {
                lock (store)
                {
                    if (!store.Payments.TryGetValue(reference, out var payment))
                        return Results.NotFound();
                    var html = "<html><body><h3>Payment gateway (stand-in)</h3>" +
                        "<p>No payment is taken here. Reference " + WebUtility.HtmlEncode(reference) +
                        ", amount " + (payment.Amount / 100.0).ToString("0.00", CultureInfo.InvariantCulture) + " EUR.</p>" +
                        "<p>The bank returns to https://payments.example/return?ProviderRef=" + WebUtility.HtmlEncode(reference) + "</p></body></html>";
                    return Results.Content(html, "text/html");
                }
            });
        }
    }
}
