/*
 * Transfer types for the payment, photo, license and quota calls, serialized with Newtonsoft.Json.
 * ResponsePayOrderTO and PaymentStatusTO use public fields, which Newtonsoft reads and writes the
 * same way as properties. LicenseTO is the shared base of the license bodies. Its Formtype and
 * Vesseltype exist only in the app and are never sent, while the three photo fields are sent with
 * every license.
 */
using System;

namespace DrataTo.TO
{
    public class ResponsePayOrderTO
    {
        /// <summary>
        /// Payment link returned by the buy-link and license POST calls, paired with the order id
        /// it belongs to.
        /// </summary>
        public string url;
        public int orderID;
    }

    public class PaymentStatusTO
    {
        public int status;
        /// <summary>
        /// Nullable, so a JSON null or missing value leaves it null instead of DateTime.MinValue.
        /// </summary>
        public DateTime? payment;
    }

    public class MarineRecreationalLicenseSettingTO
    {
        /// <summary>
        /// Each pair gives the start and end of a season as read from the backend.
        /// </summary>
        public DateTime From { get; set; }
        public DateTime To { get; set; }
        public DateTime AlongiRecFrom { get; set; }
        public DateTime AlongiRecTo { get; set; }
        public DateTime LampukiRecFrom { get; set; }
        public DateTime LampukiRecTo { get; set; }
    }

    public class PhotoDataTO
    {
        public string Data { get; set; }
    }

    public class PhotoTO
    {
        public string PhotoId { get; set; }
    }

    public class MarineLicenseTO : LicenseTO
    {
        public string Name { get; set; }
        public string Surname { get; set; }
        public string Email { get; set; }
        public string IdCard { get; set; }
        public string VesselReg { get; set; }
        public int PrimaryDistrict { get; set; }
        public int SecondaryDistrict { get; set; }
        public int Type { get; set; }
        public String Lang { get; set; }
    }

    public class LicenseTO
    {
        /// <summary>
        /// JsonIgnore keeps these two values out of serialized bodies and ignores them when reading
        /// JSON.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public Enums.FormType Formtype { get; set; }
        [Newtonsoft.Json.JsonIgnore]
        public int Vesseltype { get; set; }
        /// <summary>
        /// These photo fields are sent with every license body that derives from this class.
        /// </summary>
        public string IdCardPhotoFront { get; set; }
        public string IdCardPhotoBack { get; set; }
        public string TmLicensePhoto { get; set; }
    }


    /// <summary>
    /// Body for PostFishingQuota; the weight is a whole number of kilograms and Species is a
    /// numeric code.
    /// </summary>
    public class FishingQuoteLogTO
    {
        public int Id { get; set; }
        public string Vessel { get; set; }
        public string Email { get; set; }
        public DateTime ReportDate { get; set; }
        public int Weighinkgs { get; set; }
        public int Heads { get; set; }
        public int Species { get; set; }

    }
}
