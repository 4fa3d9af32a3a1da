// Stand-in for ZXing.Net.Mobile's MobileBarcodeScanningOptions.
namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        public bool AutoRotate { get; set; }
        public bool UseFrontCameraIfAvailable { get; set; }
        public bool TryHarder { get; set; }
    }
}
