namespace Core
{
    /// <summary>
    /// None is 0; Faulted, Aborted and Disposed are the terminal values.
    /// </summary>
    public enum ChannelState
    {
        None = 0,
        Connecting = 1,
        Connected = 2,
        Sending = 3,
        Sent = 4,
        Receiving = 5,
        Received = 6,
        Waiting = 7,
        Idle = 8,
        Busy = 9,
        Suspended = 10,
        Resuming = 11,
        Closing = 12,
        Closed = 13,
        Faulted = 14,
        Aborted = 15,
        Disposed = 16,
    }
}
