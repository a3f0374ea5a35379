using System;
using ZALRONEX.Spectrometer.OnSiteW.MicroNIRHelperLib.Enumerations;

namespace ZALRONEX.Spectrometer.OnSiteW
{
    /// <summary>An interface to a communications layer (SCSI, USB, UART) supporting
    ///          sending and receiving fixed size packets without regard to underlying details.
    /// </summary>
    public interface IPacketTransceiver: IDisposable
    {
        /// <summary>Interrogatory indicating whether the communication layer is currently open and ready to send and receive data.</summary>
        Boolean IsOpen { get; }
        
        /// <summary>The transport layer implementation: USB, BLE or SCSI.</summary>
        TransportType TransportType { get; set; }

        /// <summary>Close the communication channel, making this instance of the parent class unusable and requiring
        ///          recreation.
        /// </summary>
        void Close();

        /// <summary>Sends a packet to the mUNIR device.</summary>
        /// <param name="packet">byte buffer holding data to send</param>
        /// <returns>NONE</returns>
        void Send(byte[] packet);

        /// <summary>Obsolete since autonomous collection is no longer supported.
        ///          Retrieves the number of packets available to be received.
        /// </summary>
        /// <returns>Int32 indicating how many packets are available to be received</returns>
        Int32 NumPacketsAvailable { get; }

        /// <summary>Obsolete since autonomous collection is no longer supported.
        ///          Returns the total number of packets dropped. For autonomous collection,
        ///          this indicates that the receiver was not calling Receive fast enough to process
        ///          autonomous data before the buffer was overwritten.
        /// </summary>
        /// <returns>Int32 indicating how many packets have been dropped as of the current moment for this session</returns>
        Int32 TotalPacketsDropped { get; }

        /// <summary>Receives the requested packet from module.
        ///          For blocked communications layers spawn a thread to wait for response.
        /// </summary>
        /// <returns>A array containing the packet contents</returns>
        byte[] Receive();

        /// <summary>Triggered when a packet becomes available.</summary>
        event EventHandler<EventArgs> PacketAvailable;

        /// <summary>Obsolete since autonomous collection is no longer supported.
        ///          Triggered when a packet is dropped because of buffer overwrite.
        /// </summary>
        event EventHandler<EventArgs> PacketDropped;
    }
}
