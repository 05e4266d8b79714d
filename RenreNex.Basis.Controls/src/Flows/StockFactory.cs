/*
 * Factory for plain Stock elements, shared through the static Instance behind a protected
 * constructor, with the description Stock.
 */
using Factories;
using Model;

namespace Flows
{
    public class StockFactory : FactoryBase
    {
        public static readonly StockFactory Instance = new StockFactory();

        protected StockFactory()
        {
        }

        public override IShape CreateElement()
        {
            return new Stock();
        }

        public override string GetDescription()
        {
            return "Stock";
        }
    }
}
