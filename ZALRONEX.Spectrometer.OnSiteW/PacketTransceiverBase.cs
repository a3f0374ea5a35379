/*
 * Turns raw framed packets from a transport into decoded payloads that callers read in arrival
 * order, and encodes outgoing packets for a derived transport. Raw packets are added to
 * _rawPackets with _rawPacketQueuedEvent set, and a background task started in the constructor
 * drains them. That task checks framing, removes escapes, verifies the CRC, appends good payloads
 * to _availablePackets, signals _packetAvailableEvent and raises PacketAvailable. Receive blocks
 * on that signal and dequeues, while bad packets are counted and raise PacketDropped. Dispose sets
 * the shutdown flag, wakes both waits, waits for the task and only then disposes the events.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using NLog;
using ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib.Enumerations;

namespace ZALRONEX.Spectrometer.OnSiteW
{
    /// <summary>
    /// Base IPacketTransceiver implementation that decodes, validates and queues received packets.
    /// Derived classes supply the transport used to send encoded packets.
    /// </summary>
    public abstract class PacketTransceiverBase : IPacketTransceiver, IDisposable
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        #region Encoded packet RX queue
        /// <summary>
        /// Producers must lock this list when adding, because the dispatcher removes from it under
        /// the same lock.
        /// </summary>
        protected readonly IList<byte[]> _rawPackets = new List<byte[]>();
        /// <summary>
        /// One Set wakes the dispatcher, which then drains every queued packet, so several adds
        /// covered by a single signal are all processed.
        /// </summary>
        protected AutoResetEvent _rawPacketQueuedEvent = new AutoResetEvent(false);
        #endregion  Encoded packet RX queue

        #region Obtained / Well-Formed packet RX queue
        protected readonly IList<byte[]> _availablePackets = new List<byte[]>();
        protected AutoResetEvent _packetAvailableEvent = new AutoResetEvent(false);
        #endregion  Obtained / Well-Formed packet RX queue

        #region Packet Dispatcher Task
        /// <summary>
        /// Once true, Send does nothing, Receive returns null and the dispatcher loop exits.
        /// </summary>
        private bool _shuttingDown = false;
        private Task _packetDispatcherTask;
        #endregion Packet Dispatcher Task

        private bool _disposed = false;

        protected abstract void SendPacket(byte[] encodedPacket);

        public PacketTransceiverBase()
        {
            // The task starts before any derived constructor runs and blocks on the raw-queue
            // event until a packet or shutdown arrives.
            _packetDispatcherTask = Task.Factory.StartNew(() => { PacketDispatcherTask(); });
            TransportType = TransportType.Emulator;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    // The order matters. The flag goes up first, then both events are set so a
                    // blocked Receive and the dispatcher wake and see it. The task is awaited, and
                    // only then are the events disposed, so the dispatcher never waits on a
                    // disposed event. PacketAvailable and PacketDropped handlers run on the
                    // dispatcher task, so calling Dispose from one would wait on its own task.
                    _shuttingDown = true;
                    if (_packetAvailableEvent != null)
                    {
                        _packetAvailableEvent.Set();
                    }
                    if (_rawPacketQueuedEvent != null)
                    {
                        _rawPacketQueuedEvent.Set();
                    }
                    if (_packetDispatcherTask != null)
                    {
                        _packetDispatcherTask.Wait();
                        _packetDispatcherTask = null;
                    }
                    if (_packetAvailableEvent != null)
                    {
                        _packetAvailableEvent.Dispose();
                        _packetAvailableEvent = null;
                    }
                    if (_rawPacketQueuedEvent != null)
                    {
                        _rawPacketQueuedEvent.Dispose();
                        _rawPacketQueuedEvent = null;
                    }
                }

                _disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        public abstract bool IsOpen { get; }

        public int NumPacketsAvailable
        {
            get
            {
                lock (_availablePackets)
                {
                    return _availablePackets.Count;
                }
            }
        }

        public int TotalPacketsDropped { get; protected set; }

        public event EventHandler<EventArgs> PacketAvailable;

        public event EventHandler<EventArgs> PacketDropped;

        public void Close()
        {
            Dispose();
        }

        public void Send(byte[] packet)
        {
            if (!_shuttingDown)
            {
                byte[] encodedPacket = Globals.EncodePacket(packet);
                SendPacket(encodedPacket);
            }
        }

        public byte[] Receive()
        {
            byte[] packet = null;
            // The queue is checked before each wait, so a packet queued before the call, or one of
            // several sharing a single signal, is returned without blocking; null comes back only
            // on shutdown.
            while (!_shuttingDown)
            {
                lock (_availablePackets)
                {
                    if (_availablePackets.Count > 0)
                    {
                        packet = _availablePackets[0];
                        _availablePackets.RemoveAt(0);
                    }
                }
                if (packet != null)
                {
                    break;
                }

                try
                {
                    _packetAvailableEvent.WaitOne();
                }
                catch (Exception) when (_shuttingDown)
                {
                    // Close disposed the event after the check above; the loop now ends.
                }
            }

            return packet;
        }

        public TransportType TransportType { get; set; }

        private void PacketDispatcherTask()
        {
            while (!_shuttingDown)
            {
                try
                {
                    // WaitOne without a timeout only returns true; the inner loop then empties the
                    // raw queue before waiting again.
                    if (_rawPacketQueuedEvent.WaitOne())
                    {
                        while (!_shuttingDown)
                        {
                            byte[] rawPacket = null;
                            lock (_rawPackets)
                            {
                                if (_rawPackets.Count > 0)
                                {
                                    rawPacket = _rawPackets[0];
                                    _rawPackets.RemoveAt(0);
                                }
                            }
                            if (rawPacket == null)
                            {
                                break;
                            }

                            ValidateAndDispatch(rawPacket);
                        }
                    }
                }
                catch (Exception exception)
                {
                    // Reported, and the queue is signalled again so packets behind the failed one
                    // are still drained.
                    logger.Error(exception, "Packet dispatch failed");
                    _rawPacketQueuedEvent.Set();
                }
            }
        }

        private void OnPacketAvailable()
        {
            if (_packetAvailableEvent != null)
            {
                // The wait handle is set before handlers run, so a blocked Receive may take the
                // packet while PacketAvailable handlers are still running.
                _packetAvailableEvent.Set();
            }

            if (PacketAvailable != null)
            {
                PacketAvailable(this, EventArgs.Empty);
            }
        }

        private void OnPacketDropped()
        {
            // Incremented only on the dispatcher task, which is the sole caller.
            TotalPacketsDropped++;
            if (PacketDropped != null)
            {
                PacketDropped(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Wire layout is STX, escaped payload, CRC with the low byte first and possibly escaped,
        /// then ETX. A SUB byte marks the next byte as XORed with 0x80, so [STX, 0x41, SUB, 0x82,
        /// lo, hi, ETX] with unescaped CRC bytes decodes to the payload [0x41, 0x02].
        /// </summary>
        private void ValidateAndDispatch(byte[] rawPacket)
        {
            if (rawPacket.Length < 5)
            {
                // Start and stop bytes, two CRC bytes and
                // at least one data byte
                OnPacketDropped();
                return;
            }

            if (rawPacket[0] != Globals.STX ||
                rawPacket[rawPacket.Length - 1] != Globals.ETX)
            {
                // Packet must be framed by SOF and EOF bytes
                OnPacketDropped();
                return;
            }
            int numCrcBytes;
            ushort encodedCrc = GetDecodedCrc(rawPacket, out numCrcBytes);

            // Excludes STX, ETX and all CRC bytes including their escapes, as counted by
            // GetDecodedCrc; for the seven-byte example this is 7 − 2 − 2 = 3, covering indices 1
            // to 3.
            int lengthOfSectionToDecode = rawPacket.Length - 2 - numCrcBytes;
            using (var ms = new MemoryStream())
            {
                bool encodedByteFixupNeeded = false;
                for (int i = 1; i <= lengthOfSectionToDecode; i++)
                {
                    if (rawPacket[i] == Globals.STX || rawPacket[i] == Globals.ETX)
                    {
                        // Encoder always encodes SOF / EOF values.  They should never appear in the data.
                        OnPacketDropped();
                        return;
                    }
                    else if (rawPacket[i] == Globals.SUB)
                    {
                        // A SUB as the last payload byte leaves the flag set when the loop ends
                        // and adds nothing to the payload.
                        encodedByteFixupNeeded = true;
                    }
                    else if (encodedByteFixupNeeded)
                    {
                        ms.WriteByte((byte)(rawPacket[i] ^ 0x80));
                        encodedByteFixupNeeded = false;
                    }
                    else
                    {
                        ms.WriteByte(rawPacket[i]);
                    }

                }
                ms.Flush();
                byte[] decodedPacket = ms.ToArray();

                // The CRC is computed over the decoded payload, not over the escaped bytes.
                if (!VerifyCRC(encodedCrc, decodedPacket))
                {
                    OnPacketDropped();
                    return;
                }

                lock (_availablePackets)
                {
                    _availablePackets.Add(decodedPacket);
                }

                OnPacketAvailable();
            }
        }

        /// <summary>
        /// Reads the CRC from the bytes before ETX and returns in crclen how many raw bytes it
        /// occupies, escapes included, so the caller can exclude them. With [.., SUB, e, m, ETX],
        /// the low byte is e less 0x80, the high byte is m, and crclen is 3. With [.., l, SUB, e,
        /// ETX], the high byte is e less 0x80, the low byte is l, and crclen is 3. When both are
        /// escaped, the extra SUB further back makes crclen 4.
        /// </summary>
        internal static ushort GetDecodedCrc(byte[] rawPacket, out int crclen)
        {
            crclen = 2;
            int posn = rawPacket.Length - 1 - crclen;
            byte lsb = rawPacket[posn];
            byte msb = rawPacket[posn + 1];
            byte mask = 0x80;

            if (rawPacket[posn] == Globals.SUB)
            {
                //
                // ESC was encoded in LSB
                //
                msb = (byte)(msb - mask);
                lsb = rawPacket[posn - 1];
                crclen = crclen + 1;
            }
            posn--;

            if (rawPacket[posn] == Globals.SUB)
            {
                //
                // ESC was encoded in MSB
                //
                lsb = (byte)(lsb - mask);
                crclen = crclen + 1;
            }
            posn--;

            if ((crclen > 2) && (rawPacket[posn] == Globals.SUB))
            {
                //
                // ESC was encoded in wicket postion
                //
                lsb = (byte)(lsb - mask);
                crclen = crclen + 1;
            }

            // Low byte goes in bits 0–7 and high byte in bits 8–15, so lsb 0x34 and msb 0x12 give
            // 0x1234.
            return (ushort)((lsb) | (msb << 8));
        }

        private static bool VerifyCRC(ushort expectedCrc, byte[] decodedPacket)
        {
            // Starts from 0xFFFF and folds in each decoded byte, in order, through
            // Globals.UpdateCRC.
            ushort actualCrc = 0xFFFF;
            for (int i = 0; i < decodedPacket.Length; i++)
            {
                actualCrc = Globals.UpdateCRC(actualCrc, decodedPacket[i]);
            }
            return (actualCrc == expectedCrc);
        }
    }
}
