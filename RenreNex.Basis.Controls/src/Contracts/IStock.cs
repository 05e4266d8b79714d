using System;

namespace Contracts
{
    /// <summary>
    /// A stock whose kind can be read, changed and followed.
    /// </summary>
    public interface IStock
    {
        Abstractions.Scale GetStockKind();

        void SetStockKind(Abstractions.Scale value);

        void AddStockKindChanged(EventHandler handler);

        void RemoveStockKindChanged(EventHandler handler);
    }
}
