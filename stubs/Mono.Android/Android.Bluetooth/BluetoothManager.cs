// Stand-in for Android.Bluetooth.BluetoothManager and BluetoothAdapter (Mono.Android): the way to the LE scanner.
namespace Android.Bluetooth
{
    public class BluetoothManager
    {
        internal BluetoothManager() { }

        public BluetoothAdapter Adapter { get; } = new BluetoothAdapter();
    }

    public class BluetoothAdapter
    {
        internal BluetoothAdapter() { }

        public LE.BluetoothLeScanner BluetoothLeScanner { get; } = new LE.BluetoothLeScanner();
    }
}
