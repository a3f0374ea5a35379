/*
 * Emulates a mobile spectrometer in memory: getters and setters read and write private fields
 * after a one-millisecond delay, and scans return prepared packets from EmulatorData.
 * AcquireScanAsync produces one packet per call. BeginAutonomousAcquisitions starts a background
 * loop that pushes a packet to a caller-supplied handler about every two seconds, until
 * EndAutonomousAcquisitions or Dispose cancels it. Both paths write the same mode fields
 * (integration time, replicates, scan type, auto-zero and source) and advance the spectra and
 * lifetime counters. GetEmulationData then picks a packet from those fields and stamps the
 * counter, timing and battery values into it. The two paths share this state, so a single scan or
 * setter called while a series runs changes that series' later packets.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ZALRONEX.Spectrometer.OnSiteW;
using ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib;
using ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib.Converters;
using ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib.Enumerations;
using ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib.Testers;

namespace ZALRONEX.Spectrometer.OnSiteW.Emulator
{
    class MobileMicroNIREmulator : IMobileMicroNIR
    {
        /// <summary>
        /// Records which acquisition call last set the mode fields; GetEmulationData reads it only
        /// for the Unknown scan type, and it starts as UnknownSource, for which that method throws.
        /// </summary>
        enum AcquisitionRequestSources { UnknownSource, AcquireScanAsyncSource, BeginAutonomousScanSource };

        /// <summary>
        /// Longest serial number SetFactorySerialNumberAsync keeps; longer input is cut to its
        /// first 12 characters.
        /// </summary>
        private const int FactorySerialNumberLength = 12;

        /// <summary>
        /// Non-null only while an autonomous series runs; BeginAutonomousAcquisitions refuses to
        /// start while it is set, and EndAutonomousAcquisitions clears it so the loop stops
        /// delivering packets.
        /// </summary>
        private Action<byte[]> _autonomousPacketHandler;
        /// <summary>
        /// Created for each autonomous series; EndAutonomousAcquisitions cancels it, disposes it
        /// and sets it to null.
        /// </summary>
        private CancellationTokenSource _cancelTokenSource;

        private byte _scantype;
        /// <summary>
        /// _autozero turns on the zero/sample alternation in GetEmulationData; _dozero picks which
        /// half comes next and flips after each packet while _autozero is set.
        /// </summary>
        private bool _autozero;
        private bool _dozero;
        /// <summary>
        /// Lamp state resolved for the current single scan from its flags or from _lamps; only the
        /// Unknown scan type reads it.
        /// </summary>
        private bool _lampstate;

        private AcquisitionRequestSources source;    // used to determine different behavior based on API call

        /// <summary>
        /// Counts packets made by either acquisition path and is stamped into each one; _ltsc
        /// advances alongside it.
        /// </summary>
        private UInt32 _spectracounter = 0;
        /// <summary>
        /// Stored lamp state from SetLampStateAsync, used by AcquireScanAsync when
        /// DynamicLampControl is not set.
        /// </summary>
        private bool _lamps = false;
        private byte _gain = 0;
        private uint _led = 0;
        /// <summary>
        /// Indexed by the qualification status getter and setter, which both ignore out-of-range
        /// indexes.
        /// </summary>
        private UInt32[] _qualificationstatus = new UInt32[SystemConstants.QualificationStatusLength];

        /// <summary>
        /// Starting values returned until the matching setter runs; several also feed
        /// GetCalibrationInfoAsync, and _it and _rep are stamped into every packet.
        /// </summary>
        private uint _w1 = 0xDDB5B;
        private uint _w2 = 0x19ED33;
        private uint _lampv = 2500;
        private uint _nit = 10000;
        private uint _it = 9800;
        private uint _rep = 50;
        private uint _pixels = SystemConstants.NumberNativePixels;
        private string fsn = "M1-0000002";
        private uint _mbd = 0x7DF0113;
        private uint _mcd = 0x7E0060F;
        private uint _ltsc = 0x00000EB7;
        private uint _compatibility = 0x03C0FFEE;
        private uint _saturation = 0x00004000;
        private uint _timerinterval = 5000;
        private uint _swlid = 1;
        private uint _usbtoble = 10;
        private uint _lampDwell = 0xA000A;

        /// <summary>
        /// Leaves the emulator idle: no handler, every qualification entry zero, auto-zero off, and
        /// source still UnknownSource until the first acquisition call sets the mode.
        /// </summary>
        internal MobileMicroNIREmulator()
        {

            _autonomousPacketHandler = null;

            for (int i = 0; i < _qualificationstatus.Length; i++)
            {
                _qualificationstatus[i] = 0;
                _autozero = false;
            }
        }

        /// <summary>
        /// Stops any running autonomous series; with none running the call has no effect, so
        /// Dispose can be called more than once.
        /// </summary>
        public void Dispose()
        {
            EndAutonomousAcquisitions();
        }

        public Boolean IsReady { get { return true; } }

        public async Task<bool> Ping()
        {
            // The one-millisecond delay, repeated in each async member here, makes every call
            // finish after a real asynchronous wait instead of returning an already-completed
            // task.
            await Task.Delay(1);
            return true;
        }

        public void BeginAutonomousAcquisitions(UInt32 integrationTimeUsec, UInt32 replicateCount,
            byte scantype, byte flags, Action<byte[]> autonomousPacketHandler)
        {
            if (autonomousPacketHandler == null)
            {
                throw (new System.ArgumentNullException("autonomousPacketHandler"));
            }

            if (_autonomousPacketHandler != null)
            {
                throw (new System.InvalidOperationException("acquisition in progress - forgot to call EndAutonomousAcquisitions?"));
            }

            // The mode fields are written after the argument and state checks, so a call that
            // throws leaves the running series' settings alone.
            _it = integrationTimeUsec;
            _rep = replicateCount;
            _scantype = scantype;
            // Only the AutoZero bit of the byte flags is read here.
            _autozero = EnumTesters.IsAllCompositeCommandFlagSet(flags, CompositeCommandFlags.AutoZero);
            // Starting _dozero equal to _autozero makes an auto-zero series begin with a zero
            // packet and then alternate zero, sample, zero, sample.
            _dozero = _autozero;
            // Marks the series so an Unknown scan type yields the sample packet instead of one
            // chosen by lamp state.
            source = AcquisitionRequestSources.BeginAutonomousScanSource;

            _autonomousPacketHandler = autonomousPacketHandler;
            _cancelTokenSource = new CancellationTokenSource();
            try
            {
                var token = _cancelTokenSource.Token;
                // The loop runs on a thread-pool task that is not awaited, so this method returns
                // as soon as the task is queued.
                Task.Run(() =>
                {
                    while (!token.IsCancellationRequested)
                    {
                        // Twenty 100 ms waits give about two seconds between packets, while
                        // cancellation ends the wait within about 100 ms.
                        for (var i = 0; i < 20; i++)
                        {
                            if (token.IsCancellationRequested)
                                break;

                            // A cancellation during this wait makes Wait throw, which also ends
                            // the loop.
                            Task.Delay(100, token).Wait();
                        }

                        // Copying the handler to a local before the null check means a concurrent
                        // EndAutonomousAcquisitions cannot null it between the check and the call.
                        var handler = _autonomousPacketHandler;
                        if (!token.IsCancellationRequested && handler != null)
                        {
                            // Counters advance before the packet is built, so the packet carries
                            // the new spectra count.
                            IncrementCounters();
                            var packet = GetEmulationData();
                            handler(packet);
                        }
                    }

                }, token);
            }
            catch (Exception exception)
            {
                // Only exceptions raised while queuing the task reach this handler, which writes
                // the message to standard error instead of rethrowing.
                Console.Error.WriteLine(exception.Message);
            }
        }

        /// <summary>
        /// Clears the handler first so the loop, which checks both handler and token, stops
        /// delivering at once; nulling the token source afterwards lets a new series start and
        /// makes a repeated call a no-op.
        /// </summary>
        public void EndAutonomousAcquisitions()
        {
            if (_autonomousPacketHandler != null)
                _autonomousPacketHandler = null;

            if (_cancelTokenSource != null)
            {
                _cancelTokenSource.Cancel();
                _cancelTokenSource.Dispose();
                _cancelTokenSource = null;
            }
        }

        /* scans */
        public async Task<byte[]> AcquireScanAsync(CancellationToken token, UInt32 integrationTimeUsec, UInt32 replicateCount, byte scantype, CompositeCommandFlags flags)
        {
            // Counters advance even when the token is already cancelled, because this runs before
            // the task is started.
            IncrementCounters();
            _it = integrationTimeUsec;
            _rep = replicateCount;
            _scantype = scantype;
            // Resetting _dozero means a single scan with AutoZero set always gets the sample
            // packet: GetEmulationData sees false, returns the sugar packet and flips _dozero, and
            // the next call resets it again.
            _dozero = false;
            _autozero = flags.HasFlag(CompositeCommandFlags.AutoZero);
            // With DynamicLampControl, the LampsOn flag decides the lamp for this scan only;
            // otherwise the stored SetLampStateAsync value applies.
            if (flags.HasFlag(CompositeCommandFlags.DynamicLampControl))
            {
                _lampstate = flags.HasFlag(CompositeCommandFlags.LampsOn);
            }
            else
            {
                _lampstate = _lamps;
            }
            source = AcquisitionRequestSources.AcquireScanAsyncSource;

            // The token goes only to StartNew, so an already-cancelled token makes the await throw
            // OperationCanceledException, while a later cancellation does not stop
            // GetEmulationData.
            return await Task.Factory.StartNew(() =>
            {
                return GetEmulationData();
            }, token);
        }

        public async Task ResetBatteryManager(uint passkey)
        {
            await Task.Delay(1);
        }

        /* ao_calibration */
        public async Task<uint[]> GetCalibrationInfoAsync()
        {
            await Task.Delay(1);
            // Callers read this fixed order: W1, W2, nominal integration time, manufacturing build
            // date, calibration date, lamp voltage, software compatibility, saturation threshold,
            // wavelength identifier. CalibrationInfoLength must be at least 9 for these writes,
            // and any later entries stay 0.
            uint[] calinfo = new uint[SystemConstants.CalibrationInfoLength];
            int i = 0;
            calinfo[i++] = _w1;
            calinfo[i++] = _w2;
            calinfo[i++] = _nit;
            calinfo[i++] = _mbd;
            calinfo[i++] = _mcd;
            calinfo[i++] = _lampv;
            calinfo[i++] = _compatibility;
            calinfo[i++] = _saturation;
            calinfo[i++] = _swlid;
            return calinfo;
        }

        /* ao_error */
        public async Task<TemperaturesRawCounts> GetTemperaturesAsync()
        {
            // Fixed raw counts; nothing in the emulator changes them.
            TemperaturesRawCounts t = new TemperaturesRawCounts();
            t.Forward = 0x180;
            t.Board = 0x18b;
            t.Detector = 0;
            await Task.Delay(1);
            return t;
        }

        public async Task<uint> GetSpectraCounterAsync()
        {
            await Task.Delay(1);
            return _spectracounter;
        }

        public async Task<string> GetFactorySerialNumberAsync()
        {
            await Task.Delay(1);
            return fsn;
        }

        /* ao_firmwareinfo */
        public async Task<string> GetFirmwarePartNumberAsync()
        {
            await Task.Delay(1);
            return "1234567890123456";
        }

        public async Task<uint> GetFirmwareVersionAsync()
        {
            await Task.Delay(1);
            return 0x0109;
        }

        /* ao_parameter */
        public async Task<uint> GetW1Async()
        {
            await Task.Delay(1);
            return _w1;
        }

        /// <summary>
        /// W1 is the first GetCalibrationInfoAsync entry, so a new value shows there too.
        /// </summary>
        public async Task SetW1Async(uint wavelength, uint passkey)
        {
            await Task.Delay(1);
            _w1 = wavelength;
        }

        public async Task<uint> GetW2Async()
        {
            await Task.Delay(1);
            return _w2;
        }

        public async Task SetW2Async(uint wavelength, uint passkey)
        {
            await Task.Delay(1);
            _w2 = wavelength;
        }

        public async Task<uint> GetLampVoltageAsync()
        {
            await Task.Delay(1);
            return _lampv;
        }

        public async Task SetLampVoltageAsync(uint value, uint passkey)
        {
            await Task.Delay(1);
            _lampv = value;
        }

        public async Task SetNominalIntegrationTimeAsync(uint value, uint passkey)
        {
            await Task.Delay(1);
            _nit = value;
        }

        public async Task<uint> GetNominalIntegrationTimeAsync()
        {
            await Task.Delay(1);
            return _nit;
        }

        /// <summary>
        /// _it is also set by each acquisition call and stamped into every packet, so a value set
        /// here during an autonomous series appears in that series' later packets.
        /// </summary>
        public async Task SetIntegrationTimeAsync(uint value)
        {
            await Task.Delay(1);
            _it = value;
        }

        public async Task<uint> GetIntegrationTimeAsync()
        {
            await Task.Delay(1);
            return _it;
        }

        public async Task<uint> GetReplicatesAsync()
        {
            await Task.Delay(1);
            return _rep;
        }

        public async Task SetReplicatesAsync(uint value)
        {
            await Task.Delay(1);
            _rep = value;
        }

        public async Task<bool> GetLampStateAsync()
        {
            await Task.Delay(1);
            return _lamps;
        }

        public async Task SetLampStateAsync(bool state)
        {
            await Task.Delay(1);
            _lamps = state;
        }

        public async Task<byte> GetDetectorGainAsync()
        {
            await Task.Delay(1);
            return _gain;
        }

        public async Task SetDetectorGainAsync(byte value)
        {
            await Task.Delay(1);
            _gain = value;
        }

        public async Task SetPixelCountAsync(uint value, uint passkey)
        {
            await Task.Delay(1);
            _pixels = value;
        }

        public async Task<uint> GetPixelCountAsync()
        {
            await Task.Delay(1);
            return _pixels;
        }

        public async Task SetFactorySerialNumberAsync(string value, uint passkey)
        {
            await Task.Delay(1);
            // A null value throws on Length, which faults the returned task; a 15-character value
            // keeps its first 12 characters.
            if (value.Length > FactorySerialNumberLength)
            {
                fsn = value.Substring(0, FactorySerialNumberLength);
            }
            else
            {
                fsn = value;
            }
        }

        public async Task SetManufacturingBuildDateAsync(uint value, uint passkey)
        {
            await Task.Delay(1);
            _mbd = value;
        }

        public async Task<uint> GetManufacturingBuildDateAsync()
        {
            await Task.Delay(1);
            return _mbd;
        }

        public async Task SetCalibrationDateAsync(uint value, uint passkey)
        {
            await Task.Delay(1);
            _mcd = value;
        }

        public async Task<uint> GetCalibrationDateAsync()
        {
            await Task.Delay(1);
            return _mcd;
        }

        public async Task SetLifeTimeScanCounterAsync(uint value, uint passkey)
        {
            await Task.Delay(1);
            _ltsc = value;
        }

        public async Task<uint> GetLifeTimeScanCounterAsync()
        {
            await Task.Delay(1);
            // Pre-increment: each read advances the counter, so from 0x00000EB7 the first read
            // returns 0x00000EB8, and each scan adds one more through IncrementCounters.
            return ++_ltsc;
        }

        public async Task SetSoftwareCompatibilityAsync(uint value, uint passkey)
        {
            await Task.Delay(1);
            _compatibility = value;
        }

        public async Task<uint> GetSoftwareCompatibilityAsync()
        {
            await Task.Delay(1);
            return _compatibility;
        }

        public async Task<uint> GetQualificationStatusAsync(uint index)
        {
            await Task.Delay(1);
            // The uint index is compared with the length, so any value beyond the array returns 0
            // instead of throwing.
            if (index >= (uint)_qualificationstatus.Length)
            {
                return 0;
            }
            return _qualificationstatus[index];
        }

        public async Task SetQualificationStatusAsync(uint index, uint value, uint passkey)
        {
            await Task.Delay(1);
            // Out-of-range writes are dropped without an error.
            if (index >= (uint)_qualificationstatus.Length)
            {
                return;
            }
            _qualificationstatus[index] = value;
        }

        public async Task<uint> GetCompilerFlagsAsync()
        {
            await Task.Delay(1);
            return 0;
        }

        public async Task<uint> GetRuntimeDebugAsync()
        {
            await Task.Delay(1);
            return 0;
        }

        public async Task<uint> GetBatteryStateOfChargeAsync()
        {
            await Task.Delay(1);
            return 0x2A;    // 42
        }

        public async Task<uint> GetBatteryCommandAsync()
        {
            await Task.Delay(1);
            return 0;
        }

        public async Task SetBatteryCommandAsync(uint batcmd, uint passkey)
        {
            await Task.Delay(1);
        }

        public async Task<uint> GetBatteryControlAsync()
        {
            await Task.Delay(1);
            return 0;
        }

        public async Task SetBatteryControlAsync(uint subcmd, uint passkey)
        {
            await Task.Delay(1);
        }

        public async Task SetLEDStateAsync(uint value)
        {
            await Task.Delay(1);
            _led = value;
        }

        public async Task<uint> GetLEDStateAsync()
        {
            await Task.Delay(1);
            return _led;
        }

        public async Task SetSaturationThresholdAsync(uint value, uint passkey)
        {
            await Task.Delay(1);
            _saturation = value;
        }

        public async Task<uint> GetSaturationThresholdAsync()
        {
            await Task.Delay(1);
            return _saturation;
        }

        public async Task SetAutonomousTimerIntervalAsync(uint value)
        {
            await Task.Delay(1);
            _timerinterval = value;
        }

        public async Task<uint> GetAutonomousTimerIntervalAsync()
        {
            await Task.Delay(1);
            return _timerinterval;
        }

        /* ao_software */
        public async Task PerformSoftwareReset()
        {
            await Task.Delay(1);
            // After the delay the task always faults with an Exception whose message is the method
            // name, so awaiting callers see it thrown.
            throw (new Exception("PerformSoftwareReset"));
        }

        public async Task<long> GetPsocIDAsync()
        {
            await Task.Delay(1);
            // The constant needs more than 32 bits, which the long return type holds.
            return 0x1234567890;
        }

        public async Task<uint> GetStandardWavelengthIdentifierAsync()
        {
            await Task.Delay(1);
            return _swlid;
        }

        public async Task SetStandardWavelengthIdentifierAsync(uint value, uint passkey)
        {
            await Task.Delay(1);
            _swlid = value;
        }

        public async Task<uint> GetUsbToBleRolloverAsync()
        {
            await Task.Delay(1);
            return _usbtoble;
        }

        public async Task SetUsbToBleRolloverAsync(uint value, uint passkey)
        {
            await Task.Delay(1);
            _usbtoble = value;
        }

        public async Task<LampDwells> GetLampDwellsAsync()
        {
            await Task.Delay(1);
            // The dwells are kept in the packed device format and unpacked on each read, so a set
            // followed by a get round-trips through LampDwellsConverter.
            return LampDwellsConverter.FromMicroNIRFormat(_lampDwell);
        }

        public async Task SetLampDwellsAsync(LampDwells dwells, uint passkey)
        {
            await Task.Delay(1);
            _lampDwell = LampDwellsConverter.ToMicroNIRFormat(dwells);
        }

        public async Task WriteNonVolatileMemoryBlockAsync(uint index, uint passkey, byte[] block)
        {
            // These checks run inside the async method, so bad arguments fault the returned task
            // instead of throwing at the call site.
            if (index >= SystemConstants.NonVolatileMemoryBlockCount)
                throw new ArgumentException("Invalid index.");
            if (block == null)
                throw new ArgumentNullException("block");
            if (block.Length != SystemConstants.NonVolatileMemoryBlockSize)
                throw new ArgumentException("Invalid block size.");

            await Task.Delay(1);
        }

        public async Task<byte[]> ReadNonVolatileMemoryBlockAsync(uint index)
        {
            if (index >= SystemConstants.NonVolatileMemoryBlockCount)
                throw new ArgumentException("Invalid index.");

            await Task.Delay(1);
            // Every valid index reads back as 256 bytes of 0xFF.
            return Enumerable.Range(0, 256).Select(x => (byte)255).ToArray();
        }

        public async Task<UInt32[]> GetOperationInfoAsync()
        {
            await Task.Delay(1);
            // OperationInfoLength must be at least 8 for these writes; any later entries stay 0.
            uint[] opinfo = new uint[SystemConstants.OperationInfoLength];
            int i = 0;
            opinfo[i++] = 0x18b; // MCU
            opinfo[i++] = 0;     // Analog 1
            opinfo[i++] = 0xf3c; // Battery
            opinfo[i++] = 0;     // Reserved 0
            opinfo[i++] = 0;     // Reserved 1
            opinfo[i++] = 0;     // Reserved 2
            opinfo[i++] = 0;     // Reserved 3
            opinfo[i++] = 0;     // Reserved 4

            return opinfo;
        }

        public async Task<UInt32[]> GetSystemInfoAsync()
        {
            await Task.Delay(1);
            // Every entry written is zero, so the whole array is zero; SystemInfoLength must be at
            // least 8.
            uint[] opinfo = new uint[SystemConstants.SystemInfoLength];
            int i = 0;
            opinfo[i++] = 0;     // System Status(Legacy use)
            opinfo[i++] = 0;     // Reserved0
            opinfo[i++] = 0;     // Reserved1
            opinfo[i++] = 0;     // Reserved2
            opinfo[i++] = 0;     // Reserved3
            opinfo[i++] = 0;     // Reserved4
            opinfo[i++] = 0;     // Reserved5
            opinfo[i++] = 0;     // Reserved6

            return opinfo;
        }

        public async Task<UInt32> GetTimeStampAsync()
        {
            await Task.Delay(1);
            return 0;
        }

        public async Task SetTimeStampAsync(UInt32 value, UInt32 passkey)
        {
            await Task.Delay(1);
        }

        public async Task<UInt32> GetPropertyValueAsync(byte id)
        {
            await Task.Delay(1);
            return 0;
        }

        public async Task SetPropertyValueAsync(byte id, UInt32 value)
        {
            await Task.Delay(1);
        }

        public async Task SetPropertyValueAsync(byte id, UInt32 value, UInt32 passkey)
        {
            await Task.Delay(1);
        }

        private void IncrementCounters()
        {
            // Both counters move together once per packet; as uint they wrap to 0 past their
            // maximum in the default unchecked context.
            _spectracounter += 1;
            _ltsc += 1;
        }

        /// <summary>
        /// Picks a base packet from the scan type, lets auto-zero replace it, then stamps counters
        /// and settings. Example: an autonomous series with AutoZero and scan type Sample gives the
        /// zero packet first and the sugar packet second, whatever the Sample choice.
        /// </summary>
        private byte[] GetEmulationData()
        {
            byte[] packet;
            ScanType type = ScanTypeConverter.FromByte(_scantype);

            if (type == ScanType.Zero)
            {
                packet = EmulatorData.GetZeroPacket();
            }
            else if (type == ScanType.Reference)
            {
                packet = EmulatorData.GetReferencePacket();
            }
            else if (type == ScanType.Sample)
            {
                packet = EmulatorData.GetSugarPacket();
            }
            else if (type == ScanType.Unknown)
            {
                // A single scan of Unknown type takes the reference or zero packet by lamp state
                // and rewrites the packet's scan type byte to Unknown.
                if (source == AcquisitionRequestSources.AcquireScanAsyncSource)
                {
                    if (_lampstate)
                    {
                        packet = EmulatorData.GetReferencePacket();
                        packet = EmulatorData.InjectScanType(packet, ScanTypeConverter.ToByte(ScanType.Unknown));
                    }
                    else
                    {
                        packet = EmulatorData.GetZeroPacket();
                        packet = EmulatorData.InjectScanType(packet, ScanTypeConverter.ToByte(ScanType.Unknown));
                    }
                }
                else if (source == AcquisitionRequestSources.BeginAutonomousScanSource)
                {
                    packet = EmulatorData.GetSugarPacket();
                    packet = EmulatorData.InjectScanType(packet, ScanTypeConverter.ToByte(ScanType.Unknown));
                }
                else if (source == AcquisitionRequestSources.UnknownSource)
                {
                    // Reached only when no acquisition call has run since construction.
                    throw new Exception("AcquisitionRequestSources.UnknownSource");
                }
                else
                {
                    throw new Exception("Undefined condition");
                }
            }
            else
            {
                // Any ScanType not named above gets the sugar sample packet.
                packet = EmulatorData.GetSugarPacket();
            }
            // Auto-zero replaces the packet chosen above with a fresh zero or sugar packet, so an
            // Unknown scan type injected above is not carried over; _dozero then flips for the
            // next packet.
            if (_autozero)
            {
                if (_dozero)
                {
                    packet = EmulatorData.GetZeroPacket();
                }
                else
                {
                    packet = EmulatorData.GetSugarPacket();
                }
                _dozero = !_dozero;
            }

            // Stamping comes last so every path, including the auto-zero replacement, carries the
            // current counter, integration time and replicate count.
            packet = EmulatorData.InjectSpectraCounter(packet, _spectracounter);
            packet = EmulatorData.InjectIntegrationTime(packet, _it);
            packet = EmulatorData.InjectReplicates(packet, _rep);
            byte batstat = 0;
            // Battery status and level are the same for every packet.
            ushort batlevel = 0x102;
            packet = EmulatorData.InjectBatteryState(packet, batstat, batlevel);
            return packet;
        }
    }
}
