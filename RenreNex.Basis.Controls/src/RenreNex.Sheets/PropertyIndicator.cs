using System;

namespace RenreNex.Sheets
{
    /// <summary>
    /// Tells from a sheet whether one of its properties can be edited now.
    /// </summary>
    public abstract class PropertyIndicator
    {
        public abstract bool Indicate(Object value);
    }
}
