// Stands in for MarcTron.Admob (Plugin.MtAdmob): there is no ad network, so every load fails and banners show nothing.
using System;
using System.Threading;
using MarcTron.Plugin.Extra;
using Xamarin.Forms;

namespace MarcTron.Plugin
{
    public interface IMTAdmob
    {
        event EventHandler OnRewardedOpened, OnRewardedImpression, OnRewardedLoaded, OnInterstitialLoaded, OnInterstitialClosed;
        event EventHandler<MTEventArgs> OnUserEarnedReward, OnRewardedFailedToLoad, OnInterstitialFailedToLoad, OnInterstitialFailedToShow;
        void LoadRewarded(string adUnit, MTRewardedAdOptions options = null);
        void ShowRewarded();
        void LoadInterstitial(string adUnit);
        void ShowInterstitial();
    }

    public static class CrossMTAdmob
    {
        public static IMTAdmob Current { get; } = new NoAds();

        sealed class NoAds : IMTAdmob
        {
#pragma warning disable CS0067 // no ad ever loads, so these are never raised
            public event EventHandler OnRewardedOpened, OnRewardedImpression, OnRewardedLoaded, OnInterstitialLoaded, OnInterstitialClosed;
            public event EventHandler<MTEventArgs> OnUserEarnedReward, OnInterstitialFailedToShow;
#pragma warning restore CS0067
            public event EventHandler<MTEventArgs> OnRewardedFailedToLoad, OnInterstitialFailedToLoad;

            public void LoadRewarded(string adUnit, MTRewardedAdOptions options = null) => Later(() => OnRewardedFailedToLoad?.Invoke(this, new MTEventArgs()));
            public void LoadInterstitial(string adUnit) => Later(() => OnInterstitialFailedToLoad?.Invoke(this, new MTEventArgs()));

            // Nothing is ever loaded, so there is nothing to show.
            public void ShowRewarded() { }
            public void ShowInterstitial() { }

            // Raised after the Load call returns: on the caller's context if it has one, else on a pool thread.
            static void Later(Action raise)
            {
                var context = SynchronizationContext.Current;
                if (context != null) context.Post(_ => raise(), null);
                else ThreadPool.QueueUserWorkItem(_ => raise());
            }
        }
    }
}

namespace MarcTron.Plugin.Extra
{
    public class MTEventArgs : EventArgs { }

    public class MTRewardedAdOptions { }
}

namespace MarcTron.Plugin.Controls
{
    /// <summary>A banner ad: holds its ad unit id and shows nothing.</summary>
    public class MTAdView : View
    {
        public static readonly BindableProperty AdsIdProperty = BindableProperty.Create(nameof(AdsId), typeof(string), typeof(MTAdView));

        public string AdsId { get => (string)GetValue(AdsIdProperty); set => SetValue(AdsIdProperty, value); }
    }
}
