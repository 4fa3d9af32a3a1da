namespace Elmezo.DependencyService
{
    /// <summary>
    /// Shows full-screen ads; implemented by the platform head.
    /// </summary>
    public interface IAdInterstitial
    {
        void ShowInterstitialAd();
        void ShowInterstitialVideoAd();
    }
}
