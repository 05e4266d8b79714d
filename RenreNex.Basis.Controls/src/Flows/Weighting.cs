namespace Flows
{
    /// <summary>
    /// A changed member of a stock: its type.
    /// </summary>
    public enum Weighting
    {
        StockType
    }

    /// <summary>
    /// Handles a change of a member of a stock.
    /// </summary>
    public delegate void MoveHandler(Stock stock, Weighting member);
}
