/*
 * Groups the characteristics of one BLE service under that service's UUID, exposed as an
 * enumerable.
 */
#region Using Directives

using System;
using System.Collections.Generic;

#endregion // Using Directives

namespace ZALRONEX.Spectrometer.OnSiteW.Bluetooth
{
    public interface IBleService
    {
        IEnumerable<IBleCharacteristic> Characteristics { get; }

        Guid ServiceUUID { get; }
    }
}
