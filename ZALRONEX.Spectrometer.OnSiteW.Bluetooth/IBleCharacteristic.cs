/*
 * Declares one BLE characteristic. The packet transceiver sends each encoded packet through
 * WriteValue on the characteristic it was given.
 */
#region Using Directives

using System;

#endregion // Using Directives

namespace ZALRONEX.Spectrometer.OnSiteW.Bluetooth
{
    public interface IBleCharacteristic
    {
        /// <param name="enable"></param>
        void EnableNotifications(Boolean enable);

        void StartReadValue();

        /// <param name="value"></param>
        void WriteValue(Byte[] value);

        Guid CharacteristicUUID { get; }
    }
}
