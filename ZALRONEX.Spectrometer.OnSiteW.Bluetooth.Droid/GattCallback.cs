/*
 * Turns Android's GATT callbacks into four .NET events that carry only the connection or the
 * characteristic, and the manager subscribes to all of them. A connection state change raises the
 * connected or disconnected event, and any other state raises nothing. The status values are not
 * passed on to subscribers. Write completions go only to the base class.
 */
using Android.Bluetooth;

namespace ZALRONEX.Spectrometer.OnSiteW.Bluetooth.Droid
{
	class GattCallback : BluetoothGattCallback
	{
		internal event System.Action<BluetoothGatt> DeviceConnected;
		internal event System.Action<BluetoothGatt> DeviceDisconnected;
		internal event System.Action<BluetoothGatt> ServicesDiscovered;
        internal event System.Action<BluetoothGattCharacteristic> CharacteristicValueChanged;

        public override void OnConnectionStateChange(BluetoothGatt gatt, GattStatus status, ProfileState newState)
		{
            System.Console.WriteLine("GattCallback.OnConnectionStateChange: newState = {0}", newState);
            base.OnConnectionStateChange(gatt, status, newState);

			// Intermediate states such as connecting or disconnecting fall through the switch and
			// raise nothing.
			switch (newState)
			{
				case ProfileState.Connected:
					OnDeviceConnected(gatt);
					break;
				case ProfileState.Disconnected:
					OnDeviceDisconnected(gatt);
					break;
			}
		}

        public override void OnServicesDiscovered(BluetoothGatt gatt, GattStatus status)
        {
            base.OnServicesDiscovered(gatt, status);
            OnServicesDiscovered(gatt);
        }

        /// <summary>
        /// Called by the platform for each notification received after notifications are enabled;
        /// the manager reads the new value from this characteristic object.
        /// </summary>
        public override void OnCharacteristicChanged(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic)
        {
            base.OnCharacteristicChanged(gatt, characteristic);
            OnCharacteristicValueChanged(characteristic);
        }

        public override void OnCharacteristicWrite(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, GattStatus status)
        {
            base.OnCharacteristicWrite(gatt, characteristic, status);
        }

		/// <summary>
		/// These raisers check for subscribers directly on the event field before invoking it.
		/// </summary>
		void OnDeviceConnected(BluetoothGatt gatt)
		{
			if (null != DeviceConnected)
				DeviceConnected(gatt);
		}

		void OnDeviceDisconnected(BluetoothGatt gatt)
		{
			if (null != DeviceDisconnected)
				DeviceDisconnected(gatt);
		}

		void OnServicesDiscovered(BluetoothGatt gatt)
		{
			if (null != ServicesDiscovered)
				ServicesDiscovered(gatt);
		}

        void OnCharacteristicValueChanged(BluetoothGattCharacteristic characteristic)
        {
            if (null != CharacteristicValueChanged)
                CharacteristicValueChanged(characteristic);
        }

    }
}
