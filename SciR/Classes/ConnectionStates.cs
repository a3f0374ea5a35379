namespace SciR.Classes
{
    /// <summary>
    /// The states ConnectionManager steps through, in order, for one peripheral.
    /// </summary>
    internal enum ConnectionStates
    {
        Idle,
        Starting,
        Connecting,
        DiscoveringServices,
        WaitingForDiscovery,
        EnablingNotifications,
        EnablingWrites,
        Ready,
        ShuttingDown
    }
}
