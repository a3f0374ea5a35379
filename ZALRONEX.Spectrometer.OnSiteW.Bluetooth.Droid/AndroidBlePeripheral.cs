/*
 * Represents one scanned device, identified by its address, holding the GATT connection once one
 * exists and the service wrappers built from it. The manager attaches the connection when the
 * device reports connected and releases it on disconnect. DiscoverServices asks the connection to
 * enumerate services, and when that completes the manager calls AddServices, which builds wrappers
 * bound to the attached connection. Services stays empty until the first discovery completes.
 */
using Android.Bluetooth;
using System;
using System.Collections.Generic;

namespace ZALRONEX.Spectrometer.OnSiteW.Bluetooth.Droid
{
    internal class AndroidBlePeripheral : IBlePeripheral
    {
        internal AndroidBlePeripheral(Android.Bluetooth.BluetoothDevice device)
        {
            BluetoothDevice = device;

            ID = device.Address;
            Name = device.Name;

            Services = new List<IBleService>();
        }

        internal Android.Bluetooth.BluetoothDevice BluetoothDevice { get; private set; }

        internal Android.Bluetooth.BluetoothGatt BluetoothGatt { get; private set; }

        /// <summary>
        /// Called by the manager on connect; if a connection is already attached, only a message is
        /// logged before it is replaced.
        /// </summary>
        internal void AttachGatt(BluetoothGatt gatt)
        {
            if (BluetoothGatt != null)
            {
                Console.WriteLine("AndroidBlePeripheral.AttachGatt: BluetoothGatt should be null");
            }

            BluetoothGatt = gatt;
        }

        /// <summary>
        /// After this, BluetoothGatt is null, so DiscoverServices does nothing and a disconnect
        /// request from the manager is skipped.
        /// </summary>
        internal void ReleaseGatt()
        {
            if (BluetoothGatt != null)
            {
                BluetoothGatt.Close();
                BluetoothGatt = null;
            }
        }

        /// <summary>
        /// Each service wrapper is bound to the connection attached at this moment, so this must
        /// run after AttachGatt.
        /// </summary>
        internal void AddServices(IEnumerable<Android.Bluetooth.BluetoothGattService> services)
        {
            List<IBleService> foundServices = new List<IBleService>();
            foreach (Android.Bluetooth.BluetoothGattService service in services)
            {
                foundServices.Add(new AndroidBleService(service, BluetoothGatt));
            }

            Services = foundServices;
        }

        #region IBlePeripheral

        public string ID { get; private set; }

        public string Name { get; private set; }

        public IEnumerable<IBleService> Services { get; private set; }

        public void DiscoverServices()
        {
            if (BluetoothGatt != null)
            {
                // Old wrappers are dropped before the new discovery; the cast holds because
                // Services is only ever assigned a List.
                Console.WriteLine("DiscoverServices: starting...");
                (Services as List<IBleService>).Clear();
                BluetoothGatt.DiscoverServices();
            }
        }

        public override string ToString()
        {
            return Name;
        }

        #endregion
    }
}
