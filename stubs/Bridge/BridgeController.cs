// Stand-in for LormeTix's Bridge ad service (BridgeController), written from the calls in src/;
// not its code. No ads are shown: the calls are counted and a rewarded ad ends at once.
using UnityEngine.Events;

namespace LormeTix.Bridge
{
    public class BridgeController
    {
        public static BridgeController instance = new BridgeController();

        /// <summary>How many interstitial ads were asked for.</summary>
        public int InterstitialAdsShown;

        /// <summary>Set by a test to make rewarded ads fail instead of paying out.</summary>
        public bool RewardedAdFails;

        public void ShowIntersitialAd()
        {
            InterstitialAdsShown++;
        }

        /// <summary>
        /// The ad completes at once: success is invoked, or fail when RewardedAdFails is set.
        /// </summary>
        public void ShowRewardedAd(UnityEvent success, UnityEvent fail)
        {
            UnityEvent result = RewardedAdFails ? fail : success;
            if (result != null)
            {
                result.Invoke();
            }
        }
    }
}
