using System;

namespace Commands
{
    /// <summary>
    /// The event data of the notification raised when the items are searched.
    /// </summary>
    public class SearchArgs : EventArgs
    {
    }
}
