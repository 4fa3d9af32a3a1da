// Stand-in for ZXing.Net.Mobile.Forms' ZXingScannerPage: the camera is the picture file named by DEVICE_CAMERA_PICTURE, decoded with ZXing.Net.
using System;
using System.IO;
using System.Threading.Tasks;
using StbImageSharp;
using Xamarin.Forms;
using ZXing.Mobile;

namespace ZXing.Net.Mobile.Forms
{
    public delegate void ScanResultDelegate(Result result);

    public class ZXingScannerPage : ContentPage
    {
        readonly MobileBarcodeScanningOptions options;

        public ZXingScannerPage(MobileBarcodeScanningOptions options = null, View customOverlay = null)
        {
            this.options = options ?? new MobileBarcodeScanningOptions();
            Content = customOverlay;
        }

        public event ScanResultDelegate OnScanResult;

        public static readonly BindableProperty IsScanningProperty =
            BindableProperty.Create(nameof(IsScanning), typeof(bool), typeof(ZXingScannerPage), false);
        public bool IsScanning { get => (bool)GetValue(IsScanningProperty); set => SetValue(IsScanningProperty, value); }

        /// <summary>
        /// Instead of streaming camera frames, the picture file is decoded once per appearance on a
        /// thread-pool thread, so OnScanResult fires at most once and off the main thread; an unset
        /// variable means it never fires.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            IsScanning = true;
            var picture = Environment.GetEnvironmentVariable("DEVICE_CAMERA_PICTURE");
            if (string.IsNullOrEmpty(picture))
                return;
            Task.Run(() =>
            {
                var result = Decode(picture);
                if (result != null)
                    OnScanResult?.Invoke(result);
            });
        }

        protected override void OnDisappearing()
        {
            IsScanning = false;
            base.OnDisappearing();
        }

        Result Decode(string path)
        {
            ImageResult image;
            using (var stream = File.OpenRead(path))
                image = ImageResult.FromStream(stream, ColorComponents.RedGreenBlueAlpha);
            var source = new RGBLuminanceSource(image.Data, image.Width, image.Height, RGBLuminanceSource.BitmapFormat.RGBA32);
            var reader = new BarcodeReaderGeneric { AutoRotate = options.AutoRotate };
            reader.Options.TryHarder = options.TryHarder;
            return reader.Decode(source);
        }
    }
}
