using System;

namespace App.Layout
{
    /// <summary>
    /// The data of a change of the layout of an element.
    /// </summary>
    public class LayoutChangedEventArgs : EventArgs
    {
    }
}
