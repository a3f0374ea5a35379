/*
 * Wraps one Android GATT characteristic together with the connection it was discovered on, so
 * reads, writes and notification changes go straight to that connection's BluetoothGatt. The
 * constructor turns the Java UUID into a Guid through its string form. The platform characteristic
 * stays reachable internally so the manager can match incoming change callbacks back to this
 * wrapper. Reads and writes only start the operation on the connection; nothing is returned here.
 */
using Java.Util;
using System;
using System.Linq;

namespace ZALRONEX.Spectrometer.OnSiteW.Bluetooth.Droid
{
    internal class AndroidBleCharacteristic : IBleCharacteristic
    {
        readonly Android.Bluetooth.BluetoothGatt _gatt;

        internal AndroidBleCharacteristic(Android.Bluetooth.BluetoothGattCharacteristic gattCharacteristic, Android.Bluetooth.BluetoothGatt gatt)
        {
            _gatt = gatt;
            BluetoothGattCharacteristic = gattCharacteristic;
            CharacteristicUUID = Guid.Parse(gattCharacteristic.Uuid.ToString());

            Console.WriteLine("AndroidBleCharacteristic: {0}", CharacteristicUUID.ToString());
        }

        public Guid CharacteristicUUID { get; private set; }

        public void EnableNotifications(bool enable)
        {
            Console.WriteLine("AndroidBleCharacteristic.EnableNotifications: {0}", enable);

            // Enabling local delivery alone is not enough: the peripheral only sends notifications
            // once its configuration descriptor is written, so both steps follow each other here.
            _gatt.SetCharacteristicNotification(BluetoothGattCharacteristic, enable);
            //this descriptor UUID corresponds to the standard client characteristic configuration descriptor (0x2902)
            UUID descriptorUUID = UUID.FromString(AndroidBluetoothManager.ConvertUuid16ToUuid128("2902"));
            Android.Bluetooth.BluetoothGattDescriptor descriptor = BluetoothGattCharacteristic.GetDescriptor(descriptorUUID);
            byte[] value = enable ? Android.Bluetooth.BluetoothGattDescriptor.EnableNotificationValue.ToArray() : Android.Bluetooth.BluetoothGattDescriptor.DisableNotificationValue.ToArray();
            descriptor.SetValue(value);
            _gatt.WriteDescriptor(descriptor);
        }

        public void StartReadValue()
        {
            _gatt.ReadCharacteristic(BluetoothGattCharacteristic);
        }

        public void WriteValue(byte[] value)
        {
            // The payload is stored on the platform characteristic object itself, and
            // WriteCharacteristic then sends whatever that object holds.
            BluetoothGattCharacteristic.SetValue(value);
            _gatt.WriteCharacteristic(BluetoothGattCharacteristic);
        }

        internal Android.Bluetooth.BluetoothGattCharacteristic BluetoothGattCharacteristic { get; private set; }

    }
}
