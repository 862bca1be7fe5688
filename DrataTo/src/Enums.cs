/*
 * Declares the shared enumerations for marine groups, page targets, the flora/fauna filter,
 * service result codes and payment progress.
 */
namespace DrataTo
{
    /// <summary>
    /// Phylum values are explicit and start at 1, so a default Phylum of 0 matches no named member.
    /// </summary>
    public enum Phylum
    {
        Cnidarians = 1,
        Fish = 2,
        Tunicata = 3,
        Seagrasses = 4,
        MarineAlgae = 5,
        Sponges = 6,
        Ctenphora = 7,
        Annelida = 8,
        Platyhelminthes = 9,
        Mollusca = 10,
        Crustaceans = 11,
        Bryzoa = 12,
        Echinodermamta = 13,
        Reptillia = 14
    }

    public enum PageType
    {
        Dashboard,LicenseBuyPage
    }

    public enum FloraFaunaFilter
    {
        All, Flora, Fauna
    }

    public enum Error
    {
        Success, AuthError, CommError, Failed, NotFound, MailError, InUse
    }

    public enum PaymentStatus
    {
        Init, Complete
    }

    public enum PaymentState
    {
        Initialised, InProgress, Cancelled, Authorised, Declined, Expired, Abandoned, Error, Completed
    }
}
