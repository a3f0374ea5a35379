/*
 * Starts a background reader thread on construction that takes every packet from the transceiver:
 * scan-data packets go to the autonomous handler while one is set, and all other packets go into a
 * reply queue. Each request runs through Exchange, which sends the payload under one lock and then
 * takes queued replies until one starts with the same command byte or the time runs out. The
 * public getters and setters wrap Factory payloads, mostly through RequestAsync, and decode the
 * reply data with BitConverter as uint32 values, as UTF-8 text or as raw bytes. A timeout marks
 * the device silent until a later request is answered, which IsReady reports.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using NLog;
using ZALRONEX.Spectrometer.OnSiteW.Firmware;
using ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib;
using ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib.Converters;
using ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib.Enumerations;

namespace ZALRONEX.Spectrometer.OnSiteW
{
    /// <summary>
    /// The device driver: sends Factory command payloads one at a time and waits for the reply, which
    /// starts with the request's command byte followed by its data (uint32 values little-endian).
    /// Scans arrive as SCANDATA_PACKET plus the 288-byte packet, after the composite command's reply.
    /// </summary>
    public class MobileMicroNIR : IMobileMicroNIR
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// How long a request waits for its reply; a scan waits its integration time on top.
        /// </summary>
        public const int ReplyTimeoutMsec = 3000;

        private readonly IPacketTransceiver _transceiver;
        /// <summary>
        /// Serializes send-and-wait, so only one request at a time is taking replies from the
        /// queue. Monitor locks are reentrant, so AcquireScanAsync can hold this lock and still
        /// call Exchange, which takes it again.
        /// </summary>
        private readonly object _exchangeLock = new object();
        /// <summary>
        /// Filled only by the reader thread and emptied only by WaitForReply. It has no bound, so
        /// replies nobody waits for stay queued until a later wait drops them as non-matching.
        /// </summary>
        private readonly BlockingCollection<byte[]> _replies = new BlockingCollection<byte[]>();
        /// <summary>
        /// Non-null only while an autonomous series runs. The reader thread reads it once per
        /// packet, so setting or clearing it takes effect from the next packet on.
        /// </summary>
        private Action<byte[]> _autonomousPacketHandler;
        private bool _disposed;
        /// <summary>
        /// Set by WaitForReply on a timeout and cleared on a matched reply.
        /// </summary>
        private bool _silent;

        public MobileMicroNIR(IPacketTransceiver packetTransceiver)
        {
            _transceiver = packetTransceiver;
            // The thread is a background thread, so it does not keep the process alive. It runs
            // until Receive returns null or throws.
            new Thread(ReaderThread) { IsBackground = true, Name = "MobileMicroNIR reader" }.Start();
        }

        public void Dispose()
        {
            // Only the first call does anything. Clearing the handler first means any scan packets
            // that still arrive are queued instead of being handed out.
            if (!_disposed)
            {
                _disposed = true;
                _autonomousPacketHandler = null;
                _transceiver.Close();
            }
        }

        /// <summary>
        /// Ready while the link is open and the last request was answered.
        /// </summary>
        public Boolean IsReady { get { return !_disposed && !_silent && _transceiver.IsOpen; } }

        public async Task<bool> Ping()
        {
            try
            {
                // Only a timeout turns into false; any other exception from the exchange reaches
                // the caller.
                await RequestAsync(Factory.CreatePingCommand());
                return true;
            }
            catch (TimeoutException)
            {
                return false;
            }
        }

        public void BeginAutonomousAcquisitions(uint integrationTimeUsec, uint replicateCount, byte scantype, byte flags,
            Action<byte[]> autonomousPacketHandler)
        {
            if (autonomousPacketHandler == null)
            {
                throw new ArgumentNullException("autonomousPacketHandler");
            }

            // Only one series may run at a time; EndAutonomousAcquisitions clears the handler that
            // allows the next one.
            if (_autonomousPacketHandler != null)
            {
                throw new InvalidOperationException("acquisition in progress - forgot to call EndAutonomousAcquisitions?");
            }

            // The handler is set before the command is sent, so scan packets arriving right after
            // the command's reply already reach it.
            _autonomousPacketHandler = autonomousPacketHandler;
            try
            {
                // This waits synchronously on the caller's thread for the composite command's own
                // reply, for up to ReplyTimeoutMsec.
                Exchange(Factory.CreateCompositeCommand(integrationTimeUsec, replicateCount, scantype, flags));
            }
            catch
            {
                // The handler is reset on failure, so a retry is not refused by the in-progress
                // check above.
                _autonomousPacketHandler = null;
                throw;
            }
        }

        /// <summary>
        /// Always sends the abort, so Factory can use it to probe for a device.
        /// </summary>
        public void EndAutonomousAcquisitions()
        {
            // After this, late scan packets go into the reply queue, where a later wait for
            // another command byte drops them.
            _autonomousPacketHandler = null;
            Exchange(Factory.CreateAbortCommand());
        }

        public Task<byte[]> AcquireScanAsync(CancellationToken token, UInt32 integrationTimeUsec, UInt32 replicateCount, byte scantype, CompositeCommandFlags flags)
        {
            // The expected scan time in ms is integration time times replicates over 1000: for
            // example, 10000 µs × 50 gives 500000 / 1000 = 500 ms. The cap keeps ReplyTimeoutMsec
            // + scanMsec within int.
            int scanMsec = (int)Math.Min(int.MaxValue - ReplyTimeoutMsec, (long)integrationTimeUsec * replicateCount / 1000);

            return Task.Run(() =>
            {
                // The lock is held across both the composite command and the scan-data wait, so no
                // other request can send or take replies in between.
                lock (_exchangeLock)
                {
                    // If the token is canceled while the reply is awaited, TryTake throws
                    // OperationCanceledException. A token that is already canceled keeps Task.Run
                    // from starting, so nothing is sent.
                    Exchange(Factory.CreateCompositeCommand(integrationTimeUsec, replicateCount, scantype, (byte)flags), token);
                    // The wait covers the base timeout plus the scan time: 3000 + 500 = 3500 ms in
                    // the example above. The scan packet is found only when no autonomous handler
                    // is set, because otherwise the reader hands SCANDATA_PACKET packets to that
                    // handler instead of queuing them.
                    return WaitForReply(Command.SCANDATA_PACKET, ReplyTimeoutMsec + scanMsec, token);
                }
            }, token);
        }

        public Task ResetBatteryManager(uint passkey) { return RequestAsync(Factory.CreateResetBatteryManagerCommand(passkey)); }

        public Task<uint> GetNominalIntegrationTimeAsync() { return GetUIntAsync(Factory.CreateGetNominalIntegrationTimeCommand()); }
        public Task SetNominalIntegrationTimeAsync(uint value, uint passkey) { return RequestAsync(Factory.CreateSetNominalIntegrationTimeCommand(value, passkey)); }

        /// <summary>
        /// Nine values in the emulator's order: W1, W2, nominal integration time, build date,
        /// calibration date, lamp voltage, compatibility, saturation threshold, wavelength identifier.
        /// </summary>
        public Task<uint[]> GetCalibrationInfoAsync() { return GetUIntsAsync(Factory.CreateGetCalibrationInfoCommand(), SystemConstants.CalibrationInfoLength); }

        /// <summary>
        /// Three values: forward, board, detector.
        /// </summary>
        public async Task<TemperaturesRawCounts> GetTemperaturesAsync()
        {
            uint[] t = await GetUIntsAsync(Factory.CreateGetTemperatureCommand(), 3);
            return new TemperaturesRawCounts() { Forward = t[0], Board = t[1], Detector = t[2] };
        }

        public Task<uint> GetSpectraCounterAsync() { return GetUIntAsync(Factory.CreateGetSpectraCounterCommand()); }

        /// <summary>
        /// The whole reply after the command byte is decoded as UTF-8, and Trim strips only
        /// surrounding white space.
        /// </summary>
        public async Task<string> GetFactorySerialNumberAsync() { return Encoding.UTF8.GetString(await RequestAsync(Factory.CreateGetFactorySerialNumberCommand())).Trim(); }
        public Task SetFactorySerialNumberAsync(string value, uint passkey) { return RequestAsync(Factory.CreateSetFactorySerialNumberCommand(value, passkey)); }

        public async Task<string> GetFirmwarePartNumberAsync() { return Encoding.UTF8.GetString(await RequestAsync(Factory.CreateGetFirmwarePartNumberCommand())).Trim(); }
        public Task<uint> GetFirmwareVersionAsync() { return GetUIntAsync(Factory.CreateGetFirmwareVersionNumberCommand()); }

        public Task<uint> GetW1Async() { return GetUIntAsync(Factory.CreateGetWavelengthFirstPixelCommand()); }
        public Task SetW1Async(uint wavelength, uint passkey) { return RequestAsync(Factory.CreateSetWavelengthFirstPixelCommand(wavelength, passkey)); }

        public Task<uint> GetW2Async() { return GetUIntAsync(Factory.CreateGetWavelengthLastPixelCommand()); }
        public Task SetW2Async(uint wavelength, uint passkey) { return RequestAsync(Factory.CreateSetWavelengthLastPixelCommand(wavelength, passkey)); }

        public Task<uint> GetLampVoltageAsync() { return GetUIntAsync(Factory.CreateGetLampVoltageCommand()); }
        public Task SetLampVoltageAsync(uint value, uint passkey) { return RequestAsync(Factory.CreateSetLampVoltageCommand(value, passkey)); }

        public Task<uint> GetIntegrationTimeAsync() { return GetUIntAsync(Factory.CreateGetIntegrationTimeCommand()); }
        public Task SetIntegrationTimeAsync(uint value) { return RequestAsync(Factory.CreateSetIntegrationTimeCommand(value)); }

        public Task<uint> GetReplicatesAsync() { return GetUIntAsync(Factory.CreateGetReplicatesCommand()); }
        public Task SetReplicatesAsync(uint value) { return RequestAsync(Factory.CreateSetReplicatesCommand(value)); }

        /// <summary>
        /// Any non-zero value counts as lamp on.
        /// </summary>
        public async Task<bool> GetLampStateAsync() { return await GetUIntAsync(Factory.CreateGetLampCommand()) != 0; }
        public Task SetLampStateAsync(bool state) { return RequestAsync(Factory.CreateSetLampCommand((byte)(state ? 1 : 0))); }

        /// <summary>
        /// Only the low byte of the returned uint is kept.
        /// </summary>
        public async Task<byte> GetDetectorGainAsync() { return (byte)await GetUIntAsync(Factory.CreateGetDetectorGainCommand()); }
        public Task SetDetectorGainAsync(byte value) { return RequestAsync(Factory.CreateSetDetectorGainCommand(value)); }

        public Task<uint> GetPixelCountAsync() { return GetUIntAsync(Factory.CreateGetPixelCountCommand()); }
        public Task SetPixelCountAsync(uint value, uint passkey) { return RequestAsync(Factory.CreateSetPixelCountCommand(value, passkey)); }

        public Task<uint> GetManufacturingBuildDateAsync() { return GetUIntAsync(Factory.CreateGetManufacturingBuildDateCommand()); }
        public Task SetManufacturingBuildDateAsync(uint value, uint passkey) { return RequestAsync(Factory.CreateSetManufacturingBuildDateCommand(value, passkey)); }

        public Task<uint> GetCalibrationDateAsync() { return GetUIntAsync(Factory.CreateGetCalibrationDateCommand()); }
        public Task SetCalibrationDateAsync(uint value, uint passkey) { return RequestAsync(Factory.CreateSetCalibrationDateCommand(value, passkey)); }

        public Task<uint> GetLifeTimeScanCounterAsync() { return GetUIntAsync(Factory.CreateGetLifeTimeScanCounterCommand()); }
        public Task SetLifeTimeScanCounterAsync(uint value, uint passkey) { return RequestAsync(Factory.CreateSetLifetimeScanCounterCommand(value, passkey)); }

        public Task<uint> GetSoftwareCompatibilityAsync() { return GetUIntAsync(Factory.CreateGetSoftwareCompatibilityCommand()); }
        public Task SetSoftwareCompatibilityAsync(uint value, uint passkey) { return RequestAsync(Factory.CreateSetSoftwareCompatibilityCommand(value, passkey)); }

        /// <summary>
        /// Factory maps an index of 4 or more to slot 0, so such an index is answered here instead.
        /// </summary>
        public async Task<uint> GetQualificationStatusAsync(uint index)
        {
            if (index >= SystemConstants.QualificationStatusLength)
            {
                return 0;
            }
            return await GetUIntAsync(Factory.CreateGetQualificationStatusCommand(index));
        }

        public async Task SetQualificationStatusAsync(uint index, uint value, uint passkey)
        {
            // An out-of-range index does nothing and raises no error, unlike the memory-block
            // methods, which throw.
            if (index < SystemConstants.QualificationStatusLength)
            {
                await RequestAsync(Factory.CreateSetQualificationStatusCommand(index, value, passkey));
            }
        }

        public Task<uint> GetCompilerFlagsAsync() { return GetUIntAsync(Factory.CreateGetCompilerFlagsCommand()); }
        public Task<uint> GetRuntimeDebugAsync() { return GetUIntAsync(Factory.CreateRuntimeDebugCommand()); }

        public Task<uint> GetBatteryStateOfChargeAsync() { return GetUIntAsync(Factory.CreateGetBatteryStateOfChargeCommand()); }
        public Task<uint> GetBatteryCommandAsync() { return GetUIntAsync(Factory.CreateGetBatteryCommand()); }
        public Task SetBatteryCommandAsync(uint batcmd, uint passkey) { return RequestAsync(Factory.CreateSetBatteryCommand(batcmd, passkey)); }
        public Task<uint> GetBatteryControlAsync() { return GetUIntAsync(Factory.CreateGetBatteryControl()); }
        public Task SetBatteryControlAsync(uint subcmd, uint passkey) { return RequestAsync(Factory.CreateSetBatteryControl(subcmd, passkey)); }

        public Task SetLEDStateAsync(uint value) { return RequestAsync(Factory.CreateSetLedStateCommand(value)); }
        public Task<uint> GetLEDStateAsync() { return GetUIntAsync(Factory.CreateGetLedStateCommand()); }

        public Task SetSaturationThresholdAsync(uint value, uint passkey) { return RequestAsync(Factory.CreateSetSaturationThresholdCommand(value, passkey)); }
        public Task<uint> GetSaturationThresholdAsync() { return GetUIntAsync(Factory.CreateGetSaturationThresholdCommand()); }

        public Task SetAutonomousTimerIntervalAsync(uint value) { return RequestAsync(Factory.CreateSetAutonomousTimerIntervalCommand(value)); }
        public Task<uint> GetAutonomousTimerIntervalAsync() { return GetUIntAsync(Factory.CreateGetAutonomousTimerIntervalCommand()); }

        public Task PerformSoftwareReset() { return RequestAsync(Factory.CreatePerformSoftwareResetCommand()); }

        /// <summary>
        /// Eight bytes: the low uint32, then the high one.
        /// </summary>
        public async Task<Int64> GetPsocIDAsync() { return BitConverter.ToInt64(await RequestAsync(Factory.CreateGetPsocIDCommand()), 0); }

        public Task<uint> GetStandardWavelengthIdentifierAsync() { return GetUIntAsync(Factory.CreateGetStandardWavelengthIdentifierCommand()); }
        public Task SetStandardWavelengthIdentifierAsync(uint value, uint passkey) { return RequestAsync(Factory.CreateSetStandardWavelengthIdentifierCommand(value, passkey)); }

        public Task WriteNonVolatileMemoryBlockAsync(uint index, uint passkey, byte[] block)
        {
            // These checks throw at the call itself, before any task is created or anything is
            // sent.
            if (index >= SystemConstants.NonVolatileMemoryBlockCount)
                throw new ArgumentException("Invalid index.");
            if (block == null)
                throw new ArgumentNullException("block");
            if (block.Length != SystemConstants.NonVolatileMemoryBlockSize)
                throw new ArgumentException("Invalid block size.");

            return RequestAsync(Factory.CreateWriteNonVolatileMemoryBlockCommand((UInt16)index, block, passkey));
        }

        public Task<byte[]> ReadNonVolatileMemoryBlockAsync(uint index)
        {
            if (index >= SystemConstants.NonVolatileMemoryBlockCount)
                throw new ArgumentException("Invalid index.");

            return RequestAsync(Factory.CreateReadNonVolatileMemoryBlockCommand((UInt16)index));
        }

        public Task<uint[]> GetOperationInfoAsync() { return GetUIntsAsync(Factory.CreateGetOperationInfoCommand(), SystemConstants.OperationInfoLength); }
        public Task<uint[]> GetSystemInfoAsync() { return GetUIntsAsync(Factory.CreateGetSystemInfoCommand(), SystemConstants.SystemInfoLength); }

        public Task<uint> GetTimeStampAsync() { return GetUIntAsync(Factory.CreateGetTimeStampCommand()); }
        public Task SetTimeStampAsync(uint value, uint passkey) { return RequestAsync(Factory.CreateSetTimeStampCommand(value, passkey)); }

        public Task<uint> GetUsbToBleRolloverAsync() { return GetUIntAsync(Factory.CreateGetUSBtoBLERolloverCommand()); }
        public Task SetUsbToBleRolloverAsync(uint value, uint passkey) { return RequestAsync(Factory.CreateSetUSBtoBLERolloverCommand(value, passkey)); }

        /// <summary>
        /// The device holds both dwells in one uint, which LampDwellsConverter splits and joins.
        /// </summary>
        public async Task<LampDwells> GetLampDwellsAsync() { return LampDwellsConverter.FromMicroNIRFormat(await GetUIntAsync(Factory.CreateGetLampDelayCommand())); }
        public Task SetLampDwellsAsync(LampDwells dwells, uint passkey) { return RequestAsync(Factory.CreateSetLampDelayCommand(LampDwellsConverter.ToMicroNIRFormat(dwells), passkey)); }

        public Task<uint> GetPropertyValueAsync(byte id) { return GetUIntAsync(Factory.CreateGenericGetCommand(id)); }
        public Task SetPropertyValueAsync(byte id, uint value) { return RequestAsync(Factory.CreateGenericSetUintCommand(id, value)); }
        public Task SetPropertyValueAsync(byte id, uint value, uint passkey) { return RequestAsync(Factory.CreateGenericSetUintCommandWithPasskey(id, value, passkey)); }

        private async Task<uint> GetUIntAsync(byte[] command)
        {
            // Reads the first four bytes of the reply data; a shorter reply makes BitConverter
            // throw ArgumentException.
            return BitConverter.ToUInt32(await RequestAsync(command), 0);
        }

        private async Task<uint[]> GetUIntsAsync(byte[] command, uint count)
        {
            byte[] data = await RequestAsync(command);
            // Value i comes from bytes 4i to 4i+3: count 3 reads bytes 0 to 11. Extra bytes are
            // ignored, and too few make BitConverter throw.
            return Enumerable.Range(0, (int)count).Select(i => BitConverter.ToUInt32(data, i * 4)).ToArray();
        }

        /// <summary>
        /// Runs the exchange off the caller's thread and returns the reply data after the command byte.
        /// </summary>
        private Task<byte[]> RequestAsync(byte[] command)
        {
            // No token is passed, so these requests run until their reply arrives or they time
            // out.
            return Task.Run(() => Exchange(command));
        }

        private byte[] Exchange(byte[] command, CancellationToken token = default(CancellationToken))
        {
            // A second caller blocks here until the first has its reply or its timeout.
            lock (_exchangeLock)
            {
                _transceiver.Send(command);
                // The reply is matched by the payload's first byte, which is its command byte.
                return WaitForReply(command[0], ReplyTimeoutMsec, token);
            }
        }

        /// <summary>
        /// Replies that do not carry the expected command byte are late answers to earlier requests
        /// and are dropped.
        /// </summary>
        private byte[] WaitForReply(byte code, int msecTimeout, CancellationToken token)
        {
            Stopwatch watch = Stopwatch.StartNew();
            byte[] reply;
            do
            {
                // The remaining time is recomputed on each pass, so dropped replies do not stretch
                // the total wait: after 2800 ms of a 3000 ms wait, only 200 ms remain.
                int left = msecTimeout - (int)watch.ElapsedMilliseconds;
                if (left <= 0 || !_replies.TryTake(out reply, left, token))
                {
                    // IsReady stays false until some later request gets its matching reply.
                    // Cancellation leaves this flag unchanged.
                    _silent = true;
                    throw new TimeoutException(string.Format("No reply to command 0x{0:X2}.", code));
                }
            } while (reply[0] != code);

            _silent = false;

            // Drops the command byte and returns a new array holding only the data.
            return reply.Skip(1).ToArray();
        }

        /// <summary>
        /// Hands scan packets to the autonomous handler while a series runs; queues everything else.
        /// </summary>
        private void ReaderThread()
        {
            try
            {
                byte[] packet;
                while ((packet = _transceiver.Receive()) != null)
                {
                    // The handler is copied once, so clearing it between the check and the call
                    // cannot lead to a call on null.
                    Action<byte[]> handler = _autonomousPacketHandler;
                    if (packet[0] == Command.SCANDATA_PACKET && handler != null)
                    {
                        try
                        {
                            // The handler runs on the reader thread, so while it runs no other
                            // packet is read, replies included. A handler exception is only
                            // logged, so the reader keeps going.
                            handler(packet.Skip(1).ToArray());
                        }
                        catch (Exception ex)
                        {
                            logger.Error(ex, "autonomous packet handler failed");
                        }
                    }
                    else
                    {
                        // Scan packets are queued too when no handler is set; AcquireScanAsync
                        // depends on this.
                        _replies.Add(packet);
                    }
                }
            }
            catch (Exception ex)
            {
                // The transceiver's events go away while it shuts down.
                logger.Debug(ex, "reader stopped");
            }
        }
    }
}
