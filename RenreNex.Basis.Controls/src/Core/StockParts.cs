namespace Core
{
    /// <summary>
    /// The parts of a stock definition.
    /// </summary>
    public class StockParts
    {
        /// <summary>
        /// The fields are filled one by one before the parts are handed to the Stock constructor.
        /// </summary>
        public Node Head;
        public Node[] Items;
        public Node[] Keys;
        public Node[] Values;
        public Node[] Tails;
        public Node[] Ends;
        public Node Last;

        public StockParts()
        {
        }
    }
}
