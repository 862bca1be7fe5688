/*
 * Recreational license record: it is sent as the POST body and also read back by token. It adds
 * holder details, state, payment flag and types to LicenseTO's photo fields.
 */
using System;

namespace DrataTo.TO
{
    public class MarineRecreationalLicenseTO : LicenseTO
    {
        public string Name { get; set; }
        public string Surname { get; set; }
        public string Email { get; set; }
        public string IdCard { get; set; }
        public string FishingLicense { get; set; }
        public int State { get; set; }
        public bool Paid { get; set; }
        public String Reason { get; set; }
        public int AmountDue { get; set; }
        public String Lang { get; set; }
        public int Type { get; set; }
        public int LicenseType { get; set; }
    }
}
