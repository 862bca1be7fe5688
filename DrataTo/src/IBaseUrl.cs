/*
 * Declares a one-method contract that returns a base URL string.
 */
namespace DrataTo
{
    public interface IBaseUrl { string Get(); }
}
