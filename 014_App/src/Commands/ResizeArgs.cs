using System;

namespace Commands
{
    /// <summary>
    /// The event data of the notification raised when an item is resized.
    /// </summary>
    public class ResizeArgs : EventArgs
    {
    }
}
