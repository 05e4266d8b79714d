using System;

namespace Commands
{
    /// <summary>
    /// The event data of the notification raised when items are dragged as a group.
    /// </summary>
    public class GroupArgs : EventArgs
    {
    }
}
