using System;

namespace Commands
{
    /// <summary>
    /// The event data of the notification raised when the items are filtered.
    /// </summary>
    public class FilterArgs : EventArgs
    {
    }
}
