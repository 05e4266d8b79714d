using System;

namespace Contracts
{
    /// <summary>
    /// An element that holds the style settings of a chart of stocks.
    /// </summary>
    public interface IStockHolder
    {
        IStyleSettings GetSettings();

        void AddSettingsChanged(EventHandler handler);

        void RemoveSettingsChanged(EventHandler handler);
    }
}
