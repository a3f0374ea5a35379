/*
 * Reads a device's calibration memory and returns it as the line-per-field base-64 text of a V1
 * calibration record. Each call creates a device object over the stored packet transceiver and
 * records its factory serial number. It then reads memory blocks 1 to 17 in order, joins them into
 * one legacy block and passes that with the serial number to Converter.FromLegacyTBNBlock, whose
 * Create produces the text. SerialNumber stays empty until a call gets past the connection step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib.Converters;

namespace ZALRONEX.Spectrometer.OnSiteW.MicroNIRCalibrationRecords
{
    public class DownloadCalibrationCreateBase64StringRecord
    {
        private IPacketTransceiver pt;
        private IMobileMicroNIR micronir;

        public DownloadCalibrationCreateBase64StringRecord(IPacketTransceiver packetTransceiver)
        {
            this.pt = packetTransceiver;
            // Starts as an empty string so the property has a value before any download has run.
            this.SerialNumber = "";
        }

        public async Task<string> CreateBase64CalibrationStringAsync()
        {
            if (pt == null)
            {
                throw new NullReferenceException("The PacketTransceiver is NULL");
            }

            this.micronir = Factory.CreateMicroNIR(pt);

            //
            // Unable to complete a handshake with the device, so an exception
            // is raised.
            //
            if (this.micronir == null)
            {
                throw new Exception("Unable to establish connection to MicroNIR.");
            }

            this.SerialNumber = await this.micronir.GetFactorySerialNumberAsync();

            List<List<byte>> fragments = new List<List<byte>>();

            for (int idx = 0; idx <
                MemoryBlockConverters.NumberOnSiteWBlocks; ++idx)
            {
                // Device addresses start at 1, so fragment 0 comes from address 1. List order must
                // follow address order, because CombineFragments joins the fragments in list
                // order.
                uint address = (uint)(1 + idx);
                byte[] array =
                            await this.micronir.ReadNonVolatileMemoryBlockAsync(address);

                fragments.Add(array.ToList());
            }

            //
            // Convert TBN to base-64 string output
            //
            return
            Converter.FromLegacyTBNBlock(
            MemoryBlockConverters.CombineFragments(fragments), this.SerialNumber
            ).Create();
        }

        public string SerialNumber
        {
            get; private set;
        }
    }
}
