/*
 * Each test links the peripheral itself through LinkAsync, drives the instrument through the SDK,
 * and disconnects before it ends. LinkAsync subscribes to each manager event before the call that
 * triggers it, so an event raised at once is not missed. Every wait is capped at five seconds, so
 * a missing event fails the test instead of hanging it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xunit;
using ZALRONEX.Spectrometer.OnSiteW;
using ZALRONEX.Spectrometer.OnSiteW.Bluetooth;
using ZALRONEX.Spectrometer.OnSiteW.Bluetooth.Droid;
using ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib;
using ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib.Converters;
using ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib.Enumerations;
using Modes = ZALRONEX.Spectrometer.OnSiteW.MobileMicroNIRSpectrometer.AcquisitionModes;

// The spectrometer over Bluetooth: SDK -> BluetoothPacketTransceiver -> AndroidBluetoothManager -> radio and instrument stand-ins.
[Collection("App")]   // not alongside the app: the radio has one simulated peripheral, taken by the latest connection
public class BluetoothTests
{
    /// <summary>
    /// This is the upper bound for each WaitAsync below, both in LinkAsync and in the assertions.
    /// </summary>
    static readonly TimeSpan Wait = TimeSpan.FromSeconds(5);

    // Links the "NIR" peripheral the way the app does (LinkPeripheral, then ConnectionManager's states).
    static async Task<(AndroidBluetoothManager manager, IBlePeripheral peripheral, IBleCharacteristic write)> LinkAsync()
    {
        var manager = new AndroidBluetoothManager();
        var found = new TaskCompletionSource<IBlePeripheral>();
        // TrySetResult is used because the scan can report matching peripherals more than once,
        // and a second SetResult would throw. Only the first NIR match is kept.
        manager.PeripheralDiscovered += p => { if (p.Name.Contains("NIR")) found.TrySetResult(p); };
        manager.StartPeripheralScan();
        var peripheral = await found.Task.WaitAsync(Wait);
        manager.StopPeripheralScan();
        // The connection is made after ClearDiscoveredPeripherals. This checks that a peripheral
        // found by the scan still links once the discovered list has been emptied.
        manager.ClearDiscoveredPeripherals();

        var connected = new TaskCompletionSource<bool>();
        // The check on peripheral ignores connection events for any other peripheral.
        manager.PeripheralConnected += p => { if (p == peripheral) connected.TrySetResult(true); };
        manager.ConnectToPeripheral(peripheral);
        await connected.Task.WaitAsync(Wait);

        var discovered = new TaskCompletionSource<bool>();
        manager.ServiceDiscoveryCompleted += p => { if (p == peripheral) discovered.TrySetResult(true); };
        // Services can only be read once discovery has completed. Single throws if the MicroNIR
        // service is missing or appears twice.
        peripheral.DiscoverServices();
        await discovered.Task.WaitAsync(Wait);

        var service = peripheral.Services.Single(s => s.ServiceUUID == MicroNIRGUID.Service);
        // Notifications are turned on before any command is written, so the instrument's replies
        // on the notify characteristic reach the transceiver.
        service.Characteristics.Single(c => c.CharacteristicUUID == MicroNIRGUID.NotifyCharacteristic).EnableNotifications(true);
        return (manager, peripheral, service.Characteristics.Single(c => c.CharacteristicUUID == MicroNIRGUID.WriteCharacteristic));
    }

    [Fact]
    public async Task LinksTheNirPeripheralAfterTheScanListIsCleared()
    {
        var (manager, peripheral, write) = await LinkAsync();
        Assert.Contains("NIR", peripheral.Name);
        Assert.NotNull(write);
        manager.DisconnectFromPeripheral(peripheral);
    }

    [Fact]
    public async Task ReadsDeviceInfoAndWritesProperties()
    {
        var (manager, peripheral, write) = await LinkAsync();
        // The factory chooses the concrete SDK class from the transceiver, and the assertion pins
        // it to MobileMicroNIR. The using statement disposes it at the end of the test.
        using var nir = Factory.CreateMicroNIR(new BluetoothPacketTransceiver(manager, peripheral, write));
        Assert.IsType<MobileMicroNIR>(nir);

        // The expected serial number, firmware version, board temperature and calibration values
        // are the ones the simulated instrument reports.
        Assert.Equal("M1-0000002", await nir.GetFactorySerialNumberAsync());
        Assert.Equal("1.9.0", FirmwareVersionConverter.ToString(await nir.GetFirmwareVersionAsync()));
        Assert.Equal(24.6875, new Temperatures(await nir.GetTemperaturesAsync()).Board);
        var info = new CalibrationInfo(await nir.GetCalibrationInfoAsync());
        Assert.Equal(CalibrationStates.Basic, info.CalibrationState);
        Assert.Equal(908.123, WavelengthConverter.ToDouble(info.W1));

        await nir.SetLEDStateAsync(0x200);
        await nir.SetIntegrationTimeAsync(12345);
        await nir.SetQualificationStatusAsync(4, 7, 1);   // out of range: ignored, not written to slot 0
        // Each value is read back after it is set, so it makes the full trip through the
        // transceiver to the instrument and back.
        Assert.Equal(0x200u, await nir.GetLEDStateAsync());
        Assert.Equal(12345u, await nir.GetIntegrationTimeAsync());
        Assert.Equal(0u, await nir.GetQualificationStatusAsync(0));
        manager.DisconnectFromPeripheral(peripheral);
    }

    [Fact]
    public async Task ScansGiveAbsorbanceAndAMissingReplyTimesOut()
    {
        var (manager, peripheral, write) = await LinkAsync();
        // Integration time and replicate count are set before InitializeAsync, so the instrument
        // is prepared with them.
        using var s = new MobileMicroNIRSpectrometer(new BluetoothPacketTransceiver(manager, peripheral, write)) { IntegrationTime = 10000, Replicates = 20 };
        var spectra = new List<AbsorbanceSpectraEventArgs>();
        s.AbsorbanceSpectraChanged += (o, e) => spectra.Add(e);
        await s.InitializeAsync(null);

        // The zero and reference acquisitions must come before the sample acquisition. Only one
        // absorbance event is expected from all three, so only the sample acquisition may raise
        // it.
        foreach (var mode in new[] { Modes.ZeroOnDemand, Modes.ReferenceOnDemand, Modes.SampleOnDemand })
            await s.AcquireAsync(mode);
        var a = Assert.Single(spectra);
        Assert.Equal(125, a.Absorbance.Count);
        // Taking absorbance as minus log10 of reflectance, 55 % gives about 0.26 and 18 % about
        // 0.74. Both values fall inside 0.2 to 0.8.
        Assert.All(a.Absorbance, x => Assert.InRange(x, 0.2, 0.8));   // the instrument's sample reflects 18-55 %

        var gone = new TaskCompletionSource<bool>();
        // The handler is attached before disconnecting. It completes with true only when the
        // disconnected peripheral is the one this test linked.
        manager.PeripheralDisconnected += p => gone.TrySetResult(p == peripheral);
        manager.DisconnectFromPeripheral(peripheral);
        Assert.True(await gone.Task.WaitAsync(Wait));
        // With the link gone, the written command gets no reply and the SDK throws
        // TimeoutException. The outer WaitAsync bounds the assertion itself, so a reply that never
        // times out fails the test instead of hanging it.
        await Assert.ThrowsAsync<TimeoutException>(() => s.AcquireAsync(Modes.SampleOnDemand)).WaitAsync(Wait);
        Assert.False(s.IsReady);
    }
}
