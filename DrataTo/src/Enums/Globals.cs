/*
 * Declares the enumerations for the photo being captured, vessel categories and the kinds of
 * licence form that pages pass along.
 */
namespace DrataTo.Enums
{
    public enum PhotoType
    {
        Idcard, License
    }

    public enum VesselType
    {
        UNKOWN, MFC, VALLETTA, S, EVRIVIK, MFB, MFA
    }

    /// <summary>
    /// FormType members take implicit values from 0 in declaration order, so inserting a member
    /// shifts every later value.
    /// </summary>
    public enum FormType
    {
        RecreationalFishingLicense,
        VesselRenewalLicense,
        TunaFishingLicense,
        AlongiFishingLicense,
        LamparaFishingLicense,
        LampukiFishingLicense,
        SwordFishFishingLicense,
        TartarunFishingLicense,
        TrawlingFinishingLicense,
        TowingFinishingLicense,
        ProfessionallLicense,

        RecreationalAlongiFishingLicense,
        RecreationalLampukiFishingLicense,
        FishingQuotaLog

    }
}
