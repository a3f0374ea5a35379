#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib.Enumerations;

#endregion // Using Directives

namespace ZALRONEX.Spectrometer.OnSiteW.Bluetooth
{
    /// <summary>
    /// Moves bytes between a BLE peripheral and the base packet queue: notification bytes are
    /// queued by the event handler and framed by a background reader task.
    /// </summary>
    public class BluetoothPacketTransceiver : PacketTransceiverBase
    {
        #region Private Data Members

        private IBluetoothManager   _bluetoothManager;
        private IBlePeripheral      _blePeripheral;
        private IBleCharacteristic  _writeCharacteristic;
        private Boolean             _shuttingDown;
        private ManualResetEvent    _shutdownEvent;
        private AutoResetEvent      _byteAvailableEvent;
        private Queue<Byte>         _inboundBytes;
        private Task                _transportReaderTask;
        private Boolean             _disposed;

        #endregion // Private Data Members

        #region Public Constructors

        /// <param name="bluetoothManager"></param>
        /// <param name="blePeripheral"></param>
        /// <param name="writeCharacteristic"></param>
        public BluetoothPacketTransceiver(IBluetoothManager bluetoothManager,
                                          IBlePeripheral    blePeripheral, 
                                          IBleCharacteristic writeCharacteristic)
        {
            this.TransportType = TransportType.BLE;

            //----------------------------------
            // Register Event Handlers.
            //----------------------------------
            _bluetoothManager = bluetoothManager;
            // Notifications from every characteristic the manager reports land here; the handler
            // does not filter on the characteristic.
            _bluetoothManager.CharacteristicValueChanged += this.bluetoothManager_CharacteristicValueChanged;

            _blePeripheral = blePeripheral;
            _writeCharacteristic = writeCharacteristic;

            //----------------------------------
            // Setup the Thread to generate
            // packets from received byte stream.
            //----------------------------------
            _shutdownEvent = new ManualResetEvent(false);
            _byteAvailableEvent = new AutoResetEvent(false);
            _inboundBytes = new Queue<Byte>();

            // The reader starts before the constructor returns, so the queue and both events must
            // already exist.
            _transportReaderTask = Task.Factory.StartNew(() => {
                this.TransportReaderTask();
            }) ;
        }

        #endregion // Public Constructors

        #region DisposableBase Method Overrides

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // Guards against a second Dispose touching fields that were already nulled.
            if (!_disposed)
            {
                if (disposing)
                {
                    // Set the flag and the shutdown event first so the reader loop and SafeDequeue
                    // can leave before the events they wait on are disposed.
                    _shuttingDown = true;
                    _shutdownEvent?.Set();

                    if (_bluetoothManager != null)
                    {
                        // Detach the handler before tearing down the queue so no notification
                        // arrives after _inboundBytes is null.
                        _bluetoothManager.CharacteristicValueChanged -= this.bluetoothManager_CharacteristicValueChanged;

                        if (_blePeripheral != null)
                        {
                            _bluetoothManager.EnableNotifications(_blePeripheral, false);
                        }

                        _bluetoothManager.ClearDiscoveredPeripherals();
                        _bluetoothManager = null;
                    }

                    if (_blePeripheral != null)
                    {
                        _blePeripheral = null;
                    }

                    if (_writeCharacteristic != null) 
                    {
                        _writeCharacteristic = null;
                    }

                    if (_transportReaderTask != null)
                    {
                        // Block until the reader exits; disposing the wait handles before this
                        // point could fault a WaitAny still in progress.
                        _transportReaderTask.Wait();
                        _transportReaderTask = null;
                    }

                    if (_inboundBytes != null)
                    {
                        _inboundBytes = null;
                    }

                    if (_shutdownEvent != null)
                    {
                        _shutdownEvent.Dispose();
                        _shutdownEvent = null;
                    }

                    if (_byteAvailableEvent != null)
                    {
                        _byteAvailableEvent.Dispose();
                        _byteAvailableEvent = null;
                    }
                }

                _disposed = true;
            }

            // Always chains to the base, even on a repeated call.
            base.Dispose(disposing);
        }

        #endregion // DisposableBase Method Overrides

        #region PacketTransceiverBase Method Overrides

        /// <summary>
        /// Indicates whether the transceiver is open and ready for operation.
        /// </summary>
        /// <value><c>true</c> if the underlying transport is open; Otherwise, <c>false</c></value>
        public override Boolean IsOpen
        {
            // Only the write characteristic decides this; Dispose nulls it, so a disposed
            // transceiver reports closed.
            get { return (_writeCharacteristic != null); }
        }

        /// <param name="encodedPacket"></param>
        protected override void SendPacket(Byte[] encodedPacket)
        {
            // Once shutdown has begun, packets are silently dropped instead of written.
            if (_shuttingDown == false)
            {
                _writeCharacteristic.WriteValue(encodedPacket);
            }
        }

        #endregion // PacketTransceiverBase Method Overrides

        #region Private Methods

        /// <summary>
        /// Event handler for the IBluetoothManager.CharacteristicValueChanged event.
        /// </summary>
        /// <param name="bleCharacteristic"></param>
        /// <param name="packet"></param>
        private void bluetoothManager_CharacteristicValueChanged(IBleCharacteristic bleCharacteristic, Byte[] packet)
        {
            // Each byte is queued one at a time; a null packet would throw here.
            foreach (Byte b in packet)
            {
                // Quit if our inbound byte queue is no longer available.
                if (SafeEnqueue(b) == false) break;
            }
        }

        /// <summary>
        /// Task function for the Reader thread.
        /// 
        /// The reader task waits for new bytes to be available in the inbound buffer.
        /// As bytes are received they are assembled into a packet based on the framing character.
        /// A complete packet is added to our inbound packet queue.
        /// </summary>
        private void TransportReaderTask()
        {
            // Holds the frame being built; null means no STX has been seen, so bytes outside a
            // frame are discarded.
            MemoryStream packetBuffer = null;

            while (!_shuttingDown)
            {
                try
                {
                    Int32 inputByte = SafeDequeue();
                    
                    // We were shutdown while we were busy (or idle) waiting
                    // for input bytes to process.
                    if (_shuttingDown || inputByte == -1) break;

                    // An STX always starts a new frame, dropping any unfinished one, so a lost ETX
                    // costs only that frame.
                    if (inputByte == Globals.STX)
                    {
                        packetBuffer = new MemoryStream();
                        packetBuffer.WriteByte((Byte)inputByte);
                    }
                    else if (inputByte == Globals.ETX)
                    {
                        // An ETX with no open frame is ignored.
                        if (packetBuffer != null)
                        {
                            packetBuffer.WriteByte((Byte)inputByte);
                            packetBuffer.Flush();
                            packetBuffer.Seek(0, SeekOrigin.Begin);

                            // The stored packet keeps both framing bytes, e.g. STX 'A' 'B' ETX
                            // gives a four-byte array.
                            var rawPacket = packetBuffer.ToArray();
                            // _rawPackets and _rawPacketQueuedEvent belong to the base and are
                            // shared with its consumers, hence the lock.
                            lock(_rawPackets)
                            {
                                _rawPackets.Add(rawPacket);
                            }

                            // Discard Stream contents - otherwise memory leak happens.
                            packetBuffer.Dispose();
                            packetBuffer = null;

                            // Notify anyone waiting for response packets that one has arrived.
                            _rawPacketQueuedEvent.Set();
                        }
                    }
                    else
                    {
                        if (packetBuffer != null)
                        {
                            packetBuffer.WriteByte((Byte)inputByte);
                        }
                    }
                }
                catch(Exception)
                {
                    // Any failure drops the partial frame and the loop carries on with the next
                    // byte.
                    if (packetBuffer != null)
                    {
                        packetBuffer.Dispose();
                        packetBuffer = null;
                    }
                }
            }
        }

        /// <param name="item"></param>
        private Boolean SafeEnqueue(Byte item)
        {
            // Returns false once Dispose has nulled the queue or disposed the event, which makes the
            // handler stop early. Each field is read once, as Dispose may null it meanwhile.
            var inboundBytes = _inboundBytes;
            var byteAvailableEvent = _byteAvailableEvent;
            if (inboundBytes != null)
            {
                lock (inboundBytes)
                {
                    inboundBytes.Enqueue(item);
                }

                // Notify the reader thread that there is some 
                // data available to process.
                if (byteAvailableEvent != null)
                {
                    try
                    {
                        byteAvailableEvent.Set();
                        return true;
                    }
                    catch (ObjectDisposedException)
                    {
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the next byte as 0 to 255, or -1 on shutdown or when the queue or events are
        /// gone; the wider Int32 keeps -1 apart from a real byte.
        /// </summary>
        private Int32 SafeDequeue()
        {
            while ((_byteAvailableEvent != null) && (_shutdownEvent != null) && (_inboundBytes != null))
            {
                lock (_inboundBytes)
                {
                    // Drain before waiting: the auto-reset event fires once for many bytes queued
                    // together.
                    if (_inboundBytes.Count > 0)
                    {
                        return _inboundBytes.Dequeue();
                    }
                }

                // We block here waiting for anyone to notify us.
                var signaledEventIndex = WaitHandle.WaitAny(new WaitHandle[] { _shutdownEvent, _byteAvailableEvent });
                switch (signaledEventIndex) 
                {
                    // Shutdown Event
                    case 0:
                        return -1;
                        
                    // Byte Available Event
                    case 1:
                        // Loops back to recheck the queue under the lock.
                        break;

                    default:
                        return -1;
                }
            }

            // Something bad must have happened from which we cannot recover.
            // We'll shutdown and report that we have nothing to feed to the user.
            return -1;
        }

        #endregion // Private Methods
    } // End Class: BluetoothPacketTransceiver
} // End Namespace: ZALRONEX.Spectrometer.OnSiteW.Bluetooth
