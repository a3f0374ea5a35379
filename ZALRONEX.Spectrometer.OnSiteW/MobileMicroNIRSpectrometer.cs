/*
 * Wraps a device interface, built from a packet transceiver, into a spectrometer object that sets
 * up the instrument, runs acquisitions and re-publishes spectra as events. InitializeAsync must
 * succeed before acquisition or the protected qualification accessors are used. It reads
 * calibration and identity data, configures the device and builds a NativeDataContainer whose
 * events this class subscribes to. AcquireAsync stores the requested mode, derives a scan type and
 * command flags from it, and picks an on-demand, timer, autonomous or one-shot path. Received
 * bytes become SpectraData assigned to the container, and container events are re-raised with
 * serial number, saturation and validity added, possibly on another thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib;
using ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib.Converters;
using ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib.Enumerations;

namespace ZALRONEX.Spectrometer.OnSiteW
{
    /// <summary>
    /// Owns unir and releases it in Dispose. The serial number and firmware version are cached
    /// after their first read.
    /// </summary>
    public class MobileMicroNIRSpectrometer : IDisposable
    {
        /// <summary>
        /// Device interface created in the constructor. Every device call goes through it, and
        /// Dispose sets it to null, after which IsReady reports false.
        /// </summary>
        protected IMobileMicroNIR unir = null;

        //
        // Fucntion Registers: FUNCTION_QUALIFY_INFO_ADDR = UInt32 address 18, length 4.
        //
        public const uint QualificationStatusCount = 4;

        /// <summary>
        /// Cache for GetFactorySerialNumberAsync. InitializeAsync also fills it, and both event
        /// wrappers attach it to the events they raise.
        /// </summary>
        private string FactorySerialNumber = null;

        /// <summary>
        /// Cache for GetFirmwareVersionNumberAsync. InitializeAsync stores its firmware string in
        /// CalibrationInformation instead, so this stays null until GetFirmwareVersionNumberAsync
        /// or IsFirmwareAboveMinimum runs.
        /// </summary>
        private string FirmwareVersionNumber = null;

        //
        // @NOTE
        //
        // Do not rely on IDisposable.Dispose() being called; this is hard. 
        // If deallocation of resoures is neeeded, implement the finalizer.
        //
        public MobileMicroNIRSpectrometer(IPacketTransceiver packetTransceiver)
        {
            // Starts uninitialized, in diffuse reflectance and stopped; acquisition refuses to run
            // until InitializeAsync has succeeded.
            IsInitialized               = false;

            this.OpticalMode            = OpticalModes.DiffuseReflectance;

            this.AcquisitionMode        = AcquisitionModes.Stop;

            this.unir = Factory.CreateMicroNIR(packetTransceiver);
            // OneShotTimeout and TransportType are set only when the device interface exists and
            // reports ready; otherwise OneShotTimeout stays 0.
            if (this.unir != null && this.unir.IsReady)
            {
                this.OneShotTimeout     = 10000;  // 10 seconds

                // A null transceiver is reported as the emulator transport.
                this.TransportType = (packetTransceiver == null) ? TransportType.Emulator : packetTransceiver.TransportType;
            }
        }

        /// <summary>
        /// Stops autonomous acquisitions if the device is still ready, then disposes and clears
        /// unir. A second call finds unir null and does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing && (this.unir != null))
            {
                if (this.unir.IsReady)
                {
                    this.unir.EndAutonomousAcquisitions();
                }

                this.unir.Dispose();
                this.unir = null;
            }
        }

        public void Dispose()
        {
            // Dispose of unmanaged resources.
            this.Dispose(true);
        }

        /// <summary>
        /// False once disposed or when the device interface could not be created.
        /// </summary>
        public bool IsReady
        {
            get
            {
                return (this.unir == null) ? false : this.unir.IsReady;
            }
        }

        /// <summary>
        /// Becomes true only at the end of a successful InitializeAsync, and is cleared again at
        /// the start of the next call.
        /// </summary>
        public bool IsInitialized { get; protected set; }

        /// <summary>
        /// IntegrationTime and Replicates are passed unchanged to every acquisition command and
        /// feed the on-demand timeout calculation.
        /// </summary>
        public uint IntegrationTime {get;set;}
        public uint Replicates {get;set;}
        /// <summary>
        /// Milliseconds to wait for the first one-shot spectrum; the constructor sets it to 10000
        /// only when the device is ready.
        /// </summary>
        public uint OneShotTimeout { get; set; }


        public TransportType TransportType { get; set; }


        /// <summary>
        /// Returns the cached serial number when present, otherwise reads it from the device and
        /// caches it. A null result from the device leaves the cache null, so the next call asks
        /// again.
        /// </summary>
        public async Task<string> GetFactorySerialNumberAsync()
        {
            if (this.FactorySerialNumber != null)
            {
                return this.FactorySerialNumber;
            }

            this.FactorySerialNumber = await this.unir.GetFactorySerialNumberAsync();

            return this.FactorySerialNumber;
        }
        /// <summary>
        /// Same caching as the serial number, with the raw firmware value turned into a string by
        /// FirmwareVersionConverter. Unlike in InitializeAsync, the string is not trimmed.
        /// </summary>
        public async Task<string> GetFirmwareVersionNumberAsync()
        {
            if (this.FirmwareVersionNumber != null)
            {
                return this.FirmwareVersionNumber;
            }

            this.FirmwareVersionNumber = FirmwareVersionConverter.ToString(await this.unir.GetFirmwareVersionAsync());

            return this.FirmwareVersionNumber;

        }
        /// <summary>
        /// Fetches the firmware version if it is not yet cached, then returns true whenever
        /// CompareFirmwareVersions.Compare(minVersion, current) yields zero or more; what the sign
        /// means is set by that comparer.
        /// </summary>
        public async Task<bool> IsFirmwareAboveMinimum(string minVersion)
        {
            if (this.FirmwareVersionNumber == null)
            {
                await GetFirmwareVersionNumberAsync();
            }

            return Firmware.CompareFirmwareVersions.Compare(minVersion, FirmwareVersionNumber) >= 0;
        }


        /// <summary>
        /// Created by InitializeAsync and null until then; the acquisition handlers assign incoming
        /// spectra into it.
        /// </summary>
        public NativeDataContainer SpectrometerData { get; protected set; }

        /// <summary>
        /// Built from the device calibration info in InitializeAsync; its state is kept in step
        /// with the container through OnSpectrometerDataCalibrationStateChanged.
        /// </summary>
        public CalibrationInfo CalibrationInformation { get; protected set; }

        /// <summary>
        /// Read from the device during InitializeAsync, overwriting any earlier value, and written
        /// back to the device before every timer-mode acquisition.
        /// </summary>
        public uint AutonomousTimerInterval { get; set; }

        /// <summary>
        /// In Transmission mode IsModeLampsON always returns false, so the LampsOn flag is never
        /// set whatever the acquisition mode.
        /// </summary>
        public OpticalModes OpticalMode { get; set; }


        //
        // @NOTE
        //
        // Client doesn't need to deal with mode, but async methods that directly depends on it need it.
        //
        //  getSpectrum()        --> depends on mode
        //  BeginAcquisition()   --> depends on mode
        //
        protected AcquisitionModes AcquisitionMode { get; set; }

        /// <summary>
        /// Numeric values are fixed explicitly. GetScanTypeFromAcquisitionMode maps each member to
        /// a scan type, and AcquisitionModeProperties classifies each one for AcquireAsync.
        /// </summary>
        public enum AcquisitionModes
        {
            ZeroAutonomous = 0,
            ReferenceAutonomous = 1,
            SampleAutonomous = 2,
            SampleAutoZero = 3,
            Stop = 4,
            ZeroOneShot = 5,
            ReferenceOneShot = 6,
            SampleOneShot = 7,
            ZeroOnDemand = 8,
            ReferenceOnDemand = 9,
            SampleOnDemand = 10,
            SampleAutoZeroOnDemand = 11,
            FreeAgentOnDemand = 12,
            FreeAgentOnDemandLampsOFF = 13,
            FreeAgentAutonomous = 14,
            SampleTimer = 15,
            ZeroOnDemandLampsOff = 16,
            ZeroOneShotLampsOff = 17,
            FreeAgentOnDemandStaticLamps = 18,
            ZeroOnDemandStaticLamps = 19,
            ReferenceOnDemandStaticLamps = 20,
            SampleOnDemandStaticLamps = 21,
            SampleAutonomousStaticLamps = 22,
        }
        public enum OpticalModes
        {
            DiffuseReflectance = 0,
            Transmission,
        }
        /// <summary>
        /// SetLampStateAsync sends true to the device only for On; Off turns the lamps off.
        /// </summary>
        public enum LampStates
        {
            On = 0,
            Off = 1, // 0b00000000000000000000000000000001,
        }

        /// <summary>
        /// Allows index 0 to 3 only, below QualificationStatusCount, and requires a successful
        /// InitializeAsync before reading one qualification word.
        /// </summary>
        protected async Task<uint> GetQualificationInformationAsync(uint index)
        {
            if (index >= QualificationStatusCount)
            {
                throw new ArgumentOutOfRangeException("index");
            }

            if (!this.IsInitialized)
            {
                throw new Exception($"{nameof(this.InitializeAsync)} must be called first.");
            }

            return await this.unir.GetQualificationStatusAsync(index);
        }
        /// <summary>
        /// Same checks as the getter; the caller's passkey is passed through unchanged with the
        /// write.
        /// </summary>
        protected async Task SetQualificationInformationAsync(uint index, uint value, uint passkey)
        {
            if (index >= QualificationStatusCount)
            {
                throw new ArgumentOutOfRangeException("index");
            }

            if (!this.IsInitialized)
            {
                throw new Exception($"{nameof(this.InitializeAsync)} must be called first.");
            }

            await this.unir.SetQualificationStatusAsync(index, value, passkey);
        }

        /// <summary>
        /// Before writing, rejects an index at or above NonVolatileMemoryBlockCount, a null block
        /// and any block whose length is not exactly NonVolatileMemoryBlockSize. Unlike the
        /// qualification accessors, it does not require initialization.
        /// </summary>
        public async Task WriteNonVolatileMemoryBlockAsync(uint index, uint passkey, byte[] block)
        {
            if (index >= SystemConstants.NonVolatileMemoryBlockCount)
            {
                throw new ArgumentException("Invalid index.");
            }

            if (block == null)
            {
                throw new ArgumentNullException("block");
            }

            if (block.Length != SystemConstants.NonVolatileMemoryBlockSize)
            {
                throw new ArgumentException("Invalid block size.");
            }

            await this.unir.WriteNonVolatileMemoryBlockAsync(index, passkey, block);
        }

        /// <summary>
        /// Only the index is checked, and the array comes straight from the device.
        /// RetrieveCalibrationRecordAsync reads blocks through unir directly rather than through
        /// this method.
        /// </summary>
        public async Task<byte[]> ReadNonVolatileMemoryBlockAsync(uint index)
        {
            if (index >= SystemConstants.NonVolatileMemoryBlockCount)
            {
                throw new ArgumentException("Invalid index.");
            }

            return await unir.ReadNonVolatileMemoryBlockAsync(index);
        }

        //
        // @WARNING - ASYC handler.
        //
        // The handler is invoked from a separate thread context. The user needs to syncronize its own local
        // storage if it wants to act on an event received in its own thread context.
        //
        public event EventHandler<ComponentScanEventArgs> ComponentScanChanged;

        /// <summary>
        /// Raises the event and returns e.Accept as the handlers left it, so a subscriber can
        /// change the result. With no subscribers, the value is whatever ComponentScanEventArgs
        /// held when it was created.
        /// </summary>
        protected virtual bool OnComponentScanChanged(ComponentScanEventArgs e)
        {
            this.ComponentScanChanged?.Invoke(this, e);
            return (e.Accept);
        }
        public bool IsComponentScanChangedSubscribed()
        {
            return (this.ComponentScanChanged != null);
        }


        // @WARNING - Same ASYC handler warning as above applies here...
        public event EventHandler<AbsorbanceSpectraEventArgs> AbsorbanceSpectraChanged;

        protected virtual void OnAbsorbanceSpectraChanged(AbsorbanceSpectraEventArgs e)
        {
            AbsorbanceSpectraChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Stores the mode first, because the mode predicates and the scan type and flag helpers
        /// all read it. Stop is handled before the initialization check, so stopping does not
        /// require InitializeAsync.
        /// </summary>
        public async Task AcquireAsync(AcquisitionModes mode)
        {
            this.AcquisitionMode = mode;

            if (this.AcquisitionMode == AcquisitionModes.Stop)
            {
                this.unir.EndAutonomousAcquisitions();
                return;
            }

            if (!this.IsInitialized)
            {
                throw new Exception($"{nameof(this.InitializeAsync)} must be called first.");
            }

            CancellationTokenSource oneshotcts = null;

            // Used on the continuous and on-demand paths: each received byte array is parsed into
            // SpectraData and assigned to the container, possibly on a device thread.
            Action<byte[]> handler = (bytes) =>
            {
                var data = new SpectraData(bytes);

                this.SpectrometerData.Assign(data);
            };

            // One-shot variant that also cancels oneshotcts after the first assignment, which ends
            // the polling loop below.
            Action<byte[]> oneshothandler = (bytes) =>
            {
                var data = new SpectraData(bytes);

                this.SpectrometerData.Assign(data);


                oneshotcts?.Cancel();
            };


            //
            // Determine CompositeCommand scantype and flags.
            //
            var autozero = IsAutoZeroMode();
            // GetScanTypeFromAcquisitionMode throws for a value outside the enum, after
            // AcquisitionMode has already been stored.
            var flags = GetFlagsForAcquisition();
            var scantype = GetScanTypeFromAcquisitionMode();

            // Checked before the on-demand branch, so this mode runs as an autonomous acquisition
            // even though its name says on demand.
            if (this.AcquisitionMode == AcquisitionModes.SampleAutoZeroOnDemand)
            {

                this.unir.BeginAutonomousAcquisitions(this.IntegrationTime, this.Replicates, scantype, flags, handler);

                return;
            }

            if (IsOnDemandAcquisitionMode())
            {
                // The timeout comes from integration time and replicates. If it expires, the
                // cancellation is swallowed and the method returns with no new data assigned.
                int msecTimeout = this.CalculateAcquisitionTimeoutInMillisecods();
                using (var cts = new CancellationTokenSource(msecTimeout))
                {
                    try
                    {
                        IsModeLampsON();

                        byte[] bytes = await this.unir.AcquireScanAsync(cts.Token, this.IntegrationTime, this.Replicates, scantype, (CompositeCommandFlags)flags);

                        // A null result is ignored, leaving the container unchanged.
                        if (bytes != null) handler(bytes);
                    }
                    catch (OperationCanceledException)
                    {
                    }
                }

                return;
            }


            if (this.IsAutonomousTimerMode())
            {
                // In timer mode the interval must reach the device before autonomous acquisitions
                // start.
                await this.unir.SetAutonomousTimerIntervalAsync(this.AutonomousTimerInterval);

                this.unir.BeginAutonomousAcquisitions(this.IntegrationTime, this.Replicates, scantype, flags, handler);

                return;
            }


            if (this.IsAutonomous())
            {
                this.unir.BeginAutonomousAcquisitions(this.IntegrationTime, this.Replicates, scantype, flags, handler);

                return ;
            }


            // Last branch: a mode that none of the predicates select reaches the end without any
            // device call.
            if (IsOneShot())
            {
                // The source cancels either when oneshothandler runs or when OneShotTimeout
                // milliseconds pass; the return does not tell the caller which one happened.
                using (oneshotcts = new CancellationTokenSource(((int)(this.OneShotTimeout))))
                {
                    try
                    {
                        this.unir.BeginAutonomousAcquisitions(this.IntegrationTime, this.Replicates, scantype, flags, oneshothandler);

                        // Polls every 10 ms rather than awaiting the token.
                        while(!oneshotcts.IsCancellationRequested)
                        {
                            await Task.Delay(10);
                        }
                    }
                    catch (OperationCanceledException)
                    {
                    }
                    finally
                    {
                        // Autonomous acquisitions are stopped whether data arrived, the timeout
                        // elapsed or the start call threw.
                        this.unir.EndAutonomousAcquisitions();
                    }
                }

                return;
            }
        }

        //
        // @REMEMBER - Don't be sloppy; don't just catch exceptions thrown within the image that might have been
        // thrown anywhere.
        //
        public async Task InitializeAsync(string calibration)
        {
            // Cleared first, so a failure at any step leaves the object uninitialized and
            // acquisition refuses to run.
            this.IsInitialized = false;


            //
            // 1. First thing first - Determine if the spectromater is calibrated, before continuing...
            //
            var info = await this.unir.GetCalibrationInfoAsync();

            // Assigned before the check, so CalibrationInformation is set even when the instrument
            // reports not calibrated and initialization fails.
            this.CalibrationInformation = new CalibrationInfo(info);

            if (this.CalibrationInformation.CalibrationState == CalibrationStates.NotCalibrated)
            {
                throw new Exception("Instrument is not calibrated.");
            }


            //
            // 2. Inform instrument timestamp
            //
            // @NOTE
            //
            // Firmware timestamp formatting seems to be MSB!
            //
            //  23       16 | 15        8 | 7         0
            //    DAY    |     MONTH     |    YEARLOW   |
            //
            // If we left shift instead we will get a flipped day and yearlow! YUCK!
            //
            var utc = DateConverter.ToMicroNIRFormat(DateTime.Now);
            // The timestamp is written together with a fixed passkey argument.
            await this.unir.SetTimeStampAsync(utc, 1384389879u);


            //
            // 3. Get Factory serial number (NIRS####)
            //
            this.FactorySerialNumber = await this.unir.GetFactorySerialNumberAsync();


            //
            // 4. Ensure LEDs are off.
            //
            uint LedMask = 0x08000000;
            // The mask goes through the same device call that SetLEDColorAsync uses.
            await this.unir.SetLEDStateAsync(LedMask);


            //
            // 5. Get factory serial number and update calibration record...
            //
            this.CalibrationInformation.SerialNumber = this.FactorySerialNumber;


            //
            // 6. Get firmware version.
            //
            string firmwareVersion = FirmwareVersionConverter.ToString(await this.unir.GetFirmwareVersionAsync());
            // Trimmed here only; GetFirmwareVersionNumberAsync caches the untrimmed string
            // separately.
            this.CalibrationInformation.FirmwareVersion = firmwareVersion.Trim();


            //
            // 7. Set Detector gain. Refuse if we fail...
            //
            this.AutonomousTimerInterval = await this.unir.GetAutonomousTimerIntervalAsync();

            // Gain is always set to Low here, whatever it was before.
            await this.unir.SetDetectorGainAsync(DetectorGainConverter.ToByte(DetectorGains.Low));


            //
            // 8. Get standard (spec) wavelength array - needs to be per-spectrometer set. 
            //
            uint swid = await this.unir.GetStandardWavelengthIdentifierAsync();


            //
            // All set - Create an empty SpectraContainer...
            //
            this.SpectrometerData = new NativeDataContainer();
            // A new container is built on each call. This handler is attached before
            // AssignCalibrationRecord, so any calibration state change raised during assignment
            // already reaches CalibrationInformation.
            this.SpectrometerData.CalibrationStateChanged += this.OnSpectrometerDataCalibrationStateChanged;

            //
            // Intialize the native and standard wavelength arrays.
            //
            this.SpectrometerData.NativeWavelengthList = WavelengthGenerator.NativeWavelengthList(this.CalibrationInformation.W1, this.CalibrationInformation.W2);
            // Native wavelengths come from the calibration W1 and W2 values, standard wavelengths
            // from the device identifier read above.
            this.SpectrometerData.StandardWavelengthList = WavelengthGenerator.StandardWavelengthList(swid);

            //
            // Update the SpectraContainer with the calibration record, if it has been specifeid...
            //
            if (string.IsNullOrEmpty(calibration))
            {
                // With no calibration string supplied, the record is read from device memory. A
                // failed read yields an empty string, which is passed on as is.
                calibration = await this.RetrieveCalibrationRecordAsync();
            }

            this.SpectrometerData.AssignCalibrationRecord(this.CalibrationInformation.SerialNumber, calibration, this.CalibrationInformation.NominalIntegrationTime);

            // Scan and absorbance handlers are attached only after the record has been assigned.
            this.SpectrometerData.ComponentScanChanged += this.OnSpectrometerDataComponentScanChanged;
            this.SpectrometerData.AbsorbanceSpectraChanged += this.OnSpectrometerDataAbsorbanceSpectraChanged;


            //
            // Done, all set to for acquisition...
            //
            this.IsInitialized = true;
        }

        //
        // @NOTE
        //
        // Image level API independent method - external applications may also use it and create its
        // own processing agent using the calibration record. This means that the NullReferenceException
        // must be caught as it may happen here, since we are not using the NativeDataContainer' Assign 
        // APIs.
        //
        // See Assign() method.
        //
        public async Task<string> RetrieveCalibrationRecordAsync()
        {
            // Starts empty and stays empty if any step throws, so an empty string is the only sign
            // of failure.
            string b64 = "";

            try
            {
                //
                // Get serial number of spectrometer.
                // 
                string serialnumber = await this.unir.GetFactorySerialNumberAsync();  // e.g., NIRS1234567890
                // Reads 17 consecutive memory blocks with ids 1 through 17, where idx 0 maps to
                // block 1.
                const int NumberOfBlocks = 17;
                const int BlockNumberStart = 1;
                var blocks = new List<List<byte>>();

                for (var idx = 0; idx < NumberOfBlocks; idx++)
                {
                    uint blockId = (uint)(BlockNumberStart + idx);
                    byte[] fragment = await this.unir.ReadNonVolatileMemoryBlockAsync(blockId);

                    blocks.Add(fragment.ToList<byte>());
                }

                //
                // @NOTE - There are multiple ways a record may fail to decode...
                //
                var record = MicroNIRCalibrationRecords.Converter.FromLegacyTBNBlock(MemoryBlockConverters.CombineFragments(blocks), serialnumber);  

                // The string from record.Create() is what InitializeAsync passes to
                // AssignCalibrationRecord.
                b64 = record.Create();
            }
            catch
            {
                // An empty string indicates that the record could not be created.
            }

            return (b64);
        }

        /// <summary>
        /// Mirrors the container's calibration state into CalibrationInformation, and throws if the
        /// handler fires while CalibrationInformation is null.
        /// </summary>
        private void OnSpectrometerDataCalibrationStateChanged(object sender, CalibrationStateEventArgs e)
        {
            if (this.CalibrationInformation != null)
            {
                this.CalibrationInformation.CalibrationState = e.CalibrationState;
                return;
            }

            throw new Exception($"{nameof(CalibrationInformation)} is NULL in {nameof(OnSpectrometerDataCalibrationStateChanged)}.");
        }

        /// <summary>
        /// Passes the value straight to the device LED call, the same call InitializeAsync makes
        /// with its LED mask.
        /// </summary>
        public async Task SetLEDColorAsync(uint color)
        {
            await this.unir.SetLEDStateAsync(color);
        }

        /// <summary>
        /// Lamp state serialization functions...
        /// </summary>
        /// <param name="state"></param>
        /// <returns></returns>
        public async Task SetLampStateAsync(LampStates state)
        {
            await this.unir.SetLampStateAsync(state == LampStates.On);
        }

        //
        // Not indexable byte address using function code FUNCTION_QUALIFY_INFO_ADDR = 0x12;
        //
        // Returns 4x UInt32 as List<Uint32>
        //
        public async Task<List<uint>> GetQualificationInfoAsync()
        {
            // Reads indices 0 through 3 in order, one device call each. Unlike
            // GetQualificationInformationAsync, it does not check IsInitialized.
            var oqpq = new List<uint>();

            var boundary = QualificationStatusCount;
            var iter = 0;

            while (iter < boundary)
            {
                oqpq.Add(await this.unir.GetQualificationStatusAsync((uint)iter));

                iter++;
            }

            return oqpq;
        }

        //
        // Set OQPQ - Check boundary...
        //
        public async Task SetQualificationInfoAsync(List<uint> oqpq, uint passkey)
        {
            if (oqpq == null)
            {
                throw new ArgumentNullException("oqpq");
            }

            if (oqpq.Count == 0)
            {
                throw new ArgumentException("Insufficient number of 'oqpq' elements.");
            }

            // Reads the current values first so only changed entries are written. For example, if
            // the device holds {1, 2, 3, 4} and oqpq is {1, 9}, count is 2 and only index 1 is
            // written, with 9. Elements beyond the fourth are ignored.
            List<uint> values = await this.GetQualificationInfoAsync();

            int count = Math.Min(values.Count, oqpq.Count);

            for (int i = 0; i < count; i++)
            {
                if (oqpq[i] != values[i])
                {
                    await this.unir.SetQualificationStatusAsync((uint)i, oqpq[i], passkey);
                }
            }
        }

        //
        // Returns a new instance every time - Serialization...
        //
        public async Task<OperationalInformation> GetOperationInformationAsync()
        {
            // Each call queries the device again; nothing is cached.
            return new OperationalInformation(await this.unir.GetOperationInfoAsync());
        }

        //
        // Returns a new instance every time - Serialization...
        //
        public async Task<SystemInformation> GetSystemInformationAsync()
        {
            return new SystemInformation(await this.unir.GetSystemInfoAsync());
        }

        /// <summary>
        /// Wraps the container's basic event with the cached serial number and a validity flag,
        /// then raises AbsorbanceSpectraChanged on the same thread.
        /// </summary>
        private void OnSpectrometerDataAbsorbanceSpectraChanged(object sender, AbsorbanceSpectraBasicEventArgs e)
        {
            var valid = this.IsAbsorbanceValid(e);
            var sn = this.FactorySerialNumber;

            var eargs = new AbsorbanceSpectraEventArgs(e, sn, valid);

            this.OnAbsorbanceSpectraChanged(eargs);

            return;
        }

        //
        // @NOTE
        //
        // Call this functioin IsAsorbanceValid() because that is what it calls, but it may please the compiler
        // to call it IsSpectrumValid() as the function has not cared to tell what a spectrum is...a vewctor
        // of vectors or something.
        //

        private bool IsAbsorbanceValid(AbsorbanceSpectraBasicEventArgs e)
        {
            //
            // Can't be valid if it's null...
            //
            if (e == null)
            {
                return false;
            }

            //
            // An absorbance array must have at least one sample.
            //
            if (e.Absorbance == null || e.Absorbance.Count == 0)
            {
                return false;
            }

            //
            // A wavelength array must have at least one sample.
            //
            if (e.Wavelengths == null || e.Wavelengths.Count == 0)
            {
                return false;
            }

            //
            // The Absorbance and Wavelength array counts must match.
            //
            if (e.Absorbance.Count != e.Wavelengths.Count)
            {
                return false;
            }

            //
            // If there are nans in the absorbancem array
            //
            if (e.Absorbance.Any(x => double.IsNaN(x) || double.IsInfinity(x)))
            {
                return false;
            }

            // Reached only when both arrays are non-empty and equal in length and every absorbance
            // is finite. For example, {0.2, 0.3} against two wavelengths passes, while {0.2,
            // Infinity} does not.
            return true;
        }

        //
        // @NOTE
        //
        // Basic event data and sender must directly translate into image level augmented
        // intent. The sender must be a valid MicroNIRSpectromater. The basic event date
        // MUST not be NULL - .NET will denote a NULL pointer event initialization as an
        // empty event arg instance - so it's kind of the same thing, it's just that the
        // Event Args instance must be that of a ComponentScanEventArgs and not that of
        // a ComponentScanBasicEventArgs.
        //
        private void OnSpectrometerDataComponentScanChanged(object sender, ComponentScanBasicEventArgs e)
        {
            // Saturation is judged on the raw pixel counts of the component scan.
            var saturated = this.IsSaturated(e.ComponentSpectraData.PixelRawCounts);
            var sn = this.FactorySerialNumber;

            var eargs = new ComponentScanEventArgs(e, sn, saturated);

            this.OnComponentScanChanged(eargs);

            // Copies the subscribers' decision back to the basic event args, so the code that
            // raised the basic event can see it.
            e.Accept = eargs.Accept; 

            return;
        }

        /// <summary>
        /// Compares the largest raw count with the calibration saturation threshold, inclusively:
        /// with a threshold of 16383, a maximum of 16383 counts as saturated. An empty list makes
        /// Max throw.
        /// </summary>
        private bool IsSaturated(List<uint> rawcounts)
        {
            uint rawcountsmax = rawcounts.Max();

            if (this.CalibrationInformation == null)
            {
                //
                // Should never happen - perhaps an assert...fall back to the 14 bit default.
                //
                return (rawcountsmax >= 16383);
            }
            else
            {
                return (rawcountsmax >= CalibrationInformation.SaturationThreshold);  // Highest known value...
            }
        }

        /// <summary>
        /// Each predicate builds a fresh AcquisitionModeProperties from the current
        /// AcquisitionMode, so it reflects whatever mode AcquireAsync stored last.
        /// </summary>
        private bool IsAutonomous()
        {
            return new AcquisitionModeProperties(this.AcquisitionMode).IsAutonomous();
        }
        private bool IsOneShot()
        {
            return new AcquisitionModeProperties(this.AcquisitionMode).IsOneShot();
        }
        private bool IsOnDemandAcquisitionMode()
        {
            return new AcquisitionModeProperties(this.AcquisitionMode).IsOnDemandAcquisitionMode();
        }

        /// <summary>
        /// Builds the composite command flags from the current acquisition and optical modes.
        /// One-shot modes also get AutonomousMode, since AcquireAsync runs them through
        /// BeginAutonomousAcquisitions. LampsOn is set only when IsModeLampsON is true and is
        /// otherwise left clear.
        /// </summary>
        private byte GetFlagsForAcquisition()
        {
            CompositeCommandFlags flags = CompositeCommandFlags.None;

            if (this.IsModeDynamicLampControl())
            {
                flags |= CompositeCommandFlags.DynamicLampControl;
            }

            if (this.IsModeLampsON())
            {
                flags |= CompositeCommandFlags.LampsOn;
            }
            else
            {
                flags &= ~CompositeCommandFlags.LampsOn;
            }

            if (this.IsAutonomous())
            {
                flags |= CompositeCommandFlags.AutonomousMode;
            }

            if (this.IsAutoZeroMode())
            {
                flags |= CompositeCommandFlags.AutoZero;
            }

            if (this.IsAutonomousTimerMode())
            {
                flags |= CompositeCommandFlags.AutonomousTimer;
            }

            if (this.IsOneShot())
            {
                flags |= CompositeCommandFlags.AutonomousMode;
            }

            // Narrowed to a byte for the device calls; the on-demand path casts it back to
            // CompositeCommandFlags.
            return ((byte)flags);
        }

        private bool IsModeDynamicLampControl()
        {
            return new AcquisitionModeProperties(this.AcquisitionMode).IsDynamicLampControlMode();
        }
        /// <summary>
        /// Transmission overrides the mode and always reports lamps off.
        /// </summary>
        private bool IsModeLampsON()
        {
            if (this.OpticalMode == OpticalModes.Transmission)
            {
                return (false);
            }

            return new AcquisitionModeProperties(this.AcquisitionMode).IsModeLampsON();
        }

        private bool IsAutonomousTimerMode()
        {
            return new AcquisitionModeProperties(this.AcquisitionMode).IsAutonomousTimerMode();
        }
        private bool IsAutoZeroMode()
        {
            return new AcquisitionModeProperties(this.AcquisitionMode).IsAutoZeroMode();
        }

        /// <summary>
        /// Maps each mode to a Zero, Reference, Sample or Unknown scan type, with Stop and the
        /// free-agent modes mapping to Unknown. Any value not listed throws.
        /// </summary>
        private byte GetScanTypeFromAcquisitionMode()
        {
            ScanType scantype = ScanType.Unknown;

            switch (this.AcquisitionMode)
            {
                case AcquisitionModes.Stop:
                    scantype = ScanType.Unknown;
                    break;


                case AcquisitionModes.ZeroAutonomous:
                    scantype = ScanType.Zero; break;

                case AcquisitionModes.ReferenceAutonomous:
                    scantype = ScanType.Reference; break;

                case AcquisitionModes.SampleAutonomous:
                    scantype = ScanType.Sample; break;

                case AcquisitionModes.SampleOneShot:
                    scantype = ScanType.Sample; break;

                case AcquisitionModes.ReferenceOneShot:
                    scantype = ScanType.Reference; break;

                case AcquisitionModes.ZeroOneShot:
                    scantype = ScanType.Zero; break;

                case AcquisitionModes.ZeroOnDemand:
                    scantype = ScanType.Zero; break;

                case AcquisitionModes.ZeroOnDemandLampsOff:
                    scantype = ScanType.Zero; break;

                case AcquisitionModes.ZeroOneShotLampsOff:
                    scantype = ScanType.Zero; break;

                case AcquisitionModes.ReferenceOnDemand:
                    scantype = ScanType.Reference; break;

                case AcquisitionModes.SampleOnDemand:
                    scantype = ScanType.Sample; break;

                case AcquisitionModes.SampleAutoZero:
                    scantype = ScanType.Sample; break;

                case AcquisitionModes.SampleAutoZeroOnDemand:
                    scantype = ScanType.Sample; break;

                case AcquisitionModes.FreeAgentOnDemand:
                    scantype = ScanType.Unknown; break;

                case AcquisitionModes.FreeAgentOnDemandLampsOFF:
                    scantype = ScanType.Unknown; break;

                case AcquisitionModes.FreeAgentAutonomous:
                    scantype = ScanType.Unknown; break;

                case AcquisitionModes.SampleTimer:
                    scantype = ScanType.Sample; break;

                case AcquisitionModes.FreeAgentOnDemandStaticLamps:
                    scantype = ScanType.Unknown; break;

                case AcquisitionModes.ZeroOnDemandStaticLamps:
                    scantype = ScanType.Zero; break;

                case AcquisitionModes.ReferenceOnDemandStaticLamps:
                    scantype = ScanType.Reference; break;

                case AcquisitionModes.SampleOnDemandStaticLamps:
                    scantype = ScanType.Sample; break;

                case AcquisitionModes.SampleAutonomousStaticLamps:
                    scantype = ScanType.Sample; break;

                default:
                    throw new Exception("Illegal Acquisition Mode");
            }

            // Returned in the byte form that the device calls take.
            return (ScanTypeConverter.ToByte(scantype));

        }

        /// <summary>
        /// Null returns false rather than throwing; the reference and sample checks below behave
        /// the same way.
        /// </summary>
        private bool IsZeroData(SpectraData sd)
        {
            if (sd == null)
            {
                return (false);
            }

            return (sd.ScanType == ScanType.Zero);
        }
        private bool IsReferenceData(SpectraData sd)
        {
            if (sd == null)
            {
                return (false);
            }

            return (sd.ScanType == ScanType.Reference);
        }
        private bool IsSampleData(SpectraData sd)
        {
            if (sd == null)
            {
                return (false);
            }
            return (sd.ScanType == ScanType.Sample);
        }

        /// <summary>
        /// Adds ten percent to integration time times replicates plus one, divides by 1000 and adds
        /// a fixed 5000 ms. For example, IntegrationTime 10000 and Replicates 9 give 10000 × 10 ×
        /// 110 / 100 / 1000 = 110, so the timeout is 5110 ms. The ulong cast makes the
        /// multiplications 64-bit.
        /// </summary>
        private int CalculateAcquisitionTimeoutInMillisecods()
        {
            //
            // (IntegrationTime * (Replicates + 1) * 110) / 100 / 1000 + 5000, result expressed in mSec.
            //
            return ((int)((ulong)this.IntegrationTime * (this.Replicates + 1) * 110 / 100 / 1000 + 5000));
        }
    }
}
