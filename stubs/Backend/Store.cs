// Stand-in for the agency's web API: the data it serves (read from a data file) and what the
// app posts to it, kept in memory while it runs.
using System.Text.Json;

namespace DrataTo.Backend
{
    /// <summary>Payment states in the order the app reads them.</summary>
    public enum PaymentState
    {
        Initialised, InProgress, Cancelled, Authorised, Declined, Expired, Abandoned, Error, Completed
    }

    public class Entry
    {
        public int Id { get; set; }
        public int PhylumId { get; set; }
        public int OrderId { get; set; }
        public string Name { get; set; }
        public string Namemt { get; set; }
        public string Scientificname { get; set; }
        public string Description { get; set; }
        public string DescriptionMT { get; set; }
        public string Videolink { get; set; }
        public string Photo { get; set; }
        public string Thumbnail { get; set; }
        public string Synonyms { get; set; }
        public string Family { get; set; }
        public string Habitat { get; set; }
        public string HabitatMT { get; set; }
        public string Order { get; set; }
        public bool Flora { get; set; }
        public string Abundance { get; set; }
        public string AbundanceMT { get; set; }
        public string Phylum { get; set; }
        public string PhylumMT { get; set; }
        public string Toxity { get; set; }
        public string ToxityMT { get; set; }
        public string Threat { get; set; }
        public string ThreatMT { get; set; }
    }

    public class Park
    {
        public int Id { get; set; }
        public string Photo { get; set; }
        public string ParkImage { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public double Lng { get; set; }
        public double Lat { get; set; }
        public string Flora { get; set; }
        public string Fauna { get; set; }
        public string Activities { get; set; }
        public string Openinghours { get; set; }
        public string DescriptionMT { get; set; }
        public string FloraMT { get; set; }
        public string FaunaMT { get; set; }
        public string ActivitiesMT { get; set; }
        public string OpeninghoursMT { get; set; }
    }

    public class News
    {
        public int Id { get; set; }
        public string Date { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string TitleMT { get; set; }
        public string DescriptionMT { get; set; }
    }

    public class Order
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public class Vessel
    {
        public string Reg { get; set; }
        /// <summary>The form types this vessel may apply for.</summary>
        public List<int> FormTypes { get; set; }
    }

    /// <summary>A season as month-day bounds ("MM-dd"), taken in the current year.</summary>
    public class Season
    {
        public string From { get; set; }
        public string To { get; set; }

        public DateTime Start(int year) => DateTime.ParseExact(year + "-" + From, "yyyy-MM-dd", null);
        public DateTime End(int year) => DateTime.ParseExact(year + "-" + To, "yyyy-MM-dd", null).AddDays(1).AddTicks(-1);
    }

    public class Data
    {
        public List<Park> Parks { get; set; } = new();
        public List<News> News { get; set; } = new();
        public List<Order> Orders { get; set; } = new();
        public List<Entry> Entries { get; set; } = new();
        public List<Vessel> Vessels { get; set; } = new();
        /// <summary>Keyed "Tuna", "Albacore", "DolphinFish".</summary>
        public Dictionary<string, Season> Seasons { get; set; } = new();
        /// <summary>Recreational licence fee in cents, keyed by licence (form) type.</summary>
        public Dictionary<string, int> Fees { get; set; } = new();
    }

    public class RecreationalLicense
    {
        public string Token { get; set; }
        public string Name { get; set; }
        public string Surname { get; set; }
        public string Email { get; set; }
        public string IdCard { get; set; }
        public string FishingLicense { get; set; }
        public int State { get; set; }
        public bool Paid { get; set; }
        public string Reason { get; set; }
        public int AmountDue { get; set; }
        public string Lang { get; set; }
        public int Type { get; set; }
        public int LicenseType { get; set; }
        public string IdCardPhotoFront { get; set; }
        public string IdCardPhotoBack { get; set; }
        public string TmLicensePhoto { get; set; }
    }

    public class MarineLicense
    {
        public string Name { get; set; }
        public string Surname { get; set; }
        public string Email { get; set; }
        public string IdCard { get; set; }
        public string VesselReg { get; set; }
        public int PrimaryDistrict { get; set; }
        public int SecondaryDistrict { get; set; }
        public int Type { get; set; }
        public string Lang { get; set; }
    }

    public class Renewal
    {
        public int OrderId { get; set; }
        public string VesselReg { get; set; }
        public string Name { get; set; }
        public string Surname { get; set; }
        public string RenewalRefNo { get; set; }
        public string IdCard { get; set; }
        public string Email { get; set; }
        public DateTime DateFrom { get; set; }
        public DateTime DateTo { get; set; }
        public int AmountDue { get; set; }
        public string Lang { get; set; }
        public bool Paid { get; set; }
    }

    public class QuotaLog
    {
        public string Vessel { get; set; }
        public string Email { get; set; }
        public DateTime ReportDate { get; set; }
        public int Weighinkgs { get; set; }
        public int Heads { get; set; }
        public int Species { get; set; }
    }

    public class Payment
    {
        public string Reference { get; set; }
        public string Token { get; set; }
        public int OrderId { get; set; }
        public int Amount { get; set; }
        public PaymentState State { get; set; }
        public DateTime? Paid { get; set; }
    }

    public class Store
    {
        public const int DolphinFishFormType = 12;
        public static readonly JsonSerializerOptions Json = new() { PropertyNameCaseInsensitive = true, IncludeFields = true };

        public Data Data { get; }
        public Dictionary<string, int> Tokens { get; } = new();
        public Dictionary<string, byte[]> Photos { get; } = new();
        public List<RecreationalLicense> Licenses { get; } = new();
        public List<MarineLicense> MarineLicenses { get; } = new();
        public List<Renewal> Renewals { get; } = new();
        public List<QuotaLog> QuotaLogs { get; } = new();
        public Dictionary<string, Payment> Payments { get; } = new();
        int nextOrder = 1000;

        public Store(string dataFile)
        {
            Data = JsonSerializer.Deserialize<Data>(File.ReadAllText(dataFile), Json);
        }

        public int NewOrderId() => Interlocked.Increment(ref nextOrder);

        public int Fee(int licenseType) => Data.Fees.TryGetValue(licenseType.ToString(), out var cents) ? cents : 0;

        public Payment NewPayment(string token, int orderId, int amount)
        {
            var payment = new Payment { Reference = "REF" + Guid.NewGuid().ToString("N")[..12].ToUpperInvariant(), Token = token, OrderId = orderId, Amount = amount };
            Payments[payment.Reference] = payment;
            return payment;
        }

        /// <summary>
        /// What the bank reports for a payment. Only a test's own call sets it; a state that
        /// takes the money also marks the licence or renewal paid.
        /// </summary>
        public void SetPaymentState(string reference, PaymentState state)
        {
            lock (this)
            {
                var payment = Payments[reference];
                payment.State = state;
                if (state != PaymentState.Authorised && state != PaymentState.Completed)
                    return;
                payment.Paid = DateTime.UtcNow;
                foreach (var license in Licenses.Where(l => payment.Token != null && l.Token == payment.Token))
                    license.Paid = true;
                foreach (var renewal in Renewals.Where(r => payment.Token == null && r.OrderId == payment.OrderId))
                    renewal.Paid = true;
            }
        }

        /// <summary>Distance in kilometres along the earth's surface.</summary>
        public static double Distance(double lat1, double lng1, double lat2, double lng2)
        {
            const double R = 6371;
            double Rad(double d) => d * Math.PI / 180;
            var dLat = Rad(lat2 - lat1);
            var dLng = Rad(lng2 - lng1);
            var a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(Rad(lat1)) * Math.Cos(Rad(lat2)) * Math.Sin(dLng / 2) * Math.Sin(dLng / 2);
            return 2 * R * Math.Asin(Math.Sqrt(a));
        }
    }
}
