/*
 * Hands the user's data-policy answer on to the ad SDK: granting or revoking consent to collect
 * personal information for ads.
 */
namespace BrataRen.Framework.Services.Advertising
{
    public class GDPRManager
    {
        public void GrantConsent()
        {
            MoPubAndroid.GrantConsent();
        }

        public void RevokeConsent()
        {
            MoPubAndroid.RevokeConsent();
        }
    }
}
