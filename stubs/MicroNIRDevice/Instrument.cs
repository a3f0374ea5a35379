// Stand-in for the MicroNIR OnSite-W spectrometer itself: decodes request frames, keeps its properties, scans, answers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using ZALRONEX.Spectrometer.OnSiteW;

namespace MicroNIRDevice
{
    /// <summary>
    /// Each request is answered with one frame: the request's command byte, then its data (uint32 values
    /// little-endian; nothing for SETs and actions). Scans go out as 0x50 plus the 288-byte packet.
    /// </summary>
    public class Instrument
    {
        public static readonly Guid Service = new Guid("0F45C9B0-5508-11E6-BDF4-0800200C9A66");
        public static readonly Guid WriteCharacteristic = new Guid("0F45C9B1-5508-11E6-BDF4-0800200C9A66");
        public static readonly Guid NotifyCharacteristic = new Guid("0F45C9B2-5508-11E6-BDF4-0800200C9A66");

        const byte Get = 0x01, SetLamp = 0x21, Abort = 0x23, StoreData = 0x26, Composite = 0x27, BatteryReset = 0x28,
            IntegrationTime = 0x31, NominalIntegrationTime = 0x32, Replicates = 0x33, W1 = 0x36, W2 = 0x37, Compatibility = 0x3E,
            LifetimeCounter = 0x40, LampState = 0x41, Temperature = 0x43, SpectraCounter = 0x44, PartNumber = 0x47,
            SerialNumber = 0x49, BuildDate = 0x4A, CalibrationDate = 0x4B, CalibrationInfo = 0x4E, ScanData = 0x50,
            Saturation = 0x56, PsocId = 0x57, SwlId = 0x58, OpInfo = 0x59, TimeStamp = 0x5A, SystemInfo = 0x5C,
            BatterySoc = 0x60, LampVoltage = 0x34, TimerInterval = 0x71, SoftwareReset = 0x76;
        const byte LampsOn = 1, AutonomousMode = 2, AutoZero = 4, AutonomousTimer = 8, DynamicLampControl = 16;

        readonly object _sync = new object();
        readonly Dictionary<byte, uint> _properties = new Dictionary<byte, uint>
        {
            [IntegrationTime] = 9800, [NominalIntegrationTime] = 10000, [Replicates] = 50, [LampVoltage] = 2500, [0x35] = 0,
            [W1] = 0xDDB5B, [W2] = 0x19ED33, [0x38] = 128, [Compatibility] = 0x03C0FFEE, [0x3F] = 0, [LifetimeCounter] = 0xEB7,
            [LampState] = 0, [SpectraCounter] = 0, [0x48] = 0x00010900, [BuildDate] = 0x7DF0113, [CalibrationDate] = 0x7E0060F,
            [0x4F] = 0, [0x51] = 0, [0x52] = 0, [0x53] = 0, [0x54] = 0, [0x55] = 0, [Saturation] = 0x4000, [SwlId] = 1,
            [TimeStamp] = 0, [0x5B] = 10, [0x5D] = 0xA000A, [BatterySoc] = 42, [0x62] = 0, [0x63] = 0, [0x70] = 0, [TimerInterval] = 5000,
        };
        readonly Dictionary<uint, byte[]> _memory = new Dictionary<uint, byte[]>();
        readonly Random _noise = new Random(7);
        byte[] _serialNumber = Encoding.ASCII.GetBytes("M1-0000002  ");
        readonly uint[] _temperatureCounts = { 0x180, 0x18B, 0 };   // forward, board, detector
        static readonly long PsocIdentifier = 0x1234567890;
        List<byte> _frame;
        Timer _autonomous;
        bool _zeroNext;

        /// <summary>Raised with each encoded frame the instrument sends.</summary>
        public event Action<byte[]> Transmit;

        /// <summary>Takes bytes written to the instrument; each complete frame is handled in turn.</summary>
        public void Receive(byte[] bytes)
        {
            lock (_sync)
            {
                foreach (byte b in bytes)
                {
                    if (b == Globals.STX)
                        _frame = new List<byte>();
                    else if (b == Globals.ETX && _frame != null)
                    {
                        byte[] request = Decode(_frame);
                        _frame = null;
                        if (request != null)
                            Handle(request);
                    }
                    else
                        _frame?.Add(b);
                }
            }
        }

        static byte[] Decode(List<byte> escaped)
        {
            var data = new List<byte>();
            for (int i = 0; i < escaped.Count; i++)
                data.Add(escaped[i] == Globals.SUB && i + 1 < escaped.Count ? (byte)(escaped[++i] ^ 0x80) : escaped[i]);
            if (data.Count < 3)
                return null;
            ushort crc = 0xFFFF;
            for (int i = 0; i < data.Count - 2; i++)
                crc = Globals.UpdateCRC(crc, data[i]);
            return crc == (data[data.Count - 2] | data[data.Count - 1] << 8) ? data.Take(data.Count - 2).ToArray() : null;
        }

        void Handle(byte[] p)
        {
            byte command = p[0];
            switch (command)
            {
                case Composite:
                    byte flags = p[1], scantype = p[10];
                    uint it = BitConverter.ToUInt32(p, 2), rep = BitConverter.ToUInt32(p, 6);
                    _properties[IntegrationTime] = it;
                    _properties[Replicates] = rep;
                    Reply(command);
                    StopAutonomous();
                    if ((flags & AutonomousMode) == 0)
                    {
                        _zeroNext = false;
                        Reply(ScanData, Scan(scantype, it, rep, flags));
                        return;
                    }
                    _zeroNext = true;
                    int period = (int)Math.Max(1, (flags & AutonomousTimer) != 0 ? _properties[TimerInterval] * 128 / 1000 : (long)it * rep / 1000);
                    Timer timer = null;
                    timer = new Timer(_ =>
                    {
                        lock (_sync)
                            if (_autonomous == timer)
                                Reply(ScanData, Scan(scantype, it, rep, flags));
                    }, null, period, period);
                    _autonomous = timer;
                    return;
                case Abort:
                case SoftwareReset:
                    StopAutonomous();
                    Reply(command);
                    return;
                case SetLamp:
                    _properties[LampState] = p[1];
                    Reply(command);
                    return;
                case BatteryReset:
                    Reply(command);
                    return;
                case StoreData:
                    uint index = BitConverter.ToUInt16(p, 2);
                    if (p[1] == Get)
                        Reply(command, _memory.TryGetValue(index, out byte[] block) ? block : Enumerable.Repeat((byte)0xFF, 256).ToArray());
                    else
                    {
                        _memory[index] = p.Skip(8).ToArray();
                        Reply(command);
                    }
                    return;
                case SerialNumber:
                    if (p[1] == Get)
                        Reply(command, _serialNumber);
                    else
                    {
                        _serialNumber = p.Skip(2).Take(12).ToArray();
                        Reply(command);
                    }
                    return;
                case PartNumber:
                    Reply(command, Encoding.ASCII.GetBytes("OSW-FW-0109"));
                    return;
                case Temperature:
                    Reply(command, UInts(_temperatureCounts));
                    return;
                case CalibrationInfo:
                    Reply(command, UInts(new[] { W1, W2, NominalIntegrationTime, BuildDate, CalibrationDate, LampVoltage, Compatibility, Saturation, SwlId }.Select(id => _properties[id])));
                    return;
                case OpInfo:
                    Reply(command, UInts(new uint[] { _temperatureCounts[1], 0, 0xF3C, 0, 0, 0, 0, 0 }));   // MCU temperature, analog, battery, reserved
                    return;
                case SystemInfo:
                    Reply(command, UInts(new uint[] { _properties[TimeStamp], (uint)PsocIdentifier, (uint)(PsocIdentifier >> 32), 0, 0, 0, 0, 0 }));
                    return;
                case PsocId:
                    Reply(command, BitConverter.GetBytes(PsocIdentifier));
                    return;
            }

            // Any other command is a property: GET reads it, SET writes it (a passkey after the value is accepted).
            // Unknown properties get no answer.
            if (!_properties.ContainsKey(command) || p.Length < 2)
                return;
            if (p[1] == Get)
                Reply(command, BitConverter.GetBytes(_properties[command]));
            else if (p.Length >= 3)
            {
                _properties[command] = p.Length >= 6 ? BitConverter.ToUInt32(p, 2) : p[2];
                Reply(command);
            }
        }

        void StopAutonomous()
        {
            _autonomous?.Dispose();
            _autonomous = null;
        }

        /// <summary>
        /// 128 big-endian pixel counts: dark current plus, with the lamp on, the light the scan type's target
        /// reflects, growing with integration time; replicates average the noise down. Then the header.
        /// </summary>
        byte[] Scan(byte scantype, uint it, uint rep, byte flags)
        {
            bool lamp = (flags & DynamicLampControl) != 0 ? (flags & LampsOn) != 0 : _properties[LampState] != 0;
            if ((flags & AutoZero) != 0)
            {
                scantype = (byte)(_zeroNext ? 1 : 4);
                _zeroNext = !_zeroNext;
            }
            _properties[SpectraCounter]++;
            _properties[LifetimeCounter]++;

            var packet = new byte[288];
            for (int p = 0; p < 128; p++)
            {
                double responsivity = 0.4 + 0.9 * Math.Sin(Math.PI * (p + 4) / 136);     // counts per microsecond
                double counts = 300 + 0.02 * it + (lamp ? Reflectance(scantype, p) * responsivity * it : 0)
                                + (_noise.NextDouble() - 0.5) * 8 / Math.Sqrt(Math.Max(1, rep));
                BigEndian(packet, 2 * p, (uint)Math.Max(0, Math.Min(65535, counts)), 2);
            }
            BigEndian(packet, 256, _properties[SpectraCounter], 4);
            BigEndian(packet, 260, _temperatureCounts[1], 2);
            BigEndian(packet, 264, it, 4);
            BigEndian(packet, 268, rep, 4);
            packet[272] = scantype;
            packet[273] = (byte)_properties[BatterySoc];
            BigEndian(packet, 276, (uint)Environment.TickCount, 4);
            return packet;
        }

        /// <summary>Zero is the dark standard, Reference the white one; anything else sees a sample with two absorption bands.</summary>
        static double Reflectance(byte scantype, int pixel)
        {
            if (scantype == 1)
                return 0;
            if (scantype == 2)
                return 0.99;
            return 0.55 - 0.25 * Math.Exp(-Math.Pow((pixel - 80) / 9.0, 2)) - 0.12 * Math.Exp(-Math.Pow((pixel - 35) / 12.0, 2));
        }

        static void BigEndian(byte[] packet, int offset, uint value, int length)
        {
            for (int i = 0; i < length; i++)
                packet[offset + i] = (byte)(value >> (8 * (length - 1 - i)));
        }

        static byte[] UInts(IEnumerable<uint> values)
        {
            return values.SelectMany(BitConverter.GetBytes).ToArray();
        }

        void Reply(byte command, byte[] data = null)
        {
            Transmit?.Invoke(Globals.EncodePacket(new[] { command }.Concat(data ?? new byte[0]).ToArray()));
        }
    }
}
