/*
 * A do-nothing observer for a Stock. Both submit methods take a Weighting member and discard it.
 */
using Abstractions;
using Factories;

namespace Flows
{
    public class NullStockLayer : LayerObserver
    {
        public NullStockLayer(Stock stock) : base(stock)
        {
        }

        public void Submit(Weighting member)
        {
        }

        public void SubmitInverse(Weighting member)
        {
        }
    }
}
