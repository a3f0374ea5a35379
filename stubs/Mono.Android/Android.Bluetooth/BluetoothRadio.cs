// Stand-in for the phone's Bluetooth radio behind Mono.Android's BLE classes: one ordered callback thread and the one peripheral in range.
using System;
using System.Collections.Concurrent;
using System.Threading;
using MicroNIRDevice;

namespace Android.Bluetooth
{
    internal static class BluetoothRadio
    {
        static readonly BlockingCollection<Action> Work = new BlockingCollection<Action>();

        /// <summary>The simulated MicroNIR in range: stable address, name containing "NIR".</summary>
        internal static readonly BluetoothDevice Peripheral = new BluetoothDevice("00:80:25:4E:49:52", "MicroNIR OnSite-W", new Instrument());

        static BluetoothRadio()
        {
            new Thread(() => { foreach (Action action in Work.GetConsumingEnumerable()) action(); }) { IsBackground = true, Name = "BLE callbacks" }.Start();
        }

        /// <summary>Queues a callback; callbacks run one at a time in the order posted.</summary>
        internal static void Post(Action action)
        {
            Work.Add(action);
        }
    }
}
