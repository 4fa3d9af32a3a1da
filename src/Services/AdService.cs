/*
 * Shows interstitial ads only while IsAdvertisementEnabled is true, resolving the platform's
 * IAdInterstitial through the Xamarin.Forms DependencyService on each call.
 */
using Elmezo.DependencyService;
using Elmezo.Services.Interfaces;
using Xamarin.Forms;

namespace Elmezo.Services
{
    public class AdService : IAdService
    {
        public bool IsAdvertisementEnabled { get; set; }

        public void LoadRewardedVideo()
        {
          
        }

        public void ShowInterstitialAd()
        {
           
                // The flag defaults to false, so no ad appears until a caller turns it on.
                if (IsAdvertisementEnabled)
                {
                    // The lookup happens on every call, so each platform project must register an
                    // IAdInterstitial implementation.
                    Xamarin.Forms.DependencyService.Get<IAdInterstitial>()
                        .ShowInterstitialAd();
                }
            
        }

        public void ShowInterstitialVideoAd()
        {
          
                if (IsAdvertisementEnabled)
                {
                    Xamarin.Forms.DependencyService.Get<IAdInterstitial>()
                        .ShowInterstitialVideoAd();
                }
            
        }

        public void ShowRewardedVideo()
        {
           
        }
    }
}
