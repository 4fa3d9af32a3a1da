using System.Threading.Tasks;

namespace Elmezo.DependencyService
{
    /// <summary>
    /// Scans a QR code with the device camera; implemented by the platform head.
    /// </summary>
    public interface IQrScanningService
    {
        /// <returns>The scanned text, or null when nothing was scanned.</returns>
        Task<string> ScanAsync();
    }
}
