/*
 * Gives the names shared by MessagingCenter senders and subscribers. Each value equals its
 * constant's name, so both sides meet only on the same string.
 */
namespace SciR.Classes
{
    /// <summary>
    /// MessagingCenter message names.
    /// </summary>
    public static class MessageIds
    {
        public const string PeripheralDiscovered = "PeripheralDiscovered";
        public const string LinkPeripheral = "LinkPeripheral";
        public const string UnlinkPeripheral = "UnlinkPeripheral";
        public const string PacketReceived = "PacketReceived";
    }
}
