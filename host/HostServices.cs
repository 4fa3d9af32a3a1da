using System;
using System.IO;
using System.Threading.Tasks;
using Elmezo.DependencyService;
using StbImageSharp;
using ZXing;

namespace Elmezo.Host
{
    /// <summary>
    /// The camera: decodes the QR code in the picture that DEVICE_CAMERA_PICTURE names (null when none is named or
    /// nothing is found).
    /// </summary>
    public class QrScanningService : IQrScanningService
    {
        public Task<string> ScanAsync()
        {
            var path = Environment.GetEnvironmentVariable("DEVICE_CAMERA_PICTURE");
            if (string.IsNullOrEmpty(path))
                return Task.FromResult<string>(null);
            return Task.Run(() =>
            {
                using (var stream = File.OpenRead(path))
                {
                    var image = ImageResult.FromStream(stream, ColorComponents.RedGreenBlue);
                    var source = new RGBLuminanceSource(image.Data, image.Width, image.Height, RGBLuminanceSource.BitmapFormat.RGB24);
                    return new BarcodeReaderGeneric().Decode(source)?.Text;
                }
            });
        }
    }

    /// <summary>Full-screen ads: there is no ad network, so nothing is shown.</summary>
    public class AdInterstitial : IAdInterstitial
    {
        public void ShowInterstitialAd() => Console.WriteLine("[ad] interstitial (nothing to show)");

        public void ShowInterstitialVideoAd() => Console.WriteLine("[ad] interstitial video (nothing to show)");
    }
}
