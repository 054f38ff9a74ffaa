// Stands in for the maker's ad waterfall (the ad networks). It shows nothing: it keeps whether a
// banner is up, logs each request with its type, and reports a rewarded ad as not watched unless
// a test sets _RewardedWatched.
using System.Collections.Generic;
using UnityEngine;

namespace Common.Waterfall
{
    public class AdWaterfall
    {
        private static AdWaterfall _Instance;

        public static AdWaterfall get => _Instance ?? (_Instance = new AdWaterfall());

        public bool _BannerShown;
        public readonly List<AdWaterfallType> _Requests = new List<AdWaterfallType>();
        public bool _RewardedWatched;

        public void ShowBanner(string placement)
        {
            _BannerShown = true;
            Request(AdWaterfallType.BANNER, placement);
        }

        public void HideBanner()
        {
            _BannerShown = false;
        }

        public void ShowInterstitialAd(string placement)
        {
            Request(AdWaterfallType.INTERSTITIAL, placement);
        }

        public void ShowRewardedAd(string placement, OnShowRewardedAdCompleted onCompleted)
        {
            Request(AdWaterfallType.REWARDED, placement);
            onCompleted?.Invoke(_RewardedWatched);
        }

        private void Request(AdWaterfallType type, string placement)
        {
            _Requests.Add(type);
            Debug.Log("Ad requested: " + type + " " + placement);
        }
    }
}
