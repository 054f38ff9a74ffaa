/*
 * Declares a void callback type that takes one bool, watchedAdTillTheEnd.
 */
namespace Common.Waterfall {

    public delegate void OnShowRewardedAdCompleted(bool watchedAdTillTheEnd);

}
