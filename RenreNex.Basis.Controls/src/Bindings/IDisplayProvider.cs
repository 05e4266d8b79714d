using System.Collections;

namespace Bindings
{
    /// <summary>
    /// A source of displayed items.
    /// </summary>
    public interface IDisplayProvider
    {
        /// <summary>
        /// Gets the displayed items.
        /// </summary>
        IList GetItems();
    }
}
