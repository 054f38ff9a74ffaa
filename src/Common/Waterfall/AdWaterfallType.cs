/*
 * Names three ad formats: INTERSTITIAL, REWARDED and BANNER.
 */
namespace Common.Waterfall {

    public enum AdWaterfallType {
        INTERSTITIAL, REWARDED, BANNER
    }

}
