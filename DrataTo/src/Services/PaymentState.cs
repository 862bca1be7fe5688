namespace DrataTo.Services
{
    /// <summary>
    /// Same names as DrataTo.PaymentState but a separate type, so the two do not convert
    /// implicitly.
    /// </summary>
    public enum PaymentState
    {
        Initialised, InProgress, Cancelled, Authorised, Declined, Expired, Abandoned, Error
    }
}
