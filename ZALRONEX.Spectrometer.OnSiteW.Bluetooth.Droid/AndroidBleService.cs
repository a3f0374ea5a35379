/*
 * Wraps one discovered GATT service and builds a characteristic wrapper for each of its
 * characteristics up front, all bound to the same connection. The service Guid comes from the Java
 * UUID's string form. The platform service object is kept so the manager can match change
 * callbacks against it.
 */
using Android.Bluetooth;
using System;
using System.Collections.Generic;

namespace ZALRONEX.Spectrometer.OnSiteW.Bluetooth.Droid
{
    internal class AndroidBleService : IBleService
    {
        internal AndroidBleService(BluetoothGattService gattService, Android.Bluetooth.BluetoothGatt gatt)
        {
            BluetoothGattService = gattService;
            ServiceUUID = Guid.Parse(gattService.Uuid.ToString());

            Console.WriteLine("AndroidBleService: {0}", ServiceUUID.ToString());

            var characteristics = new List<IBleCharacteristic>();
            foreach (Android.Bluetooth.BluetoothGattCharacteristic characteristic in gattService.Characteristics)
            {
                characteristics.Add(new AndroidBleCharacteristic(characteristic, gatt));
            }
            Characteristics = characteristics;
        }

        internal BluetoothGattService BluetoothGattService { get; private set; }

        #region IBleService

        public IEnumerable<IBleCharacteristic> Characteristics { get; private set; }

        public Guid ServiceUUID { get; private set; }

        #endregion
    }
}
