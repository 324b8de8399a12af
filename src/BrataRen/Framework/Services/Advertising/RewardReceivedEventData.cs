/*
 * Extends the shared ad event data with a reward's currency type and amount, set only inside the
 * assembly.
 */
using System.Collections.Generic;

namespace BrataRen.Framework.Services.Advertising
{
    public class RewardReceivedEventData : AdEventData
    {
        public RewardReceivedEventData() : base() { }

        public RewardReceivedEventData(AdUnitInfo adUnitInfo, string networkName = null, Dictionary<string, object> networkData = null, string currencyType = null, float? amount = null)
        : base(adUnitInfo, networkName, networkData)
        {
            this.currencyType = currencyType;
            // A null amount leaves amount at 0, indistinguishable from a real zero reward.
            if (amount != null) this.amount = (float) amount;
        }

        public string currencyType { get; internal set; }
        public float amount { get; internal set; }
    }
}
