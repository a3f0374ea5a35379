/*
 * Frames device packets and computes 16-bit CRCs for memory blocks. EncodePacket wraps a payload
 * in STX and ETX, escapes bytes equal to STX, ETX or SUB through AddByteAndUpdateCRC, and appends
 * a CRC of the unescaped payload. Both CRC paths start at 0xFFFF and use UpdateCRC for each byte.
 */
using System;
using System.IO;
using System.Linq;

namespace ZALRONEX.Spectrometer.OnSiteW
{
  public abstract class Globals
  {
    #region - Constants -
    /// <summary>
    /// A named constant for Start-of-Text data.
    /// </summary>
    public const byte STX = 0x02;
    /// <summary>
    /// A named constant for End-of-Text data.
    /// </summary>
    public const byte ETX = 0x03;
    /// <summary>
    /// A named constant for SUBstitute data.
    /// </summary>
    public const byte SUB = 0x1a;
    #endregion

    public static byte[] EncodePacket(byte[] packet)
    {
      ushort crc = 0xFFFF;

      using (MemoryStream ms = new MemoryStream())
      {
        ms.WriteByte(STX);
        foreach (byte c in packet)
        {
          crc = AddByteAndUpdateCRC(ms, crc, c);
        }

        // The CRC goes out low byte first and is escaped like the payload; the discarded return
        // keeps the CRC bytes out of the checksum.
        AddByteAndUpdateCRC(ms, 0, (byte)(crc & 0xff));
        AddByteAndUpdateCRC(ms, 0, (byte)((crc >> 8) & 0xff));

        ms.WriteByte(ETX);
        ms.Flush();

        packet = ms.ToArray();
      }

      return packet;
    }

    public static ushort UpdateCRC(ushort crc, byte value)
    {
      crc = (ushort)((crc >> 8) | (crc << 8));
      crc = (ushort)(crc ^ value);
      crc = (ushort)(crc ^ ((crc & 0xff) >> 4));
      crc = (ushort)(crc ^ ((crc << 8) << 4));
      crc = (ushort)(crc ^ ((crc & 0xff) << 5));
      return crc;
    }

    public static ushort CalculateMemoryBlockCRC(byte[] block)
    {
      if (block == null)
      {
        throw (new ArgumentNullException("block"));
      }

      // An empty block returns 0xFFFF.
      ushort crc = 0xFFFF;

      for (int i = 0; i < block.Length; i++)
      {
        crc = UpdateCRC(crc, block[i]);
      }

      return crc;
    }

    public static byte[] ApplyMemoryBlockCRC(byte[] block)
    {
      if (block == null)
      {
        throw (new ArgumentNullException("block"));
      }

      if (block.Length < 3)
      {
        throw (new ArgumentException("block too small."));
      }

      byte[] crcBlock = ((byte[])(block.Clone()));

      // For a 10-byte block the CRC covers bytes 0 to 7 and lands in bytes 8 (low) and 9 (high) of
      // the clone, leaving block unchanged.
      int i = (block.Length - 2);

      ushort crc = Globals.CalculateMemoryBlockCRC(block.Take(i).ToArray());

      crcBlock[i++] = ((byte)(crc & 0xff));
      crcBlock[i++] = ((byte)(crc >> 8));

      return crcBlock;
    }

    #region ----- Support Code -----
    private static ushort AddByteAndUpdateCRC(Stream stream, ushort crc, byte value)
    {
      if ((value == Globals.STX) ||
          (value == Globals.ETX) ||
          (value == Globals.SUB))
      {
        stream.WriteByte(Globals.SUB);

        // Example: payload byte 0x02 is sent as 0x1A 0x82, so no escaped byte is itself a framing
        // value.
        stream.WriteByte((byte)(value ^ 0x80));

        crc = UpdateCRC(crc, value);
      }
      else
      {
        stream.WriteByte(value);

        crc = UpdateCRC(crc, value);
      }

      return crc;
    }
    #endregion
  }
}
