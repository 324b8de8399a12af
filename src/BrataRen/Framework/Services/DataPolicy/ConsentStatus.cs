/*
 * The user's data-policy consent answer; NO_RESPONSE is the zero default.
 */
namespace BrataRen.Framework.Services.DataPolicy
{
    public enum ConsentStatus
    {
        NO_RESPONSE,
        ACCEPT,
        DENY
    }
}
