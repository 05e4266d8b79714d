using System;

namespace Visuals
{
    /// <summary>
    /// The visual drawn for a visual source; it knows the source it shows.
    /// </summary>
    [Serializable]
    public abstract class VisualItem
    {
        /// <summary>
        /// The source this visual shows.
        /// </summary>
        public abstract App.Controls.IVisualSource Source { get; }
    }
}
