// Stands in for Google Mobile Ads (GoogleMobileAds.Api), an ad service: it serves no ads, it keeps
// and logs what the game asked of the banner.
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public enum AdPosition { Bottom }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class BannerView
    {
        readonly string adUnitId;
        string state = "made";

        public BannerView(string adUnitId, AdSize size, AdPosition position)
        {
            this.adUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            Ask("loaded");
        }

        public void Show()
        {
            Ask("shown");
        }

        public void Destroy()
        {
            Ask("destroyed");
        }

        void Ask(string what)
        {
            state = what;
            Debug.Log("Banner " + what);
        }

        public override string ToString()
        {
            return "BannerView " + adUnitId + " (" + state + ")";
        }
    }
}
