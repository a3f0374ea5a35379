/*
 * Drives Android Bluetooth LE for the app: it is itself the scan callback, records named
 * advertisers as peripheral wrappers, and opens GATT connections whose events arrive through one
 * shared GattCallback. Those events move a wrapper into the connected map, attach or release its
 * connection, fill in its services, and turn raw characteristic changes into interface events. One
 * lock guards both peripheral maps and the characteristic cache, and events are raised after it is
 * released. Value changes only reach subscribers for characteristics of connected peripherals
 * whose services have been discovered.
 */
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Java.Util;
using System;
using System.Collections.Generic;

namespace ZALRONEX.Spectrometer.OnSiteW.Bluetooth.Droid
{
    public class AndroidBluetoothManager : Android.Bluetooth.LE.ScanCallback, IBluetoothManager
    {
        readonly object _syncObj;
        readonly BluetoothManager _bluetoothMgr;
        readonly GattCallback _gattCallback;
        /// <summary>
        /// Keyed by device address; filled by scan results and by ConnectToPeripheral, and searched
        /// by the Connected handler to find the wrapper.
        /// </summary>
        readonly IDictionary<string, AndroidBlePeripheral> _discoveredPeripherals;
        /// <summary>
        /// Keyed by device address; holds a peripheral from its Connected callback until its
        /// Disconnected one.
        /// </summary>
        readonly IDictionary<string, AndroidBlePeripheral> _connectedPeripherals;
        /// <summary>
        /// Maps platform characteristic objects to their wrappers so repeated change callbacks skip
        /// the nested search; entries are purged when the owning peripheral connects or
        /// disconnects.
        /// </summary>
        readonly IDictionary<Android.Bluetooth.BluetoothGattCharacteristic, IBleCharacteristic> _characteristicCache;
        /// <summary>
        /// Counts outstanding StartPeripheralScan calls; the platform scan runs only while it is
        /// above zero.
        /// </summary>
        int _scanReferenceCount;

        public AndroidBluetoothManager()
        {
            Console.WriteLine(GetType().FullName);

            _syncObj = new object();
            _discoveredPeripherals = new Dictionary<string, AndroidBlePeripheral>();
            _connectedPeripherals = new Dictionary<string, AndroidBlePeripheral>();
            _characteristicCache = new Dictionary<Android.Bluetooth.BluetoothGattCharacteristic, IBleCharacteristic>();


            _bluetoothMgr = (BluetoothManager)Application.Context.GetSystemService(Context.BluetoothService);
            // One callback object serves every connection, so each handler tells devices apart by
            // gatt.Device.Address.
            _gattCallback = new GattCallback();
            _gattCallback.DeviceConnected += gattCallback_DeviceConnected;
            _gattCallback.DeviceDisconnected += gattCallback_DeviceDisconnected;
            _gattCallback.ServicesDiscovered += gattCallback_ServicesDiscovered;
            _gattCallback.CharacteristicValueChanged += gattCallback_CharacteristicValueChanged;
        }

        public IEnumerable<IBlePeripheral> DiscoveredPeripherals => _discoveredPeripherals.Values;

        public event Action<IBlePeripheral> PeripheralConnected;
        public event Action<IBlePeripheral> PeripheralDisconnected;
        public event Action<IBlePeripheral> PeripheralDiscovered;
        public event Action<IBlePeripheral> ServiceDiscoveryCompleted;
        public event Action<IBleCharacteristic, byte[]> CharacteristicValueChanged;


        public void ConnectToPeripheral(IBlePeripheral peripheral)
        {
            Console.WriteLine("ConnectToPeripheral: name = {0}", peripheral.Name);
            AndroidBlePeripheral androidPeripheral = peripheral as AndroidBlePeripheral;
            // The app clears the discovered list before it connects; keep this wrapper known so the
            // Connected callback finds it (and hands back the same object).
            lock (_syncObj) _discoveredPeripherals[androidPeripheral.ID] = androidPeripheral;
            // autoConnect is true, so the platform waits for the device to become available rather
            // than making one direct attempt.
            androidPeripheral.BluetoothDevice.ConnectGatt(Android.App.Application.Context, true, _gattCallback);
        }

        /// <summary>
        /// Only requests the disconnect; the wrapper leaves the connected map and its connection is
        /// closed when the Disconnected callback arrives.
        /// </summary>
        public void DisconnectFromPeripheral(IBlePeripheral peripheral)
        {
            Console.WriteLine("DisconnectFromPeripheral: name = {0}", peripheral.Name);
            AndroidBlePeripheral abp = peripheral as AndroidBlePeripheral;
            if (abp.BluetoothGatt != null)
                abp.BluetoothGatt.Disconnect();
        }

        /// <summary>
        /// Scans are reference counted: two starts and one stop take the count 1, 2, 1 and the scan
        /// keeps running; only the stop that brings it to 0 halts it.
        /// </summary>
        public void StartPeripheralScan()
        {
            Console.WriteLine("StartPeripheralScan: refCount={0}", _scanReferenceCount);
            if (++_scanReferenceCount == 1)
            {
                Console.WriteLine("StartPeripheralScan: +++ STARTING SCAN +++");
                _bluetoothMgr.Adapter.BluetoothLeScanner.StartScan(this);
            }
        }

        public void StopPeripheralScan()
        {
            Console.WriteLine("StopPeripheralScan: refCount={0}", _scanReferenceCount);
            // Without this guard, an unmatched stop would push the count to -1, and the next start
            // would reach 0 instead of 1 and not scan.
            if (_scanReferenceCount > 0)
            {
                if (--_scanReferenceCount == 0)
                {
                    Console.WriteLine("StopPeripheralScan: --- STOPPING SCAN ---");
                    _bluetoothMgr.Adapter.BluetoothLeScanner.StopScan(this);
                }
            }
        }

        /// <summary>
        /// Only forgets discovered devices; connected ones stay in their own map.
        /// </summary>
        public void ClearDiscoveredPeripherals()
        {
            lock (_syncObj) _discoveredPeripherals.Clear();
        }

        public void EnableNotifications(IBlePeripheral peripheral, bool enable)
        {

        }

        public override void OnScanResult(Android.Bluetooth.LE.ScanCallbackType callbackType, Android.Bluetooth.LE.ScanResult result)
        {
            // Each address is reported once; repeated advertisements from the same device are
            // dropped. The map is read and written under the lock that the connection handlers take.
            lock (_syncObj)
                if (_discoveredPeripherals.ContainsKey(result.Device.Address))
                    return;

            // Advertisers with no name are not recorded, so they are checked again on each later
            // advertisement.
            if (!string.IsNullOrEmpty(result.Device.Name))
            {
                Console.WriteLine("OnScanResult: name={0}, id={1}", result.Device.Name, result.Device.Address);
                AndroidBlePeripheral abp = new AndroidBlePeripheral(result.Device);
                lock (_syncObj) _discoveredPeripherals.Add(result.Device.Address, abp);
                OnPeripheralDiscovered(abp);
            }
        }

        /// <summary>
        /// Builds a full 128-bit UUID by placing a 16-bit one into the Bluetooth base UUID; "2902"
        /// gives 00002902-0000-1000-8000-00805F9B34FB.
        /// </summary>
        internal static string ConvertUuid16ToUuid128(string uuid16)
        {
            return String.Format("0000{0}-0000-1000-8000-00805F9B34FB", uuid16);
        }


        /// <summary>
        /// Ignores repeat Connected reports for an address that is already connected, and
        /// connections to devices missing from the discovered map.
        /// </summary>
        void gattCallback_DeviceConnected(BluetoothGatt gatt)
        {
            AndroidBlePeripheral abp = null;
            lock (_syncObj)
            {
                if (_connectedPeripherals.ContainsKey(gatt.Device.Address))
                {
                    Console.WriteLine("gattCallback_DeviceConnected: ignoring already connected device");
                    return;
                }

                if (!_discoveredPeripherals.TryGetValue(gatt.Device.Address, out abp))
                {
                    Console.WriteLine("gattCallback_DeviceConnected: unexpected connection to undiscovered peripheral");
                    return;
                }

                Console.WriteLine("gattCallback_DeviceConnected: name={0}, id={1}", abp.Name, abp.ID);
                // The purge uses the wrapper's current Services, which still belong to any earlier
                // connection, so cached wrappers bound to that closed connection are not reused.
                PurgeCharacteristicCache(abp);
                abp.AttachGatt(gatt);

                // Added only after the connection is attached, so the ServicesDiscovered handler
                // finds a wrapper whose AddServices can bind to it.
                _connectedPeripherals.Add(gatt.Device.Address, abp);
            }
            // Raised after the lock is released, so subscriber code does not run while the maps
            // are held.
            OnPeripheralConnected(abp);
        }

        /// <summary>
        /// Reverses the Connected handler: cache entries for the wrapper's services are purged
        /// before ReleaseGatt closes the connection, and the wrapper stays in the discovered map
        /// unless that map has been cleared.
        /// </summary>
        void gattCallback_DeviceDisconnected(BluetoothGatt gatt)
        {
            AndroidBlePeripheral abp = null;
            lock (_syncObj)
            {
                if (!_connectedPeripherals.TryGetValue(gatt.Device.Address, out abp))
                {
                    Console.WriteLine("gattCallback_DeviceDisconnected: unexpected disconnect from non-connected peripheral");
                    return;
                }

                Console.WriteLine("gattCallback_DeviceDisconnected: name={0}, id={1}", abp.Name, abp.ID);
                _connectedPeripherals.Remove(gatt.Device.Address);
                PurgeCharacteristicCache(abp);
                abp.ReleaseGatt();
            }
            OnPeripheralDisconnected(abp);
        }

        void gattCallback_ServicesDiscovered(BluetoothGatt gatt)
        {
            AndroidBlePeripheral abp = null;
            lock (_syncObj)
            {
                if (!_connectedPeripherals.TryGetValue(gatt.Device.Address, out abp))
                {
                    Console.WriteLine("gattCallback_ServicesDiscovered: unexpected discovery from non-connected peripheral");
                    return;
                }
                // Runs under the lock because GetCachedCharacteristic walks each connected
                // wrapper's Services under the same lock.
                abp.AddServices(gatt.Services);
            }
            Console.WriteLine("gattCallback_ServicesDiscovered: service discovery complete.");
            OnServiceDiscoveryCompleted(abp);
        }

        /// <summary>
        /// Change callbacks for characteristics with no matching wrapper are dropped without an
        /// event.
        /// </summary>
        void gattCallback_CharacteristicValueChanged(BluetoothGattCharacteristic gattCharacteristic)
        {
            IBleCharacteristic blc;
            lock (_syncObj) blc = GetCachedCharacteristic(gattCharacteristic);
            if (blc != null)
            {
                byte[] newValue = gattCharacteristic.GetValue();
                OnCharacteristicValueChanged(blc, newValue);
            }
        }

        /// <summary>
        /// Expects the caller to hold the lock. On a cache miss it walks connected peripherals,
        /// then the services equal to the characteristic's own service, then the characteristics
        /// equal to it; a match is cached so later changes need one lookup, and null comes back if
        /// nothing matches.
        /// </summary>
        IBleCharacteristic GetCachedCharacteristic(BluetoothGattCharacteristic gattCharacteristic)
        {
            IBleCharacteristic foundBleCharacteristic = null;

            if (_characteristicCache.TryGetValue(gattCharacteristic, out foundBleCharacteristic))
                return foundBleCharacteristic;

            BluetoothGattService gattService = gattCharacteristic.Service;
            // The caller holds the lock that the connection handlers take, so the connected map
            // and the cache do not change while this walks them.
            foreach (AndroidBlePeripheral abp in _connectedPeripherals.Values)
            {
                foreach (AndroidBleService abs in abp.Services)
                {
                    if (abs.BluetoothGattService == gattService)
                    {
                        foreach (AndroidBleCharacteristic abc in abs.Characteristics)
                        {
                            if (abc.BluetoothGattCharacteristic == gattCharacteristic)
                            {
                                foundBleCharacteristic = abc;
                                _characteristicCache.Add(gattCharacteristic, foundBleCharacteristic);
                                return foundBleCharacteristic;
                            }
                        }
                    }
                }
            }
            return foundBleCharacteristic;
        }

        /// <summary>
        /// Expects the caller to hold the lock; removes every cached entry for this peripheral's
        /// characteristics so that no lookup returns a wrapper bound to an old connection.
        /// </summary>
        void PurgeCharacteristicCache(IBlePeripheral blePeripheral)
        {
            foreach (AndroidBleService abs in blePeripheral.Services)
            {
                foreach (AndroidBleCharacteristic abc in abs.Characteristics)
                {
                    if (_characteristicCache.ContainsKey(abc.BluetoothGattCharacteristic))
                    {
                        _characteristicCache.Remove(abc.BluetoothGattCharacteristic);
                    }
                }
            }
        }


        /// <summary>
        /// Each raiser copies the event delegate to a local first, so a subscriber removed on
        /// another thread between the null check and the call cannot cause a null invocation.
        /// </summary>
        void OnPeripheralDiscovered(IBlePeripheral blePeripheral)
        {
            var handler = PeripheralDiscovered;
            if (null != handler)
            {
                handler(blePeripheral);
            }
        }

        void OnPeripheralConnected(IBlePeripheral blePeripheral)
        {
            var handler = PeripheralConnected;
            if (null != handler)
            {
                handler(blePeripheral);
            }
        }

        void OnPeripheralDisconnected(IBlePeripheral blePeripheral)
        {
            var handler = PeripheralDisconnected;
            if (null != handler)
            {
                handler(blePeripheral);
            }
        }

        void OnServiceDiscoveryCompleted(IBlePeripheral blePeripheral)
        {
            var handler = ServiceDiscoveryCompleted;
            if (null != handler)
            {
                handler(blePeripheral);
            }
        }

        void OnCharacteristicValueChanged(IBleCharacteristic bleCharacteristic, byte[] newValue)
        {
            var handler = CharacteristicValueChanged;
            if (null != handler)
            {
                handler(bleCharacteristic, newValue);
            }
        }

    }
}
