/*
 * Describes a BLE peripheral by its ID, name and services. The transceiver passes one to
 * EnableNotifications(false) when it is disposed.
 */
#region Using Directives

using System;
using System.Collections.Generic;

#endregion // Using Directives

namespace ZALRONEX.Spectrometer.OnSiteW.Bluetooth
{
    public interface IBlePeripheral
    {
        void DiscoverServices();

        String ID { get; }

        String Name { get; }

        IEnumerable<IBleService> Services { get; }
    }
}
