/*
 * What the game asks of the data-policy service: the privacy settings dialog, the stored consent
 * answer and whether the player's locale is in the EEA.
 */
namespace BrataRen.Framework.Services.DataPolicy
{
    public interface IGDPRClientService : IService
    {
        bool ShowPrivacyPolicySettings();

        ConsentStatus GetConsentStatus();

        bool IsEEAUser();

        bool IsConsentDialogSkippingNeeded();

        void OverrideRollbackTimeScaleValue(float i_rollbackValue);

        string getOriginalLocale();

        string getLastLocale();

        bool getConsentShowedOnce();
    }
}
