// Stand-in for Android.Bluetooth.BluetoothGatt (Mono.Android): one GATT connection to the simulated peripheral.
using System.Collections.Generic;
using System.Linq;
using MicroNIRDevice;

namespace Android.Bluetooth
{
    public enum GattStatus { Success = 0 }

    public enum ProfileState { Disconnected = 0, Connected = 2 }

    public class BluetoothGatt
    {
        const int NotificationSize = 20;
        readonly BluetoothGattCallback _callback;
        readonly BluetoothGattService _service;
        readonly BluetoothGattCharacteristic _notify;
        bool _connected, _notifyLocal, _notifyRemote;

        /// <summary>The GATT table is built once, so discovery hands out the same objects for the connection's life.</summary>
        internal BluetoothGatt(BluetoothDevice device, BluetoothGattCallback callback)
        {
            Device = device;
            _callback = callback;
            _service = new BluetoothGattService(Instrument.Service);
            _service.Add(new BluetoothGattCharacteristic(Instrument.WriteCharacteristic));
            _notify = _service.Add(new BluetoothGattCharacteristic(Instrument.NotifyCharacteristic, new BluetoothGattDescriptor(BluetoothGattDescriptor.ClientConfiguration)));
        }

        public BluetoothDevice Device { get; }

        public IList<BluetoothGattService> Services { get; } = new List<BluetoothGattService>();

        internal void OnConnected()
        {
            _connected = true;
            _callback.OnConnectionStateChange(this, GattStatus.Success, ProfileState.Connected);
        }

        public void Disconnect()
        {
            BluetoothRadio.Post(() =>
            {
                if (!_connected)
                    return;
                Close();
                _callback.OnConnectionStateChange(this, GattStatus.Success, ProfileState.Disconnected);
            });
        }

        public void Close()
        {
            _connected = false;
            Device.Detach(this);
        }

        public bool DiscoverServices()
        {
            if (!_connected)
                return false;
            BluetoothRadio.Post(() =>
            {
                if (Services.Count == 0)
                    Services.Add(_service);
                _callback.OnServicesDiscovered(this, GattStatus.Success);
            });
            return true;
        }

        /// <summary>The phone's side of notifications; the peripheral sends only once its 0x2902 descriptor is written too.</summary>
        public bool SetCharacteristicNotification(BluetoothGattCharacteristic characteristic, bool enable)
        {
            if (characteristic != _notify)
                return false;
            _notifyLocal = enable;
            return true;
        }

        public bool WriteDescriptor(BluetoothGattDescriptor descriptor)
        {
            if (!_connected)
                return false;
            byte[] value = descriptor.GetValue();
            // No OnDescriptorWrite callback follows this write, unlike Android, which calls
            // onDescriptorWrite once the descriptor has been written.
            BluetoothRadio.Post(() =>
            {
                if (descriptor.Characteristic == _notify && descriptor.Uuid.Equals(BluetoothGattDescriptor.ClientConfiguration))
                    _notifyRemote = value.Length > 0 && (value[0] & 1) != 0;
            });
            return true;
        }

        /// <summary>The staged value is taken now and handed to the instrument on the callback thread.</summary>
        public bool WriteCharacteristic(BluetoothGattCharacteristic characteristic)
        {
            if (!_connected)
                return false;
            byte[] value = characteristic.GetValue();
            // Writes are queued without limit here, while Android allows one outstanding GATT
            // operation and returns false for a write started before the previous one's callback.
            BluetoothRadio.Post(() =>
            {
                // A write queued before Close still reaches the instrument and its callback still
                // runs, whereas Android delivers no callbacks after close.
                Device.Instrument.Receive(value);
                _callback.OnCharacteristicWrite(this, characteristic, GattStatus.Success);
            });
            return true;
        }

        /// <summary>No callback here takes read values, so a read only needs the link up.</summary>
        public bool ReadCharacteristic(BluetoothGattCharacteristic characteristic)
        {
            return _connected;
        }

        /// <summary>Sends a frame from the instrument as notifications of at most 20 bytes.</summary>
        internal void Notify(byte[] frame)
        {
            for (int offset = 0; offset < frame.Length; offset += NotificationSize)
            {
                byte[] chunk = frame.Skip(offset).Take(NotificationSize).ToArray();
                BluetoothRadio.Post(() =>
                {
                    if (_connected && _notifyLocal && _notifyRemote)
                    {
                        _notify.SetValue(chunk);
                        _callback.OnCharacteristicChanged(this, _notify);
                    }
                });
            }
        }
    }

    /// <summary>Receives the connection's events on the radio's callback thread.</summary>
    public abstract class BluetoothGattCallback
    {
        public virtual void OnConnectionStateChange(BluetoothGatt gatt, GattStatus status, ProfileState newState) { }

        public virtual void OnServicesDiscovered(BluetoothGatt gatt, GattStatus status) { }

        public virtual void OnCharacteristicChanged(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic) { }

        public virtual void OnCharacteristicWrite(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, GattStatus status) { }
    }
}
