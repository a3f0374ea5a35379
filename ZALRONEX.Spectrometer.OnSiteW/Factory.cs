using System;
using System.IO;
using System.Text;

using ZALRONEX.Spectrometer.OnSiteW.Firmware;
using ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib.Converters;

namespace ZALRONEX.Spectrometer.OnSiteW
{
  /// <summary>
  /// Builds unframed command payloads: a command byte, usually a GET or SET property byte, then
  /// little-endian fields from BitConverter on typical hosts.
  /// </summary>
  public abstract class Factory
  {
    #region - Public Methods -
    /// <summary>
    /// Returns an emulator for a null transceiver, null when the probe command throws, otherwise a
    /// live device.
    /// </summary>
    public static IMobileMicroNIR CreateMicroNIR(IPacketTransceiver packetTransceiver)
    {
      // PacketTransceiver has not been connected or does not exist, return Emulator
      if (packetTransceiver == null)
      {
        return new Emulator.MobileMicroNIREmulator();
      }

      // Validate TX and RX are indeed connected to a MicroNIR USB device.  Since,
      // plugging in and executing program before power up USB which causes the Mobile
      // to think it is properly connected to MicroNIR
      // Do a test operation to make sure TX-RX is connected (In Emulator, method will return True always)
      IMobileMicroNIR newDevice = new MobileMicroNIR(packetTransceiver);

      // Any exception from the probe is treated as no device being present rather than being
      // rethrown.
      try
      {
        // returned value not used
        newDevice.EndAutonomousAcquisitions();
      }
      catch (Exception)
      {
        return null;
      }

      return newDevice;
    }

    /// <summary>
    /// Creates an abort command packet ready for transmission.
    /// </summary>
    /// <returns>A command packet <see cref="System.Byte"/> array ready for hardware transmission.</returns>
    public static byte[] CreateAbortCommand()
    {
      // The abort command carries one data byte whose value this method fixes at 0x01.
      const byte dummyData = 0x01;

      return CreateGenericActionCommand(Command.ABORT_ACQUISITION, dummyData);
    }

    /// <summary>
    /// Creats a composite command packet ready for transmission.
    /// </summary>
    /// <returns>A command packet <see cref="System.Byte"/> array ready for hardware transmission.</returns>
    public static byte[] CreateCompositeCommand(uint integrationTimeUsec, uint replicateCount, byte scantype, bool lampOn, bool autonomousMode, bool autozero)
    {
      using (MemoryStream ms = new MemoryStream())
      {
        ms.WriteByte(Command.COMPOSITE_COMMAND);
        // The fourth flag argument is always false here; use the raw flags overload to set it.
        byte bflags = CompositeFlagConverter.ToFlagByte(lampOn, autonomousMode, autozero, false);
        ms.WriteByte(bflags);

        byte[] b = BitConverter.GetBytes(integrationTimeUsec);
        ms.Write(b, 0, b.Length);

        b = BitConverter.GetBytes(replicateCount);
        ms.Write(b, 0, b.Length);

        b = new byte[1] { scantype };
        ms.Write(b, 0, b.Length);

        ms.Flush();

        return ms.ToArray();
      }
    }

    /// <summary>
    /// Creats a composite command packet ready for transmission.
    /// </summary>
    /// <returns>A command packet <see cref="System.Byte"/> array ready for hardware transmission.</returns>
    public static byte[] CreateCompositeCommand(uint integrationTimeUsec, uint replicateCount, byte scantype, byte flags)
    {
      using (MemoryStream ms = new MemoryStream())
      {
        ms.WriteByte(Command.COMPOSITE_COMMAND);
        ms.WriteByte(flags);

        byte[] b = BitConverter.GetBytes(integrationTimeUsec);
        ms.Write(b, 0, b.Length);

        b = BitConverter.GetBytes(replicateCount);
        ms.Write(b, 0, b.Length);

        b = new byte[1] { scantype };
        ms.Write(b, 0, b.Length);

        ms.Flush();

        return ms.ToArray();
      }
    }

    /// <summary>
    /// Creates a byte array command packet ready for transmission.
    /// </summary>
    /// <returns>A command packet <see cref="System.Byte"/> array ready for hardware transmission.</returns>
    public static byte[] CreateGetTemperatureCommand()
    {
      return CreateGenericGetCommand(Command.GET_TEMPERATURE);
    }

    /// <summary>
    /// Creates a byte array command packet ready for transmission.
    /// </summary>
    /// <returns>A command packet <see cref="System.Byte"/> array ready for hardware transmission.</returns>
    public static byte[] CreateGetSpectraCounterCommand()
    {
      return CreateGenericGetCommand(Command.SPECTRA_COUNTER);
    }

    /// <summary>
    /// Creates a byte array command packet ready for transmission.
    /// </summary>
    /// <returns>A command packet <see cref="System.Byte"/> array ready for hardware transmission.</returns>
    public static byte[] CreateGetFactorySerialNumberCommand()
    {
      return CreateGenericGetCommand(Command.FACTORY_SERIAL_NUMBER);
    }

    /// <summary>
    /// The serial number always takes exactly 12 bytes: shorter strings are space padded and longer
    /// ones cut to 12 characters, then the 4-byte passkey follows.
    /// </summary>
    public static byte[] CreateSetFactorySerialNumberCommand(String value, uint passkey)
    {
      int MAX_FACTORY_SERIAL_NUMBER_LENGTH = 12;

      // Padding and cutting count characters, not bytes, so a non-ASCII character expands to
      // several UTF-8 bytes and only the first 12 bytes are written; a null value throws.
      byte[] b = new UTF8Encoding().GetBytes(value.PadRight(MAX_FACTORY_SERIAL_NUMBER_LENGTH).Substring(0, MAX_FACTORY_SERIAL_NUMBER_LENGTH));

      using (MemoryStream ms = new MemoryStream())
      {
        ms.WriteByte(Command.FACTORY_SERIAL_NUMBER);

        ms.WriteByte(Property.SET);

        ms.Write(b, 0, MAX_FACTORY_SERIAL_NUMBER_LENGTH);

        b = BitConverter.GetBytes(passkey);
        ms.Write(b, 0, b.Length);

        ms.Flush();

        return ms.ToArray();
      }
    }

    /// <summary>
    /// Creates a byte array command packet ready for transmission.
    /// </summary>
    /// <returns>A command packet <see cref="System.Byte"/> array ready for hardware transmission.</returns>
    public static byte[] CreateGetFirmwarePartNumberCommand()
    {
      return CreateGenericGetCommand(Command.FIRMWARE_PART_NUMBER);
    }

    /// <summary>
    /// Creates a byte array command packet ready for transmission.
    /// </summary>
    /// <returns>A command packet <see cref="System.Byte"/> array ready for hardware transmission.</returns>
    public static byte[] CreateGetFirmwareVersionNumberCommand()
    {
      return CreateGenericGetCommand(Command.FIRMWARE_VERSION_NUMBER);
    }

    /// <summary>
    /// Creates a byte array command packet ready for transmission.
    /// </summary>
    /// <returns>A command packet <see cref="System.Byte"/> array ready for hardware transmission.</returns>
    public static byte[] CreateGetWavelengthFirstPixelCommand()
    {
      return CreateGenericGetCommand(Command.WAVELENGTH_FIRST_PIXEL);
    }

    /// <returns>A command packet <see cref="System.Byte"/> array ready for hardware transmission.</returns>
    public static byte[] CreateSetWavelengthFirstPixelCommand(uint wavelength, uint passkey)
    {
      return (CreateGenericSetUintCommandWithPasskey(Command.WAVELENGTH_FIRST_PIXEL, wavelength, passkey));
    }

    /// <summary>
    /// Creates a byte array command packet ready for transmission.
    /// </summary>
    /// <returns>A command packet <see cref="System.Byte"/> array ready for hardware transmission.</returns>
    public static byte[] CreateGetWavelengthLastPixelCommand()
    {
      return CreateGenericGetCommand(Command.WAVELENGTH_LAST_PIXEL);
    }

    /// <returns>A command packet <see cref="System.Byte"/> array ready for hardware transmission.</returns>
    public static byte[] CreateSetWavelengthLastPixelCommand(uint wavelength, uint passkey)
    {
      return (CreateGenericSetUintCommandWithPasskey(Command.WAVELENGTH_LAST_PIXEL, wavelength, passkey));
    }

    /// <summary>
    /// Creates a byte array command packet ready for transmission.
    /// </summary>
    /// <returns>A command packet <see cref="System.Byte"/> array ready for hardware transmission.</returns>
    public static byte[] CreateGetManufacturingBuildDateCommand()
    {
      return CreateGenericGetCommand(Command.MANUFACTURING_BUILD_DATE);
    }

    /// <summary>
    /// Creates a byte array command packet ready for transmission.
    /// </summary>
    /// <returns>A command packet <see cref="System.Byte"/> array ready for hardware transmission.</returns>
    public static byte[] CreateGetCalibrationInfoCommand()
    {
      return CreateGenericGetCommand(Command.CALIBRATION_INFO);
    }

    /// <summary>
    /// Creates a byte array command packet ready for transmission.
    /// </summary>
    /// <returns>A command packet <see cref="System.Byte"/> array ready for hardware transmission.</returns>
    public static byte[] CreateSetManufacturingBuildDateCommand(uint value, uint passkey)
    {
      return (CreateGenericSetUintCommandWithPasskey(Command.MANUFACTURING_BUILD_DATE, value, passkey));
    }

    /// <summary>
    /// Creates a byte array command packet ready for transmission.
    /// </summary>
    /// <returns>A command packet <see cref="System.Byte"/> array ready for hardware transmission.</returns>
    public static byte[] CreateGetCalibrationDateCommand()
    {
      return CreateGenericGetCommand(Command.CALIBRATION_DATE);
    }

    /// <summary>
    /// Creates a byte array command packet ready for transmission.
    /// </summary>
    /// <returns>A command packet <see cref="System.Byte"/> array ready for hardware transmission.</returns>
    public static byte[] CreateSetCalibrationDateCommand(uint value, uint passkey)
    {
      return (CreateGenericSetUintCommandWithPasskey(Command.CALIBRATION_DATE, value, passkey));
    }

    /// <summary>
    /// Creates a byte array command packet ready for transmission.
    /// </summary>
    /// <returns>A command packet <see cref="System.Byte"/> array ready for hardware transmission.</returns>
    public static byte[] CreateGetNominalIntegrationTimeCommand()
    {
      return CreateGenericGetCommand(Command.NOMINAL_INTEGRATION_TIME);
    }

    /// <summary>
    /// Creates a byte array command packet ready for transmission.
    /// </summary>
    /// <returns>A command packet <see cref="System.Byte"/> array ready for hardware transmission.</returns>
    public static byte[] CreateSetNominalIntegrationTimeCommand(uint value, uint passkey)
    {
      return (CreateGenericSetUintCommandWithPasskey(Command.NOMINAL_INTEGRATION_TIME, value, passkey));
    }

    /// <summary>
    /// Creates a byte array command packet ready for transmission.
    /// </summary>
    /// <returns>A command packet <see cref="System.Byte"/> array ready for hardware transmission.</returns>
    public static byte[] CreateGetLampVoltageCommand()
    {
      return CreateGenericGetCommand(Command.LAMP_VOLTAGE);
    }

    /// <summary>
    /// Creates a byte array command packet ready for transmission.
    /// </summary>
    /// <returns>A command packet <see cref="System.Byte"/> array ready for hardware transmission.</returns>
    public static byte[] CreateSetLampVoltageCommand(uint value, uint passkey)
    {
      return (CreateGenericSetUintCommandWithPasskey(Command.LAMP_VOLTAGE, value, passkey));
    }

    /// <summary>
    /// Creates a byte array command packet ready for transmission.
    /// </summary>
    /// <returns>A command packet <see cref="System.Byte"/> array ready for hardware transmission.</returns>
    public static byte[] CreateGetIntegrationTimeCommand()
    {
      return CreateGenericGetCommand(Command.INTEGRATION_TIME);
    }

    /// <summary>
    /// Creates a byte array command packet ready for transmission.
    /// </summary>
    /// <returns>A command packet <see cref="System.Byte"/> array ready for hardware transmission.</returns>
    public static byte[] CreateSetIntegrationTimeCommand(uint value)
    {
      return CreateGenericSetUintCommand(Command.INTEGRATION_TIME, value);
    }

    /// <summary>
    /// Creates a byte array command packet ready for transmission.
    /// </summary>
    /// <returns>A command packet <see cref="System.Byte"/> array ready for hardware transmission.</returns>
    public static byte[] CreateGetReplicatesCommand()
    {
      return CreateGenericGetCommand(Command.REPLICATES);
    }

    /// <summary>
    /// Creates a byte array command packet ready for transmission.
    /// </summary>
    /// <returns>A command packet <see cref="System.Byte"/> array ready for hardware transmission.</returns>
    public static byte[] CreateSetReplicatesCommand(uint value)
    {
      return CreateGenericSetUintCommand(Command.REPLICATES, value);
    }

    /// <returns>A command packet <see cref="System.Byte"/> array ready for hardware transmission.</returns>
    public static byte[] CreateGetLampCommand()
    {
      return CreateGenericGetCommand(Command.QUERY_LAMP_STATE);
    }

    /// <remarks>
    /// The <b>scratchpad</b> lamp command is also supported.  If Psoc firmware FT_LAMP_SCRATCHPAD is defined, 
    /// then Action command 0x22 becomes the <b>scratchpad</b> lamp command 0x22 and 0x4F takes the responsibilities
    /// of the production Lamp command 0x22, and implement as follows:
    /// 
    /// HH = 0x22, L = 0x00  code for Lamp off, treat equal 0x4F 0x00
    /// HH = 0x22, L = 0xFF  code for Lamp on, treat equal 0x4F 0xFF
    /// </remarks>
    public static byte[] CreateSetLampCommand(byte state)
    {
      // Any nonzero state is sent as 0x01, so the device only sees on or off.
      byte data = (state > 0 ? (byte)0x01 : (byte)0x00);
      return CreateGenericActionCommand(Command.SET_LAMP_STATE, data);
    }

    /// <summary>
    /// Creates a byte array command packet ready for transmission.
    /// </summary>
    /// <returns>A command packet <see cref="System.Byte"/> array ready for hardware transmission.</returns>
    public static byte[] CreateResetBatteryManagerCommand(uint passkey)
    {
      // Sends the 4-byte passkey directly after the command byte, with no property byte.
      return CreateGenericActionCommand(Command.BATTERY_RESET, passkey);
    }

    /// <returns>A command packet <see cref="System.Byte"/> array ready for hardware transmission.</returns>
    public static byte[] CreateGetDetectorGainCommand()
    {
      return CreateGenericGetCommand(Command.DETECTOR_GAIN);
    }

    /// <summary>
    /// Creates a byte array command packet ready for transmission.
    /// </summary>
    /// <returns>A command packet <see cref="System.Byte"/> array ready for hardware transmission.</returns>
    public static byte[] CreateSetDetectorGainCommand(byte value)
    {
      return CreateGenericSetBytePropertyCommand(Command.DETECTOR_GAIN, value);
    }

    public static byte[] CreateGetPixelCountCommand()
    {
      return CreateGenericGetCommand(Command.NUMBER_OF_PIXELS);
    }

    public static byte[] CreateSetPixelCountCommand(uint value, uint passkey)
    {
      return (CreateGenericSetUintCommandWithPasskey(Command.NUMBER_OF_PIXELS, value, passkey));
    }

    public static byte[] CreateSetSoftwareCompatibilityCommand(uint value, uint passkey)
    {
      return (CreateGenericSetUintCommandWithPasskey(Command.SOFTWARE_COMPATIBILITY, value, passkey));
    }

    public static byte[] CreateGetSoftwareCompatibilityCommand()
    {
      return CreateGenericGetCommand(Command.SOFTWARE_COMPATIBILITY);
    }

    /// <summary>
    /// Creates a byte array command packet ready for transmission.
    /// </summary>
    /// <returns>A command packet <see cref="System.Byte"/> array ready for hardware transmission.</returns>
    public static byte[] CreateGetLifeTimeScanCounterCommand()
    {
      return CreateGenericGetCommand(Command.LIFETIME_SCAN_COUNTER);
    }

    /// <summary>
    /// Creates a byte array command packet ready for transmission.
    /// </summary>
    /// <returns>A command packet <see cref="System.Byte"/> array ready for hardware transmission.</returns>
    public static byte[] CreateSetLifetimeScanCounterCommand(uint value, uint passkey)
    {
      return (CreateGenericSetUintCommandWithPasskey(Command.LIFETIME_SCAN_COUNTER, value, passkey));
    }

    public static byte[] CreatePingCommand()
    {
      return CreateGenericGetCommand(Command.PING);
    }

    /// <summary>
    /// Indexes 0 to 3 select OQPQ_0 to OQPQ_0 + 3; any larger index falls back to 0 without
    /// signalling an error.
    /// </summary>
    public static byte[] CreateGetQualificationStatusCommand(uint index)
    {
      byte i = (byte)((index < SystemConstants.QualificationStatusLength) ? Convert.ToByte(index) : 0);

      return CreateGenericGetCommand((byte)(Command.OQPQ_0 + i));
    }

    /// <summary>
    /// Uses the same index rule as the get command: an index of 4 or more writes slot 0.
    /// </summary>
    public static byte[] CreateSetQualificationStatusCommand(uint index, uint value, uint passkey)
    {
      byte i = (byte)((index < SystemConstants.QualificationStatusLength) ? Convert.ToByte(index) : 0);

      return (CreateGenericSetUintCommandWithPasskey((byte)(Command.OQPQ_0 + i), value, passkey));
    }

    public static byte[] CreateGetCompilerFlagsCommand()
    {
      return CreateGenericGetCommand(Command.COMPILER_FLAGS);
    }

    /// <summary>
    /// commend to capture a bunch of information about current production build
    /// </summary>
    public static byte[] CreateRuntimeDebugCommand()
    {
      return CreateGenericGetCommand(Command.DEBUG_PROPERTIES);
    }

    public static byte[] CreateGetBatteryStateOfChargeCommand()
    {
      return CreateGenericGetCommand(Command.BATTERY_SOC);
    }

    public static byte[] CreateGetBatteryCommand()
    {
      return CreateGenericGetCommand(Command.BATTERY_COMMAND);
    }

    public static byte[] CreateSetBatteryCommand(uint batcmd, uint passkey)
    {
      return (CreateGenericSetUintCommandWithPasskey(Command.BATTERY_COMMAND, batcmd, passkey));
    }

    public static byte[] CreateGetBatteryControl()
    {
      return CreateGenericGetCommand(Command.BATTERY_CONTROL);
    }

    public static byte[] CreateSetBatteryControl(uint subcmd, uint passkey)
    {
      return (CreateGenericSetUintCommandWithPasskey(Command.BATTERY_CONTROL, subcmd, passkey));
    }

    /// <example>Use state = 0x200 for heartbeat</example>
    public static byte[] CreateSetLedStateCommand(uint value)
    {
      return CreateGenericSetUintCommand(Command.RGBLED, value);
    }

    public static byte[] CreateGetLedStateCommand()
    {
      return CreateGenericGetCommand(Command.RGBLED);
    }

    public static byte[] CreateSetSaturationThresholdCommand(uint value, uint passkey)
    {
      return (CreateGenericSetUintCommandWithPasskey(Command.SATURATION_THRESHOLD, value, passkey));
    }

    public static byte[] CreateGetSaturationThresholdCommand()
    {
      return CreateGenericGetCommand(Command.SATURATION_THRESHOLD);
    }

    public static byte[] CreateSetAutonomousTimerIntervalCommand(uint value)
    {
      return (CreateGenericSetUintCommand(Command.TIMER_INTERVAL, value));
    }

    public static byte[] CreateGetAutonomousTimerIntervalCommand()
    {
      return CreateGenericGetCommand(Command.TIMER_INTERVAL);
    }

    public static byte[] CreatePerformSoftwareResetCommand()
    {
      // A software reset is an action command whose data byte is always zero.
      return CreateGenericActionCommand(Command.SOFTWARE_RESET, (byte)0);
    }

    public static byte[] CreateGetPsocIDCommand()
    {
      return CreateGenericGetCommand(Command.PSOC_ID);
    }

    public static byte[] CreateSetStandardWavelengthIdentifierCommand(uint value, uint passkey)
    {
      return CreateGenericSetUintCommandWithPasskey(Command.SWL_ID, value, passkey);
    }

    public static byte[] CreateGetStandardWavelengthIdentifierCommand()
    {
      return CreateGenericGetCommand(Command.SWL_ID);
    }

    public static byte[] CreateSetUSBtoBLERolloverCommand(uint value, uint passkey)
    {
      return CreateGenericSetUintCommandWithPasskey(Command.USBTOBLE_ROLLOVER, value, passkey);
    }

    public static byte[] CreateGetUSBtoBLERolloverCommand()
    {
      return CreateGenericGetCommand(Command.USBTOBLE_ROLLOVER);
    }

    internal static byte[] CreateSetLampDelayCommand(uint value, uint passkey)
    {
      return CreateGenericSetUintCommandWithPasskey(Command.LAMP_DWELLS, value, passkey);
    }

    public static byte[] CreateGetLampDelayCommand()
    {
      return CreateGenericGetCommand(Command.LAMP_DWELLS);
    }

    /// <summary>
    /// Layout is command, SET, 2-byte block index, 4-byte passkey, then the block unchanged; to
    /// store a checksum in the block, call ApplyMemoryBlockCRC first. A null block throws.
    /// </summary>
    public static byte[] CreateWriteNonVolatileMemoryBlockCommand(UInt16 index, byte[] block, uint passkey)
    {
      using (MemoryStream ms = new MemoryStream())
      {
        ms.WriteByte(Command.STORE_DATA);

        ms.WriteByte(Property.SET);

        byte[] c = BitConverter.GetBytes(index);
        ms.Write(c, 0, c.Length);

        c = BitConverter.GetBytes(passkey);
        ms.Write(c, 0, c.Length);

        ms.Write(block, 0, block.Length);
        ms.Flush();

        return ms.ToArray();
      }
    }

    /// <summary>
    /// Read requests carry only the 2-byte index and no passkey.
    /// </summary>
    internal static byte[] CreateReadNonVolatileMemoryBlockCommand(UInt16 index)
    {
      using (MemoryStream ms = new MemoryStream())
      {
        ms.WriteByte(Command.STORE_DATA);

        ms.WriteByte(Property.GET);

        byte[] c = BitConverter.GetBytes(index);
        ms.Write(c, 0, c.Length);

        ms.Flush();

        return ms.ToArray();
      }
    }

    public static byte[] CreateGetOperationInfoCommand()
    {
      return CreateGenericGetCommand(Command.OPINFO);
    }

    public static byte[] CreateGetSystemInfoCommand()
    {
      return CreateGenericGetCommand(Command.SYSTEMINFO);
    }

    public static byte[] CreateGetTimeStampCommand()
    {
      return CreateGenericGetCommand(Command.TIMESTAMP);
    }

    public static byte[] CreateSetTimeStampCommand(uint value, uint passkey)
    {
      return (CreateGenericSetUintCommandWithPasskey(Command.TIMESTAMP, value, passkey));
    }
    #endregion

    #region - Generic Command Helpers -
    /// <summary>
    /// Six bytes: command, SET, 4-byte value.
    /// </summary>
    internal static byte[] CreateGenericSetUintCommand(byte command, uint value)
    {
      using (MemoryStream ms = new MemoryStream())
      {
        ms.WriteByte(command);

        ms.WriteByte(Property.SET);

        byte[] b = BitConverter.GetBytes(value);
        ms.Write(b, 0, b.Length);

        ms.Flush();

        return ms.ToArray();
      }
    }

    /// <summary>
    /// Ten bytes: command, SET, 4-byte value, 4-byte passkey.
    /// </summary>
    internal static byte[] CreateGenericSetUintCommandWithPasskey(byte command, uint value, uint passkey)
    {
      using (MemoryStream ms = new MemoryStream())
      {
        ms.WriteByte(command);

        ms.WriteByte(Property.SET);

        byte[] b = BitConverter.GetBytes(value);
        ms.Write(b, 0, b.Length);

        b = BitConverter.GetBytes(passkey);
        ms.Write(b, 0, b.Length);

        ms.Flush();

        return ms.ToArray();
      }
    }

    /// <summary>
    /// Every get request is exactly two bytes: the command and GET.
    /// </summary>
    internal static byte[] CreateGenericGetCommand(byte command)
    {
      return (new byte[2] { command, Property.GET });
    }

    internal static byte[] CreateGenericSetBytePropertyCommand(byte command, byte value)
    {
      return (new byte[3] { command, Property.SET, value });
    }

    /// <summary>
    /// Action commands have no property byte; the data byte follows the command directly.
    /// </summary>
    internal static byte[] CreateGenericActionCommand(byte command, byte value)
    {
      return (new byte[2] { command, value });
    }

    /// <summary>
    /// Five bytes: command, then a 4-byte value, with no property byte.
    /// </summary>
    internal static byte[] CreateGenericActionCommand(byte command, uint value)
    {
      using (MemoryStream ms = new MemoryStream())
      {
        ms.WriteByte(command);

        byte[] b = BitConverter.GetBytes(value);
        ms.Write(b, 0, b.Length);

        ms.Flush();

        return ms.ToArray();
      }
    }
    #endregion
  }
}
