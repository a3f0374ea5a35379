using System.Threading.Tasks;

namespace SciR.Classes.Service
{
    /// <summary>
    /// Platform service: scans a QR/bar code with the camera; "" when cancelled.
    /// </summary>
    public interface IQrCodeScanningService
    {
        Task<string> ScanAsync();
    }
}
