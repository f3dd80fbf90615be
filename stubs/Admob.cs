// Stand-in for the AdMob plugin: loadInterstitial makes the interstitial ready, showing it uses it
// up and prints it; banners are kept by name as "WIDTHxHEIGHT POSITION". Nothing reaches a network.
using System.Collections.Generic;
using UnityEngine;

namespace admob
{
    public class Admob
    {
        static readonly Admob instance = new Admob();
        public readonly Dictionary<string, string> banners = new Dictionary<string, string>();
        public bool interstitialReady;

        public static Admob Instance()
        {
            return instance;
        }

        public void loadInterstitial()
        {
            interstitialReady = true;
        }

        public bool isInterstitialReady()
        {
            return interstitialReady;
        }

        public void showInterstitial()
        {
            if (interstitialReady)
            {
                interstitialReady = false;
                Engine.Say("ad: AdMob interstitial");
            }
        }

        public void showBannerRelative(AdSize size, AdPosition position, int marginY, string instanceName)
        {
            // marginY is ignored here; the real plugin offsets the banner by it.
            banners[instanceName] = size.width + "x" + size.height + " " + position;
        }

        public void removeBanner(string instanceName)
        {
            banners.Remove(instanceName);
        }
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize(320, 50);
        public static readonly AdSize MediumRectangle = new AdSize(300, 250);
        public readonly int width, height;

        public AdSize(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public enum AdPosition
    {
        BOTTOM_CENTER,
        TOP_LEFT,
        BOTTOM_RIGHT
    }
}
