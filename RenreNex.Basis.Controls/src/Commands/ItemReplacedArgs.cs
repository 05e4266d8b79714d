using System;

namespace Commands
{
    /// <summary>
    /// The event data of the notification raised when an item is replaced.
    /// </summary>
    public class ItemReplacedArgs : EventArgs
    {
    }
}
