// Stand-in for Android.Bluetooth.LE (Mono.Android): the scanner reports the radio's simulated peripheral until StopScan.
using System.Collections.Generic;
using System.Threading;

namespace Android.Bluetooth.LE
{
    public enum ScanCallbackType { AllMatches = 1 }

    public class ScanResult
    {
        internal ScanResult(BluetoothDevice device)
        {
            Device = device;
        }

        public BluetoothDevice Device { get; }
    }

    public abstract class ScanCallback
    {
        public virtual void OnScanResult(ScanCallbackType callbackType, ScanResult result) { }
    }

    public class BluetoothLeScanner
    {
        const int AdvertisingIntervalMsec = 200;
        readonly Dictionary<ScanCallback, Timer> _scans = new Dictionary<ScanCallback, Timer>();

        internal BluetoothLeScanner() { }

        public void StartScan(ScanCallback callback)
        {
            lock (_scans)
            {
                // Starting a scan for a callback that is already scanning does nothing here,
                // whereas Android reports SCAN_FAILED_ALREADY_STARTED to that callback's
                // onScanFailed.
                if (!_scans.ContainsKey(callback))
                    _scans[callback] = new Timer(_ => BluetoothRadio.Post(() => Report(callback)), null, 0, AdvertisingIntervalMsec);
            }
        }

        public void StopScan(ScanCallback callback)
        {
            lock (_scans)
            {
                if (_scans.TryGetValue(callback, out Timer timer))
                {
                    timer.Dispose();
                    _scans.Remove(callback);
                }
            }
        }

        void Report(ScanCallback callback)
        {
            lock (_scans)
            {
                if (!_scans.ContainsKey(callback))
                    return;
            }
            callback.OnScanResult(ScanCallbackType.AllMatches, new ScanResult(BluetoothRadio.Peripheral));
        }
    }
}
