/*
 * Scans a code with the device camera through ZXing and returns the decoded text, or an empty
 * string when the scan gives no result.
 */
using ZXing.Mobile;
using System.Linq;
using System.Threading.Tasks;
using SciR.Classes.Service;
using Xamarin.Forms;

namespace SciR.Droid.Service
{
    public class QrCodeScanningService : IQrCodeScanningService
    {
        public async Task<string> ScanAsync()
        {
            // Every value of the ZXing BarcodeFormat enum is enabled, so any code type the library
            // knows is accepted, not just QR codes.
            var options = new MobileBarcodeScanningOptions
            {
                PossibleFormats = System.Enum.GetValues(typeof(ZXing.BarcodeFormat)).Cast<ZXing.BarcodeFormat>().ToList()
            };
            var scanner = new MobileBarcodeScanner
            {
                TopText = "Aproxime a câmera do código de barra",
                BottomText = "Toque na tela para focar"
            };
            var scanResult = await scanner.Scan(options);
        
            // A cancelled scan returns null, which is turned into an empty string.
            return scanResult != null ? scanResult.Text : string.Empty;
        }
    }
}
