/*
 * Unit tests for the spectrometer SDK. Most run a MobileMicroNIRSpectrometer built with a null
 * transceiver, which the tests use as an emulator, with fixed integration time and replicates.
 * They drive acquisitions through AcquireAsync and check results through events, SpectrometerData
 * and the device interface. Other tests cover calibration-record encoding and value converters
 * without a device. The last test runs the packet framing through a loopback transceiver that
 * feeds each sent frame back into its own receive queue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using ZALRONEX.Spectrometer.OnSiteW;
using ZALRONEX.Spectrometer.OnSiteW.Firmware;
using ZALRONEX.Spectrometer.OnSiteW.MicroNIRCalibrationRecords;
using ZALRONEX.Spectrometer.OnSiteW.MicroNIRCalibrationRecords.V1;
using ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib;
using ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib.Converters;
using ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib.Enumerations;
using ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib.Testers;
using Modes = ZALRONEX.Spectrometer.OnSiteW.MobileMicroNIRSpectrometer.AcquisitionModes;

public class SdkTests
{
    // The spectrometer on the emulator (null transceiver), with its device at hand.
    class Spectrometer : MobileMicroNIRSpectrometer
    {
        /// <summary>
        /// Passing null makes the base class run on the emulator; every test starts from these
        /// acquisition settings unless it overrides them in an object initializer.
        /// </summary>
        public Spectrometer() : base(null) { IntegrationTime = 10000; Replicates = 50; }
        /// <summary>
        /// Exposes the protected unir field so tests can call device-level methods the spectrometer
        /// class does not wrap.
        /// </summary>
        public IMobileMicroNIR Device => unir;
    }

    // Sends each encoded frame straight back into the receive path.
    class Loopback : PacketTransceiverBase
    {
        public override bool IsOpen => true;
        /// <summary>
        /// Bypasses Send's encoding, so a hand-altered frame can be injected into the receive path
        /// exactly as given.
        /// </summary>
        public void SendRaw(byte[] frame) => SendPacket(frame);
        protected override void SendPacket(byte[] encodedPacket)
        {
            // The lock guards the shared raw-frame list that the receive side reads, and the event
            // wakes the waiting receiver only after the frame is in the list.
            lock (_rawPackets) _rawPackets.Add(encodedPacket);
            _rawPacketQueuedEvent.Set();
        }
    }

    /// <summary>
    /// Builds 128 rows of seven values that are all zero except the last, which is the gain; the
    /// calibration tests use gain 0 for TBNN and 2 for TBND.
    /// </summary>
    static List<List<double>> Rows(double gain) => Enumerable.Range(0, 128).Select(_ => new List<double> { 0, 0, 0, 0, 0, 0, gain }).ToList();

    // --- Spectrometer on the emulator ---

    [Fact]
    public async Task EmulatorScansGiveAbsorbanceAndDeviceInfo()
    {
        using var s = new Spectrometer();
        var spectra = new List<AbsorbanceSpectraEventArgs>();
        s.AbsorbanceSpectraChanged += (o, e) => spectra.Add(e);
        await s.InitializeAsync(null);

        // Zero and reference must exist before a sample can be turned into absorbance, so they are
        // acquired first; the free-agent scan comes last and must not raise another absorbance
        // event.
        foreach (var mode in new[] { Modes.ZeroOnDemand, Modes.ReferenceOnDemand, Modes.SampleOnDemand, Modes.FreeAgentOnDemand })
            await s.AcquireAsync(mode);
        // After four acquisitions only the sample yields an absorbance spectrum, so exactly one
        // event is expected.
        var a = Assert.Single(spectra);
        Assert.True(a.IsValid);
        Assert.Equal(125, a.Absorbance.Count);
        Assert.Equal("M1-0000002", a.FactorySerialNumber);
        var d = s.SpectrometerData;
        // Absorbance at pixel 0 is -log10((S - Z) / (R - Z)) from the raw counts of sample, zero
        // and reference, compared to two decimal places.
        Assert.Equal(-Math.Log10((d.Sample.PixelRawCounts[0] - (double)d.Zero.PixelRawCounts[0]) / (d.Reference.PixelRawCounts[0] - (double)d.Zero.PixelRawCounts[0])), a.Absorbance[0], 2);
        Assert.NotNull(d.FreeAgentScan);

        await s.AcquireAsync(Modes.SampleOneShot);
        // A one-shot sample reuses the stored zero and reference and raises a second spectrum.
        Assert.Equal(2, spectra.Count);

        // No record in the emulator's erased memory: basic calibration from the device values.
        Assert.Equal(CalibrationStates.Basic, s.CalibrationInformation.CalibrationState);
        Assert.Equal("0.1.9", s.CalibrationInformation.FirmwareVersion);
        Assert.True(await s.IsFirmwareAboveMinimum("0.1.0"));
        Assert.Equal(24.6875, (await s.GetOperationInformationAsync()).McuTemperature);
        Assert.Equal(new DateTime(2000, 1, 1), (await s.GetSystemInformationAsync()).TimeStamp);
        Assert.Equal(24.0, new Temperatures(await s.Device.GetTemperaturesAsync()).Forward);
        await s.SetLampStateAsync(MobileMicroNIRSpectrometer.LampStates.On);
        await s.SetLEDColorAsync(0x00FF00);
        Assert.True(await s.Device.GetLampStateAsync());
        Assert.Equal(0x00FF00u, await s.Device.GetLEDStateAsync());
    }

    [Fact]
    public async Task ZeroAutonomousAcquires()
    {
        using var s = new Spectrometer();
        await s.InitializeAsync(null);
        // RunContinuationsAsynchronously keeps the awaiting test off the thread that raises the
        // event. TrySetResult tolerates the repeated events of autonomous mode.
        var scan = new TaskCompletionSource<ScanType>(TaskCreationOptions.RunContinuationsAsynchronously);
        s.ComponentScanChanged += (o, e) => scan.TrySetResult(e.ComponentSpectraData.ScanType);
        await s.AcquireAsync(Modes.ZeroAutonomous);
        // The timeout makes a missing autonomous scan fail the test rather than hang it.
        Assert.Equal(ScanType.Zero, await scan.Task.WaitAsync(TimeSpan.FromSeconds(10)));
        // Autonomous mode keeps acquiring until Stop, so it is ended before the spectrometer is
        // disposed.
        await s.AcquireAsync(Modes.Stop);
    }

    [Fact]
    public async Task LargeIntegrationTimeTimesReplicatesDoesNotThrow()
    {
        // 100000 × 200 gives 20,000,000, the large product of integration time and replicates that
        // this test is about.
        using var s = new Spectrometer { IntegrationTime = 100000, Replicates = 200 };
        await s.InitializeAsync(null);
        await s.AcquireAsync(Modes.SampleOnDemand);
        // The replicate count requested must come back unchanged on the sample scan.
        Assert.Equal(200u, s.SpectrometerData.Sample.Replicates);
    }

    [Fact]
    public async Task UncalibratedDeviceRefusesInitialization()
    {
        using var s = new Spectrometer();
        // After SetW1Async(0, 0) on the device, initialization is expected to throw and leave the
        // spectrometer uninitialized.
        await s.Device.SetW1Async(0, 0);
        await Assert.ThrowsAsync<Exception>(() => s.InitializeAsync(null));
        Assert.False(s.IsInitialized);
    }

    // --- Calibration record ---

    [Fact]
    public void LegacyBlockToRecordRoundTrip()
    {
        // Gives values from -300 to 399 that repeat every 700 entries, so each value fits a short
        // and neighbouring sections differ.
        Func<int, double> v = i => i % 700 - 300;
        var block = new byte[MemoryBlockConverters.LegacyBlockSize];
        // 1920 little-endian shorts fill the block: 896 for TBNN (128 × 7), 896 for TBND and 128
        // for the wavelengths.
        for (int i = 0; i < 1920; i++) BitConverter.GetBytes((short)v(i)).CopyTo(block, 2 * i);
        // The block is split into fragments and joined again before conversion, so the test also
        // checks that fragmentation is lossless.
        var combined = MemoryBlockConverters.CombineFragments(MemoryBlockConverters.PerformFragmentation(block));

        var decoded = new CalibrationRecord();
        decoded.Decode(Converter.FromLegacyTBNBlock(combined, "M1-0000002").Create());

        Assert.False(decoded.Simulation);
        Assert.Equal("M1-0000002", decoded.SerialNumber);
        // The rows flattened in order must give back the first 896 values, with the same layout
        // for TBND and the wavelength list after it.
        Assert.Equal(Enumerable.Range(0, 896).Select(v), decoded.TBNN.SelectMany(r => r));
        Assert.Equal(Enumerable.Range(896, 896).Select(v), decoded.TBND.SelectMany(r => r));
        Assert.Equal(Enumerable.Range(1792, 128).Select(v), decoded.NativeWavelengthList);
    }

    [Fact]
    public async Task CalibrationRecordAppliesV2AtNominalIntegrationTime()
    {
        var record = new CalibrationRecord
        {
            SerialNumber = "M1-0000002", Simulation = false, TBNN = Rows(0), TBND = Rows(2),
            NativeWavelengthList = WavelengthGenerator.NativeWavelengthList(908.123, 1699.123),
        }.Create();
        using var s = new Spectrometer();
        await s.InitializeAsync(record);
        Assert.Equal(CalibrationStates.UsingCalibrationRecord, s.CalibrationInformation.CalibrationState);

        // The record is applied at the nominal integration time, so this value is set before
        // sampling.
        s.IntegrationTime = s.CalibrationInformation.NominalIntegrationTime;
        await s.AcquireAsync(Modes.SampleOnDemand);
        var sample = s.SpectrometerData.Sample;
        // With the gain-0 and gain-2 rows, the virtualized sample is expected to be each raw count
        // divided by 2.
        Assert.Equal(sample.PixelRawCounts.Select(x => x / 2.0), s.SpectrometerData.Virtualizer.Calculate(sample));
    }

    [Fact]
    public async Task RecordAssignedAfterZeroAndReferenceVirtualizesThemAgain()
    {
        using var s = new Spectrometer();
        await s.InitializeAsync(null);
        s.IntegrationTime = s.CalibrationInformation.NominalIntegrationTime;
        await s.AcquireAsync(Modes.ZeroOnDemand);
        await s.AcquireAsync(Modes.ReferenceOnDemand);
        var record = new CalibrationRecord
        {
            SerialNumber = "M1-0000002", Simulation = false, TBNN = Rows(0), TBND = Rows(2),
            NativeWavelengthList = WavelengthGenerator.NativeWavelengthList(908.123, 1699.123),
        }.Create();
        var d = s.SpectrometerData;
        // The record arrives after zero and reference were acquired, so those stored scans must be
        // virtualized again. Otherwise only the sample would be halved and the ratio would change.
        d.AssignCalibrationRecord("M1-0000002", record, s.CalibrationInformation.NominalIntegrationTime);

        var spectra = new List<AbsorbanceSpectraEventArgs>();
        s.AbsorbanceSpectraChanged += (o, e) => spectra.Add(e);
        await s.AcquireAsync(Modes.SampleOnDemand);
        // All three scans halved alike: the ratio, and so the absorbance, is that of the raw counts.
        var a = Assert.Single(spectra);
        Assert.Equal(-Math.Log10((d.Sample.PixelRawCounts[0] - (double)d.Zero.PixelRawCounts[0]) / (d.Reference.PixelRawCounts[0] - (double)d.Zero.PixelRawCounts[0])), a.Absorbance[0], 2);
    }

    // --- Helpers the jobs rest on ---

    [Fact]
    public void Converters()
    {
        // Each byte of the value is one version part: 0x01, 0x02, 0x03 gives "1.2.3", and "10.2.3"
        // packs 10 as 0x0A. Fewer than three parts is rejected.
        Assert.Equal("1.2.3", FirmwareVersionConverter.ToString(0x00010203));
        Assert.Equal(0x000A0203u, FirmwareVersionConverter.ToUInt32("10.2.3"));
        Assert.Throws<ArgumentException>(() => FirmwareVersionConverter.ToUInt32("1.2"));
        // The year fills the upper 16 bits (0x07E0 is 2016), then one byte each for month and day.
        // Zero means the date is not defined.
        Assert.Equal(0x07E00307u, DateConverter.ToMicroNIRFormat(new DateTime(2016, 3, 7)));
        Assert.Equal("2016-03-07", DateConverter.DateText(0x07E00307));
        Assert.Equal("Not Defined", DateConverter.DateText(0));
        // Dwells are stored in units of 100 with On in the high half and Off in the low half. Off
        // = 250 truncates to 2 and reads back as 200.
        Assert.Equal(2u | (5u << 16), LampDwellsConverter.ToMicroNIRFormat(new LampDwells { On = 500, Off = 250 }));
        var dwells = LampDwellsConverter.FromMicroNIRFormat(2u | (5u << 16));
        Assert.Equal((500u, 200u), (dwells.On, dwells.Off));
        Assert.Equal(-1.0, TemperatureConverter.Board(0x1FF0));
        // Wavelengths are carried as integers in thousandths, so 1450123 becomes 1450.123.
        Assert.Equal(1450.123, WavelengthConverter.ToDouble(1450123));
    }

    [Fact]
    public void FirmwareVersionsAndSerialNumbers()
    {
        // Version parts compare as text here: "1.9.0" is expected to rank above "1.10.0".
        Assert.True(CompareFirmwareVersions.Compare("1.9.0", "1.10.0") > 0);
        Assert.True(CompareFirmwareVersions.IsSupported("0.1.9", "0.1.9"));
        Assert.False(CompareFirmwareVersions.IsSupported("1.0.0", "0.255.255"));
        Assert.True(SerialNumberTester.IsTextOnSiteWSerialNumber("M1-A123456"));
        Assert.False(SerialNumberTester.IsTextOnSiteWSerialNumber("M1-G123456"));
        Assert.False(SerialNumberTester.IsTextOnSiteWSerialNumber("xM1-A123456"));
        // The second argument drops the requirement that the serial number starts at the beginning
        // of the text, so a prefixed serial number passes.
        Assert.True(SerialNumberTester.IsTextOnSiteWSerialNumber("xM1-A123456", false));
    }

    [Fact]
    public async Task PacketsRoundTripWithEscapedDataAndCrc()
    {
        var encoded = Globals.EncodePacket(new byte[] { Globals.STX, 0x41 });
        // The STX data byte in the payload is escaped as SUB plus a replacement byte after the
        // frame's own leading STX, and the frame ends with ETX.
        Assert.Equal(new byte[] { Globals.STX, Globals.SUB, 0x82, 0x41 }, encoded.Take(4));
        Assert.Equal(Globals.ETX, encoded.Last());

        // These payloads cover escaped data bytes and escaped low, high and both CRC bytes.
        var payloads = Enumerable.Range(0, 256).Select(b => new byte[] { 0x02, 0x03, 0x1A, (byte)b }).Append(new byte[] { 0x0E, 0x65 });
        using var t = new Loopback();
        foreach (var p in payloads)
        {
            // Each payload is sent and must come back intact through escaping, CRC and unescaping
            // before the next one is sent.
            t.Send(p);
            // Receive runs on a pool thread because it can block, and the two-second timeout turns
            // a lost packet into a failure.
            Assert.Equal(p, await Task.Run(t.Receive).WaitAsync(TimeSpan.FromSeconds(2)));
        }

        int dropped = 0;
        t.PacketDropped += (o, e) => Interlocked.Increment(ref dropped);
        var bad = Globals.EncodePacket(new byte[] { 0x10, 0x20 });
        // Flipping one bit of the first encoded byte after STX spoils the CRC, so the frame must
        // be dropped rather than delivered.
        bad[1] ^= 0x01;
        t.SendRaw(bad);
        // PacketDropped may fire on another thread, hence the interlocked counter and the bounded
        // spin wait.
        Assert.True(SpinWait.SpinUntil(() => dropped == 1, 2000));
        Assert.Equal(0, t.NumPacketsAvailable);
    }
}
