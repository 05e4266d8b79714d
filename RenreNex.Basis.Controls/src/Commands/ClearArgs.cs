using System;

namespace Commands
{
    /// <summary>
    /// The event data of the notification raised when the items are cleared.
    /// </summary>
    public class ClearArgs : EventArgs
    {
    }
}
