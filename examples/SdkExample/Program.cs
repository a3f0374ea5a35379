// The SDK as a library: the emulated spectrometer takes dark, reference and sample scans and prints the absorbance spectrum.
using System;
using System.Globalization;
using ZALRONEX.Spectrometer.OnSiteW;
using Modes = ZALRONEX.Spectrometer.OnSiteW.MobileMicroNIRSpectrometer.AcquisitionModes;

using var spectrometer = new MobileMicroNIRSpectrometer(null);   // a null transceiver gives the emulator
AbsorbanceSpectraEventArgs spectrum = null;
spectrometer.AbsorbanceSpectraChanged += (s, e) => spectrum = e;

await spectrometer.InitializeAsync(null);
spectrometer.IntegrationTime = 10000;
spectrometer.Replicates = 50;
foreach (var mode in new[] { Modes.ZeroOnDemand, Modes.ReferenceOnDemand, Modes.SampleOnDemand })
    await spectrometer.AcquireAsync(mode);

Console.WriteLine($"Serial number: {await spectrometer.GetFactorySerialNumberAsync()}, firmware {await spectrometer.GetFirmwareVersionNumberAsync()}");
Console.WriteLine($"Absorbance, {spectrum.Absorbance.Count} points (valid: {spectrum.IsValid}):");
for (int i = 0; i < spectrum.Absorbance.Count; i++)
    Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0,9:F2} nm {1,8:F4}", spectrum.Wavelengths[i], spectrum.Absorbance[i]));
