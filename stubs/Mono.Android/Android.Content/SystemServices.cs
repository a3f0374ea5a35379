// Stand-in helper for Android's system services: GetSystemService(name) looks the service up here.
using System;
using System.Collections.Generic;

namespace Android.Content
{
    internal static partial class SystemServices
    {
        /// <summary>
        /// Only Bluetooth is registered here; any other name gives null.
        /// </summary>
        static readonly Dictionary<string, Func<object>> Factories = new Dictionary<string, Func<object>>
        {
            [Context.BluetoothService] = () => new Android.Bluetooth.BluetoothManager(),
        };
        static readonly Dictionary<string, object> Instances = new Dictionary<string, object>();

        internal static object Get(string name)
        {
            lock (Instances)
            {
                if (!Instances.TryGetValue(name, out object service) && Factories.TryGetValue(name, out Func<object> create))
                    Instances[name] = service = create();
                return service;
            }
        }
    }
}
