/*
 * Holds fixed Guids for the device's BLE service and for its write and notify characteristics.
 * They are static fields shared by all callers and parsed from their strings once, when the class
 * is first used. They compare by value with Guid properties such as ServiceUUID and
 * CharacteristicUUID.
 */
#region Using Directives

using System;

#endregion // Using Directives

namespace ZALRONEX.Spectrometer.OnSiteW.Bluetooth
{
    public static class MicroNIRGUID
    {
        /************************************************************************
         * UUID for Bluetooth service (required by all peripherals)
         ************************************************************************/
        public static Guid Service = new Guid("{0F45C9B0-5508-11E6-BDF4-0800200C9A66}");

        /************************************************************************
         * Peripheral Device Characteristics
         ************************************************************************/
        public static Guid WriteCharacteristic  = new Guid( "{0F45C9B1-5508-11E6-BDF4-0800200C9A66}" );
        public static Guid NotifyCharacteristic = new Guid( "{0F45C9B2-5508-11E6-BDF4-0800200C9A66}" );
    }
}
