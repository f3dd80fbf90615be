// Stand-in for the Heyzap SDK: no ad is available unless a test's own call sets available; Show
// uses it up and prints it. Nothing reaches a network.
using UnityEngine;

namespace Heyzap
{
    public static class HZInterstitialAd
    {
        public static bool available;

        public static bool IsAvailable()
        {
            return available;
        }

        public static void Show()
        {
            if (available)
            {
                available = false;
                Engine.Say("ad: Heyzap interstitial");
            }
        }
    }
}
