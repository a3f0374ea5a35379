// Stand-in for ZXing.Mobile.MobileBarcodeScanner: the camera is the image file named by SCIR_CAMERA_IMAGE; no image is a cancelled scan.
// A still image is read with TryHarder, which also makes ZXing try the 2D readers before the 1D ones.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SkiaSharp;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        public List<BarcodeFormat> PossibleFormats { get; set; }
    }

    public class MobileBarcodeScanner
    {
        public string TopText { get; set; }
        public string BottomText { get; set; }

        public Task<Result> Scan(MobileBarcodeScanningOptions options) => Task.Run(() =>
        {
            var path = Environment.GetEnvironmentVariable("SCIR_CAMERA_IMAGE");
            Console.WriteLine($"CAMERA {TopText} / {BottomText}: {path}");
            if (string.IsNullOrEmpty(path))
                return null;
            using (var bmp = SKBitmap.Decode(path))
            {
                var px = bmp.Pixels;
                var lum = new byte[px.Length];
                for (int i = 0; i < px.Length; i++)
                    lum[i] = (byte)((px[i].Red * 299 + px[i].Green * 587 + px[i].Blue * 114) / 1000);
                var reader = new BarcodeReaderGeneric { Options = { PossibleFormats = options.PossibleFormats, TryHarder = true } };
                return reader.Decode(new RGBLuminanceSource(lum, bmp.Width, bmp.Height, RGBLuminanceSource.BitmapFormat.Gray8));
            }
        });
    }
}
