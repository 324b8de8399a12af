/*
 * GDPR consent events; each member's comment notes the payload passed with it.
 */
namespace BrataRen.Framework.Services.Advertising
{
    public enum GDPREvent
    {
        ConsentStatusChanged, // Passed: GDPRConsentStatus - new consent status of the user
        ConsentDialogLoaded,  // Passed: null
        ConsentDialogFailed,  // Passed: error description
        ConsentDialogShown    // Passed: null
    }

}
