// Stand-in for Android.Bluetooth.BluetoothDevice (Mono.Android): the simulated peripheral; its instrument's frames go to the connected GATT.
using MicroNIRDevice;

namespace Android.Bluetooth
{
    public class BluetoothDevice
    {
        BluetoothGatt _gatt;

        internal BluetoothDevice(string address, string name, Instrument instrument)
        {
            Address = address;
            Name = name;
            Instrument = instrument;
            instrument.Transmit += frame => _gatt?.Notify(frame);
        }

        public string Address { get; }

        public string Name { get; }

        internal Instrument Instrument { get; }

        /// <summary>The peripheral is always in range, so autoConnect changes nothing.</summary>
        public BluetoothGatt ConnectGatt(Content.Context context, bool autoConnect, BluetoothGattCallback callback)
        {
            var gatt = new BluetoothGatt(this, callback);
            BluetoothRadio.Post(() =>
            {
                _gatt = gatt;
                gatt.OnConnected();
            });
            return gatt;
        }

        internal void Detach(BluetoothGatt gatt)
        {
            if (_gatt == gatt)
                _gatt = null;
        }
    }
}
