/*
 * Declares an advertising contract with an enable flag, loading and showing of rewarded video, and
 * interstitial ads.
 */
namespace Elmezo.Services.Interfaces
{
    public interface IAdService
    {
        bool IsAdvertisementEnabled { get; set; }

        void LoadRewardedVideo();
        void ShowRewardedVideo();
        void ShowInterstitialVideoAd();
        void ShowInterstitialAd();
    }
}
