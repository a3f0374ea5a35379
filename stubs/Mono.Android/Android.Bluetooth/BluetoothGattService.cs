// Stand-in for Android.Bluetooth.BluetoothGattService, BluetoothGattCharacteristic and BluetoothGattDescriptor (Mono.Android): the peripheral's GATT table.
using System;
using System.Collections.Generic;
using System.Linq;
using Java.Util;

namespace Android.Bluetooth
{
    public class BluetoothGattService
    {
        internal BluetoothGattService(Guid uuid)
        {
            Uuid = new UUID(uuid);
        }

        public UUID Uuid { get; }

        public IList<BluetoothGattCharacteristic> Characteristics { get; } = new List<BluetoothGattCharacteristic>();

        internal BluetoothGattCharacteristic Add(BluetoothGattCharacteristic characteristic)
        {
            characteristic.Service = this;
            Characteristics.Add(characteristic);
            return characteristic;
        }
    }

    public class BluetoothGattCharacteristic
    {
        readonly List<BluetoothGattDescriptor> _descriptors;
        /// <summary>
        /// A characteristic starts with an empty value here, so GetValue before any SetValue gives
        /// an empty array where Android gives null.
        /// </summary>
        byte[] _value = new byte[0];

        internal BluetoothGattCharacteristic(Guid uuid, params BluetoothGattDescriptor[] descriptors)
        {
            Uuid = new UUID(uuid);
            _descriptors = descriptors.ToList();
            _descriptors.ForEach(d => d.Characteristic = this);
        }

        public UUID Uuid { get; }

        public BluetoothGattService Service { get; internal set; }

        public byte[] GetValue() { return _value; }

        public bool SetValue(byte[] value)
        {
            _value = (byte[])value.Clone();
            return true;
        }

        public BluetoothGattDescriptor GetDescriptor(UUID uuid)
        {
            return _descriptors.FirstOrDefault(d => d.Uuid.Equals(uuid));
        }
    }

    public class BluetoothGattDescriptor
    {
        internal static readonly UUID ClientConfiguration = UUID.FromString("00002902-0000-1000-8000-00805f9b34fb");
        /// <summary>
        /// Descriptors likewise start with an empty value rather than null.
        /// </summary>
        byte[] _value = new byte[0];

        public static IList<byte> EnableNotificationValue { get; } = Array.AsReadOnly(new byte[] { 0x01, 0x00 });

        public static IList<byte> DisableNotificationValue { get; } = Array.AsReadOnly(new byte[] { 0x00, 0x00 });

        internal BluetoothGattDescriptor(UUID uuid)
        {
            Uuid = uuid;
        }

        public UUID Uuid { get; }

        public BluetoothGattCharacteristic Characteristic { get; internal set; }

        public byte[] GetValue() { return _value; }

        public bool SetValue(byte[] value)
        {
            _value = (byte[])value.Clone();
            return true;
        }
    }
}
