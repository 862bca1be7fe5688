// Stand-in for the agency's web API: the data it serves (read from a data file) and what the
// app posts to it, kept in memory while it runs.
using System.Text.Json;
using DrataTo.TO;

namespace DrataTo.Backend
{
    /// <summary>A catalogue entry with the phylum and order it is filed under.</summary>
    public class Entry : EntryTO
    {
        public int PhylumId { get; set; }
        public int OrderId { get; set; }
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
        public List<ParkTO> Parks { get; set; } = new();
        public List<NewsTO> News { get; set; } = new();
        public List<OrderTO> Orders { get; set; } = new();
        public List<Entry> Entries { get; set; } = new();
        public List<Vessel> Vessels { get; set; } = new();
        /// <summary>Keyed "Tuna", "Albacore", "DolphinFish".</summary>
        public Dictionary<string, Season> Seasons { get; set; } = new();
        /// <summary>Recreational licence fee in cents, keyed by licence (form) type.</summary>
        public Dictionary<string, int> Fees { get; set; } = new();
    }

    public class RecreationalLicense : MarineRecreationalLicenseTO
    {
        public string Token { get; set; }
    }

    public class Renewal : MarineProfessionalLicenseTO
    {
        public int OrderId { get; set; }
        public bool Paid { get; set; }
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
        public List<MarineLicenseTO> MarineLicenses { get; } = new();
        public List<Renewal> Renewals { get; } = new();
        public List<FishingQuoteLogTO> QuotaLogs { get; } = new();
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
