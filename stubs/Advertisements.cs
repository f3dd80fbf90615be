// Stand-in for Unity Ads: no ad is ready unless a test's own call sets ready; Show uses it up and
// prints it. Nothing reaches a network.
namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        public static bool ready;

        public static bool IsReady()
        {
            return ready;
        }

        public static void Show()
        {
            if (ready)
            {
                ready = false;
                Engine.Say("ad: Unity Ads interstitial");
            }
        }
    }
}
