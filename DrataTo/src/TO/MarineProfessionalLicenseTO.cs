/*
 * JSON body for the professional license POST. It adds vessel, holder, validity dates and amount
 * to the photo fields inherited from LicenseTO.
 */
using System;

namespace DrataTo.TO
{
    public class MarineProfessionalLicenseTO : LicenseTO
    {
        public string VesselReg { get; set; }
        public string Name { get; set; }
        public string Surname { get; set; }
        public string RenewalRefNo { get; set; }
        public string IdCard { get; set; }
        public string Email { get; set; }
        public DateTime DateFrom { get; set; }
        public DateTime DateTo { get; set; }
        /// <summary>
        /// Whole-number amount, serialized as a JSON integer.
        /// </summary>
        public int AmountDue { get; set; }
        public string Lang { get; set; }
    }
}
