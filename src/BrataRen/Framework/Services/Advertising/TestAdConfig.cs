/*
 * The tags of the test ad units, used in place of the game's tags in a test id list.
 */
namespace BrataRen.Framework.Services.Advertising
{
    public static class TestAdConfig
    {
        public const string BANNER = "TEST_BANNER";
        public const string INTERSTITIAL = "TEST_INTERSTITIAL";
        public const string REWARDED_VID = "TEST_REWARDED_VID";
    }
}
