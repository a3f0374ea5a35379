/*
 * Declares the Bluetooth manager's scan, connect, disconnect and notification operations, plus
 * events for discovery, connection changes and incoming values. The packet transceiver subscribes
 * to CharacteristicValueChanged. On disposal it unsubscribes, disables notifications and clears
 * the discovered peripherals.
 */
#region Using Directives

using System;
using System.Collections.Generic;

#endregion // Using Directives

namespace ZALRONEX.Spectrometer.OnSiteW.Bluetooth
{
    public interface IBluetoothManager
    {
        /// <param name="peripheral"></param>
        void ConnectToPeripheral(IBlePeripheral peripheral);

        void ClearDiscoveredPeripherals();

        /// <param name="peripheral"></param>
        void DisconnectFromPeripheral(IBlePeripheral peripheral);

        /// <param name="peripheral"></param>
        /// <param name="enable"></param>
        void EnableNotifications(IBlePeripheral peripheral, Boolean enable);

        void StartPeripheralScan();

        void StopPeripheralScan();

        /// <summary>
        /// Carries the characteristic and its new bytes. The transceiver queues every byte for
        /// STX/ETX framing.
        /// </summary>
        event Action<IBleCharacteristic, Byte[]> CharacteristicValueChanged;

        IEnumerable<IBlePeripheral> DiscoveredPeripherals { get; }

        event Action<IBlePeripheral> PeripheralConnected;

        event Action<IBlePeripheral> PeripheralDisconnected;

        event Action<IBlePeripheral> PeripheralDiscovered;

        event Action<IBlePeripheral> ServiceDiscoveryCompleted;
    }
}
