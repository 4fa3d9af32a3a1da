/*
 * Holds app-wide settings as auto-properties: the latest app version name and number, a
 * maintenance flag and three advertising switches. It also declares a PropertyChanged event for
 * binding.
 */
using System.ComponentModel;
using PropertyChanged;
using Xamarin.Forms;

namespace Elmezo.Entity
{
    public class AppSettings : INotifyPropertyChanged
    {
        public string LatestAppVersionName { get; set; }

        public int LatestAppVersionNumber { get; set; }

        public bool IsMaintenance { get; set; }

        public bool IsAdvertisementEnabled { get; set; }

        public bool IsBannerAdsEnabled { get; set; }

        public bool IsInstertialAdsEnabled { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
