/*
 * Declares the async contract for driving a mobile spectrometer: a single-scan call returning a
 * raw packet, a start/stop pair for a timed series delivered through a callback, and get/set pairs
 * for device parameters. Many setters also take a passkey; those for integration time, replicates,
 * lamp state, detector gain, LED state, timer interval and one SetPropertyValueAsync overload do
 * not. It extends IDisposable, and the emulator's Dispose stops any running series.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib;
using ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib.Enumerations;

namespace ZALRONEX.Spectrometer.OnSiteW
{
    /// <summary>This class represents a mobile MicroNIR object.
    ///          This object is a connection to a mobile device via communication protocol. Communication
    ///          protocol will be USB CDC while under development, but after
    ///          initial prototypal development it is expected to be BLE.
    /// </summary>
    public interface IMobileMicroNIR : IDisposable
    {
        Boolean IsReady { get; }

        Task<bool> Ping();

        /// <summary>
        /// Flags arrive as a raw byte here but as CompositeCommandFlags in AcquireScanAsync; the
        /// emulator reads only the AutoZero bit and pushes each packet to the handler from a
        /// background task.
        /// </summary>
        void BeginAutonomousAcquisitions(uint integrationTimeUsec, uint replicateCount, byte scantype, byte flags,
            Action<byte[]> autonomousPacketHandler);

        /// <summary>
        /// In the emulator this does nothing when no series runs, and it must be called before
        /// another BeginAutonomousAcquisitions, which otherwise throws InvalidOperationException.
        /// </summary>
        void EndAutonomousAcquisitions();

        /// <summary>
        /// In the emulator, DynamicLampControl makes the LampsOn flag override the stored lamp
        /// state for this scan only.
        /// </summary>
        Task<byte[]> AcquireScanAsync(CancellationToken token, UInt32 integrationTimeUsec, UInt32 replicateCount, byte scantype, CompositeCommandFlags flags);

        Task ResetBatteryManager(uint passkey);

        Task<uint> GetNominalIntegrationTimeAsync();
        Task SetNominalIntegrationTimeAsync(uint value, uint passkey);

        Task<uint[]> GetCalibrationInfoAsync();

        Task<TemperaturesRawCounts> GetTemperaturesAsync();
        Task<uint> GetSpectraCounterAsync();

        Task<string> GetFactorySerialNumberAsync();
        Task SetFactorySerialNumberAsync(string value, uint passkey);

        Task<string> GetFirmwarePartNumberAsync();
        Task<uint> GetFirmwareVersionAsync();

        Task<uint> GetW1Async();
        Task SetW1Async(uint wavelength, uint passkey);

        Task<uint> GetW2Async();
        Task SetW2Async(uint wavelength, uint passkey);

        Task<uint> GetLampVoltageAsync();
        Task SetLampVoltageAsync(uint value, uint passkey);

        Task<uint> GetIntegrationTimeAsync();
        Task SetIntegrationTimeAsync(uint value);

        Task<uint> GetReplicatesAsync();
        Task SetReplicatesAsync(uint value);

        Task<bool> GetLampStateAsync();
        Task SetLampStateAsync(bool state);

        Task<byte> GetDetectorGainAsync();
        Task SetDetectorGainAsync(byte value);

        Task<uint> GetPixelCountAsync();
        Task SetPixelCountAsync(uint value, uint passkey);

        Task<uint> GetManufacturingBuildDateAsync();
        Task SetManufacturingBuildDateAsync(uint value, uint passkey);

        Task<uint> GetCalibrationDateAsync();
        Task SetCalibrationDateAsync(uint value, uint passkey);

        /// <summary>
        /// The emulator increments the counter on every read as well as on every scan.
        /// </summary>
        Task<uint> GetLifeTimeScanCounterAsync();
        Task SetLifeTimeScanCounterAsync(uint value, uint passkey);

        Task<uint> GetSoftwareCompatibilityAsync();
        Task SetSoftwareCompatibilityAsync(uint value, uint passkey);

        /// <summary>
        /// The emulator returns 0 for an out-of-range index and ignores out-of-range writes instead
        /// of throwing.
        /// </summary>
        Task<uint> GetQualificationStatusAsync(uint index);
        Task SetQualificationStatusAsync(uint index, uint value, uint passkey);

        Task<uint> GetCompilerFlagsAsync();
        Task<uint> GetRuntimeDebugAsync();

        Task<uint> GetBatteryStateOfChargeAsync();
        Task<uint> GetBatteryCommandAsync();
        Task SetBatteryCommandAsync(uint batcmd, uint passkey);
        Task<uint> GetBatteryControlAsync();
        Task SetBatteryControlAsync(uint subcmd, uint passkey);

        Task SetLEDStateAsync(uint value);
        Task<uint> GetLEDStateAsync();

        Task SetSaturationThresholdAsync(uint value, uint passkey);
        Task<uint> GetSaturationThresholdAsync();

        Task SetAutonomousTimerIntervalAsync(uint value);
        Task<uint> GetAutonomousTimerIntervalAsync();

        /// <summary>
        /// The emulator's task always faults with an exception.
        /// </summary>
        Task PerformSoftwareReset();
        Task<Int64> GetPsocIDAsync();
        Task<uint> GetStandardWavelengthIdentifierAsync();
        Task SetStandardWavelengthIdentifierAsync(uint value, uint passkey);
        Task WriteNonVolatileMemoryBlockAsync(uint index, uint passkey, byte[] block);
        Task<byte[]> ReadNonVolatileMemoryBlockAsync(uint index);
        Task<uint[]> GetOperationInfoAsync();
        Task<uint[]> GetSystemInfoAsync();
        Task<uint> GetTimeStampAsync();
        Task SetTimeStampAsync(uint value, uint passkey);
        Task<uint> GetUsbToBleRolloverAsync();
        Task SetUsbToBleRolloverAsync(uint value, uint passkey);
        Task<LampDwells> GetLampDwellsAsync();
        Task SetLampDwellsAsync(LampDwells dwells, uint passkey);
        Task<uint> GetPropertyValueAsync(byte id);
        Task SetPropertyValueAsync(byte id, uint value);
        Task SetPropertyValueAsync(byte id, uint value, uint passkey);
    }
}
